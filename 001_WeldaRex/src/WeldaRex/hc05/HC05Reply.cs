/*
 * Collects a module's text reply to one command and lets a caller wait for it. Another thread
 * appends to Reply, sets IS_REPLY and signals the monitor that IsReply waits on. IsOKorError
 * decides from the text whether the reply is complete.
 */
using System;
using System.Text;
using System.Threading;

namespace WeldaRex.hc05
{
    public class HC05Reply
    {
        public StringBuilder Reply = new StringBuilder();
        public bool IS_REPLY = false;        
        public string cmd = "";
        public string wait_keyword = "" ;
        public bool has_fail = false;
        public void reset()
        {
            IS_REPLY = false;
            has_fail = false;
            wait_keyword = "" ;
            Reply = new StringBuilder();
        }
        /// <summary>
        /// With wait_keyword set, the reply is done only when a line containing the keyword comes
        /// before an "OK" line, and ERROR does not end it. Lines are upper-cased before matching,
        /// so the keyword must be upper case. FAIL lines set has_fail only if they are scanned
        /// before the method returns.
        /// </summary>
        public bool IsOKorError()
        {
            var bits = Reply.ToString().Split('\n');
            bool tmp_ok = false;
            foreach (var bit in bits)
            {
                var str = bit.Trim();
                if (wait_keyword.Length > 0)
                {
                    if (str.ToUpper().IndexOf(wait_keyword) != -1)
                    {
                        tmp_ok = true;
                    }
                    if (str.Equals("OK") & tmp_ok)
                    {
                        return true;
                    }
                }
                else
                {
                    if (str.Equals("OK"))
                    {
                        return true;
                    }
                    if (str.StartsWith("ERROR"))
                    {
                        return true;
                    }
                }
                if (str.StartsWith("FAIL"))
                {
                    has_fail = true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns at once when IS_REPLY is already set. Otherwise it waits up to timeout ms for a
        /// pulse on this object and returns IS_REPLY, which is false after a plain timeout.
        /// </summary>
        public bool IsReply(int timeout = 3000)
        {
            if (IS_REPLY)
            {
                return true;
            }
            lock (this)
            {
                Monitor.Wait(this, timeout);
            }
            return IS_REPLY;
        }
    }
}
