/*
 * Copies treatment records from the care database into the inpatient accounting store as priced
 * account entries, and writes reversing entries for cancelled ones. GetNewTreatRecord selects
 * confirmed treatments of one visit that have no account number yet. For each row, the transfer
 * fetches patient, item-price and dated-price rows, GetOldMedItemd assembles the account row, and
 * InsertInpAcnt receives it. When that insert reports a row, UpdateTreatRecord writes the new
 * sequence into TreatRecord.AccountNo so the row drops out of later selects. The cancel path does
 * the same for one treat number, stores negated quantities and amounts, writes back the negated
 * sequence, then refreshes the insured total. Every query reuses the instance's Sql and Odbc
 * wrappers, so each method clears the command buffer first, and calls on one instance must not
 * overlap.
 */
using System;
using BRARARIO.Common.ErrHandler;
using System.Data;

namespace BRARARIO.Common
{
    /// <summary>
    /// Holds one connection wrapper per database for the lifetime of an instance, while
    /// GetOldMedItemd and the transfer methods also create Account objects of their own on each
    /// call.
    /// </summary>
    public class TreatRecord
    {
        /// <summary>
        /// _Sql runs every TreatRecord select and update here; because a select and the later
        /// UpdateTreatRecord share it, a query's result must be fully returned before the next
        /// statement is built on it.
        /// </summary>
        private Sql _Sql;
        private Sql _SqlHealthRecord;
        private Sql _SqlHealthResource;
        /// <summary>
        /// _OdbcIPD serves only GetDprice.
        /// </summary>
        private Odbc _OdbcIPD;
        /// <summary>
        /// Keeps the connection string so GetOldMedItemd can open its own Account against the same
        /// source.
        /// </summary>
        private string _OdbcIPDDB;
        private DataSet _DataSet = new DataSet();

        /// <summary>
        /// Takes the ODBC connection string for the price source; the three Sql wrappers are
        /// created from fixed names.
        /// </summary>
        public TreatRecord(string OdbcConnIPD)
        {
            // On a new instance every field is still null, so each wrapper is created here once
            // per instance.
            if (_Sql == null)
            {
                _Sql = new Sql("HealthCare");
            }
            if (_SqlHealthRecord == null)
            {
                _SqlHealthRecord = new Sql("HealthRecord");
            }
            if (_SqlHealthResource == null)
            {
                _SqlHealthResource = new Sql("HealthResource");
            }
            // The second test rebuilds the ODBC wrapper when the stored string differs; _OdbcIPDDB
            // is assigned only after the test, so the comparison sees the previous value.
            if (_OdbcIPD == null || _OdbcIPDDB != OdbcConnIPD)
            {
                _OdbcIPD = new Odbc(OdbcConnIPD);
            }
            _OdbcIPDDB = OdbcConnIPD;  
        }

