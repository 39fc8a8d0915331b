/*
 * Runs AccountController's billing entry points against the HealthCare and IPD databases and
 * checks the rows they leave behind. The static constructor seeds shared prices, a DRG code and a
 * usage once. Each test inserts its own admission with Admission, executed order items with Item
 * and prices with Price, calls one entry point, and reads results back through Acnt, Codes and Hc.
 * IPD statements bind values to positional ? markers in argument order, and HealthCare statements
 * bind to @p0, @p1 and so on. Each test uses its own visit numbers, and charts are filtered by
 * number, so one test's rows do not reach another's assertions.
 */
using System;
using System.Data;
using System.Linq;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    /// <summary>
    /// The inpatient billing jobs (J3-J10) and the charge rules under them, run from
    /// AccountController on admissions each test inserts (chart number = visit number, one zone each).
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// The admission starts five days ago and every order item is dated yesterday at 09:00, so
        /// each item falls inside the stay.
        /// </summary>
        static readonly DateTime Admit = DateTime.Today.AddDays(-5);
        static readonly DateTime Treat = DateTime.Today.AddDays(-1).AddHours(9);
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets a fresh controller.
        /// </summary>
        readonly AccountController _acc = new AccountController();

        /// <summary>
        /// These run once for the class: every surcharge and band code is priced at 10, DRG ACC01
        /// is given weight 1 with bounds 10 and 100000, and usage ACCTID is given RepeatValue 1.
        /// </summary>
        static AccountTests()
        {
            foreach (string code in new[] { "HD26011", "HD26012", "HD26013", "HD26014", "HD26015", "05220", "05221", "93020", "535",
                "37034", "37035", "37036", "37037", "37038", "37039", "37040", "37041" })
                Price(code, 10);
            TestDb.Run("HealthCare", "INSERT INTO Drg (DrgCode, MdcCode, Weight, DivType, MaxAmount, MinAmount) VALUES ('ACC01', '01', 1, 'M', 100000, 10)");
            TestDb.Run("HealthCare", "INSERT INTO MedUsageTime (UsageNo, TimePoint, RepeatValue) VALUES ('ACCTID', '111', 1)");
        }

        static void Price(string code, decimal amt)
        {
            // ON CONFLICT DO NOTHING lets several tests price the same code without failing on
            // mprice. The Dprice insert has no such clause.
            TestDb.Run("IPD", "INSERT INTO mprice VALUES (?, '', '10', 'N', 'N', '', 1, '1') ON CONFLICT DO NOTHING", code);
            TestDb.Run("IPD", "INSERT INTO Dprice VALUES (?, '2', '2000-01-01', ?, 0, '', 'N', '', '', 'N')", code, amt);
        }

        /// <summary>An admitted patient (PtType 2, born 1980) with its IPD admission and DRG record.</summary>
        static void Admission(int visit, string zone, int nextSeq = 1, string ckout = "", string status = "")
        {
            // The chart number and the visit number are the same value, and the last value is the
            // patient type.
            TestDb.Run("HealthCare", "INSERT INTO VisitRecord VALUES (@p0, @p1, @p2, @p3, '2')", visit, visit, Admit, zone);
            // The status argument sets the stay's charge status. The 2999-12-31 dates mark the
            // time fields as unset.
            TestDb.Run("HealthCare", "INSERT INTO InPatient VALUES (@p0, '2999-12-31', @p1, 0, '2999-12-31', 0)", visit, status);
            // DrgRecord keys the visit as a string, which is why later queries pass visit numbers
            // as strings.
            TestDb.Run("HealthCare", "INSERT INTO DrgRecord (VisitNo, BirthDay, DrgCode, PayAmount) VALUES (@p0, '1980-01-01', 'ACC01', 0)", visit.ToString());
            // ckout marks the admission for the ForOutPt variants. nextSeq is the NextAcntSeq that
            // the posted row's sequence is derived from.
            TestDb.Run("IPD", "INSERT INTO ptinp VALUES (?, ?, 1, 'NS1', 'MED', '', '2', 'DR1', ?, ?)", visit, Admit, ckout, nextSeq);
            TestDb.Run("IPD", "INSERT INTO ptinfo VALUES (?, '1980-01-01')", visit);
        }

        /// <summary>One executed order item (its own order and code set row) billed at the price code.</summary>
        static void Item(int visit, int item, string price, int medType = 1000, decimal totQty = 2, string tranCode = "5",
            string status = "Y", string usage = "QD", int way = 1, int drugType = 0, string unit = "tab", int keep = 0, int accountNo = 0)
        {
            TestDb.Run("HealthCare", "INSERT INTO MedOrder VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 0, 0, 0, 0, '')", item, visit, Treat, Treat, medType, tranCode, Treat);
            // TotQty and its absolute value are both stored, so a negative totQty, as used for
            // take-home drugs, still records a positive quantity.
            TestDb.Run("HealthCare", "INSERT INTO MedItem VALUES (@p0, @p1, @p2, 1, @p3, false, @p4, @p5, 1, @p6, @p7, @p8, @p9, 0, 0, @p10, @p11, '2999-12-31', 0)",
                item, item, "I" + item, accountNo, usage, way, totQty, Math.Abs(totQty), Treat, status, Treat, keep);
            // Links item code "I" + item to the price code with the given unit and drug type;
            // these are the fields the surcharge rules key on.
            TestDb.Run("HealthCare", "INSERT INTO MedCodeSet VALUES (@p0, @p1, 1, @p2, 0, @p3, 0, '2000-01-01', '2999-12-31', true, false, '')", "I" + item, price, unit, drugType);
        }

        static DataRow[] Acnt(int chart)
        {
            // Ordering by AcntSeq makes the indexes stable: rows[0] is always the lowest sequence
            // of the chart.
            return TestDb.Query("IPD", "SELECT * FROM InpAcnt WHERE ChartNo = ? ORDER BY AcntSeq", chart).Select();
        }

        static string[] Codes(int chart)
        {
            // Codes are trimmed so that padded stored values compare equal to plain strings.
            return Acnt(chart).Select(r => r["PriceCode"].ToString().Trim()).ToArray();
        }

        static object Hc(string sql, params object[] values)
        {
            // Returns only the first column of the first row, and throws when the query returns no
            // rows.
            return TestDb.Query("HealthCare", sql, values).Rows[0][0];
        }

        /// <summary>Asserts the drug row: code, qty 1, TQty 2 at 50 = 100, and the item marked with its sequence.</summary>
        static void AssertPosted(int visit, string price, int seq = 502)
        {
            // Single fails if the price code was posted zero times or more than once.
            DataRow r = Acnt(visit).Single(a => a["PriceCode"].ToString().Trim() == price);
            Assert.Equal(seq, Convert.ToInt32(r["AcntSeq"]));
            // With the default totQty of 2 at price 50, the row expects Qty 1, TQty 2 and 2 × 50 =
            // 100 for both amounts.
            Assert.Equal(new[] { 1m, 2m, 100m, 100m }, new[] { r["Qty"], r["TQty"], r["OrigAmt"], r["RealAmt"] }.Select(Convert.ToDecimal));
            // This assumes the visit has exactly one order item: its AccountNo must equal the
            // posted row's sequence.
            Assert.Equal(seq, Convert.ToInt32(Hc("SELECT AccountNo FROM MedItem WHERE OrderNo IN (SELECT OrderNo FROM MedOrder WHERE VisitNo = @p0)", visit)));
        }

        [Fact]
        public void TransferAccountBillsOneAdmission()
        {
            Admission(3001, "Z3");
            Price("P3001", 50);
            Item(3001, 30011, "P3001");

            // ptinp starts with NextAcntSeq 1, so the row posts at 1 + 501 = 502, and the counter
            // moves on to 2.
            Assert.True(_acc.TransferAccount("IPD", "Z3", "3001", "3001"));

            AssertPosted(3001, "P3001");
            Assert.Equal(2, Convert.ToInt32(TestDb.Query("IPD", "SELECT NextAcntSeq FROM ptinp WHERE ChartNo = ?", 3001).Rows[0][0]));
            // NhiAmt is the insured total, which here is the single 100 row.
            Assert.Equal(100m, Convert.ToDecimal(Hc("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 3001)));
            // weight 1 x 37230 x 1.071 = 39873.33, the total lying between MinAmount and MaxAmount
            Assert.Equal(39873, Convert.ToInt32(Hc("SELECT PayAmount FROM DrgRecord WHERE VisitNo = @p0", "3001")));
        }

        [Fact]
        public void TransferAccountAllZoneBillsEveryInpatientOfTheZone()
        {
            Admission(4001, "Z4");
            Admission(4002, "Z4");
            Price("P4001", 50);
            Item(4001, 40011, "P4001");
            Item(4002, 40021, "P4001");

            // One call over zone Z4 must bill both admissions, each posting at 502.
            _acc.TransferAccountAllZone("IPD", "Z4");

            foreach (int visit in new[] { 4001, 4002 })
            {
                AssertPosted(visit, "P4001");
                Assert.Equal(100m, Convert.ToDecimal(Hc("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", visit)));
            }
        }

        [Fact]
        public void TransferAccountZoneWideBillsTheDrugRows()
        {
            Admission(5001, "Z5");
            Price("P5001", 50);
            Item(5001, 50011, "P5001");

            // The zone-only overload bills the same drug row and updates the same totals as the
            // single-admission call.
            _acc.TransferAccount("IPD", "Z5");

            AssertPosted(5001, "P5001");
            Assert.Equal(100m, Convert.ToDecimal(Hc("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 5001)));
            Assert.Equal(39873, Convert.ToInt32(Hc("SELECT PayAmount FROM DrgRecord WHERE VisitNo = @p0", "5001")));
        }

        [Fact]
        public void HlAmtAccountStoresTheInsuredChargedTotal()
        {
            Admission(6001, "Z6");
            string ins = "INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, RealAmt, IsSelf, IsCharge, Performer) VALUES (6001, ?, 1, ?, ?, ?, 'Y', 'DR1')";
            TestDb.Run("IPD", ins, Admit, 502, 120.5, "N");
            TestDb.Run("IPD", ins, Admit, 503, 30, "N");
            TestDb.Run("IPD", ins, Admit, 504, 999, "Y");

            // Only the rows with IsSelf 'N' count toward NhiAmt: 120.5 + 30 = 150.5, and the
            // IsSelf 'Y' row of 999 is left out.
            _acc.HlAmtAccount("IPD", "Z6");

            Assert.Equal(150.5m, Convert.ToDecimal(Hc("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 6001)));
        }

        [Theory]
        [InlineData(7001, false)]
        [InlineData(7002, true)]
        public void TransferCencelAccountReversesAPostedDrug(int visit, bool outPt)
        {
            Admission(visit, "Z7", ckout: outPt ? "1" : "");
            Price("P" + visit, 50);
            // The item already points at the posted row 502, which is inserted next, so the
            // reversal has a row to undo.
            Item(visit, visit * 10 + 1, "P" + visit, accountNo: 502);
            TestDb.Run("IPD", "INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, PriceCode, RealAmt, IsSelf, IsCharge, Performer) VALUES (?, ?, 1, 502, ?, 100, 'N', 'Y', 'DR1')",
                visit, Admit, "P" + visit);

            bool done = outPt ? _acc.TransferCencelAccountForOutPt("IPD", "Z7", visit.ToString(), visit.ToString(), "I" + (visit * 10 + 1), 502)
                              : _acc.TransferCencelAccount("IPD", "Z7", visit.ToString(), visit.ToString(), "I" + (visit * 10 + 1), 502);

            Assert.True(done);
            // After the reversal, rows[0] is the original 502, which links to reversal 503, and
            // rows[1] is 503, which links back to 502 and carries every amount negated.
            DataRow[] rows = Acnt(visit);
            Assert.Equal("503", rows[0]["RollbackAcntSeq"].ToString());
            Assert.Equal("502", rows[1]["RollbackAcntSeq"].ToString());
            Assert.Equal(new[] { -1m, -2m, -100m, -100m }, new[] { rows[1]["Qty"], rows[1]["TQty"], rows[1]["OrigAmt"], rows[1]["RealAmt"] }.Select(Convert.ToDecimal));
            // The item's AccountNo becomes the negated reversal sequence, -503.
            Assert.Equal(-503, Convert.ToInt32(Hc("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", visit * 10 + 1)));
        }

        [Theory]
        [InlineData(8001, false)]
        [InlineData(8002, true)]
        public void TransferOutAccountBillsTakeHomeDrugsAndClosesTheStay(int visit, bool outPt)
        {
            Admission(visit, "Z8", ckout: outPt ? "1" : "");
            Price("P" + visit, 50);
            // take-home: MedType 1400-1499, TranCode 2, no treatment status, TotQty -2 days of three doses
            Item(visit, visit * 10 + 1, "P" + visit, medType: 1450, totQty: -2, tranCode: "2", status: "", usage: "ACCTID");
            // and a treatment of today, settled only by the inpatient discharge
            TestDb.Run("HealthCare", "INSERT INTO TreatRecord VALUES (@p0, @p1, @p2, @p3, 0, '', 1, 0, 0, 0, @p3, 'Y')", visit, visit, "T" + visit, DateTime.Now);
            TestDb.Run("HealthCare", "INSERT INTO MedCodeSet VALUES (@p0, @p0, 1, '', 0, 0, 0, '2000-01-01', '2999-12-31', true, false, '')", "T" + visit);
            Price("T" + visit, 30);

            Assert.True(outPt ? _acc.TransferOutAccountForOutPt("IPD", "Z8", visit.ToString(), visit.ToString())
                              : _acc.TransferOutAccount("IPD", "Z8", visit.ToString(), visit.ToString()));

            // Only the inpatient discharge bills today's treatment, once; the outpatient variant
            // posts no T row and leaves TreatRecord.AccountNo at 0.
            Assert.Equal(outPt ? 0 : 1, Codes(visit).Count(c => c == "T" + visit));
            Assert.Equal(outPt, Convert.ToInt32(Hc("SELECT AccountNo FROM TreatRecord WHERE TreatNo = @p0", visit)) == 0);
            DataRow r = Acnt(visit).Single(a => a["PriceCode"].ToString().Trim() == "P" + visit);
            // The take-home row carries this exact Remark text.
            Assert.Equal("出院带回", r["Remark"].ToString());
            Assert.Equal(new[] { 6m, 300m }, new[] { r["TQty"], r["RealAmt"] }.Select(Convert.ToDecimal));
            Assert.Equal(Convert.ToInt32(r["AcntSeq"]), Convert.ToInt32(Hc("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", visit * 10 + 1)));
            // Both variants close the stay by setting ChargeStatus to C.
            Assert.Equal("C", Hc("SELECT ChargeStatus FROM InPatient WHERE VisitNo = @p0", visit).ToString());
        }

        [Fact]
        public void TransferCencelAccountReopensTheStay()
        {
            Admission(9001, "Z9", status: "C");

            // The overload without an item reopens a closed stay: ChargeStatus goes from C to
            // blank and PreDischargeTime is reset to 2999-12-31.
            Assert.True(_acc.TransferCencelAccount("IPD", "Z9", "9001", "9001"));

            Assert.Equal("", Hc("SELECT ChargeStatus FROM InPatient WHERE VisitNo = @p0", 9001).ToString().Trim());
            Assert.Equal(new DateTime(2999, 12, 31), Convert.ToDateTime(Hc("SELECT PreDischargeTime FROM InPatient WHERE VisitNo = @p0", 9001)));
        }

        [Fact]
        public void TransferOutAccountFindsTheVisitByAdmitDate()
        {
            Admission(10001, "Z10");

            // The call returns the visit number whose admission date matches. With a date one day
            // later it returns the visit argument, -1, unchanged.
            Assert.Equal("10001", _acc.TransferOutAccount("IPD", "Z10", "10001", "-1", Admit));
            Assert.Equal("-1", _acc.TransferOutAccount("IPD", "Z10", "10001", "-1", Admit.AddDays(1)));
        }

        /// <summary>
        /// With TPN type 1370, a TotQty of 250 maps to HD26011, 251 to HD26012 and 3000 to HD26015.
        /// Each is posted after the drug and before surcharge 05220.
        /// </summary>
        [Theory]
        [InlineData(11001, 250, "HD26011")]
        [InlineData(11002, 251, "HD26012")]
        [InlineData(11003, 3000, "HD26015")]
        public void TpnIsBandedByTotalQuantity(int visit, int qty, string band)
        {
            Admission(visit, "Z11");
            Price("P" + visit, 1);
            Item(visit, visit * 10 + 1, "P" + visit, medType: 1370, totQty: qty);

            _acc.TransferAccount("IPD", "Z11", visit.ToString(), visit.ToString());

            Assert.Equal(new[] { "P" + visit, band, "05220" }, Codes(visit));
        }

        /// <summary>
        /// Two items of the same type on the same day get one surcharge: 05220 for type 1370 in
        /// tablets, and 05221 for type 1362 in vials with drug type -1000.
        /// </summary>
        [Theory]
        [InlineData(12001, 1370, 0, "tab", "05220")]
        [InlineData(12002, 1362, -1000, "vial", "05221")]
        public void DailySurchargeIsChargedOncePerUseDate(int visit, int medType, int drugType, string unit, string code)
        {
            Admission(visit, "Z12");
            Price("P" + visit, 1);
            Item(visit, visit * 10 + 1, "P" + visit, medType: medType, drugType: drugType, unit: unit);
            Item(visit, visit * 10 + 2, "P" + visit, medType: medType, drugType: drugType, unit: unit);

            _acc.TransferAccount("IPD", "Z12", visit.ToString(), visit.ToString());

            Assert.Equal(1, Codes(visit).Count(c => c == code));
            Assert.Equal(2, Codes(visit).Count(c => c == "P" + visit));
        }

        /// <summary>
        /// The test expects this mapping of route and keep time to code: way 1017 with 1 gives
        /// 37034, way 2 with 4 gives 37039, and way 2 with -481 gives 37041. The band code follows
        /// surcharge 05221.
        /// </summary>
        [Theory]
        [InlineData(13001, 1017, 1, "37034")]
        [InlineData(13002, 2, 4, "37039")]
        [InlineData(13003, 2, -481, "37041")]
        public void KeepTimeIsBandedByRouteAndMinutes(int visit, int way, int keep, string band)
        {
            Admission(visit, "Z13");
            Price("P" + visit, 1);
            Item(visit, visit * 10 + 1, "P" + visit, medType: 1362, drugType: -1000, unit: "vial", way: way, keep: keep);

            _acc.TransferAccount("IPD", "Z13", visit.ToString(), visit.ToString());

            Assert.Equal(new[] { "P" + visit, "05221", band }, Codes(visit));
        }

        /// <summary>
        /// A NextAcntSeq below 502 is shifted by 501, so 7 posts at 508, while 600 posts at 600
        /// unchanged. Either way the counter moves to next + 1.
        /// </summary>
        [Theory]
        [InlineData(14001, 7, 508)]
        [InlineData(14002, 600, 600)]
        public void SequencesBelow502AreShiftedBy501(int visit, int next, int seq)
        {
            Admission(visit, "Z14", nextSeq: next);
            Price("P" + visit, 50);
            Item(visit, visit * 10 + 1, "P" + visit);

            _acc.TransferAccount("IPD", "Z14", visit.ToString(), visit.ToString());

            AssertPosted(visit, "P" + visit, seq);
            Assert.Equal(next + 1, Convert.ToInt32(TestDb.Query("IPD", "SELECT NextAcntSeq FROM ptinp WHERE ChartNo = ?", visit).Rows[0][0]));
        }

        /// <summary>
        /// Two 32001 X-rays on the same day: the first posts at 100, and the second posts as 32002
        /// at 80, which is 80% of 100.
        /// </summary>
        [Fact]
        public void RepeatXrayOnTheSameDayIsBilledAsTheNextCodeAt80Percent()
        {
            Admission(15001, "Z15");
            Price("32001", 50);
            Item(15001, 150011, "32001");
            Item(15001, 150012, "32001");

            _acc.TransferAccount("IPD", "Z15", "15001", "15001");

            Assert.Equal(new[] { "32001:100", "32002:80" },
                Acnt(15001).Select(r => r["PriceCode"].ToString().Trim() + ":" + Convert.ToDecimal(r["RealAmt"]).ToString("0")).OrderBy(s => s));
        }

        /// <summary>
        /// Each of the two blood units posts its own code, its bld16-1 handling charge and
        /// cross-match 93020, while 535 posts once for the day. Ordinal ordering puts digits first,
        /// then uppercase, then lowercase.
        /// </summary>
        [Fact]
        public void BloodProductAddsHandlingCrossMatchAndDailySurcharge()
        {
            Admission(16001, "Z16");
            Price("BLD16", 500);
            Price("bld16-1", 20);
            Item(16001, 160011, "BLD16", medType: 2112, tranCode: "6");
            Item(16001, 160012, "BLD16", medType: 2112, tranCode: "6");

            _acc.TransferAccount("IPD", "Z16", "16001", "16001");

            string[] codes = Codes(16001);
            Assert.Equal(new[] { "535", "93020", "93020", "BLD16", "BLD16", "bld16-1", "bld16-1" }, codes.OrderBy(c => c, StringComparer.Ordinal));
            // Every order item of the visit must end with a positive AccountNo.
            Assert.True(Convert.ToInt32(Hc("SELECT Min(AccountNo) FROM MedItem WHERE OrderNo IN (SELECT OrderNo FROM MedOrder WHERE VisitNo = @p0)", 16001)) > 0);
        }

        [Theory]
        [InlineData(17001, 1000, "5", "P17001")]
        [InlineData(17002, 1370, "5", "HD26011")]
        [InlineData(17003, 2112, "6", "93020")]
        [InlineData(17004, 1000, "5", "P17005")]
        public void ItemNotYetPreBilledIsBilledWithItsSurcharges(int visit, int medType, string tranCode, string code)
        {
            Admission(visit, "Z17");
            Price("P" + visit, 50);
            Item(visit, visit * 10 + 1, "P" + visit, medType: medType, tranCode: tranCode);
            // A null PreAccountDate marks the item as not yet pre-billed. The run must still bill
            // it with its rule's code: plain, TPN band, blood cross-match, or the spread code.
            TestDb.Run("HealthCare", "UPDATE MedItem SET PreAccountDate = NULL WHERE ItemNo = @p0", visit * 10 + 1);
            if (medType == 2112)
                Price("p" + visit + "-1", 20);
            if (code == "P17005")
            {   // a special material (PriceType 3) spread into its own price code
                TestDb.Run("IPD", "UPDATE mprice SET PriceType = '3' WHERE PriceCode = ?", "P" + visit);
                TestDb.Run("IPD", "UPDATE Dprice SET inpspreadcode = PriceCode WHERE PriceCode = ?", "P" + visit);
                TestDb.Run("IPD", "INSERT INTO dpricespread VALUES (?, ?, 1, 'N')", "P" + visit, code);
                Price(code, 30);
            }

            Assert.True(_acc.TransferAccount("IPD", "Z17", visit.ToString(), visit.ToString()));

            Assert.Contains(code, Codes(visit));
        }

        /// <summary>
        /// Across a zone-wide run, a type 2590 item is posted exactly once and adds no surcharge
        /// rows.
        /// </summary>
        [Fact]
        public void ZoneWideRunBillsA2590ItemOnce()
        {
            Admission(17011, "Z18");
            Price("P17011", 50);
            Item(17011, 170111, "P17011", medType: 2590);

            _acc.TransferAccount("IPD", "Z18");

            Assert.Equal(new[] { "P17011" }, Codes(17011));
        }

        /// <summary>
        /// A TotQty of 3001, above the largest banded value of 3000, must map to HD26015 from each
        /// of the three entry points. Each run gets its own zone so that runs do not bill each
        /// other's admissions.
        /// </summary>
        [Theory]
        [InlineData(17021, "Z19", 0)]
        [InlineData(17022, "Z20", 1)]
        [InlineData(17023, "Z21", 2)]
        public void TpnAbove3000TakesTheTopBandInEveryRun(int visit, string zone, int run)
        {
            Admission(visit, zone);
            Price("P" + visit, 1);
            Item(visit, visit * 10 + 1, "P" + visit, medType: 1370, totQty: 3001);

            if (run == 0)
                _acc.TransferAccount("IPD", zone, visit.ToString(), visit.ToString());
            else if (run == 1)
                _acc.TransferAccount("IPD", zone);
            else
                _acc.TransferAccountAllZone("IPD", zone);

            Assert.Equal(new[] { "P" + visit, "HD26015", "05220" }, Codes(visit));
        }

        /// <summary>
        /// Reversing sequence 5 is expected to post the reversal at 507 and to link the original
        /// row 5 to it.
        /// </summary>
        [Fact]
        public void ReversalOfALowSequenceLinksTheOriginalToTheShiftedReversalRow()
        {
            Admission(17031, "Z22");
            Price("P17031", 50);
            Item(17031, 170311, "P17031", accountNo: 5);
            TestDb.Run("IPD", "INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, PriceCode, RealAmt, IsSelf, IsCharge, Performer) VALUES (?, ?, 1, 5, ?, 100, 'N', 'Y', 'DR1')",
                17031, Admit, "P17031");

            Assert.True(_acc.TransferCencelAccount("IPD", "Z22", "17031", "17031", "I170311", 5));

            DataRow[] rows = Acnt(17031);
            Assert.Equal(new[] { 5, 507 }, rows.Select(r => Convert.ToInt32(r["AcntSeq"])));
            Assert.Equal("507", rows[0]["RollbackAcntSeq"].ToString());
        }

        /// <summary>
        /// The drug at 502 has a linked charge at 503. The reversal must also undo that charge:
        /// rows[1], which is 503, links to 505, and rows[3], which is 505, is P17042 at -30 and
        /// links back to 503.
        /// </summary>
        [Fact]
        public void ReversalAlsoReversesALinkedChargeWithoutPerformTime()
        {
            Admission(17041, "Z23");
            Price("P17041", 50);
            Item(17041, 170411, "P17041", accountNo: 502);
            TestDb.Run("IPD", "INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, PriceCode, RealAmt, IsSelf, IsCharge, Performer) VALUES (?, ?, 1, 502, ?, 100, 'N', 'Y', 'DR1')",
                17041, Admit, "P17041");
            // a charge added with the drug (GroupSeq 502) and, as for order types 2000-2589, no perform time
            TestDb.Run("IPD", "INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, StartUseDate, EndUseDate, PriceCode, UseDate, GroupSeq, IsCharge, OrigAmt, RealAmt, " +
                "AddRate, DiscountRate, StartDateTime, EndDateTime, Qty, TQty, Performer) VALUES (?, ?, 1, 503, ?, ?, 'P17042', ?, '502', 'Y', 30, 30, 100, 100, ?, ?, 1, 1, 'DR1')",
                17041, Admit, Treat, Treat, Treat, Treat, Treat);

            Assert.True(_acc.TransferCencelAccount("IPD", "Z23", "17041", "17041", "I170411", 502));

            DataRow[] rows = Acnt(17041);
            Assert.Equal("505", rows[1]["RollbackAcntSeq"].ToString());
            Assert.Equal(new[] { "P17042", "503", "-30" },
                new[] { rows[3]["PriceCode"].ToString().Trim(), rows[3]["RollbackAcntSeq"].ToString(), Convert.ToDecimal(rows[3]["RealAmt"]).ToString("0") });
        }
    }
}
