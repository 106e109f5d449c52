using System;
using System.Text;
using WeldaRex.Common;

namespace LantaDex.Instances
{
    /// <summary>
    /// Scans buffered output for end or marker lines and lets a caller wait on a completion flag
    /// set elsewhere.
    /// </summary>
    public class ExpressionCreatorInstance
    {
        public bool listenerStub;
        public StringBuilder m_ComparatorStub;
        public bool m_PublisherStub;
        public string _PrototypeStub;
        public string m_ObjectStub;

        public void reset()
        {
            this.listenerStub = false;
            this.m_PublisherStub = false;
            this.m_ObjectStub = "";

            this.m_ComparatorStub = new StringBuilder();
        }

        public bool VisitExporter()
        {
            string[] comparator = m_ComparatorStub.ToString().Split('\n');

            bool find = false;

            foreach (string comparatorItem in comparator)
            {
                string item = comparatorItem.Trim();

                if(m_ObjectStub.Length > 0)
                {
                    // Upper-cases only the line, so the keyword must already be upper case to
                    // match; once seen, it stays found for every later line.
                    if (item.ToUpper().IndexOf(m_ObjectStub) != -1) find = true;

                    // With a keyword set, an end line counts only after the keyword appeared on
                    // that or an earlier line.
                    if (item.Equals(CallbackProduct.ConnectDatabase(14974)) && find)
                        return true;
                }
                else
                {
                    if (item.Equals(CallbackProduct.ConnectDatabase(14974)))
                        return true;
                    else if (item.StartsWith(CallbackProduct.ConnectDatabase(51682)))
                        return true;
                }


                // Checked on every scanned line, so the flag can be set even when no end line
                // follows.
                if (item.StartsWith(CallbackProduct.ConnectDatabase(51696)))
                {
                    this.m_PublisherStub = true;
                }

            }

            return false;
        }

        /// <summary>
        /// Returns at once if already set; otherwise waits up to the given milliseconds for a
        /// pulse, then rereads the flag.
        /// </summary>
        public bool CustomizeExporter(int index_value = 3000)
        {
            if (listenerStub) return true;
            else
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, index_value);
                }


                return this.listenerStub;
            }
        }

        public ExpressionCreatorInstance()
        {
            ReaderProduct.FlushInitializer();
            listenerStub = false;
            m_ComparatorStub = new StringBuilder();
            this.m_PublisherStub = false;
            this._PrototypeStub = "";
            this.m_ObjectStub = "";
        }
    }
}
