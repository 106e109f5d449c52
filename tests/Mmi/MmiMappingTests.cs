using System;
using System.IO;
using WeldaRex;
using WeldaRex.enum_struct;
using WeldaRex.mmi_excel2xml;
using WeldaRex.mmi_mapping;
using Xunit;

namespace Tests.Mmi
{
    public class MmiMappingTests
    {
        [Fact]
        public void EncryptedCustomerXmlMapsOntoCustomerData()
        {
            string book = MmiExcel2XmlTests.DesignWorkbook();
            string xml = new MMI_Excel2XML(book).toXML();
            File.Delete(book);
            string enc = Path.Combine(Path.GetTempPath(), "mmi_cust_" + Guid.NewGuid().ToString("N") + ".xml.enc");
            Utils.zipEntrypt(enc, xml);

            MMI_Mapping mm = new MMI_XML_Reader(Utils.unzipDecrypt(enc))._MMI_Mapping;
            File.Delete(enc);

            Cust_Struct cs = mm._listCustStruct.Find(c => c.cust_id == 12);
            Assert.Equal(new[] { "cust_sub_ver", "volume" }, cs.items.ConvertAll(i => i.name).ToArray());
            Assert.Equal("7", cs.items[1].value_str);
            Assert.Equal("PA01", mm.PA(0x21));
            Assert.Equal("0x22", mm.PA(0x22));
        }
    }
}
