using System;
using System.Data;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    public class DbTests
    {
        [Fact]
        public void Smoke()
        {
            Odbc odbc = new Odbc("IPD");
            odbc.Command.Add("INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, RollbackAcntSeq, GroupSeq, OrigAmt, UseDate, CreateTime, Remark, AvisoDate, Qty) VALUES (?,?,?,?,?,?,?,?,?,?,?,?)");
            odbc.ParamByName("a").AsString = "9001";
            odbc.ParamByName("b").AsDateTime = DateTime.Today;
            odbc.ParamByName("c").AsString = "1";
            odbc.ParamByName("d").AsString = "502";
            odbc.ParamByName("e").AsString = "";
            odbc.ParamByName("f").SetString("");
            odbc.ParamByName("g").AsString = "12.5";
            odbc.ParamByName("h").AsDateTime = DateTime.Now;
            odbc.ParamByName("i").AsDateTime = DateTime.Now;
            odbc.ParamByName("j").AsString = "出院带回";
            odbc.ParamByName("k").AsString = "";
            odbc.ParamByName("l").AsDouble = 1.5;
            odbc.ExecuteNonQuery();
            odbc.Command.Clear();
            odbc.Command.Add("UPDATE InpAcnt SET RealAmt = ?, Qty = Qty + ? WHERE ChartNo = ? AND CkInDate = ? AND RollbackAcntSeq is null");
            odbc.ParamByName("a").AsDouble = 3.25;
            odbc.ParamByName("b").AsDouble = 1.5;
            odbc.ParamByName("c").AsInteger = 9001;
            odbc.ParamByName("d").AsString = DateTime.Today.ToShortDateString();
            Assert.Equal(1, odbc.ExecuteNonQuery());
            odbc.Command.Clear();
            odbc.Command.Add("SELECT * FROM InpAcnt WHERE ChartNo = ? AND UseDate = ?");
            odbc.ParamByName("c").AsString = "9001";
            odbc.ParamByName("d").AsString = DateTime.Today.ToShortDateString();
            DataTable t = odbc.ExecuteQuery();
            Assert.Equal(1, t.Rows.Count);
            Assert.Equal("出院带回", t.Rows[0]["Remark"]);
            Assert.Equal(DBNull.Value, t.Rows[0]["GroupSeq"]);
            Assert.Equal(3m, Convert.ToDecimal(t.Rows[0]["Qty"]));
            Sql sql = new Sql("HealthCare");
            sql.Command.Add("INSERT INTO MedItem (ItemNo, OrderNo, TotQty, TreatTime, IsSelf, UpdateTime) VALUES (@a, @b, @c, @d, 'False', @e)");
            sql.ParamByName("a").AsString = "88";
            sql.ParamByName("b").AsInteger = 5;
            sql.ParamByName("c").AsString = "1.5";
            sql.ParamByName("d").AsString = DateTime.Now.ToString();
            sql.ParamByName("e").AsDateTime = DateTime.Now;
            sql.ExecuteNonQuery();
            sql.Command.Clear();
            sql.Command.Add("SELECT ItemNo, ( GetDate() + c.TotQty * -1) as TreatTime, IsSelf FROM MedItem c WHERE c.TreatTime < CONVERT(varchar(10), GETDATE(), 120) OR c.TreatTime >= @d AND c.UpdateTime <= @e");
            sql.ParamByName("d").AsString = "2009/8/5";
            sql.ParamByName("e").AsString = DateTime.Now.ToString();
            DataTable v = sql.ExecuteQuery();
            Assert.Equal(1, v.Rows.Count);
            Assert.Equal("False", v.Rows[0]["IsSelf"].ToString());
        }
    }
}
