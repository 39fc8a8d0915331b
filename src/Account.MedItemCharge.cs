/*
 * Builds one charge row for an order item from four input rows: InpAcnt (the order item), PtInp
 * (the patient's stay), and the price rows Mprice and Dprice. Output fields are filled in turn on
 * a fresh ObjectTable, mostly by branching on InpAcnt's MedType, UsageNo, SeqNo and AccountNo, and
 * the table's first row is returned. Along the way it calls other Account members for lookups and
 * for up to three writes, all keyed by ChartNo, AdmitTime and DuplicateNo. Order matters: the
 * charge flag and the total quantity cTotQty are settled before the amounts use them, and Acntseq
 * is set before it is passed on.
 */
using System;
using System.Data;

namespace BRARARIO.Common
{
    public partial class Account
    {

        /// <summary>
        /// The four rows are only read, but the method still has side effects: it passes a new
        /// sequence to UpdatePtInp, may pass a rollback sequence to UpdateInpAcntRollBackAcntSeq,
        /// and may pass a code to UpdatePtInpDrgCode. SeqNo, AccountNo, TotQty, Dose, SaleRate,
        /// MedType, Mprice minpriceqty and Dprice Amt and AddAmt are always converted with Convert,
        /// so a DBNull or non-numeric value in any of them throws.
        /// </summary>
        public DataRow GetOldMedItemd(DataRow InpAcnt, DataRow PtInp, DataRow Mprice, DataRow Dprice)
        {
            // Every output field is written through FieldByName on this object, and the row
            // returned at the end is the first row of its DataTable. Several fields are assigned
            // more than once below, and the last assignment is the one returned.
            ObjectTable objMedTable = new ObjectTable();

            objMedTable.FieldByName("ItemNo").AsString = InpAcnt["ItemNo"].ToString().Trim();
            objMedTable.FieldByName("SeqNo").AsInteger = Convert.ToInt32(InpAcnt["SeqNo"]);
            objMedTable.FieldByName("OrderNo").AsString = InpAcnt["OrderNo"].ToString().Trim();
            objMedTable.FieldByName("MedType").AsString = InpAcnt["MedType"].ToString().Trim();
            objMedTable.FieldByName("ItemCode").AsString = InpAcnt["ItemCode"].ToString().Trim();
            objMedTable.FieldByName("DoseUnit").AsString = InpAcnt["DoseUnit"].ToString().Trim();
            objMedTable.FieldByName("DrugType").AsString = InpAcnt["DrugType"].ToString().Trim();

            objMedTable.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();
            // Time columns go through DbConvert.ToDateTime with 1912/01/01 passed as the fallback,
            // then ToShortDateString. These fields therefore hold date text in the current
            // culture's short format, with the time of day dropped.
            objMedTable.FieldByName("CkInDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"],Convert.ToDateTime("1912/01/01")).ToShortDateString();
            objMedTable.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
            // ChartNo, AdmitTime and DuplicateNo identify the stay in every lookup and update this
            // method makes. Acntseq is the returned maximum when it is above 501, and the maximum
            // plus 501 otherwise: a maximum of 10 gives 511, 600 stays 600, and exactly 501 gives
            // 1002.
            int maxSeq = GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"]);
            if (maxSeq > 501)              
            {
                objMedTable.FieldByName("Acntseq").AsInteger = maxSeq;
            }
            else
            {
                objMedTable.FieldByName("Acntseq").AsInteger = maxSeq + 501;
            }
            // UpdatePtInp always receives maxSeq+1, whichever branch set Acntseq, so with a
            // maximum of 10 it gets 11 while Acntseq is 511. The count it returns in result is not
            // checked.
            int result = UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], maxSeq+1);
             
            // StartUseDate is ExpandTime. For MedType 1410 to 1499 the end date is also ExpandTime
            // when UsageNo is 9001 or 8001, and TreatTime for other usages; every other type ends
            // on TreatTime. EndDateTime repeats this rule further down.
            objMedTable.FieldByName("StartUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499) 
            {
                if (InpAcnt["UsageNo"].ToString().Trim()== "9001" || InpAcnt["UsageNo"].ToString().Trim()=="8001")
                {
                    objMedTable.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objMedTable.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objMedTable.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }

            

            // pricecode starts as the full trimmed PriceCode, and mmprice starts at 1; mmprice
            // later multiplies both OrigAmt and RealAmt. Substring(0, 5) runs before Trim, so
            // PriceCode must be at least five characters long or the test below throws
            // ArgumentOutOfRangeException.
            string pricecode = Mprice["PriceCode"].ToString().Trim();
            double mmprice = 1;

            if (Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32001" ||
                Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32007" ||
                Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32009" ||
                Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32011" ||
                Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32015" ||
                Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32017" ||
                Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32022" ||
                Mprice["PriceCode"].ToString().Substring(0, 5).Trim() == "32013"
                )
            {
                // For the eight listed five-character prefixes, the code is swapped only when
                // GetXrayCount, given the stay, the prefix and the TreatTime date, returns 1 or
                // more. Each prefix then maps to its listed partner and mmprice drops to 0.8. For
                // example, a PriceCode beginning 32001 becomes just 32002, losing any characters
                // past the fifth, and an Amt of 100 for one unit bills 80.
                if (GetXrayCount(PtInp, Mprice["PriceCode"].ToString().Substring(0, 5).Trim(), DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString()) >= 1)
                {
                    switch (Mprice["PriceCode"].ToString().Substring(0, 5).Trim())
                    {
                        case "32001":
                            pricecode = "32002";
                            break;
                        case "32007":
                            pricecode = "32008";
                            break;
                        case "32009":
                            pricecode = "32010";
                            break;
                        case "32011":
                            pricecode = "32012";
                            break;
                        case "32013":
                            pricecode = "32014";
                            break;
                        case "32015":
                            pricecode = "32016";
                            break;
                        case "32017":
                            pricecode = "32018";
                            break;
                        case "32022":
                            pricecode = "32023";
                            break;

                        default:
                            break;
                    }
                    mmprice = 0.8;
                }
                else
                {
                    // With a count of zero, the full original code is kept and the multiplier
                    // stays 1, so the amount is not reduced.
                    pricecode = Mprice["PriceCode"].ToString().Trim();
                    mmprice = 1;
                }
            }
            else
            {
                pricecode = Mprice["PriceCode"].ToString().Trim();
            }

            objMedTable.FieldByName("PriceCode").AsString = pricecode;
            objMedTable.FieldByName("PriceCode2").AsString = Mprice["PriceCode2"].ToString().Trim();
            objMedTable.FieldByName("PriceType").AsString = Mprice["PriceType"].ToString().Trim();
            objMedTable.FieldByName("AcntNo").AsString = Mprice["AcntNo"].ToString().Trim();

            // UseDate depends on MedType. Below 2000 it is ExpandTime for 1410 to 1499 and
            // TreatTime otherwise; from 2000 up it is PreExecTime for 7550 to 7569 and TreatTime
            // otherwise.
            if (Convert.ToInt32(InpAcnt["MedType"]) < 2000)
            {
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                {
                    objMedTable.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objMedTable.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else 
            {
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 7550 && Convert.ToInt32(InpAcnt["MedType"]) < 7570)
                {
                    objMedTable.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["PreExecTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objMedTable.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
         
            // Convert.ToString(DBNull.Value) yields an empty string, so this and the similar
            // assignments below write empty text rather than a database null.
            objMedTable.FieldByName("IsCopy").AsString = Convert.ToString(DBNull.Value).Trim();
            int results;
            // A positive AccountNo is copied into RollBackAcntSeq. Further down it also flips the
            // sign of OrigAmt, RealAmt, Qty and TQty and sets ModifiedTime to the current time.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {                
                objMedTable.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(Convert.ToInt32(InpAcnt["AccountNo"])).Trim();
                // Acntseq must already be assigned here, because the new sequence is read back
                // from that field and passed along with AccountNo to UpdateInpAcntRollBackAcntSeq.
                // The returned count in results is not checked, and the variable is reused as a
                // loop counter later.
                results = UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"],Convert.ToInt32(InpAcnt["AccountNo"]),objMedTable.FieldByName("Acntseq").AsInteger);
            }
            else 
            {                
                objMedTable.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(DBNull.Value).Trim();
            }

            objMedTable.FieldByName("GroupSeq").AsString = Convert.ToString(DBNull.Value).Trim();
            // charge mirrors IsCharge so the amount blocks can zero out non-charged rows. A
            // nonnegative SeqNo is always charged. For a negative SeqNo the row is charged only
            // when GetMedMaterial returns the text False; it is given ExecLoc, the GetMedItem1
            // result for the order and sequence, and ItemCode.
            string charge = "";
            if (Convert.ToInt32(InpAcnt["SeqNo"]) >= 0)
            {
                objMedTable.FieldByName("IsCharge").AsString = "Y";
                charge = "Y";
            }
            else
            {
                if (this.GetMedMaterial(InpAcnt["ExecLoc"], this.GetMedItem1(InpAcnt["OrderNo"], InpAcnt["SeqNo"]), InpAcnt["ItemCode"]) == "False")
                {
                    objMedTable.FieldByName("IsCharge").AsString = "Y";
                    charge = "Y";
                }
                else
                {
                    objMedTable.FieldByName("IsCharge").AsString = "N";
                    charge = "N";
                }
            }

            // The checks below can only raise IsCharge to Y, never lower it. N survives only when
            // all of these hold: SeqNo is negative, GetMedMaterial did not return False, PtType is
            // not 1, InpAcnt IsSelf reads False, and Dprice IsSelf is not Y. In that branch IsSelf
            // copies Dprice's value; in the other two it is written empty.
            if (PtInp["PtType"].ToString().Trim()== "1")
            {
                objMedTable.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                objMedTable.FieldByName("IsCharge").AsString = "Y";
                charge = "Y";
            }
            else if (InpAcnt["IsSelf"].ToString().Trim() == "False")
            {
                objMedTable.FieldByName("IsSelf").AsString = Dprice["IsSelf"].ToString().Trim();
                if (Dprice["IsSelf"].ToString().Trim() =="Y")
                {
                    objMedTable.FieldByName("IsCharge").AsString = "Y";
                    charge = "Y";
                }
            }
            else
            {
                objMedTable.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                objMedTable.FieldByName("IsCharge").AsString = "Y";
                charge = "Y";
            }

            // Only UsageNo 9595 sets IsEmg to Y; every other usage, including an empty one, gives
            // N.
            if (InpAcnt["UsageNo"].ToString().Trim() == "9595")
            {
                objMedTable.FieldByName("IsEmg").AsString = "Y";
            }
            else
            {
                objMedTable.FieldByName("IsEmg").AsString = "N";
            }

            // cTotQty is the billed total quantity and nowQty is the per-dose quantity later
            // stored as Qty. Both start from the raw columns and are adjusted separately below.
            double cTotQty = Convert.ToDouble(InpAcnt["TotQty"]);
            double cDose = Convert.ToDouble(InpAcnt["Dose"]);
            double nowQty = Convert.ToDouble(InpAcnt["Dose"]);
            string time = "";
            int timelength = 0;
            double count;
            double nowTotQty = Convert.ToDouble(InpAcnt["TotQty"]);

            // A negative TotQty is turned into a total worked out from the usage. UsageNo 9001
            // first replaces it with Dose; if Dose is nonnegative the multiply step is then
            // skipped, but the SaleRate and usage-value divisions still apply.
            if (cTotQty < 0)
            {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001")
                {
                    cTotQty = Convert.ToDouble(InpAcnt["Dose"]);
                }
                if (InpAcnt["UsageNo"].ToString().Trim() != "8001")
                {
                    // Each character of the GetUsageTime string is read as one digit and summed
                    // into timelength, so "121" gives 4. The string must hold digits only, or
                    // Convert.ToInt32 throws.
                    time = GetUsageTime(InpAcnt["UsageNo"]);
                    for (results = 0; results < time.Length; results++)
                    {
                        timelength += Convert.ToInt32(time.Substring(results, 1));
                    }                 

                    if (cTotQty < 0)
                    {
                        // The negative TotQty works as a multiplier. With timelength 4, Dose 2 and
                        // TotQty -3, the total is 4 * 2 * -3 * -1 = 24.
                        cTotQty = timelength * cDose * cTotQty * -1;
                    }

                    // A SaleRate strictly between 0 and 1 divides the total by 1/SaleRate and
                    // rounds up. For example, 24 with SaleRate 0.5 gives ceil(24 / 2) = 12.
                    if (Convert.ToDouble(InpAcnt["SaleRate"]) < 1 && Convert.ToDouble(InpAcnt["SaleRate"]) > 0)
                    {
                        count = 1 / Convert.ToDouble(InpAcnt["SaleRate"]);
                        cTotQty = Math.Ceiling(cTotQty / count);
                    }

                    // The GetUsageValue result is a second divisor, also rounded up: 12 over 5
                    // bills 3, and a value of 1 leaves 12 unchanged.
                    cTotQty = Math.Ceiling(cTotQty / GetUsageValue(InpAcnt["UsageNo"]));

                    // A SaleRate of exactly 0 overrides the whole calculation with a total of 1.
                    if (Convert.ToDouble(InpAcnt["SaleRate"]) == 0)
                    {
                        cTotQty = 1;
                    }
                }
                else 
                {
                    // UsageNo 8001 skips the usage arithmetic and bills Dose. Dose is scaled down
                    // with rounding up when SaleRate is between 0 and 1, forced to 1 when SaleRate
                    // is 0, and left as is for any other SaleRate.
                    cTotQty = Convert.ToDouble(InpAcnt["Dose"]);
                    if (Convert.ToDouble(InpAcnt["SaleRate"]) < 1 && Convert.ToDouble(InpAcnt["SaleRate"]) > 0)
                    {
                        count = 1 / Convert.ToDouble(InpAcnt["SaleRate"]);                        
                        cTotQty = Math.Ceiling(cTotQty / count);
                    }
                    else if (Convert.ToDouble(InpAcnt["SaleRate"]) == 0)
                    {
                        cTotQty = 1;
                    }
                }
            }

            // The overrides below run in order, and each can replace the previous result. For
            // UsageNo 9001, a total of 0 (for example from a Dose of 0) falls back to ExecQty,
            // with the same SaleRate scaling.
            if (InpAcnt["UsageNo"].ToString().Trim() == "9001" && cTotQty == 0)
            {
                cTotQty = Convert.ToDouble(InpAcnt["ExecQty"]);

                if (Convert.ToDouble(InpAcnt["SaleRate"]) < 1 && Convert.ToDouble(InpAcnt["SaleRate"]) > 0)
                {
                    count = 1 / Convert.ToDouble(InpAcnt["SaleRate"]);
                    cTotQty = Math.Ceiling(cTotQty / count);
                }
                else if (Convert.ToDouble(InpAcnt["SaleRate"]) == 0)
                {
                    cTotQty = 1;
                }
            }
            // UsageNo 9999 bills Dose whenever the total is not negative.
            if (InpAcnt["UsageNo"].ToString().Trim() == "9999" && cTotQty >= 0)
            {
                cTotQty = Convert.ToDouble(InpAcnt["Dose"]);
            }
            // A negative SeqNo bills ExecQty, or Dose when ExecQty is 0, whatever the usage rules
            // produced.
            if (Convert.ToDouble(InpAcnt["SeqNo"]) < 0)
            {
                if (Convert.ToDouble(InpAcnt["ExecQty"]) == 0)
                {
                    cTotQty = Convert.ToDouble(InpAcnt["Dose"]);
                }
                else
                {
                    cTotQty = Convert.ToDouble(InpAcnt["ExecQty"]);
                }                
            }

            // A minpriceqty of 0 is treated as 1, so it cannot zero the amounts. Any other value
            // multiplies both amounts, TQty, and Qty when Qty comes from nowQty.
            int minqty = 0;
            if (Convert.ToInt32(Mprice["minpriceqty"]) == 0)
            {
                minqty = 1;
            }
            else
            {
                minqty = Convert.ToInt32(Mprice["minpriceqty"]);
            }
            // MedType 2112 is the last override and always bills ExecQty.
            if (InpAcnt["MedType"].ToString().Trim() == "2112")
            {
                cTotQty = Convert.ToDouble(InpAcnt["ExecQty"]);
            }

            // OrigAmt is Amt times mmprice, cTotQty and minqty, plus AddAmt converted to an
            // integer. For example, Amt 100, mmprice 0.8, cTotQty 3, minqty 1 and AddAmt 5 give
            // 245, or -245 with a positive AccountNo. A non-charged row is then overwritten with
            // 0.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                objMedTable.FieldByName("OrigAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(mmprice) * Convert.ToDecimal(cTotQty) * minqty) + Convert.ToInt32(Dprice["AddAmt"]);
            }
            else
            {
                objMedTable.FieldByName("OrigAmt").AsDecimal = ((Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(mmprice) * Convert.ToDecimal(cTotQty) * minqty) + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            if (charge == "N")
            {
                objMedTable.FieldByName("OrigAmt").AsString = "0";
            }
            int addrate;
            // GetAddRate receives the age from Birthday to TreatTime twice: in whole days and in
            // months from GetDiffMonth. Without a birthday, the fixed values 7320 and 240 are
            // passed instead. A non-empty Birthday must parse as a date, or Convert.ToDateTime
            // throws.
            if (PtInp["Birthday"].ToString().Trim() != "")
            {
                TimeSpan ts= DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).Subtract(Convert.ToDateTime(PtInp["Birthday"]));
                int adddate = ts.Days;
                        
                int addMonth = GetDiffMonth(Convert.ToDateTime(PtInp["Birthday"]), DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")));

                addrate = GetAddRate(Mprice, Dprice, InpAcnt, adddate, addMonth);

            }
            else
            {
                addrate = GetAddRate(Mprice, Dprice, InpAcnt, 7320, 240);
            }

            objMedTable.FieldByName("AddRate").AsInteger = addrate;
            objMedTable.FieldByName("DiscountRate").AsString = "100";
            // RealAmt follows OrigAmt, but the base is multiplied by addrate and divided by 100
            // before AddAmt is added. With the inputs above and addrate 120: 240 * 120 / 100 =
            // 288, plus 5 gives 293, negated for a positive AccountNo and zeroed for a non-charged
            // row.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                objMedTable.FieldByName("RealAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(mmprice) * Convert.ToDecimal(cTotQty) * minqty * addrate / 100 * 100 / 100) + Convert.ToInt32(Dprice["AddAmt"]);
            }
            else
            {
                objMedTable.FieldByName("RealAmt").AsDecimal = ((Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(mmprice) * Convert.ToDecimal(cTotQty) * minqty * addrate / 100 * 100 / 100) + Convert.ToInt32(Dprice["AddAmt"])) * -1;
            }
            if (charge == "N")
            {
                objMedTable.FieldByName("RealAmt").AsString = "0";
            } 
            objMedTable.FieldByName("HasPayOrAr").AsString = Convert.ToString(DBNull.Value).Trim();
            // Method and RuleUse are each looked up in two steps: first the way or usage entry for
            // this MedType, then its method or use value, with an empty-string fallback.
            objMedTable.FieldByName("Method").AsString = DbConvert.ToString(GetMedMethod(GetMedWay(InpAcnt["MedType"], InpAcnt["WayNo"])), "");
            objMedTable.FieldByName("RuleUse").AsString = DbConvert.ToString(GetMedUse(GetMedUsage(InpAcnt["MedType"], InpAcnt["UsageNo"])),"");
            objMedTable.FieldByName("NonRuleUse").AsString = Convert.ToString(DBNull.Value).Trim();
            objMedTable.FieldByName("ExecMunite").AsString = Convert.ToString(DBNull.Value).Trim() ;
            objMedTable.FieldByName("StartDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                {
                    objMedTable.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    objMedTable.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                objMedTable.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            }
                objMedTable.FieldByName("SendPath").AsString = Convert.ToString(DBNull.Value).Trim();


            // nowQty scales Dose like the total does, but rounds to two decimals instead of
            // rounding up. A SaleRate of exactly 0.0033, tested by exact double comparison, uses a
            // divisor of 300 instead of 1/0.0033; Dose 3 then gives 0.01.
            if (Convert.ToDouble(InpAcnt["SaleRate"]) < 1 && Convert.ToDouble(InpAcnt["SaleRate"]) > 0)
            {
                count = 1 / Convert.ToDouble(InpAcnt["SaleRate"]);
                if (Convert.ToDouble(InpAcnt["SaleRate"]) == 0.0033)
                {
                    count = 300;
                }
                nowQty = Math.Round(nowQty / count, 2);
            }

            // Qty is ExecQty for MedType 2112 and for a negative SeqNo, and nowQty times minqty
            // otherwise. TQty is always cTotQty times minqty. Both are negated when AccountNo is
            // positive.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                if (InpAcnt["MedType"].ToString().Trim() == "2112")
                {
                    objMedTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(InpAcnt["ExecQty"]);
                }
                else if (Convert.ToInt32(InpAcnt["SeqNo"]) < 0)
                {
                    objMedTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(InpAcnt["ExecQty"]);
                }
                else
                {
                    objMedTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(nowQty * minqty);
                }
            }
            else 
            {
                if (InpAcnt["MedType"].ToString().Trim() == "2112")
                {
                    objMedTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(Convert.ToDouble(InpAcnt["ExecQty"]) * -1);
                }
                else if (Convert.ToInt32(InpAcnt["SeqNo"]) < 0)
                {
                    objMedTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(Convert.ToDouble(InpAcnt["ExecQty"]) * -1);
                }
                else
                {
                    objMedTable.FieldByName("Qty").AsDecimal = Convert.ToDecimal(nowQty * minqty * -1);
                }
            }

            objMedTable.FieldByName("QtyNumerator").AsString = Convert.ToString(DBNull.Value).Trim();
            objMedTable.FieldByName("QtyDenominator").AsString = Convert.ToString(DBNull.Value).Trim();

            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                objMedTable.FieldByName("TQty").AsDecimal = Convert.ToDecimal(cTotQty * minqty);
            }
            else
            {
                objMedTable.FieldByName("TQty").AsDecimal = Convert.ToDecimal(cTotQty * minqty * -1);
                   
            }

            string storecode;

            if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
            {
                objMedTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();

            }
            else
            {
                storecode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);

                if (string.IsNullOrEmpty(storecode))
                {
                    objMedTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    objMedTable.FieldByName("StockCode").AsString = storecode;
                }
            }
          
            // StockCode takes the first usable source in this order: InvLoc, then ExecLoc, each
            // passed to GetStockCode along with VisitZone. PtInp's Ns is used when the location is
            // empty or 0, or when GetStockCode returns an empty code. A DBNull location becomes an
            // empty string through ToString, so it counts as empty.
            if (InpAcnt["InvLoc"] == null || string.IsNullOrEmpty(InpAcnt["InvLoc"].ToString()) || InpAcnt["InvLoc"].ToString().Trim() == "0")
            {
                if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
                {
                    objMedTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();

                }
                else
                {
                    storecode = GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);

                    if (string.IsNullOrEmpty(storecode))
                    {
                        objMedTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                    }
                    else
                    {
                        objMedTable.FieldByName("StockCode").AsString = storecode;
                    }
                }
            }
            else
            {
                storecode = GetStockCode(InpAcnt["InvLoc"], InpAcnt["VisitZone"]);

                if (string.IsNullOrEmpty(storecode))
                {
                    objMedTable.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim(); 
                }
                else
                {
                    objMedTable.FieldByName("StockCode").AsString = storecode; 
                }
               
            }
            // MedType 1410 to 1499 ignores all of the above and always gets the fixed stock code
            // A34010.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                objMedTable.FieldByName("StockCode").AsString = "A34010";
            }

            objMedTable.FieldByName("IsAllPay").AsString = Convert.ToString(DBNull.Value).Trim();
            // DoctorCode is the ordering employee when GetDrDegree reports VS for them. Otherwise
            // it is PtInp's VsDrcode1 when VsDrNo is 0, and the employee for VsDrNo when it is
            // not. getDoctorCode keeps the same value to serve as the fallback performer.
            string getDoctorCode = "0";
            if (InpAcnt["VsDrNo"].ToString().Trim() == "0")
            {
                if (this.GetDrDegree(this.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    objMedTable.FieldByName("DoctorCode").AsString = this.GetEmployee(InpAcnt["OrderUser"]);
                    getDoctorCode = this.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    objMedTable.FieldByName("DoctorCode").AsString = PtInp["VsDrcode1"].ToString().Trim();
                    getDoctorCode = PtInp["VsDrcode1"].ToString().Trim();
                }
            }
            else 
            {
                if (this.GetDrDegree(this.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    objMedTable.FieldByName("DoctorCode").AsString = this.GetEmployee(InpAcnt["OrderUser"]);
                    getDoctorCode = this.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    objMedTable.FieldByName("DoctorCode").AsString = this.GetEmployee(InpAcnt["VsDrNo"]);
                    getDoctorCode = this.GetEmployee(InpAcnt["VsDrNo"]);
                }
                                
            }

            // performer is the executing employee when their degree is VS or the item code is
            // ZC16; otherwise it is the doctor code chosen above.
            string performer = "";
            if (this.GetDrDegree(this.GetEmployee(InpAcnt["ExecUser"])) == "VS")
            {
                performer = this.GetEmployee(InpAcnt["ExecUser"]);
            }
            else if (InpAcnt["ItemCode"].ToString().Trim() == "ZC16")
            {
                performer = this.GetEmployee(InpAcnt["ExecUser"]);
            }
            else 
            {
                performer = getDoctorCode;
            }

            // When GetExecUser returns 0 for the order, Performer and PerformTime are derived from
            // MedType and TranCode. Any other value sets Performer to that user's employee code
            // and PerformTime to GetExecTime for the order.
            if (GetExecUser(InpAcnt["OrderNo"]) == 0)
            {

                // With no executing employee: MedType 2000 to 2499 (except 2112) and 3540 get an
                // empty performer. 2112 and 7550 to 7569 use the treating employee, or empty when
                // there is none. 2500 to 2589 are empty for TranCode 1 to 4 and use performer
                // otherwise. All remaining types take performer.
                if (this.GetEmployee(InpAcnt["ExecUser"]) == "")
                {
                    if ((Convert.ToInt32(InpAcnt["MedType"]) >= 2000 && Convert.ToInt32(InpAcnt["MedType"]) <= 2499 && Convert.ToInt32(InpAcnt["MedType"]) != 2112) || Convert.ToInt32(InpAcnt["MedType"]) == 3540)
                    {
                        objMedTable.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) == 2112)
                    {
                        if (this.GetEmployee(InpAcnt["TreatUser"]) == "")
                        {
                            objMedTable.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                        }
                        else 
                        {
                            objMedTable.FieldByName("Performer").AsString = this.GetEmployee(InpAcnt["TreatUser"]);
                        }
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) >= 2500 && Convert.ToInt32(InpAcnt["MedType"]) <= 2589)
                    {
                        if (Convert.ToInt32(InpAcnt["TranCode"]) >= 1 && Convert.ToInt32(InpAcnt["TranCode"]) <= 4)
                        {
                            objMedTable.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                        }
                        else 
                        {
                            objMedTable.FieldByName("Performer").AsString = performer;
                        }
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) >= 7550 && Convert.ToInt32(InpAcnt["MedType"])<7570)
                    {
                        if (this.GetEmployee(InpAcnt["TreatUser"]) == "")
                        {
                            objMedTable.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                        }
                        else
                        {
                            objMedTable.FieldByName("Performer").AsString = this.GetEmployee(InpAcnt["TreatUser"]);
                        }
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) >= 4000)
                    {
                        objMedTable.FieldByName("Performer").AsString = performer;
                    }
                    else
                    {
                        objMedTable.FieldByName("Performer").AsString = performer;
                    }
                }
                else
                {
                    // With an executing employee the split is the same, with two differences. 2500
                    // to 2589 outside TranCode 1 to 4 use that employee directly. 2112 and 7550 to
                    // 7569 take the treating employee without checking for an empty value.
                    if ((Convert.ToInt32(InpAcnt["MedType"]) >= 2000 && Convert.ToInt32(InpAcnt["MedType"]) <= 2499 && Convert.ToInt32(InpAcnt["MedType"]) != 2112) || Convert.ToInt32(InpAcnt["MedType"]) == 3540)
                    {
                        objMedTable.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) >= 2500 && Convert.ToInt32(InpAcnt["MedType"]) <= 2589)
                    {
                        if (Convert.ToInt32(InpAcnt["TranCode"]) >= 1 && Convert.ToInt32(InpAcnt["TranCode"]) <= 4)
                        {
                            objMedTable.FieldByName("Performer").AsString = Convert.ToString(DBNull.Value).Trim();
                        }
                        else 
                        {
                            objMedTable.FieldByName("Performer").AsString = this.GetEmployee(InpAcnt["ExecUser"]);
                        }
                    }
                    else if ((Convert.ToInt32(InpAcnt["MedType"]) >= 7550 && Convert.ToInt32(InpAcnt["MedType"]) < 7570)|| Convert.ToInt32(InpAcnt["MedType"]) == 2112)
                    {
                        objMedTable.FieldByName("Performer").AsString = this.GetEmployee(InpAcnt["TreatUser"]);
                    }
                    else if (Convert.ToInt32(InpAcnt["MedType"]) >= 4000)
                    {
                        objMedTable.FieldByName("Performer").AsString = performer;
                    }
                    else
                    {
                        objMedTable.FieldByName("Performer").AsString = performer;
                    }
                }


                // PerformTime uses the same MedType groups: ExpandTime for 1410 to 1499, empty for
                // 2000 to 2499 (including 2112) and 3540, empty for 2500 to 2589 with TranCode 1
                // to 4, and TreatTime for everything else.
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                {
                    objMedTable.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
                else if ((Convert.ToInt32(InpAcnt["MedType"]) >= 2000 && Convert.ToInt32(InpAcnt["MedType"]) <= 2499) || Convert.ToInt32(InpAcnt["MedType"]) == 3540)
                {
                    objMedTable.FieldByName("PerformTime").AsString = "";
                }
                else if (Convert.ToInt32(InpAcnt["MedType"]) >= 2500 && Convert.ToInt32(InpAcnt["MedType"]) <= 2589)
                {
                    if (Convert.ToInt32(InpAcnt["TranCode"]) >= 1 && Convert.ToInt32(InpAcnt["TranCode"]) <= 4)
                    {
                        objMedTable.FieldByName("PerformTime").AsString = "";
                    }
                    else 
                    {
                        objMedTable.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                    }
                }
                else
                {
                    objMedTable.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
                }
            }
            else
            {
                objMedTable.FieldByName("Performer").AsString = GetEmployee(GetExecUser(InpAcnt["OrderNo"]));
                objMedTable.FieldByName("PerformTime").AsDateTime = this.GetExecTime(InpAcnt["OrderNo"]);
            }
            objMedTable.FieldByName("ModifiedClerk").AsString = "SYS";

            // ModifiedTime can be assigned up to four times, and the last applicable rule wins.
            // The order is: ExpandTime or TreatTime by MedType, then a set PreAccountDate, then
            // UpdateTime when it is not earlier than PreAccountDate, then the current time for a
            // positive AccountNo. For example, an UpdateTime two days after PreAccountDate keeps
            // UpdateTime, while one a day before keeps PreAccountDate.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                objMedTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"],Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            else
            {
                objMedTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));

            }
            if (DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) != Convert.ToDateTime("2999/12/31"))
            { 
                objMedTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            // A null PreAccountDate reads as the unset 2999/12/31, so the first test is then false
            // and the second test covers it, as it does the unset case.
            if (DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")) >= DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) || DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) == Convert.ToDateTime("2999/12/31"))
            {
                objMedTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                objMedTable.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(System.DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));
            }
        
            
            objMedTable.FieldByName("CashClerk").AsString = Convert.ToString(DBNull.Value).Trim();
            objMedTable.FieldByName("CashAmt").AsString = Convert.ToString(DBNull.Value).Trim();

            // The hlpricecode prefix is at most five characters long. A shorter code is compared
            // whole, so it matches none of the five-character values below, and an empty code
            // gives an empty prefix rather than throwing.
            int hlpricecodeLength;
            hlpricecodeLength = Dprice["hlpricecode"].ToString().Trim().Length;
            if (hlpricecodeLength >= 5)
            {
                hlpricecodeLength = 5;
            }

            if (Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33067" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33068" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33069" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33070" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33071" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33072" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33084" ||
                Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "33085"
                )
            {
                // The listed codes take Remark from GetBodyPosition on WayNo1, 50023 takes
                // MedSummary, and all others copy InpAcnt's own Remark.
                objMedTable.FieldByName("Remark").AsString = GetBodyPosition(InpAcnt["WayNo1"]);
            }
            else if (Dprice["hlpricecode"].ToString().Trim().Substring(0, hlpricecodeLength) == "50023")
            {
                objMedTable.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["MedSummary"]).Trim(); 
            }
            else
            {
                objMedTable.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]).Trim();
            }
            objMedTable.FieldByName("BillNo").AsString = Convert.ToString(DBNull.Value).Trim();           
            // When GetDivision returns 00 for the ordering user, the stay's Division is used
            // instead. MainDiv and Divcode always receive the same value.
            if (this.GetDivision(InpAcnt["OrderUser"]) == "00")
            {
                objMedTable.FieldByName("MainDiv").AsString = PtInp["Division"].ToString().Trim();
                objMedTable.FieldByName("Divcode").AsString = PtInp["Division"].ToString().Trim();

            }
            else 
            {
                objMedTable.FieldByName("MainDiv").AsString = this.GetDivision(InpAcnt["OrderUser"]);
                objMedTable.FieldByName("Divcode").AsString = this.GetDivision(InpAcnt["OrderUser"]);
            }
                objMedTable.FieldByName("CreateTime").AsDateTime =DbConvert.ToDateTime(System.DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));
            objMedTable.FieldByName("ProcessSystem").AsString = Convert.ToString(DBNull.Value).Trim() ;
          
            objMedTable.FieldByName("AvisoDate").AsString = Convert.ToString(DBNull.Value).Trim();

            // The DRG code is written back to the stay only when the stay has none and the price
            // row has one. The count from UpdatePtInpDrgCode overwrites result without being
            // checked.
            if (PtInp["DrgCode"].ToString().Trim() == "")
            {
                if (Mprice["inpdrgcode"].ToString().Trim() != "")
                {
                    result = UpdatePtInpDrgCode(InpAcnt["ChartNo"], InpAcnt["AdmitTime"],
                PtInp["DuplicateNo"], Mprice["inpdrgcode"].ToString().Trim());
                }
            }

            // The caller receives the first row of the table all fields were written to. Any
            // writes made through the Update methods have already happened by this point.
            return objMedTable.DataTable.Rows[0];
        }
    }

}