        /// <summary>
        /// Returns confirmed treatments of one visit in one zone that have no account number yet,
        /// shaped into the column set GetOldMedItemd reads. TreatNo is repeated as OrderNo, ItemNo
        /// and SeqNo, and TreatTime is repeated as ExpandTime, PreExecTime, KeepTime and
        /// PreAccountDate.
        /// </summary>
        public DataTable GetNewTreatRecord(string sZone, string VisitNo, string Type)
        {
            // The buffer is cleared first because _Sql still holds the text of whatever statement
            // ran before.
            _Sql.Command.Clear();
            _Sql.Command.Add("  SELECT a.ChartNo, ");
            _Sql.Command.Add("         b.VisitNo, ");
            _Sql.Command.Add("         a.VisitDate AdmitTime, ");
            _Sql.Command.Add("         a.VisitZone, ");
            _Sql.Command.Add("         a.PtType, ");
            _Sql.Command.Add("         b.TreatNo as OrderNo,");
            _Sql.Command.Add("         b.TreatTime AS ExpandTime, ");
            _Sql.Command.Add("         b.TreatTime as PreExecTime, ");
            _Sql.Command.Add("         b.TreatNo AS ItemNo, ");
            _Sql.Command.Add("         b.ItemCode,");
            _Sql.Command.Add("         e.OldCode,");
            _Sql.Command.Add("         e.SaleRate,");
            _Sql.Command.Add("         e.DoseUnit,");
            _Sql.Command.Add("         e.ExpireHour,");
            _Sql.Command.Add("         b.TreatNo AS SeqNo, ");
            _Sql.Command.Add("         b.AccountNo, ");
            _Sql.Command.Add("         b.AccountType,");
            // MedType, UsageNo, WayNo, VsDrNo and WayNo1 are fixed at zero. Rows from here
            // therefore take the default branches later: MedType below 2000 and outside 1410–1499,
            // no emergency usage, and a doctor chosen through OrderUser or the patient's
            // VsDrcode1.
            _Sql.Command.Add("         0 as MedType, ");
            _Sql.Command.Add("         e.MedType as DrugType, ");
            _Sql.Command.Add("         0 as UsageNo, ");
            _Sql.Command.Add("         0 as WayNo, ");
            _Sql.Command.Add("         0 as Dose, ");
            _Sql.Command.Add("         b.TreatQty as TotQty, ");
            _Sql.Command.Add("         b.TreatQty as ExecQty, ");
            _Sql.Command.Add("         b.TreatLoc as ExecLoc, ");
            _Sql.Command.Add("         b.TreatTime as TreatTime, ");
            _Sql.Command.Add("         b.TreatUser as OrderUser, ");
            _Sql.Command.Add("         0 as VsDrNo, ");
            _Sql.Command.Add("         b.TreatUser as ExecUser, ");
            _Sql.Command.Add("         b.TreatUser, ");
            _Sql.Command.Add("         b.UpdateUser, ");
            _Sql.Command.Add("         b.UpdateTime, ");
            _Sql.Command.Add("         0 as WayNo1, ");
            _Sql.Command.Add("         b.TreatTime as KeepTime, ");
            _Sql.Command.Add("         b.TreatTime as PreAccountDate, ");
            _Sql.Command.Add("         '' as Remark ");
            // Comma joins with all join conditions in the WHERE clause, so a treatment with no
            // matching InPatient or MedCodeSet row is dropped.
            _Sql.Command.Add("   FROM VisitRecord a,TreatRecord b,InPatient d,MedCodeSet e ");
            _Sql.Command.Add("  WHERE a.VisitZone = @VisitZone ");
            _Sql.Command.Add("    AND a.VisitNo = @VisitNo");
            _Sql.Command.Add("    AND b.VisitNo = a.VisitNo");
            _Sql.Command.Add("    AND b.TreatTime >= '2010/06/21' ");
            // AccountNo = 0 marks a treatment not yet transferred. UpdateTreatRecord overwrites it
            // with the account sequence, which keeps the same row from being priced twice on a
            // later run.
            _Sql.Command.Add("    AND b.AccountNo = 0  ");
            _Sql.Command.Add("    AND b.TreatStatus ='Y'");
            // Type "I" adds a cutoff at the start of the current day. Style 120 renders GETDATE()
            // as yyyy-mm-dd and varchar(10) keeps just the date, so only earlier days qualify.
            // TransferOutTreatRecord passes "O", which skips this filter.
            if (Type == "I")
            {
                _Sql.Command.Add("    AND b.TreatTime < CONVERT(varchar(10), GETDATE(), 120) ");
            }
            _Sql.Command.Add("    AND d.VisitNo = b.VisitNo  ");
            // Only admissions whose DischargeTime equals the fixed value in the query are read.
            _Sql.Command.Add("    AND d.DischargeTime ='2999/12/31'  ");
            _Sql.Command.Add("    AND e.ItemCode    =  b.ItemCode ");
            // The MedCodeSet row must be one whose StartTime–EndTime window contains the treatment
            // time; if windows overlap, the treatment comes back once per matching code row.
            _Sql.Command.Add("    AND e.EndTime     >= b.TreatTime");
            _Sql.Command.Add("    AND e.StartTime   <= b.TreatTime");
            _Sql.Command.Add("  ORDER BY  a.VisitZone,a.ChartNo,a.VisitDate");
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            return _Sql.ExecuteQuery();
        }

        /// <summary>
        /// Builds one account entry from the treatment row InpAcnt, patient row PtInp, item price
        /// row Mprice and dated price row Dprice. It is not free of side effects. It advances the
        /// patient's account sequence counter, may tag the entry being reversed, and may write a
        /// DRG code. All of this happens before the caller inserts the returned row, so these
        /// writes stay even if that insert fails.
        /// </summary>
        public DataRow GetOldMedItemd(DataRow InpAcnt, DataRow PtInp, DataRow Mprice, DataRow Dprice)
        {
            ObjectTable ObjMedItem = new ObjectTable();
            // Built from the constructor's connection string, not from the connection string the
            // transfer methods receive.
            Account AcntController = new Account(_OdbcIPDDB);
            ObjMedItem.FieldByName("ItemNo").AsString = InpAcnt["ItemNo"].ToString().Trim();//med_item.itemno
            ObjMedItem.FieldByName("SeqNo").AsInteger = Convert.ToInt32(InpAcnt["SeqNo"]);//med_item.tranno
            ObjMedItem.FieldByName("OrderNo").AsString = InpAcnt["OrderNo"].ToString().Trim();//med_item.tgordno
            ObjMedItem.FieldByName("MedType").AsString = InpAcnt["MedType"].ToString().Trim();//med_item.medtype
            ObjMedItem.FieldByName("ItemCode").AsString = InpAcnt["ItemCode"].ToString().Trim();//med_item.itemcode
            ObjMedItem.FieldByName("DoseUnit").AsString = InpAcnt["DoseUnit"].ToString().Trim();
            ObjMedItem.FieldByName("DrugType").AsString = InpAcnt["DrugType"].ToString().Trim();
            ObjMedItem.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();
            // A null AdmitTime falls back to a fixed date; ToShortDateString formats with the
            // current culture, so the stored text follows the host's date settings.
            ObjMedItem.FieldByName("CkInDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            ObjMedItem.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();

            // GetMaxAcntSeq is keyed by chart, admission time and duplicate number, the same key
            // every other Account write in this method uses.
            Int32 iAcntseq = AcntController.GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"]);
            // Values up to 501 are raised by 501: a current value of 3 gives Acntseq 504, while
            // 600 is used as is.
            if (iAcntseq <= 501)
            {
                ObjMedItem.FieldByName("Acntseq").AsInteger = iAcntseq + 501;
            }
            else
            {
                ObjMedItem.FieldByName("Acntseq").AsInteger = iAcntseq;
            }
            
            // The counter is set to iAcntseq + 1 whichever branch ran, so for the value 3 the
            // entry gets 504 and the stored counter becomes 4.
            AcntController.UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], iAcntseq + 1);

