/*
 * Describes one DSP parameter as a record of public string fields, with a helper that prefers the
 * user's value over the default and a short text form of its key fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace WeldaRex.enum_struct
{
    public partial class DSP_Struct
    {
        /// <summary>
        /// Every attribute, including numeric-looking ones such as Width, Max and Min, is kept as
        /// raw text; nothing in this class parses or checks them.
        /// </summary>
        public class DSP_param
        {
            public string Supported;
            public string CUST_ID;
            public string Display_Tree;
            public string Category;
            public string Display_Category;
            public string Type;
            public string Display_Type;
            public string name;
            public string Display_name;
            public string Width;
            public string Default_Value;
            public string help;
            public string enum_;
            public string Visible;
            public string Dimension;
            public string unit;
            public string Display_Description;
            public string Description;
            public string Max;
            public string Min;
            public string Group;
            public string User_Value;
            /// <summary>
            /// if user value is not empty return User_Value else return Default_Value 
            /// </summary> 
            public string getDefaultVal() { 
                // Null and empty count the same, so an empty User_Value falls through to
                // Default_Value, and the result is an empty string, never null, when both are
                // unset.
                if(User_Value!=null && User_Value.Length >0)
                {
                    return User_Value;
                }else if(Default_Value!=null && Default_Value.Length>0)
                {
                    return Default_Value;
                }
                return "";
            }
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                // Only name, Type and Width are written, each followed by a comma, e.g.
                // name=gain,Type=UB,Width=8, with the trailing comma kept.
                sb.Append("name=").Append(name).Append(",");
                sb.Append("Type=").Append(Type).Append(",");
                sb.Append("Width=").Append(Width).Append(",");
                return sb.ToString();
            }
        }
    }
}
