using System;

namespace VELROVIO
{
    /// <summary>
    /// An AW facade failure. Built from a code, the message is the code's name; built from a
    /// message, the code is unknown.
    /// </summary>
    public class AW_Exception : Exception
    {
        public AW_ErrorCode ErrorCode { get; private set; }

        public AW_Exception(AW_ErrorCode code) : base(code.ToString())
        {
            ErrorCode = code;
        }

        public AW_Exception(string msg) : base(msg)
        {
            ErrorCode = AW_ErrorCode.unknown;
        }
    }
}