            // StartUseDate always comes from ExpandTime.
            ObjMedItem.FieldByName("StartUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();//med_item.date1
            // Within MedType 1410–1499, EndUseDate follows ExpandTime only for UsageNo 9001 or
            // 8001; every other case uses TreatTime.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)//欠藥補償要用原始用藥時間(開立時間)
            {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                {
                    ObjMedItem.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    ObjMedItem.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                ObjMedItem.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();//med_item.date2
            }

            // PriceCode, PriceCode2, PriceType and AcntNo are copied from the item price row as
            // they stand.
            String sPriceCode = Mprice["PriceCode"].ToString().Trim();
            // The sale rate is fixed at 1.0, so the SaleRate column the queries select does not
            // enter the amounts.
            Double iSaleRate = 1.0;

            ObjMedItem.FieldByName("PriceCode").AsString = sPriceCode;//med_item.pricecode
            ObjMedItem.FieldByName("PriceCode2").AsString = Mprice["PriceCode2"].ToString().Trim();//med_item.pricecode2
            ObjMedItem.FieldByName("PriceType").AsString = Mprice["PriceType"].ToString().Trim();//med_item.pricetype
            ObjMedItem.FieldByName("AcntNo").AsString = Mprice["AcntNo"].ToString().Trim();//med_item.costcode

            // UseDate is TreatTime below 2000, or ExpandTime inside 1410–1499; from 2000 up it
            // reads RealTreatDate from the treatment row.
            if (Convert.ToInt32(InpAcnt["MedType"]) < 2000)//一般藥品
            {
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)//欠藥補償要用原始用藥時間(開立時間)
                {
                    ObjMedItem.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();  //med_item.payudate
                }
                else
                {
                    ObjMedItem.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();  //med_item.payudate
                }
            }
            else//管灌蛋白
            {
                ObjMedItem.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["RealTreatDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();  //med_item.payudate
            }


            ObjMedItem.FieldByName("IsCopy").AsString = Convert.ToString(DBNull.Value).Trim();

            //回滾資料
            //所有回滾用之撤銷醫令均需帶出其回滾對象
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                // RollBackAcntSeq points at the entry being reversed, and that earlier entry is
                // tagged with this entry's sequence (the Acntseq set above) in turn.
                ObjMedItem.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(Convert.ToInt32(InpAcnt["AccountNo"])).Trim();
                AcntController.UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Convert.ToInt32(InpAcnt["AccountNo"]), ObjMedItem.FieldByName("Acntseq").AsInteger);
            }
            else
            {
                ObjMedItem.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(DBNull.Value).Trim();
            }

            ObjMedItem.FieldByName("GroupSeq").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.hcseq

            //是否在健保下計價
            String sIsCharge = "";
            // AccountType "0" gives IsCharge N and any other value gives Y; only "2" also sets
            // IsSelf Y. The N case later forces OrigAmt and RealAmt to zero.
            if (InpAcnt["AccountType"].ToString().Trim() != "0")
            {
                ObjMedItem.FieldByName("IsCharge").AsString = "Y";//med_item.bclmyn
                sIsCharge = "Y";
            }
            else
            {
                ObjMedItem.FieldByName("IsCharge").AsString = "N";//med_item.bclmyn
                sIsCharge = "N";
            }

            //是否自費
            if (InpAcnt["AccountType"].ToString().Trim() == "2")
            {
                ObjMedItem.FieldByName("IsSelf").AsString = "Y";//med_item.bmarkyn
            }
            else
            {
                ObjMedItem.FieldByName("IsSelf").AsString = "N";
            }

            //是否為急診藥
            if (InpAcnt["UsageNo"].ToString().Trim() == "9595")
            {
                ObjMedItem.FieldByName("IsEmg").AsString = "Y";//med_item.is_erm
            }
            else
            {
                ObjMedItem.FieldByName("IsEmg").AsString = "N";
            }

            // TotQty comes from TreatQty and drives both amounts and both quantity fields.
            Double iTotQty = Convert.ToDouble(InpAcnt["TotQty"]);

