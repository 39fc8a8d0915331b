/*
 * Builds one account (fee) row for an executed order item, combining the order row InpAcnt, the
 * admission row PtInp and the price rows Mprice and Dprice into an ObjectTable row. While it
 * builds the row, it also writes to the database: it advances the admission's account sequence,
 * links a return to the fee record it reverses, and fills an empty admission DrgCode. GetAddRate
 * turns price flags, usage and the patient's age (from GetDiffMonth and a day count) into a
 * percentage surcharge that scales RealAmt. GetPtinp and GetOutPtinp select the admission columns
 * that GetOtherMedItemd later reads from PtInp, and GetOldPtinp copies such a row into a fresh
 * ObjectTable row.
 */
using System;
using System.Data;

using System.Windows;
using System.Data.SqlClient;

using System.ServiceModel;

namespace BRARARIO.Common
{
    public partial class Account
    {

        /// <summary>
        /// Returns a filled account row for one InpAcnt item. A positive InpAcnt AccountNo marks a
        /// return: OrigAmt, RealAmt, Qty and TQty become negative, and the earlier record is linked
        /// to the new one. Three update calls run during the build (UpdatePtInp,
        /// UpdateInpAcntRollBackAcntSeq, UpdatePtInpDrgCode), so calling this method twice for the
        /// same item advances the sequence twice. GroupAcntSeq is copied unchanged into GroupSeq.
        /// </summary>
        public DataRow GetOtherMedItemd(DataRow InpAcnt, DataRow PtInp, DataRow Mprice,
            DataRow Dprice, string GroupAcntSeq)
        {
            // Each FieldByName assignment sets one column of the single row that is returned at
            // the end as DataTable.Rows[0].
            ObjectTable objInpAcnt = new ObjectTable();

            objInpAcnt.FieldByName("ItemNo").AsString = InpAcnt["ItemNo"].ToString().Trim();
            objInpAcnt.FieldByName("SeqNo").AsInteger = Convert.ToInt32(InpAcnt["SeqNo"]);
            objInpAcnt.FieldByName("OrderNo").AsString = InpAcnt["OrderNo"].ToString().Trim();
            objInpAcnt.FieldByName("DrugType").AsString = InpAcnt["DrugType"].ToString().Trim();
            objInpAcnt.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();
            // Dates are stored as ToShortDateString text, so their format follows the current
            // culture, and a fixed fallback date is passed to DbConvert.ToDateTime.
            objInpAcnt.FieldByName("CkInDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            objInpAcnt.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();

            // Sequences are kept above 501. For example, a maximum of 12 becomes 513 and a maximum
            // of 600 stays 600. Exactly 501 fails the > test and becomes 1002.
            int intAcntSeq = GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"]);
            if (intAcntSeq > 501)
            {
                objInpAcnt.FieldByName("Acntseq").AsInteger = intAcntSeq;
            }
            else
            {
                objInpAcnt.FieldByName("Acntseq").AsInteger = intAcntSeq + 501;
            }
            // This writes intAcntSeq + 1 back to the admission record. It runs before the
            // return-item link below, which points the original fee record at this row's Acntseq.
            int intUpdatePtInp = UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], intAcntSeq + 1);

            // StartUseDate always comes from ExpandTime. The end date below uses ExpandTime only
            // for MedType 1410–1499 with UsageNo 9001 or 8001, and TreatTime in every other case.
            objInpAcnt.FieldByName("StartUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                {
                    objInpAcnt.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objInpAcnt.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objInpAcnt.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }

