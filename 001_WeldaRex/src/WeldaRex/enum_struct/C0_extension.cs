/*
 * Carves a Customer0 region out of AUDIO_DATA by editing the given file system table in place; the
 * object keeps no state of its own. Customer0 length is rounded up to a 4096-byte multiple and
 * audio length to a 4-byte multiple. The constructor throws when the audio data no longer fits.
 */
using System;

namespace WeldaRex.enum_struct
{
    public class C0_extension
    {
        private LogBinMsg _log = LogBinMsg.getLog();

        public C0_extension(FileSystemTable fst, int c0_data_len, int audio_data_len)
        {
            int c0_capacity = c0_data_len;
            // For example, 5000 bytes leaves remain 904, so 3192 are added and c0_capacity becomes
            // 8192; an exact multiple is unchanged.
            int remain = c0_capacity % 4096;
            if (remain != 0)
            {
                remain = 4096 - remain;
                c0_capacity += remain;
            }
            _log.log("c0_data_len=" + c0_data_len);
            _log.log("c0_capacity=" + c0_capacity);

            if (audio_data_len % 4 != 0)
            {
                audio_data_len += 4 - audio_data_len % 4;
            }
            // An existing Customer0 size is given back to AUDIO_DATA first, so repeating the call
            // with the same length does not shrink AUDIO_DATA again.
            bool  bits_added = fst.Customer0.offset != UInt32.MaxValue &&fst.Customer0.size != UInt32.MaxValue;
            _log.log("audio_data_len="+ audio_data_len);

            int audio_data_new_size = (int)fst.AUDIO_DATA.size - c0_capacity;
            _log.log("audio_data_new_size1=" + audio_data_new_size);
            if (bits_added)
            {
                audio_data_new_size += (int)fst.Customer0.size;
            }
            _log.log("audio_data_new_size2=" + audio_data_new_size);
            if (audio_data_len > audio_data_new_size)
            {
                // remain_size is reported against the unshrunk AUDIO_DATA size, not the computed
                // new size.
                int remain_size = (int)fst.AUDIO_DATA.size - audio_data_len;
                throw new Exception("data_space_not_enough, remain_size=" + remain_size + " bytes");
            }
            _log.log("file_element_ad_before=" + fst.AUDIO_DATA.ToString());
            fst.Customer0.size = (uint)c0_capacity;
            fst.AUDIO_DATA.size = (uint)audio_data_new_size;
            fst.Customer0.offset = fst.AUDIO_DATA.offset + fst.AUDIO_DATA.size;
            _log.log("file_element_ad_after=" + fst.AUDIO_DATA.ToString());
            _log.log("file_element_c0=" + fst.Customer0.ToString());
        }
    }
}
