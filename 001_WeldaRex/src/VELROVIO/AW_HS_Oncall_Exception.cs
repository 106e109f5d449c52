/*
 * Exception type that adds nothing beyond passing its message to Exception.
 */
using System;
namespace VELROVIO
{
    public class AW_HS_Oncall_Exception : Exception
    {
        public AW_HS_Oncall_Exception(string msg) : base(msg) { }
    }
}
