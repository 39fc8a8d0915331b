/*
 * Builds and runs one of sixteen fixed SQL queries that return the MedItem rows of a single visit
 * whose AccountNo is zero or below, with the integer iCount choosing the query. GetNewOutMedItemd
 * clears the shared _Sql command, appends the chosen SELECT one line at a time, binds the visit
 * number and zone to @VisitNo and @VisitZone, and returns what _Sql.ExecuteQuery yields. Every
 * branch joins the same five tables and emits the same column names in the same order, so results
 * from different cases can be handled alike. The branches differ only in their row filters and in
 * a few columns replaced by constants, the current server time or order-level data.
 */
namespace BRARARIO.Common
{
    using System.Data;

    public partial class Account
    {
        /// <summary>
        /// 取得代入計費資訊
        /// </summary>
        /// <param name="sZone">就診診區</param>
        /// <param name="VisitNo">就診號</param>
        /// <returns>含有計費資訊項目的資料集</returns>
        public DataTable GetNewOutMedItemd(string sZone, string VisitNo, int iCount)
        {
            // Command collects text through successive Add calls, so it is emptied first. Without
            // this, the SELECT built below would be appended after whatever an earlier call on the
            // same Account left in the command. _Sql is a member of the Account instance rather
            // than a local, so two overlapping calls on one instance would build into the same
            // command.
            _Sql.Command.Clear();

            // iCount selects the query variant, and the handled values are 1 through 16. The
            // switch has no default. Any other value adds no text to the command just cleared,
            // while the two parameter assignments and ExecuteQuery after the switch still run.
            switch (iCount)
            {
                // Case 1 takes items of orders with MedType below 2000, TranCode '2' or above and
                // a positive SeqNo. Case 9 covers the same MedType band with SeqNo below zero, so
                // the two never return the same MedItem row, and a row with SeqNo 0 is returned by
                // neither. TreatTime, TreatUser and WayNo come straight from MedItem here, and
                // WayNo1 is the constant 0.
                case 1:
                    //一般藥品
                    _Sql.Command.Add("SELECT a.ChartNo,");
                    _Sql.Command.Add("       b.VisitNo,");
                    // VisitDate from VisitRecord is returned under the name AdmitTime. Every
                    // branch uses that alias, so readers of the result find the visit date only
                    // under AdmitTime.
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
                    // SeqNo is returned as stored. Its sign is what separates several pairs of
                    // branches: 1 and 9, 14 and 15, and the positive-only branches 10 and 11 from
                    // the negative-only branches 12, 13 and 15.
                    _Sql.Command.Add("       c.SeqNo,");
                    _Sql.Command.Add("       c.AccountNo,");
                    _Sql.Command.Add("       c.IsSelf,");
                    _Sql.Command.Add("       b.MedType,");
                    // The code set's MedType is aliased DrugType so it can sit beside the order's
                    // MedType in one result row. Both columns exist in every branch, but only the
                    // order's MedType is used by the filters.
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
                    // WayNo1 is the constant 0 here rather than the code set's WayNo. The branches
                    // that read e.WayNo into this column are 2, 3, 6, 7, 8, 12 and 13, and all the
                    // others return 0.
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    // Remark is an empty string in every branch except 4, 5, 10 and 11, which fill
                    // it with a fixed non-empty text.
                    _Sql.Command.Add("       '' as Remark ");
                    // The FROM list is comma-separated and its join conditions sit in the WHERE
                    // clause, so each join acts as an inner join. An item appears only if its
                    // visit, its order, an InPatient row for the visit and a MedCodeSet row for
                    // its ItemCode all exist. InPatient d contributes no columns and is matched on
                    // VisitNo alone, so a visit with two InPatient rows returns every qualifying
                    // item twice.
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    // Each branch refers to @VisitNo and @VisitZone once, and the visit must match
                    // on both values. A correct visit number paired with a different zone returns
                    // no rows.
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    // TranCode is compared as text. Codes such as '2', '5' or '9' satisfy >= '2',
                    // while '0' and '1' do not. A letter code like 'D' sorts after the digits
                    // under the usual collations and would also pass the lower bound, which is why
                    // it is removed explicitly.
                    _Sql.Command.Add("   AND b.TranCode  >='2'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType  < 2000 ");
                    // ExpandTime here, and TreatTime further down, are held against fixed cutoff
                    // literals. Rows older than those cutoffs are never picked up by this branch,
                    // whatever their status or AccountNo.
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    // Only items whose AccountNo is zero or negative qualify. All sixteen branches
                    // carry this same test, so an item with a positive AccountNo never appears in
                    // any result of this method.
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    // TreatStatus must be 'Y', 'O' or 'B'. The discharge branches 4, 5, 10 and 11
                    // instead require an empty TreatStatus, and branch 6 accepts either set.
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    // Items coded 'OTHERS' are excluded in every branch. In branch 16 the exact
                    // match on 'ZC16' already rules them out.
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    // The MedCodeSet row is chosen by ItemCode and by a validity window that must
                    // contain the order's OrderTime, with both ends inclusive. If two code-set
                    // rows for one ItemCode have windows that both cover the OrderTime, the item
                    // is returned once for each. Branches 9, 12, 13, 14 and 15 test the window
                    // against the item's TreatTime instead of the OrderTime.
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    _Sql.Command.Add("   AND  c.SeqNo  > 0 ");
                    // A code-set row is kept when IsAddCount is 'False', or when it is 'True' and
                    // SaleRate is 0. For example, 'True' with SaleRate 0 passes, 'True' with
                    // SaleRate 5 is dropped, and any other IsAddCount value fails both arms of the
                    // OR. The outer parentheses keep the OR from detaching the conditions before
                    // it.
                    _Sql.Command.Add("   AND ((e.IsAddCount = 'False') or (e.IsAddCount = 'True' AND e.SaleRate = 0)) ");
                    // These seven item codes are left out of this branch, and branches 4 and 5
                    // apply the same exclusion. Branches 10 and 11 select exactly five of them, so
                    // the remaining two codes reach none of the discharge branches 4, 5, 10 or 11.
                    _Sql.Command.Add("   AND c.ItemCode not in ('HA01018','HA01023','HA01024','HA01025','HA01027','CHINESE','WATER') ");

                    break;
                // Case 2 takes orders with MedType 2000 or above and TranCode '5' or higher whose
                // code-set row has IsAccount 'True'. MedType 2112, MedType 2590 and item '11004-1'
                // are excluded; those are the values branches 6 and 7 select on. WayNo1 carries
                // the code set's WayNo here.
                case 2:
                    // 自費藥品是自費才扣費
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
                    // Unlike case 1, WayNo1 here is read from the code-set row matched by the
                    // validity window. A change to that window therefore also changes which WayNo
                    // is reported.
                    _Sql.Command.Add("       e.WayNo as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    // With TranCode >= '5', the text codes '5' to '9' pass while '2' to '4' do
                    // not. That keeps this branch apart from branches 3, 8, 13 and 15, which
                    // require TranCode between '2' and '4'.
                    _Sql.Command.Add("   AND b.TranCode  >='5'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType  >= 2000 ");
                    _Sql.Command.Add("   AND b.MedType  <> 2112 ");
                    // This test is on the item rather than the order. An '11004-1' item is
                    // excluded even when its order's MedType would otherwise qualify.
                    _Sql.Command.Add("   AND c.ItemCode <> '11004-1' ");
                    _Sql.Command.Add("   AND b.MedType  <> 2590 ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    // IsAccount 'True' is also required by branches 3 and 8. Branches 9 and 14
                    // require 'False', and the rest do not test IsAccount at all.
                    _Sql.Command.Add("   AND e.IsAccount  =  'True' ");

                    break;
                // Case 3 narrows MedType to 2000 through 2499 or exactly 3540, with TranCode '2'
                // to '4' and IsAccount 'True'. Because that TranCode range lies entirely below
                // case 2's '5' bound, no row matches both branches. TreatUser is returned as an
                // empty string, and WayNo1 comes from the code set.
                case 3:
                    //門診包藥，急救不算入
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
                    // TreatUser is forced to an empty string here, and in branch 13, instead of
                    // MedItem's value. Callers reading TreatUser from these branches always get an
                    // empty string.
                    _Sql.Command.Add("       '' TreatUser,");
                    _Sql.Command.Add("       c.UpdateUser,");
                    _Sql.Command.Add("       c.UpdateTime,");
                    _Sql.Command.Add("       e.WayNo as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    // BETWEEN is inclusive and compares text, so '2', '3' and '4' pass. A
                    // two-character code such as '45' sorts after '4' and is left out.
                    _Sql.Command.Add("   AND b.TranCode  between '2' and '4'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    // The parentheses keep the OR inside the MedType test. Without them, AND would
                    // bind first, and any MedType 3540 row would match while skipping every
                    // condition written before it, including the visit and zone filters.
                    _Sql.Command.Add("   AND (b.MedType between 2000 and 2499 or b.MedType = 3540) ");
                    _Sql.Command.Add("   AND b.MedType  <> 2112 ");
                    _Sql.Command.Add("   AND c.ItemCode <> '11004-1' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    _Sql.Command.Add("   AND e.IsAccount  =  'True' ");

                    break;
                // Case 4 returns discharge items from MedType 1400 to 1499 orders with TranCode
                // exactly '2', an empty TreatStatus and a negative TotQty. ExpandTime and
                // PreExecTime are replaced by the server's current time from GetDate(), so two
                // calls made at different moments return different values for the same item.
                // Remark carries the fixed text used only by branches 4, 5, 10 and 11.
                case 4:
                    //一般藥品出院帶回
                    _Sql.Command.Add("SELECT a.ChartNo,");
                    _Sql.Command.Add("       b.VisitNo,");
                    _Sql.Command.Add("       a.VisitDate AdmitTime,");
                    _Sql.Command.Add("       a.VisitZone,");
                    _Sql.Command.Add("       a.PtType,");
                    _Sql.Command.Add("       b.OrderNo,");
                    // GetDate() is evaluated by the database server when the query runs. The
                    // returned times follow the server clock, not the clock of the calling
                    // machine.
                    _Sql.Command.Add("       GetDate() as ExpandTime,");
                    _Sql.Command.Add("       GetDate() as PreExecTime,");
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
                    // Adding a number to a SQL Server datetime adds that many days. TotQty is
                    // always negative in this branch, so TotQty * -1 is positive and the computed
                    // TreatTime lies after the current time. For example, a TotQty of -3 gives
                    // GetDate() + 3, three days ahead.
                    _Sql.Command.Add("       ( GetDate() + c.TotQty * -1) as TreatTime,");
                    _Sql.Command.Add("       b.OrderUser,");
                    _Sql.Command.Add("       b.VsDrNo,");
                    _Sql.Command.Add("       b.ExecUser,");
                    _Sql.Command.Add("       b.TranCode,");
                    _Sql.Command.Add("       c.TreatUser,");
                    _Sql.Command.Add("       c.UpdateUser,");
                    _Sql.Command.Add("       c.UpdateTime,");
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '出院带回' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  ='2'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType between '1400' and '1499' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    // An empty TreatStatus is required here, the opposite of branches 1 to 3 and 7
                    // to 16, so items with status 'Y', 'O' or 'B' never reach the discharge
                    // branches.
                    _Sql.Command.Add("   AND c.TreatStatus ='' ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    // Only negative TotQty rows come through here. Case 5 takes TotQty above zero
                    // under otherwise identical filters, and a TotQty of 0 falls in neither
                    // branch.
                    _Sql.Command.Add("   AND c.TotQty < 0");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    _Sql.Command.Add("   AND c.ItemCode not in ('HA01018','HA01023','HA01024','HA01025','HA01027','CHINESE','WATER') ");
                    break;
                // Case 5 mirrors case 4 for a positive TotQty. ExpandTime and PreExecTime are
                // still GetDate(), but TreatTime is MedItem's own value, since the day arithmetic
                // of case 4 relies on a negative quantity.
                case 5:
                    //自費藥品出院帶回
                    _Sql.Command.Add("SELECT a.ChartNo,");
                    _Sql.Command.Add("       b.VisitNo,");
                    _Sql.Command.Add("       a.VisitDate AdmitTime,");
                    _Sql.Command.Add("       a.VisitZone,");
                    _Sql.Command.Add("       a.PtType,");
                    _Sql.Command.Add("       b.OrderNo,");
                    _Sql.Command.Add("       GetDate() as ExpandTime,");
                    _Sql.Command.Add("       GetDate() as PreExecTime,");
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
                    // TreatTime is read as stored here. A positive TotQty put through case 4's
                    // formula would give a time before now.
                    _Sql.Command.Add("       c.TreatTime,");
                    _Sql.Command.Add("       b.OrderUser,");
                    _Sql.Command.Add("       b.VsDrNo,");
                    _Sql.Command.Add("       b.ExecUser,");
                    _Sql.Command.Add("       b.TranCode,");
                    _Sql.Command.Add("       c.TreatUser,");
                    _Sql.Command.Add("       c.UpdateUser,");
                    _Sql.Command.Add("       c.UpdateTime,");
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '出院带回' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  ='2'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType between '1400' and '1499' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus ='' ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND c.TotQty > 0");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    _Sql.Command.Add("   AND c.ItemCode not in ('HA01018','HA01023','HA01024','HA01025','HA01027','CHINESE','WATER') ");
                    break;
                // Case 6 takes only MedType 2590 orders. Unlike the other branches, it puts no
                // lower bound on TranCode, accepts an empty TreatStatus as well as 'Y', 'O' and
                // 'B', and adds an OrderTime cutoff. The only TranCode it rejects is 'D'.
                case 6:
                    //急救藥品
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
                    // TreatTime is the order's OrderTime rather than the item's own time. Branch 8
                    // does the same, so every item of one order gets the same TreatTime in these
                    // two branches.
                    _Sql.Command.Add("       b.OrderTime TreatTime,");
                    _Sql.Command.Add("       b.OrderUser,");
                    _Sql.Command.Add("       b.VsDrNo,");
                    _Sql.Command.Add("       b.ExecUser,");
                    _Sql.Command.Add("       b.TranCode,");
                    // TreatUser is filled from the order's OrderUser, matching the OrderTime
                    // substitution for TreatTime; branch 8 does the same.
                    _Sql.Command.Add("       b.OrderUser TreatUser,");
                    _Sql.Command.Add("       c.UpdateUser,");
                    _Sql.Command.Add("       c.UpdateTime,");
                    _Sql.Command.Add("       e.WayNo as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType  = 2590 ");
                    // This branch uses its own ExpandTime cutoff and adds an OrderTime cutoff, so
                    // its date window differs from that of branches 1 to 5.
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND b.OrderTime >='2009/10/1' ");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B','') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    // InPatient's DischargeTime must equal a fixed far-future literal. This is the
                    // only branch that filters on the InPatient row itself, and a visit whose
                    // DischargeTime holds any other value yields nothing here.
                    _Sql.Command.Add("   AND d.DischargeTime ='2999/12/31' ");
                    _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    break;
                // Case 7 selects items whose order has MedType 2112 or whose own ItemCode is
                // '11004-1', with TranCode '6' or higher and an OrderTime cutoff. It has no
                // IsAccount condition. Branches 2, 3, 12, 13 and 15 exclude this MedType or item
                // code.
                case 7:
                    //管灌藥品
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
                    _Sql.Command.Add("       e.WayNo as WayNo1 ,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  >='6'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    // The parentheses keep this OR self-contained. Without them, AND would bind
                    // first, and an '11004-1' item would match while ignoring every condition
                    // before it, including the visit and zone filters.
                    _Sql.Command.Add("   AND ( b.MedType  = 2112  or c.ItemCode = '11004-1' )");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    // This OrderTime cutoff is specific to this branch. Items of older orders are
                    // never returned here, even if every other condition holds.
                    _Sql.Command.Add("   AND b.OrderTime >='2010/10/1' ");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    break;
                // Case 8 covers MedType 2500 through 2599 except 2590, with TranCode '2' to '4',
                // IsAccount 'True' and its own OrderTime cutoff. The 2590 orders this branch skips
                // are the ones case 6 takes. Like case 6, it reports the order's OrderTime and
                // OrderUser as TreatTime and TreatUser.
                case 8:
                    //靜脈注射藥品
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
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  between  '2' and '4' ");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND (b.MedType between 2500 and 2599 ) ");
                    _Sql.Command.Add("   AND b.MedType  <> 2590 ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    // The OrderTime cutoff here is separate from the ExpandTime and TreatTime
                    // cutoffs; an item must pass all three.
                    _Sql.Command.Add("   AND b.OrderTime >='2010/2/19' ");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    _Sql.Command.Add("   AND e.IsAccount  =  'True' ");
                    break;
                // Case 9 is the negative-SeqNo counterpart of case 1 for MedType below 2000. It
                // drops the 1400 to 1499 band that cases 4, 5, 10 and 11 select from, requires
                // IsAccount 'False', uses its own TreatTime cutoff, and matches the code-set
                // window against the item's TreatTime.
                case 9:
                    //自費藥品，自費才扣費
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
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  >='2'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType  < 2000 ");
                    _Sql.Command.Add("   AND b.MedType not between '1400' and '1499' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2010/3/22' ");
                    // A negative SeqNo is required. Case 1 requires a positive one, so the two
                    // branches split the sub-2000 MedType items by the sign of SeqNo.
                    _Sql.Command.Add("   AND c.SeqNo < 0 ");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    // The window here uses the item's TreatTime. An item whose TreatTime falls
                    // outside every window for its code returns nothing, even if its order's
                    // OrderTime is covered.
                    _Sql.Command.Add("   AND e.EndTime   >= c.TreatTime ");
                    _Sql.Command.Add("   AND e.StartTime <= c.TreatTime ");
                    _Sql.Command.Add("   AND e.IsAccount  =  'False' ");
                    break;
                // Case 10 is case 4 restricted to the five listed item codes with a positive
                // SeqNo. It keeps a negative TotQty, the computed TreatTime, GetDate() for
                // ExpandTime and PreExecTime, and the shared discharge Remark.
                case 10:
                    //自費藥品，自費才扣費	出院帶回
                    #region
                    _Sql.Command.Add("SELECT a.ChartNo,");
                    _Sql.Command.Add("       b.VisitNo,");
                    _Sql.Command.Add("       a.VisitDate AdmitTime,");
                    _Sql.Command.Add("       a.VisitZone,");
                    _Sql.Command.Add("       a.PtType,");
                    _Sql.Command.Add("       b.OrderNo,");
                    _Sql.Command.Add("       GetDate() as ExpandTime,");
                    _Sql.Command.Add("       GetDate() as PreExecTime,");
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
                    // This uses the same day arithmetic as case 4. A TotQty of -1 yields a
                    // TreatTime one day after the current server time.
                    _Sql.Command.Add("       ( GetDate() + c.TotQty * -1) as TreatTime,");
                    _Sql.Command.Add("       b.OrderUser,");
                    _Sql.Command.Add("       b.VsDrNo,");
                    _Sql.Command.Add("       b.ExecUser,");
                    _Sql.Command.Add("       b.TranCode,");
                    _Sql.Command.Add("       c.TreatUser,");
                    _Sql.Command.Add("       c.UpdateUser,");
                    _Sql.Command.Add("       c.UpdateTime,");
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '出院带回' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  ='2'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType between '1400' and '1499' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus ='' ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND c.TotQty < 0");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    _Sql.Command.Add("   AND c.SeqNo > 0 ");
                    // Only these five codes qualify, the complement of case 4's exclusion list
                    // apart from 'CHINESE' and 'WATER'. An item with any other code never reaches
                    // this branch.
                    _Sql.Command.Add("   AND c.ItemCode in ('HA01018','HA01023','HA01024','HA01025','HA01027') ");
                    break;
                #endregion
                // Case 11 is case 5 for the same five item codes with a positive SeqNo: a positive
                // TotQty and MedItem's own TreatTime. Cases 10 and 11 split on the sign of TotQty
                // exactly as cases 4 and 5 do.
                case 11:
                    //自費藥品，自費才扣費	    ;門診出院帶回
                    #region
                    _Sql.Command.Add("SELECT a.ChartNo,");
                    _Sql.Command.Add("       b.VisitNo,");
                    _Sql.Command.Add("       a.VisitDate AdmitTime,");
                    _Sql.Command.Add("       a.VisitZone,");
                    _Sql.Command.Add("       a.PtType,");
                    _Sql.Command.Add("       b.OrderNo,");
                    _Sql.Command.Add("       GetDate() as ExpandTime,");
                    _Sql.Command.Add("       GetDate() as PreExecTime,");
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
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '出院带回' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  ='2'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType between '1400' and '1499' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus ='' ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
                    _Sql.Command.Add("   AND c.TotQty > 0");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    // A positive SeqNo is required here as in case 10. Items with these codes and
                    // a SeqNo of zero or below are returned by neither branch.
                    _Sql.Command.Add("   AND c.SeqNo > 0 ");
                    _Sql.Command.Add("   AND c.ItemCode in ('HA01018','HA01023','HA01024','HA01025','HA01027') ");
                    break;
                #endregion
                // Case 12 repeats case 2's MedType and TranCode filters, also drops MedType 7650,
                // and picks negative-SeqNo items by PreAccountDate instead of TreatTime. It has no
                // IsAccount test, and it matches the code-set window against the item's TreatTime.
                case 12:
                    //補登價自費藥品
                    #region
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
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  >='5'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType  >= 2000 ");
                    _Sql.Command.Add("   AND b.MedType  <> 2112 ");
                    _Sql.Command.Add("   AND c.ItemCode <> '11004-1' ");
                    _Sql.Command.Add("   AND b.MedType  <> 2590 ");
                    // MedType 7650 is excluded here and in branches 14 and 15.
                    _Sql.Command.Add("   AND b.MedType <> 7650 ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    // PreAccountDate must hold a real value on or after the cutoff. The following
                    // <> test removes rows still carrying the far-future literal, which would
                    // otherwise pass the >= comparison.
                    _Sql.Command.Add("   AND c.PreAccountDate >= '2010/5/3'");
                    _Sql.Command.Add("   AND c.PreAccountDate <> '2999/12/31'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= c.TreatTime");
                    _Sql.Command.Add("   AND e.StartTime   <= c.TreatTime");
                    _Sql.Command.Add("   AND c.SeqNo < 0 ");
                    break;
                #endregion
                // Case 13 is a negative-SeqNo counterpart of case 3, selected by PreAccountDate,
                // over a wider MedType band: 2000 to 2599 or 3540, minus 2112 and 2590, with
                // TranCode '2' to '4'. Like case 3 it blanks TreatUser and takes WayNo1 from the
                // code set. Unlike case 3, it has no IsAccount test.
                case 13:
                    // 補登價自費中西藥，自費才扣費
                    #region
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
                    _Sql.Command.Add("       '' TreatUser,");
                    _Sql.Command.Add("       c.UpdateUser,");
                    _Sql.Command.Add("       c.UpdateTime,");
                    _Sql.Command.Add("       e.WayNo as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  between '2' and '4' ");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    // As in case 3, the parentheses confine the OR. Otherwise a MedType 3540 row
                    // would slip past every earlier condition, including the visit match.
                    _Sql.Command.Add("   AND (b.MedType between 2000 and 2599 or b.MedType = 3540) ");
                    _Sql.Command.Add("   AND b.MedType  <> 2112 ");
                    _Sql.Command.Add("   AND b.MedType  <> 2590 ");
                    _Sql.Command.Add("   AND c.ItemCode <> '11004-1' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    // This PreAccountDate pair works as in case 12: the value must be at or after
                    // the cutoff and must not be the far-future literal.
                    _Sql.Command.Add("   AND c.PreAccountDate >= '2010/5/3'");
                    _Sql.Command.Add("   AND c.PreAccountDate <> '2999/12/31'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= c.TreatTime");
                    _Sql.Command.Add("   AND e.StartTime   <= c.TreatTime");
                    _Sql.Command.Add("   AND c.SeqNo < 0 ");
                    break;

                #endregion
                // Case 14 takes positive-SeqNo items of MedType 7000 to 7999 orders other than
                // 7650, with TranCode '2' or higher and IsAccount 'False', excluding a fixed set
                // of NhiCode values. Eligibility follows PreAccountDate, and the code-set window
                // is matched against the item's TreatTime.
                case 14:
                    //退費藥事處方
                    #region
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
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  >='2'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType between  7000  and 7999 ");
                    _Sql.Command.Add("   AND b.MedType <> 7650 ");
                    // The NhiCode exclusion combines single codes with inclusive text ranges
                    // compared character by character. Any code that sorts between the bounds is
                    // removed: for example, '37040C' lies between '37034B' and '37041B'. A
                    // code-set row with a NULL NhiCode fails NOT IN and NOT BETWEEN alike, so such
                    // items never appear in this branch.
                    _Sql.Command.Add("   AND e.NhiCode not in ('57027B', '57019C', '57003C', '47037B', '47038B','47041C','47070B','53031C','57017B','57021C') ");
                    _Sql.Command.Add("   AND e.NhiCode not between '37034B' and '37041B' ");
                    _Sql.Command.Add("   AND e.NhiCode not between '57120B' and '57122B' ");
                    _Sql.Command.Add("   AND e.NhiCode not between '48011C' and '48013C' ");
                    _Sql.Command.Add("   AND e.NhiCode not in ('39004C' ) ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.PreAccountDate >= '2010/6/21' ");
                    _Sql.Command.Add("   AND c.PreAccountDate <> '2999/12/31'");
                    // A positive SeqNo is required here, while case 15 requires a negative one.
                    // Together they split these order types by the sign of SeqNo.
                    _Sql.Command.Add("   AND c.SeqNo > 0 ");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime   >= c.TreatTime ");
                    _Sql.Command.Add("   AND e.StartTime <= c.TreatTime");
                    _Sql.Command.Add("   and e.IsAccount='False'");
                    break;
                #endregion
                // Case 15 is the negative-SeqNo partner of case 14. It takes MedType 7000 and
                // above other than 7650, excludes item '11004-1', requires TranCode '2' to '4',
                // and has neither an NhiCode nor an IsAccount test.
                case 15:
                    // 退費補登價藥事處方，自費才扣費
                    #region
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
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  between '2' and '4' ");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    // This has no upper bound, unlike case 14, so orders with MedType 8000 and
                    // above, the band case 16 draws from, also qualify when their TranCode is '2'
                    // to '4'.
                    _Sql.Command.Add("   AND b.MedType >= 7000 ");
                    _Sql.Command.Add("   AND b.MedType <> 7650 ");
                    _Sql.Command.Add("   AND c.ItemCode <> '11004-1' ");
                    _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.PreAccountDate >= '2010/6/21' ");
                    _Sql.Command.Add("   AND c.PreAccountDate <> '2999/12/31'");
                    _Sql.Command.Add("   AND c.SeqNo < 0 ");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime   >= c.TreatTime ");
                    _Sql.Command.Add("   AND e.StartTime <= c.TreatTime");
                    break;
                #endregion
                // Case 16 returns only the item coded 'ZC16' from orders of MedType 8000 and above
                // with TranCode '5' or higher. It has no ExpandTime cutoff and uses its own
                // TreatTime cutoff.
                case 16:
                    //膿瘡紗布/泡棉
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
                    // OldCode is not read from MedCodeSet here but fixed to the literal '01005'
                    // for every row, so the code set's own OldCode for ZC16 never reaches the
                    // result.
                    _Sql.Command.Add("       '01005' OldCode,");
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
                    _Sql.Command.Add("       0 as WayNo1,");
                    _Sql.Command.Add("       c.KeepTime,");
                    _Sql.Command.Add("       c.PreAccountDate,");
                    _Sql.Command.Add("       c.InvLoc,");
                    _Sql.Command.Add("       b.MedSummary,");
                    _Sql.Command.Add("       '' as Remark ");
                    _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
                    _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                    _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
                    _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
                    _Sql.Command.Add("   AND b.TranCode  >='5'");
                    _Sql.Command.Add("   AND b.TranCode  <>'D'");
                    _Sql.Command.Add("   AND b.MedType  >= 8000 ");
                    _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                    _Sql.Command.Add("   AND c.AccountNo <= 0 ");
                    _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                    _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                    _Sql.Command.Add("   AND c.TreatTime >= '2009/8/30'");
                    _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
                    _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
                    _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                    _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                    // The exact match on 'ZC16' makes this the narrowest branch: at most the ZC16
                    // items of the visit, multiplied only by duplicate InPatient or code-set rows.
                    _Sql.Command.Add("   AND c.ItemCode = 'ZC16' ");
                    break;
            }

            // The parameters are assigned only after the full command text exists. sZone binds to
            // @VisitZone and VisitNo to @VisitNo, both as strings, and these assignments run
            // whatever value iCount had.
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("VisitZone").AsString = sZone;

            // Returns the DataTable produced by ExecuteQuery. No matching rows means no item of
            // this visit and zone met the chosen branch's filters.
            return _Sql.ExecuteQuery();
        }
    }
}
