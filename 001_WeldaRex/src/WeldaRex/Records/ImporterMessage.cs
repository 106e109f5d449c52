/*
 * Single-method contract taking three strings, a DateTime and an optional fourth string.
 */
using System;

namespace WeldaRex.Records
{
    public interface ImporterMessage
    {
        void ConcatDatabase(String i, String result, String util, DateTime token2, String ord3 = "");
    }
}
