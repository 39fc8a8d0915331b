/*
 * Checks two helpers without a database. LoginHelper.GetInPara parses a #-separated key=value
 * launch string into an InParaModel. ObjectTable builds its DataTable column by column as fields
 * are set by name.
 */
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    public class HelperTests
    {
        [Fact]
        public void GetInParaReadsKnownKeysOfALaunchString()
        {
            // The space in EmpCode's value is removed, the empty segment between ## is skipped,
            // the unknown key Other is ignored, and a key that is never given stays null.
            InParaModel model = LoginHelper.GetInPara("EmpCode=A 01#DepartCode=0300##VisitNo=123#Other=x");

            Assert.Equal("A01", model.EmpCode);
            Assert.Equal("0300", model.DepartCode);
            Assert.Equal("123", model.VisitNo);
            Assert.Null(model.FuctionCode);
        }

        [Fact]
        public void ObjectTableAddsColumnsAndItsPendingRowOnce()
        {
            ObjectTable table = new ObjectTable();
            table.FieldByName("ChartNo").Value = "1234";
            table.FieldByName("Qty").Value = 2;

            // Reading Rows twice must not add the pending row a second time.
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("1234", table.DataTable.Rows[0]["ChartNo"]);
            // Qty was set from an int but reads back as the string "2".
            Assert.Equal("2", table.DataTable.Rows[0]["Qty"]);

            table.AddRow();
            Assert.Equal(1, table.Rows.Count);
            table.FieldByName("Price").AsDecimal = 3.5m;
            // AsDecimal, unlike Value, creates a decimal column.
            Assert.Equal(typeof(decimal), table.DataTable.Columns["Price"].DataType);
            Assert.Equal(2, table.DataSet.Tables[0].Rows.Count);
            Assert.Equal(string.Empty, table.Row[9]);
        }
    }
}
