/*
 * Calls native functions exported by RvcLib.dll, each declared here under a local name that
 * differs from its entry point. One path reads a file into bytes and hands it to the UpdateFW_USB
 * entry. The other reads a record from the GetDevFirmwareInfo entry into FacadeItemReader and
 * formats it as text. Both public methods pass the fixed pair 1133 and 2763 as the first two
 * native arguments.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WeldaRex.Common;

namespace LantaDex.Identifiers
{
    public class ParamsConfigurationID
	{
        /// <summary>
        /// The native call fills this value struct through an out parameter, so its five uint
        /// fields must keep this order and type to match what the native side writes.
        /// </summary>
        public struct FacadeItemReader
        {
            public uint m_GlobalRequest;
            public uint _ClientRequest;
            public uint printerRequest;
            public uint broadcasterRequest;
            public uint _ParamRequest;

            public override string ToString()
            {
                // Each field is formatted with the format string from ConnectDatabase(2202), and
                // every field except the first is zero-padded on the left: the second to 3
                // characters and the rest to 4. For example, "7" in the third field becomes
                // "0007". ConnectDatabase(210) supplies the separators, except that
                // ConnectDatabase(4130) sits between the third and fourth fields.
                return m_GlobalRequest.ToString(CallbackProduct.ConnectDatabase(2202)) + CallbackProduct.ConnectDatabase(210) +_ClientRequest.ToString(CallbackProduct.ConnectDatabase(2202)).PadLeft(3,'0') + CallbackProduct.ConnectDatabase(210) + printerRequest.ToString(CallbackProduct.ConnectDatabase(2202)).PadLeft(4, '0') + CallbackProduct.ConnectDatabase(4130) + broadcasterRequest.ToString(CallbackProduct.ConnectDatabase(2202)).PadLeft(4, '0') + CallbackProduct.ConnectDatabase(210) + _ParamRequest.ToString(CallbackProduct.ConnectDatabase(2202)).PadLeft(4, '0'); 
            }
        }

		[DllImport("RvcLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVIDPID")]
        internal static extern bool PrintParameter(uint column_param,ref uint counter, ref uint state);

		[DllImport("RvcLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetNewVIDPID")]
        internal static extern bool DeleteParameter(ref uint first,ref uint connection);

		[DllImport("RvcLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetManufacturerProduct")]
        internal static extern bool ManageParameter(uint value_min,uint offsetcfg,StringBuilder temp,StringBuilder first2,int idxvis3);

		[DllImport("RvcLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetDevFirmwareInfo")]
		internal static extern bool VisitParameter(uint first, uint size_ord, out FacadeItemReader dic);



		[DllImport("RvcLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "UpdateFW_USB")]
		internal static extern int CustomizeParameter(uint size_key, uint polX,[In, Out] byte[] control, uint config2Y);


        /// <summary>
        /// Reads the whole file at path first, passes it to CustomizeParameter and maps a native
        /// result of 0 to true and anything else to false. A missing file throws from ReadAllBytes
        /// before any native call.
        /// </summary>
        public static bool RegisterParameter(string first)
        {
            uint size_key = 1133u;
            uint polX = 2763u;
            Console.WriteLine(CallbackProduct.ConnectDatabase(147430));
            byte[] config2Y = System.IO.File.ReadAllBytes(first);
            int size = Marshal.SizeOf(config2Y[0]) * config2Y.Length;
            var pnt = Marshal.AllocHGlobal(config2Y.Length);
            Marshal.Copy(config2Y, 0, pnt, config2Y.Length);
            var err = ParamsConfigurationID.CustomizeParameter(size_key, polX, config2Y, (uint)config2Y.Length);
            Marshal.FreeHGlobal(pnt);
            Console.WriteLine(CallbackProduct.ConnectDatabase(147464) + err);
            if (err == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static string MoveParameter()
        {
            uint size_key = 1133u;
            uint polX = 2763u;
            FacadeItemReader isdevice;
            var err = VisitParameter(size_key, polX, out isdevice);
            if (err)
            {
                return isdevice.ToString();
            }
            else
            {
                // When the native call reports failure, the struct content is ignored.
                return "";
            }
        }
        /// <summary>
        /// Construction only calls ReaderProduct.FlushInitializer, since the class's own methods
        /// are static.
        /// </summary>
        public ParamsConfigurationID(){ WeldaRex.Common.ReaderProduct.FlushInitializer();}

	}

}
