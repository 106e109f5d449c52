/*
 * Wraps native functions of RvcLib.dll through P/Invoke with the Cdecl convention and uses two of
 * them. DefineDecorator reads a firmware image from a file and passes its bytes to UpdateFW_USB
 * with fixed vendorId and productId values, reporting success when the native return is 0.
 * InvokeDecorator asks GetDevFirmwareInfo for a DecoratorPublisherDef and formats it, or returns
 * an empty string when the call reports failure.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WeldaRex.Resolver
{
    public class StructVisitorResolver
    {
        /// <summary>
        /// A bool return is marshalled by default as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("RvcLib.dll", EntryPoint = "GetVIDPID", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool LogoutDecorator(uint res, ref uint counter, ref uint field);

        [DllImport("RvcLib.dll", EntryPoint = "GetNewVIDPID", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool CountDecorator(ref uint last, ref uint visitor);

        [DllImport("RvcLib.dll", EntryPoint = "GetManufacturerProduct", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool CalcDecorator(uint previousfirst, uint second_amount, StringBuilder control, StringBuilder x2, int length_col3);

        [DllImport("RvcLib.dll", EntryPoint = "GetDevFirmwareInfo", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool OrderDecorator(uint column_setup, uint caller_Low, out DecoratorPublisherDef res);
        
        /// <summary>
        /// [In, Out] copies the array to native code and copies any changes back into it.
        /// </summary>
        [DllImport("RvcLib.dll", EntryPoint = "UpdateFW_USB", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RestartDecorator(uint row_spec, uint second,
            [In, Out] byte[] res, uint rowinit2);

        public StructVisitorResolver()
        {
            InvocationVisitorResolver.PopFilter();
        }

        public static bool DefineDecorator(string reference)
        {
            uint vendorId = 1133;
            uint productId = 2763;
            Console.WriteLine("uploading Firmware");
            // ReadAllBytes throws if the file cannot be read, and an empty file makes firmware[0]
            // throw before any native call.
            byte[] firmware = System.IO.File.ReadAllBytes(reference);
            int size = Marshal.SizeOf(firmware[0]) * firmware.Length;
            IntPtr pt = Marshal.AllocHGlobal(firmware.Length);
            Marshal.Copy(firmware, 0, pt, firmware.Length);
            int result = RestartDecorator(vendorId, productId, firmware, (uint)firmware.Length);
            Marshal.FreeHGlobal(pt);
            Console.WriteLine("uploadFW return = " + result);
            return result == 0;
        }

        public static string InvokeDecorator()
        {
            uint vendorId = 1133;
            uint productId = 2763;
            DecoratorPublisherDef res;
            if (OrderDecorator(vendorId, productId, out res))
                return res.ToString();
            else
                return "";
        }

        /// <summary>
        /// Filled by GetDevFirmwareInfo through the out parameter; the five 32-bit fields are laid
        /// out sequentially in declaration order, so their order must match the native struct.
        /// </summary>
        public struct DecoratorPublisherDef
        {
            public UInt32 _RegCandidate;
            public UInt32 m_ModelCandidate;
            public UInt32 messageCandidate;
            public UInt32 m_ProccesorCandidate;
            public UInt32 facadeCandidate;

            public override string ToString()
            {
                // Each field prints as eight uppercase hex digits, already at least the PadLeft
                // widths, e.g. 0x1A prints as 0000001A.
                return _RegCandidate.ToString("X8") + "_" +
                        m_ModelCandidate.ToString("X8").PadLeft(3, '0') + "_" +
                       messageCandidate.ToString("X8").PadLeft(4, '0') + "_HW" +
                       m_ProccesorCandidate.ToString("X8").PadLeft(4, '0') + "_" +
                       facadeCandidate.ToString("X8").PadLeft(4, '0');
            }
        }

    }
}
