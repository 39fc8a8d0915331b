/*
 * Selects inpatient medication administrations that are waiting to be billed, and converts each
 * one into a billing row whose quantity draws on a carried-over remainder kept per price code.
 * Three SQL Server queries pick candidate administrations, either for a whole zone or for one
 * visit. GetOldAddMedItemd turns one candidate, together with its patient-stay, price and
 * drug-price rows, into a billing row. Along the way it reads and updates the Dstatud row with
 * SheetType 'Z' that matches the same ChartNo, CkinDate, DuplicateNo and PriceCode, which holds
 * the remaining quantity (RealTqty), an expiry time (UdCreateTime) and an AcntSeq. InsertDstatud
 * writes such a row, and TransferOutMedAddCount runs the transfer for one visit and then
 * recomputes and pushes iNhiAmt. All queries share the _Sql command and all Dstatud statements
 * share the _OdbcIPD command, and each method clears and rebuilds that command, so calls on one
 * instance must not overlap.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Data.Odbc;

namespace BRARARIO.Common
{
    public class MedAddCount
    {
        /// <summary>
        /// Holds the command that the three candidate queries clear, rebuild and run.
        /// </summary>
        Sql _Sql;
        Sql _SqlHealthRecord;
        Sql _SqlHealthResource;
        /// <summary>
        /// Carries every Dstatud statement in this class; the getters and the update all clear and
        /// reuse its single command buffer.
        /// </summary>
        Odbc _OdbcIPD;
        /// <summary>
        /// Keeps the ODBC connection string, so the Account helpers created in GetOldAddMedItemd
        /// work against the same database as _OdbcIPD.
        /// </summary>
        string _OdbcIPDDB;

        /// <summary>
        /// Each instance builds its Sql handles from fixed connection names and an Odbc handle from
        /// the caller's connection string.
        /// </summary>
        public MedAddCount(string OdbcConnIPD)
        {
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
            if (_OdbcIPD == null || _OdbcIPDDB != OdbcConnIPD)
            {
                _OdbcIPD = new Odbc(OdbcConnIPD);
            }
            // Stored after the handle is built, so later comparisons and the Account objects see
            // the string this instance was built with.
            _OdbcIPDDB = OdbcConnIPD;
       }

        DataSet _DataSet = new DataSet();

        /// <summary>
        /// 取得待轉抄到計價檔之藥囑內容1
        /// </summary>
        /// <param name="sZone"></param>
        /// <returns></returns>
        public DataTable GetNewAddMedItemd(string sZone)
        {

            // Any exception from building or running the query is swallowed, so callers get null
            // instead of an exception and must test for it before reading rows.
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("SELECT a.ChartNo,");
                _Sql.Command.Add("       b.VisitNo,");
                _Sql.Command.Add("       a.VisitDate AdmitTime,");
                _Sql.Command.Add("       a.VisitZone,");
                _Sql.Command.Add("       a.PtType,");
                _Sql.Command.Add("       b.OrderNo,");
                _Sql.Command.Add("       b.ExpandTime,");
                _Sql.Command.Add("       b.PreExecTime,");
                _Sql.Command.Add("       c.ItemNo,");
                _Sql.Command.Add("       c.ItemCode,");
                _Sql.Command.Add("       e.OldCode,");
                _Sql.Command.Add("       e.SaleRate,");
                _Sql.Command.Add("       e.DoseUnit,");
                _Sql.Command.Add("       e.ExpireHour,");
                _Sql.Command.Add("       c.SeqNo,");
                _Sql.Command.Add("       c.AccountNo,");
                _Sql.Command.Add("       c.IsSelf,");
                _Sql.Command.Add("       b.MedType,");
                _Sql.Command.Add("       e.MedType as DrugType,");
                _Sql.Command.Add("       c.UsageNo,");
                _Sql.Command.Add("       c.WayNo,");
                _Sql.Command.Add("       c.Dose,");
                _Sql.Command.Add("       c.TotQty,");
                _Sql.Command.Add("       c.ExecQty,");
                _Sql.Command.Add("       b.ExecLoc,");
                _Sql.Command.Add("       c.TreatTime,");
                _Sql.Command.Add("       b.OrderUser,");
                _Sql.Command.Add("       b.VsDrNo,");
                _Sql.Command.Add("       b.ExecUser,");
                _Sql.Command.Add("       c.TreatUser,");
                _Sql.Command.Add("       c.UpdateUser,");
                _Sql.Command.Add("       c.UpdateTime,");
                _Sql.Command.Add("       0 as WayNo1,");
                _Sql.Command.Add("       c.KeepTime,");
                _Sql.Command.Add("       c.PreAccountDate,");
                _Sql.Command.Add("       c.InvLoc,");
                _Sql.Command.Add("       b.MedSummary,");
                _Sql.Command.Add("       '' as Remark ");
                _Sql.Command.Add("  FROM MedOrder b,MedItem c,VisitRecord a,InPatient d,MedCodeSet e");
                // Keeps MedType values below 2000 but drops the 1400–1499 band entirely. As a
                // result, rows from this query never take the 1410–1499 branches in
                // GetOldAddMedItemd.
                _Sql.Command.Add(" WHERE  b.MedType  < 2000  ");
                _Sql.Command.Add("   AND  b.MedType  not between 1400 and 1499 ");
                // TranCode is compared as a string, so every code that sorts at or above '2'
                // passes, and 'D' also sorts above '2', which is why it needs its own exclusion on
                // the next line.
                _Sql.Command.Add("   AND  b.TranCode  >='2' ");
                _Sql.Command.Add("   AND  b.TranCode  <>'D' ");
                // Both ExpandTime here and TreatTime below are held to the same fixed cutoff date,
                // so older orders and treatments are never picked up.
                _Sql.Command.Add("   AND  b.ExpandTime >= '2009/8/5'");
                _Sql.Command.Add("   AND  c.OrderNo = b.OrderNo");
                // Only items whose AccountNo is zero or negative are returned, so
                // GetOldAddMedItemd builds positive amounts and quantities for them rather than
                // the negated reversal form.
                _Sql.Command.Add("   AND  c.AccountNo <= 0 ");
                _Sql.Command.Add("   AND  c.TreatStatus in ('Y','O','B') ");
                _Sql.Command.Add("   AND  c.ItemCode <> 'OTHERS' ");
                _Sql.Command.Add("   AND  c.TreatTime >= '2009/8/5'");
                // CONVERT with style 120 into varchar(10) gives a yyyy-mm-dd string, so the
                // comparison means "before midnight today", and treatments given today wait for a
                // later run.
                _Sql.Command.Add("   AND  c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
                _Sql.Command.Add("   AND  b.VisitNo = a.VisitNo");
                _Sql.Command.Add("   AND  a.VisitZone = @VisitZone");
                _Sql.Command.Add("   AND  d.VisitNo = b.VisitNo ");
                // Only InPatient rows whose DischargeTime still equals the far-future sentinel
                // value are joined.
                _Sql.Command.Add("   AND  d.DischargeTime ='2999/12/31' ");
                _Sql.Command.Add("   AND  e.ItemCode    =  c.ItemCode");
                // The MedCodeSet row must be in effect at the order's OrderTime, so an item code
                // with several dated rows contributes only the one covering that moment.
                _Sql.Command.Add("   AND  e.EndTime     >= b.OrderTime");
                _Sql.Command.Add("   AND  e.StartTime   <= b.OrderTime");
                _Sql.Command.Add("   AND  e.IsAccount  =  'True' ");
                // One fixed chart number is always excluded; the row must also be flagged
                // IsAccount and IsAddCount, and SaleRate must be nonzero.
                _Sql.Command.Add("   AND  a.ChartNo  <> 99999999 ");
                _Sql.Command.Add("   AND  e.IsAddCount = 'True' ");
                _Sql.Command.Add("   AND  e.SaleRate <> 0");
                // The ordering groups rows by zone, patient and admission, and then by planned
                // execution time, so rows for the same patient and price code are consumed in time
                // order.
                _Sql.Command.Add(" ORDER BY  a.VisitZone,a.ChartNo,a.VisitDate,b.PreExecTime,c.UsageNo");
                // The zone is bound as a named parameter, not spliced into the SQL text.
                _Sql.ParamByName("VisitZone").AsString = sZone;
                return _Sql.ExecuteQuery();
            }
            catch (Exception)
            {
                // A null result means the query failed; an empty table means nothing qualified.
                return null;
            }
        }


        /// <summary>
        /// 取得待轉抄入藥囑內容2
        /// </summary>
        /// <param name="sZone"></param>
        /// <param name="VisitNo"></param>
        /// <returns></returns>
        public DataTable GetNewAddMedItemd(string sZone, string VisitNo)
        {

            // Unlike the zone-wide overload, this one has no try/catch, so query failures
            // propagate to the caller.
            _Sql.Command.Clear();
                _Sql.Command.Add("SELECT a.ChartNo,");
                _Sql.Command.Add("       b.VisitNo,");
                _Sql.Command.Add("       a.VisitDate AdmitTime,");
                _Sql.Command.Add("       a.VisitZone,");
                _Sql.Command.Add("       a.PtType,");
                _Sql.Command.Add("       b.OrderNo,");
                _Sql.Command.Add("       b.ExpandTime,");
                _Sql.Command.Add("       b.PreExecTime,");
                _Sql.Command.Add("       c.ItemNo,");
                _Sql.Command.Add("       c.ItemCode,");
                _Sql.Command.Add("       e.OldCode,");
                _Sql.Command.Add("       e.SaleRate,");
                _Sql.Command.Add("       e.DoseUnit,");
                _Sql.Command.Add("       e.ExpireHour,");
                _Sql.Command.Add("       c.SeqNo,");
                _Sql.Command.Add("       c.AccountNo,");
                _Sql.Command.Add("       c.IsSelf,");
                _Sql.Command.Add("       b.MedType,");
                _Sql.Command.Add("       e.MedType as DrugType,");
                _Sql.Command.Add("       c.UsageNo,");
                _Sql.Command.Add("       c.WayNo,");
                _Sql.Command.Add("       c.Dose,");
                _Sql.Command.Add("       c.TotQty,");
                _Sql.Command.Add("       c.ExecQty,");
                _Sql.Command.Add("       b.ExecLoc,");
                _Sql.Command.Add("       c.TreatTime,");
                _Sql.Command.Add("       b.OrderUser,");
                _Sql.Command.Add("       b.VsDrNo,");
                _Sql.Command.Add("       b.ExecUser,");
                _Sql.Command.Add("       c.TreatUser,");
                _Sql.Command.Add("       c.UpdateUser,");
                _Sql.Command.Add("       c.UpdateTime,");
                _Sql.Command.Add("       0 as WayNo1,");
                _Sql.Command.Add("       c.KeepTime,");
                _Sql.Command.Add("       c.PreAccountDate,");
                _Sql.Command.Add("       c.InvLoc,");
                _Sql.Command.Add("       b.MedSummary,");
                _Sql.Command.Add("       '' as Remark ");
                _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                // Restricted to one visit in the given zone. Compared with the zone-wide overload
                // it drops the IsAccount and fixed-chart-number conditions.
                _Sql.Command.Add(" WHERE a.VisitZone = @VisitZone");
                _Sql.Command.Add("   AND a.VisitNo = @VisitNo ");
                _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
                _Sql.Command.Add("   AND b.TranCode  >='2'");
                _Sql.Command.Add("   AND b.TranCode  <>'D'");
                _Sql.Command.Add("   AND b.MedType  < 2000 ");
                _Sql.Command.Add("   AND b.MedType  not between 1400 and 1499 ");
                _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/5'");
                _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
                _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                _Sql.Command.Add("   AND d.DischargeTime ='2999/12/31' ");
                _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
                _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                _Sql.Command.Add("   AND e.IsAddCount = 'True' ");
                _Sql.Command.Add("   AND e.SaleRate <> 0");
                // Only items with a positive SeqNo are returned, so the negative-SeqNo handling in
                // GetOldAddMedItemd never applies to rows from this query.
                _Sql.Command.Add("   AND c.SeqNo  > 0 ");
                // A fixed list of item codes is excluded here and in GetNewOutAddMedItemd, but not
                // in the zone-wide overload.
                _Sql.Command.Add("   AND c.ItemCode not in ('HA01018','HA01023','HA01024','HA01025','HA01027','CHINESE','WATER') ");
                _Sql.Command.Add(" ORDER BY  a.VisitZone,a.ChartNo,a.VisitDate,b.PreExecTime,c.UsageNo");
                _Sql.ParamByName("VisitZone").AsString = sZone;
                _Sql.ParamByName("VisitNo").AsString = VisitNo;
                return _Sql.ExecuteQuery();
      
        }

        /// <summary>
        /// 取得待轉抄離開藥囑沖帳內容2
        /// </summary>
        /// <param name="sZone"></param>
        /// <param name="VisitNo"></param>
        /// <returns></returns>
        public DataTable GetNewOutAddMedItemd(string sZone, string VisitNo)
        {

            // Has the same selection as the two-argument GetNewAddMedItemd with two differences.
            // There is no upper TreatTime bound, so today's treatments are included, and there is
            // no SeqNo > 0 condition, so zero and negative SeqNo items are returned too. There is
            // no try/catch either, so failures reach TransferOutMedAddCount, which catches them.
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT a.ChartNo,");
            _Sql.Command.Add("       b.VisitNo,");
            _Sql.Command.Add("       a.VisitDate AdmitTime,");
            _Sql.Command.Add("       a.VisitZone,");
            _Sql.Command.Add("       a.PtType,");
            _Sql.Command.Add("       b.OrderNo,");
            _Sql.Command.Add("       b.ExpandTime,");
            _Sql.Command.Add("       b.PreExecTime,");
            _Sql.Command.Add("       c.ItemNo,");
            _Sql.Command.Add("       c.ItemCode,");
            _Sql.Command.Add("       e.OldCode,");
            _Sql.Command.Add("       e.SaleRate,");
            _Sql.Command.Add("       e.DoseUnit,");
            _Sql.Command.Add("       e.ExpireHour,");
            _Sql.Command.Add("       c.SeqNo,");
            _Sql.Command.Add("       c.AccountNo,");
            _Sql.Command.Add("       c.IsSelf,");
            _Sql.Command.Add("       b.MedType,");
            _Sql.Command.Add("       e.MedType as DrugType,");
            _Sql.Command.Add("       c.UsageNo,");
            _Sql.Command.Add("       c.WayNo,");
            _Sql.Command.Add("       c.Dose,");
            _Sql.Command.Add("       c.TotQty,");
            _Sql.Command.Add("       c.ExecQty,");
            _Sql.Command.Add("       b.ExecLoc,");
            _Sql.Command.Add("       c.TreatTime,");
            _Sql.Command.Add("       b.OrderUser,");
            _Sql.Command.Add("       b.VsDrNo,");
            _Sql.Command.Add("       b.ExecUser,");
            _Sql.Command.Add("       c.TreatUser,");
            _Sql.Command.Add("       c.UpdateUser,");
            _Sql.Command.Add("       c.UpdateTime,");
            _Sql.Command.Add("       0 as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark ");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND a.VisitNo = @VisitNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND b.TranCode  >='2'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType  < 2000 ");
            _Sql.Command.Add("   AND b.MedType  not between 1400 and 1499 ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/5'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND e.IsAddCount = 'True' ");
            _Sql.Command.Add("   AND e.SaleRate <> 0");
            _Sql.Command.Add("   AND c.ItemCode not in ('HA01018','HA01023','HA01024','HA01025','HA01027','CHINESE','WATER') ");
            _Sql.Command.Add(" ORDER BY  a.VisitZone,a.ChartNo,a.VisitDate,b.PreExecTime,c.UsageNo");
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            return _Sql.ExecuteQuery();

        }

        /// <summary>
        /// 取得轉抄至計價Item內容
        /// </summary>
        /// <param name="InpAcnt"></param>
        /// <param name="PtInp"></param>
        /// <param name="Mprice"></param>
        /// <param name="Dprice"></param>
        /// <returns></returns>
        public DataRow GetOldAddMedItemd(DataRow InpAcnt, DataRow PtInp,DataRow Mprice,DataRow Dprice)
        {
           // The ObjectTable holds the single billing row that is filled field by field and
           // returned at the end. The Account helper performs the lookups and the side-effect
           // updates against the ODBC connection this instance was built with.
           ObjectTable ot = new ObjectTable();
           Account ac = new Account(_OdbcIPDDB);

           // The identifying columns are copied as trimmed strings; SeqNo goes through
           // Convert.ToInt32, so a null or non-numeric SeqNo throws here.
           ot.FieldByName("ItemNo").AsString = InpAcnt["ItemNo"].ToString().Trim(); //IPD.Ordbegin.ItemNo 
           ot.FieldByName("VisitNo").AsString = InpAcnt["VisitNo"].ToString().Trim(); //IPD.Ordbegin.VisitNo 
           ot.FieldByName("SeqNo").AsInteger = Convert.ToInt32(InpAcnt["SeqNo"]); //IPD.Ordbegin.SeqNo 
           ot.FieldByName("OrderNo").AsString =InpAcnt["OrderNo"].ToString().Trim(); //IPD.Ordbegin.OrderNo 
           ot.FieldByName("MedType").AsString = InpAcnt["MedType"].ToString().Trim(); //IPD.Ordbegin.MedTyp
           ot.FieldByName("ItemCode").AsString = InpAcnt["ItemCode"].ToString().Trim();//IPD.Ordbegin.ItemCode 
           ot.FieldByName("DoseUnit").AsString = InpAcnt["DoseUnit"].ToString().Trim(); //IPD.Ordbegin.DoseUnit 
           ot.FieldByName("DrugType").AsString = InpAcnt["DrugType"].ToString().Trim(); //IPD.Ordbegin.DrugType 
           ot.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();//@ChartNo，@CkinDate，@DuplicateNo，@AcntSeq，@ItemNo，@UsageNo，@Qty，@code，@OrderNo，@Generation
           // CkInDate comes from the candidate's AdmitTime, with a fixed fallback date passed to
           // DbConvert, and is stored as a current-culture short date string. The Dstatud lookups
           // format PtInp's CkinDate the same way.
           ot.FieldByName("CkInDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
           // The stay's DuplicateNo comes from PtInp, not from the candidate row, and together
           // with ChartNo and CkInDate it keys every Dstatud statement below.
           ot.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();//IPD.PtInp.DuplicateNo 
           //若Acnt的AcntSeq為0，取DSTatud 之AcntSeq ，再加1，回寫Acnt，若AcntSeq<=0，則數字+Max(501,abs(Acntseq))
           Int32 iAcntSeq = ac.GetMaxAcntSeq( InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"]);
           //是一般單據將主檔序號+501
           if (iAcntSeq <= 501)
               ot.FieldByName("Acntseq").AsInteger = iAcntSeq + 501;
           else
               ot.FieldByName("Acntseq").AsInteger = iAcntSeq;

           // Any AcntSeq of 501 or less is shifted up by 501 on the billing row, so 12 becomes 513
           // while 600 stays 600. PtInp is then written with the unshifted value plus one, so for
           // 12 it receives 13.
           Int32 IPTUpdate = ac.UpdatePtInp(InpAcnt["ChartNo"],InpAcnt["AdmitTime"],PtInp["DuplicateNo"],iAcntSeq + 1);

           // StartUseDate always comes from ExpandTime. The end date below depends on MedType and
           // UsageNo.
           ot.FieldByName("StartUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();; //IPD.Ordbegin.OrdTime @StartUseDate
           // For MedType 1410–1499, usage 9001 or 8001 end on ExpandTime and other usages end on
           // TreatTime. Every other MedType ends on TreatTime.
           if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
           {
               if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                  ot.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.DcTime @EndUseDate
               else
                  ot.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.DcTime @EndUseDate
           }
           else
               ot.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.DcTime @EndUseDate

           // The price-code fields come straight from Mprice. PriceCode is also the Dstatud key
           // used by every carry-over lookup and update below.
           String PriceCode = Mprice["PriceCode"].ToString().Trim();
           ot.FieldByName("PriceCode").AsString = PriceCode;
           ot.FieldByName("PriceCode2").AsString = Mprice["PriceCode2"].ToString().Trim();
           ot.FieldByName("PriceType").AsString = Mprice["PriceType"].ToString().Trim();
           ot.FieldByName("AcntNo").AsString = Mprice["AcntNo"].ToString().Trim();
           // For MedType below 2000, UseDate is ExpandTime only in the 1410–1499 band and
           // TreatTime otherwise. MedType 2000 and above always uses TreatTime.
           if (Convert.ToInt32 (InpAcnt["MedType"]) < 2000)
           {
               if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
               {
                   ot.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.OrdTime @UseDate
               }
               else
               {
                   ot.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.OrdTime @UseDate
               }
           }
           else
               ot.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

           // Convert.ToString(DBNull.Value) yields an empty string, so this pattern, used
           // throughout, stores empty text in the field.
           ot.FieldByName("IsCopy").AsString = Convert.ToString (DBNull.Value).Trim();
           // A positive AccountNo makes this row a reversal. RollBackAcntSeq records that
           // AccountNo, and OrigAmt, RealAmt, Qty and TQty are negated further down.
           if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
               ot.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(DBNull.Value).Trim();
           else
           {
               // For a reversal, Account updates the earlier account row identified by AccountNo,
               // linking it to the new row's Acntseq, which is already adjusted by 501 when
               // needed.
               ot.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(Convert.ToInt32(InpAcnt["AccountNo"])).Trim();//Dstatud的RollBackAcntSeq
               //更新已發藥InpAcnt(更新Acnt.RollBackAcntSeq = 新的Rollback.AcntSeq，Acnt.AcntSeq = OldAcntSeq)
               Int32 IAnUpdate = ac.UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Convert.ToInt32(InpAcnt["AccountNo"]), ot.FieldByName("Acntseq").AsInteger);               
           }              

           //是否計價 意外藥物依料號是否計次判斷
           String iIsCharge = "";
           // Items with SeqNo zero or above are always charged. For negative SeqNo, the material
           // lookup decides: a result of exactly "False" charges the item, and any other result
           // leaves it uncharged for now.
           if (Convert.ToInt32(InpAcnt["SeqNo"]) >= 0)
           {
               ot.FieldByName("IsCharge").AsString = "Y";
               iIsCharge = "Y";
           }
           else
           {
               //查etMedMaterial判斷料號是否計次
               if (ac.GetMedMaterial(InpAcnt["ExecLoc"], ac.GetMedItem1(InpAcnt["OrderNo"], InpAcnt["SeqNo"]), InpAcnt["ItemCode"]) == "False")
               {
                   ot.FieldByName("IsCharge").AsString = "Y";
                   iIsCharge = "Y";
               }
               else
               {
                   ot.FieldByName("IsCharge").AsString = "N";
                   iIsCharge = "N";
               }
           }
           // PtType "1" overrides the decision above, clearing IsSelf and forcing a charge.
           // Otherwise, a candidate IsSelf of "False" takes IsSelf from Dprice and forces a charge
           // only when Dprice says "Y". Any other candidate IsSelf clears IsSelf and forces a
           // charge. So IsCharge stays "N" only for a negative SeqNo whose lookup was not "False",
           // PtType other than "1", candidate IsSelf "False" and Dprice IsSelf not "Y".
           if (PtInp["PtType"].ToString().Trim() == "1")
           {
               ot.FieldByName("IsSelf").AsString  = Convert.ToString (DBNull.Value).Trim();
               ot.FieldByName("IsCharge").AsString = "Y";
               iIsCharge = "Y";
           }
           else
           {
               if (InpAcnt["IsSelf"].ToString().Trim() == "False")
               {
                   ot.FieldByName("IsSelf").AsString = Dprice["IsSelf"].ToString().Trim();
                   if (Dprice["IsSelf"].ToString().Trim() == "Y")
                   {
                       ot.FieldByName("IsCharge").AsString = "Y";
                       iIsCharge = "Y";
                   }
               }
               else
               {
                   ot.FieldByName("IsSelf").AsString = Convert.ToString(DBNull.Value).Trim();
                   ot.FieldByName("IsCharge").AsString = "Y";
                   iIsCharge = "Y";
               }
           }

           ot.FieldByName("IsEmg").AsString = (InpAcnt["UsageNo"].ToString().Trim() == "9595" ? "Y" : "N"); //是否緊急給藥 9595為Y

           // Dos starts as the total quantity and is replaced below by the billed count. QDos is
           // the per-administration dose that is drawn from the carried-over remainder.
           Double Dos = Convert.ToDouble(InpAcnt["TotQty"]);
           Double QDos = Convert.ToDouble(InpAcnt["Dose"]);//開四捨五入
           Double NDos;

           // A SaleRate strictly between 0 and 1 converts the dose into sale units by dividing by
           // 1/SaleRate, rounded to two places. For example, SaleRate 0.25 gives NDos 4, so a Dose
           // of 3 becomes 0.75. Other SaleRate values leave QDos as the raw dose.
           if (Convert.ToDouble (InpAcnt["SaleRate"]) < 1 && Convert.ToDouble (InpAcnt["SaleRate"]) > 0)
           {
                NDos = (1 / Convert.ToDouble(InpAcnt["SaleRate"]));//'轉換係數 
                QDos = Math.Round(QDos / NDos, 2);
           }

           // JQty multiplies every quantity and amount below, and a zero minpriceqty is treated as
           // 1.
           int JQty =0;
           if (Convert.ToInt32(Mprice["minpriceqty"]) == 0)
               JQty = 1;
           else
               JQty = Convert.ToInt32(Mprice["minpriceqty"]);
         
            //正常計次處理
            if (GetIsAddCount(PtInp, Mprice) == -1)
            {
                // GetIsAddCount returns -1 when no Dstatud 'Z' row exists for this stay and price
                // code. In that case a nonzero TotQty becomes ExecQty converted to sale units, for
                // example ExecQty 5 at SaleRate 0.25 gives Ceiling(5/4) = 2, while a zero SaleRate
                // bills 1. A zero TotQty leaves Dos at 0.
                if (Dos != 0)
                {
                    Dos = Convert.ToDouble(InpAcnt["ExecQty"]);
                    if (Convert.ToDouble(InpAcnt["SaleRate"]) < 1 && Convert.ToDouble(InpAcnt["SaleRate"]) > 0)
                    {
                        NDos = (1 / Convert.ToDouble(InpAcnt["SaleRate"]));//轉換係數 
                        Dos = Math.Ceiling(Dos / NDos);
                    }
                    else if (Convert.ToDouble(InpAcnt["SaleRate"]) == 0)
                    {
                        Dos = 1;
                    }
                }
            }
            else if (GetIsAddCount(PtInp, Mprice) - QDos * JQty < 0 || GetUdCreateTime(PtInp, Mprice) < Convert.ToDateTime(InpAcnt["PreExecTime"]))
            {
                // When a row exists, ExecQty is billed again in two cases: the remainder minus
                // QDos*JQty would go negative, or the stored UdCreateTime is earlier than
                // PreExecTime. For example, remainder 0.5 minus 0.75×1 gives −0.25, so 2 is billed
                // with the figures above.
                Dos = Convert.ToDouble(InpAcnt["ExecQty"]);
                if (Convert.ToDouble(InpAcnt["SaleRate"]) < 1 && Convert.ToDouble(InpAcnt["SaleRate"]) > 0)
                {
                    NDos = (1 / Convert.ToDouble(InpAcnt["SaleRate"]));//轉換係數 
                    Dos = Math.Ceiling(Dos / NDos);
                }
                else if (Convert.ToDouble(InpAcnt["SaleRate"]) == 0)
                {
                    Dos = 1;
                }
            }
            else if (GetIsAddCount(PtInp, Mprice) == 0)
            {
                // A remainder of exactly zero also triggers a fresh billing, using the same
                // conversion.
                Dos = Convert.ToDouble(InpAcnt["ExecQty"]);
                if (Convert.ToDouble(InpAcnt["SaleRate"]) < 1 && Convert.ToDouble(InpAcnt["SaleRate"]) > 0)
                {
                    NDos = (1 / Convert.ToDouble(InpAcnt["SaleRate"]));//轉換係數 
                    Dos = Math.Ceiling(Dos / NDos);
                }
                else if (Convert.ToDouble(InpAcnt["SaleRate"]) == 0)
                {
                    Dos = 1;
                }
            }
            else
            {
                // Otherwise the remainder covers this dose and has not expired, so nothing new is
                // billed. For example, remainder 1.5 against QDos 0.75 gives Dos 0, and the dose
                // is deducted from Dstatud further down.
                Dos = 0;
            }
            //加次零頭計算
            if (Convert.ToInt32(Mprice["minpriceqty"]) != 0 && Dos != 0)
            {
                // With a minimum price quantity set, any nonzero billed count is rounded up to a
                // whole number.
                Dos = Math.Ceiling(Dos);
            }
            // Usage 9999 overrides the computed count with the raw Dose, without SaleRate
            // conversion, even when the count was 0.
            if (InpAcnt["UsageNo"].ToString().Trim() == "9999" && Dos >= 0)
            {
                Dos = Convert.ToDouble(InpAcnt["Dose"]);
            }
            //SeqNo欄位< 0 （意外計次)處理
            if (Convert.ToDouble(InpAcnt["SeqNo"]) < 0)
            {
                // A negative SeqNo overrides every earlier result: ExecQty is billed, or Dose when
                // ExecQty is zero. This runs last, so it wins over the usage-9999 rule.
                if (Convert.ToDouble(InpAcnt["ExecQty"]) == 0)
                {
                    Dos = Convert.ToDouble(InpAcnt["Dose"]);
                }
                else
                {
                    Dos = Convert.ToDouble(InpAcnt["ExecQty"]);
                }
            }

            // OrigAmt is Amt × Dos × JQty plus AddAmt, negated for a reversal. For example, Amt
            // 20, Dos 2, JQty 1 and AddAmt 0 give 40, or −40 for a reversal.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
                ot.FieldByName("OrigAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(Dos) * JQty + Convert.ToInt32(Dprice["AddAmt"]);
            else
                ot.FieldByName("OrigAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(Dos) * JQty + Convert.ToInt32(Dprice["AddAmt"])) * -1;

            // Uncharged rows keep their quantities but carry a zero amount.
            if (iIsCharge != "Y")
                ot.FieldByName("OrigAmt").AsString = "0";
            //回掛加成設定 
            Int32 AddRate=0;
            // The age passed to GetAddRate is measured at TreatTime, as whole days from
            // TimeSpan.Days and as a month difference from Account.GetDiffMonth.
            if (PtInp["Birthday"].ToString().Trim()!="")
            {
                TimeSpan AddDays = Convert.ToDateTime(InpAcnt["TreatTime"]).Subtract(Convert.ToDateTime(PtInp["Birthday"]));               
                Int32 AgeDay = AddDays.Days;
                Int32 AgeMonth =ac.GetDiffMonth(Convert.ToDateTime(PtInp["Birthday"]),Convert.ToDateTime(InpAcnt["TreatTime"]));
                AddRate = ac.GetAddRate(Mprice , Dprice , InpAcnt ,AgeDay , AgeMonth );
            }
            else
            {
                // With no birthday on PtInp, the fixed values 7320 and 240 are passed in the day
                // and month positions.
                AddRate = ac.GetAddRate(Mprice, Dprice, InpAcnt , 7320 , 240 );
            }
            ot.FieldByName("AddRate").AsInteger = AddRate; //回掛加成算出來
            ot.FieldByName("DiscountRate").AsString = "100";
            // RealAmt applies AddRate as a percentage to Amt × Dos × JQty and then adds AddAmt
            // unscaled. For example, Amt 20, Dos 2, JQty 1, AddRate 120 and AddAmt 5 give 48 + 5 =
            // 53, negated for a reversal. DiscountRate is fixed at 100 and is not part of the
            // formula.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
                ot.FieldByName("RealAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(Dos) * JQty * Convert.ToDecimal(AddRate) / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"]);
            else
                ot.FieldByName("RealAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(Dos) * JQty * Convert.ToDecimal(AddRate) / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"])) * -1;

            // As with OrigAmt, an uncharged row ends with a zero RealAmt whatever the rate.
            if(iIsCharge != "Y")
                ot.FieldByName("RealAmt").AsString = "0";
            ot.FieldByName("HasPayOrAr").AsString = Convert.ToString(DBNull.Value).Trim();
            // Method and RuleUse are resolved in two steps each, from way or usage number to a
            // code and then to its text, and DbConvert supplies an empty string when the result is
            // missing.
            ot.FieldByName("Method").AsString = DbConvert.ToString(ac.GetMedMethod(ac.GetMedWay(InpAcnt["MedType"], InpAcnt["WayNo"])),"");//Dstatud的Method
            ot.FieldByName("RuleUse").AsString = DbConvert.ToString(ac.GetMedUse(ac.GetMedUsage(InpAcnt["MedType"], InpAcnt["UsageNo"])),"");//Dstatud的RuleUse
            ot.FieldByName("NonRuleUse").AsString = Convert.ToString(DBNull.Value).Trim();
            ot.FieldByName("ExecMunite").AsString = Convert.ToString(DBNull.Value).Trim();
            ot.FieldByName("StartDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            //IPD.Ordex.DcTime @EndDateTime 不為急診轉出才存
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                    ot.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.DcTime @EndUseDate
                else
                    ot.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.DcTime @EndUseDate
            }
            else
                ot.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString(); //IPD.Ordex.DcTime @EndUseDate

            ot.FieldByName("SendPath").AsString = Convert.ToString(DBNull.Value).Trim();
            // Qty records the dose drawn this time, QDos × JQty, while TQty below records the
            // billed count. For negative SeqNo, Qty is ExecQty instead. Both are negated for
            // reversals.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                ot.FieldByName("Qty").AsDecimal = Convert.ToDecimal(QDos * JQty);
                if (Convert.ToInt32(InpAcnt["SeqNo"]) < 0)
                {
                    ot.FieldByName("Qty").AsDecimal = Convert.ToDecimal(InpAcnt["ExecQty"]);//變意外後 數量還是before的量 修改CreateAcnt改為記錄ExecQty
                }                
            }
            else
            {
                ot.FieldByName("Qty").AsDecimal = Convert.ToDecimal(QDos * JQty * -1);
                if (Convert.ToInt32(InpAcnt["SeqNo"]) < 0)
                    ot.FieldByName("Qty").AsDecimal = Convert.ToDecimal((Convert.ToDouble(InpAcnt["ExecQty"])) * -1);
            }
            ot.FieldByName("QtyNumerator").AsString= Convert.ToString(DBNull.Value).Trim();
            ot.FieldByName("QtyDenominator").AsString = Convert.ToString(DBNull.Value).Trim();
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
                ot.FieldByName("TQty").AsDecimal = Convert.ToDecimal(Dos * JQty);
            else
                ot.FieldByName("TQty").AsDecimal = Convert.ToDecimal(Dos * JQty * -1);

            // RealTQty is the leftover this billing creates, billed minus drawn, and it is not
            // negated for reversals. For example, Dos 2 and QDos 0.75 with JQty 1 leave 1.25. When
            // nothing was billed the value is negative, such as −0.75.
            ot.FieldByName("RealTQty").AsDecimal = Convert.ToDecimal(Dos * JQty - QDos * JQty); //計次剩餘量RealTQty
            DateTime iUdCreateTime;
            // A zero ExpireHour gives the far-future sentinel time, so the remainder never counts
            // as expired. Otherwise expiry is PreExecTime plus ExpireHour hours, so 08:00 plus 24
            // becomes 08:00 the next day. iUdCreateTime keeps the same value for the Dstatud
            // update.
            if (Convert.ToDouble(InpAcnt["ExpireHour"]) == 0)
            {
                ot.FieldByName("UdCreateTime").AsDateTime = Convert.ToDateTime("2999/12/31 00:00:00.00001"); //IPD.Ordex.PreExecTime
                iUdCreateTime = Convert.ToDateTime("2999/12/31 00:00:00.00001");
            }
            else
            {
                ot.FieldByName("UdCreateTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreExecTime"], Convert.ToDateTime("1912/01/01 00:00:00.00001")).AddHours(Convert.ToDouble (InpAcnt["ExpireHour"]));
                iUdCreateTime = DbConvert.ToDateTime(InpAcnt["PreExecTime"], Convert.ToDateTime("1912/01/01 00:00:00.00001")).AddHours(Convert.ToDouble(InpAcnt["ExpireHour"]));
            }
           
            //更新Dstatud ，年AcntSeq、UdCreateTime
            Int32 iZStutud;

            // Dstatud is changed only when a 'Z' row already exists. Creating a missing row is
            // left to InsertDstatud, whose input columns match the fields set on this billing row.
            if (GetIsAddCount(PtInp, Mprice) != -1)
            {
                if ((Dos * JQty) == 0)
                {
                    // Nothing billed: the remainder is reduced by QDos × JQty, Tqty grows by 0,
                    // and passing 0 as iAcntSeq leaves AcntSeq and UdCreateTime unchanged.
                    // GroupSeq takes the existing row's AcntSeq, tying this draw to the row that
                    // holds the stock.
                    iZStutud = UpdateIsAddCount(PtInp,Mprice , QDos * JQty - Dos * JQty, Dos * JQty, 0, iUdCreateTime);
                    ot.FieldByName("GroupSeq").AsString = GetGroupSeq(PtInp, Mprice);//AcntSeq
                }
                else
                {
                    // Expired remainder: subtracting (remainder + drawn − billed) resets RealTqty
                    // to billed minus drawn, discarding the old balance. For example, 0.5 − (0.5 +
                    // 0.75 − 2) = 1.25. AcntSeq gets the same 501 adjustment as the billing row,
                    // and UdCreateTime gets the new expiry.
                    if (GetUdCreateTime(PtInp, Mprice) < Convert.ToDateTime(InpAcnt["PreExecTime"]))
                    {
                        if (iAcntSeq <= 501)
                            iZStutud = UpdateIsAddCount(PtInp, Mprice, GetIsAddCount(PtInp, Mprice) + QDos * JQty - Dos * JQty, Dos * JQty, iAcntSeq + 501, iUdCreateTime);
                        else
                            iZStutud = UpdateIsAddCount(PtInp, Mprice, GetIsAddCount(PtInp, Mprice) + QDos * JQty - Dos * JQty, Dos * JQty, iAcntSeq, iUdCreateTime);
                    }
                    else
                    {
                        // Exhausted remainder: subtracting (drawn − billed) adds the new leftover
                        // to what was there. For example, 0.5 − (0.75 − 2) = 1.75, with AcntSeq
                        // and expiry replaced as in the expired case.
                        if (iAcntSeq <= 501)
                            iZStutud = UpdateIsAddCount(PtInp, Mprice, QDos * JQty - Dos * JQty, Dos * JQty, iAcntSeq + 501, iUdCreateTime);
                        else
                            iZStutud = UpdateIsAddCount(PtInp, Mprice, QDos * JQty - Dos * JQty, Dos * JQty, iAcntSeq, iUdCreateTime);
                    }
                    // A freshly billed row starts its own group, so GroupSeq is left empty. The
                    // same applies when no Dstatud row exists.
                    ot.FieldByName("GroupSeq").AsString = Convert.ToString(DBNull.Value).Trim();//AcntSeq
                }
            }
            else
                ot.FieldByName("GroupSeq").AsString = Convert.ToString(DBNull.Value).Trim();//AcntSeq


            // An ExecLoc that is null, empty or "0" falls back to PtInp's Ns, and so does an
            // ExecLoc whose stock-code lookup returns nothing.
            if (InpAcnt["ExecLoc"]==null || string.IsNullOrEmpty( InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
            {
                ot.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();  //IPD.Ns.StockCode
            }
            else
            {    
                String StockCode = ac.GetStockCode(InpAcnt["ExecLoc"],InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(StockCode))
                    ot.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();  //IPD.Ns.StockCode
                else
                    ot.FieldByName("StockCode").AsString = StockCode;
                //IPD.Ns.StockCode
            }
            //入藥囑優先依照InvLoc，再依照ExecLoc
            if (InpAcnt["InvLoc"] == null || string.IsNullOrEmpty(InpAcnt["InvLoc"].ToString()) || InpAcnt["InvLoc"].ToString().Trim() == "0")
            {
                // Final stock code: a usable InvLoc is looked up first; otherwise ExecLoc is
                // looked up, and PtInp's Ns is used when neither yields a code. Every path here
                // assigns StockCode.
                if (InpAcnt["ExecLoc"] == null || string.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
                {
                    ot.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();  //IPD.Ns.StockCode
                }
                else
                {
                    String StockCode = ac.GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);
                    if (string.IsNullOrEmpty(StockCode))
                        ot.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();  //IPD.Ns.StockCode
                    else
                        ot.FieldByName("StockCode").AsString = StockCode;
                    //IPD.Ns.StockCode
                }
            }
            else
            {
                // An InvLoc with no mapped stock code falls back to Ns directly, without trying
                // ExecLoc.
                String StockCode = ac.GetStockCode(InpAcnt["InvLoc"], InpAcnt["VisitZone"]);
                if (string.IsNullOrEmpty(StockCode))
                    ot.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();  //IPD.Ns.StockCode
                else
                    ot.FieldByName("StockCode").AsString = StockCode;
            }
            // MedType 1410–1499 always ends with this fixed stock code, whatever the location
            // lookups returned.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                ot.FieldByName("StockCode").AsString = "A34010";
            }
            //自費用
            ot.FieldByName("IsAllPay").AsString = Convert.ToString(DBNull.Value).Trim();

            //醫師代碼轉人碼處理
            String DrCode = "0";
            // The ordering user's employee code is used as DoctorCode whenever that employee's
            // degree is "VS", whatever VsDrNo holds. Otherwise VsDrNo "0" falls back to PtInp's
            // VsDrcode1, and any other VsDrNo is mapped through GetEmployee.
            if (InpAcnt["VsDrNo"].ToString().Trim() == "0")
            {
                if (ac.GetDrDegree(ac.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    ot.FieldByName("DoctorCode").AsString = ac.GetEmployee(InpAcnt["OrderUser"]);
                    DrCode = ac.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    ot.FieldByName("DoctorCode").AsString = PtInp["VsDrcode1"].ToString().Trim();
                    DrCode = PtInp["VsDrcode1"].ToString().Trim();
                }
                //IPD.PtInp.VsDrcode1
            }
            else
            {
                if (ac.GetDrDegree(ac.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    ot.FieldByName("DoctorCode").AsString = ac.GetEmployee(InpAcnt["OrderUser"]);
                    DrCode = ac.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    ot.FieldByName("DoctorCode").AsString = ac.GetEmployee(InpAcnt["VsDrNo"]);
                    DrCode = ac.GetEmployee(InpAcnt["VsDrNo"]);
                }
                //IPD.Employee(IPD.Ordex.VsDrNo).Code
            }

            // Performer is the executing user's employee code, or the chosen doctor code when that
            // lookup returns an empty string.
            if (ac.GetEmployee(InpAcnt["ExecUser"]) == "")
                ot.FieldByName("Performer").AsString = DrCode;
            else
                ot.FieldByName("Performer").AsString = ac.GetEmployee(InpAcnt["ExecUser"]);
                    //IPD.Employee(IPD.Ordex.ExecUser).Code 
        

            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                ot.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"],Convert.ToDateTime("1912/01/01 00:00:00")); //IPD.Ordex.TreatTime
            else
                ot.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00")); //IPD.Ordex.TreatTime
            // ModifiedClerk is a fixed system code, not the treating user.
            ot.FieldByName("ModifiedClerk").AsString = "SYS5"; //'IPD.Ordex.TreatUser
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                ot.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00")); //IPD.Ordex.TreatTime
            else
                ot.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00")); //IPD.Ordex.TreatTime

            // The base ModifiedTime is replaced in order and the last assignment wins. A set
            // PreAccountDate replaces it first. UpdateTime replaces that when it is at least
            // PreAccountDate or PreAccountDate is unset. A reversal finally uses the current time.
            // So without a PreAccountDate, UpdateTime is always used for a non-reversal.
            if (DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime ("2999/12/31")) != Convert.ToDateTime ("2999/12/31"))
            {
                ot.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("1912/01/01 00:00:00")); //IPD.Ordex.TreatTime
            }
            if (DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")) >= DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) || DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) == Convert.ToDateTime("2999/12/31"))
            {
                ot.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")); //IPD.Ordex.TreatTime
            }
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
                ot.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));

            ot.FieldByName("CashClerk").AsString = Convert.ToString(DBNull.Value).Trim();
            ot.FieldByName("CashAmt").AsString = Convert.ToString(DBNull.Value).Trim();
            ot.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]).Trim();
            ot.FieldByName("BillNo").AsString = Convert.ToString(DBNull.Value).Trim();
            // When the ordering user's division is "00", the stay's Division from PtInp is used
            // for both MainDiv and Divcode.
            if (ac.GetDivision(InpAcnt["OrderUser"]) == "00")
            {
                ot.FieldByName("MainDiv").AsString = PtInp["Division"].ToString().Trim();
                ot.FieldByName("Divcode").AsString = PtInp["Division"].ToString().Trim();
            }
            else
            {
                ot.FieldByName("MainDiv").AsString = ac.GetDivision(InpAcnt["OrderUser"]);
                ot.FieldByName("Divcode").AsString = ac.GetDivision(InpAcnt["OrderUser"]);
            }
            // CreateTime is the moment this row is built, not the treatment time.
            ot.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime( DateTime.Now,Convert.ToDateTime("1912/01/01 00:00:00.00001"));

            ot.FieldByName("ProcessSystem").AsString = Convert.ToString(DBNull.Value).Trim();
            ot.FieldByName("AvisoDate").AsString = Convert.ToString(DBNull.Value).Trim();

            //inpdrgcode 回寫 No條件
            Int32 IUpdrgcode;
            // The price's inpdrgcode is written to the stay only while PtInp has no DrgCode. The
            // in-memory PtInp row is not changed, so a later call with the same row repeats the
            // write.
            if (PtInp["DrgCode"].ToString().Trim() == "")
            {
                if (Mprice["inpdrgcode"].ToString().Trim() != "")
                {
                    IUpdrgcode = ac.UpdatePtInpDrgCode(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Mprice["inpdrgcode"].ToString().Trim());
                                
                }
            }
            // Returns the single row the ObjectTable holds. The Dstatud, PtInp and account updates
            // above have already been executed by the time it returns.
            return ot.DataTable.Rows[0];
        }

     

        /// <summary>
        /// 取得轉抄至計價檔內容
        /// </summary>
        /// <param name="PtInp"></param>
        /// <param name="Mprice"></param>
        /// <returns></returns>
        public DataTable GetDstatud(DataRow PtInp, DataRow Mprice)
        {
           // Every Dstatud read and write here uses the same key: ChartNo, CkinDate, DuplicateNo,
           // PriceCode and SheetType 'Z'. This query returns all matching rows, while the
           // single-value getters below read only the first.
           _OdbcIPD.Command.Clear();
           _OdbcIPD.Command.Add("SELECT AcntSeq, ");
           _OdbcIPD.Command.Add("       RealTqty, ");
           _OdbcIPD.Command.Add("       UdCreateTime ");
           _OdbcIPD.Command.Add("  FROM Dstatud ");
           _OdbcIPD.Command.Add(" WHERE ChartNo = ? ");
           _OdbcIPD.Command.Add("   AND CkinDate = ?");
           _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
           _OdbcIPD.Command.Add("   AND PriceCode = ? ");
           _OdbcIPD.Command.Add("   AND SheetType = 'Z' ");
           // The ? markers are positional under ODBC, and the values are set in the same order as
           // the markers appear. CkinDate is sent as a current-culture short date string.
           _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
           _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
           _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
           _OdbcIPD.ParamByName("PriceCode").AsString = Mprice["PriceCode"].ToString().Trim();
           return _OdbcIPD.ExecuteQuery();
        }

        /// <summary>
        /// 取得計次算價之更正數量
        /// </summary>
        /// <param name="PtInp"></param>
        /// <param name="Mprice"></param>
        /// <returns></returns>
        public double GetIsAddCount(DataRow PtInp, DataRow Mprice)
        {
           // Returns the remaining quantity, or −1 when no row exists, so GetOldAddMedItemd can
           // tell "no carry-over row" apart from a real remainder of zero.
           _OdbcIPD.Command.Clear();
           _OdbcIPD.Command.Add("SELECT RealTqty ");
           _OdbcIPD.Command.Add("  FROM Dstatud");
           _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
           _OdbcIPD.Command.Add("   AND CkinDate = ?");
           _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
           _OdbcIPD.Command.Add("   AND PriceCode = ? ");
           _OdbcIPD.Command.Add("   AND SheetType = 'Z' ");
           _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
           _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
           _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
           _OdbcIPD.ParamByName("PriceCode").AsString = Mprice["PriceCode"].ToString().Trim();
           DataTable Dt = _OdbcIPD.ExecuteQuery();
            // Only the first matching row is read when several exist.
            if (Dt.Rows.Count == 0)
                return -1;
            else
                return Convert.ToDouble(Dt.Rows[0]["RealTqty"].ToString());
        }

        /// <summary>
        /// 取得AcntSeq做為Groupseq
        /// </summary>
        /// <param name="PtInp"></param>
        /// <param name="Mprice"></param>
        /// <returns></returns>
        public string GetGroupSeq(DataRow PtInp, DataRow Mprice)
        {
            // The existing AcntSeq becomes GroupSeq on a billing row whose dose was covered by the
            // remainder.
            _OdbcIPD.Command.Clear();
               _OdbcIPD.Command.Add("SELECT AcntSeq ");
               _OdbcIPD.Command.Add("  FROM Dstatud");
               _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
               _OdbcIPD.Command.Add("   AND CkinDate = ?");
               _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
               _OdbcIPD.Command.Add("   AND PriceCode = ? ");
               _OdbcIPD.Command.Add("   AND SheetType = 'Z' ");
               _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
               _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
               _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
               _OdbcIPD.ParamByName("PriceCode").AsString = Mprice["PriceCode"].ToString().Trim(); 
               DataTable Dt =  _OdbcIPD.ExecuteQuery();
                // No matching row yields an empty string.
                if (Dt.Rows.Count == 0)
                   return Convert.ToString(DBNull.Value).Trim(); 
                else
                   return Dt.Rows[0]["AcntSeq"].ToString().Trim(); 
        }

        /// <summary>
        /// 取得計次算價之開單時間
        /// </summary>
        /// <param name="PtInp"></param>
        /// <param name="Mprice"></param>
        /// <returns></returns>
        public DateTime GetUdCreateTime(DataRow PtInp, DataRow Mprice)
        {
            // Returns the expiry stored on the carry-over row, or the far-future sentinel when
            // there is none, so the expiry test in GetOldAddMedItemd is false for a missing row.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("SELECT UdCreateTime ");
            _OdbcIPD.Command.Add("  FROM Dstatud");
            _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
            _OdbcIPD.Command.Add("   AND CkinDate = ?");
            _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
            _OdbcIPD.Command.Add("   AND PriceCode = ? ");
            _OdbcIPD.Command.Add("   AND SheetType = 'Z' ");
            _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
            _OdbcIPD.ParamByName("PriceCode").AsString = Mprice["PriceCode"].ToString().Trim();
            DataTable Dt = _OdbcIPD.ExecuteQuery();
            // The stored value is parsed from its string form with Convert.ToDateTime, using the
            // current culture.
            if (Dt.Rows.Count == 0)
                return Convert.ToDateTime ("2999/12/31");
            else
                return Convert.ToDateTime(Dt.Rows[0]["UdCreateTime"].ToString());
        }
        /// <summary>
        /// 更新Dstatud
        /// </summary>
        /// <param name="PtInp"></param>
        /// <param name="Mprice"></param>
        /// <param name="iQty"></param>
        /// <param name="dTqty"></param>
        /// <param name="iAcntSeq"></param>
        /// <param name="dUdCreateTime"></param>
        /// <returns></returns>
        public Int32 UpdateIsAddCount(DataRow PtInp, DataRow Mprice,Double iQty,Double dTqty,Int32 iAcntSeq,DateTime dUdCreateTime)
        {
            // RealTqty is reduced by iQty and Tqty is increased by dTqty, so a negative iQty
            // raises the remainder. For example, RealTqty 0.5 with iQty −1.25 becomes 1.75.
            // Returns the affected row count.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("UPDATE Dstatud ");
            _OdbcIPD.Command.Add("   SET RealTqty = RealTqty - ?,");
            // A nonzero iAcntSeq also sets AcntSeq and UdCreateTime. The same test is repeated
            // when binding so that the two optional markers and their values appear together and
            // the positional order stays aligned.
            if (iAcntSeq != 0)
            {
                _OdbcIPD.Command.Add("       AcntSeq =  ? , ");
                _OdbcIPD.Command.Add("       UdCreateTime =  ? , ");
            }
            _OdbcIPD.Command.Add("       Tqty = Tqty + ? ");
            _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
            _OdbcIPD.Command.Add("   AND CkinDate = ?");
            _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
            _OdbcIPD.Command.Add("   AND PriceCode = ? ");
            _OdbcIPD.Command.Add("   AND SheetType = 'Z' ");
            // Values are bound in marker order: RealTqty, the optional AcntSeq and UdCreateTime,
            // Tqty, then the four key values.
            _OdbcIPD.ParamByName("RealTqty").AsDouble=iQty;
            if (iAcntSeq != 0)
            {
                _OdbcIPD.ParamByName("AcntSeq").AsInteger = iAcntSeq;
                _OdbcIPD.ParamByName("UdCreateTime").AsDateTime = dUdCreateTime;
            }
            _OdbcIPD.ParamByName("Tqty").AsDouble = dTqty;                                  
            _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();  
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();	
            _OdbcIPD.ParamByName("PriceCode").AsString = Mprice["PriceCode"].ToString().Trim();	
            // Zero affected rows means no 'Z' row matched; nothing is inserted here.
            return _OdbcIPD.ExecuteNonQuery();
        }

        /// <summary>
        /// 寫入Dstatud
        /// </summary>
        /// <param name="Dstatud"></param>
        /// <returns></returns>
        public Int32 InsertDstatud(DataRow Dstatud)
        {
            // Expects a row shaped like the GetOldAddMedItemd result. SheetType is fixed to 'Z',
            // SheetNo comes from VisitNo, StartTime and EndTime come from StartDateTime and
            // EndDateTime, Stock comes from StockCode and DrCode from DoctorCode. A missing column
            // makes the DataRow indexer throw.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("INSERT INTO Dstatud");
            _OdbcIPD.Command.Add("( SheetType,");//--表單代號
            _OdbcIPD.Command.Add("  SheetNo,");//--表單號碼
            _OdbcIPD.Command.Add("  CreateTime,");//--建立時間
            _OdbcIPD.Command.Add("  ChartNo,");//--病歷號
            _OdbcIPD.Command.Add("  CkInDate,");//--住院日期
            _OdbcIPD.Command.Add("  DuplicateNo,");//--重院次數
            _OdbcIPD.Command.Add("  AcntSeq,");//--序號
            _OdbcIPD.Command.Add("  UdCreateTime,");//--開單時間
            _OdbcIPD.Command.Add("  PriceCode,");//--計費碼
            _OdbcIPD.Command.Add("  PriceCode2,");//--計費碼
            _OdbcIPD.Command.Add("  PriceType,");//--帳單
            _OdbcIPD.Command.Add("  AcntNo,");//--帳單代號
            _OdbcIPD.Command.Add("  GroupSeq,");//--群組序號
            _OdbcIPD.Command.Add("  IsCharge,");//--是否要計價
            _OdbcIPD.Command.Add("  StartTime,");//--開始時間
            _OdbcIPD.Command.Add("  EndTime,");//--終止時間
            _OdbcIPD.Command.Add("  IsSelf,");//--自購註記
            _OdbcIPD.Command.Add("  IsEmg,");//--急診註記
            _OdbcIPD.Command.Add("  Method,");//--使用方法
            _OdbcIPD.Command.Add("  RuleUse,");//--符合規定使用原因
            _OdbcIPD.Command.Add("  NonRuleUse,");//--未符合規定使用原因
            _OdbcIPD.Command.Add("  SendPath,");//--輸送管代碼
            _OdbcIPD.Command.Add("  Qty,"); //--數量
            _OdbcIPD.Command.Add("  QtyNumerator,");
            _OdbcIPD.Command.Add("  QtyDenominator,");
            _OdbcIPD.Command.Add("  TQty,");//--總量
            _OdbcIPD.Command.Add("  RealTQty,");//--實際計價量
            _OdbcIPD.Command.Add("  Stock,");//--庫房代碼
            _OdbcIPD.Command.Add("  DrCode,");//--醫師代碼
            _OdbcIPD.Command.Add("  Remark,");//--説明
            _OdbcIPD.Command.Add("  ModifiedClerk,");//--異動人員
            _OdbcIPD.Command.Add("  ModifiedTime) ");//--異動時間
            _OdbcIPD.Command.Add(" VALUES ");
            _OdbcIPD.Command.Add("( ?,");//--表單代號
            _OdbcIPD.Command.Add("  ?,");//--表單號碼
            _OdbcIPD.Command.Add("  ?,");//--建立時間
            _OdbcIPD.Command.Add("  ?,");//--病歷號
            _OdbcIPD.Command.Add("  ?,");//--住院日期
            _OdbcIPD.Command.Add("  ?,");//--重院次數
            _OdbcIPD.Command.Add("  ?,");//--序號
            _OdbcIPD.Command.Add("  ?,");//--開單時間
            _OdbcIPD.Command.Add("  ?,");//--計費碼
            _OdbcIPD.Command.Add("  ?,");//--計費碼
            _OdbcIPD.Command.Add("  ?,");//--帳單
            _OdbcIPD.Command.Add("  ?,");//--帳單代號
            _OdbcIPD.Command.Add("  ?,");//--群組序號
            _OdbcIPD.Command.Add("  ?,");//--是否要計價
            _OdbcIPD.Command.Add("  ?,");//--開始時間
            _OdbcIPD.Command.Add("  ?,");//--終止時間
            _OdbcIPD.Command.Add("  ?,");//--自購註記
            _OdbcIPD.Command.Add("  ?,");//--急診註記
            _OdbcIPD.Command.Add("  ?,");//--使用方法
            _OdbcIPD.Command.Add("  ?,");//--符合規定使用原因
            _OdbcIPD.Command.Add("  ?,");//--未符合規定使用原因
            _OdbcIPD.Command.Add("  ?,");//--輸送管代碼
            _OdbcIPD.Command.Add("  ?,"); //--數量
            _OdbcIPD.Command.Add("  ?,");
            _OdbcIPD.Command.Add("  ?,");
            _OdbcIPD.Command.Add("  ?,");//--總量
            _OdbcIPD.Command.Add("  ?,");//--實際計價量
            _OdbcIPD.Command.Add("  ?,");//--庫房代碼
            _OdbcIPD.Command.Add("  ?,");//--醫師代碼
            _OdbcIPD.Command.Add("  ?,");//--説明
            _OdbcIPD.Command.Add("  ?,");//--異動人員
            _OdbcIPD.Command.Add("  ?)");//--異動時間    
            // The 32 values are bound in the same order as the 32 columns and markers.
            // Convert.ToDateTime throws on DBNull, so every date column used here must hold a
            // value.
            _OdbcIPD.ParamByName("SheetType").AsString =  "Z";
            _OdbcIPD.ParamByName("SheetNo").AsString = Convert.ToString(Dstatud["VisitNo"]);
            _OdbcIPD.ParamByName("CreateTime").AsDateTime = Convert.ToDateTime(Dstatud["CreateTime"]);
            _OdbcIPD.ParamByName("ChartNo").AsString = Convert.ToString(Dstatud["ChartNo"]);
            // CkInDate is held on the billing row as a short date string, so it is parsed back to
            // a DateTime here.
            _OdbcIPD.ParamByName("CkInDate").AsDateTime = Convert.ToDateTime ( Dstatud["CkInDate"].ToString());
            _OdbcIPD.ParamByName("DuplicateNo").AsString = Convert.ToString(Dstatud["DuplicateNo"]);
            _OdbcIPD.ParamByName("AcntSeq").AsString = Convert.ToString(Dstatud["AcntSeq"]);
            _OdbcIPD.ParamByName("UdCreateTime").AsDateTime = Convert.ToDateTime(Dstatud["UdCreateTime"]);
            _OdbcIPD.ParamByName("PriceCode").AsString = Convert.ToString(Dstatud["PriceCode"]);
            _OdbcIPD.ParamByName("PriceCode2").AsString = Convert.ToString(Dstatud["PriceCode2"]);
            _OdbcIPD.ParamByName("PriceType").AsString = Convert.ToString(Dstatud["PriceType"]);
            _OdbcIPD.ParamByName("AcntNo").AsString = Convert.ToString(Dstatud["AcntNo"]);
            _OdbcIPD.ParamByName("GroupSeq").AsString = Convert.ToString(Dstatud["GroupSeq"]);
            _OdbcIPD.ParamByName("IsCharge").AsString = Convert.ToString(Dstatud["IsCharge"]);
            // The start and end times come from the billing row's date-only strings, so they carry
            // no time of day.
            _OdbcIPD.ParamByName("StartTime").AsDateTime = Convert.ToDateTime(Dstatud["StartDateTime"]);
            _OdbcIPD.ParamByName("EndTime").AsDateTime = Convert.ToDateTime(Dstatud["EndDateTime"]);
            _OdbcIPD.ParamByName("IsSelf").AsString = Convert.ToString(Dstatud["IsSelf"]);
            _OdbcIPD.ParamByName("IsEmg").AsString = Convert.ToString(Dstatud["IsEmg"]);
            _OdbcIPD.ParamByName("Method").AsString = Convert.ToString(Dstatud["Method"]);
            _OdbcIPD.ParamByName("RuleUse").AsString = Convert.ToString(Dstatud["RuleUse"]);
            _OdbcIPD.ParamByName("NonRuleUse").AsString = Convert.ToString(Dstatud["NonRuleUse"]);
            _OdbcIPD.ParamByName("SendPath").AsString = Convert.ToString(Dstatud["SendPath"]);
            _OdbcIPD.ParamByName("Qty").AsString = Convert.ToString(Dstatud["Qty"]);
            _OdbcIPD.ParamByName("QtyNumerator").AsString = Convert.ToString(Dstatud["QtyNumerator"]);
            _OdbcIPD.ParamByName("QtyDenominator").AsString = Convert.ToString(Dstatud["QtyDenominator"]);
            _OdbcIPD.ParamByName("TQty").AsString = Convert.ToString(Dstatud["TQty"]);
            _OdbcIPD.ParamByName("RealTQty").AsString = Convert.ToString(Dstatud["RealTQty"]);
            _OdbcIPD.ParamByName("Stock").AsString = Convert.ToString(Dstatud["StockCode"]);
            _OdbcIPD.ParamByName("DrCode").AsString = Convert.ToString(Dstatud["DoctorCode"]);
            _OdbcIPD.ParamByName("Remark").AsString = Convert.ToString(Dstatud["Remark"]);
            _OdbcIPD.ParamByName("ModifiedClerk").AsString = Convert.ToString(Dstatud["ModifiedClerk"]);
            _OdbcIPD.ParamByName("ModifiedTime").AsDateTime = Convert.ToDateTime(Dstatud["ModifiedTime"]);               
            return _OdbcIPD.ExecuteNonQuery();
        }
     /// <summary>
     /// 轉出時更新住院健保點數及DRG給付點數
     /// </summary>
     /// <param name="OdbcIPDDB"></param>
     /// <param name="sZone"></param>
     /// <param name="ChartNo"></param>
     /// <param name="VisitNo"></param>
     /// <returns></returns>
        public bool TransferOutMedAddCount(string OdbcIPDDB, string sZone,string ChartNo, string VisitNo)
        {
            // Any failure in the steps below is logged and turned into false. Work already written
            // by an earlier step is not undone here.
            try
            {
                // Uses the connection string passed to this method, which may differ from the one
                // this instance was built with.
                Account ac = new Account(OdbcIPDDB);
                // The out-transfer query includes today's treatments and items with SeqNo of zero
                // or below, unlike the regular per-visit query.
                DataTable MedordDt= GetNewOutAddMedItemd(sZone, VisitNo);
                // The discharge day's supplies are billed through the per-visit loop.
                new MedAddCountController().TransferMedAddCount(OdbcIPDDB, sZone, ChartNo, VisitNo, MedordDt);
                //重算iNhiAmt更新；
                double iNhiAmt = ac.GetHlTotAmt(ac.GetPtinp(ac.GetNewInPatient(sZone, VisitNo).Rows[0]).Rows[0]);
                // The recomputed total is read from the first PtInp row of the first InPatient row
                // for this zone and visit. An empty result at either level throws, and the method
                // returns false.
                Int32 InhiAmt = ac.UpdateInPatientNhiAmt(VisitNo,iNhiAmt); 
                //傳值iPayPoint給DRG
                DrgEncodeController Drg = new DrgEncodeController(VisitNo);
                // Convert.ToInt32 on a double rounds to the nearest whole number, with ties going
                // to the even value, so 1234.5 is sent as 1234 and 1235.5 as 1236.
                Drg.UpdatePayPoint(Convert.ToInt32(iNhiAmt));
                return true;                
            }
            catch (Exception e)
            {
                // Logs the exception through the shared error handler as an error entry tagged
                // MedAddCount, and callers see only the false return.
                ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "MedAddCount");
                return false ;
            }
        }
    }
}
