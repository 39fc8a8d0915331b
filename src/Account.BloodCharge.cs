/*
 * Builds one inpatient charge line for a blood item from an inpatient account row (InpAcnt), the
 * patient's admission row (PtInp), and the master and detail price rows (Mprice, Dprice). It fills
 * an ObjectTable field by field and returns its row. Along the way it writes to the database: the
 * admission's next sequence, the back-link on a reversed line, and possibly the admission's DRG
 * code. So calling it has side effects even if the returned row is discarded. An InpAcnt AccountNo
 * above zero marks a reversal, which negates the amounts and quantities and sets RollBackAcntSeq
 * and ModifiedTime to the current time.
 */
using System;
using System.Data;

namespace BRARARIO.Common
{
    public partial class Account
    {
        public DataRow GetBloodAcnt(DataRow InpAcnt, DataRow PtInp, DataRow Mprice, DataRow Dprice, string GroupAcntSeq, string BloodType)
        {
            ObjectTable objTable = new ObjectTable();
            objTable.FieldByName("ItemNo").AsString = InpAcnt["ItemNo"].ToString().Trim();
            // Convert.ToInt32 throws on DBNull, so SeqNo, MedType and AccountNo must hold numbers
            // in every InpAcnt row passed in.
            objTable.FieldByName("SeqNo").AsInteger = Convert.ToInt32(InpAcnt["SeqNo"]);
            objTable.FieldByName("OrderNo").AsString = InpAcnt["OrderNo"].ToString().Trim();
            objTable.FieldByName("DrugType").AsString = InpAcnt["DrugType"].ToString().Trim();
            objTable.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();
            // The date fields here use 1912/01/01 as the fallback passed to DbConvert when the
            // source time is missing. ToShortDateString formats with the current culture.
            objTable.FieldByName("CkInDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            objTable.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
            // The sequence is looked up per chart number, admission time and DuplicateNo, the same
            // key used by the update calls below.
            int intMaxAcntSeq = GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"]);
            // A maximum above 501 is used as is, otherwise 501 is added: a maximum of 3 gives
            // Acntseq 504, and 600 gives 600. UpdatePtInp is then passed the raw maximum plus one
            // (4 or 601), not the stored Acntseq.
            if (intMaxAcntSeq > 501)
            {
                objTable.FieldByName("Acntseq").AsInteger = intMaxAcntSeq;
            }
            else
            {
                objTable.FieldByName("Acntseq").AsInteger = intMaxAcntSeq + 501;
            }
            int intUpdatePtInp = UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], intMaxAcntSeq + 1);
            objTable.FieldByName("StartUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            // For MedType 1410–1499 with UsageNo 9001 or 8001 the end date is ExpandTime. Every
            // other case uses TreatTime. The same rule is applied again to EndDateTime below.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                if ((InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001"))
                {
                    objTable.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objTable.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objTable.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }
            string strPriceCode = Mprice["PriceCode"].ToString().Trim();
            // The coefficient stays 1, so it leaves both amount formulas unchanged.
            double dblAcCoef = 1;
            objTable.FieldByName("PriceCode").AsString = strPriceCode;
            objTable.FieldByName("PriceCode2").AsString = Mprice["PriceCode2"].ToString().Trim();
            objTable.FieldByName("PriceType").AsString = Mprice["PriceType"].ToString().Trim();
            objTable.FieldByName("AcntNo").AsString = Mprice["AcntNo"].ToString().Trim();
            // Only MedType 1410–1499 takes UseDate from ExpandTime. All other values, including
            // 2000 and above, take TreatTime.
            if (Convert.ToInt32(InpAcnt["MedType"]) < 2000)
            {
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                {
                    objTable.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objTable.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objTable.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }
            // Convert.ToString(DBNull.Value) yields an empty string, so this and the similar
            // assignments below store "" in the field.
            objTable.FieldByName("IsCopy").AsString = Convert.ToString(DBNull.Value).Trim();
            // For a reversal, the new line points back to the reversed sequence. The earlier line
            // is also updated to point at the Acntseq stored here.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                objTable.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(Convert.ToInt32(InpAcnt["AccountNo"])).Trim();
                int intUpdateInpAcnt = UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"],
                                                                    Convert.ToInt32(InpAcnt["AccountNo"]), objTable.FieldByName("Acntseq").AsInteger);
            }
            else
            {
                objTable.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(DBNull.Value).Trim();
            }
            // GroupAcntSeq is stored as passed, with no trimming or validation.
            objTable.FieldByName("GroupSeq").AsString = GroupAcntSeq;
            string isCharge = "";
            // A SeqNo of zero or more is always charged. A negative SeqNo is charged only when
            // GetMedMaterial returns the exact string "False" for this execution location, item
            // and code.
            if (Convert.ToInt32(InpAcnt["SeqNo"]) >= 0)
            {
                objTable.FieldByName("IsCharge").AsString = "Y";
                isCharge = "Y";
            }
            else
            {
                if (GetMedMaterial(InpAcnt["ExecLoc"], GetMedItem1(InpAcnt["OrderNo"], InpAcnt["SeqNo"]), InpAcnt["ItemCode"]) == "False")
                {
                    objTable.FieldByName("IsCharge").AsString = "Y";
                    isCharge = "Y";
                }
                else
                {
                    objTable.FieldByName("IsCharge").AsString = "N";
                    isCharge = "N";
                }
            }
            // PtType "1" overrides the choice above and forces IsCharge to "Y". Otherwise the line
            // stays "N" only when InpAcnt IsSelf is "False" and Dprice IsSelf is not "Y". isCharge
            // mirrors the field so the amount steps below can test it.
            if (PtInp["PtType"].ToString().Trim() == "1")
            {
                objTable.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                objTable.FieldByName("IsCharge").AsString = "Y";
                isCharge = "Y";
            }
            else
            {
                if (InpAcnt["IsSelf"].ToString().Trim() == "False")
                {
                    objTable.FieldByName("IsSelf").AsString = Dprice["IsSelf"].ToString().Trim();
                    if (Dprice["IsSelf"].ToString().Trim() == "Y")
                    {
                        objTable.FieldByName("IsCharge").AsString = "Y";
                        isCharge = "Y";
                    }
                }
                else
                {
                    objTable.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                    objTable.FieldByName("IsCharge").AsString = "Y";
                    isCharge = "Y";
                }
            }
            // IsEmg is "Y" only for UsageNo 9595, compared after trimming.
            objTable.FieldByName("IsEmg").AsString = (InpAcnt["UsageNo"].ToString().Trim() == "9595") ? "Y" : "N";
            double ExecQty = 0;
            // With BloodType "Y" the executed quantity is divided by 6 and rounded to two places,
            // so 10 becomes 1.67 and 12 becomes 2. Any other BloodType value, including null,
            // keeps ExecQty unchanged.
            if (BloodType == "Y")
            {
                ExecQty = Math.Round(Convert.ToDouble(InpAcnt["ExecQty"]) / 6, 2);
            }
            else
            {
                ExecQty = Convert.ToDouble(InpAcnt["ExecQty"]);
            }
            int minPriceQty = 0;
            // A minpriceqty of 0 is treated as 1, so it can't zero out the amount and quantity
            // products below.
            if (Convert.ToInt32(Mprice["minpriceqty"]) == 0)
            {
                minPriceQty = 1;
            }
            else
            {
                minPriceQty = Convert.ToInt32(Mprice["minpriceqty"]);
            }
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                // OrigAmt = Amt × coefficient × ExecQty × minPriceQty + AddAmt. For example, Amt
                // 100, ExecQty 2, minPriceQty 1 and AddAmt 5 give 205, or −205 for a reversal.
                // AddAmt is converted with ToInt32, so a fractional AddAmt is rounded first.
                objTable.FieldByName("OrigAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblAcCoef) * Convert.ToDecimal(ExecQty) * minPriceQty + Convert.ToInt32(Dprice["AddAmt"]);
            }
            else
            {
                objTable.FieldByName("OrigAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblAcCoef) * Convert.ToDecimal(ExecQty) * minPriceQty + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            // A non-charged line keeps its quantities but has both amounts overwritten with "0"
            // after they are computed.
            if (isCharge == "N")
            {
                objTable.FieldByName("OrigAmt").AsString = "0";
            }
            int intAddRate = 0;
            // Age at TreatTime is passed to GetAddRate both in days and in months, the months
            // counted by GetDiffMonth. An empty Birthday skips the age calculation and passes 7320
            // and 240 instead.
            if (PtInp["Birthday"].ToString().Trim() != "")
            {
                TimeSpan tsAge = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).Subtract(Convert.ToDateTime(PtInp["Birthday"]));
                int ageDays = tsAge.Days;
                int ageMonths = GetDiffMonth(Convert.ToDateTime(PtInp["Birthday"]), DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")));
                intAddRate = GetAddRate(Mprice, Dprice, InpAcnt, ageDays, ageMonths);//調整係數
            }
            else
            {
                intAddRate = GetAddRate(Mprice, Dprice, InpAcnt, 7320, 240);//調整係數
            }
            objTable.FieldByName("AddRate").AsInteger = intAddRate;
            objTable.FieldByName("DiscountRate").AsString = "100";
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                // RealAmt applies AddRate as a percentage before AddAmt is added. With the 205
                // example above and AddRate 120: 100 × 2 × 1 × 120 / 100 = 240, the ×100/100
                // leaves 240 in decimal arithmetic, and adding 5 gives 245. A reversal gives −245.
                objTable.FieldByName("RealAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblAcCoef) * Convert.ToDecimal(ExecQty) * minPriceQty * intAddRate / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"]);
            }
            else
            {
                objTable.FieldByName("RealAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblAcCoef) * Convert.ToDecimal(ExecQty) * minPriceQty * intAddRate / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            if (isCharge == "N")
            {
                objTable.FieldByName("RealAmt").AsString = "0";
            }
            objTable.FieldByName("HasPayOrAr").AsString = Convert.ToString(DBNull.Value).Trim();
            // Method and RuleUse come from chained lookups: MedType with WayNo or UsageNo gives a
            // code, and that code is then resolved. DbConvert is given "" as the fallback.
            objTable.FieldByName("Method").AsString = DbConvert.ToString(GetMedMethod(GetMedWay(InpAcnt["MedType"], InpAcnt["WayNo"])), "");
            objTable.FieldByName("RuleUse").AsString = DbConvert.ToString(GetMedUse(GetMedUsage(InpAcnt["MedType"], InpAcnt["UsageNo"])), "");
            objTable.FieldByName("NonRuleUse").AsString = Convert.ToString(DBNull.Value).Trim();
            objTable.FieldByName("ExecMunite").AsString = Convert.ToString(DBNull.Value).Trim();
            objTable.FieldByName("StartDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                if ((InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001"))
                {
                    objTable.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objTable.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objTable.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }
            objTable.FieldByName("SendPath").AsString = Convert.ToString(DBNull.Value).Trim();
            // Qty is ExecQty after any blood division. TQty multiplies it by minPriceQty, so 2 × 3
            // gives 6. Both are negated for a reversal.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                objTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(ExecQty);
            }
            else
            {
                objTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(ExecQty * -1);
            }
            objTable.FieldByName("QtyNumerator").AsString = Convert.ToString(DBNull.Value).Trim();
            objTable.FieldByName("QtyDenominator").AsString = Convert.ToString(DBNull.Value).Trim();
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                objTable.FieldByName("TQty").AsDecimal = Convert.ToDecimal(ExecQty * minPriceQty);
            }
            else
            {
                objTable.FieldByName("TQty").AsDecimal = Convert.ToDecimal(ExecQty * minPriceQty * -1);
            }
            string infStockCode;
            // DataRow returns DBNull for empty columns, which ToString turns into "", so an empty,
            // null or "0" ExecLoc all fall back to the admission's Ns.
            if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
            {
                objTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
            }
            else
            {
                infStockCode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(infStockCode))
                {
                    objTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    objTable.FieldByName("StockCode").AsString = infStockCode;
                }
            }
            // Every branch of this block writes StockCode again. InvLoc therefore decides when it
            // is set, and ExecLoc only when InvLoc is empty or "0". Each GetStockCode lookup that
            // comes back empty falls back to PtInp Ns.
            if (InpAcnt["InvLoc"] == null || string.IsNullOrEmpty(InpAcnt["InvLoc"].ToString()) || InpAcnt["InvLoc"].ToString().Trim() == "0")
            {
                if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
                {
                    objTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    infStockCode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                    if (string.IsNullOrEmpty(infStockCode))
                    {
                        objTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                    }
                    else
                    {
                        objTable.FieldByName("StockCode").AsString = infStockCode;
                    }
                }
            }
            else
            {
                infStockCode = GetStockCode(InpAcnt["InvLoc"], InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(infStockCode))
                {
                    objTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    objTable.FieldByName("StockCode").AsString = infStockCode;
                }
            }
            // MedType 1410–1499 replaces any stock code chosen above with the fixed code A34010.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                objTable.FieldByName("StockCode").AsString = "A34010";
            }
            objTable.FieldByName("IsAllPay").AsString = Convert.ToString(DBNull.Value).Trim();
            // An orderer whose degree lookup returns "VS" is always the doctor. Otherwise the
            // doctor comes from VsDrNo, or from the admission's VsDrcode1 when VsDrNo is "0".
            if (InpAcnt["VsDrNo"].ToString().Trim() == "0")
            {
                if (GetDrDegree(GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    objTable.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    objTable.FieldByName("DoctorCode").AsString = PtInp["VsDrcode1"].ToString().Trim();
                }
            }
            else
            {
                if (GetDrDegree(GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    objTable.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    objTable.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["VsDrNo"]);
                }
            }
            // When GetExecUser returns 0, the performer is TreatUser, or OrderUser if TreatUser's
            // lookup gives "". The time is ExpandTime or TreatTime by MedType. Otherwise both
            // performer and time come from the order's execution record.
            if (GetExecUser(InpAcnt["OrderNo"]) == 0)
            {
                if (GetEmployee(InpAcnt["TreatUser"]) == "")
                {
                    objTable.FieldByName("Performer").AsString = GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    objTable.FieldByName("Performer").AsString = GetEmployee(InpAcnt["TreatUser"]);
                }
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                {
                    objTable.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
                else
                {
                    objTable.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
            }
            else
            {
                objTable.FieldByName("Performer").AsString = GetEmployee(GetExecUser(InpAcnt["OrderNo"]));
                objTable.FieldByName("PerformTime").AsDateTime = GetExecTime(InpAcnt["OrderNo"]);
            }
            objTable.FieldByName("ModifiedClerk").AsString = "SYS2";
            // ModifiedTime is assigned up to four times, and the last assignment that applies
            // wins. The order is: ExpandTime or TreatTime, then PreAccountDate if set, then
            // UpdateTime, then the current time for a reversal.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                objTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            else
            {
                objTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            if (DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) != Convert.ToDateTime("2999/12/31"))
            {
                objTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            // A missing PreAccountDate reads as the unset 2999/12/31, so the second condition
            // covers that case.
            if (DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")) >= DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) || DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) == Convert.ToDateTime("2999/12/31"))
            {
                // When PreAccountDate is unset this branch always runs, so ModifiedTime becomes
                // UpdateTime, or 1912/01/01 if UpdateTime is missing.
                objTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                objTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            objTable.FieldByName("CashClerk").AsString = Convert.ToString(DBNull.Value).Trim();
            objTable.FieldByName("CashAmt").AsString = Convert.ToString(DBNull.Value).Trim();
            // Capping the length at 5 keeps Substring from throwing on short codes. A code shorter
            // than five characters is compared whole and so matches none of the five-digit
            // prefixes below.
            int intHlpricecodeLength = Dprice["hlpricecode"].ToString().Trim().Length;
            if (intHlpricecodeLength >= 5)
            {
                intHlpricecodeLength = 5;
            }
            // Prefixes 33067–33072, 33084 and 33085 take the remark from GetBodyPosition on
            // WayNo1, and 50023 takes MedSummary. Every other prefix copies InpAcnt Remark.
            if (Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33067" || Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33068" || Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33069" || Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33070" || Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33071" || Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33072" || Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33084" || Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "33085")
            {
                objTable.FieldByName("Remark").AsString = GetBodyPosition(InpAcnt["WayNo1"]);
            }
            else if (Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlpricecodeLength) == "50023")
            {
                objTable.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["MedSummary"]).Trim();
            }
            else
            {
                objTable.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]).Trim();
            }
            objTable.FieldByName("BillNo").AsString = Convert.ToString(DBNull.Value).Trim();
            // An ordering user whose division lookup returns "00" is replaced by the admission's
            // Division for both MainDiv and Divcode.
            string strDivision = GetDivision(InpAcnt["OrderUser"]);
            if (strDivision == "00")
            {
                objTable.FieldByName("MainDiv").AsString = PtInp["Division"].ToString().Trim();
                objTable.FieldByName("Divcode").AsString = PtInp["Division"].ToString().Trim();
            }
            else
            {
                objTable.FieldByName("MainDiv").AsString = GetDivision(InpAcnt["OrderUser"]);
                objTable.FieldByName("Divcode").AsString = GetDivision(InpAcnt["OrderUser"]);
            }
            objTable.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));
            objTable.FieldByName("ProcessSystem").AsString = Convert.ToString(DBNull.Value).Trim();
            objTable.FieldByName("AvisoDate").AsString = Convert.ToString(DBNull.Value).Trim();
            // The admission's DRG code is written only when the admission row has none and Mprice
            // carries an inpdrgcode. An existing code is never overwritten.
            if (PtInp["DrgCode"].ToString().Trim() == "")
            {
                if (Mprice["inpdrgcode"].ToString().Trim() != "")
                {
                    int intUpdatePtInpDrgCode = UpdatePtInpDrgCode(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Mprice["inpdrgcode"].ToString().Trim());
                }
            }
            // The caller receives row 0 of objTable's DataTable, which carries the fields set
            // above.
            return objTable.DataTable.Rows[0];
        }
    }
}
