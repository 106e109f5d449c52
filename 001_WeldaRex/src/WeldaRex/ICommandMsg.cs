/*
 * Declares a callback that records a named command, its acknowledgement and a timestamp.
 */
using System;

namespace WeldaRex
{
    public interface ICommandMsg
    {
        void appendMsgCmd(String name, String cmd, String ack, DateTime ts, String receive_msg = "");
    }
}
