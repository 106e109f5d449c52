/*
 * Declares an exception whose only added data is a message passed to Exception.
 */
using System;

namespace VELROVIO
{
    public class IxnoNo : Exception
    {
        public IxnoNo(String msg) : base(msg){}
    }
}