            string strPriceCode = Mprice["PriceCode"].ToString().Trim();
            // Stays 1 throughout, so it leaves every amount below unchanged.
            double dblConvertionFactor = 1;
            objInpAcnt.FieldByName("PriceCode").AsString = strPriceCode;
            objInpAcnt.FieldByName("PriceCode2").AsString = Mprice["PriceCode2"].ToString().Trim();
            objInpAcnt.FieldByName("PriceType").AsString = Mprice["PriceType"].ToString().Trim();
            objInpAcnt.FieldByName("AcntNo").AsString = Mprice["AcntNo"].ToString().Trim();
            // Only MedType 1410–1499 takes ExpandTime. Every other value, including all values of
            // 2000 and above, takes TreatTime.
            if (Convert.ToInt32(InpAcnt["MedType"]) < 2000)
            {
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                {
                    objInpAcnt.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objInpAcnt.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objInpAcnt.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }
            // Convert.ToString(DBNull.Value) is an empty string, so this and the later DBNull
            // assignments set empty text.
            objInpAcnt.FieldByName("IsCopy").AsString = Convert.ToString(DBNull.Value).Trim();
            // For a return, AccountNo holds the sequence of the fee being reversed. It is kept in
            // RollBackAcntSeq, and that original record is given this row's Acntseq, which must
            // already be set above.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                objInpAcnt.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(Convert.ToInt32(InpAcnt["AccountNo"])).Trim();
                int intUpdateInpAcntRollBackAcntSeq = UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Convert.ToInt32(InpAcnt["AccountNo"]), objInpAcnt.FieldByName("Acntseq").AsInteger);
            }
            else
            {
                objInpAcnt.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(DBNull.Value).Trim();
            }

            objInpAcnt.FieldByName("GroupSeq").AsString = GroupAcntSeq;
            string strIsCharge = "";
            // A non-negative SeqNo always charges. A negative SeqNo charges only when
            // GetMedMaterial returns the text "False". The patient-type block below can still
            // override the result.
            if (Convert.ToInt32(InpAcnt["SeqNo"]) >= 0)
            {
                objInpAcnt.FieldByName("IsCharge").AsString = "Y";
                strIsCharge = "Y";
            }
            else
            {
                if (GetMedMaterial(InpAcnt["ExecLoc"], GetMedItem1(InpAcnt["OrderNo"], InpAcnt["SeqNo"]), InpAcnt["ItemCode"]) == "False")
                {
                    objInpAcnt.FieldByName("IsCharge").AsString = "Y";
                    strIsCharge = "Y";
                }
                else
                {
                    objInpAcnt.FieldByName("IsCharge").AsString = "N";
                    strIsCharge = "N";
                }
            }

            // PtType "1" forces a charge whatever was decided above. In the other branch, an
            // outpatient item whose InpAcnt IsSelf is "False" copies Dprice IsSelf and forces a
            // charge only when that is "Y". Any other InpAcnt IsSelf forces a charge. An "N"
            // therefore survives only for a non-"1" PtType, InpAcnt IsSelf "False" and Dprice
            // IsSelf not "Y".
            if (PtInp["PtType"].ToString().Trim() == "1")
            {       //住院病人
                objInpAcnt.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                objInpAcnt.FieldByName("IsCharge").AsString = "Y";
                strIsCharge = "Y";
            }
            else
            {
                if (InpAcnt["IsSelf"].ToString().Trim() == "False")
                {       //門診病人
                    objInpAcnt.FieldByName("IsSelf").AsString = Dprice["IsSelf"].ToString().Trim();
                    if (Dprice["IsSelf"].ToString().Trim() == "Y")
                    {
                        objInpAcnt.FieldByName("IsCharge").AsString = "Y";
                        strIsCharge = "Y";
                    }
                }
                else
                {
                    objInpAcnt.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                    objInpAcnt.FieldByName("IsCharge").AsString = "Y";
                    strIsCharge = "Y";
                }
            }
            // IsEmg depends only on UsageNo; every other usage gets "N".
            if (InpAcnt["UsageNo"].ToString().Trim() == "9595")
            {
                objInpAcnt.FieldByName("IsEmg").AsString = "Y";
            }
            else
            {
                objInpAcnt.FieldByName("IsEmg").AsString = "N";
            }

            double realExecQty = 0.0;
            if (Convert.ToInt32(InpAcnt["MedType"]) == 2112)    // 如果是自備藥, 費用數量應該為固定1
            {
                realExecQty = 1d;
            }
            else
                realExecQty = Convert.ToDouble(InpAcnt["ExecQty"]);

