/*
 * Contract of three void methods: one takes a byte array, two take strings.
 */
using System;

namespace WeldaRex.Records
{
    public interface IteratorRuleRecord
    {
        void PrepareAlgo(Byte[] ident);
        void DefineAlgo(String reference);
        void RunAlgo(String def);
    }
}
