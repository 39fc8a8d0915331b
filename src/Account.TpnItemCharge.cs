/*
 * Builds one item-detail DataRow from an inpatient account row (InpAcnt), a patient admission row
 * (PtInp) and two price rows (Mprice, Dprice), filling an ObjectTable field by field and returning
 * its row. Alongside the build it calls UpdatePtInp, UpdateInpAcntRollBackAcntSeq and
 * UpdatePtInpDrgCode, each keyed by chart number, admission time and duplicate number. A positive
 * InpAcnt AccountNo switches the row into its roll-back form: amounts and quantities are negated
 * and ModifiedTime becomes the current time. Several fields (IsCharge, StockCode, ModifiedTime)
 * are assigned more than once, so the order of the steps decides the final value.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace BRARARIO.Common {
    public partial class Account {
        /// <summary>
        /// Reads MedType, SeqNo, AccountNo and minpriceqty through Convert.ToInt32, so a DBNull or
        /// non-numeric value in any of them throws before the row is returned.
        /// </summary>
        public DataRow GetTPNMedItemd(DataRow InpAcnt, DataRow PtInp, DataRow Mprice, DataRow Dprice, string GroupAcntSeq) {
            ObjectTable ItemD = new ObjectTable();
            ItemD.FieldByName("ItemNo").AsString = InpAcnt["ItemNo"].ToString().Trim();
            ItemD.FieldByName("SeqNo").AsInteger = Convert.ToInt32(InpAcnt["SeqNo"]);
            ItemD.FieldByName("OrderNo").AsString = InpAcnt["OrderNo"].ToString().Trim();
            
            ItemD.FieldByName("DrugType").AsString = InpAcnt["DrugType"].ToString().Trim();
            ItemD.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();
            // Date fields are stored as short-date strings, with 1912/01/01 as the fallback value
            // passed to DbConvert.
            ItemD.FieldByName("CkInDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            ItemD.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
            // The sequence comes from GetMaxAcntSeq for this admission. Values of 501 or below are
            // shifted up by 501, and larger values are kept: a maximum of 3 gives Acntseq 504, 600
            // stays 600, and exactly 501 gives 1002.
            int MaxAcntSeq = GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"]);

            if (MaxAcntSeq > 501) {
                ItemD.FieldByName("Acntseq").AsInteger = MaxAcntSeq;
            }
            else {
                ItemD.FieldByName("Acntseq").AsInteger = MaxAcntSeq + 501;
            }

            // UpdatePtInp receives the unshifted maximum plus one. For a maximum of 3 it gets 4,
            // while this row's Acntseq is 504.
            int UpdatePtInpNextAcntSeq = UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], MaxAcntSeq + 1);
            ItemD.FieldByName("StartUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

            // EndUseDate takes ExpandTime only when MedType is in 1410–1499 and UsageNo is 9001 or
            // 8001. Every other case takes TreatTime.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499) {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001") {
                    ItemD.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else {
                    ItemD.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else {
                ItemD.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }

            string PriceCode = Mprice["PriceCode"].ToString().Trim();
            // DrugRatio stays 1.0 and is only used as a multiplier in the amount formulas, so it
            // leaves them unchanged.
            double DrugRatio = 1.0;
            ItemD.FieldByName("PriceCode").AsString = PriceCode;
            ItemD.FieldByName("PriceCode2").AsString = Mprice["PriceCode2"].ToString().Trim();
            ItemD.FieldByName("PriceType").AsString = Mprice["PriceType"].ToString().Trim();
            ItemD.FieldByName("AcntNo").AsString = Mprice["AcntNo"].ToString().Trim();

            // Because 1410–1499 lies inside the under-2000 range, UseDate comes from ExpandTime
            // only for that range. Both other branches use TreatTime.
            if (Convert.ToInt32(InpAcnt["MedType"]) < 2000) {
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499) {
                    ItemD.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else {
                    ItemD.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else {
                ItemD.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }
            
            // Convert.ToString(DBNull.Value) yields an empty string, so this and the similar
            // assignments below store "" in the field.
            ItemD.FieldByName("IsCopy").AsString = Convert.ToString(DBNull.Value).Trim();
            // A positive AccountNo marks a roll-back entry. RollBackAcntSeq records the AccountNo
            // it reverses.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0) {
                ItemD.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(Convert.ToInt32(InpAcnt["AccountNo"])).Trim();
                // The earlier entry named by AccountNo is linked to this row's Acntseq, the value
                // after the +501 shift.
                Int32 UpdateRollBackAcntSeq = UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Convert.ToInt32(InpAcnt["AccountNo"]), ItemD.FieldByName("Acntseq").AsInteger);
            }
            else {
                ItemD.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(DBNull.Value).Trim();
            }

            ItemD.FieldByName("GroupSeq").AsString = GroupAcntSeq;
            string GetIsCharge = "";
            // A non-negative SeqNo is always chargeable. For a negative SeqNo, IsCharge is "Y"
            // only when GetMedMaterial returns the string "False".
            if (Convert.ToInt32(InpAcnt["SeqNo"]) >= 0) {
                ItemD.FieldByName("IsCharge").AsString = "Y";
                GetIsCharge = "Y";
            }
            else {
                if (GetMedMaterial(InpAcnt["ExecLoc"], 
                    GetMedItem1(InpAcnt["OrderNo"], InpAcnt["SeqNo"]), 
                    InpAcnt["ItemCode"]) == "False") {
                    ItemD.FieldByName("IsCharge").AsString = "Y";
                    GetIsCharge = "Y";
                }
                else {
                    ItemD.FieldByName("IsCharge").AsString = "N";
                    GetIsCharge = "N";
                }
                
            }

            // The patient and self-pay checks can only raise IsCharge to "Y". An "N" from above
            // survives only when PtType is not "1", InpAcnt IsSelf is "False" and Dprice IsSelf is
            // not "Y".
            if (PtInp["PtType"].ToString().Trim() == "1") {
                ItemD.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                ItemD.FieldByName("IsCharge").AsString = "Y";
                GetIsCharge = "Y";
            }
            else {
                if (InpAcnt["IsSelf"].ToString().Trim() == "False") {
                    ItemD.FieldByName("IsSelf").AsString = Dprice["IsSelf"].ToString().Trim();
                    if (Dprice["IsSelf"].ToString().Trim() == "Y") {
                        ItemD.FieldByName("IsCharge").AsString = "Y";
                        GetIsCharge = "Y";
                    }
                }
                else {
                    ItemD.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                    ItemD.FieldByName("IsCharge").AsString = "Y";
                    GetIsCharge = "Y";
                }
            }

            // Only UsageNo 9595 marks the item as emergency; every other value gives "N".
            if (InpAcnt["UsageNo"].ToString().Trim() == "9595") {
                ItemD.FieldByName("IsEmg").AsString = "Y";
            }
            else {
                ItemD.FieldByName("IsEmg").AsString = "N";
            }

            // DrugQty is 1.0 on both branches, so MedType 2112 gets the same quantity as every
            // other type.
            double DrugQty = 0;
            if (Convert.ToInt32(InpAcnt["MedType"]) == 2112) {
                DrugQty = 1.0;
            }
            else {
                DrugQty = 1.0;
            }

            // A minpriceqty of zero is treated as 1, so the amount and TQty are never zeroed by
            // that column.
            int MinQty = 0;
            if (Convert.ToInt32(Mprice["minpriceqty"]) == 0) {
                MinQty = 1;
            }
            else {
                MinQty = Convert.ToInt32(Mprice["minpriceqty"]);
            }

            // OrigAmt is Amt × MinQty + AddAmt, then negated for a roll-back. With Amt 12.5,
            // MinQty 2 and AddAmt 3 this gives 28, or -28 for a roll-back. AddAmt goes through
            // Convert.ToInt32 before it is added.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0) {
                ItemD.FieldByName("OrigAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * (decimal)DrugRatio * (decimal)DrugQty * MinQty + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            else {
                ItemD.FieldByName("OrigAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * (decimal)DrugRatio * (decimal)DrugQty * MinQty + Convert.ToInt32(Dprice["AddAmt"]);
            }
            // A non-chargeable item keeps its sign logic above but ends with OrigAmt set to "0"
            // through the string setter.
            if (GetIsCharge == "N") {
                ItemD.FieldByName("OrigAmt").AsString = "0";
            }

            int AddRatio;
            // With a birthday, GetAddRate gets the whole days and GetDiffMonth months between
            // birthday and TreatTime. Without one, it gets the fixed counts 7320 and 240.
            if (PtInp["Birthday"].ToString().Trim() != "") {
                TimeSpan TS;
                TS = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).Subtract(Convert.ToDateTime(PtInp["Birthday"]));
                int DayDiff = TS.Days;
                int MonthDiff;
                MonthDiff = GetDiffMonth(Convert.ToDateTime(PtInp["Birthday"]), DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")));
                AddRatio = GetAddRate(Mprice, Dprice, InpAcnt, DayDiff, MonthDiff);
            }
            else {
                AddRatio = GetAddRate(Mprice, Dprice, InpAcnt, 7320, 240);
            }
            ItemD.FieldByName("AddRate").AsInteger = AddRatio;
            ItemD.FieldByName("DiscountRate").AsString = "100";
            // RealAmt scales only the Amt × MinQty part by AddRatio/100; AddAmt is added unscaled.
            // With Amt 12.5, MinQty 2, AddRatio 120 and AddAmt 3, the trace is 25 × 120 = 3000,
            // then /100 = 30, ×100 = 3000, /100 = 30, plus 3 = 33, or -33 for a roll-back.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0) {
                ItemD.FieldByName("RealAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * (decimal)DrugRatio * (decimal)DrugQty * MinQty * AddRatio / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            else {
                ItemD.FieldByName("RealAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * (decimal)DrugRatio * (decimal)DrugQty * MinQty * AddRatio / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"]);
            }
            if (GetIsCharge == "N") {
                ItemD.FieldByName("RealAmt").AsString = "0";
            }

            ItemD.FieldByName("HasPayOrAr").AsString = Convert.ToString(DBNull.Value).Trim();
            // Method and RuleUse are two-step lookups: a way or usage code is resolved against
            // MedType first, then mapped. DbConvert.ToString is given "" as its fallback.
            ItemD.FieldByName("Method").AsString = DbConvert.ToString(GetMedMethod(GetMedWay(InpAcnt["MedType"], InpAcnt["WayNo"])), "");
            ItemD.FieldByName("RuleUse").AsString = DbConvert.ToString(GetMedUse(GetMedUsage(InpAcnt["MedType"], InpAcnt["UsageNo"])), "");
            ItemD.FieldByName("NonRuleUse").AsString = Convert.ToString(DBNull.Value).Trim();
            ItemD.FieldByName("ExecMunite").AsString = Convert.ToString(DBNull.Value).Trim();
            ItemD.FieldByName("StartDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            
            // EndDateTime follows the same rule as EndUseDate, while StartDateTime always uses
            // ExpandTime.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499) {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001") {
                    ItemD.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else {
                    ItemD.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else {
                ItemD.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }

            ItemD.FieldByName("SendPath").AsString = Convert.ToString(DBNull.Value).Trim();
            // Qty is -1 for a roll-back and 1 otherwise. TQty is DrugQty × MinQty with the same
            // sign, for example 2 or -2 when minpriceqty is 2.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0) {
                ItemD.FieldByName("Qty").AsDecimal = -1;
            }
            else {
                ItemD.FieldByName("Qty").AsString = "1";
            }
            
            ItemD.FieldByName("QtyNumerator").AsString = Convert.ToString(DBNull.Value).Trim();
            ItemD.FieldByName("QtyDenominator").AsString = Convert.ToString(DBNull.Value).Trim();
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0) {
                ItemD.FieldByName("TQty").AsDecimal = Convert.ToDecimal((DrugQty * MinQty) * -1);
            }
            else {
                ItemD.FieldByName("TQty").AsDecimal = Convert.ToDecimal(DrugQty * MinQty);
            }
            string lsStockCode;
            // An ExecLoc that is null, empty or "0" counts as unset, and the patient's Ns value is
            // used instead.
            if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0") {
                ItemD.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
            }
            else {
                lsStockCode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(lsStockCode)) {
                    ItemD.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else {
                    ItemD.FieldByName("StockCode").AsString = lsStockCode;
                }
            }

            // This block sets StockCode on every path, so its result replaces the one set just
            // above. InvLoc is tried first, then ExecLoc, through GetStockCode with VisitZone.
            // PtInp Ns is used when both are unset or the lookup returns an empty code.
            if (InpAcnt["InvLoc"] == null || string.IsNullOrEmpty(InpAcnt["InvLoc"].ToString()) || InpAcnt["InvLoc"].ToString().Trim() == "0") {
                if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0") {
                    ItemD.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else {
                    lsStockCode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                    if (string.IsNullOrEmpty(lsStockCode)) {
                        ItemD.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                    }
                    else {
                        ItemD.FieldByName("StockCode").AsString = lsStockCode;
                    }
                }
            }
            else {
                lsStockCode = GetStockCode(InpAcnt["InvLoc"], InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(lsStockCode)) {
                    ItemD.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else {
                    ItemD.FieldByName("StockCode").AsString = lsStockCode;
                }
            }

            // MedType 1410–1499 overrides every location rule with the fixed stock code.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499) {
                ItemD.FieldByName("StockCode").AsString = "A34010";
            }

            ItemD.FieldByName("IsAllPay").AsString = Convert.ToString(DBNull.Value).Trim();
            string VsDr = "0";
            // An ordering user whose GetDrDegree is "VS" is always the doctor. Otherwise a VsDrNo
            // of "0" falls back to PtInp VsDrcode1, and any other VsDrNo is resolved through
            // GetEmployee. VsDr keeps the same value for the performer step.
            if (InpAcnt["VsDrNo"].ToString().Trim() == "0") {
                if (GetDrDegree(GetEmployee(InpAcnt["OrderUser"])) == "VS") {
                    ItemD.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["OrderUser"]);
                    VsDr = GetEmployee(InpAcnt["OrderUser"]);
                }
                else {
                    ItemD.FieldByName("DoctorCode").AsString = PtInp["VsDrcode1"].ToString().Trim();
                    VsDr = PtInp["VsDrcode1"].ToString().Trim();
                }
            }
            else {
                if (GetDrDegree(GetEmployee(InpAcnt["OrderUser"])) == "VS") {
                    ItemD.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["OrderUser"]);
                    VsDr = GetEmployee(InpAcnt["OrderUser"]);
                }
                else {
                    ItemD.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["VsDrNo"]);
                    VsDr = GetEmployee(InpAcnt["VsDrNo"]);
                }
            }

            string Performer = "";
            // The performer is the executing user only when that user's degree is "VS". Otherwise
            // it falls back to the doctor chosen above.
            if (GetDrDegree(GetEmployee(InpAcnt["ExecUser"])) == "VS") {
                Performer = GetEmployee(InpAcnt["ExecUser"]);
            }
            else {
                Performer = VsDr;
            }

            // When GetExecUser returns 0 for the order, PerformTime is derived from the account
            // row's own times. Otherwise it is taken from GetExecTime for the order.
            if (GetExecUser(InpAcnt["OrderNo"]) == 0) {
                ItemD.FieldByName("Performer").AsString = Performer;
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499) {
                    ItemD.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
                else {
                    ItemD.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
            }
            else {
                ItemD.FieldByName("Performer").AsString = Performer;
                ItemD.FieldByName("PerformTime").AsDateTime = GetExecTime(InpAcnt["OrderNo"]);
            }

            // ModifiedTime is overwritten in four steps, and the last matching one wins. The base
            // is Expand/TreatTime; PreAccountDate replaces it when set; UpdateTime replaces it
            // when it is on or after PreAccountDate; and the current time replaces everything for
            // a roll-back. For example, with PreAccountDate on day 1, an UpdateTime on day 5 wins,
            // while an UpdateTime on day 0 leaves PreAccountDate.
            ItemD.FieldByName("ModifiedClerk").AsString = "SYS1";
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499) {
                ItemD.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            else {
                ItemD.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            if (DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) != Convert.ToDateTime("2999/12/31")) {
                ItemD.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // A null PreAccountDate reads as the unset 2999/12/31, so it leads to UpdateTime
            // through the second test.
            if (DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")) >= DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) || DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) == Convert.ToDateTime("2999/12/31")) {
                ItemD.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0) {
                ItemD.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            ItemD.FieldByName("CashClerk").AsString = Convert.ToString(DBNull.Value).Trim();
            ItemD.FieldByName("CashAmt").AsString = Convert.ToString(DBNull.Value).Trim();
            // Up to the first five characters of hlpricecode are compared with the listed
            // prefixes. A trimmed code shorter than five characters is compared whole, so it
            // cannot equal any of these five-character values.
            int HLength = Dprice["hlpricecode"].ToString().Trim().Length;
            if (HLength >= 5) {
                HLength = 5;
            }
            if (Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33067" || Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33068" || Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33069" || Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33070" || Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33071" || Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33072" || Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33084" || Dprice["hlpricecode"].ToString().Trim().Substring(0, HLength) == "33085") {
                // For a matching price code, Remark holds GetBodyPosition of WayNo1 instead of the
                // account row's own remark.
                ItemD.FieldByName("Remark").AsString = GetBodyPosition(InpAcnt["WayNo1"]);
            }
            else {
                ItemD.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]).Trim();
            }

            ItemD.FieldByName("BillNo").AsString = Convert.ToString(DBNull.Value).Trim();
            // A division of "00" for the ordering user falls back to the patient's Division. Both
            // MainDiv and Divcode always receive the same value.
            if (GetDivision(InpAcnt["OrderUser"]) == "00") {
                ItemD.FieldByName("MainDiv").AsString = PtInp["Division"].ToString().Trim();
                ItemD.FieldByName("Divcode").AsString = PtInp["Division"].ToString().Trim();
            }
            else {
                ItemD.FieldByName("MainDiv").AsString = GetDivision(InpAcnt["OrderUser"]);
                ItemD.FieldByName("Divcode").AsString = GetDivision(InpAcnt["OrderUser"]);
            }

            // CreateTime is the current time; the DbConvert fallback only matters if DateTime.Now
            // cannot be read as a date.
            ItemD.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));
            ItemD.FieldByName("ProcessSystem").AsString = Convert.ToString(DBNull.Value).Trim();
            ItemD.FieldByName("AvisoDate").AsString = Convert.ToString(DBNull.Value).Trim();
            // The DRG code is written back to the patient record only when the patient has none
            // and Mprice supplies a non-blank inpdrgcode. It is not stored in the returned row.
            if (PtInp["DrgCode"].ToString().Trim() == "") {
                if (Mprice["inpdrgcode"].ToString().Trim() != "") {
                    int UpdateDrgCode = UpdatePtInpDrgCode(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Mprice["inpdrgcode"].ToString().Trim());
                }
            }
            // The caller receives the first row of ItemD's DataTable, the row these FieldByName
            // writes targeted, rather than the ObjectTable itself.
            return ItemD.DataTable.Rows[0];
        }
    }
}
