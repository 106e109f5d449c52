using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace Tests.Mmi
{
    /// <summary>Points FullImageFindXML at a fresh temporary folder, and back (cache cleared, folder removed) on Dispose.</summary>
    sealed class OutputBase : System.IDisposable
    {
        readonly string _old = WeldaRex.mmi_excel2xml.FullImageFindXML._output_base;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "mmi_" + System.Guid.NewGuid().ToString("N"));

        public OutputBase()
        {
            Directory.CreateDirectory(Dir);
            WeldaRex.mmi_excel2xml.FullImageFindXML._output_base = Dir;
            WeldaRex.mmi_excel2xml.FullImageFindXML.clearCache();
        }

        public void Dispose()
        {
            WeldaRex.mmi_excel2xml.FullImageFindXML._output_base = _old;
            WeldaRex.mmi_excel2xml.FullImageFindXML.clearCache();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>Writes a small .xlsx by hand: one worksheet per sheet, every cell an inline string.</summary>
    static class Workbook
    {
        public static void Write(string path, params KeyValuePair<string, string[][]>[] sheets)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                var types = new StringBuilder("<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'><Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/><Default Extension='xml' ContentType='application/xml'/><Override PartName='/xl/workbook.xml' ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml'/>");
                var book = new StringBuilder("<workbook xmlns='http://schemas.openxmlformats.org/spreadsheetml/2006/main' xmlns:r='http://schemas.openxmlformats.org/officeDocument/2006/relationships'><sheets>");
                var rels = new StringBuilder("<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'>");
                for (int s = 1; s <= sheets.Length; s++)
                {
                    types.Append("<Override PartName='/xl/worksheets/sheet" + s + ".xml' ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml'/>");
                    book.Append("<sheet name='" + sheets[s - 1].Key + "' sheetId='" + s + "' r:id='rId" + s + "'/>");
                    rels.Append("<Relationship Id='rId" + s + "' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet' Target='worksheets/sheet" + s + ".xml'/>");
                    string[][] rows = sheets[s - 1].Value;
                    var sheet = new StringBuilder("<worksheet xmlns='http://schemas.openxmlformats.org/spreadsheetml/2006/main'><sheetData>");
                    for (int r = 0; r < rows.Length; r++)
                    {
                        sheet.Append("<row r='" + (r + 1) + "'>");
                        for (int c = 0; c < rows[r].Length; c++)
                        {
                            sheet.Append("<c r='" + Col(c) + (r + 1) + "' t='inlineStr'><is><t>" + SecurityElement.Escape(rows[r][c] ?? "") + "</t></is></c>");
                        }
                        sheet.Append("</row>");
                    }
                    Add(zip, "xl/worksheets/sheet" + s + ".xml", sheet.Append("</sheetData></worksheet>").ToString());
                }
                Add(zip, "[Content_Types].xml", types.Append("</Types>").ToString());
                Add(zip, "_rels/.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'><Relationship Id='rId1' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument' Target='xl/workbook.xml'/></Relationships>");
                Add(zip, "xl/workbook.xml", book.Append("</sheets></workbook>").ToString());
                Add(zip, "xl/_rels/workbook.xml.rels", rels.Append("</Relationships>").ToString());
            }
        }

        static string Col(int c)
        {
            return c < 26 ? ((char)('A' + c)).ToString() : "A" + (char)('A' + c - 26);
        }

        static void Add(ZipArchive zip, string name, string text)
        {
            using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                w.Write(text);
        }

        /// <summary>A row of the 23-column layout ui_setting, dsp_config and MP share, from column index to text.</summary>
        public static string[] Row(params object[] cells)
        {
            var row = new string[23];
            for (int i = 0; i < cells.Length; i += 2)
                row[(int)cells[i]] = (string)cells[i + 1];
            return row;
        }
    }
}
