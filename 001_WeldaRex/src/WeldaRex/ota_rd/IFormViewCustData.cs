/*
 * Declares handing a view an id with a Cust_Struct item and a FullImageRW.
 */
using WeldaRex.enum_struct;
using WeldaRex.mmi_util;

namespace WeldaRex.ota_rd
{
    public interface IFormViewCustData
    {
        void SetData(string id, Cust_Struct cs, Cust_Struct.Cust_Struct_item csi);
        void SetFullImageRW(FullImageRW fullImageRW);

        void OpenOPF();
    }
}