            // OrigAmt is Amt × sale rate × quantity + AddAmt, negated for a reversal: Amt 50,
            // quantity 2 and AddAmt 10 give 110, or -110 when AccountNo is above zero. AddAmt goes
            // through Convert.ToInt32, which rounds a fraction to the nearest integer, halves to
            // even.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                ObjMedItem.FieldByName("OrigAmt").AsDecimal = ((Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(iSaleRate) * Convert.ToDecimal(iTotQty)) + Convert.ToInt32(Dprice["AddAmt"])) * -1;//med_item.amt
            }
            else
            {
                ObjMedItem.FieldByName("OrigAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(iSaleRate) * Convert.ToDecimal(iTotQty)) + Convert.ToInt32(Dprice["AddAmt"]);//med_item.amt
            }               

            // Runs after the sign step, so an uncharged entry ends at zero either way.
            if (sIsCharge == "N")//是否在健保下計價
            {
                ObjMedItem.FieldByName("OrigAmt").AsString = "0";//med_item.amt
            }

            Int32 iAddRate;
            // Age is measured from Birthday to TreatTime, in days and in months, for GetAddRate;
            // with no birthday, fixed counts of 7320 days and 240 months are passed instead.
            if (PtInp["Birthday"].ToString().Trim() != "")
            {
                System.TimeSpan tsAge = Convert.ToDateTime(InpAcnt["TreatTime"]).Subtract(Convert.ToDateTime(PtInp["Birthday"]));

                int iDay = tsAge.Days;
                int iMonth = AcntController.GetDiffMonth(Convert.ToDateTime(PtInp["Birthday"]), Convert.ToDateTime(InpAcnt["TreatTime"]));
                iAddRate = AcntController.GetAddRate(Mprice, Dprice, InpAcnt, iDay, iMonth);
            }
            else
            {
                iAddRate = AcntController.GetAddRate(Mprice, Dprice, InpAcnt, 7320, 240);
            }

            ObjMedItem.FieldByName("AddRate").AsInteger = iAddRate;//med_item.discrate
            ObjMedItem.FieldByName("DiscountRate").AsString = "100";//med_item.CtRate
            // RealAmt applies AddRate as a percent, then a 100/100 factor that leaves it
            // unchanged, then adds AddAmt. Amt 50, quantity 2, AddRate 120 and AddAmt 10 give 120
            // + 10 = 130. The reversal below recomputes the same formula and negates it.
            ObjMedItem.FieldByName("RealAmt").AsDecimal = ((Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(iSaleRate) * Convert.ToDecimal(iTotQty)) * Convert.ToDecimal(iAddRate) / 100 * Convert.ToDecimal(100) / 100 + Convert.ToInt32(Dprice["AddAmt"]));//med_item.perclmrate

            //配合設定回滾用撤銷醫令
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                ObjMedItem.FieldByName("RealAmt").AsDecimal = ((Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(iSaleRate) * Convert.ToDecimal(iTotQty)) * Convert.ToDecimal(iAddRate) / 100 * Convert.ToDecimal(100) / 100 + Convert.ToInt32(Dprice["AddAmt"])) * -1;//med_item.perclmrate
            }

            if (sIsCharge == "N")//是否在健保下計價
            {
                ObjMedItem.FieldByName("RealAmt").AsString = "0";
            }
            ObjMedItem.FieldByName("HasPayOrAr").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.hasapaydiv
            // Method and RuleUse are two-step lookups: MedType with WayNo or UsageNo gives a way
            // or usage, which is then mapped to a method or rule code. A null result becomes empty
            // text.
            ObjMedItem.FieldByName("Method").AsString = DbConvert.ToString(AcntController.GetMedMethod(AcntController.GetMedWay(InpAcnt["MedType"],InpAcnt["WayNo"])),"");//med_item.method
            ObjMedItem.FieldByName("RuleUse").AsString = DbConvert.ToString(AcntController.GetMedUse(AcntController.GetMedUsage(InpAcnt["MedType"], InpAcnt["UsageNo"])), "");//med_item.rulecode
            ObjMedItem.FieldByName("NonRuleUse").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.norulecode

