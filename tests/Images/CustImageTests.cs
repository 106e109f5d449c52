using System;
using System.IO;
using System.Linq;
using WeldaRex;
using WeldaRex.enum_struct;
using WeldaRex.mmi_excel2xml;
using Xunit;

namespace Tests.Images
{
    public class CustImageTests
    {
        [Fact]
        public void CustomerImageReadsBackThroughItsMappingAndWritesTheSameBytes()
        {
            // Settings, one button and one v2 LED row from a design workbook (tests/Mmi), as a 279C code image.
            string book = Tests.Mmi.MmiExcel2XmlTests.DesignWorkbook(true);
            var e2x = new MMI_Excel2XML(book);
            File.Delete(book);
            Cust_Image made = e2x.getCustImage(0);
            made.changeCodeHeaderFormat(0x01000000, new byte[] { 2, 2, 0, 7, 0, 0 }, true);
            // A v3 LED table record: one entry, status 3, priority 2, three 10-byte LED patterns.
            made._MMI_LEDV3 = MMI_LEDV3.read(new byte[] { 1, 3, 2 }.Concat(Enumerable.Range(1, 30).Select(i => (byte)i)).ToArray());
            byte[] img = made.toImageData().ToArray();

            // The mapping is looked up by the image's version: DB\config\cust\CUST_2_2_0_7_0_0.xml.enc.
            string oldBase = FullImageFindXML._output_base;
            FullImageFindXML._output_base = Path.Combine(Path.GetTempPath(), "i4_cust_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(FullImageFindXML._output_base);
            FullImageFindXML.checkFolderExist();
            Directory.CreateDirectory(FullImageFindXML.output_dir_config_cust);
            Utils.zipEntrypt(FullImageFindXML.output_dir_config_cust + "CUST_2_2_0_7_0_0.xml.enc", e2x.toXML());

            var back = new Cust_Image();
            try { back.loadImage(img); } finally { FullImageFindXML._output_base = oldBase; }
            Assert.Equal(new byte[] { 7 }, back.getItem(12, "volume").value_u8);
            Assert.Equal(0x05, back._button_setting.button_event_table[0].Event);
            Assert.Equal(0x04, back._MMI_LEDV2.LEDV2_ITEMS[0].led1_on_time);
            Assert.Equal(3, back._MMI_LEDV3.led_setting.Single().led_status);
            Assert.Equal(17, back._MMI_LEDV3.led_setting[0].led2.breath_led_on);
            Assert.Equal(img, back.toImageData().ToArray());

            Assert.Equal("2.2.0.7.0.0", back._img_header_data_t.ToVersionString());
            Assert.Equal(0x01000000u, back._img_header_data_t.code_header.customer_version);
        }
    }
}
