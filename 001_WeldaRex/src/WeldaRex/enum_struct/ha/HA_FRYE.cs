/*
 * Exposes functions from the native AWFryeDLL.dll to C#. The private extern declarations bind each
 * entry point with the cdecl calling convention and ANSI strings, and the public static wrappers
 * forward to them. Two wrappers turn a by-reference double into the one-element array the native
 * signature takes, then copy the result back. Every call returns the native bool result unchanged.
 */
using System.Runtime.InteropServices;
namespace WeldaRex.enum_struct.ha{
        public class HA_FRYE
        {
            // C++ DLL里面的函数 C#里面使用
            [DllImport("AWFryeDLL.dll", EntryPoint = "awSetPrint", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awSetPrint(bool isdebug);
            /// <summary>
            /// Because SetLastError is true, the native error code can be read with
            /// Marshal.GetLastWin32Error right after a call returns.
            /// </summary>
            [DllImport("AWFryeDLL.dll", EntryPoint = "awFindComPort", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awFindComPort();
            [DllImport("AWFryeDLL.dll", EntryPoint = "awFindComPort_ForTest", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awFindComPort_ForTest();
            [DllImport("AWFryeDLL.dll", EntryPoint = "awCloseComPort", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awCloseComPort();
            [DllImport("AWFryeDLL.dll", EntryPoint = "awCloseComPort_ForTest", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awCloseComPort_ForTest();
            [DllImport("AWFryeDLL.dll", EntryPoint = "awGetIoDiff", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awGetIoDiff(double[] bandlist);
            [DllImport("AWFryeDLL.dll", EntryPoint = "awGetIoDiff_ForTest", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awGetIoDiff_ForTest(double[] bandlist);
            [DllImport("AWFryeDLL.dll", EntryPoint = "awGetHwOutMax", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awGetHwOutMax(int freq, double[] b_RESP);
            [DllImport("AWFryeDLL.dll", EntryPoint = "awGetHwOutMax_ForTest", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awGetHwOutMax_ForTest(int freq, double[] b_RESP);
            [DllImport("AWFryeDLL.dll", EntryPoint = "awGetFOG", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awGetFOG(double[] b_FOG);
            [DllImport("AWFryeDLL.dll", EntryPoint = "awGetFOG_ForTest", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool awGetFOG_ForTest(double[] b_FOG);

            // 包装函数
            public static bool _awSetPrint(bool isprint)
            {
                return awSetPrint(isprint);
            }
            public static bool _awFindComPort()
            {
                return awFindComPort();
            }
            public static bool _awCloseComPort()
            {
                return awCloseComPort();
            }
            /// <summary>
            /// Passes the caller's array straight through, so values the native code writes land in
            /// that array.
            /// </summary>
            public static bool _awGetIoDiff(double[] bandlist)
            {
                return awGetIoDiff(bandlist);
            }
            /// <summary>
            /// The incoming value seeds bresp[0], so the native code sees it as input. Whatever it
            /// writes there is copied back to b_RESP even when the call returns false.
            /// </summary>
            public static bool _awGetHwOutMax(int freq, ref double b_RESP)
            {
                double[] bresp = new double[1] { b_RESP };
                bool bret = awGetHwOutMax(freq, bresp);
                b_RESP = bresp[0];
                return bret;
            }
            /// <summary>
            /// Uses the same one-element array round trip as _awGetHwOutMax, here for the single
            /// value held in b_FOG.
            /// </summary>
            public static bool _awGetFOG(ref double b_FOG)
            {
                double[] fog = new double[1] { b_FOG };
                bool bret = awGetFOG(fog);
                b_FOG = fog[0];
                return bret;
            }
        }
    }
