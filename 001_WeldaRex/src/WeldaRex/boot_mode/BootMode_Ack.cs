/*
 * Holds the expected reply to one boot-mode command. A reader thread fills it and then pulses the
 * object to wake a sender that is blocked in wait.
 */
using System;
using System.Threading;

namespace WeldaRex.boot_mode
{
    public class BootMode_Ack
    {
        public Byte command_id;
        public bool IS_ACK;
        public Byte[] data;
        public string cmd_name = "";

        public BootMode_Ack(Byte cmd)
        {
            command_id = cmd;
            cmd_name = BootMode_Commands.getCmdName(cmd);
        }

        public void wait(int timeout=3000)
        {
            // Returns at once if the reply already came, since a pulse sent before Monitor.Wait
            // starts is lost.
            if (IS_ACK) { return; }
            lock (this)
            {
                Monitor.Wait(this, timeout);
            }
        }
        public void reset()
        {
            command_id = 0;
            IS_ACK = false;
            data = null;
            cmd_name = "";
        }
    }
}
