/*
 * Nests the enum of DSP parameter value types within DSP_Struct.
 */
namespace WeldaRex.enum_struct
{
    public partial class DSP_Struct
    {
        public enum DSP_param_type
        {
            UB, U24, F24
        }
    }
}
