/*
 * Holds one event-to-prompt mapping. Its prompt_index byte packs a type flag into the top bit and
 * a 7-bit data index into the bits below. read splits the byte into prompt_type and data_index,
 * and combinePromptIndex packs them back together. Any code that edits prompt_type or data_index
 * must call combinePromptIndex afterwards to keep prompt_index in step.
 */
using System;
using System.Text;
using System.IO;
namespace WeldaRex
{
    public class event_element_t
    {
        public static Byte mask_type = Convert.ToByte("10000000", 2);
        public static Byte mask_index = Convert.ToByte("01111111", 2);
        public Byte event_id;
        public Byte prompt_index;

        public Byte prompt_type;
        /// <summary>
        /// 或0x7f,前面没有内容，自定义EQ提示音从0开始32,其他都0开始
        /// </summary>
        public SByte data_index;

        public static event_element_t read(BinaryReader br)
        {
            var ret = new event_element_t();
            ret.event_id = br.ReadByte();
            ret.prompt_index = br.ReadByte();
            // For example, 0x85 splits into prompt_type 0x80 and data_index 5, so after read
            // prompt_type is only ever 0 or 0x80.
            ret.prompt_type = (Byte)(ret.prompt_index & event_element_t.mask_type);
            ret.data_index = (SByte)(ret.prompt_index & event_element_t.mask_index);
            return ret;
        }

        public void combinePromptIndex()
        {
            this.prompt_index = (Byte)(((Byte)(this.prompt_type & event_element_t.mask_type)) | ((Byte)(this.data_index & event_element_t.mask_index)));
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("event_id=" + event_id).Append(",prompt_index=" + prompt_index).Append("\n");
            sb.Append("prompt_index_bi=" + Convert.ToString(prompt_index, 2).PadLeft(8, '0')).Append("\n");
            sb.Append("____prompt_type=" + Convert.ToString(prompt_type, 2).PadLeft(8, '0'))
                .Append("=" + prompt_type).Append("\n");
            sb.Append("__________index=" + Convert.ToString((Int16)data_index, 2).PadLeft(8, '0'))
                .Append("=" + data_index).Append("\n");
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds prompt_index from the copied parts instead of trusting the copied byte.
        /// </summary>
        public event_element_t copy()
        {
            var ret = new event_element_t();
            ret.event_id = this.event_id;
            ret.prompt_index = this.prompt_index;

            ret.prompt_type = this.prompt_type;
            ret.data_index = this.data_index;
            ret.combinePromptIndex();
            return ret;
        }
    }
}