            ObjMedItem.FieldByName("ExecMunite").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.per_time
            // StartDateTime and EndDateTime follow the same date rules as StartUseDate and
            // EndUseDate above.
            ObjMedItem.FieldByName("StartDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();//med_item.sdate
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)//欠藥補償要用原始用藥時間(開立時間)
            {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                {
                    ObjMedItem.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();//med_item.edate
                }
                else
                {
                    ObjMedItem.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();//med_item.edate
                }
            }
            else
            {
                ObjMedItem.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();//med_item.edate
            }
            ObjMedItem.FieldByName("SendPath").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.page
            // Qty and TQty both hold TotQty and are negated for a reversal, matching the negative
            // amounts.
            ObjMedItem.FieldByName("Qty").AsDecimal = Convert.ToDecimal(iTotQty);//med_item.qty
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)//回滾用撤銷醫令 存成負的
            {
                ObjMedItem.FieldByName("Qty").AsDecimal = Convert.ToDecimal(iTotQty* -1);//med_item.qty
            }
            ObjMedItem.FieldByName("QtyNumerator").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.qty1
            ObjMedItem.FieldByName("QtyDenominator").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.qty2
            ObjMedItem.FieldByName("TQty").AsDecimal = Convert.ToDecimal(iTotQty);
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)//回滾用撤銷醫令 存成負的
            {
                ObjMedItem.FieldByName("TQty").AsDecimal = Convert.ToDecimal(iTotQty * -1);//med_item.qty
            }

            //開立時所選取的執行地點，會異動HRTREATRECORD的TREATLOC 造成後續在用藥資料轉檔時取得來源地點錯誤 變成用病人當時4E29床位在對照目的地點CPV 1
            if (((String.IsNullOrEmpty(Convert.ToString(InpAcnt["ExecLoc"]))) || (Convert.ToString(InpAcnt["ExecLoc"]).Trim() == "0")))
            {
                ObjMedItem.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();//med_item.chut1
            }
            else
            {
                // A given execution location is looked up by location and zone. An empty result
                // falls back to the patient's Ns, as does an empty or "0" location.
                String SCode = AcntController.GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                if (String.IsNullOrEmpty(SCode))
                {
                    ObjMedItem.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    ObjMedItem.FieldByName("StockCode").AsString = SCode;
                }
            }

            // This runs after the location choice, so for MedType 1410–1499 the fixed stock code
            // replaces whatever was picked above.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                ObjMedItem.FieldByName("StockCode").AsString = "A34010";
            }

            ObjMedItem.FieldByName("IsAllPay").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.is_paidiv
            // sDoctorCode mirrors DoctorCode so Performer receives the same value.
            String sDoctorCode = "0";
            // If the ordering user's employee has degree VS, that employee is the doctor in both
            // branches. Otherwise VsDrNo "0" falls back to the patient's VsDrcode1, and any other
            // VsDrNo is resolved through GetEmployee.
            if (InpAcnt["VsDrNo"].ToString().Trim() == "0")
            {
                if (AcntController.GetDrDegree(AcntController.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    ObjMedItem.FieldByName("DoctorCode").AsString = AcntController.GetEmployee(InpAcnt["OrderUser"]);
                    sDoctorCode = AcntController.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    ObjMedItem.FieldByName("DoctorCode").AsString = PtInp["VsDrcode1"].ToString().Trim();
                    sDoctorCode = PtInp["VsDrcode1"].ToString().Trim();
                }
            }
            else
            {
                if (AcntController.GetDrDegree(AcntController.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    ObjMedItem.FieldByName("DoctorCode").AsString = AcntController.GetEmployee(InpAcnt["OrderUser"]);
                    sDoctorCode = AcntController.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    ObjMedItem.FieldByName("DoctorCode").AsString = AcntController.GetEmployee(InpAcnt["VsDrNo"]);
                    sDoctorCode = AcntController.GetEmployee(InpAcnt["VsDrNo"]);

                }
            }

            ObjMedItem.FieldByName("Performer").AsString = sDoctorCode;
            ObjMedItem.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));           
            ObjMedItem.FieldByName("ModifiedClerk").AsString = "SYS8";

            //欠藥補舖處理要帶原始開立時間
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                ObjMedItem.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            else
            {
                ObjMedItem.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // ModifiedTime is overwritten in steps and the last step that applies wins. It starts
            // with ExpandTime or TreatTime by MedType. Then comes PreAccountDate when it is not
            // null, since null maps to the fallback compared here. Then UpdateTime when it is not
            // earlier than PreAccountDate, or when PreAccountDate is null. Last comes the current
            // time for a reversal.
            if (DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) != Convert.ToDateTime("2999/12/31"))
            {
                ObjMedItem.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // Rows from the queries here carry PreAccountDate equal to TreatTime. An UpdateTime
            // one hour after TreatTime therefore replaces it, while an UpdateTime earlier than
            // TreatTime leaves TreatTime in place.
            if (DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")) >= DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) || DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) == Convert.ToDateTime("2999/12/31"))
            {
                ObjMedItem.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            //回滾資料排序應置於最底
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                // Overrides every earlier ModifiedTime step for reversing entries.
                ObjMedItem.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            ObjMedItem.FieldByName("CashClerk").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.cashier
            ObjMedItem.FieldByName("CashAmt").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.casheramt
            
            // The prefix length is capped at 5, so Substring never runs past a short code. A code
            // starting with a listed value compares on those 5 characters, while a 3-character
            // code compares all 3 and cannot match any listed value.
            Int32 iHLPriceCodelong = Dprice["hlpricecode"].ToString().Trim().Length;
            if (iHLPriceCodelong >= 5)
            {
                iHLPriceCodelong = 5;
            }
            
            //若為洗腎或結腸物理治療，將身體部位改放醫師備註欄位
            if ((Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33067")
                            || (Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33068")
                            || (Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33069")
                            || (Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33070")
                            || (Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33071")
                            || (Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33072")
                            || (Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33084")
                            || (Dprice["hlpricecode"].ToString().Trim().Substring(0, iHLPriceCodelong) == "33085"))
            {
                // GetBodyPosition receives WayNo1, which rows from the queries here select as 0.
                ObjMedItem.FieldByName("Remark").AsString = AcntController.GetBodyPosition(InpAcnt["WayNo1"]);
            }
            else
            {
                ObjMedItem.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]).Trim();
            }

            ObjMedItem.FieldByName("BillNo").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.receiptno
            // MainDiv and Divcode both take the patient's Division.
            ObjMedItem.FieldByName("MainDiv").AsString = PtInp["Division"].ToString().Trim();
            ObjMedItem.FieldByName("Divcode").AsString = PtInp["Division"].ToString().Trim();//med_item.divcode
            ObjMedItem.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));//med_item.creattime
            ObjMedItem.FieldByName("ProcessSystem").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.inputsystem
            ObjMedItem.FieldByName("AvisoDate").AsString = Convert.ToString(DBNull.Value).Trim();//med_item.avisodate

            //若diags中的drgcode修改為"",則帶出drgcode至patinhp中
            if (PtInp["DrgCode"].ToString().Trim() == "")
            {
                // The DRG code is written to the patient record only when the patient has none and
                // the item price row carries one; the returned row count is not checked.
                if (Mprice["inpdrgcode"].ToString().Trim() != "")
                {
                    Int32 iUpdate = AcntController.UpdatePtInpDrgCode(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Mprice["inpdrgcode"].ToString().Trim());                
                }
            }

            // Only the first row of the ObjectTable's DataTable is handed back to the caller.
            return ObjMedItem.DataTable.Rows[0];
        }

        /// <summary>
        /// Transfers every pending treatment of one visit. Each row runs inside its own try, so a
        /// failing row is logged and skipped while the rest continue. The method returns false only
        /// when the select or setup throws, so true does not mean every row was transferred.
        /// </summary>
        public bool TransferOutTreatRecord(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                Account AcntController = new Account(OdbcIPDDB);
                // "O" leaves out the start-of-day cutoff in GetNewTreatRecord.
                DataTable dtTreatRecord = GetNewTreatRecord(sZone, VisitNo, "O");
                foreach (DataRow drTreatRecord in dtTreatRecord.Rows)
                {
                    try
                    {
                        DataTable dtPtinp = AcntController.GetPtinp(drTreatRecord);
                        DataTable dtMedPrice = AcntController.GetMprice(drTreatRecord);
                        // Rows with no MedPrice or Dprice are skipped without touching
                        // TreatRecord, so AccountNo stays 0 and they are picked up again on a
                        // later run. GetDprice also returns an empty table when its query throws,
                        // which ends in the same skip.
                        if (dtMedPrice.Rows.Count == 0)
                        {
                            //不存在MedPrice
                            continue;
                        }
                        // An empty patient table makes Rows[0] throw here, which the row-level
                        // catch logs.
                        DataTable dtDrgPrice = GetDprice(drTreatRecord, dtMedPrice.Rows[0], dtPtinp.Rows[0]);
                        if (dtDrgPrice.Rows.Count == 0)
                        {
                            //不存在DrgPrice
                            continue;
                        }

                        DataRow drMedItem = this.GetOldMedItemd(drTreatRecord, dtPtinp.Rows[0], dtMedPrice.Rows[0], dtDrgPrice.Rows[0]);
                        // TreatRecord is stamped only when InsertInpAcnt reports more than zero
                        // rows. The sequence counter and other writes made inside GetOldMedItemd
                        // stay in place either way.
                        if (AcntController.InsertInpAcnt(drMedItem) > 0)
                        {
                            // Writing the positive AcntSeq into AccountNo takes the row out of
                            // GetNewTreatRecord's AccountNo = 0 filter.
                            this.UpdateTreatRecord(drMedItem, Convert.ToInt32(drMedItem["AcntSeq"].ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged under the TreatRecordController source name, then the loop moves
                        // to the next row.
                        BRARARIO.Common.ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TreatRecordController");
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                BRARARIO.Common.ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TreatRecordController");
                return false;
            }
        }

        /// <summary>
        /// Picks the latest undeleted price of the item's PriceCode that took effect on or before a
        /// chosen date. Sorting by EffectDate descending and taking the first row yields at most
        /// one row. Any failure returns an empty table, which callers treat as no price.
        /// </summary>
        public DataTable GetDprice(DataRow InpAcnt, DataRow Mprice, DataRow PtInp)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT first 1 EffectDate,");
                _OdbcIPD.Command.Add("       Amt,");
                _OdbcIPD.Command.Add("       AddAmt, ");
                _OdbcIPD.Command.Add("       hlpricecode, ");
                _OdbcIPD.Command.Add("       IsSelf, ");//-2則為自費
                _OdbcIPD.Command.Add("       inpspreadcode, ");//若為差額病房則帶出計價代碼valueset
                _OdbcIPD.Command.Add("       inpspreadmethod ");//若為差額病房則帶出計價方式valueset 1：國健署價格，2：加乘成本計價，3：加乘比例計價, 4：藥品價格(含擅自處方) 
                _OdbcIPD.Command.Add("  FROM Dprice");
                // The three ? markers are positional, and values are assigned below in the same
                // order: PriceCode, PtType, EffectDate.
                _OdbcIPD.Command.Add(" WHERE PriceCode = ?");
                _OdbcIPD.Command.Add("   AND PtType = ?");
                _OdbcIPD.Command.Add("   AND EffectDate <= ?");
                _OdbcIPD.Command.Add("   AND hasdelete ='N' ");
                _OdbcIPD.Command.Add(" ORDER BY EffectDate DESC");
                _OdbcIPD.ParamByName("PriceCode").AsString = Mprice["PriceCode"].ToString().Trim();

                // Patient PtType "1" is used as is. For any other patient type, AccountType "2"
                // maps to "1" and every other account type maps to "2".
                if (PtInp["PtType"].ToString().Trim() == "1")
                {
                    _OdbcIPD.ParamByName("PtType").AsString = PtInp["PtType"].ToString().Trim();
                }
                else
                {
                    if (InpAcnt["AccountType"].ToString().Trim() == "2")
                    {
                        _OdbcIPD.ParamByName("PtType").AsString = "1";
                    }
                    else
                    {
                        _OdbcIPD.ParamByName("PtType").AsString = "2";
                    }
                }

                // MedType from 2000 up uses TreatTime. Below 2000, the 1410–1499 range uses
                // ExpandTime, UsageNo 9001 or 8001 uses TreatTime, and everything else uses
                // PreExecTime. Rows from the queries here carry MedType and UsageNo 0, so they
                // take PreExecTime, which is selected from TreatTime.
                if (Convert.ToInt32(InpAcnt["MedType"]) < 2000)
                {
                    if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)//欠藥補償要用原始用藥時間(開立時間)
                    {
                        _OdbcIPD.ParamByName("EffectDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                    }
                    else
                    {
                        if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                        {
                            _OdbcIPD.ParamByName("EffectDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                        }
                        else
                        {
                            _OdbcIPD.ParamByName("EffectDate").AsString = DbConvert.ToDateTime(InpAcnt["PreExecTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                        }
                    }
                }
                else
                {
                    _OdbcIPD.ParamByName("EffectDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }

                return _OdbcIPD.ExecuteQuery();
            }
            catch
            {
                return new DataTable();
            }
        }

        /// <summary>
        /// Writes AccountNo onto the TreatRecord row whose TreatNo equals the entry's ItemNo, which
        /// the queries fill from TreatNo, and returns the affected-row count. Callers pass the new
        /// sequence for a transfer and its negation for a cancellation.
        /// </summary>
        public int UpdateTreatRecord(DataRow MedItem, Int32 AccountNo)
        {
            _Sql.Command.Clear();
            _Sql.Command.Add("UPDATE TreatRecord");
            _Sql.Command.Add("   SET AccountNo = @AccountNo ");
            _Sql.Command.Add(" WHERE TreatNo = @TreatNo");
            _Sql.ParamByName("AccountNo").AsInteger = AccountNo;
            _Sql.ParamByName("TreatNo").AsString = Convert.ToString(MedItem["ItemNo"]);
            return _Sql.ExecuteNonQuery();
        }

        /// <summary>
        /// Same column set as GetNewTreatRecord, but narrowed to one TreatNo that still carries the
        /// given AccountNo. There is no date or day cutoff, while the discharge and code-window
        /// conditions still apply.
        /// </summary>
        public DataTable GetCencelTreatRecord(string sZone, string VisitNo, int TreatNo, int AccountNo)
        {
            _Sql.Command.Clear();
            _Sql.Command.Add("  SELECT a.ChartNo, ");
            _Sql.Command.Add("         b.VisitNo, ");
            _Sql.Command.Add("         a.VisitDate AdmitTime, ");
            _Sql.Command.Add("         a.VisitZone, ");
            _Sql.Command.Add("         a.PtType, ");
            _Sql.Command.Add("         b.TreatNo as OrderNo,");
            _Sql.Command.Add("         b.TreatTime AS ExpandTime, ");
            _Sql.Command.Add("         b.TreatTime as PreExecTime, ");
            _Sql.Command.Add("         b.TreatNo AS ItemNo, ");
            _Sql.Command.Add("         b.ItemCode,");
            _Sql.Command.Add("         e.OldCode,");
            _Sql.Command.Add("         e.SaleRate,");
            _Sql.Command.Add("         e.DoseUnit,");
            _Sql.Command.Add("         e.ExpireHour,");
            _Sql.Command.Add("         b.TreatNo AS SeqNo, ");
            _Sql.Command.Add("         b.AccountNo, ");
            _Sql.Command.Add("         b.AccountType,");
            _Sql.Command.Add("         0 as MedType, ");
            _Sql.Command.Add("         e.MedType as DrugType, ");
            _Sql.Command.Add("         0 as UsageNo, ");
            _Sql.Command.Add("         0 as WayNo, ");
            _Sql.Command.Add("         0 as Dose, ");
            _Sql.Command.Add("         b.TreatQty as TotQty, ");
            _Sql.Command.Add("         b.TreatQty as ExecQty, ");
            _Sql.Command.Add("         b.TreatLoc as ExecLoc, ");
            _Sql.Command.Add("         b.TreatTime as TreatTime, ");
            _Sql.Command.Add("         b.TreatUser as OrderUser, ");
            _Sql.Command.Add("         0 as VsDrNo, ");
            _Sql.Command.Add("         b.TreatUser as ExecUser, ");
            _Sql.Command.Add("         b.TreatUser, ");
            _Sql.Command.Add("         b.UpdateUser, ");
            _Sql.Command.Add("         b.UpdateTime, ");
            _Sql.Command.Add("         0 as WayNo1, ");
            _Sql.Command.Add("         b.TreatTime as KeepTime, ");
            _Sql.Command.Add("         b.TreatTime as PreAccountDate, ");
            _Sql.Command.Add("         '' as Remark ");
            _Sql.Command.Add("   FROM VisitRecord a,TreatRecord b,InPatient d,MedCodeSet e ");
            _Sql.Command.Add("  WHERE a.VisitNo = @VisitNo");
            _Sql.Command.Add("    AND a.VisitZone = @VisitZone");
            _Sql.Command.Add("    AND b.TreatNo =@TreatNo ");
            _Sql.Command.Add("    AND b.VisitNo = a.VisitNo");
            // Once a cancellation writes the negated sequence back, this condition stops matching,
            // so repeating the call with the same AccountNo finds nothing.
            _Sql.Command.Add("    AND b.AccountNo = @AccountNo ");
            _Sql.Command.Add("    AND b.TreatStatus ='Y'");
            _Sql.Command.Add("    AND d.VisitNo = b.VisitNo  ");
            _Sql.Command.Add("    AND d.DischargeTime ='2999/12/31'  ");
            _Sql.Command.Add("    AND e.ItemCode    =  b.ItemCode ");
            _Sql.Command.Add("    AND e.EndTime     >= b.TreatTime");
            _Sql.Command.Add("    AND e.StartTime   <= b.TreatTime");
            _Sql.Command.Add("  ORDER BY  a.VisitZone,a.ChartNo,a.VisitDate");
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("TreatNo").AsInteger = TreatNo;
            _Sql.ParamByName("AccountNo").AsInteger = AccountNo;

            return _Sql.ExecuteQuery();

        }

        /// <summary>
        /// Writes reversing entries for a cancelled treatment, then refreshes the visit's insured
        /// total. Unlike the transfer loop, any failure ends the whole run: the inner catch
        /// rethrows, and the outer one logs and returns false. Reversals inserted in earlier
        /// iterations stay in place.
        /// </summary>
        public bool TransferCencelTreatRecord(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo,
                                                int TreatNo, Int32 AccountNo)
        {
            try
            {
                try
                {
                    Account AcntController = new Account(OdbcIPDDB);
                    DataTable dtPtinp = null;
                    DataTable dtMedPrice = null;
                    DataTable dtDrgPrice = null;
                    // Nullable so that no reversal at all can be told apart from a total of zero.
                    Double? dNhiTotAmt = null;

                    DataTable dtTreatRecord = GetCencelTreatRecord(sZone, VisitNo, TreatNo, AccountNo);
                    foreach (DataRow drTreatRecord in dtTreatRecord.Rows)
                    {
                        dtPtinp = AcntController.GetPtinp(drTreatRecord);
                        dtMedPrice = AcntController.GetMprice(drTreatRecord);
                        // Missing patient or price rows throw at Rows[0]. Any exception here is
                        // logged and ends the run with false, and the insured total is not updated.
                        dtDrgPrice = GetDprice(drTreatRecord, dtMedPrice.Rows[0], dtPtinp.Rows[0]);

                        // Only rows for which GetIsRollBackAcntseq returns 1 are reversed; any
                        // other value leaves the row untouched.
                        Int32 IsRollBackAcntSeq = AcntController.GetIsRollBackAcntseq(dtPtinp.Rows[0], AccountNo);

                        if (IsRollBackAcntSeq == 1)
                        {
                            // With AccountNo above zero, GetOldMedItemd builds a reversing entry.
                            // It has negative quantities and amounts, a RollBackAcntSeq naming the
                            // original entry, and the current time as ModifiedTime.
                            DataRow drMedItem = GetOldMedItemd(drTreatRecord, dtPtinp.Rows[0],
                                                                dtMedPrice.Rows[0], dtDrgPrice.Rows[0]);

                            if (AcntController.InsertInpAcnt(drMedItem) > 0)
                            {
                                // The negated sequence makes the row match neither
                                // GetNewTreatRecord's AccountNo = 0 nor this AccountNo again: a
                                // reversal with AcntSeq 504 writes -504.
                                this.UpdateTreatRecord(drMedItem, Convert.ToInt32(drMedItem["AcntSeq"]) * -1);
                            }

                            // dNhiTotAmt keeps the last total read. If no row was reversed it
                            // stays null, and the totals are left as they were.
                            dNhiTotAmt = AcntController.GetHlTotAmt(dtPtinp.Rows[0]);

                            dtPtinp = null;
                            dtMedPrice = null;
                            dtDrgPrice = null;
                        }

                    }

                    // Totals are pushed once, after the loop, from the last total read.
                    if (dNhiTotAmt != null)
                    {
                        AcntController.UpdateInPatientNhiAmt(VisitNo, dNhiTotAmt.Value);
                        DrgEncodeController DrgCode = new DrgEncodeController(VisitNo);
                        // Convert.ToInt32 rounds to the nearest integer with halves to even, so a
                        // total of 1234.5 becomes 1234 and 1235.5 becomes 1236.
                        DrgCode.UpdatePayPoint(Convert.ToInt32(dNhiTotAmt.Value));
                    }
                    return true;
                }
                catch
                {
                    // throw without an argument keeps the original stack trace for the outer
                    // handler's log.
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Logged under the AccountController source name, unlike the TreatRecordController
                // name the transfer path uses.
                BRARARIO.Common.ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "AccountController");
                return false;
            }
        }//end of function
    }
}
