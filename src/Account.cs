/*
 * Runs one SQL query on the HealthCare connection that lists medication items for one visit zone
 * whose AccountNo is zero or less. The constructor creates the Sql and Odbc wrappers.
 * GetNewMedItemd then clears the command buffer held by _Sql, appends a three-branch UNION ALL
 * statement line by line, binds the zone parameter and returns the query result. The command lines
 * and parameters live on the shared _Sql field, so two calls running at once on one instance would
 * mix their lines.
 */
using System.Data;
using System.Windows.Forms;

namespace BRARARIO.Common
{
    public partial class Account
    {
        /// <summary>
        /// GetNewMedItemd queries through this handle, and its Command list is the buffer that
        /// holds the SQL text.
        /// </summary>
        private Sql _Sql;
        private Sql _SqlHealthRecord;
        private Sql _SqlHealthResource;

        private System.Data.DataSet _DataSet = new System.Data.DataSet();

        private Odbc _OdbcIPD;
        /// <summary>
        /// Holds the connection string that _OdbcIPD was built from, so the constructor can tell
        /// whether the existing link matches the requested one.
        /// </summary>
        private string _OdbcIPDDB;

        /// <summary>
        /// Each instance opens its own handles to three databases and one ODBC link; only the first
        /// one is used by the query below.
        /// </summary>
        public Account(string OdbcConnIPD)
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
            // On a new instance _OdbcIPD is still null, so this branch runs and a new Odbc is
            // created from the given string.
            if (_OdbcIPD == null || _OdbcIPDDB != OdbcConnIPD)
            {
                _OdbcIPD = new Odbc(OdbcConnIPD);
            }
            // Recorded after the check so that a later comparison against this field sees the
            // string actually in use.
            _OdbcIPDDB = OdbcConnIPD;
        }

