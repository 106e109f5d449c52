using System;

namespace WeldaRex
{
    /// <summary>
    /// The library's shared log: one instance, lines written through ConsoleX with a time stamp.
    /// </summary>
    public class LogBinMsg
    {
        private static readonly LogBinMsg _instance = new LogBinMsg();

        public static LogBinMsg getLog()
        {
            return _instance;
        }

        public void log(string msg)
        {
            ConsoleX.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg);
        }

        public void writeText(string msg)
        {
            log(msg);
        }

        public void writeError(string msg)
        {
            log("[ERROR] " + msg);
        }

        public void writeError(Exception ex)
        {
            log("[ERROR] " + ex);
        }

        /// <summary>
        /// Calls of the scrambled copies (HelperField) that the plain code never names
        /// (DeviceObj.Receive.cs): text goes to the log; raw frames, a key and a release have no
        /// file here to go to.
        /// </summary>
        public void logFixedLog(string msg)
        {
            log(msg);
        }

        public void logPacketText(string msg)
        {
            log(msg);
        }

        public void logRx(byte[] data)
        {
        }

        public void logLiveReport(byte[] data)
        {
        }

        public void logKey(int num_key)
        {
        }

        public void release()
        {
        }
    }
}
