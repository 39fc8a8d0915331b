/*
 * Seeds admissions, code sets, prices and orders into the HealthCare and IPD databases through
 * TestDb, then runs the zone, visit and discharge transfers of the supply, special-care and
 * treatment controllers. Each test checks three results: the charge rows in InpAcnt, the AccountNo
 * written back to MedItem or TreatRecord, and the NhiAmt total of InPatient. Each test uses its
 * own chart/visit number and zone, so their rows stay apart in the shared databases. A reversal
 * writes a negative charge, links it and the original to each other through RollbackAcntSeq, and
 * stores the negative of its sequence as the item's AccountNo.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    /// <summary>
    /// J11 supplies (MedAddCountController), J12 special care (SpceiallyCareController,
    /// SpceiallyCare) and J13 treatments (TreatRecordController) on the database replacement.
    /// Each test has its own chart/visit number (the same number) and zone.
    /// </summary>
    public class CareTests
    {
        /// <summary>
        /// Connection name of the inpatient database. It is passed both to TestDb and to the
        /// controllers as their first argument.
        /// </summary>
        private const string Ipd = "IPD";
        /// <summary>
        /// Admit is ten days back, so every item date below falls inside the stay.
        /// </summary>
        private static readonly DateTime Admit = DateTime.Today.AddDays(-10);
        /// <summary>
        /// Day1 is three days back at 10:00, a day before today, which the visit runs post.
        /// </summary>
        private static readonly DateTime Day1 = DateTime.Today.AddDays(-3).AddHours(10);
        /// <summary>
        /// Now is today at 00:01, so items with it fall on the current day, which the visit runs
        /// leave for the discharge run.
        /// </summary>
        private static readonly DateTime Now = DateTime.Today.AddMinutes(1);

        private static void Hc(string sql, params object[] values) { TestDb.Run("HealthCare", sql, values); }
        private static void Ip(string sql, params object[] values) { TestDb.Run(Ipd, sql, values); }

        // An admission still in hospital: the visit number is also the chart number.
        private static void Visit(int no, string zone)
        {
            // Visit number and chart number both take @p0. The DischargeTime of 2999-12-31 keeps
            // the stay open, and NhiAmt starts at 999 so a test can see that a run recomputed it.
            Hc("INSERT INTO VisitRecord VALUES (@p0, @p0, @p1, @p2, '2')", no, Admit, zone);
            Hc("INSERT INTO InPatient (VisitNo, DischargeTime, ChargeStatus, NhiAmt) VALUES (@p0, '2999-12-31', 'N', 999)", no);
            // Admit is also the check-in date here, with duplicate number 1; the InpAcnt rows
            // inserted by the tests use the same pair.
            Ip("INSERT INTO ptinp VALUES (?, ?, 1, 'NS1', '0100', '', '2', 'D01', '', 0)", no, Admit);
            Ip("INSERT INTO ptinfo VALUES (?, ?)", no, new DateTime(1970, 1, 1));
        }

        /// <summary>
        /// Adds a code-set row valid from 2000 to 2999. When oldCode is given, the charge is posted
        /// under it; when it is empty, it is posted under nhiCode, as CARE-C1 with 57003C is billed
        /// as 57003.
        /// </summary>
        private static void Code(string item, string oldCode, double saleRate, string doseUnit, int medType, string nhiCode)
        {
            Hc("INSERT INTO MedCodeSet VALUES (@p0, @p1, @p2, @p3, 0, @p4, 0, '2000-01-01', '2999-12-31', true, true, @p5)",
                item, oldCode, saleRate, doseUnit, medType, nhiCode);
        }

        private static void Price(string code, double amt)
        {
            // Both inserts are guarded by NOT EXISTS, so tests pricing the same code, such as
            // 57003, add no duplicate rows. The first amount set for a code holds for the whole
            // run.
            Ip("INSERT INTO mprice SELECT ?, ?, '01', 'N', 'N', '', 0, '1' WHERE NOT EXISTS (SELECT 1 FROM mprice WHERE PriceCode = ?)", code, code, code);
            Ip("INSERT INTO Dprice SELECT ?, '2', '2020-01-01', ?, 0, ?, 'N', '', '', 'N' WHERE NOT EXISTS (SELECT 1 FROM Dprice WHERE PriceCode = ?)", code, amt, code, code);
        }

        // One order with one item, both numbered no.
        private static void Item(int no, int visit, int medType, string code, double dose, double qty, DateTime time, int keepTime = 0)
        {
            // Order and item share the number no. The order's time fills three of its columns and
            // the item's qty two of its, so quantity and time are each set in one place.
            Hc("INSERT INTO MedOrder VALUES (@p0, @p1, @p2, @p2, @p3, '2', @p2, 0, 0, 0, 0, '')", no, visit, time, medType);
            Hc("INSERT INTO MedItem VALUES (@p0, @p0, @p1, 1, 0, false, '1', 0, @p2, @p3, @p3, @p4, 'Y', 0, 0, @p4, @p5, '2999-12-31', 0)",
                no, code, dose, qty, time, keepTime);
        }

        private static void Treat(int no, int visit, string code, double qty, DateTime time)
        {
            // The treatment's qty fills two of its columns, like an item's.
            Hc("INSERT INTO TreatRecord VALUES (@p0, @p1, @p2, @p3, 0, '1', @p4, 0, 0, 0, @p3, 'Y')", no, visit, code, time, qty);
        }

        /// <summary>
        /// Reads the first column of the first row as an int. It throws when the query returns no
        /// row.
        /// </summary>
        private static int HcInt(string sql, int key)
        {
            return Convert.ToInt32(TestDb.Query("HealthCare", sql, key).Rows[0][0]);
        }

        // The charges of a chart as "AcntSeq PriceCode TQty OrigAmt RollbackAcntSeq".
        private static string[] Acnt(int chart)
        {
            // The format string is trimmed, so an entry with no RollbackAcntSeq reads as four
            // fields, such as "501 CS1 1 80", and a reversed one as five. Quantities and amounts
            // print with at most two decimals under the invariant culture.
            return TestDb.Query(Ipd, "SELECT * FROM InpAcnt WHERE ChartNo = ? ORDER BY AcntSeq", chart).Rows.Cast<DataRow>()
                .Select(r => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:0.##} {3:0.##} {4}", r["AcntSeq"],
                    r["PriceCode"].ToString().Trim(), r["TQty"], r["OrigAmt"], r["RollbackAcntSeq"]).Trim()).ToArray();
        }

        [Fact]
        public void SuppliesZoneRunPostsItemAndRepricesSelfPayKeepTime()
        {
            Visit(740101, "CZ1");
            Code("CARE-V1", "CV1", 1, "vial", -1000, "");
            Price("CV1", 200);
            Price("37038", 10); // the keep-time price AccountTests also sets
            // The day already holds an insured 05221 and a self-pay 37038 keep-time charge.
            Ip("INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, PriceCode, UseDate, IsSelf, OrigAmt, RealAmt, TQty) VALUES (?, ?, 1, 1, '05221', ?, 'N', 50, 50, 1)", 740101, Admit, Day1.Date);
            Ip("INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, PriceCode, UseDate, IsSelf, OrigAmt, RealAmt, TQty) VALUES (?, ?, 1, 2, '37038', ?, 'Y', 999, 999, 1)", 740101, Admit, Day1.Date);
            Item(740101, 740101, 1362, "CARE-V1", 1, 2, Day1, 1);

            // This overload takes only the zone and runs every admission in it.
            new MedAddCountController().TransferMedAddCount(Ipd, "CZ1");

            // The keep-time item turns the day's self-pay 37038 entry into an insured one at its
            // price of 10. The vial is posted as 504 at 2 × 200 = 400.
            Assert.Equal(new[] { "1 05221 1 50", "2 37038 1 10", "504 CV1 2 400" }, Acnt(740101));
            Assert.Equal("N", TestDb.Query(Ipd, "SELECT IsSelf FROM InpAcnt WHERE ChartNo = ? AND AcntSeq = 2", 740101).Rows[0][0].ToString());
            Assert.Equal(504, HcInt("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", 740101));
            // The posted supply also gets one Dstatud row with SheetType 'Z'.
            Assert.Equal(1, TestDb.Query(Ipd, "SELECT * FROM Dstatud WHERE ChartNo = ? AND SheetType = 'Z'", 740101).Rows.Count);
        }

        [Fact]
        public void SuppliesVisitRunChargesByAddCountThresholdThenDischargeBillsTodayAndRefreshesInsuredTotal()
        {
            Visit(740201, "CZ2");
            // The insured total stays below MinAmount, so the DRG pay point is the total itself.
            Hc("INSERT INTO Drg (DrgCode, MdcCode, Weight, DivType, MaxAmount, MinAmount) VALUES ('CZ2', '01', 1, 'M', 100000, 1000)");
            Hc("INSERT INTO DrgRecord (VisitNo, BirthDay, DrgCode, PayAmount) VALUES (@p0, '1980-01-01', 'CZ2', 5000)", "740201");
            // Half a sale unit a use: the first use buys a whole unit, the second uses up the rest
            // (grouped under the first charge), the third buys a new unit.
            Code("CARE-S1", "CS1", 0.5, "pc", 0, "");
            // At sale rate 0.5, each use of 1 counts as half of a unit priced at 80.
            Price("CS1", 80);
            for (int i = 0; i < 3; i++)
            {
                Item(740201 + i, 740201, 1100, "CARE-S1", 1, 1, Day1.AddHours(i));
            }
            // A whole unit used on the discharge day: the visit run leaves it for the discharge.
            Item(740204, 740201, 1100, "CARE-S1", 2, 2, Now);

            // This overload runs one visit range within the zone.
            Assert.True(new MedAddCountController().TransferMedAddCount(Ipd, "CZ2", "740201", "740201"));

            // 501 charges a whole unit, 502 is a zero entry grouped under 501, and 503 charges a
            // new unit.
            Assert.Equal(new[] { "501 CS1 1 80", "502 CS1 0 0", "503 CS1 1 80" }, Acnt(740201));
            Assert.Equal("501", TestDb.Query(Ipd, "SELECT GroupSeq FROM InpAcnt WHERE ChartNo = ? AND AcntSeq = 502", 740201).Rows[0][0].ToString().Trim());
            DataTable dstatud = TestDb.Query(Ipd, "SELECT AcntSeq, RealTQty, TQty FROM Dstatud WHERE ChartNo = ? AND SheetType = 'Z'", 740201);
            Assert.Equal(1, dstatud.Rows.Count);
            Assert.Equal(503, Convert.ToInt32(dstatud.Rows[0]["AcntSeq"]));
            // The Dstatud row of 503 holds the 0.5 of its unit still in use.
            Assert.Equal(0.5m, Convert.ToDecimal(dstatud.Rows[0]["RealTQty"]));
            Assert.Equal(new[] { 501, 502, 503 }, Enumerable.Range(740201, 3).Select(n => HcInt("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", n)));

            // The discharge run bills today's item, 2 uses × 0.5 = 1 unit, as 504.
            Assert.True(new MedAddCountController().TransferOutMedAddCount(Ipd, "CZ2", "740201", "740201"));
            Assert.Equal(new[] { "501 CS1 1 80", "502 CS1 0 0", "503 CS1 1 80", "504 CS1 1 80" }, Acnt(740201));
            Assert.Equal(504, HcInt("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", 740204));
            // Three charged units give 80 × 3 = 240. That is below the DRG MinAmount of 1000, so
            // PayAmount below is set to the same 240.
            Assert.Equal(240, HcInt("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 740201));
            Assert.Equal(240, Convert.ToInt32(TestDb.Query("HealthCare", "SELECT PayAmount FROM DrgRecord WHERE VisitNo = @p0", "740201").Rows[0][0]));
        }

        [Fact]
        public void SuppliesBillTpnAboveThreeThousandAtTheTopPrepBand()
        {
            Code("CARE-N1", "C25N1", 1, "bag", 0, "");
            Price("C25N1", 1);
            Price("HD26015", 10); // the prep-fee prices AccountTests also sets
            Price("05220", 10);
            // The zone run and the visit run each bill a 3500 TPN item.
            Visit(740801, "CZ8");
            // Medicine type 1370 with a quantity of 3500, above three thousand.
            Item(740801, 740801, 1370, "CARE-N1", 3500, 3500, Day1);
            new MedAddCountController().TransferMedAddCount(Ipd, "CZ8");
            Visit(740802, "CZ9");
            Item(740802, 740802, 1370, "CARE-N1", 3500, 3500, Day1);
            Assert.True(new MedAddCountController().TransferMedAddCount(Ipd, "CZ9", "740802", "740802"));

            foreach (int chart in new[] { 740801, 740802 })
            {
                // Only price codes are compared, in posting order: the item itself, then HD26015
                // and 05220 added for it, for both the zone run and the visit run.
                Assert.Equal(new[] { "C25N1", "HD26015", "05220" }, Acnt(chart).Select(r => r.Split(' ')[1]));
            }
        }

        [Fact]
        public void SuppliesAndSpecialCareBillItemsWithoutPreAccountDate()
        {
            Visit(740811, "CZ10");
            Code("CARE-V2", "C25V2", 1, "pc", 0, "");
            Price("C25V2", 30);
            Item(740811, 740811, 1100, "CARE-V2", 1, 1, Day1);
            Visit(740812, "CZ11");
            Code("CARE-C4", "", 1, "", 0, "57003C");
            Price("57003", 100);
            Item(740812, 740812, 6000, "CARE-C4", 1, 2, Day1);
            // Clearing PreAccountDate shows both controllers still bill items that lack it.
            Hc("UPDATE MedItem SET PreAccountDate = NULL WHERE ItemNo IN (740811, 740812)");

            Assert.True(new MedAddCountController().TransferMedAddCount(Ipd, "CZ10", "740811", "740811"));
            Assert.True(new SpceiallyCareController().TransferSpceiallyCare(Ipd, "CZ11", "740812", "740812"));

            Assert.Equal(new[] { "501 C25V2 1 30" }, Acnt(740811));
            Assert.Equal(new[] { "501 57003 2 200" }, Acnt(740812));
        }

        [Fact]
        public void SpecialCarePostsDaysBeforeTodayThenTodayAndRebillsLateDayAtDischarge()
        {
            Visit(740301, "CZ3");
            Code("CARE-C1", "", 1, "", 0, "57003C");
            Price("57003", 100);
            Price("57004", 500);
            // Day1 has 2 + 5 = 7 units. 740303 falls today, and 740304 falls on the next day with
            // 2.
            Item(740301, 740301, 6000, "CARE-C1", 1, 2, Day1);
            Item(740302, 740301, 6000, "CARE-C1", 1, 5, Day1.AddHours(1));
            Item(740303, 740301, 6000, "CARE-C1", 1, 2, Now);
            Item(740304, 740301, 6000, "CARE-C1", 1, 2, Day1.AddDays(1));

            // The visit run posts only days before today. Day1's 7 units pass the 57003 threshold
            // and bill as one 57004 for 500. The next day bills 57003 × 2 = 200, and today's item
            // waits.
            Assert.True(new SpceiallyCareController().TransferSpceiallyCare(Ipd, "CZ3", "740301", "740301"));
            Assert.Equal(new[] { "501 57004 1 500", "502 57003 2 200" }, Acnt(740301));
            // 500 + 200 = 700.
            Assert.Equal(700, HcInt("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 740301));
            // A late unit on the second day, already billed for two: reversed and rebuilt for three.
            Item(740305, 740301, 6000, "CARE-C1", 1, 1, Day1.AddDays(1).AddHours(1));

            // The discharge run first reverses 502 with 503, rebuilds the next day as 504 for 3
            // units, then bills today's 2 units as 505.
            Assert.True(new SpceiallyCare(Ipd).TransferOutSpceiallyCare(Ipd, "CZ3", "740301", "740301"));
            Assert.Equal(new[] { "501 57004 1 500", "502 57003 2 200 503", "503 57003 -2 -200 502", "504 57003 3 300", "505 57003 2 200" }, Acnt(740301));
            // Both Day1 items point at 501, today's item at 505, and both next-day items at the
            // rebuilt 504.
            Assert.Equal(new[] { 501, 501, 505, 504, 504 }, Enumerable.Range(740301, 5).Select(n => HcInt("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", n)));
            // 500 + 200 − 200 + 300 + 200 = 1000.
            Assert.Equal(1000, HcInt("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 740301));
        }

        [Fact]
        public void SpecialCareReversalPostsNegativeEntryAndFreesItems()
        {
            Visit(740401, "CZ4");
            Code("CARE-C2", "", 1, "", 0, "57003C");
            Price("57003", 100);
            Item(740401, 740401, 6000, "CARE-C2", 1, 3, Day1);
            new SpceiallyCareController().TransferSpceiallyCare(Ipd, "CZ4", "740401", "740401");

            // The last argument is the charge entry to reverse.
            Assert.True(new SpceiallyCare(Ipd).TransferCencelSpceiallyCare(Ipd, "CZ4", "740401", "740401", 501));

            Assert.Equal(new[] { "501 57003 3 300 502", "502 57003 -3 -300 501" }, Acnt(740401));
            // The item stores the negative of the reversing entry, and the insured total drops
            // from 300 to 0.
            Assert.Equal(-502, HcInt("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", 740401));
            Assert.Equal(0, HcInt("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 740401));
        }

        [Fact]
        public void SpecialCareRerunKeepsOneLiveEntryPerCodePerDay()
        {
            Visit(740501, "CZ5");
            Code("CARE-C3", "", 1, "", 0, "57003C");
            Price("57003", 100);
            Price("57004", 500);
            Item(740501, 740501, 6000, "CARE-C3", 1, 4, Day1);
            new SpceiallyCareController().TransferSpceiallyCare(Ipd, "CZ5", "740501", "740501");
            // A later item of the same day: the day's entry is reversed and rebuilt from all 7.
            Item(740502, 740501, 6000, "CARE-C3", 1, 3, Day1.AddHours(2));
            new SpceiallyCareController().TransferSpceiallyCare(Ipd, "CZ5", "740501", "740501");

            // 4 + 3 = 7 passes the threshold, so the day is rebuilt as 503: one 57004 at 500.
            Assert.Equal(new[] { "501 57003 4 400 502", "502 57003 -4 -400 501", "503 57004 1 500" }, Acnt(740501));
            Assert.Equal(new[] { 503, 503 }, Enumerable.Range(740501, 2).Select(n => HcInt("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", n)));
        }

        /// <summary>
        /// 57003 keeps its quantity up to 5 and becomes one 57004 at 6. 47037 always counts as 1
        /// and becomes 47038 at 13. 53031 keeps its quantity up to 4 and becomes one 87417 at 5. A
        /// code with no rule is left as it is.
        /// </summary>
        [Theory]
        [InlineData("57003", 5, "57003", 5)]
        [InlineData("57003", 6, "57004", 1)]
        [InlineData("47037", 3, "47037", 1)]
        [InlineData("47037", 13, "47038", 1)]
        [InlineData("53031", 4, "53031", 4)]
        [InlineData("53031", 5, "87417", 1)]
        [InlineData("99999", 9, "99999", 9)]
        public void SpecialCareSwitchesCodeAndQuantityAtThreshold(string code, double qty, string newCode, double newQty)
        {
            SpceiallyCare care = new SpceiallyCare(Ipd);
            Assert.Equal(newCode, care.ChangePriceCode(code, qty));
            Assert.Equal(newQty, care.ChangeQty(code, qty));
        }

        [Fact]
        public void TreatmentsPostDaysBeforeTodayThenTodayAtDischarge()
        {
            Visit(740601, "CZ6");
            Code("CARE-T1", "CT1", 1, "", 0, "");
            Price("CT1", 120);
            Treat(740601, 740601, "CARE-T1", 2, Day1);
            Treat(740602, 740601, "CARE-T1", 1, Now);

            // Only Day1's treatment is posted: 2 × 120 = 240.
            Assert.True(new TreatRecordController().TransferTreatRecord(Ipd, "CZ6", "740601", "740601"));
            Assert.Equal(new[] { "501 CT1 2 240" }, Acnt(740601));

            // The discharge run adds today's single unit as 502.
            Assert.True(new TreatRecordController().TransferOutTreatRecord(Ipd, "CZ6", "740601", "740601"));
            Assert.Equal(new[] { "501 CT1 2 240", "502 CT1 1 120" }, Acnt(740601));
            Assert.Equal(new[] { 501, 502 }, Enumerable.Range(740601, 2).Select(n => HcInt("SELECT AccountNo FROM TreatRecord WHERE TreatNo = @p0", n)));
        }

        [Fact]
        public void TreatmentReversalPostsNegativeEntry()
        {
            Visit(740701, "CZ7");
            Code("CARE-T2", "CT2", 1, "", 0, "");
            Price("CT2", 120);
            Treat(740701, 740701, "CARE-T2", 2, Day1);
            new TreatRecordController().TransferTreatRecord(Ipd, "CZ7", "740701", "740701");

            // The reversal is given the treatment number and the charge entry it was posted under.
            Assert.True(new AccountController().TransferCencelTreatRecord(Ipd, "CZ7", "740701", "740701", 740701, 501));

            Assert.Equal(new[] { "501 CT2 2 240 502", "502 CT2 -2 -240 501" }, Acnt(740701));
            Assert.Equal(-502, HcInt("SELECT AccountNo FROM TreatRecord WHERE TreatNo = @p0", 740701));
            // After reversing 240 the insured total is 0.
            Assert.Equal(0, HcInt("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 740701));
        }

        [Fact]
        public void ReversalOfAnEntryNumberedBelow502LinksItToTheShiftedSequence()
        {
            // Special care and a treatment, each billed as entry 1 by another program.
            Visit(740821, "CZ12");
            Code("CARE-C5", "", 1, "", 0, "57003C");
            Price("57003", 100);
            Item(740821, 740821, 6000, "CARE-C5", 1, 3, Day1);
            // The item is marked as billed by entry 1, matching the InpAcnt row inserted next.
            Hc("UPDATE MedItem SET AccountNo = 1 WHERE ItemNo = @p0", 740821);
            Ip("INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, PriceCode, UseDate, IsSelf, OrigAmt, RealAmt, TQty) VALUES (?, ?, 1, 1, '57003', ?, 'N', 300, 300, 3)", 740821, Admit, Day1.Date);
            Visit(740822, "CZ13");
            Code("CARE-T3", "C25T3", 1, "", 0, "");
            Price("C25T3", 120);
            Treat(740822, 740822, "CARE-T3", 2, Day1);
            Hc("UPDATE TreatRecord SET AccountNo = 1 WHERE TreatNo = @p0", 740822);
            Ip("INSERT INTO InpAcnt (ChartNo, CkInDate, DuplicateNo, AcntSeq, PriceCode, UseDate, IsSelf, OrigAmt, RealAmt, TQty) VALUES (?, ?, 1, 1, 'C25T3', ?, 'N', 240, 240, 2)", 740822, Admit, Day1.Date);

            Assert.True(new SpceiallyCare(Ipd).TransferCencelSpceiallyCare(Ipd, "CZ12", "740821", "740821", 1));
            Assert.True(new AccountController().TransferCencelTreatRecord(Ipd, "CZ13", "740822", "740822", 740822, 1));

            // The reversal of entry 1 is numbered 503 and points back to 1, and the item stores
            // −503; the treatment below gives the same.
            Assert.Equal(new[] { "1 57003 3 300 503", "503 57003 -3 -300 1" }, Acnt(740821));
            Assert.Equal(-503, HcInt("SELECT AccountNo FROM MedItem WHERE ItemNo = @p0", 740821));
            Assert.Equal(new[] { "1 C25T3 2 240 503", "503 C25T3 -2 -240 1" }, Acnt(740822));
            Assert.Equal(-503, HcInt("SELECT AccountNo FROM TreatRecord WHERE TreatNo = @p0", 740822));
        }

        [Fact]
        public void TreatmentReversalThatFindsNothingLeavesTheInsuredTotal()
        {
            Visit(740831, "CZ14");
            Code("CARE-T4", "C25T4", 1, "", 0, "");
            Price("C25T4", 120);
            Treat(740831, 740831, "CARE-T4", 2, Day1);
            Treat(740832, 740831, "CARE-T4", 1, Day1.AddHours(1));
            new TreatRecordController().TransferTreatRecord(Ipd, "CZ14", "740831", "740831");
            // The entry is read back from the treatment rather than assumed.
            int entry = HcInt("SELECT AccountNo FROM TreatRecord WHERE TreatNo = @p0", 740831);

            Assert.True(new AccountController().TransferCencelTreatRecord(Ipd, "CZ14", "740831", "740831", 740831, entry));
            // After the reversal the insured total is 120, the value of one unit of this code.
            Assert.Equal(120, HcInt("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 740831));
            // The same reversal again finds the order already reversed.
            new AccountController().TransferCencelTreatRecord(Ipd, "CZ14", "740831", "740831", 740831, entry);
            // Running the reversal a second time leaves the total unchanged.
            Assert.Equal(120, HcInt("SELECT NhiAmt FROM InPatient WHERE VisitNo = @p0", 740831));
        }
    }
}
