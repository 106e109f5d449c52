/*
 * Contract for register and flash operations, each taking an address or length plus an Int32
 * timeout with a default. Four further void methods share common_write_register's parameter shape,
 * and four UInt32 methods share common_read_register's shape.
 */
using System;
using System.Collections.Generic;

using LantaDex.Visitors;

namespace WeldaRex.Listeners
{
    public interface ObserverStubListener
    {
        /// <summary>
        /// The default mask 4294967295 is 0xFFFFFFFF, all 32 bits set; register calls default to a
        /// timeout of 2000.
        /// </summary>
        void common_write_register(UInt32 addr, UInt32 data, UInt32 mask = 4294967295, Int32 timeout = 2000);
        void PublishDatabase(UInt32 flags_var1, UInt32 previous_counter, UInt32 util_max = 4294967295, Int32 sum_second2 = 2000);
        UInt32 common_read_register(UInt32 addr, Int32 timeout = 2000);
        UInt32 CancelDatabase(UInt32 i_length, Int32 remove_VISAt = 2000);
        /// <summary>
        /// Flash erase and both CRC queries take an address and a length, with a larger default
        /// timeout of 3000.
        /// </summary>
        void common_flash_erase(UInt32 addr, UInt32 len, Int32 timeout = 3000);
        UInt32 common_flash_get_crc16(UInt32 addr, UInt32 len, Int32 timeout = 3000);
        UInt32 common_flash_get_crc32(UInt32 addr, UInt32 len, Int32 timeout = 3000);
        /// <summary>
        /// Bulk byte transfers default to a timeout of 10000.
        /// </summary>
        List<Byte> InsertDatabase(UInt32 i_start, UInt32 indexivk, Int32 minconsumer = 10000);
        void CompareDatabase(UInt32 var1_offset, Byte[] connection, Int32 indexOf_helper = 10000);
        WeldaRex.Specifications.ServiceWrapperSpec ListDatabase();
        void RateDatabase(WeldaRex.Specifications.ServiceWrapperSpec.WriterItemWriter writer, ReponseMessage.ProcessProccesorRole pol, bool istag = true);
        void PostDatabase(UInt32 indexOf_key, UInt32 insert_TOKENAt, UInt32 column_comp = 4294967295, Int32 info2_size = 2000);
        UInt32 VerifyDatabase(UInt32 setup, Int32 attr = 2000);
        void ComputeDatabase(UInt32 param, UInt32 version_pol, UInt32 start_comp = 4294967295, Int32 start_col2 = 2000);
        UInt32 MapDatabase(UInt32 offsetitem, Int32 selection_High = 2000);
        void PatchDatabase(UInt32 itemmin, UInt32 ord_Z, UInt32 comp = 4294967295, Int32 remove_CONT2At = 2000);
        UInt32 AssetDatabase(UInt32 instance_Z, Int32 no__connection = 2000);
        UInt32 LoginDatabase();
    }
}
