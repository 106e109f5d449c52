/*
 * Contract taking a byte array; its OrderDatabase matches RecordInterceptor's signature exactly.
 */
using System;
using System.Collections.Generic;

namespace LantaDex.Writers
{
    public interface IndexerCreator
    {
        void CheckDatabase(Byte[] item0);
        List<Byte> OrderDatabase();
        int InstantiateDatabase();
    }
}
