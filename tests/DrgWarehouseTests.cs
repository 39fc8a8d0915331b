/*
 * Exercises the DRG warehouse jobs against live databases through TestDb. Each test that touches
 * data seeds source rows in the HL, IPD or HealthCare connection, runs one controller method or
 * one FactDrg, DimIcd or DrgEncodeController method, and reads the result back, mostly from the
 * DataWarehouse connection. Disease and fee rows match the inpdtl row that Case writes on
 * reportmonth, chartno, reportstartdate, duplicateno and reporttype. No test clears tables. Each
 * test uses its own months, chart numbers, codes or visit numbers and filters its queries on them,
 * so new tests must pick values not used yet.
 */
using System;
using System.Data;
using System.Linq;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    /// <summary>The DRG warehouse jobs: J14 dimension loads, J15 monthly fee load, J16 DRG repricing.</summary>
    public class DrgWarehouseTests
    {
        /// <summary>
        /// Shared case date, used as admission, report start and effect date, so assertions can
        /// compare against it directly.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 1, 2);

        /// <summary>
        /// Writes one inpdtl case with fixed codes, zone Z9 and a three-day stay from Start, plus
        /// the given totalamt, reportamt and partamt. The HL connection takes positional ?
        /// parameters in the order of the VALUES list.
        /// </summary>
        private static void Case(string month, int chart, string idno, int total, int report, int part)
        {
            TestDb.Run("HL", "INSERT INTO inpdtl (reportmonth, drg3code, mdcno, zone, idno, chartno, duplicateno, ckindate, dischargedate, " +
                "division, realdrcode, reporttype, reportstartdate, totalamt, reportamt, partamt) VALUES (?, '00101', '01', 'Z9', ?, ?, 1, ?, ?, " +
                "'M15', 'Y1501', '1', ?, ?, ?, ?)", month, idno, chart, Start, Start.AddDays(3), Start, total, report, part);
        }

        private static DataTable DataWarehouse(string sql, params object[] values)
        {
            return TestDb.Query("DataWarehouse", sql, values);
        }

        [Fact]
        public void TransferDrgFeeLinksEachDetailToItsOwnHeader()
        {
            // Two charts in the same month check that each header gets only its own chart's codes
            // and details.
            foreach (int chart in new[] { 15001, 15002 })
            {
                Case("11501", chart, "A123456789", 1000, 800, 100);
                // Sequence 3 gets an empty operation code, so it contributes a diagnosis code but
                // no operation code.
                for (int seq = 1; seq <= 3; seq++)
                    TestDb.Run("HL", "INSERT INTO inphldiscode (reportmonth, chartno, reportstartdate, duplicateno, reporttype, seqno, diseasecode, opicd) " +
                        "VALUES ('11501', ?, ?, 1, '1', ?, ?, ?)", chart, Start, seq, "D" + chart + seq, seq == 3 ? "" : "P" + chart + seq);
            }

            new DrgFeeController().TransferDrgFee("HL", "11501", "Z9");

            DataTable mt = DataWarehouse("SELECT DrgFeeNo, ChartNo, IcdCode, OprCode FROM FactDrgFeeMt WHERE NhiYearMonth = '11501' ORDER BY ChartNo");
            Assert.Equal(2, mt.Rows.Count);
            foreach (DataRow h in mt.Rows)
            {
                string chart = h["ChartNo"].ToString();
                // Sequence 1 supplies the header's diagnosis and operation codes. The remaining
                // codes are expected as detail rows.
                Assert.Equal("D" + chart + "1", h["IcdCode"]);
                Assert.Equal("P" + chart + "1", h["OprCode"]);
                DataTable dt = DataWarehouse("SELECT SeqNo, IcdCode FROM FactDrgFeeDt WHERE DrgFeeNo = @p0 ORDER BY SeqNo", Convert.ToInt32(h["DrgFeeNo"]));
                // Operation codes are expected numbered from 11 and diagnosis codes from 21. For
                // chart 15001 that gives 11 P150012, 21 D150012 and 22 D150013.
                Assert.Equal(new[] { "11 P" + chart + "2", "21 D" + chart + "2", "22 D" + chart + "3" },
                    new[] { dt.Rows[0][0] + " " + dt.Rows[0][1], dt.Rows[1][0] + " " + dt.Rows[1][1], dt.Rows[2][0] + " " + dt.Rows[2][1] });
                // Counted after the content check, so an extra row, such as one for the empty
                // operation code, also fails.
                Assert.Equal(3, dt.Rows.Count);
            }
        }

        [Fact]
        public void GetNewDrgFeeMtSumsTheFeesOfACase()
        {
            Case("11502", 15101, "B223456789", 1100, 800, 200);
            // Account pointers 1, 7 and 17 are expected in DiagFee, OperFee and BabyFee. No fee
            // row feeds RoomFee, so it comes out 0.
            foreach (int[] fee in new[] { new[] { 1, 300 }, new[] { 7, 5000 }, new[] { 17, 20 } })
                TestDb.Run("HL", "INSERT INTO fbreportamt (reportmonth, chartno, reportstartdate, duplicateno, reporttype, acntptr, amt) VALUES ('11502', 15101, ?, 1, '1', ?, ?)",
                    Start, fee[0], fee[1]);
            FactDrg factDrg = new FactDrg("HL");

            // This month holds only this case, so row 0 of GetFactDrg is the case written above.
            DataRow mt = factDrg.GetNewDrgFeeMt(factDrg.GetFactDrg("11502").Rows[0]);

            Assert.Equal(new object[] { 300m, 0m, 5000m, 20m }, new[] { mt["DiagFee"], mt["RoomFee"], mt["OperFee"], mt["BabyFee"] });
            // The amounts match the case: PayAmount 1000 is reportamt 800 plus partamt 200,
            // MedAmount is totalamt 1100, and 1100 − 1000 − 200 gives BreakAmount −100.
            Assert.Equal(new object[] { 1000m, 200m, -100m, 1100m }, new[] { mt["PayAmount"], mt["PartAmount"], mt["BreakAmount"], mt["MedAmount"] });
            Assert.Equal("2", mt["Sex"]);
            Assert.Equal(new DateTime(1912, 1, 1), mt["BirthDay"]);
        }

        [Fact]
        public void DivisionAndEmployeeLookupsByCodeGiveZeroWhenNotFound()
        {
            TestDb.Run("DataWarehouse", "INSERT INTO DimDivision (DivNo, DivCode) VALUES (15301, 'M1531')");
            TestDb.Run("DataWarehouse", "INSERT INTO DimEmployee (EmpNo, EmpCode) VALUES (15302, 'Y1532')");
            FactDrg factDrg = new FactDrg("HL");

            // A trailing space on the code is ignored, and an unknown or null code gives 0 rather
            // than an exception.
            Assert.Equal(new[] { 15301, 0, 0 }, new[] { factDrg.GetDimDivision("M1531 "), factDrg.GetDimDivision("M1539"), factDrg.GetDimDivision(null) });
            Assert.Equal(new[] { 15302, 0, 0 }, new[] { factDrg.GetDimEmployee("Y1532 "), factDrg.GetDimEmployee("Y1539"), factDrg.GetDimEmployee(null) });
        }

        /// <summary>
        /// Writes one code into icdcm, keyed by cmcode, or into any other table such as icdop,
        /// keyed by cpcode. It always writes a main, female, non-baby code with a fixed
        /// modifiedtime.
        /// </summary>
        private static void Icd(string table, string code, string name, object effectDate)
        {
            TestDb.Run("IPD", "INSERT INTO " + table + " (" + (table == "icdcm" ? "cmcode" : "cpcode") + ", engname, chiname, ismain, sextype, isbaby, " +
                "effectdate, modifiedtime, drgcode, ctrlflag, hasdelete) VALUES (?, ?, '', 'Y', 'F', 'N', ?, ?, '001', '', 'N')",
                code, name, effectDate, new DateTime(2020, 5, 6, 7, 8, 9));
        }

        private static DataTable DimIcdRows(string code)
        {
            // Ordering by EndDate puts a closed version before the open one.
            return DataWarehouse("SELECT IcdType, EngName, Sex, StartDate, EndDate, UpdateTime FROM DimIcd WHERE IcdCode = @p0 ORDER BY EndDate", code);
        }

        [Fact]
        public void TransferDimIcdKeepsUnchangedCodesAndVersionsChangedOnes()
        {
            Icd("icdcm", "J14A", "kept", Start);
            Icd("icdcm", "J14B", "old name", Start);
            new DimIcdController().TransferDimIcd("IPD");
            // Stamp of the unchanged code after the first load. It is compared after the second
            // load to show the row was not rewritten.
            object stamp = DimIcdRows("J14A").Rows[0]["UpdateTime"];
            TestDb.Run("IPD", "UPDATE icdcm SET engname = 'new name' WHERE cmcode = 'J14B'");
            Icd("icdop", "J14C", "new code", Start);

            // The second load sees one unchanged code, one renamed code and one new code from
            // icdop.
            new DimIcdController().TransferDimIcd("IPD");

            DataTable a = DimIcdRows("J14A"), b = DimIcdRows("J14B"), c = DimIcdRows("J14C");
            Assert.Equal(1, a.Rows.Count);
            Assert.Equal(stamp, a.Rows[0]["UpdateTime"]);
            Assert.Equal(2, b.Rows.Count);
            // A changed code is versioned: the old row is closed with today's date, and a new row
            // opens with the new name and the open-ended end date.
            Assert.Equal(new object[] { "old name", DateTime.Today }, new[] { b.Rows[0]["EngName"], b.Rows[0]["EndDate"] });
            Assert.Equal(new object[] { "new name", new DateTime(2999, 12, 31) }, new[] { b.Rows[1]["EngName"], b.Rows[1]["EndDate"] });
            Assert.Equal(1, c.Rows.Count);
            // The icdop row is expected with IcdType "1", Sex 2 and its effectdate as StartDate.
            Assert.Equal(new object[] { "1", 2, Start }, new[] { c.Rows[0]["IcdType"], c.Rows[0]["Sex"], c.Rows[0]["StartDate"] });
        }

        [Fact]
        public void GetNewDimIcdStartsOnTheEffectDateElseOnTheDayOfTheLastChange()
        {
            // The source row is built in memory with string columns plus the two date columns, so
            // no database is involved.
            DataTable icd = new DataTable();
            foreach (string column in new[] { "IcdCode", "IcdType", "EngName", "ChtName", "IsMain", "Sex", "IsChild", "IsRare", "IsChronic", "IsSevere", "DrgCode", "OprCode" })
                icd.Columns.Add(column);
            icd.Columns.Add("StartDate", typeof(DateTime));
            icd.Columns.Add("StartDate1", typeof(DateTime));
            DateTime changed = new DateTime(2020, 5, 6, 7, 8, 9);
            icd.Rows.Add("J14D", "2", "", "", "Y", "M", "N", "Y", "N", "N", "", "", Start, changed);
            icd.Rows.Add("J14E", "2", "", "", "Y", "M", "N", "Y", "N", "N", "", "", DBNull.Value, changed);
            icd.Rows.Add("J14F", "2", "", "", "Y", "M", "N", "Y", "N", "N", "", "", Start, DBNull.Value);
            DimIcd dimIcd = new DimIcd("IPD");

            // Row 0 keeps StartDate even though StartDate1 is set. Row 1 falls back to StartDate1
            // with the time of day dropped. Row 2 keeps StartDate with StartDate1 null.
            Assert.Equal(new[] { Start, changed.Date, Start }, new[] { 0, 1, 2 }.Select(i => Convert.ToDateTime(dimIcd.GetNewDimIcd(icd.Rows[i])["StartDate"])));
        }

        [Fact]
        public void TransferDimEmployeeAndDivisionInsertOnlyNewRows()
        {
            // 14201 already exists in the warehouse, 14202 is new, and 14203 is expected to be
            // left out.
            TestDb.Run("HealthCare", "INSERT INTO Employee (EmpNo, EmpCode, EmpName, EmpType) VALUES (14201, 'Y141', 'source', 1), (14202, 'Y142', 'Dr B', 2), (14203, 'X143', 'not a doctor', 1)");
            TestDb.Run("HealthCare", "INSERT INTO Division (DivNo, DivCode, DivName) VALUES (14301, 'M141', 'source'), (14302, 'P142', 'Kids'), (14303, 'PET', 'Scan')");
            // The warehouse copies carry a different name from the source, so an overwrite would
            // show.
            TestDb.Run("DataWarehouse", "INSERT INTO DimEmployee (EmpNo, EmpCode, EmpName) VALUES (14201, 'Y141', 'kept')");
            TestDb.Run("DataWarehouse", "INSERT INTO DimDivision (DivNo, DivCode, DivName) VALUES (14301, 'M141', 'kept')");

            new DimIcdController().TransferDimEmpLoyee();
            new DimIcdController().TransferDimDivision();

            DataTable emp = DataWarehouse("SELECT EmpNo, EmpName, EmpType FROM DimEmployee WHERE EmpNo BETWEEN 14201 AND 14203 ORDER BY EmpNo");
            // 14201 keeps "kept" and an empty EmpType, so the existing row was not updated from
            // the source.
            Assert.Equal(new[] { "14201 kept ", "14202 Dr B 2" }, new[] { emp.Rows[0][0] + " " + emp.Rows[0][1] + " " + emp.Rows[0][2], emp.Rows[1][0] + " " + emp.Rows[1][1] + " " + emp.Rows[1][2] });
            Assert.Equal(2, emp.Rows.Count);
            DataTable div = DataWarehouse("SELECT DivName, BigDivName FROM DimDivision WHERE DivNo BETWEEN 14301 AND 14303 ORDER BY DivNo");
            // New divisions get a BigDivName: P142 is expected to get the group name given here,
            // and PET gets "other".
            Assert.Equal(new object[] { "kept", "Kids", "小儿科", "Scan", "other" }, new[] { div.Rows[0][0], div.Rows[1][0], div.Rows[1][1], div.Rows[2][0], div.Rows[2][1] });
            Assert.Equal(3, div.Rows.Count);
        }

        [Fact]
        public void TransferDimDrgReloadsEveryDrg()
        {
            // A warehouse-only DRG that the source lacks is expected to disappear, so the table is
            // reloaded rather than merged.
            TestDb.Run("DataWarehouse", "INSERT INTO DimDrg (DrgCode) VALUES ('J14X')");
            TestDb.Run("HealthCare", "INSERT INTO Drg (DrgCode, MdcCode, Weight, AvgDays, AvgAmount, MaxAmount, StartDate) VALUES ('J14Y', '05', 1.2345, 4.5, 30000, 90000, @p0)", Start);

            new DimIcdController().TransferDimDrg();

            Assert.Equal(0, DataWarehouse("SELECT DrgCode FROM DimDrg WHERE DrgCode = 'J14X'").Rows.Count);
            DataRow drg = DataWarehouse("SELECT MdcCode, DrgWeight, AvgDays, MaxAmount, MinAmount, StartDate, EndDate FROM DimDrg WHERE DrgCode = 'J14Y'").Rows[0];
            // MinAmount comes out 0 when the source gives none, and EndDate is the open-ended
            // date.
            Assert.Equal(new object[] { "05", 1.2345m, 4.5m, 90000m, 0m, Start, new DateTime(2999, 12, 31) }, drg.ItemArray);
        }

        [Theory]
        [InlineData("J16-1", 50000, 47848)]  // inside the limits: the DRG amount, 1.2 x 37230 x 1.071
        [InlineData("J16-2", 120000, 63848)] // above MaxAmount: plus 80% of the excess
        [InlineData("J16-3", 1000, 1000)]    // at MinAmount: the insured total
        public void UpdatePayPointRepricesTheLatestDrgRecordOfTheVisit(string visitNo, int amount, int payAmount)
        {
            // Weight 1.2, MaxAmount 100000 and MinAmount 1000. The DRG is named after the visit,
            // so each data row has its own.
            TestDb.Run("HealthCare", "INSERT INTO Drg (DrgCode, MdcCode, DivType, Weight, MaxAmount, MinAmount) VALUES (@p0, '05', 'M', 1.2, 100000, 1000)", visitNo);
            // Two records for the visit. Only the later one by DrgNo is expected to be repriced;
            // the first keeps 0.
            TestDb.Run("HealthCare", "INSERT INTO DrgRecord (VisitNo, BirthDay, DrgCode, PayAmount) VALUES (@p0, '1980-01-01', @p0, 0), (@p0, '1980-01-01', @p0, 0)", visitNo);

            // For J16-2: 1.2 × 37230 × 1.071 = 47848, plus 0.8 × (120000 − 100000) = 16000, gives
            // 63848.
            new DrgEncodeController(visitNo).UpdatePayPoint(amount);

            DataTable rows = TestDb.Query("HealthCare", "SELECT PayAmount FROM DrgRecord WHERE VisitNo = @p0 ORDER BY DrgNo", visitNo);
            Assert.Equal(new object[] { 0, payAmount }, new[] { rows.Rows[0][0], rows.Rows[1][0] });
        }

        [Fact]
        public void UpdatePayPointRepricesItsOwnVisitWhenAnotherControllerWasCreatedAfterIt()
        {
            TestDb.Run("HealthCare", "INSERT INTO Drg (DrgCode, MdcCode, DivType, Weight, MaxAmount, MinAmount) VALUES ('J24A', '05', 'M', 1.2, 100000, 1000)");
            TestDb.Run("HealthCare", "INSERT INTO DrgRecord (VisitNo, BirthDay, DrgCode, PayAmount) VALUES ('24001', '1980-01-01', 'J24A', 0), ('24002', '1980-01-01', 'J24A', 0)");
            // The second controller is created and dropped before the first is used.
            DrgEncodeController first = new DrgEncodeController("24001");
            new DrgEncodeController("24002");

            // Same DRG and amount as J16-1, so visit 24001 should get 47848 and visit 24002 should
            // stay 0.
            first.UpdatePayPoint(50000);

            DataTable rows = TestDb.Query("HealthCare", "SELECT PayAmount FROM DrgRecord WHERE VisitNo IN ('24001', '24002') ORDER BY VisitNo");
            Assert.Equal(new object[] { 47848, 0 }, new[] { rows.Rows[0][0], rows.Rows[1][0] });
        }

        [Theory]
        [InlineData("15", "S", 5, 0.23)]
        [InlineData("15", "S", 6, 0.09)]
        [InlineData("15", "M", 72, 0.1)]
        [InlineData("05", "M", 5, 0.91)]
        [InlineData("05", "M", 23, 0.23)]
        [InlineData("05", "M", 24, 0.15)]
        [InlineData("05", "P", 0, 0.66)]
        [InlineData("05", "P", 6, 0.21)]
        [InlineData("05", "P", 72, 0.1)]
        [InlineData("05", "S", 3, 0)]
        [InlineData("15", "M", 73, 0)]
        public void GetChildAddGoesByAgeBandMdcAndDivisionType(string mdc, string divType, int months, double childAdd)
        {
            // The birth date is today minus the given months, so the rows probe each side of the
            // band edges at 5/6, 23/24 and 72/73 months. MDC 05 with type S gives 0 even at 3
            // months.
            Assert.Equal((decimal)childAdd, new DrgEncodeController("-1").GetChildAdd(mdc, divType, DateTime.Today.AddMonths(-months)));
        }

        [Fact]
        public void GetPayAmountAddsTheChildRateToTheBaseRate()
        {
            // This agrees with the J16 amounts: 37230 × 1.2 × (1.071 + 0.1) = 52315.596, expected
            // as 52315.60.
            Assert.Equal(52315.60m, new DrgEncodeController("-1").GetPayAmount(0.1m, 1.2m));
        }
    }
}
