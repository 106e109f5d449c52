/*
 * Sends all output through the string overload, so setting the static DisableLog flag silences
 * every WriteLine made through this class.
 */
using System;

namespace WeldaRex {
    public class ConsoleX {
        public static Boolean DisableLog = false;
        public static void WriteLine() {
            WriteLine("");
        }
        /// <summary>
        /// A null object prints as an empty line.
        /// </summary>
        public static void WriteLine(Object msg) {
            if (msg != null) {
                WriteLine(msg.ToString());
            } else {
                WriteLine("");
            }
        }
        public static void WriteLine(string msg) {
            if (DisableLog) {
                return;
            }
            Console.WriteLine(msg);
        }
    }
}
