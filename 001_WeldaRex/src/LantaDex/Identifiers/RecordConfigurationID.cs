/*
 * Contract of five operations: FillAlgo returns a MethodFacade, and RestartAlgo's Boolean flag
 * defaults to false when omitted.
 */
using System;
using System.CodeDom;
using System.Threading;
using LantaDex.Models;

namespace LantaDex.Identifiers
{
    public interface RecordConfigurationID
    {
        MethodFacade FillAlgo();
        void RevertDatabase(Thread last);
        void ConnectAlgo();
        void RestartAlgo(string init, Boolean explicitivk = false);
        void CreateAlgo(string value);
    }
}
