/*
 * Same Thread, parameterless and string-with-optional-flag call shapes as RecordConfigurationID;
 * the flag defaults to false.
 */
using System;
using LantaDex.Identifiers;
using LantaDex.Serialization;
using System.Threading;

namespace WeldaRex.Common
{
    public interface ManagerMessage
    {
        void RevertDatabase(Thread item);
        void ConnectAlgo();
        void RestartAlgo(string i, Boolean issecond = false);
    }
}
