using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex;
using WeldaRex.enum_struct;
using WeldaRex.mmi_db.dao;
using WeldaRex.ota_rd;
using Xunit;

namespace Tests.Images
{
    public class FirmwareImageTests
    {
        /// <summary>A code image as a build tool writes it: 48-byte header, optional data, body; sums left 0.</summary>
        internal static byte[] CodeImage(byte[] signature, byte[] version, byte[] body, uint customerVersion)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(Encoding.ASCII.GetBytes("PXAT"));
            bw.Write(48u);
            bw.Write((ushort)5);                 // CRC32 format
            bw.Write(new byte[6]);               // body sum copy, two flag bytes, header sum
            bw.Write(Encoding.ASCII.GetBytes("NORMAL\0\0"));
            bw.Write(signature);
            bw.Write(version);
            bw.Write(0u);                        // mic
            bw.Write(16u);                       // optional data length
            bw.Write((uint)body.Length);
            bw.Write(new byte[4]);               // encrypt config, body sum
            bw.Write(new byte[] { 7, 4 });
            bw.Write(customerVersion);
            bw.Write(new byte[10]);
            bw.Write(body);
            return ImageStruct.computeCRC_IMG_CODE(ms.ToArray().ToList(), true).ToArray();
        }

        internal static byte[] Body(int n, int seed)
        {
            return Enumerable.Range(0, n).Select(i => (byte)(i * 7 + seed)).ToArray();
        }

        [Fact]
        public void SumsFollowTheStandardCheckValues()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x31C3, Crc16.ComputeCRC16(check));
            Assert.Equal(0x0376E6E7u, Crc32.crc32_mpeg2(check));
        }

        [Fact]
        public void SingleCodeImageIsReadCheckedAndRejectedWhenAltered()
        {
            byte[] img = CodeImage(ImageSignature.MCU_Code, new byte[] { 2, 2, 0, 1, 0, 0 }, Body(64, 1), 0x01020304);
            ushort bodySum = BitConverter.ToUInt16(img, 46);
            Assert.Equal((ushort)(Crc32.crc32_mpeg2(Body(64, 1)) & 0xFFFF), bodySum);

            var ii = new ReadImageFile(img)._listImageInfo.Single();
            Assert.Equal(FileSystemTable.ImageName.MCU_CODE, ii.name);
            Assert.Equal("2.2.0.1.0.0", ii.image_version);
            Assert.Equal(5, ii.format_version);
            Assert.Equal(0x01020304u, ii.customer_version);
            Assert.Equal(img, ii.data);

            img[100] ^= 0x55;
            Assert.Contains("CRC", Assert.ThrowsAny<Exception>(() => new ReadImageFile(img)).Message);
        }

        [Fact]
        public void AuthKeyIsWrittenIntoTheHeaderAndReadBack()
        {
            byte[] img = CodeImage(ImageSignature.MCU_Code, new byte[] { 2, 2, 0, 1, 0, 0 }, Body(32, 2), 0);
            byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] keyed = OptionalInformation.changeAuthKey(FileSystemTable.ImageName.MCU_CODE, img,
                OptionalInformation.ChangeType.auth_key_MCU_CODE, key).ToArray();

            var ii = new ReadImageFile(keyed)._listImageInfo.Single();
            Assert.Equal(key, ii.getAuthKey(OptionalInformation.ChangeType.auth_key_MCU_CODE));
            Assert.Equal(Body(32, 2), keyed.Skip(keyed.Length - 32).ToArray());
        }

        [Fact]
        public void FullImageIsBuiltFromSingleImagesAndReadBack()
        {
            byte[] mcu = CodeImage(ImageSignature.MCU_Code, new byte[] { 2, 2, 0, 1, 0, 0 }, Body(256, 3), 0);
            byte[] dsp = CodeImage(ImageSignature.DSP_Code, new byte[] { 2, 2, 0, 1, 0, 0 }, Body(128, 4), 0);
            var rif = new ReadImageFile();
            rif.initFullImageHeader(0x21, 0x03, C_PROJECT.project_id_279c);
            rif.changeFST(FileSystemTable.createFileSysteTable279_1M());
            rif.read(mcu);
            rif.read(dsp);
            byte[] full = rif.build(false);
            Assert.Equal(0x100020, full.Length);

            var back = new ReadImageFile(full);
            Assert.Equal(0x21, back.PA);
            Assert.Equal(0x03, back.ECO);
            Assert.Equal(C_PROJECT.project_id_279c, back.Project_ID);
            Assert.True(back.isFullImage());
            Assert.Equal(mcu, back.getImageInfo(FileSystemTable.ImageName.MCU_CODE).data.Take(mcu.Length).ToArray());
            Assert.Equal(dsp, back.getImageInfo(FileSystemTable.ImageName.DSP_CODE).data);
            Assert.Equal(0x00055000u, back.getFileSystemTable().DSP_CODE.offset);

            full[0x20 + 0x2000 + 60] ^= 1;
            Assert.ThrowsAny<Exception>(() => new ReadImageFile(full));
        }

        [Fact]
        public void EncryptedFullImageFromTheBuilderReadsBack()
        {
            byte[] mcu = CodeImage(ImageSignature.MCU_Code, new byte[] { 3, 1, 0, 1, 0, 0 }, Body(128, 5), 0);
            var builder = new BuilderFullImage { _eco = 1, _project_id = C_PROJECT.project_id_281 };
            builder.putImage(FileSystemTable.ImageName.MCU_CODE, mcu);
            byte[] full;
            FunctionFlag.IS_ENCRYPTION_IMAGE = true;
            try { full = builder.build(0x30); } finally { FunctionFlag.IS_ENCRYPTION_IMAGE = false; }
            Assert.NotEqual(0x100020, full.Length);

            var back = new ReadImageFile(full);
            Assert.Equal(0x30, back.PA);
            Assert.Equal(C_PROJECT.project_id_281, back.Project_ID);
            Assert.Equal("3.1.0.1.0.0", back.getImageInfo(FileSystemTable.ImageName.MCU_CODE).image_version);
        }
    }
}
