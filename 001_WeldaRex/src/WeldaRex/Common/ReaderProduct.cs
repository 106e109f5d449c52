/*
 * Internal class holding a private static Boolean, initially false, and a static method.
 */
using System;
using System.IO.Ports;

namespace WeldaRex.Common
{
    internal class ReaderProduct
    {
        private static Boolean m_BaseProduct = false;
        
        internal static void FlushInitializer()
        {
        }
    }
}
