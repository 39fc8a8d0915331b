/*
 * Posts a visit's unposted care items from the HealthCare database into the InpAcnt account table
 * reached over ODBC, and reverses such postings. TransferOutSpceiallyCare walks a fixed list of
 * NhiCode values. For each one, GetNewSumCareItemd totals the items per treatment day, and
 * ChangePriceCode and ChangeQty turn each total into a price code and a quantity. GetNewCareItemd
 * then fetches that day's items, and GetOldMedItemd builds the row that Account inserts before the
 * items are stamped with the new sequence. TransferCencelSpceiallyCare repeats this for the items
 * under one posted sequence, producing negative rows. Every query method clears and rebuilds the
 * shared _Sql or _OdbcIPD command, so each result must be read before the next call.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Windows.Forms;
using System.Data.SqlClient;
using BRARARIO.Common;
using BRARARIO.Common.ErrHandler;

namespace BRARARIO.Common
{
    public class SpceiallyCare
    {

        /// <summary>
        /// Runs every statement against VisitRecord, MedOrder, MedItem, InPatient and MedCodeSet in
        /// this class, including the UPDATE in UpdateMedItem.
        /// </summary>
        private Sql _Sql;
        private Sql _SqlHealthRecord;
        private Sql _SqlHealthResource;
        /// <summary>
        /// Runs the InpAcnt and Dstatud statements, which use positional ? markers;
        /// GetPriceUseTqty, GetPriceNoUseTqty, SelectInpAcnt and InsertDstatud all reuse this one
        /// command.
        /// </summary>
        private Odbc _OdbcIPD;
        /// <summary>
        /// Keeps the ODBC connection string so GetOldMedItemd and GetInpAcnt can open their own
        /// Account on the same database the caller passed to the constructor.
        /// </summary>
        private string _OdbcIPDDB;
        

        private DataSet _DataSet = new DataSet();
        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="OdbcConnIPD"></param>
        public SpceiallyCare(string OdbcConnIPD)
        {


            // On a new instance every field is still null, so each constructor call creates all
            // three Sql wrappers and a new Odbc wrapper, and records the connection string in
            // _OdbcIPDDB.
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
            _OdbcIPDDB = OdbcConnIPD;
        }


        /// <summary>
        /// 取新增申報醫令資料(By groupby NhiCode and RealTreatDate)
        /// </summary>
        /// <param name="sZone"></param>
        /// <param name="VisitNo"></param>
        /// <param name="NhiCode"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public DataTable GetNewSumCareItemd(string sZone, string VisitNo, string NhiCode, string Type)
        {

            // Returns one row per treatment day for a single NhiCode in a visit, with
            // RealTreatDate and the summed ExecQty as TotQty. It counts only items whose AccountNo
            // is zero or negative, meaning not yet posted or reset by a reversal. An empty table
            // means the code has nothing to post, and TransferOutSpceiallyCare then skips that
            // code.
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT e.NhiCode,");
            // Style 111 formats TreatTime as a year/month/day string, and the cast turns it back
            // into a datetime at midnight. For example, a treatment at 14:30 lands in the group
            // for 00:00 of that day.
            _Sql.Command.Add("       cast( convert(char(10),c.TreatTime,111) as datetime) RealTreatDate,");
            _Sql.Command.Add("       sum(c.ExecQty) TotQty");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND a.VisitNo = @VisitNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
            // TranCode is compared as text. 'D' sorts above '2', so the first test alone would let
            // 'D' through, and the second test is what excludes it.
            _Sql.Command.Add("   AND b.TranCode  >='2'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType  >= 6000 ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            // Items that are already posted carry the positive AcntSeq stamped after their insert,
            // so they drop out here. Items restamped with a negated sequence come back into the
            // count.
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            // These five codes get a later TreatTime cut-off than every other code. NhiCode must
            // be passed in full, including its trailing letter, or it falls into the else branch.
            if (NhiCode == "47041C" || NhiCode == "47070B" || NhiCode == "53031C" || NhiCode == "57017B" || NhiCode == "57021C")
            {
                _Sql.Command.Add("   AND c.TreatTime >= '2010/6/21'");
            }
            else
            {
                _Sql.Command.Add("   AND c.TreatTime >= '2010/5/3'");
            }
            // With Type "I" the day's own treatments are left out, because the cut-off is today's
            // date at midnight. TransferOutSpceiallyCare passes "O", so today's items are
            // included.
            if (Type == "I")
            { 
                _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            }

            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            // Keeps only InPatient rows whose DischargeTime equals this exact placeholder value;
            // any other discharge time removes the whole visit from the result.
            _Sql.Command.Add("   AND d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
            // Picks the MedCodeSet row whose StartTime–EndTime window contains the order time. If
            // windows overlap for the same ItemCode, one item could join more than one MedCodeSet
            // row.
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND e.NhiCode = @NhiCode ");
            // The GROUP BY and ORDER BY repeat the day-truncating expression, so each group is one
            // code on one calendar day, returned in date order.
            _Sql.Command.Add(" GROUP BY e.NhiCode,cast( convert(char(10),c.TreatTime,111) as datetime)");
            _Sql.Command.Add(" ORDER BY e.NhiCode,cast( convert(char(10),c.TreatTime,111) as datetime)");
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
       
            _Sql.ParamByName("NhiCode").AsString = NhiCode;

        
            return _Sql.ExecuteQuery();

        }

        /// <summary>
        /// 取新增申報醫令資料(By groupby NhiCode and RealTreatDate)
        /// </summary>
        /// <param name="sZone"></param>
        /// <param name="VisitNo"></param>
        /// <param name="NhiCode"></param>
        /// <param name="RealTreatDate"></param>
        /// <returns></returns>
        public DataTable GetNewSumCareItemd(string sZone, string VisitNo, string NhiCode, DateTime RealTreatDate)
        {

            // Gives the same per-day total as the overload above, but for one day only and without
            // the TreatTime cut-offs or the today limit. TransferOutSpceiallyCare uses it to
            // recount a day after reversing that day's postings.
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT e.NhiCode,");
            _Sql.Command.Add("       cast( convert(char(10),c.TreatTime,111) as datetime) RealTreatDate,");
            _Sql.Command.Add("       sum(c.ExecQty) TotQty");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND a.VisitNo = @VisitNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND b.TranCode  >='2'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType  >= 6000 ");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            // @TreatDate is compared with the day-truncated TreatTime, so it must be a midnight
            // value, such as a RealTreatDate read back from a query; a value with a time part
            // matches nothing.
            _Sql.Command.Add("   AND cast( convert(char(10),c.TreatTime,111) as datetime) = @TreatDate ");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND e.NhiCode = @NhiCode ");
            _Sql.Command.Add(" GROUP BY e.NhiCode,cast( convert(char(10),c.TreatTime,111) as datetime)");
            _Sql.Command.Add(" ORDER BY e.NhiCode,cast( convert(char(10),c.TreatTime,111) as datetime)");
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("VisitNo").AsString = VisitNo;

            _Sql.ParamByName("NhiCode").AsString = NhiCode;


            _Sql.ParamByName("TreatDate").AsDateTime = RealTreatDate;


            return _Sql.ExecuteQuery();

        }

        /// <summary>
        /// 取新增申報醫令資料
        /// </summary>
        /// <param name="sZone"></param>
        /// <param name="VisitNo"></param>
        /// <param name="NhiCode"></param>
        /// <param name="RealTreatDate"></param>
        /// <returns></returns>
        public DataTable GetNewCareItemd(string sZone, string VisitNo, string NhiCode, DateTime RealTreatDate)
        {

            // Returns the item rows behind one code and one day, with every column that
            // GetOldMedItemd reads. Its filters match the day-limited GetNewSumCareItemd, so these
            // rows are the ones behind that total.
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT a.ChartNo,");
            _Sql.Command.Add("       b.VisitNo,");
            _Sql.Command.Add("       a.VisitDate AdmitTime,");
            _Sql.Command.Add("       a.VisitZone,");
            _Sql.Command.Add("       a.PtType,");
            _Sql.Command.Add("       b.OrderNo,");
            _Sql.Command.Add("       b.ExpandTime,");
            _Sql.Command.Add("       b.PreExecTime ,");
            _Sql.Command.Add("       c.ItemNo,");
            _Sql.Command.Add("       c.ItemCode,");
            _Sql.Command.Add("       e.OldCode,");
            _Sql.Command.Add("       e.NhiCode ,");
            _Sql.Command.Add("       e.SaleRate,");
            _Sql.Command.Add("       e.DoseUnit ,");
            _Sql.Command.Add("       e.ExpireHour,");
            _Sql.Command.Add("       c.SeqNo,");
            _Sql.Command.Add("       c.AccountNo ,");
            _Sql.Command.Add("       c.IsSelf ,");
            _Sql.Command.Add("       b.MedType,");
            // The code set's MedType is renamed DrugType so that it does not clash with the
            // order's MedType. GetOldMedItemd branches on the order's MedType.
            _Sql.Command.Add("       e.MedType as DrugType,");
            _Sql.Command.Add("       c.UsageNo,");
            _Sql.Command.Add("       c.WayNo ,");
            _Sql.Command.Add("       c.Dose,");
            _Sql.Command.Add("       c.TotQty ,");
            _Sql.Command.Add("       c.ExecQty ,");
            _Sql.Command.Add("       b.ExecLoc,");
            _Sql.Command.Add("       c.TreatTime ,");
            _Sql.Command.Add("       cast( convert(char(10),c.TreatTime,111) as datetime) RealTreatDate,");
            _Sql.Command.Add("       b.OrderUser,");
            _Sql.Command.Add("       b.VsDrNo ,");
            _Sql.Command.Add("       b.ExecUser,");
            _Sql.Command.Add("       c.TreatUser ,");
            _Sql.Command.Add("       c.UpdateUser ,");
            _Sql.Command.Add("       c.UpdateTime,");
            // WayNo1 is always 0 and Remark is always empty here. GetOldMedItemd passes WayNo1 to
            // GetBodyPosition for some hlpricecode prefixes and copies Remark otherwise.
            _Sql.Command.Add("       0 as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate ,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark ");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND a.VisitNo = @VisitNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND b.TranCode  >='2'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType  >= 6000 ");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND cast( convert(char(10),c.TreatTime,111) as datetime) = @TreatDate ");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND e.NhiCode = @NhiCode ");
            // Callers build the account row from Rows[0], so this order decides which item serves
            // as the template: the lowest ItemCode, then the earliest TreatTime.
            _Sql.Command.Add(" ORDER BY c.ItemCode,c.TreatTime,a.VisitZone,a.ChartNo,a.VisitDate,b.PreExecTime,c.UsageNo");
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("VisitNo").AsString = VisitNo;

            _Sql.ParamByName("NhiCode").AsString = NhiCode;

            
            _Sql.ParamByName("TreatDate").AsDateTime = RealTreatDate;


            return _Sql.ExecuteQuery();

        }


        /// <summary>
        /// 取新增申報醫令資料(By groupby NhiCode and RealTreatDate)
        /// </summary>
        /// <param name="sZone"></param>
        /// <param name="VisitNo"></param>
        /// <param name="AccountNo"></param>
        /// <returns></returns>
        public DataTable GetCencelSumCareItemd(string sZone, string VisitNo, int AccountNo)
        {

            // Totals per NhiCode and day all items stamped with exactly AccountNo. It has no
            // TranCode, MedType, TreatStatus, discharge or single-code filter, so one call covers
            // every code posted under that number.
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT e.NhiCode,");
            _Sql.Command.Add("       cast( convert(char(10),c.TreatTime,111) as datetime) RealTreatDate,");
            _Sql.Command.Add("       sum(c.ExecQty) TotQty");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
            _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
            // Only items still carrying this positive number match. Once they are restamped with a
            // negated sequence, a second call finds nothing.
            _Sql.Command.Add("   AND c.AccountNo =@AccountNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2010/5/3'");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            _Sql.Command.Add(" GROUP BY e.NhiCode,cast( convert(char(10),c.TreatTime,111) as datetime)");
            _Sql.Command.Add(" ORDER BY e.NhiCode,cast( convert(char(10),c.TreatTime,111) as datetime)");
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("AccountNo").AsInteger = AccountNo;


            return _Sql.ExecuteQuery();

        }

        /// <summary>
        /// 取Simple新增申報醫令資料
        /// </summary>
        /// <param name="sZone"></param>
        /// <param name="VisitNo"></param>
        /// <param name="AccountNo"></param>
        /// <returns></returns>
        public DataTable GetCencelCareItemd(string sZone, string VisitNo, int AccountNo)
        {

            // Lists every item stamped with AccountNo across all codes and days, with the columns
            // GetOldMedItemd reads. The statement has no ORDER BY, so the query does not fix which
            // item comes back as Rows[0].
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT a.ChartNo,");
            _Sql.Command.Add("       b.VisitNo,");
            _Sql.Command.Add("       a.VisitDate AdmitTime,");
            _Sql.Command.Add("       a.VisitZone,");
            _Sql.Command.Add("       a.PtType,");
            _Sql.Command.Add("       b.OrderNo,");
            _Sql.Command.Add("       b.ExpandTime,");
            _Sql.Command.Add("       b.PreExecTime ,");
            _Sql.Command.Add("       c.ItemNo,");
            _Sql.Command.Add("       c.ItemCode,");
            _Sql.Command.Add("       e.OldCode,");
            _Sql.Command.Add("       e.SaleRate,");
            _Sql.Command.Add("       e.DoseUnit ,");
            _Sql.Command.Add("       c.SeqNo,");
            _Sql.Command.Add("       c.AccountNo ,");
            _Sql.Command.Add("       c.IsSelf ,");
            _Sql.Command.Add("       b.MedType,");
            _Sql.Command.Add("       e.MedType as DrugType,");
            _Sql.Command.Add("       c.UsageNo,");
            _Sql.Command.Add("       c.WayNo  ,");
            _Sql.Command.Add("       c.Dose,");
            _Sql.Command.Add("       c.TotQty ,");
            _Sql.Command.Add("       c.ExecQty ,");
            _Sql.Command.Add("       b.ExecLoc,");
            _Sql.Command.Add("       c.TreatTime ,");
            _Sql.Command.Add("       cast( convert(char(10),c.TreatTime,111) as datetime) RealTreatDate,");
            _Sql.Command.Add("       b.OrderUser,");
            _Sql.Command.Add("       b.VsDrNo ,");
            _Sql.Command.Add("       b.ExecUser,");
            _Sql.Command.Add("       c.TreatUser ,");
            _Sql.Command.Add("       c.UpdateUser ,");
            _Sql.Command.Add("       c.UpdateTime,");
            _Sql.Command.Add("       0  as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate ,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark ");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
            _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND c.AccountNo =@AccountNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2010/5/3'");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");

            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("AccountNo").AsInteger = AccountNo;

            return _Sql.ExecuteQuery();

        }
        /// <summary>
        /// 傳入MedAcnt與Mprice的Datarow
        /// </summary>
        /// <param name="InpAcnt"></param>
        /// <param name="PtInp"></param>
        /// <param name="Mprice"></param>
        /// <param name="Dprice"></param>
        /// <param name="TotQty"></param>
        /// <returns></returns>
        public DataRow GetOldMedItemd(DataRow InpAcnt, DataRow PtInp, DataRow Mprice, DataRow Dprice, double TotQty)
        {

            // Builds one InpAcnt row from a care item (InpAcnt), the stay row (PtInp) and the
            // price rows (Mprice, Dprice), billing TotQty units. While building, it writes through
            // Account: it advances the stay's sequence, marks the reversed entry when AccountNo >
            // 0, and may set the stay's DrgCode. These writes happen even if the caller never
            // inserts the row.
            ObjectTable dtInpAcnt = new ObjectTable();

            // Uses the connection string given to this instance's constructor, not the OdbcIPDDB
            // argument that the Transfer methods receive.
            Account acc = new Account(this._OdbcIPDDB);


            dtInpAcnt.FieldByName("ItemNo").AsString = InpAcnt["ItemNo"].ToString().Trim();

            dtInpAcnt.FieldByName("SeqNo").AsInteger = Convert.ToInt32(InpAcnt["SeqNo"]);

            dtInpAcnt.FieldByName("OrderNo").AsString = InpAcnt["OrderNo"].ToString().Trim();

            dtInpAcnt.FieldByName("MedType").AsString = InpAcnt["MedType"].ToString().Trim();

            dtInpAcnt.FieldByName("ItemCode").AsString = InpAcnt["ItemCode"].ToString().Trim();

            dtInpAcnt.FieldByName("DoseUnit").AsString = InpAcnt["DoseUnit"].ToString().Trim();

            dtInpAcnt.FieldByName("DrugType").AsString = InpAcnt["DrugType"].ToString().Trim();

            dtInpAcnt.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();

            // Dates in this row are stored as ToShortDateString text, which follows the current
            // culture. A null AdmitTime falls back to a fixed early date instead of throwing.
            dtInpAcnt.FieldByName("CkInDate").AsString = DbConvert.ToDateTime(InpAcnt["AdmitTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

            dtInpAcnt.FieldByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();

            int iAcntseq = 0;
            iAcntseq = acc.GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"]);
            // Sequences are kept above 501. If GetMaxAcntSeq returns 3, the row gets 504; if it
            // returns 600, the row keeps 600.
            if (iAcntseq <= 501)
            {
                dtInpAcnt.FieldByName("Acntseq").AsInteger = iAcntseq + 501;
            }
            else
            {
                dtInpAcnt.FieldByName("Acntseq").AsInteger = iAcntseq;
            }

            // UpdatePtInp receives iAcntseq + 1, so for the examples above it gets 4 or 601.
            int UpdPtInp = acc.UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], iAcntseq + 1);

            dtInpAcnt.FieldByName("StartUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            // For MedType 1410–1499 with UsageNo 9001 or 8001, the end date takes ExpandTime;
            // every other case takes TreatTime.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                //藥品-產合品，因發藥的緣故，改UseDate=ExpandTime
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                {
                    dtInpAcnt.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    dtInpAcnt.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                dtInpAcnt.FieldByName("EndUseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

            }

            String sPriceCode = Mprice["PriceCode"].ToString().Trim();
            // dAmt stays 1, so it does not change any of the amount formulas below.
            double dAmt = 1; // 費用
            dtInpAcnt.FieldByName("PriceCode").AsString = sPriceCode;
            dtInpAcnt.FieldByName("PriceCode2").AsString = Mprice["PriceCode2"].ToString().Trim();
            dtInpAcnt.FieldByName("PriceType").AsString = Mprice["PriceType"].ToString().Trim();
            dtInpAcnt.FieldByName("AcntNo").AsString = Mprice["AcntNo"].ToString().Trim();

            // AutoUse or OrdUse
            if (Convert.ToInt32(InpAcnt["MedType"]) < 2000)
            {
                // Below 2000, UseDate comes from ExpandTime for 1410–1499 and from TreatTime
                // otherwise. Rows from GetNewCareItemd have MedType >= 6000, so they always take
                // the RealTreatDate branch.
                if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
                {
                    dtInpAcnt.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

                }
                else
                {
                    dtInpAcnt.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                // RealTreatDate is the day-truncated TreatTime, so UseDate names the same day as
                // the group. GetPriceUseTqty and SelectInpAcnt later look up entries by this
                // UseDate.
                dtInpAcnt.FieldByName("UseDate").AsString = DbConvert.ToDateTime(InpAcnt["RealTreatDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

            }

            // Convert.ToString on DBNull.Value returns an empty string, so this field and the
            // other fields set the same way get "" rather than a database null.
            dtInpAcnt.FieldByName("IsCopy").AsString = Convert.ToString(System.DBNull.Value).Trim();

            // A positive AccountNo means the item was already posted, as with rows from
            // GetCencelCareItemd. The new row then records that number as the entry it reverses.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                dtInpAcnt.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(Convert.ToInt32(InpAcnt["AccountNo"])).Trim();
                // Marks the original entry (AccountNo) as rolled back by this new sequence, the
                // Acntseq set above.
                int UpdInpAcnt = acc.UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Convert.ToInt32(InpAcnt["AccountNo"]), dtInpAcnt.FieldByName("Acntseq").AsInteger);
                
            }
            else
            {
                dtInpAcnt.FieldByName("RollBackAcntSeq").AsString = Convert.ToString(System.DBNull.Value).Trim();

            }


            dtInpAcnt.FieldByName("GroupSeq").AsString = Convert.ToString(System.DBNull.Value).Trim();

            String sIsCharge = "";

            // Items with a non-negative SeqNo are charged. For a negative SeqNo, the item is
            // charged only when GetMedMaterial returns the text "False".
            if (Convert.ToInt32(InpAcnt["SeqNo"]) >= 0)
            {
                dtInpAcnt.FieldByName("IsCharge").AsString = "Y";
                sIsCharge = "Y";

            }
            else
            {
                if (acc.GetMedMaterial(InpAcnt["ExecLoc"], acc.GetMedItem1(InpAcnt["OrderNo"], InpAcnt["SeqNo"]), InpAcnt["ItemCode"]) == "False")
                {
                    dtInpAcnt.FieldByName("IsCharge").AsString = "Y";
                    sIsCharge = "Y";
                }
                else
                {
                    dtInpAcnt.FieldByName("IsCharge").AsString = "N";
                    sIsCharge = "N";
                }

            }

            // IsSelf & IsCharge
            if (PtInp["PtType"].ToString().Trim() == "1")
            {
                // PtType "1" overrides the decision above: IsSelf is cleared and the item is
                // always charged.
                dtInpAcnt.FieldByName("IsSelf").AsString = Convert.ToString(System.DBNull.Value).Trim();
                dtInpAcnt.FieldByName("IsCharge").AsString = "Y";
                sIsCharge = "Y";
            }
            else
            {
                // 是否自費醫令
                if (InpAcnt["IsSelf"].ToString().Trim() == "False")
                { // 不是自費項目
                    // For an item that is not self-paid, IsSelf comes from Dprice. A "Y" there
                    // forces a charge; otherwise the earlier IsCharge decision stands.
                    dtInpAcnt.FieldByName("IsSelf").AsString = Dprice["IsSelf"].ToString().Trim();

                    if (Dprice["IsSelf"].ToString().Trim() == "Y")
                    {
                        dtInpAcnt.FieldByName("IsCharge").AsString = "Y";
                        sIsCharge = "Y";
                    }

                }
                else
                {
                    // 自費項目
                    dtInpAcnt.FieldByName("IsSelf").AsString = Convert.ToString(System.DBNull.Value).Trim();
                    // For a self-paid item, IsSelf is cleared and the item is always charged.
                    dtInpAcnt.FieldByName("IsCharge").AsString = "Y";
                    sIsCharge = "Y";
                }

            }



            // Only UsageNo "9595" sets IsEmg to "Y".
            if (InpAcnt["UsageNo"].ToString().Trim() == "9595")
            {
                dtInpAcnt.FieldByName("IsEmg").AsString = "Y";
            }
            else
            {
                dtInpAcnt.FieldByName("IsEmg").AsString = "N";
            }

         
            // Amt * TotQty ==> OrigAmt
            double iTotQty = TotQty;
            double iDose = Convert.ToDouble(InpAcnt["Dose"]);

            


            // OrigAmt = Amt × 1 × TotQty + AddAmt, negated for a reversal. For example, Amt 200,
            // TotQty 3 and AddAmt 10 give 610, or −610 when AccountNo > 0.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                // AddAmt is converted to an int before it is added, so a fractional AddAmt is
                // rounded to the nearest even integer.
                dtInpAcnt.FieldByName("OrigAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dAmt) * Convert.ToDecimal(iTotQty) + Convert.ToInt32(Dprice["AddAmt"]);
                
            }
            else
            {
                dtInpAcnt.FieldByName("OrigAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dAmt) * Convert.ToDecimal(iTotQty) + Convert.ToInt32(Dprice["AddAmt"])) * -1;

            }

             // Runs after the amount is set, so an uncharged item always ends with OrigAmt "0",
             // whatever its sign.
             if (sIsCharge == "N")
            {
                dtInpAcnt.FieldByName("OrigAmt").AsString = "0";
            }


            int iAddRate = 0;


             // The age at TreatTime, in days and in months, feeds GetAddRate. With no birthday,
             // the fixed values 7320 and 240 are passed instead.
             if (PtInp["Birthday"].ToString().Trim() != "")
             {
                 TimeSpan birthTimeSpan = Convert.ToDateTime(InpAcnt["TreatTime"]).Subtract(Convert.ToDateTime(PtInp["Birthday"]));
                 int iDays = birthTimeSpan.Days;
                 int iMonth = acc.GetDiffMonth(Convert.ToDateTime(PtInp["Birthday"]), Convert.ToDateTime(InpAcnt["TreatTime"]));
                 iAddRate = acc.GetAddRate(Mprice, Dprice, InpAcnt, iDays, iMonth);
             }
             else
             {
                 iAddRate = acc.GetAddRate(Mprice, Dprice, InpAcnt, 7320, 240);
             }
            
           

            dtInpAcnt.FieldByName("AddRate").AsInteger = iAddRate;
            // DiscountRate is always "100"; no discount step is applied here.
            dtInpAcnt.FieldByName("DiscountRate").AsString = "100";




            // RealAmt = Amt × TotQty × AddRate / 100 + AddAmt. The "* 100 / 100" leaves a decimal
            // value unchanged. For example, Amt 200, TotQty 3, AddRate 120 and AddAmt 10 give 730,
            // or −730 when reversing.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                dtInpAcnt.FieldByName("RealAmt").AsDecimal = Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dAmt) * Convert.ToDecimal(iTotQty) * Convert.ToDecimal(iAddRate) / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"]);
             
            }
            else
            {
                dtInpAcnt.FieldByName("RealAmt").AsDecimal = (Convert.ToDecimal(Dprice["Amt"]) * Convert.ToDecimal(dAmt) * Convert.ToDecimal(iTotQty) * Convert.ToDecimal(iAddRate) / 100 * 100 / 100 + Convert.ToInt32(Dprice["AddAmt"])) * -1;

            }



            if (sIsCharge == "N")
            {
                dtInpAcnt.FieldByName("RealAmt").AsString = "0";
            }
          

            dtInpAcnt.FieldByName("HasPayOrAr").AsString = Convert.ToString(System.DBNull.Value).Trim();
            // Method comes from GetMedWay (MedType, WayNo) passed through GetMedMethod, and
            // RuleUse from GetMedUsage passed through GetMedUse. A null result becomes an empty
            // string.
            dtInpAcnt.FieldByName("Method").AsString = DbConvert.ToString(acc.GetMedMethod(acc.GetMedWay(InpAcnt["MedType"], InpAcnt["WayNo"])), ""); // 處置方法
            dtInpAcnt.FieldByName("RuleUse").AsString = DbConvert.ToString(acc.GetMedUse(acc.GetMedUsage(InpAcnt["MedType"], InpAcnt["UsageNo"])), "");  //指示
            dtInpAcnt.FieldByName("NonRuleUse").AsString = Convert.ToString(System.DBNull.Value).Trim();
            dtInpAcnt.FieldByName("ExecMunite").AsString = Convert.ToString(System.DBNull.Value).Trim();
            // StartDateTime and EndDateTime follow the same ExpandTime/TreatTime rules as
            // StartUseDate and EndUseDate above.
            dtInpAcnt.FieldByName("StartDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                //藥品-產合品，因發藥的緣故，改DateTime=ExpandTime
                if (InpAcnt["UsageNo"].ToString().Trim() == "9001" || InpAcnt["UsageNo"].ToString().Trim() == "8001")
                {
                    dtInpAcnt.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
                else
                {
                    dtInpAcnt.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                }
            }
            else
            {
                dtInpAcnt.FieldByName("EndDateTime").AsString = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01")).ToShortDateString();

            }

            dtInpAcnt.FieldByName("SendPath").AsString = Convert.ToString(System.DBNull.Value).Trim();


            


            // Qty and TQty equal TotQty for a new posting and −TotQty for a reversal. For example,
            // 1 becomes −1.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                dtInpAcnt.FieldByName("Qty").AsDecimal = Convert.ToDecimal(iTotQty);
              
            }
            else
            {
                dtInpAcnt.FieldByName("Qty").AsDecimal = Convert.ToDecimal((iTotQty) * (-1));

            }


            dtInpAcnt.FieldByName("QtyNumerator").AsString = Convert.ToString(System.DBNull.Value).Trim();
            dtInpAcnt.FieldByName("QtyDenominator").AsString = Convert.ToString(System.DBNull.Value).Trim();

            if (Convert.ToInt32(InpAcnt["AccountNo"]) <= 0)
            {
                dtInpAcnt.FieldByName("TQty").AsDecimal = Convert.ToDecimal(iTotQty);
               
            }
            else
            {
                dtInpAcnt.FieldByName("TQty").AsDecimal = Convert.ToDecimal((iTotQty) * (-1));


            }


            string sStockCode;



            // This first StockCode is always replaced by the block below, which sets StockCode on
            // every path.
            if (InpAcnt["ExecLoc"] == null || String.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
            {
                dtInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
            }
            else
            {
                sStockCode = acc.GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);

                if (String.IsNullOrEmpty(sStockCode))
                {
                    dtInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    dtInpAcnt.FieldByName("StockCode").AsString = sStockCode;
                }

            }

            // Final precedence: the InvLoc stock code when InvLoc is set. If InvLoc is set but its
            // lookup returns empty, PtInp Ns is used without trying ExecLoc. With no InvLoc, the
            // ExecLoc stock code is used, and failing that, PtInp Ns. Empty, null and "0" all
            // count as unset.
            if (InpAcnt["InvLoc"] == null || String.IsNullOrEmpty(InpAcnt["InvLoc"].ToString()) || InpAcnt["InvLoc"].ToString().Trim() == "0")
            {

                if (InpAcnt["ExecLoc"] == null || String.IsNullOrEmpty(InpAcnt["ExecLoc"].ToString()) || InpAcnt["ExecLoc"].ToString().Trim() == "0")
                {
                    dtInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    sStockCode = acc.GetStockCode(InpAcnt["ExecLoc"], InpAcnt["VisitZone"]);

                    if (String.IsNullOrEmpty(sStockCode))
                    {
                        dtInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                    }
                    else
                    {
                        dtInpAcnt.FieldByName("StockCode").AsString = sStockCode;
                    }

                }


            }
            else
            {
                sStockCode = acc.GetStockCode(InpAcnt["InvLoc"], InpAcnt["VisitZone"]);

                if (String.IsNullOrEmpty(sStockCode))
                {
                    dtInpAcnt.FieldByName("StockCode").AsString = PtInp["Ns"].ToString().Trim();
                }
                else
                {
                    dtInpAcnt.FieldByName("StockCode").AsString = sStockCode;
                }

            }


            // MedType 1410–1499 always ends with StockCode "A34010", overriding the locations
            // above.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                dtInpAcnt.FieldByName("StockCode").AsString = "A34010";
            }


            dtInpAcnt.FieldByName("IsAllPay").AsString = Convert.ToString(System.DBNull.Value).Trim();

            // The ordering employee wins when GetDrDegree returns "VS". Otherwise the code uses
            // PtInp VsDrcode1 when VsDrNo is "0", or the employee behind VsDrNo.
            string sDoctorCode = "0";
            if (InpAcnt["VsDrNo"].ToString().Trim() == "0")
            {
                if (acc.GetDrDegree(acc.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    dtInpAcnt.FieldByName("DoctorCode").AsString = acc.GetEmployee(InpAcnt["OrderUser"]);
                    sDoctorCode = acc.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    dtInpAcnt.FieldByName("DoctorCode").AsString = PtInp["VsDrcode1"].ToString().Trim();
                    sDoctorCode = PtInp["VsDrcode1"].ToString().Trim();
                }
            }
            else
            {
                if (acc.GetDrDegree(acc.GetEmployee(InpAcnt["OrderUser"])) == "VS")
                {
                    dtInpAcnt.FieldByName("DoctorCode").AsString = acc.GetEmployee(InpAcnt["OrderUser"]);
                    sDoctorCode = acc.GetEmployee(InpAcnt["OrderUser"]);
                }
                else
                {
                    dtInpAcnt.FieldByName("DoctorCode").AsString = acc.GetEmployee(InpAcnt["VsDrNo"]);
                    sDoctorCode = acc.GetEmployee(InpAcnt["VsDrNo"]);
                }
            }

            // Performer is always the same code chosen for DoctorCode.
            dtInpAcnt.FieldByName("Performer").AsString = sDoctorCode;



            dtInpAcnt.FieldByName("PerformTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            // Rows built here always carry the clerk text "SYS6".
            dtInpAcnt.FieldByName("ModifiedClerk").AsString = "SYS6";

            // ModifiedTime is overwritten in steps. For a reversal it is the current time.
            // Otherwise it is UpdateTime when PreAccountDate is null or not later than UpdateTime,
            // and PreAccountDate in the remaining case. This first value is always replaced by one
            // of those.
            if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
            {
                dtInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["ExpandTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }
            else
            {
                dtInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["TreatTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            if (DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) != Convert.ToDateTime("2999/12/31"))
            {
                dtInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // A null PreAccountDate reads as the 2999/12/31 placeholder, as in the other checks.
            if (DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00")) >= DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) || DbConvert.ToDateTime(InpAcnt["PreAccountDate"], Convert.ToDateTime("2999/12/31")) == Convert.ToDateTime("2999/12/31"))
            {
                dtInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(InpAcnt["UpdateTime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            // Reversal rows are stamped with the current time, ignoring the item's own times.
            if (Convert.ToInt32(InpAcnt["AccountNo"]) > 0)
            {
                dtInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(System.DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));
            }

            dtInpAcnt.FieldByName("CashClerk").AsString = Convert.ToString(System.DBNull.Value).Trim();
            dtInpAcnt.FieldByName("CashAmt").AsString = Convert.ToString(System.DBNull.Value).Trim();

            // At most five characters are compared. "330671" is compared as "33067" and matches; a
            // four-character code such as "3306" compares only four characters and can never
            // match.
            int hlPriceCodeLength = Dprice["hlpricecode"].ToString().Trim().Length;
            if (hlPriceCodeLength >= 5)
            {
                hlPriceCodeLength = 5;
            }

            if (Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33067" || Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33068" || Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33069" || Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33070" || Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33071" || Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33072" || Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33084" || Dprice["hlpricecode"].ToString().Trim().Substring(0, hlPriceCodeLength) == "33085")
            {
                // For the eight listed prefixes, Remark comes from GetBodyPosition with WayNo1,
                // which both item queries supply as 0.
                dtInpAcnt.FieldByName("Remark").AsString = acc.GetBodyPosition(InpAcnt["WayNo1"]);
            }
            else
            {
                dtInpAcnt.FieldByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]).Trim();
            }

            dtInpAcnt.FieldByName("BillNo").AsString = Convert.ToString(System.DBNull.Value).Trim();

            // When GetDivision returns "00" for the ordering user, both division fields fall back
            // to the stay's Division.
            if (acc.GetDivision(InpAcnt["OrderUser"]) == "00")
            {
                dtInpAcnt.FieldByName("MainDiv").AsString = PtInp["Division"].ToString().Trim();
                dtInpAcnt.FieldByName("Divcode").AsString = PtInp["Division"].ToString().Trim();
            }
            else
            {
                dtInpAcnt.FieldByName("MainDiv").AsString = acc.GetDivision(InpAcnt["OrderUser"]);
                dtInpAcnt.FieldByName("Divcode").AsString = acc.GetDivision(InpAcnt["OrderUser"]);
            }
            // CreateTime is the time the row is built, not the time the item was treated.
            dtInpAcnt.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));
            dtInpAcnt.FieldByName("ProcessSystem").AsString = Convert.ToString(System.DBNull.Value).Trim();
            dtInpAcnt.FieldByName("AvisoDate").AsString = Convert.ToString(System.DBNull.Value).Trim();

            int UptPtin;

            // A stay's DrgCode is filled only when it is still empty and the price row has an
            // inpdrgcode; an existing code is never replaced here.
            if (PtInp["DrgCode"].ToString().Trim() == "")
            {
                if (Mprice["inpdrgcode"].ToString().Trim() != "")
                {
                    UptPtin = acc.UpdatePtInpDrgCode(InpAcnt["ChartNo"], InpAcnt["AdmitTime"], PtInp["DuplicateNo"], Mprice["inpdrgcode"].ToString().Trim());

                }
            }





            // Returns the first row of the ObjectTable's DataTable, which holds every field set
            // above; the caller inserts it through Account.InsertInpAcnt.
            return dtInpAcnt.DataTable.Rows[0];



        }

        ///<summary>
        ///投藥期間醫令給付狀態檔 Dstatus
        ///</summary>
        public int InsertDstatud(DataRow Dstatud)
        {

            // Inserts one Dstatud row from a row shaped like GetOldMedItemd's output, read by
            // column names such as StockCode, DoctorCode, StartDateTime and EndDateTime. SheetType
            // is always "C" and SheetNo takes the VisitNo column.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("INSERT INTO Dstatud");
            _OdbcIPD.Command.Add("( SheetType,");//-資料來源
            _OdbcIPD.Command.Add("  SheetNo,");//-資料來源申請單編號
            _OdbcIPD.Command.Add("  CreateTime,");//-申請單,時間
            _OdbcIPD.Command.Add("  ChartNo,");//-病歷號
            _OdbcIPD.Command.Add("  CkInDate,");//-住院日
            _OdbcIPD.Command.Add("  DuplicateNo,");//-重複住院號
            _OdbcIPD.Command.Add("  AcntSeq,");//-費用流水號
            _OdbcIPD.Command.Add("  UdCreateTime,");//-費用,時間
            _OdbcIPD.Command.Add("  PriceCode,");//-費用代碼
            _OdbcIPD.Command.Add("  PriceCode2,");//-費用代碼
            _OdbcIPD.Command.Add("  PriceType,");//-費用類別

            _OdbcIPD.Command.Add("  AcntNo,");//-科目代碼
            _OdbcIPD.Command.Add("  GroupSeq,");//-費用彙總
            _OdbcIPD.Command.Add("  IsCharge,");//-計費註記
            _OdbcIPD.Command.Add("  StartTime,");//-毒藥品使用開始時間
            _OdbcIPD.Command.Add("  EndTime,");//-毒藥品使用結束時間
            _OdbcIPD.Command.Add("  IsSelf,");//-自費註記
            _OdbcIPD.Command.Add("  IsEmg,");//-急診註記
            _OdbcIPD.Command.Add("  Method,");//-給藥方法
            _OdbcIPD.Command.Add("  RuleUse,");//-法規使用說明
            _OdbcIPD.Command.Add("  NonRuleUse,");//-非法規使用說明
            _OdbcIPD.Command.Add("  SendPath,");//-傳送途徑
            _OdbcIPD.Command.Add("  Qty,");//-數量
            _OdbcIPD.Command.Add("  QtyNumerator,");//-給藥量-分子
            _OdbcIPD.Command.Add("  QtyDenominator,");//-給藥量-分母
            _OdbcIPD.Command.Add("  TQty,");//-併入點數的數量
            _OdbcIPD.Command.Add("  RealTQty,");//-實際併入點數的數量
            _OdbcIPD.Command.Add("  Stock,");//-執行藥庫
            _OdbcIPD.Command.Add("  DrCode,");//-執行醫師代碼
            _OdbcIPD.Command.Add("  Remark,");//-費用備註
            _OdbcIPD.Command.Add("  ModifiedClerk,");//-修改人
            _OdbcIPD.Command.Add("  ModifiedTime)");//---修改時間
            _OdbcIPD.Command.Add(" VALUES ");
            _OdbcIPD.Command.Add("( ?,");//-資料來源
            _OdbcIPD.Command.Add("  ?,");//-資料來源申請單編號
            _OdbcIPD.Command.Add("  ?,");//-申請單,時間
            _OdbcIPD.Command.Add("  ?,");//-病歷號
            _OdbcIPD.Command.Add("  ?,");//-住院日
            _OdbcIPD.Command.Add("  ?,");//-重複住院號
            _OdbcIPD.Command.Add("  ?,");//-費用流水號
            _OdbcIPD.Command.Add("  ?,");//-費用,時間
            _OdbcIPD.Command.Add("  ?,");//-費用代碼
            _OdbcIPD.Command.Add("  ?,");//-費用代碼
            _OdbcIPD.Command.Add("  ?,");//-費用類別

            _OdbcIPD.Command.Add("  ?,");//-科目代碼
            _OdbcIPD.Command.Add("  ?,");//-費用彙總
            _OdbcIPD.Command.Add("  ?,");//-計費註記
            _OdbcIPD.Command.Add("  ?,");//-毒藥品使用開始時間
            _OdbcIPD.Command.Add("  ?,");//-毒藥品使用結束時間
            _OdbcIPD.Command.Add("  ?,");//-自費註記
            _OdbcIPD.Command.Add("  ?,");//-急診註記
            _OdbcIPD.Command.Add("  ?,");//-給藥方法
            _OdbcIPD.Command.Add("  ?,");//-法規使用說明
            _OdbcIPD.Command.Add("  ?,");//-非法規使用說明
            _OdbcIPD.Command.Add("  ?,");//-傳送途徑
            _OdbcIPD.Command.Add("  ?,");//-數量
            _OdbcIPD.Command.Add("  ?,");//-給藥量-分子
            _OdbcIPD.Command.Add("  ?,");//-給藥量-分母
            _OdbcIPD.Command.Add("  ?,");//-併入點數的數量
            _OdbcIPD.Command.Add("  ?,");//-實際併入點數的數量
            _OdbcIPD.Command.Add("  ?,");//-執行藥庫
            _OdbcIPD.Command.Add("  ?,");//-執行醫師代碼
            _OdbcIPD.Command.Add("  ?,");//-費用備註
            _OdbcIPD.Command.Add("  ?,");//-修改人
            _OdbcIPD.Command.Add("  ?)");//---修改時間

            // The ParamByName calls follow the same order as the ? markers. ODBC binds markers by
            // position, so adding or moving a column means changing all three lists together.
            _OdbcIPD.ParamByName("SheetType").AsString = "C";//-資料來源
            _OdbcIPD.ParamByName("SheetNo").AsString = Convert.ToString(Dstatud["VisitNo"]);//-資料來源申請單編號
            // Convert.ToDateTime throws on DBNull, so CreateTime, CkInDate, UdCreateTime,
            // StartDateTime, EndDateTime and ModifiedTime must all be present; a missing one ends
            // the call with an exception instead of a null.
            _OdbcIPD.ParamByName("CreateTime").AsDateTime = Convert.ToDateTime(Dstatud["CreateTime"]);//-申請單,時間
            _OdbcIPD.ParamByName("ChartNo").AsString = Convert.ToString(Dstatud["ChartNo"]);//-病歷號
            _OdbcIPD.ParamByName("CkInDate").AsDateTime = Convert.ToDateTime(Dstatud["CkInDate"].ToString());//-住院日
            _OdbcIPD.ParamByName("DuplicateNo").AsString = Convert.ToString(Dstatud["DuplicateNo"]);//-重複住院號
            _OdbcIPD.ParamByName("AcntSeq").AsString = Convert.ToString(Dstatud["AcntSeq"]);//-費用流水號
            _OdbcIPD.ParamByName("UdCreateTime").AsDateTime = Convert.ToDateTime(Dstatud["UdCreateTime"]);//-費用,時間
            _OdbcIPD.ParamByName("PriceCode").AsString = Convert.ToString(Dstatud["PriceCode"]);//-費用代碼
            _OdbcIPD.ParamByName("PriceCode2").AsString = Convert.ToString(Dstatud["PriceCode2"]);//-費用代碼
            _OdbcIPD.ParamByName("PriceType").AsString = Convert.ToString(Dstatud["PriceType"]);//-費用類別

            _OdbcIPD.ParamByName("AcntNo").AsString = Convert.ToString(Dstatud["AcntNo"]);//-科目代碼
            _OdbcIPD.ParamByName("GroupSeq").AsString = Convert.ToString(Dstatud["GroupSeq"]);//-費用彙總
            _OdbcIPD.ParamByName("IsCharge").AsString = Convert.ToString(Dstatud["IsCharge"]);//-計費註記
            _OdbcIPD.ParamByName("StartTime").AsDateTime = Convert.ToDateTime(Dstatud["StartDateTime"]);//-毒藥品使用開始時間
            _OdbcIPD.ParamByName("EndTime").AsDateTime = Convert.ToDateTime(Dstatud["EndDateTime"]);//-毒藥品使用結束時間
            _OdbcIPD.ParamByName("IsSelf").AsString = Convert.ToString(Dstatud["IsSelf"]);//-自費註記
            _OdbcIPD.ParamByName("IsEmg").AsString = Convert.ToString(Dstatud["IsEmg"]);//-急診註記
            _OdbcIPD.ParamByName("Method").AsString = Convert.ToString(Dstatud["Method"]);//-給藥方法
            _OdbcIPD.ParamByName("RuleUse").AsString = Convert.ToString(Dstatud["RuleUse"]);//-法規使用說明
            _OdbcIPD.ParamByName("NonRuleUse").AsString = Convert.ToString(Dstatud["NonRuleUse"]);//-非法規使用說明
            _OdbcIPD.ParamByName("SendPath").AsString = Convert.ToString(Dstatud["SendPath"]);//-傳送途徑
            // The quantities are bound as text, so Qty −1 is sent as "-1" and the database does
            // the conversion.
            _OdbcIPD.ParamByName("Qty").AsString = Convert.ToString(Dstatud["Qty"]);//-數量
            _OdbcIPD.ParamByName("QtyNumerator").AsString = Convert.ToString(Dstatud["QtyNumerator"]);//-給藥量-分子
            _OdbcIPD.ParamByName("QtyDenominator").AsString = Convert.ToString(Dstatud["QtyDenominator"]);//-給藥量-分母
            _OdbcIPD.ParamByName("TQty").AsString = Convert.ToString(Dstatud["TQty"]);//-併入點數的數量
            _OdbcIPD.ParamByName("RealTQty").AsString = Convert.ToString(Dstatud["RealTQty"]);//-實際併入點數的數量
            _OdbcIPD.ParamByName("Stock").AsString = Convert.ToString(Dstatud["StockCode"]);//-執行藥庫
            _OdbcIPD.ParamByName("DrCode").AsString = Convert.ToString(Dstatud["DoctorCode"]);//-執行醫師代碼
            _OdbcIPD.ParamByName("Remark").AsString = Convert.ToString(Dstatud["Remark"]);//-費用備註
            _OdbcIPD.ParamByName("ModifiedClerk").AsString = Convert.ToString(Dstatud["ModifiedClerk"]);//-修改人
            _OdbcIPD.ParamByName("ModifiedTime").AsDateTime = Convert.ToDateTime(Dstatud["ModifiedTime"]);//-修改時間



            return _OdbcIPD.ExecuteNonQuery();


        }

        /// <summary>
        /// Returns the day's total TQty already billed under this price code or its paired code,
        /// counting only entries that are not rolled back. The pairing lets the base code and the
        /// bulk code block each other on the same day. Codes outside the listed pairs match any
        /// price code on that day. When no rows match, the SUM is null and 0 is returned; a failed
        /// query is thrown to the caller, so the day is not taken as unbilled.
        /// </summary>
        public double GetPriceUseTqty(DataRow PtInp, object UseDate1, object PriceCode)
        {

            try
            {

                _OdbcIPD.Command.Clear();

                _OdbcIPD.Command.Add("SELECT Sum(Tqty)  TotQty ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND UseDate = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null  ");

                // These pairs mirror ChangePriceCode: 57003/57004, 57019/57020, 57027/57025,
                // 47037/47038, 53031/87417, 47041/47042, 47070/47071, 57017/57018 and 57021/57022.
                // Either code of a pair therefore finds the other's quantity on the same day.
                if (PriceCode.ToString().Trim() == "57003" || PriceCode.ToString().Trim() == "57004")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('57003','57004')  ");
                }
                else if (PriceCode.ToString().Trim() == "47037" || PriceCode.ToString().Trim() == "47038")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('47037','47038')  ");
                }
                else if (PriceCode.ToString().Trim() == "57019" || PriceCode.ToString().Trim() == "57020")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('57019','57020')  ");
                }
                else if (PriceCode.ToString().Trim() == "57027" || PriceCode.ToString().Trim() == "57025")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('57027','57025')  ");
                }
                else if (PriceCode.ToString().Trim() == "53031" || PriceCode.ToString().Trim() == "87417")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('53031','87417')  ");
                }
                else if (PriceCode.ToString().Trim() == "47041" || PriceCode.ToString().Trim() == "47042")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('47041','47042')  ");
                }
                else if (PriceCode.ToString().Trim() == "47070" || PriceCode.ToString().Trim() == "47071")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('47070','47071')  ");
                }
                else if (PriceCode.ToString().Trim() == "57017" || PriceCode.ToString().Trim() == "57018")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('57017','57018')  ");
                }
                else if (PriceCode.ToString().Trim() == "57021" || PriceCode.ToString().Trim() == "57022")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('57021','57022')  ");
                }


                // Parameters are set in the order of their markers. No PriceCode marker is added,
                // since the code filter is written as literals.
                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                // UseDate1 is turned into text, parsed back and sent as a short date string. It
                // must round-trip in the current culture or the fixed fallback date is used.
                _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();


                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                // A SUM without GROUP BY always returns exactly one row, so Rows[0] exists even
                // when nothing matches.
                return DbConvert.ToDouble(dtTemp.Rows[0]["TotQty"], 0);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// For 57003/57004, this sums the day's entries under the other listed codes instead. A
        /// non-zero result means another of those codes was already billed that day, and the caller
        /// skips posting. Other codes check only themselves. An empty sum returns 0; a failed query
        /// is thrown to the caller.
        /// </summary>
        public double GetPriceNoUseTqty(DataRow PtInp, object UseDate1, object PriceCode)
        {

            try
            {

                _OdbcIPD.Command.Clear();

                _OdbcIPD.Command.Add("SELECT Sum(Tqty)  TotQty ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND UseDate = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null  ");

                // For 57003 or 57004 the check looks only at the day's 57019, 57020, 57001 and
                // 57023 entries, not at the code itself.
                if (PriceCode.ToString().Trim() == "57003" || PriceCode.ToString().Trim() == "57004")
                {
                    _OdbcIPD.Command.Add("   AND PriceCode in ('57019','57020','57001','57023')  ");
                }
                else
                {
                    // The PriceCode marker is added only for other codes, and its parameter is set
                    // under the opposite test below. The two conditions must stay matched, or the
                    // marker count and the bound values disagree.
                    _OdbcIPD.Command.Add("   AND PriceCode = ?  ");
                }


                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

                if (PriceCode.ToString().Trim() != "57003" && PriceCode.ToString().Trim() != "57004")
                {
                    _OdbcIPD.ParamByName("PriceCode").AsString = PriceCode.ToString().Trim();
                }

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                return DbConvert.ToDouble(dtTemp.Rows[0]["TotQty"], 0);
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// Returns the stay's InpAcnt entries with the built row's exact PriceCode and UseDate and
        /// no RollbackAcntSeq. TransferOutSpceiallyCare reverses each one through GetInpAcnt. The
        /// match is on the exact code, unlike the paired codes in GetPriceUseTqty.
        /// </summary>
        public DataTable SelectInpAcnt(DataRow InpAcnt)
        {

            _OdbcIPD.Command.Clear();

            _OdbcIPD.Command.Add("SELECT  ChartNo,");
            _OdbcIPD.Command.Add("        CkInDate,");
            _OdbcIPD.Command.Add("        DuplicateNo,");
            _OdbcIPD.Command.Add("        AcntSeq,");
            _OdbcIPD.Command.Add("        StartUseDate,");
            _OdbcIPD.Command.Add("        EndUseDate,");
            _OdbcIPD.Command.Add("        PriceCode,");
            _OdbcIPD.Command.Add("        PriceCode2,");
            _OdbcIPD.Command.Add("        PriceType,");
            _OdbcIPD.Command.Add("        AcntNo ,");
            _OdbcIPD.Command.Add("        UseDate ,");
            _OdbcIPD.Command.Add("        IsCopy ,");
            _OdbcIPD.Command.Add("        RollbackAcntSeq ,");
            _OdbcIPD.Command.Add("        GroupSeq ,");
            _OdbcIPD.Command.Add("        IsCharge ,");
            _OdbcIPD.Command.Add("        IsSelf ,");
            _OdbcIPD.Command.Add("        IsEmg ,");
            _OdbcIPD.Command.Add("        OrigAmt ,");
            _OdbcIPD.Command.Add("        AddRate ,");
            _OdbcIPD.Command.Add("        DiscountRate ,");
            _OdbcIPD.Command.Add("        RealAmt ,");
            _OdbcIPD.Command.Add("        HasPayOrAr ,");
            _OdbcIPD.Command.Add("        Method ,");
            _OdbcIPD.Command.Add("        RuleUse ,");
            _OdbcIPD.Command.Add("        NonRuleUse ,");
            _OdbcIPD.Command.Add("        ExecMunite ,");
            _OdbcIPD.Command.Add("        StartDateTime ,");
            _OdbcIPD.Command.Add("        EndDateTime ,");
            _OdbcIPD.Command.Add("        SendPath ,");
            _OdbcIPD.Command.Add("        Qty ,");
            _OdbcIPD.Command.Add("        QtyNumerator ,");
            _OdbcIPD.Command.Add("        QtyDenominator ,");
            _OdbcIPD.Command.Add("        TQty ,");
            _OdbcIPD.Command.Add("        StockCode ,");
            _OdbcIPD.Command.Add("        IsAllPay ,");
            _OdbcIPD.Command.Add("        DoctorCode ,");
            _OdbcIPD.Command.Add("        Performer ,");
            _OdbcIPD.Command.Add("        Performtime ,");
            _OdbcIPD.Command.Add("        ModifiedClerk,");
            _OdbcIPD.Command.Add("        ModifiedTime,");
            _OdbcIPD.Command.Add("        CashClerk ,");
            _OdbcIPD.Command.Add("        CashAmt ,");
            _OdbcIPD.Command.Add("        Remark ,");
            _OdbcIPD.Command.Add("        BillNo ,");
            _OdbcIPD.Command.Add("        MainDiv ,");
            _OdbcIPD.Command.Add("        DivCode ,");
            _OdbcIPD.Command.Add("        CreateTime ,");
            _OdbcIPD.Command.Add("        ProcessSystem ,");
            _OdbcIPD.Command.Add("        AvisoDate ");
            _OdbcIPD.Command.Add("  FROM  InpAcnt ");
            _OdbcIPD.Command.Add(" WHERE  ChartNo = ? ");
            _OdbcIPD.Command.Add("   AND  CkInDate = ? ");
            _OdbcIPD.Command.Add("   AND  DuplicateNo = ? ");
            _OdbcIPD.Command.Add("   AND  PriceCode = ? ");
            _OdbcIPD.Command.Add("   AND  UseDate = ? ");
            _OdbcIPD.Command.Add("   AND  RollbackAcntSeq is null ");

            _OdbcIPD.ParamByName("ChartNo").AsString = Convert.ToString(InpAcnt["ChartNo"]);
            // CkInDate and UseDate arrive as the short-date text that GetOldMedItemd wrote, and
            // are parsed back into DateTime here.
            _OdbcIPD.ParamByName("CkInDate").AsDateTime = Convert.ToDateTime(InpAcnt["CkInDate"].ToString());
            _OdbcIPD.ParamByName("DuplicateNo").AsString = Convert.ToString(InpAcnt["DuplicateNo"]);
            _OdbcIPD.ParamByName("PriceCode").AsString = Convert.ToString(InpAcnt["PriceCode"]);
            _OdbcIPD.ParamByName("UseDate").AsDateTime = Convert.ToDateTime(InpAcnt["UseDate"].ToString());


            return _OdbcIPD.ExecuteQuery();

        }



        /// <summary>
        /// InpAcntd 住院費用套餐轉入
        /// </summary>
        /// <param name="InpAcnt"></param>
        /// <returns></returns>
        public DataRow GetInpAcnt(DataRow InpAcnt)
        {

            // Builds a reversal of an existing InpAcnt entry. The copy gets a new AcntSeq,
            // RollbackAcntSeq set to the original AcntSeq, and negated amounts and quantities.
            // Like GetOldMedItemd, it advances the stay's sequence and marks the original entry
            // while building, before the caller inserts the row.
            ObjectTable dtInpAcnt = new ObjectTable();
            Account acc = new Account(this._OdbcIPDDB);

            dtInpAcnt.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();
            dtInpAcnt.FieldByName("CkInDate").AsDateTime = Convert.ToDateTime(InpAcnt["CkInDate"].ToString());
            dtInpAcnt.FieldByName("DuplicateNo").AsString = InpAcnt["DuplicateNo"].ToString().Trim();

            int iAcntseq = 0;
            iAcntseq = acc.GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["CkInDate"], InpAcnt["DuplicateNo"]);
            // Uses the same sequence rule as GetOldMedItemd: a maximum of 3 gives 504, and a
            // maximum of 600 keeps 600.
            if (iAcntseq <= 501)
            {
                dtInpAcnt.FieldByName("AcntSeq").AsInteger = iAcntseq + 501;
            }
            else
            {
                dtInpAcnt.FieldByName("AcntSeq").AsInteger = iAcntseq;
            }

            int UpdPtInp = acc.UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["CkInDate"], InpAcnt["DuplicateNo"], iAcntseq + 1);

            // Links the original entry to the new sequence. Because the entry's own AcntSeq
            // becomes the copy's RollbackAcntSeq, both rows refer to each other.
            int UpdInpAcnt = acc.UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["CkInDate"], InpAcnt["DuplicateNo"], Convert.ToInt32(InpAcnt["AcntSeq"]), dtInpAcnt.FieldByName("AcntSeq").AsInteger);


            dtInpAcnt.FieldByName("StartUseDate").AsDateTime = Convert.ToDateTime(InpAcnt["StartUseDate"]);
            dtInpAcnt.FieldByName("EndUseDate").AsDateTime = Convert.ToDateTime(InpAcnt["EndUseDate"]);
            dtInpAcnt.FieldByName("PriceCode").AsString = InpAcnt["PriceCode"].ToString().Trim();
            dtInpAcnt.FieldByName("PriceCode2").AsString = InpAcnt["PriceCode2"].ToString().Trim();
            dtInpAcnt.FieldByName("PriceType").AsString = InpAcnt["PriceType"].ToString().Trim();
            dtInpAcnt.FieldByName("AcntNo").AsString = InpAcnt["AcntNo"].ToString().Trim();
            dtInpAcnt.FieldByName("UseDate").AsDateTime = Convert.ToDateTime(InpAcnt["UseDate"].ToString());
            dtInpAcnt.FieldByName("IsCopy").AsString = InpAcnt["IsCopy"].ToString().Trim();
            dtInpAcnt.FieldByName("RollbackAcntSeq").AsString = InpAcnt["AcntSeq"].ToString().Trim();
            dtInpAcnt.FieldByName("GroupSeq").AsString = InpAcnt["GroupSeq"].ToString().Trim();
            dtInpAcnt.FieldByName("IsCharge").AsString = InpAcnt["IsCharge"].ToString().Trim();
            dtInpAcnt.FieldByName("IsSelf").AsString = InpAcnt["IsSelf"].ToString().Trim();
            dtInpAcnt.FieldByName("IsEmg").AsString = InpAcnt["IsEmg"].ToString().Trim();
            // Amounts and quantities change sign. For example, an OrigAmt of 610 becomes −610, and
            // a TQty of 1 becomes −1.
            dtInpAcnt.FieldByName("OrigAmt").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["OrigAmt"]) * (-1), 0);
            dtInpAcnt.FieldByName("AddRate").AsString = InpAcnt["AddRate"].ToString().Trim();
            dtInpAcnt.FieldByName("DiscountRate").AsString = InpAcnt["DiscountRate"].ToString().Trim();
            dtInpAcnt.FieldByName("RealAmt").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["RealAmt"]) * (-1), 0);
            dtInpAcnt.FieldByName("HasPayOrAr").AsString = InpAcnt["HasPayOrAr"].ToString().Trim();
            dtInpAcnt.FieldByName("Method").AsString = InpAcnt["Method"].ToString().Trim();
            dtInpAcnt.FieldByName("RuleUse").AsString = InpAcnt["RuleUse"].ToString().Trim();
            dtInpAcnt.FieldByName("NonRuleUse").AsString = InpAcnt["NonRuleUse"].ToString().Trim();
            dtInpAcnt.FieldByName("ExecMunite").AsString = InpAcnt["ExecMunite"].ToString().Trim();
            dtInpAcnt.FieldByName("StartDateTime").AsDateTime = Convert.ToDateTime(InpAcnt["StartDateTime"]);
            dtInpAcnt.FieldByName("EndDateTime").AsDateTime = Convert.ToDateTime(InpAcnt["EndDateTime"]);
            dtInpAcnt.FieldByName("SendPath").AsString = InpAcnt["SendPath"].ToString().Trim();
            dtInpAcnt.FieldByName("Qty").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["Qty"]) * (-1), 0);
            dtInpAcnt.FieldByName("QtyNumerator").AsString = InpAcnt["QtyNumerator"].ToString().Trim();
            dtInpAcnt.FieldByName("QtyDenominator").AsString = InpAcnt["QtyDenominator"].ToString().Trim();
            dtInpAcnt.FieldByName("TQty").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["TQty"]) * (-1), 0);
            dtInpAcnt.FieldByName("StockCode").AsString = InpAcnt["StockCode"].ToString().Trim();
            dtInpAcnt.FieldByName("IsAllPay").AsString = InpAcnt["IsAllPay"].ToString().Trim();
            dtInpAcnt.FieldByName("DoctorCode").AsString = InpAcnt["DoctorCode"].ToString().Trim();
            dtInpAcnt.FieldByName("Performer").AsString = InpAcnt["Performer"].ToString().Trim();
            // A missing Performtime is stored as empty text instead of being parsed, since
            // Convert.ToDateTime would fail on it.
            if (DbConvert.ToString(InpAcnt["Performtime"], "") == "")
            {
                dtInpAcnt.FieldByName("Performtime").AsString = "";

            }
            else
            {
                dtInpAcnt.FieldByName("Performtime").AsDateTime = Convert.ToDateTime(InpAcnt["Performtime"]);

            }
            dtInpAcnt.FieldByName("ModifiedClerk").AsString = InpAcnt["ModifiedClerk"].ToString().Trim();
            dtInpAcnt.FieldByName("ModifiedTime").AsDateTime = Convert.ToDateTime(InpAcnt["ModifiedTime"]);
            dtInpAcnt.FieldByName("CashClerk").AsString = InpAcnt["CashClerk"].ToString().Trim();
            dtInpAcnt.FieldByName("CashAmt").AsString = InpAcnt["CashAmt"].ToString().Trim();
            dtInpAcnt.FieldByName("Remark").AsString = InpAcnt["Remark"].ToString().Trim();
            dtInpAcnt.FieldByName("BillNo").AsString = InpAcnt["BillNo"].ToString().Trim();
            dtInpAcnt.FieldByName("MainDiv").AsString = InpAcnt["MainDiv"].ToString().Trim();
            dtInpAcnt.FieldByName("DivCode").AsString = InpAcnt["DivCode"].ToString().Trim();
            dtInpAcnt.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));
            dtInpAcnt.FieldByName("ProcessSystem").AsString = InpAcnt["ProcessSystem"].ToString().Trim();
            dtInpAcnt.FieldByName("AvisoDate").AsString = Convert.ToString(System.DBNull.Value).Trim();




            return dtInpAcnt.DataTable.Rows[0];
        }


        #region MedItem

        /// <summary>
        /// Negates AccountNo on the visit's items that still carry it and whose ItemCode maps to
        /// NhiCode in any MedCodeSet row. For example, 504 becomes −504, so GetNewSumCareItemd
        /// counts those items again.
        /// </summary>
        public int UpdateMedItem(string VisitNo, int AccountNo, string NhiCode)
        {

            _Sql.Command.Clear();
            _Sql.Command.Add("UPDATE MedItem");
            _Sql.Command.Add("   SET AccountNo = @AccountNo1 ");
            _Sql.Command.Add(" WHERE OrderNo in (Select OrderNo FROM MedOrder Where VisitNo = @VisitNo) ");
            _Sql.Command.Add("   AND ItemCode in (Select ItemCode FROM MedCodeSet Where NhiCode = @NhiCode) ");
            _Sql.Command.Add("   AND AccountNo = @AccountNo2 ");


            // AccountNo1 holds the negated value and AccountNo2 the current value, so rows that
            // are already negated do not match on a repeat call.
            _Sql.ParamByName("AccountNo1").AsInteger = AccountNo * -1;
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("NhiCode").AsString = NhiCode;
            _Sql.ParamByName("AccountNo2").AsInteger = AccountNo;


            return _Sql.ExecuteNonQuery();


        }

        #endregion


        /// <summary>
        /// Reverses one posted entry (AccountNo) for a visit. Per code and day it posts a negative
        /// entry and restamps the source items with the negated new sequence, which returns them to
        /// unposted. The stay's insurance total is then refreshed when a reversal was posted. Any
        /// exception, including having no items for AccountNo (Rows[0]), returns false. Database
        /// changes made before the failure are kept.
        /// </summary>
        public bool TransferCencelSpceiallyCare(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo, int AccountNo)
        {

            try
            {

                // This Account uses the OdbcIPDDB argument, while GetOldMedItemd opens one from
                // the constructor's string.
                Account acc = new Account(OdbcIPDDB);


                DataTable dtDaySum = null;
                DataTable dtCareItem = null;
                DataTable dtMedMprice = null;
                DataTable dtMedDprice = null;
                DataTable dtPtinp = null;


                // Stays null until a reversal is posted; the check after the loop depends on that.
                double? HlTotAmt = null;
                double TotQty = 0;
                string sPriceCode = "";

                // Both queries are keyed on AccountNo alone, so dtCareItem holds the items of
                // every code and day under that number, not just one group.
                dtDaySum = GetCencelSumCareItemd(sZone, VisitNo, AccountNo);
                dtCareItem = GetCencelCareItemd(sZone, VisitNo, AccountNo);

                dtPtinp = acc.GetPtinp(dtCareItem.Rows[0]);


                foreach (DataRow drDay in dtDaySum.Rows)
                {

                    // Only the first five characters of NhiCode are used. A shorter code makes
                    // Substring throw, which ends the method with false.
                    TotQty = ChangeQty(drDay["NhiCode"].ToString().Substring(0, 5).Trim(), Convert.ToDouble(drDay["TotQty"]));

                    sPriceCode = ChangePriceCode(drDay["NhiCode"].ToString().Substring(0, 5).Trim(), Convert.ToDouble(drDay["TotQty"]));

                    // Forces a single unit for these codes. ChangeQty already returns 1 whenever
                    // ChangePriceCode switches to them.
                    if (sPriceCode == "57004" || sPriceCode == "57020" || sPriceCode == "57025" || sPriceCode == "47037" || sPriceCode == "47038")
                    {
                        TotQty = 1;
                    }

                    dtMedMprice = acc.GetMprice(sPriceCode);
                    // Dprice is read from the first item and the first Mprice row. An unknown
                    // price code leaves Rows[0] empty and ends the method with false.
                    dtMedDprice = acc.GetDprice(dtCareItem.Rows[0], dtMedMprice.Rows[0], dtPtinp.Rows[0]);




                    // A reversal row is built and inserted only when GetIsRollBackAcntseq returns
                    // 1; any other value skips this group and leaves HlTotAmt as it was.
                    int iIsRollBack = acc.GetIsRollBackAcntseq(dtPtinp.Rows[0], AccountNo);

                    if (iIsRollBack == 1)
                    {
                        // The items carry a positive AccountNo, so GetOldMedItemd produces
                        // negative amounts and quantities, sets RollBackAcntSeq to AccountNo, and
                        // stamps the current time.
                        DataRow dr = GetOldMedItemd(dtCareItem.Rows[0], dtPtinp.Rows[0], dtMedMprice.Rows[0], dtMedDprice.Rows[0], TotQty);

                        if (acc.InsertInpAcnt(dr) > 0)
                        {
                            // Every item under AccountNo is restamped, not only this group's
                            // items. For example, a new AcntSeq of 505 becomes −505, which passes
                            // the AccountNo <= 0 filter in the new-item queries.
                            foreach (DataRow drItem in dtCareItem.Rows)
                            {
                                acc.UpdateMedItem(drItem, Convert.ToInt32(dr["AcntSeq"]) * -1);
                            }
                        }

                        HlTotAmt = acc.GetHlTotAmt(dtPtinp.Rows[0]);

                        // After one posting the stay's row is read again and the price tables are
                        // cleared; the next code/day group looks up its own prices.
                        dtPtinp = acc.GetPtinp(dtCareItem.Rows[0]);
                        dtMedMprice = null;
                        dtMedDprice = null;

                    }
                }

                // With no reversal posted, HlTotAmt stays null and the totals are left as they were.
                if (HlTotAmt != null)
                {
                    // Convert.ToInt32 rounds HlTotAmt to the nearest even integer, so 1234.5 gives
                    // 1234 and 1235.5 gives 1236.
                    int UpdInpPatient = acc.UpdateInPatientNhiAmt(VisitNo, HlTotAmt.Value);
                    DrgEncodeController drgController = new DrgEncodeController(VisitNo);
                    drgController.UpdatePayPoint(Convert.ToInt32(HlTotAmt.Value));
                }


                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Posts a visit's unposted care items for each code in the fixed list, one InpAcnt entry
        /// per code and treatment day, then refreshes the insurance totals of the stays that
        /// GetNewInPatient returns. A failure inside one day is logged and the loop moves on. A
        /// failure in GetNewSumCareItemd itself ends the run with false. Otherwise the method
        /// returns true even if some days failed.
        /// </summary>
        public bool TransferOutSpceiallyCare(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {



            try
            {
                Account acc = new Account(OdbcIPDDB);


                DataTable dtCareItem = null;
                DataTable dtMedMprice = null;
                DataTable dtMedDprice = null;
                DataTable dtPtinp = null;
                DataTable dtCareItemAgain = null;

                // Each full code, with its trailing letter, is the NhiCode passed to the queries;
                // its first five characters are the price code that ChangePriceCode maps.
                string[] PriceCode = { "57027B", "57019C", "57003C", "47037B", "47038B","47041C", "47070B", "53031C","57017B", "57021C" };

                string sPriceCode = "";


                for (int i = 0; i < PriceCode.Length; i++)
                {
                    sPriceCode = PriceCode[i].ToString().Substring(0, 5);


                    // Type "O" includes today's treatments, and this call sits outside the per-day
                    // try, so an exception here jumps to the outer handler and skips the remaining
                    // codes.
                    DataTable dtDaySum = GetNewSumCareItemd(sZone, VisitNo, PriceCode[i].ToString().Trim(), "O");

                    if (dtDaySum.Rows.Count == 0)
                    {
                        continue;
                    }

                    double TotQty = 0;

                    foreach (DataRow drDay in dtDaySum.Rows)
                    {

                        try
                        {

                            // ChangeQty and ChangePriceCode both receive the raw day total. For
                            // example, 47041C with a total of 8 is posted as 47042 with quantity
                            // 1, while a total of 7 stays 47041 with quantity 7.
                            TotQty = ChangeQty(PriceCode[i].ToString().Substring(0, 5), Convert.ToDouble(drDay["TotQty"]));
                            sPriceCode = ChangePriceCode(PriceCode[i].ToString().Substring(0, 5), Convert.ToDouble(drDay["TotQty"]));

                            if (sPriceCode == "57004" || sPriceCode == "57020" || sPriceCode == "57025" || sPriceCode == "47037" || sPriceCode == "47038")
                            {
                                TotQty = 1;
                            }




                            // RealTreatDate is already at midnight, so it matches the
                            // day-truncated TreatTime in GetNewCareItemd exactly.
                            dtCareItem = GetNewCareItemd(sZone, VisitNo, PriceCode[i].ToString().Trim(), Convert.ToDateTime(drDay["RealTreatDate"]));

                            dtPtinp = acc.GetPtinp(dtCareItem.Rows[0]);
                            dtMedMprice = acc.GetMprice(sPriceCode);
                            dtMedDprice = acc.GetDprice(dtCareItem.Rows[0], dtMedMprice.Rows[0], dtPtinp.Rows[0]);

                            // Building the row already advances the stay's sequence and may set
                            // DrgCode, before the checks below decide whether it is inserted.
                            DataRow dr = GetOldMedItemd(dtCareItem.Rows[0], dtPtinp.Rows[0], dtMedMprice.Rows[0], dtMedDprice.Rows[0], TotQty);



                            //當日骨鬆以天數計費，只能有一筆
                            if ((sPriceCode == "57003" || sPriceCode == "57004"))
                            {
                                // A non-zero total under 57019, 57020, 57001 or 57023 on that
                                // UseDate skips this day without inserting anything.
                                if (GetPriceNoUseTqty(dtPtinp.Rows[0], Convert.ToDateTime(dr["UseDate"]), sPriceCode) != 0)
                                {
                                    continue;
                                }
                            }





                            // Zero under this code and its pair means the day is not billed yet.
                            // In that case the row is inserted as built.
                            if (GetPriceUseTqty(dtPtinp.Rows[0], Convert.ToDateTime(dr["UseDate"]), sPriceCode) == 0)
                            {
                                if (acc.InsertInpAcnt(dr) > 0)
                                {
                                    foreach (DataRow drItem in dtCareItem.Rows)
                                    {
                                        // The positive AcntSeq stamp takes these items out of
                                        // later GetNewSumCareItemd counts until a reversal negates
                                        // it.
                                        acc.UpdateMedItem(drItem, Convert.ToInt32(dr["AcntSeq"].ToString()));
                                    }
                                }
                            }
                            else
                            {

                                // The day is already billed. Its entries are reversed, the day
                                // total is recomputed without the today cut-off, a row is rebuilt
                                // and inserted, and the items are stamped with its sequence.
                                foreach (DataRow drAcnt in SelectInpAcnt(dr).Rows)
                                {
                                    acc.InsertInpAcnt(GetInpAcnt(drAcnt));
                                    // UpdateMedItem negates the old sequence on the matching
                                    // items, so the recount below includes both those items and
                                    // the newly added ones.
                                    UpdateMedItem(VisitNo, Convert.ToInt32(drAcnt["AcntSeq"].ToString().Trim()), PriceCode[i].ToString().Trim());
                                }
                                DataTable dtDaySumAgain = GetNewSumCareItemd(sZone, VisitNo, PriceCode[i].ToString().Trim(), Convert.ToDateTime(drDay["RealTreatDate"]));



                                // Rows[0] of the recount is used directly. If it is empty, the
                                // exception is logged by the per-day handler and this day is left
                                // with its old entries already reversed.
                                TotQty = ChangeQty(PriceCode[i].ToString().Substring(0, 5).Trim(), Convert.ToDouble(dtDaySumAgain.Rows[0]["TotQty"]));
                                sPriceCode = ChangePriceCode(PriceCode[i].ToString().Substring(0, 5).Trim(), Convert.ToDouble(dtDaySumAgain.Rows[0]["TotQty"]));

                                if (sPriceCode == "57004" || sPriceCode == "57020" || sPriceCode == "57025" || sPriceCode == "47037" || sPriceCode == "47038")
                                {
                                    TotQty = 1;
                                }



                                dtCareItemAgain = GetNewCareItemd(sZone, VisitNo, PriceCode[i].ToString().Trim(), Convert.ToDateTime(drDay["RealTreatDate"]));
                                dtMedMprice = acc.GetMprice(sPriceCode);
                                // dtPtinp is the stay row read before the reversals above; it is
                                // not read again here.
                                dtMedDprice = acc.GetDprice(dtCareItemAgain.Rows[0], dtMedMprice.Rows[0], dtPtinp.Rows[0]);
                                dr = GetOldMedItemd(dtCareItemAgain.Rows[0], dtPtinp.Rows[0], dtMedMprice.Rows[0], dtMedDprice.Rows[0], TotQty);

                                //新申報改為傳整筆申報合併加總的資料
                                if (acc.InsertInpAcnt(dr) > 0)
                                {
                                    foreach (DataRow drItem in dtCareItemAgain.Rows)
                                    {
                                        acc.UpdateMedItem(drItem, Convert.ToInt32(dr["AcntSeq"].ToString()));
                                    }
                                }

                            }//if (GetPriceUseTqty(dtPtinp.Rows[0], Convert.ToDateTime(dr["UseDate"]), sPriceCode) == 0)


                        }
                        catch (Exception e)
                        {

                            // Logs under "TransferOutSpceiallyCare1" and continues with the next
                            // day, leaving the inserts and updates done so far for that day in
                            // place.
                            ErrHandler.ErrHandler.WriteLog(e,"ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferOutSpceiallyCare1");

                        }//try    

                    }//foreach

                }//for


                #region 更新InpPatient


                try
                {
                    // Refreshes every stay that GetNewInPatient returns, whether or not anything
                    // was posted in the loop above.
                    DataTable dtInPatient = acc.GetNewInPatient(sZone, VisitNo);


                    foreach (DataRow dr in dtInPatient.Rows)
                    {
                        try
                        {

                            DataTable dtStayPtinp = acc.GetPtinp(dr);

                            double HlTotAmt = acc.GetHlTotAmt(dtStayPtinp.Rows[0]);

                            int UpdInpPatient = acc.UpdateInPatientNhiAmt(dr["VisitNo"], HlTotAmt);
                            DrgEncodeController drgController = new DrgEncodeController(dr["VisitNo"].ToString());
                            // Convert.ToInt32 rounds to the nearest even integer, so 1234.5 gives
                            // 1234.
                            drgController.UpdatePayPoint(Convert.ToInt32(HlTotAmt));
                        }
                        catch (Exception e)
                        {

                            ErrHandler.ErrHandler.WriteLog(e,"ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferOutSpceiallyCare2");
                        }
                    }

                }
                catch (Exception e)
                {

                    // Only a failure in GetNewInPatient itself reaches here; per-stay failures are
                    // logged under "TransferOutSpceiallyCare2".
                    ErrHandler.ErrHandler.WriteLog(e,"ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferOutSpceiallyCare3");
                }




                #endregion


                return true;
            }
            catch (Exception e)
            {
                // Reached only from code outside the inner handlers, such as creating the Account
                // or the code-level GetNewSumCareItemd call.
                ErrHandler.ErrHandler.WriteLog(e,"ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferOutSpceiallyCare4");
                return false;
            }//try    
        }

        /// <summary>
        /// Maps a five-character price code and a day total to the code to post. 57003, 57019 and
        /// 57027 switch at 6 or more; 47041 at 8; 47070 at 3; 57017 and 53031 at 5; 57021 at 4. For
        /// example, 57003 with 6 gives 57004, and with 5 stays 57003. Unlisted codes are returned
        /// unchanged.
        /// </summary>
        public string ChangePriceCode(string sPriceCode, double TQty)
        {
            switch (sPriceCode)
            {
                case "57003":
                    if (TQty >= 6)
                    {
                        sPriceCode = "57004";
                    }
                    break;
                case "57019":
                    if (TQty >= 6)
                    {
                        sPriceCode = "57020";
                    }
                    break;
                case "57027":
                    if (TQty >= 6)
                    {
                        sPriceCode = "57025";
                    }
                    break;
                case "47037":
                    // The 47037/47038 pair maps in both directions: a total above 12 gives 47038,
                    // and 12 or less gives 47037, whichever of the two was passed in.
                    if (TQty > 12)
                    {
                        sPriceCode = "47038";
                    }
                    else
                    {
                        sPriceCode = "47037";
                    }

                    break;
                case "47038":
                    if (TQty > 12)
                    {
                        sPriceCode = "47038";
                    }
                    else
                    {
                        sPriceCode = "47037";
                    }

                    break;

                case "47041":
                    if (TQty >= 8)
                    {
                        sPriceCode = "47042";
                    }
                    break;
                case "47070":
                    if (TQty >= 3)
                    {
                        sPriceCode = "47071";
                    }
                    break;
                case "57017":
                    if (TQty >= 5)
                    {
                        sPriceCode = "57018";
                    }
                    break;
                case "57021":
                    if (TQty >= 4)
                    {
                        sPriceCode = "57022";
                    }
                    break;
                case "53031":
                    if (TQty >= 5)
                    {
                        sPriceCode = "87417";
                    }
                    break;

            }//switch


            return sPriceCode;
        }

        /// <summary>
        /// Uses the same thresholds as ChangePriceCode, but returns the quantity to bill: 1 once a
        /// code switches, and the day total otherwise. For example, 57021 with 4 gives 1, and with
        /// 3 gives 3.
        /// </summary>
        public double ChangeQty(string sPriceCode, double TQty)
        {
            switch (sPriceCode)
            {
                case "57003":
                    if (TQty >= 6)
                    {
                        TQty = 1;
                    }
                    break;
                case "57019":
                    if (TQty >= 6)
                    {
                        TQty = 1;
                    }
                    break;
                case "57027":
                    if (TQty >= 6)
                    {
                        TQty = 1;
                    }
                    break;
                // Both branches return 1, so 47037 and 47038 always bill a single unit, whatever
                // the total.
                case "47037":
                    if (TQty > 12)
                    {
                        TQty = 1;
                    }
                    else
                    {
                        TQty = 1;
                    }

                    break;
                case "47038":
                    if (TQty > 12)
                    {
                        TQty = 1;
                    }
                    else
                    {
                        TQty = 1;
                    }

                    break;

                case "47041":
                    if (TQty >= 8)
                    {
                        TQty = 1;
                    }
                    break;
                case "47070":
                    if (TQty >= 3)
                    {
                        TQty = 1;
                    }
                    break;
                case "57017":
                    if (TQty >= 5)
                    {
                        TQty = 1;
                    }
                    break;
                case "57021":
                    if (TQty >= 4)
                    {
                        TQty = 1;
                    }
                    break;
                case "53031":
                    if (TQty >= 5)
                    {
                        TQty = 1;
                    }
                    break;


            }//switch


            // Codes outside the switch keep their day total unchanged.
            return TQty;
        }
    }//class
}