        /// <summary>
        /// Returns rows from three branches split by MedType: below 2000, 2000 and above except
        /// 2590, and exactly 2590. For example, an order with MedType 1500 and TranCode '3' passes
        /// the first branch. The same TranCode with MedType 2100 fails the second branch's
        /// threshold of '5'.
        /// </summary>
        public DataTable GetNewMedItemd( string sZone )
        {
            // Command accumulates lines across calls, so without this clear the previous call's
            // SQL would sit in front of the new text and the statement would be invalid.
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
            _Sql.Command.Add("       b.TranCode,");
            _Sql.Command.Add("       c.TreatUser,");
            _Sql.Command.Add("       c.UpdateUser,");
            _Sql.Command.Add("       c.UpdateTime,");
            // The first branch outputs a constant 0 here, while the other two take e.WayNo. UNION
            // ALL pairs columns by position, so all three select lists must keep the same count
            // and order.
            _Sql.Command.Add("       0 as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark " );
            // The five tables are joined by the equality conditions in the WHERE clause below, so
            // dropping one of those conditions would turn the join into a cross product.
            _Sql.Command.Add("  FROM MedOrder b,MedItem c,VisitRecord a,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE  b.MedType  < 2000  ");
            // TranCode is compared as a string, so letters such as 'D' also sort above '2'. That
            // is why the next condition has to exclude 'D' on its own.
            _Sql.Command.Add("   AND  b.TranCode  >='2' ");
            _Sql.Command.Add("   AND  b.TranCode  <>'D' ");
            _Sql.Command.Add("   AND  b.ExpandTime >= '2009/8/5'");
            _Sql.Command.Add("   AND  c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND  c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND  c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND  c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND  c.TreatTime >= '2009/8/5'");
            // Style 120 turns GETDATE() into a yyyy-mm-dd string, which is midnight at the start
            // of today. Items with a treatment time of today at 08:00 are excluded, while
            // yesterday at 23:59 is included.
            _Sql.Command.Add("   AND  c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND  b.VisitNo = a.VisitNo");
            // The value is bound by name only after the whole statement has been built. All three
            // branches use the same parameter.
            _Sql.Command.Add("   AND  a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND  d.VisitNo = b.VisitNo " );
            _Sql.Command.Add("   AND  d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND  e.ItemCode    =  c.ItemCode");
            // Picks the MedCodeSet row whose validity window covers the order time. If windows for
            // one ItemCode overlap, the item appears once per matching row.
            _Sql.Command.Add("   AND  e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND  e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND  e.IsAccount  =  'True' ");
            _Sql.Command.Add("   AND  a.ChartNo  <> 99999999 ");
            // This pricing filter exists only in the first branch, so orders with MedType 2000 or
            // above are returned regardless of IsAddCount or SaleRate.
            _Sql.Command.Add("   AND  ((e.IsAddCount = 'False') or (e.IsAddCount = 'True' AND e.SaleRate = 0)) ");
            // UNION ALL keeps duplicate rows. The MedType ranges of the branches do not overlap,
            // so a row can repeat only within one branch, not across branches.
            _Sql.Command.Add(" UNION ALL ");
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
            _Sql.Command.Add("       b.TranCode,");
            _Sql.Command.Add("       c.TreatUser,");
            _Sql.Command.Add("       c.UpdateUser,");
            _Sql.Command.Add("       c.UpdateTime,");
            _Sql.Command.Add("       e.WayNo as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark " );
            _Sql.Command.Add("  FROM MedOrder b,MedItem c,VisitRecord a,InPatient d,MedCodeSet e");
            // Order types of 2000 and above need a higher transaction code than regular orders
            // before they are picked up. Type 2590 is left to the third branch, so no item is
            // returned twice.
            _Sql.Command.Add(" WHERE  b.MedType  >= 2000  ");
            _Sql.Command.Add("   AND  b.MedType  <> 2590 ");
            _Sql.Command.Add("   AND  b.TranCode  >='5' ");
            _Sql.Command.Add("   AND  b.TranCode  <>'D' ");
            _Sql.Command.Add("   AND  b.ExpandTime >= '2009/8/5'");
            _Sql.Command.Add("   AND  c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND  c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND  c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND  c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND  c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND  c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND  b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND  a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND  d.VisitNo = b.VisitNo " );
            _Sql.Command.Add("   AND  d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND  e.ItemCode    =  c.ItemCode");
            _Sql.Command.Add("   AND  e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND  e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND  e.IsAccount  =  'True' ");
            _Sql.Command.Add("   AND  a.ChartNo  <> 99999999 ");
            _Sql.Command.Add(" UNION ALL ");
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
            // In the output, this branch reports the order time as TreatTime and the ordering user
            // as TreatUser. Its filter still tests c.TreatTime.
            _Sql.Command.Add("       b.OrderTime TreatTime,");
            _Sql.Command.Add("       b.OrderUser,");
            _Sql.Command.Add("       b.VsDrNo,");
            _Sql.Command.Add("       b.ExecUser,");
            _Sql.Command.Add("       b.TranCode,");
            _Sql.Command.Add("       b.OrderUser TreatUser,");
            _Sql.Command.Add("       c.UpdateUser,");
            _Sql.Command.Add("       c.UpdateTime,");
            _Sql.Command.Add("       e.WayNo as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark "); 
            _Sql.Command.Add("  FROM MedOrder b,MedItem c,VisitRecord a,InPatient d,MedCodeSet e");
            // Unlike the other branches, this one has no TranCode threshold beyond excluding 'D'
            // and no IsAccount check.
            _Sql.Command.Add(" WHERE  b.MedType   = 2590  ");
            _Sql.Command.Add("   AND  b.TranCode  <>'D' ");
            _Sql.Command.Add("   AND  b.ExpandTime >= '2009/8/5'");
            _Sql.Command.Add("   AND  c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND  c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND  c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND  c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND  c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND  c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND  b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND  a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND  d.VisitNo = b.VisitNo " );
            _Sql.Command.Add("   AND  d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND  e.ItemCode    =  c.ItemCode");
            _Sql.Command.Add("   AND  e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND  e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND  a.ChartNo  <> 99999999 ");
            // The ORDER BY applies to the combined result of all three branches and uses the
            // column positions set by the first select list.
            _Sql.Command.Add(" ORDER BY  a.VisitZone,a.ChartNo,b.OrderNo,c.ItemNo");
            // Set after the text is complete, because the parameter must be bound to the statement
            // now held in Command.
            _Sql.ParamByName("VisitZone").AsString = sZone;
            // The query result is returned directly, with no further filtering or reshaping in
            // this method.
            return _Sql.ExecuteQuery();
        }
    }
}
