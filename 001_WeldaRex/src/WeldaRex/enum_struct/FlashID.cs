/*
 * Interprets a 32-bit flash id: bits 16 to 23 pick the size class and the lowest byte picks a
 * vendor label, and getInfo joins the two into display text.
 */
using System.Linq;
using System.Text;

namespace WeldaRex.enum_struct
{
    public class FlashID
    {
        public static uint[] FlashID_WhiteList8M = new uint[]
        {
            1536028
        };
        public static uint[] FlashID_WhiteList2M = new uint[]
        {
            0x1540c8
        };
        public static uint[] FlashID_WhiteList1M = new uint[]
        {
            0x14301c,
            0x146085
        };

        public static string getInfo(uint flash_id)
        {
            StringBuilder ret = new StringBuilder();
            if (is1M(flash_id))
            {
                ret.Append("1MB Bytes");
            }
            else if (is2M(flash_id))
            {
                ret.Append("2MB Bytes");
            }
            else if(is8M(flash_id))
            {
                ret.Append("8MB Bytes");
            }
            // The vendor byte is checked whatever the size result. An id with an unknown size but
            // a known vendor gives text starting with a space, and an id matching neither gives an
            // empty string. For example, 0x150085 gives 2MB Bytes followed by a space and a vendor
            // label.
            if ((flash_id & 0xff) == 0x85)
            {
                ret.Append(" PUYA");
            }
            else if ((flash_id & 0xff) == 0xc8)
            {
                ret.Append(" GD");
            }
            else if ((flash_id & 0xff) == 0x1c)
            {
                ret.Append(" ESMT");
            }

            return ret.ToString();
        }

        public static bool is1M(uint flash_id)
        {
            return ((flash_id >> 16) & 0xff) == 0x14;
        }
        public static bool is2M(uint flash_id)
        {
            return ((flash_id >> 16) & 0xff) == 0x15;
        }
        public static bool is8M(uint flash_id)
        {
            return ((flash_id >> 16) & 0xff) == 0x17;
        }

    }
}
