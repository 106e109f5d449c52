/*
 * Holds the awaited reply to one CBC command. The parser sets IS_ACK with the matching frame, or
 * IS_ACK_FAIL with an error frame, and then pulses this object to wake the thread blocked in wait.
 */
using System;
using System.Threading;

namespace WeldaRex.cbc
{
    public class CBC_Ack
    {
        public Byte command_id;
        public bool IS_ACK;
        public Byte[] data;
        public bool IS_ACK_FAIL;
        public string cmd_name = "";

        public CBC_Ack(Byte cmd)
        {
            command_id = cmd;
            cmd_name = CBC_Commands.getCmdName(cmd);
        }

        public void wait(int timeout=3000)
        {
            if (IS_ACK) { return; }
            lock (this)
            {
                Monitor.Wait(this, timeout);
            }
        }
        /// <summary>
        /// Clears both flags so the object can be reused for the next command.
        /// </summary>
        public void reset()
        {
            command_id = 0;
            IS_ACK = false;
            IS_ACK_FAIL = false;
            data = null;
            cmd_name = "";
        }


    }
}