            // A zero minimum price quantity is treated as 1, so it cannot zero out the amounts and
            // quantities it multiplies.
            int intMinPriceQty = 0;
            if (Convert.ToInt32(Mprice["minpriceqty"]) == 0)
            {
                intMinPriceQty = 1;
            }
            else
            {
                intMinPriceQty = Convert.ToInt32(Mprice["minpriceqty"]);
            }
            // OrigAmt = Amt × factor × quantity × minimum price quantity + AddAmt, without the
            // surcharge rate. For example, Amt 50, ExecQty 3, minpriceqty 0 (so 1) and AddAmt 10
            // give 160, or -160 for a return.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)     //正常執行醫令
            {
                objInpAcnt.FieldByName("OrigAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblConvertionFactor) * Convert.ToDecimal(realExecQty) * intMinPriceQty) + Convert.ToInt32(Dprice["AddAmt"]);
            }
            else    //退藥
            {
                objInpAcnt.FieldByName("OrigAmt").AsDecimal = ((Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblConvertionFactor) * Convert.ToDecimal(realExecQty) * intMinPriceQty) + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            // A non-charged item keeps its row but with a zero amount. RealAmt is zeroed the same
            // way further down.
            if (strIsCharge == "N")
            {
                objInpAcnt.FieldByName("OrigAmt").AsString = "0";
            }

            // An empty Birthday uses 7320 days and 240 months. Since 240 is at least 72,
            // GetAddRate then falls into its adult bracket (100, or 120 with the emergency usage).
            int intAddRate;
            if (PtInp["Birthday"].ToString().Trim() != "")
            {
                TimeSpan objTimeSpan = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).Subtract(Convert.ToDateTime(PtInp["Birthday"]));
                int iDays = objTimeSpan.Days;
                int iMonths = GetDiffMonth(Convert.ToDateTime(PtInp["Birthday"]), DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")));
                intAddRate = GetAddRate(Mprice, Dprice, InpAcnt, iDays, iMonths);
            }
            else
            {
                intAddRate = GetAddRate(Mprice, Dprice, InpAcnt, 7320, 12 * 20);
            }
            objInpAcnt.FieldByName("AddRate").AsInteger = intAddRate;
            // DiscountRate is fixed at "100" and takes no part in the RealAmt formula.
            objInpAcnt.FieldByName("DiscountRate").AsString = "100";
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                // This is OrigAmt with the base part scaled by intAddRate / 100; the trailing *
                // 100 / 100 does not change the decimal value. For example, Amt 200, ExecQty 2,
                // minpriceqty 1 and rate 130 give 400 × 130 / 100 = 520, plus AddAmt. The result
                // is negated for a return.
                objInpAcnt.FieldByName("RealAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblConvertionFactor) * Convert.ToDecimal(realExecQty) * intMinPriceQty * intAddRate / 100 * 100 / 100) + Convert.ToInt32(Dprice["AddAmt"]);
            }
            else
            {
                objInpAcnt.FieldByName("RealAmt").AsDecimal = ((Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dblConvertionFactor) * Convert.ToDecimal(realExecQty) * intMinPriceQty * intAddRate / 100 * 100 / 100) + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            if (strIsCharge == "N")
            {
                objInpAcnt.FieldByName("RealAmt").AsString = "0";
            }
            objInpAcnt.FieldByName("HasPayOrAr").AsString = Convert.ToString(DBNull.Value).Trim();
            // Method and RuleUse come from two-step lookups. DbConvert.ToString is given "" as its
            // fallback.
            objInpAcnt.FieldByName("Method").AsString = DbConvert.ToString(GetMedMethod(GetMedWay(InpAcnt["MedType"], InpAcnt["WayNo"])), "");

            objInpAcnt.FieldByName("RuleUse").AsString = DbConvert.ToString(GetMedUse(GetMedUsage(InpAcnt["MedType"], InpAcnt["UsageNo"])), "");
            objInpAcnt.FieldByName("NonRuleUse").AsString = Convert.ToString(DBNull.Value).Trim();
            objInpAcnt.FieldByName("ExecMunite").AsString = Convert.ToString(DBNull.Value).Trim();
            // StartDateTime and EndDateTime use the same date choices as StartUseDate and
            // EndUseDate above.
            objInpAcnt.FieldByName("StartDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                {
                    objInpAcnt.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objInpAcnt.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objInpAcnt.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }
            objInpAcnt.FieldByName("SendPath").AsString = Convert.ToString(DBNull.Value).Trim();
            // Qty is 1 for a normal item and -1 for a return. TQty carries the full signed
            // quantity, for example 3 × 1 = 3, or -3 for a return.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                objInpAcnt.FieldByName("Qty").AsString = "1";
            }
            else
            {
                objInpAcnt.FieldByName("Qty").AsDecimal = -1;
            }
            objInpAcnt.FieldByName("QtyNumerator").AsString = Convert.ToString(DBNull.Value).Trim();
            objInpAcnt.FieldByName("QtyDenominator").AsString = Convert.ToString(DBNull.Value).Trim();
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                objInpAcnt.FieldByName("TQty").AsDecimal = Convert.ToDecimal(realExecQty * intMinPriceQty);
            }
            else
            {
                objInpAcnt.FieldByName("TQty").AsDecimal = Convert.ToDecimal(realExecQty * intMinPriceQty * -1);
            }

            // The stock location falls back to the admission's Ns whenever ExecLoc is null, empty
            // or "0", or when GetStockCode returns an empty string.
            string strStockCode;
            if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
            {
                objInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
            }
            else
            {
                strStockCode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(strStockCode))
                {
                    objInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    objInpAcnt.FieldByName("StockCode").AsString = strStockCode;
                }
            }
            // Every branch of this block assigns StockCode, so its result replaces the one set
            // above. Here InvLoc is preferred, ExecLoc is used only when InvLoc is null, empty or
            // "0", and Ns is used as the last fallback.
            if (InpAcnt["InvLoc"] == null || string.IsNullOrEmpty(InpAcnt["InvLoc"].ToString()) || InpAcnt["InvLoc"].ToString().Trim() == "0")
            {
                if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
                {
                    objInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    strStockCode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                    if (string.IsNullOrEmpty(strStockCode))
                    {
                        objInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                    }
                    else
                    {
                        objInpAcnt.FieldByName("StockCode").AsString = strStockCode;
                    }
                }
            }
            else
            {
                strStockCode = GetStockCode(InpAcnt["InvLoc"], InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(strStockCode))
                {
                    objInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    objInpAcnt.FieldByName("StockCode").AsString = strStockCode;
                }
            }
            // For MedType 1410–1499, a fixed stock code replaces any location worked out above.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                objInpAcnt.FieldByName("StockCode").AsString = "A34010";
            }
            
            objInpAcnt.FieldByName("IsAllPay").AsString = Convert.ToString(DBNull.Value).Trim();
            // An OrderUser with degree "VS" is always the doctor. Otherwise a VsDrNo of "0" falls
            // back to the admission's VsDrcode1, and any other VsDrNo is resolved through
            // GetEmployee. strDrCode keeps the same value for the performer fallback.
            string strDrCode = "0";
            if (InpAcnt["VsDrNo"].ToString().Trim() == "0")
            {
                if (GetDrDegree(GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    objInpAcnt.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["OrderUser"]);
                    strDrCode = GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    objInpAcnt.FieldByName("DoctorCode").AsString = PtInp["VsDrcode1"].ToString().Trim();
                    strDrCode = PtInp["VsDrcode1"].ToString().Trim();
                }
            }
            else
            {
                if (GetDrDegree(GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    objInpAcnt.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["OrderUser"]);
                    strDrCode = GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    objInpAcnt.FieldByName("DoctorCode").AsString = GetEmployee(InpAcnt["VsDrNo"]);
                    strDrCode = GetEmployee(InpAcnt["VsDrNo"]);
                }
            }
            // The executing user is the performer only with degree "VS"; otherwise the doctor
            // chosen above is used.
            string strPerformer = "";
            if (GetDrDegree(GetEmployee(InpAcnt["ExecUser"])) == "VS")
            {

                strPerformer = GetEmployee(InpAcnt["ExecUser"]);
            }
            else
            {
                strPerformer = strDrCode;
            }

            // A GetExecUser result of 0 means no executor is recorded for the order. Both inner
            // branches then give the same result: MedType 2000–2589 or 3540 gets an empty
            // performer and PerformTime, and every other MedType gets strPerformer. When an
            // executor is recorded, that executor and GetExecTime are used instead.
            if (GetExecUser(InpAcnt["OrderNo"]) == 0)
            {
                if (GetEmployee(InpAcnt["ExecUser"]) == "")
                {
                    if ((Convert.ToInt32(InpAcnt["MedType"]) >= 2000 && Convert.ToInt32(InpAcnt["MedType"]) <= 2589) || Convert.ToInt32(InpAcnt["MedType"]) == 3540)
                    {
                        objInpAcnt.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) >= 4000)
                    {
                        objInpAcnt.FieldByName("Performer").AsString = strPerformer;
                    }
                    else
                    {
                        objInpAcnt.FieldByName("Performer").AsString = strPerformer;
                    }
                }
                else
                {
                    if ((Convert.ToInt32(InpAcnt["MedType"]) >= 2000 && Convert.ToInt32(InpAcnt["MedType"]) <= 2589) || Convert.ToInt32(InpAcnt["MedType"]) == 3540)
                    {
                        objInpAcnt.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) >= 4000)
                    {
                        objInpAcnt.FieldByName("Performer").AsString = strPerformer;
                    }
                    else
                    {
                        objInpAcnt.FieldByName("Performer").AsString = strPerformer;
                    }
                }
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                {
                    objInpAcnt.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
                else if ((Convert.ToInt32(InpAcnt["MedType"]) >= 2000 && Convert.ToInt32(InpAcnt["MedType"]) <= 2589) || Convert.ToInt32(InpAcnt["MedType"]) == 3540)
                {
                    objInpAcnt.FieldByName("PerformTime").AsString = "";
                }
                else
                {
                    objInpAcnt.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
            }
            else
            {
                objInpAcnt.FieldByName("Performer").AsString = GetEmployee(GetExecUser(InpAcnt["OrderNo"]));
                objInpAcnt.FieldByName("PerformTime").AsDateTime = GetExecTime(InpAcnt["OrderNo"]);
            }
            // ModifiedTime is assigned up to four times, and the last assignment that applies
            // wins. The base is ExpandTime for MedType 1410–1499 and TreatTime otherwise.
            objInpAcnt.FieldByName("ModifiedClerk").AsString = "SYS7";
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                objInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            else
            {
                objInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // A PreAccountDate that does not match the sentinel text replaces the base time.
            if ((Convert.ToString(InpAcnt["PreAccountDate"]) != "2999/12/31"))
            {
                objInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // UpdateTime wins when it is not earlier than PreAccountDate, or when PreAccountDate
            // is the sentinel. A missing PreAccountDate also converts to the sentinel, so it
            // selects UpdateTime as well.
            if (DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")) >= DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) || DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) == Convert.ToDateTime("2999/12/31"))
            {
                objInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // For a return, the current time overrides every earlier choice.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                objInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            objInpAcnt.FieldByName("CashClerk").AsString = Convert.ToString(DBNull.Value).Trim();

            objInpAcnt.FieldByName("CashAmt").AsString = Convert.ToString(DBNull.Value).Trim();

            // Only the first five characters of hlpricecode are compared, or the whole code when
            // it is shorter. For example, "33068A1" compares as "33068" and takes the
            // body-position remark, "50023" takes MedSummary, and any other code takes the order's
            // own Remark.
            int intHlPrice = Dprice["hlpricecode"].ToString().Trim().Length;
            if (intHlPrice >= 5) intHlPrice = 5;
            if (Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33067" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33068" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33069" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33070" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33071" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33072" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33084" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "33085")
            {
                objInpAcnt.FieldByName("Remark").AsString = GetBodyPosition(InpAcnt["WayNo1"]);
            }
            else if (Dprice["hlpricecode"].ToString().Trim().Substring(0, intHlPrice) == "50023")
            {
                objInpAcnt.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["MedSummary"]).Trim();
            }
            else
            {
                objInpAcnt.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]).Trim();
            }
            objInpAcnt.FieldByName("BillNo").AsString = Convert.ToString(DBNull.Value).Trim();
            // A GetDivision result of "00" makes the row use the admission's Division for both
            // MainDiv and Divcode.
            if (GetDivision(InpAcnt["OrderUser"]) == "00")
            {
                objInpAcnt.FieldByName("MainDiv").AsString = PtInp["Division"].ToString().Trim();
                objInpAcnt.FieldByName("Divcode").AsString = PtInp["Division"].ToString().Trim();
            }
            else
            {
                objInpAcnt.FieldByName("MainDiv").AsString = GetDivision(InpAcnt["OrderUser"]);
                objInpAcnt.FieldByName("Divcode").AsString = GetDivision(InpAcnt["OrderUser"]);
            }
            objInpAcnt.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));
            objInpAcnt.FieldByName("ProcessSystem").AsString = Convert.ToString(DBNull.Value).Trim();
            objInpAcnt.FieldByName("AvisoDate").AsString = Convert.ToString(DBNull.Value).Trim();

            // The admission's DrgCode is written only when it is empty and the price row has a
            // non-empty inpdrgcode. An existing code is never replaced here.
            int intUpdatePtInpDrgCode;
            if (PtInp["DrgCode"].ToString().Trim() == "")
            {
                if (Mprice["inpdrgcode"].ToString().Trim() != "")
                {
                    intUpdatePtInpDrgCode = UpdatePtInpDrgCode(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Mprice["inpdrgcode"].ToString().Trim());
                }
            }
            
            
            return objInpAcnt.DataTable.Rows[0];
        }
        /// <summary>
        /// Returns a percentage applied to RealAmt. Without the kid add, the rate is 100, or 120
        /// when hasemgadd is not "N" and UsageNo is "999999". With the kid add, the rate by age is
        /// 160, 130, 120 or 100, and 180, 150, 140 or 120 in the emergency-usage case, for under
        /// 180 days, under 24 months, under 72 months and older. For example, 200 days at 6 months
        /// gives 130.
        /// </summary>
        public int GetAddRate(DataRow Mprice, DataRow Dprice, DataRow InpAcnt, int iDays, int iMonths)
        {
            int intAddRate = 0;

            // Both outer branches build the same rate table. This branch adds 5 only when Dprice
            // IsSelf is "N". Because && short-circuits, AcntNo is parsed only when PriceType is
            // "3".
            if (Mprice["PriceType"].ToString().Trim() == "3" &&
                Convert.ToInt32(Mprice["AcntNo"].ToString().Trim()) >= 77 &&
                Convert.ToInt32(Mprice["AcntNo"].ToString().Trim()) <= 80 &&
                Convert.ToDouble(Dprice["Amt"].ToString().Trim()) <= 30000)
            {
                if (Mprice["hasemgadd"].ToString().Trim() == "N")
                {
                    if (Mprice["haskidadd"].ToString().Trim() == "N")
                    {
                        intAddRate = 100;
                    }
                    else
                    {
                        if (iDays < 180)
                        {
                            intAddRate = 160;
                        }
                        else if (iDays >= 180 && iMonths < 24)
                        {
                            intAddRate = 130;
                        }
                        else if (iMonths >= 24 && iMonths < 72)
                        {
                            intAddRate = 120;
                        }
                        else
                        {
                            intAddRate = 100;
                        }
                    }
                }
                else
                {
                    if (InpAcnt["UsageNo"].ToString().Trim() == "999999")
                    {
                        if (Mprice["haskidadd"].ToString().Trim() == "N")
                        {
                            intAddRate = 120;
                        }
                        else
                        {
                            if (iDays < 180)
                            {
                                intAddRate = 180;
                            }
                            else if (iDays >= 180 && iMonths < 24)
                            {
                                intAddRate = 150;
                            }
                            else if (iMonths >= 24 && iMonths < 72)
                            {
                                intAddRate = 140;
                            }
                            else
                            {
                                intAddRate = 120;
                            }
                        }
                    }
                    else
                    {
                        if (Mprice["haskidadd"].ToString().Trim() == "N")
                        {
                            intAddRate = 100;
                        }
                        else
                        {
                            if (iDays < 180)
                            {
                                intAddRate = 160;
                            }
                            else if (iDays >= 180 && iMonths < 24)
                            {
                                intAddRate = 130;
                            }
                            else if (iMonths >= 24 && iMonths < 72)
                            {
                                intAddRate = 120;
                            }
                            else
                            {
                                intAddRate = 100;
                            }
                        }
                    }
                }
                // The +5 is added after the age bracket, so an infant's 160 becomes 165.
                if (Dprice["IsSelf"].ToString().Trim() == "N")
                {
                    intAddRate = intAddRate + 5;
                }
            }
            else
            {
                if (Mprice["hasemgadd"].ToString().Trim() == "N")
                {
                    if (Mprice["haskidadd"].ToString().Trim() == "N")
                    {
                        intAddRate = 100;
                    }
                    else
                    {
                        if (iDays < 180)
                        {
                            intAddRate = 160;
                        }
                        else if (iDays >= 180 && iMonths < 24)
                        {
                            intAddRate = 130;
                        }
                        else if (iMonths >= 24 && iMonths < 72)
                        {
                            intAddRate = 120;
                        }
                        else
                        {
                            intAddRate = 100;
                        }
                    }
                }
                else
                {
                    if (InpAcnt["UsageNo"].ToString().Trim() == "999999")
                    {
                        if (Mprice["haskidadd"].ToString().Trim() == "N")
                        {
                            intAddRate = 120;
                        }
                        else
                        {
                            if (iDays < 180)
                            {
                                intAddRate = 180;
                            }
                            else if (iDays >= 180 && iMonths < 24)
                            {
                                intAddRate = 150;
                            }
                            else if (iMonths >= 24 && iMonths < 72)
                            {
                                intAddRate = 140;
                            }
                            else
                            {
                                intAddRate = 120;
                            }
                        }
                    }
                    else
                    {
                        if (Mprice["haskidadd"].ToString().Trim() == "N")
                        {
                            intAddRate = 100;
                        }
                        else
                        {
                            if (iDays < 180)
                            {
                                intAddRate = 160;
                            }
                            else if (iDays >= 180 && iMonths < 24)
                            {
                                intAddRate = 130;
                            }
                            else if (iMonths >= 24 && iMonths < 72)
                            {
                                intAddRate = 120;
                            }
                            else
                            {
                                intAddRate = 100;
                            }
                        }
                    }
                }
            }
            return intAddRate;
        }
        /// <summary>
        /// Counts whole calendar months between the two dates' year and month, ignoring the day.
        /// For example, from month 11 of one year to month 2 of the next, the difference is 1 year
        /// and -9 months, which becomes 0 years and 3 months, so 3 is returned. The last day of one
        /// month to the first of the next counts as 1.
        /// </summary>
        public int GetDiffMonth(DateTime StartTime, DateTime EndTime)
        {
            int intDiffYears = EndTime.Year - StartTime.Year;
            int intDiffMonths = EndTime.Month - StartTime.Month;
            if (intDiffMonths < 0)
            {
                intDiffYears--;
                intDiffMonths = intDiffMonths + 12;
            }
            return intDiffMonths + intDiffYears * 12;
        }
        /// <summary>
        /// Selects at most one row (first 1) for the order's chart and admission date, joining
        /// ptinp to ptinfo for Birthday. Clear empties the shared _OdbcIPD command before the
        /// statement text is built.
        /// </summary>
        public DataTable GetPtinp(DataRow InpAcnt)
        {
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("SELECT first 1  a.ChartNo, ");
            _OdbcIPD.Command.Add("       a.CkinDate, ");
            _OdbcIPD.Command.Add("       a.Ns, ");
            _OdbcIPD.Command.Add("       a.Division, ");
            _OdbcIPD.Command.Add("       b.Birthday, ");
            _OdbcIPD.Command.Add("       a.DrgCode, ");
            _OdbcIPD.Command.Add("       a.PtType, ");
            _OdbcIPD.Command.Add("       a.VsDrcode1, ");
            _OdbcIPD.Command.Add("       a.DuplicateNo ");
            _OdbcIPD.Command.Add("  FROM ptinp a, ptinfo b");
            _OdbcIPD.Command.Add(" WHERE a.ChartNo = ? ");
            _OdbcIPD.Command.Add("   AND a.CkinDate = ? ");
            _OdbcIPD.Command.Add("   AND a.ChartNo = b.ChartNo ");
            // Only admissions whose Ckoutreason is at or below 0, empty or null match, so rows
            // with a positive reason are excluded.
            _OdbcIPD.Command.Add("   AND (a.Ckoutreason <= 0 or a.Ckoutreason='' or a.Ckoutreason is null) ");
            // When several rows match, the highest DuplicateNo is returned.
            _OdbcIPD.Command.Add("   ORDER BY a.CkinDate DESC,a.DuplicateNo DESC");
            _OdbcIPD.ParamByName("ChartNo").AsInteger = Convert.ToInt32(InpAcnt["ChartNo"]);
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01 00:00:00")).ToShortDateString();
            return _OdbcIPD.ExecuteQuery();
        }
        /// <summary>
        /// Same query as GetPtinp but without the Ckoutreason filter, so admissions with a positive
        /// Ckoutreason can also be returned.
        /// </summary>
        public DataTable GetOutPtinp(DataRow InpAcnt)
        {
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("SELECT first 1  a.ChartNo, ");
            _OdbcIPD.Command.Add("       a.CkinDate, ");
            _OdbcIPD.Command.Add("       a.Ns, ");
            _OdbcIPD.Command.Add("       a.Division, ");
            _OdbcIPD.Command.Add("       b.Birthday, ");
            _OdbcIPD.Command.Add("       a.DrgCode, ");
            _OdbcIPD.Command.Add("       a.PtType, ");
            _OdbcIPD.Command.Add("       a.VsDrcode1, ");
            _OdbcIPD.Command.Add("       a.DuplicateNo ");
            _OdbcIPD.Command.Add("  FROM ptinp a, ptinfo b");
            _OdbcIPD.Command.Add(" WHERE a.ChartNo = ? ");
            _OdbcIPD.Command.Add("   AND a.CkinDate = ? ");
            _OdbcIPD.Command.Add("   AND a.ChartNo = b.ChartNo ");
            _OdbcIPD.Command.Add("   ORDER BY a.CkinDate DESC,a.DuplicateNo DESC");
            _OdbcIPD.ParamByName("ChartNo").AsInteger = Convert.ToInt32(InpAcnt["ChartNo"]);
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01 00:00:00")).ToShortDateString();
            return _OdbcIPD.ExecuteQuery();
        }
        /// <summary>
        /// Copies the nine selected admission columns into a new ObjectTable row. Strings are
        /// trimmed, and CkInDate and Birthday become DateTime values with a fixed fallback date
        /// passed to DbConvert.ToDateTime.
        /// </summary>
        public DataRow GetOldPtinp(DataRow PtInp)
        {
            ObjectTable objPtinp = new ObjectTable();

            objPtinp.FieldByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
            objPtinp.FieldByName("CkInDate").AsDateTime = DbConvert.ToDateTime(PtInp["CkInDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            objPtinp.FieldByName("Ns").AsString = PtInp["Ns"].ToString().Trim();
            objPtinp.FieldByName("Division").AsString = PtInp["Division"].ToString().Trim();
            objPtinp.FieldByName("Birthday").AsDateTime = DbConvert.ToDateTime(PtInp["Birthday"], Convert.ToDateTime("1912/01/01 00:00:00"));
            objPtinp.FieldByName("DrgCode").AsString = PtInp["DrgCode"].ToString().Trim();
            objPtinp.FieldByName("PtType").AsString = PtInp["PtType"].ToString().Trim();
            objPtinp.FieldByName("VsDrcode1").AsString = PtInp["VsDrcode1"].ToString().Trim();
            objPtinp.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
            return objPtinp.DataTable.Rows[0];
        }

    }
}
