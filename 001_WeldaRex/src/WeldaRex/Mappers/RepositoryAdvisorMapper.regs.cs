/*
 * Register and flash access on the controller, using the same send-and-wait path as the command
 * methods. Register reads and writes use packets of type 0x0B; flash erase, read, write and CRC
 * use type 0x01. Replies that are checked come from configurationHelper at fixed offsets, with
 * status or value starting at byte 6 or 7. Higher-level helpers toggle single bits at fixed
 * addresses, write a blob to flash in 240-byte pieces and verify it by CRC, and read a 144-byte
 * block from flash address 0 into a Consumers.AdvisorVisitor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LantaDex.Serialization;
using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Services;


namespace WeldaRex.Mappers
{
    public partial class RepositoryAdvisorMapper
    {
        public void CheckAnnotation() //DB_Start_Time
        {
            // Writes 0 with mask 0xFF to each of two adjacent registers, asking for the low eight
            // bits of each to be zero.
            common_write_register(0x4001E008, 0x00000000, 0x000000FF);
            common_write_register(0x4001E00C, 0x00000000, 0x000000FF);
        }

        public void CalculateAnnotation(bool excludelast) //DB_Start_Tx
        {
            // These four wrappers select bits 0 to 3 of the register that CallAnnotation writes.
            CallAnnotation(0, excludelast);
        }
        public void InsertAnnotation(bool injectvalue)
        {
            CallAnnotation(1, injectvalue);
        }
        public void ViewAnnotation(bool isvar1)
        {
            CallAnnotation(2, isvar1);
        }
        public void SearchAnnotation(bool excludeinfo) //DB_Start_Rx
        {
            CallAnnotation(3, excludeinfo);
        }

        public void CompareAnnotation(bool seti) //DB_Calibration
        {
            // These five wrappers select bits 0 to 4 of the register that VisitAnnotation writes.
            VisitAnnotation(0, seti);
        }
        public void ChangeAnnotation(bool injectdef)
        {
            VisitAnnotation(1, injectdef);
        }
        public void PublishAnnotation(bool verifyvalue)
        {
            VisitAnnotation(2, verifyvalue);
        }
        public void ReflectAnnotation(bool isvar1)
        {
            VisitAnnotation(3, isvar1);
        }
        public void UpdateAnnotation(bool islast)
        {
            VisitAnnotation(4, islast);
        }

        public void DestroyAnnotation()
        {
            UInt32 data = 0x0FFF;
            UInt32 mask = 0x00000000;
            // The local names swap roles in the call: data (0x0FFF, later 0x7FF8) is passed as the
            // mask argument, and mask (0) as the value. Both registers therefore get zeros in
            // exactly those bit positions.
            common_write_register(0x4001E040, mask, data);
            data = 0x7FF8;
            mask = 0x00000000;
            common_write_register(0x4001E04C, mask, data);
        }

        public void CallAnnotation(int init_offset, bool insertpred) //DB_Start_X_ALL[]
        {
            // Math.Pow returns a double that is cast to uint, exact for offsets 0 to 31, so offset
            // 2 gives 4. The bit always goes in as the mask, and the value is that bit when
            // insertpred is true or 0 when false, so only one bit is asked to change.
            UInt32 data = (uint)Math.Pow(2, init_offset);
            UInt32 mask = (UInt32)(insertpred ? data : 0x00000000);
            common_write_register(0x4001E000, mask, data);
        }

        public void VisitAnnotation(int length_v, bool calccont)
        {
            // Same single-bit scheme as CallAnnotation. NewAnnotation and PostAnnotation below
            // apply it to the two registers that CheckAnnotation writes.
            UInt32 data = (uint)Math.Pow(2, length_v);
            UInt32 mask = (UInt32)(calccont ? data : 0x00000000);
            common_write_register(0x4001E004, mask, data);
        }

        public void NewAnnotation(int config_Y, bool haveselection)
        {
            UInt32 data = (uint)Math.Pow(2, config_Y);
            UInt32 mask = (UInt32)(haveselection ? data : 0x00000000);
            common_write_register(0x4001E008, mask, data);
        }

        public void PostAnnotation(int info_size, bool extractcol)
        {
            UInt32 data = (uint)Math.Pow(2, info_size);
            UInt32 mask = (UInt32)(extractcol ? data : 0x00000000);
            common_write_register(0x4001E00C, mask, data);
        }

        public Consumers.AdvisorVisitor RestartSingleton()
        {
            UInt32 product2 = 0x00000000;
            UInt32 intersection = 0x00000090;

            if (m_MethodAdvisor == null)
            {
                m_MethodAdvisor = new Maps.PredicateListenerMap.DicAdapter();
                // Seeded from the register that RevertSingleton reads, but only on the first call;
                // later calls reuse the cached adapter.
                m_MethodAdvisor.MoveComparator(RevertSingleton());
            }

            byte current = DatabaseAdvisorRule.IncludeException(m_MethodAdvisor.ResetComparator());
            // Reads 0x90 (144) bytes from flash address 0. That is under the 240-byte read limit,
            // so ComputeSingleton issues a single read.
            var sent = ComputeSingleton(product2, intersection);

            using (var stream = new MemoryStream(sent.ToArray()))
            {
                var reader = new BinaryReader(stream);
                // The first 4 bytes are skipped, and the remaining 140 of the 144 go to the
                // AdvisorVisitor constructor.
                reader.ReadBytes(4);
                return new Consumers.AdvisorVisitor(reader.ReadBytes(140), current);
            }

        }

        public uint RevertSingleton()
        {
            UInt32 product2 = 0x4001E688;
            return common_read_register(product2);
        }

        public void ValidateSingleton(Consumers.AdvisorVisitor.ConnectionPageDeSerializer reference, Resolver.RepositoryField.DatabaseHelper caller, bool isconsumer = true)
        {
            List<byte> raw = new List<byte>();
            raw.AddRange(caller._PublisherHelper);

            // ConnectSingleton rejects lengths that are not a multiple of 4, so this call with 4
            // and 0xff must run before the write. The size check below also uses the length after
            // this call.
            PrototypeObserverService.CalcSerializer(raw, 4, 0xff);

            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(53914) + caller._PublisherHelper.Length.ToString());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(53954) + raw.Count.ToString());

            // The blob must fit the target area. _IndexerConsumer is also the erase length, so it
            // must be a multiple of 0x1000, and classConsumer must be 0x1000-aligned.
            if (raw.Count > reference._IndexerConsumer)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(53994));

            //erase flash
            if (isconsumer)
            {
                common_flash_erase(reference.classConsumer, reference._IndexerConsumer);
            }

            // The CRC is requested over exactly the number of bytes written, not over the whole
            // erased area.
            UInt32 len1 = (UInt32)raw.Count;
            //write flash
            ConnectSingleton(reference.classConsumer, raw.ToArray());
            //check crc
            if (caller.annotationHelper == Consumers.ProcConsumer.m_RecordPublisher)
            {
                // The local CRC32 is seeded with 0xFFFFFFFF and compared with the device's CRC32
                // over the same range; a mismatch throws with the caller's errorHelper.
                UInt32 rd1 = Consumers.CollectionResolver.ValidateListener(raw.ToArray(), 0xFFFFFFFF);

                UInt32 rd2 = common_flash_get_crc32(reference.classConsumer, len1);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(54088) + rd1.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(54112) + rd2.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                if (rd1 != rd2)
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54136) + caller.errorHelper.ToString());
                }
            }
            else
            {
                // Other types compare a 16-bit check computed by VisitorVisitor.ManageDatabase
                // with common_flash_get_crc16 over the same range.
                UInt32 rd1 = LantaDex.Serialization.VisitorVisitor.ManageDatabase(raw.ToArray());
                UInt32 rd2 = common_flash_get_crc16(reference.classConsumer, len1);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(54164) + rd1.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(54188) + rd2.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                if (rd1 != rd2)
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54136) + caller.errorHelper.ToString());
                }
            }
        }

        public void ConnectSingleton(uint reference_count, byte[] cust, int control_min = 10000)
        {

            // The length must be a multiple of 4, and the exception comes before any write.
            if (cust.Length % 4 != 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54212));

            int l = 0xF0; //240
            var cross = PrototypeObserverService.ChangeSerializer(cust, l, false);

            UInt32 product2 = reference_count;
            foreach (var line in cross)
            {
                // The address advances by each piece's own length. Pieces of 240, 240 and 20 bytes
                // starting at a land at a, a + 240 and a + 480.
                aw_write_flash(product2, line.ToArray());
                product2 += (UInt32)line.Count;
            }
        }

        public void common_flash_erase(uint addr, uint len, int timeout = 5000)
        {
            // Both address and length must be multiples of 0x1000 (4096); either violation throws
            // before anything is sent.
            if (addr % 0x1000 != 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54322));
            if (len % 0x1000 != 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54420));
            ////
            /// Data struct
            ///Description              |-type---| |-len--| |----addr---| |---len------|
            ///data                     |[01][8B] |[LL LL] |[XX XX XX XX] |[XX XX XX XX]
            ///
            List<byte> s = new List<byte> { 0x01, 0x8B, 0xFF, 0x08 };
            // Header 01 8B FF 08: byte 3 is 8, the size of the address and length that follow,
            // each in host byte order.
            s.AddRange(BitConverter.GetBytes(addr));
            s.AddRange(BitConverter.GetBytes(len));

            FlushAnnotation(s.ToArray(), AnnotationAdvisorRule.AwakeSingleton(54516));
            EnableAnnotation(timeout);
            byte[] ds = _ManagerAdvisor.m_MapperAdvisor.configurationHelper;
            // The reply must be exactly 7 bytes, with byte 6 as the status; any nonzero status
            // throws.
            if (ds.Length != 7)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54556));
            if (ds[6] != 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54602));
        }

        public uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000)
        {
            ////
            /// Data struct
            ///Description              |-type---| |-len--| |----addr---| |---len------|
            ///data                     |[01][8C] |[LL LL] |[XX XX XX XX] |[XX XX XX XX]
            ///
            List<byte> s = new List<byte> { 0x01, 0x8C, 0xFF, 0x08 };
            // Same layout as the erase request with type byte 0x8B replaced by 0x8C. Unlike the
            // CRC32 request, no alignment is checked.
            s.AddRange(BitConverter.GetBytes(addr));
            s.AddRange(BitConverter.GetBytes(len));

            FlushAnnotation(s.ToArray(), AnnotationAdvisorRule.AwakeSingleton(54652));
            EnableAnnotation(timeout);
            byte[] ds = _ManagerAdvisor.m_MapperAdvisor.configurationHelper;
            if (ds.Length != 9)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54700));
            // The reply must be exactly 9 bytes, and the CRC is the UInt16 at offset 7, returned
            // widened to uint.
            UInt16 val = BitConverter.ToUInt16(ds, 7);
            return val;
        }

        public uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000)
        {
            // Address and length must both be multiples of 4; either violation throws before
            // sending.
            if (addr % 4 != 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54780));
            if (len % 4 != 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54860));


            byte OGF = 0x3F;
            UInt16 OCF = 0x38E;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            // Eight parameter bytes: the address and length as UInt32 values in host byte order.
            cmd_Byte.Add(0x08); //data_len

            cmd_Byte.AddRange(BitConverter.GetBytes(addr));
            cmd_Byte.AddRange(BitConverter.GetBytes(len));

            FlushAnnotation(cmd_Byte.ToArray(), AnnotationAdvisorRule.AwakeSingleton(54944));

            EnableAnnotation(timeout);

            byte[] ds = _ManagerAdvisor.m_MapperAdvisor.configurationHelper;
            if (ds.Length != 11)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(54992));

            // The reply must be exactly 11 bytes, and the CRC is the UInt32 at offset 7.
            UInt32 val = BitConverter.ToUInt32(ds, 7);
            return val;
        }


        public void common_write_register(uint addr, uint data, uint mask, int timeout = 2000)
        {
            // Header 0B 03 FD 0D 01: 0x0D is 13, one byte plus three UInt32 values. The packet
            // sends addr, mask, data in that order, while the parameters are (addr, data, mask).
            // The reply is waited for but its content is not checked.
            List<byte> cmd_Byte = new List<byte> { 0x0B, 0x03, 0xFD, 0x0D, 0x01 };
            cmd_Byte.AddRange(BitConverter.GetBytes(addr));
            cmd_Byte.AddRange(BitConverter.GetBytes(mask));
            cmd_Byte.AddRange(BitConverter.GetBytes(data));

            FlushAnnotation(cmd_Byte.ToArray(), AnnotationAdvisorRule.AwakeSingleton(55074));
            EnableAnnotation(timeout);
        }

        private void aw_write_flash(uint addr, byte[] data, int timeout = 3000)
        {
            // 240 is the largest piece allowed; it keeps the length byte (8 + data.Length) at 248,
            // within a byte.
            if (data.Length > 240)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55120) + data.Length.ToString());

            byte length = (byte)(0x08 + data.Length);
            // The data length is repeated as a UInt32 after the address.
            UInt32 n_pkt = ((uint)(data.Length));
            ////
            /// Data struct
            ///Description              |-type---| |-len--| |----addr---| |--n_pkt-----| |---pkt..----|
            ///data                     |[01][84] |[0B] |[XX XX XX XX] |[XX XX XX XX] |[..............]
            ///
            List<byte> s = new List<byte> { 0x01, 0x84, 0xFF };
            s.Add(length);
            s.AddRange(BitConverter.GetBytes(addr));
            s.AddRange(BitConverter.GetBytes(n_pkt));
            s.AddRange(data);

            FlushAnnotation(s.ToArray(), AnnotationAdvisorRule.AwakeSingleton(55210));
            EnableAnnotation(timeout);
            byte[] ds = _ManagerAdvisor.m_MapperAdvisor.configurationHelper;
            // The reply must be exactly 7 bytes with a zero status at byte 6.
            if (ds.Length != 7)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55242));
            if (ds[6] != 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55280));
        }

        private byte[] aw_read_flash(uint addr, uint len, int timeout = 3000)
        {
            // 240 is the largest read allowed per request; ComputeSingleton splits larger reads
            // into pieces this size.
            if (len > 240)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55322) + len.ToString());
            ////
            /// Data struct
            ///Description              |-type---| |-len--| |----addr---| |--n_pkt-----|
            ///data                     |[01][83] |[08] |[XX XX XX XX] |[XX XX XX XX]
            ///
            List<byte> s = new List<byte> { 0x01, 0x83, 0xFF, 0x08 };
            s.AddRange(BitConverter.GetBytes(addr));
            s.AddRange(BitConverter.GetBytes(len));

            FlushAnnotation(s.ToArray(), AnnotationAdvisorRule.AwakeSingleton(55410));
            EnableAnnotation(timeout);
            byte[] ds = _ManagerAdvisor.m_MapperAdvisor.configurationHelper;
            // Byte 2 of the reply must be len + 4, and the data starts at index 7. A 16-byte read
            // gives byte 2 = 20 in a 23-byte reply, and bytes 7 to 22 are returned.
            if (ds[2] - 4 != (int)len)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55440) + len.ToString());
            var pkt = new List<byte>();
            for (int i = 7; i < ds.Length; i++)
            {
                pkt.Add(ds[i]);
            }
            return pkt.ToArray();
        }

        /// <summary>
        /// Reads any length as a series of reads of up to 240 bytes at increasing addresses. 500
        /// bytes from address a become reads of 240 at a, 240 at a + 240 and 20 at a + 480. A
        /// length of 0 sends nothing and returns an empty list.
        /// </summary>
        public List<byte> ComputeSingleton(uint setup_length, uint columncaller, int end_c = 10000)
        {
            UInt32 columnproduct = 0xF0;
            var outline = new List<byte>();
            UInt32 product2 = setup_length;
            UInt32 intersection = columncaller;
            while (intersection != 0)
            {
                UInt32 columnselect = intersection > columnproduct ? columnproduct : intersection;
                byte[] line = aw_read_flash(product2, columnselect);

                outline.AddRange(line);

                intersection -= columnselect;
                product2 += columnselect;
            }
            return outline;
        }

        public uint common_read_register(uint addr, int timeout = 2000)
        {
            // Header 0B 04 FD 05 01: 0x05 is 5, one byte plus the UInt32 address.
            List<byte> cmd_Byte = new List<byte> { 0x0B, 0x04, 0xFD, 0x05, 0x01 };
            cmd_Byte.AddRange(BitConverter.GetBytes(addr));

            FlushAnnotation(cmd_Byte.ToArray(), AnnotationAdvisorRule.AwakeSingleton(55512));
            EnableAnnotation(timeout);

            byte[] res = _ManagerAdvisor.m_MapperAdvisor.configurationHelper;
            // The reply must be exactly 11 bytes, and the register value is the UInt32 at offset 7
            // in host byte order.
            if (res == null || res.Length != 0x0B)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55556));

            return BitConverter.ToUInt32(res, 7);
        }
    }
}
