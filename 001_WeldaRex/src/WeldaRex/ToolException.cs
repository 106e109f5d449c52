/*
 * Exception with an optional message; the constants are message texts for image-type, frame
 * acknowledgement and CRC errors.
 */
using System;

namespace WeldaRex
{
    public class ToolException : Exception
    {
        public const string TE_not_code_image = "not_code_image";
        public const string TE_more_frame_ack_not_enough = "more_frame_ack_not_enough";
        public const string TE_crc32_error = "CRC32 Error";
        public const string TE_crc_error = "CRC Error";
        public ToolException() : base() { }
        public ToolException(string msg) : base(msg) { }
    }
}
