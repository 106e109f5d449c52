// Stand-in for ExcelDataReader.DataSet (not served): AsDataSet over ExcelDataReader 3.6.0.
// One DataTable per sheet, named after the sheet, columns Column0..ColumnN-1, every row kept, empty cells DBNull.
using System;
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader self)
        {
            DataSet ds = new DataSet();
            self.Reset();
            do
            {
                DataTable dt = new DataTable(self.Name);
                while (self.Read())
                {
                    for (int i = dt.Columns.Count; i < self.FieldCount; i++)
                    {
                        dt.Columns.Add("Column" + i, typeof(object));
                    }
                    DataRow row = dt.NewRow();
                    for (int i = 0; i < self.FieldCount; i++)
                    {
                        row[i] = self.GetValue(i) ?? DBNull.Value;
                    }
                    dt.Rows.Add(row);
                }
                ds.Tables.Add(dt);
            } while (self.NextResult());
            return ds;
        }
    }
}
