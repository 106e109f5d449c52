/*
 * Collects received text in connectionAdvisor and decides whether it holds a finishing line.
 * FillThread scans it line by line. RevertThread returns at once if m_DicAdvisor is set, otherwise
 * waits on this instance until pulsed or the timeout passes.
 */
using System.Text;
using System.Threading;
using WeldaRex.Rules;
using System;
namespace WeldaRex.Maps
{
    public class SingletonListenerMap
    {
    public bool m_DicAdvisor;
    public StringBuilder connectionAdvisor;
    public bool testsAdvisor;
    public string serviceAdvisor;
    public string dispatcherAdvisor;
    /// <summary>
    /// Clears the flags, the filter text and the buffer; serviceAdvisor is left unchanged.
    /// </summary>
    public void reset()
        {
            m_DicAdvisor = false;
            testsAdvisor = false;
            dispatcherAdvisor = "";
            connectionAdvisor = new StringBuilder();
        }
        /// <summary>
        /// Lines are trimmed first. With dispatcherAdvisor set, the terminator line counts only at
        /// or after the first line whose upper-cased text contains dispatcherAdvisor, so that value
        /// must be upper case to match. Without it, the terminator or a line starting with a second
        /// marker ends the scan. testsAdvisor is set only by lines reached before returning.
        /// </summary>
        public bool FillThread()
        {
            string[] arrLine = connectionAdvisor.ToString().Split('\n');
            bool cs = false;
            foreach (var items in arrLine)
            {
                string line1 = items.Trim();
                if (dispatcherAdvisor.Length > 0)
                {
                    if (line1.ToUpper().IndexOf(dispatcherAdvisor) != -1)                    
                        cs = true;                    
                    if (line1.Equals(AnnotationAdvisorRule.AwakeSingleton(15784)) & cs) return true;
                }
                else
                {
                    if (line1.Equals(AnnotationAdvisorRule.AwakeSingleton(15784)))
                        return true;
                    if (line1.StartsWith(AnnotationAdvisorRule.AwakeSingleton(51330)))
                        return true;
                }
                if (line1.StartsWith(AnnotationAdvisorRule.AwakeSingleton(51344)))
                {
                    testsAdvisor = true;
                }
            }
            return false;
        }
        public bool RevertThread(int indexOf_v = 3 * 1000)
        {
            if (m_DicAdvisor) return true;
            lock (this)
            {
                Monitor.Wait(this, indexOf_v);
            }
            return m_DicAdvisor;
        }
        public SingletonListenerMap()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            m_DicAdvisor = false;
            connectionAdvisor = new StringBuilder();
            testsAdvisor = false;
            serviceAdvisor = "";
            dispatcherAdvisor = "";
        }
    }
}
