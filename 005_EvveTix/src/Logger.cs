using System;
using System.IO;

namespace EvveTix
{
    /// <summary>
    /// Appends timestamped lines to EvveTix.log beside the program when its level is within
    /// Level (0 turns logging off).
    /// </summary>
    public class Logger
    {
        private static Logger instance;
        public static int Level = 0;
        private readonly object sync = new object();

        public static Logger getInstance()
        {
            if (instance == null)
                instance = new Logger();
            return instance;
        }

        public void writeLog(string message, int level)
        {
            if (level > Level)
                return;
            lock (sync)
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "EvveTix.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
        }
    }
}
