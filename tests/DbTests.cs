/*
 * Exercises the Odbc wrapper on the IPD database and the Sql wrapper on HealthCare and
 * DataWarehouse. Statements are built through Command, filled through typed ParamByName setters,
 * and run with ExecuteQuery or ExecuteNonQuery, then checked against rows seeded or read through
 * TestDb. The Odbc tests cover paging, a transaction seen on its own connection, and the defaults
 * of the day-bound setters for null. The Sql tests cover named parameters and the identity
 * returned by an insert. The last test runs Informix and T-SQL constructs straight through TestDb.
 */
using System;
using System.Data;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    /// <summary>J1 Odbc and J2 Sql statements, and the dialect constructs, on the database replacement.</summary>
    public class DbTests
    {
        /// <summary>
        /// One check-in date shared by the rows these tests seed and the rows they query.
        /// </summary>
        private static readonly DateTime CkinDate = new DateTime(2024, 3, 5);

        /// <summary>
        /// Seeds only the four columns the Odbc tests read.
        /// </summary>
        private static void AddPtInp(int chartNo, int duplicateNo, int nextAcntSeq)
        {
            TestDb.Run("IPD", "INSERT INTO ptinp (ChartNo, CkinDate, DuplicateNo, NextAcntSeq) VALUES (?, ?, ?, ?)",
                chartNo, CkinDate, duplicateNo, nextAcntSeq);
        }

        /// <summary>
        /// Clears Command before adding, so a reused Odbc runs only this statement. ParamByName is
        /// called in the same order as the ? markers it fills.
        /// </summary>
        private static DataTable GetPtInp(Odbc odbc, int chartNo)
        {
            odbc.Command.Clear();
            odbc.Command.Add("SELECT DuplicateNo, NextAcntSeq FROM ptinp WHERE ChartNo = ? AND CkinDate = ? ORDER BY DuplicateNo");
            odbc.ParamByName("ChartNo").AsInteger = chartNo;
            // The date goes in as ToShortDateString text and must still match the seeded row.
            odbc.ParamByName("CkinDate").AsString = CkinDate.ToShortDateString();
            return odbc.ExecuteQuery();
        }

        [Fact]
        public void OdbcQueriesAndUpdatesWithParameters()
        {
            AddPtInp(710001, 1, 502);
            AddPtInp(710002, 1, 900);
            Odbc odbc = new Odbc("IPD");

            odbc.Command.Clear();
            odbc.Command.Add("UPDATE PtInp SET NextAcntSeq = ? WHERE ChartNo = ? AND CkinDate = ? AND DuplicateNo = ?");
            // The four parameters are named in the order of the four ? markers.
            odbc.ParamByName("NextAcntSeq").AsInteger = 503;
            odbc.ParamByName("ChartNo").AsString = "710001";
            odbc.ParamByName("CkinDate").AsString = CkinDate.ToShortDateString();
            odbc.ParamByName("DuplicateNo").AsString = "1";
            // ExecuteNonQuery returns the number of rows changed: one, because 710002 is a
            // different chart.
            Assert.Equal(1, odbc.ExecuteNonQuery());

            DataTable table = GetPtInp(odbc, 710001);
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal(503, Convert.ToInt32(table.Rows[0]["NextAcntSeq"]));
        }

        [Fact]
        public void OdbcPagedQueryKeepsTheRequestedRows()
        {
            for (int i = 1; i <= 5; i++)
            {
                AddPtInp(710003, i, 500 + i);
            }
            Odbc odbc = new Odbc("IPD");
            // A fresh Odbc has no statement yet, so this test skips Clear.
            odbc.Command.Add("SELECT DuplicateNo FROM ptinp WHERE ChartNo = ? ORDER BY DuplicateNo");
            odbc.ParamByName("ChartNo").AsInteger = 710003;

            // (1, 2) skips one row and keeps two, so DuplicateNo 2 and 3 come back out of 1 to 5.
            DataTable table = odbc.ExecuteQuery(1, 2);

            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(2, Convert.ToInt32(table.Rows[0]["DuplicateNo"]));
            Assert.Equal(3, Convert.ToInt32(table.Rows[1]["DuplicateNo"]));
        }

        [Fact]
        public void OdbcTransactionCommitsOrRollsBack()
        {
            AddPtInp(710004, 1, 502);
            Odbc odbc = new Odbc("IPD");
            // The same Odbc runs a committed pass and then a rolled-back one: 502 → 503 is kept,
            // then 503 → 504 is undone.
            foreach (bool commit in new[] { true, false })
            {
                odbc.BeginTransaction();
                odbc.Command.Clear();
                odbc.Command.Add("UPDATE PtInp SET NextAcntSeq = NextAcntSeq + 1 WHERE ChartNo = ?");
                odbc.ParamByName("ChartNo").AsInteger = 710004;
                odbc.ExecuteNonQuery();
                // Inside the transaction the change is seen on the same connection.
                Assert.Equal(commit ? 503 : 504, Convert.ToInt32(GetPtInp(odbc, 710004).Rows[0]["NextAcntSeq"]));
                if (commit)
                {
                    odbc.Commit();
                }
                else
                {
                    odbc.Rollback();
                }
            }

            // A new Odbc sees 503, the committed value only.
            Assert.Equal(503, Convert.ToInt32(GetPtInp(new Odbc("IPD"), 710004).Rows[0]["NextAcntSeq"]));
        }

        [Fact]
        public void OdbcDayBoundsOfNullAreTheirDefaults()
        {
            TestDb.Run("IPD", "INSERT INTO ptinp (ChartNo, CkinDate, DuplicateNo, NextAcntSeq) VALUES (?, ?, ?, ?)", 722001, CkinDate, 1, 0);
            TestDb.Run("IPD", "INSERT INTO ptinp (ChartNo, CkinDate, DuplicateNo, NextAcntSeq) VALUES (?, ?, ?, ?)", 722001, new DateTime(2999, 12, 31), 2, 0);
            Odbc odbc = new Odbc("IPD");
            // One bound is given as null and the other as DBNull.Value, then the other way round.
            // Both orders give the same single row, so the setters treat the two alike.
            foreach (object[] bounds in new[] { new object[] { null, DBNull.Value }, new object[] { DBNull.Value, null } })
            {
                // Assigning CommandText replaces the whole statement, so the loop needs no Clear.
                odbc.CommandText = "SELECT DuplicateNo FROM ptinp WHERE ChartNo = ? AND CkinDate BETWEEN ? AND ?";
                odbc.ParamByName("ChartNo").AsInteger = 722001;
                // The defaults these setters pick leave out the 2024-03-05 row and take in the
                // 2999-12-31 row.
                odbc.ParamByName("From").SetDateMinTime(bounds[0]);
                odbc.ParamByName("To").SetDateMaxTime(bounds[1]);

                DataTable table = odbc.ExecuteQuery();

                Assert.Equal(1, table.Rows.Count);
                Assert.Equal(2, Convert.ToInt32(table.Rows[0]["DuplicateNo"]));
            }
        }

        [Fact]
        public void SqlQueriesAndUpdatesWithParameters()
        {
            // TestDb takes @p0-style parameters here, while the Sql wrapper below uses names such
            // as @NhiAmt.
            TestDb.Run("HealthCare", "INSERT INTO InPatient (VisitNo, DischargeTime, NhiAmt) VALUES (@p0, @p1, @p2)", 720001, new DateTime(2999, 12, 31), 0.0);
            Sql sql = new Sql("HealthCare");
            sql.Command.Add("UPDATE InPatient SET NhiAmt = @NhiAmt WHERE VisitNo = @VisitNo");
            sql.ParamByName("NhiAmt").AsDouble = 1234.5;
            sql.ParamByName("VisitNo").AsString = "720001";
            Assert.Equal(1, sql.ExecuteNonQuery());

            sql.Command.Clear();
            sql.Command.Add("SELECT NhiAmt FROM InPatient WHERE VisitNo = @VisitNo AND DischargeTime = @DischargeTime");
            sql.ParamByName("VisitNo").AsString = "720001";
            // The date goes in as text with slashes and must still match the stored 2999-12-31.
            sql.ParamByName("DischargeTime").AsString = "2999/12/31";
            DataTable table = sql.ExecuteQuery();

            Assert.Equal(1, table.Rows.Count);
            // 1234.5 set through AsDouble comes back exactly.
            Assert.Equal(1234.5m, Convert.ToDecimal(table.Rows[0]["NhiAmt"]));
        }

        [Fact]
        public void SqlExecuteNonQueryGivesBackTheNewIdentity()
        {
            // A new Sql is made for each insert, and each returns its new DrgFeeNo through the out
            // argument.
            int[] keys = new int[2];
            for (int i = 0; i < 2; i++)
            {
                Sql sql = new Sql("DataWarehouse");
                sql.Command.Add("INSERT INTO FactDrgFeeMt (DrgCode, ChartNo) VALUES (@DrgCode, @ChartNo)");
                sql.ParamByName("DrgCode").AsString = "D" + i;
                sql.ParamByName("ChartNo").AsString = "730001";
                Assert.Equal(1, sql.ExecuteNonQuery(out keys[i]));
            }

            // Two inserts in a row get consecutive keys.
            Assert.Equal(keys[0] + 1, keys[1]);
            DataTable table = TestDb.Query("DataWarehouse", "SELECT DrgCode FROM FactDrgFeeMt WHERE DrgFeeNo = @p0", keys[1]);
            Assert.Equal("D1", table.Rows[0]["DrgCode"]);

            // A statement that inserts no row gives back 0.
            Sql update = new Sql("DataWarehouse");
            update.Command.Add("UPDATE FactDrgFeeMt SET Zone = @Zone WHERE DrgFeeNo = @DrgFeeNo");
            update.ParamByName("Zone").AsString = "A";
            update.ParamByName("DrgFeeNo").AsInteger = keys[1];
            int key;
            Assert.Equal(1, update.ExecuteNonQuery(out key));
            // The update changes one row but inserts none, so the key is 0 while the count is 1.
            Assert.Equal(0, key);
        }

        [Fact]
        public void DialectConstructsReturnTheRowsHeld()
        {
            // Informix "first n": the latest price still in effect.
            TestDb.Run("IPD", "INSERT INTO Dprice (PriceCode, PtType, EffectDate, Amt, hasdelete) VALUES (?, '1', ?, ?, 'N')", "P740001", "1/1/2020", 10.0);
            TestDb.Run("IPD", "INSERT INTO Dprice (PriceCode, PtType, EffectDate, Amt, hasdelete) VALUES (?, '1', ?, ?, 'N')", "P740001", "1/1/2023", 20.0);
            TestDb.Run("IPD", "INSERT INTO Dprice (PriceCode, PtType, EffectDate, Amt, hasdelete) VALUES (?, '1', ?, ?, 'N')", "P740001", "1/1/2030", 30.0);
            // The 2030 price is later than 3/5/2024 and is excluded. Of the two left, descending
            // order with first 1 keeps the 2023 price of 20.
            DataTable price = TestDb.Query("IPD", "SELECT first 1 EffectDate, Amt FROM Dprice WHERE PriceCode = ? AND EffectDate <= ? AND hasdelete = 'N' ORDER BY EffectDate DESC", "P740001", "3/5/2024");
            Assert.Equal(1, price.Rows.Count);
            Assert.Equal(20m, Convert.ToDecimal(price.Rows[0]["Amt"]));

            // T-SQL "TOP n": the highest DRG record of a visit.
            TestDb.Run("HealthCare", "INSERT INTO DrgRecord (VisitNo, DrgCode) VALUES (@p0, @p1)", "740001", "A1");
            TestDb.Run("HealthCare", "INSERT INTO DrgRecord (VisitNo, DrgCode) VALUES (@p0, @p1)", "740001", "B2");
            // DrgNo grows with insert order, so TOP 1 in descending order gives the later B2.
            DataTable drg = TestDb.Query("HealthCare", "SELECT TOP 1 a.DrgNo, a.DrgCode FROM DrgRecord a WHERE a.VisitNo = @p0 ORDER BY a.DrgNo DESC", "740001");
            Assert.Equal(1, drg.Rows.Count);
            Assert.Equal("B2", drg.Rows[0]["DrgCode"]);

            // CONVERT(varchar(10), GETDATE(), 120) is today, so only yesterday's item is before it; and
            // cast( convert(char(10),X,111) as datetime) is X's date, whatever its time.
            DateTime yesterday = DateTime.Today.AddDays(-1);
            // Yesterday at 15:00 with TotQty 2. The second item is dated now, which the
            // before-today condition leaves out.
            TestDb.Run("HealthCare", "INSERT INTO MedItem (ItemNo, OrderNo, TreatTime, TotQty) VALUES (@p0, @p1, @p2, @p3)", 740001, 740001, yesterday.AddHours(15), 2.0);
            TestDb.Run("HealthCare", "INSERT INTO MedItem (ItemNo, OrderNo, TreatTime, TotQty) VALUES (@p0, @p1, @p2, @p3)", 740002, 740001, DateTime.Now, 1.0);
            DataTable items = TestDb.Query("HealthCare", "SELECT c.ItemNo, ( GetDate() + c.TotQty * -1) as TreatTime FROM MedItem c WHERE c.OrderNo = @p0 AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120) AND cast( convert(char(10),c.TreatTime,111) as datetime) = @p1", 740001, yesterday);
            Assert.Equal(1, items.Rows.Count);
            Assert.Equal(740001, Convert.ToInt32(items.Rows[0]["ItemNo"]));
            // GetDate() + TotQty * -1 subtracts TotQty days, so TotQty 2 gives a date two days
            // before today.
            Assert.Equal(DateTime.Today.AddDays(-2), Convert.ToDateTime(items.Rows[0]["TreatTime"]).Date);
        }
    }
}
