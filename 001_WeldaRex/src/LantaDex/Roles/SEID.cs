/*
 * Role codes with explicit values; GRS_L_Primary is implicitly 2, following Standalone_R.
 */
namespace LantaDex.Roles
{
    public enum SEID
    {
        Standalone_L = 0,
        Standalone_R,
        GRS_L_Primary,
        GRS_L_Secondary = 6,
        GRS_R_Primary = 3,
        GRS_R_Secondary = 7, 
        Unknow = 4
    }
}
