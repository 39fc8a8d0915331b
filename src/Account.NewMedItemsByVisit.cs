/*
 * Builds and runs one of ten SELECT statements that return order-item rows (MedItem joined to
 * MedOrder, VisitRecord, InPatient and MedCodeSet) for a single visit and zone, and returns them
 * as a DataTable. The integer selector picks the variant, and each variant admits different order
 * types, transaction codes, SeqNo signs, status values and item codes. Every variant keeps only
 * items whose AccountNo is zero or negative. Every variant returns the same column names in the
 * same order, so callers can read results from different selectors the same way. The SQL text is
 * appended line by line to the shared _Sql command, then the two named parameters are filled in
 * and the query is executed.
 */
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace BRARARIO.Common
{
public partial class Account
{
    public DataTable GetNewMedItemd(string sZone, string VisitNo, int iCount)
    {
        
        // Resets the shared command buffer before any text is added. The branches below only call
        // Add, so skipping this would run the new lines after whatever an earlier query on _Sql
        // left behind.
        _Sql.Command.Clear();

        // Selector 1 takes orders with MedType below 2000 and TranCode from '2' upward, and items
        // with a positive SeqNo. The price code must either not be counted (IsAddCount 'False') or
        // be counted with a zero SaleRate.
        if (iCount == 1)
        {
            // The column list is the same in all ten selectors and in the same order. A new column
            // must be added to every branch at the same position, or the result shape will vary
            // with iCount.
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
            // WayNo1 is the constant 0 in selectors 1, 5, 6, 7, 8, 9 and 10 and e.WayNo in
            // selectors 2, 3 and 4. This keeps the column present in every variant, so the
            // DataTable schema does not change with iCount.
            _Sql.Command.Add("       0 as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            // Remark is an empty string in every variant; it only reserves the column in the
            // result.
            _Sql.Command.Add("       '' as Remark ");
            // The comma-separated FROM list is an inner join driven by the WHERE clause. InPatient
            // (d) adds no columns, but its join on VisitNo means a visit with no InPatient row
            // returns nothing. Several InPatient rows for one visit would repeat each item.
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            // @VisitNo and @VisitZone appear in every branch and are filled only after the text is
            // built. Both must match the same VisitRecord row or the result is empty.
            _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
            _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
            // TranCode is compared as text, so >= '2' also admits letters, which sort after digits
            // in the usual collations. The separate <> 'D' line is what keeps 'D' out: 'A' passes
            // both tests, while 'D' passes this one and fails the next.
            _Sql.Command.Add("   AND b.TranCode  >='2'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType  < 2000 ");
            // The ExpandTime and TreatTime lower bounds are literals written into the text, not
            // parameters. Moving one means editing each branch that repeats it.
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            // Only items with AccountNo zero or negative come back, in every variant. An item with
            // AccountNo 1 is excluded whatever iCount is.
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");           
            // Selector 4 is the only variant that also admits an empty TreatStatus.
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
            // CONVERT style 120 yields 'yyyy-mm-dd', the date part only, so this bound is midnight
            // at the start of the server's current day. Items treated earlier today are left out
            // and only earlier days qualify. Selector 4 has no such upper bound.
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            // MedCodeSet can hold several rows per ItemCode. The join keeps those whose
            // StartTime..EndTime window contains the order's OrderTime, both ends inclusive.
            // Selectors 5, 7, 8 and 9 test the window against the item's TreatTime instead.
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime"); 
            // SeqNo > 0 separates selector 1 from selector 5, which takes SeqNo < 0 under
            // otherwise similar order filters. An item with SeqNo 0 matches neither.
            _Sql.Command.Add("   AND  c.SeqNo  > 0 ");
            // The parentheses keep the OR inside this one condition. With IsAddCount 'True' a row
            // passes only when SaleRate is 0, and any IsAddCount value other than 'False' or
            // 'True' fails.
            _Sql.Command.Add("   AND ((e.IsAddCount = 'False') or (e.IsAddCount = 'True' AND e.SaleRate = 0)) ");
            // Excludes seven item codes. Five of them are exactly the codes selector 6 selects, so
            // selectors 1 and 6 never return the same item code.
            _Sql.Command.Add("   AND c.ItemCode not in ('HA01018','HA01023','HA01024','HA01025','HA01027','CHINESE','WATER') ");

        }
        else if (iCount == 2)
        {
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
            // The '5' bound is compared as text like the '2' bound in selector 1, so letters other
            // than 'D' still pass.
            _Sql.Command.Add("   AND b.TranCode  >='5'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType  >= 2000 ");
            _Sql.Command.Add("   AND b.MedType  <> 2112 ");
            _Sql.Command.Add("   AND c.ItemCode <> '11004-1' ");
            _Sql.Command.Add("   AND b.MedType  <> 2590 ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'"); 
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");           
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            // IsAccount is compared as the text 'True'. Selectors 2 and 4 require 'True', selector
            // 8 requires 'False', and the other selectors do not test it.
            _Sql.Command.Add("   AND e.IsAccount  =  'True' ");

        }
        else if (iCount == 3)
        {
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
            // The parentheses matter because AND binds tighter than OR. Without them, an item
            // coded '11004-1' could match through the OR alone, skipping the visit number, zone
            // and TranCode tests written before it, and pull rows from unrelated visits.
            _Sql.Command.Add("   AND ( b.MedType  = 2112  or c.ItemCode = '11004-1' )");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'"); 
            // Selectors 3 and 4 add an OrderTime lower bound on top of the ExpandTime one, each
            // with its own literal.
            _Sql.Command.Add("   AND b.OrderTime >='2010/10/1' ");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            
        }
        else if (iCount == 4)
        {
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
            // TreatTime and TreatUser are filled from the order's OrderTime and OrderUser, not
            // from the item, under the same column names. Code reading TreatTime from this result
            // gets the order time when iCount is 4.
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
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType  = 2590 ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/5'");
            _Sql.Command.Add("   AND b.OrderTime >='2009/10/1' ");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            // The extra empty string admits items with a blank TreatStatus, which every other
            // selector drops. A NULL TreatStatus still fails an IN test.
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B','') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'"); 
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            // Keeps only visits whose InPatient row has DischargeTime equal to this literal. A
            // visit with any other DischargeTime returns nothing for this selector.
            _Sql.Command.Add("   AND d.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND e.IsAccount  =  'True' ");
        }
        else if (iCount == 5)
        {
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
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'"); 
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2010/3/22' ");
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120) ");
            _Sql.Command.Add("   AND c.SeqNo < 0 ");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            // The price-code row is picked by the item's own TreatTime here. An order placed
            // inside one MedCodeSet window but treated after that window closes links to the row
            // covering the treatment time instead.
            _Sql.Command.Add("   AND e.EndTime   >= c.TreatTime ");
            _Sql.Command.Add("   AND e.StartTime <= c.TreatTime ");

        }
        else if (iCount == 6)
        {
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
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'"); 
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.SeqNo > 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2010/3/22' ");
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime   >= b.OrderTime ");
            _Sql.Command.Add("   AND e.StartTime <= b.OrderTime ");
            _Sql.Command.Add("   AND c.ItemCode in ('HA01018','HA01023','HA01024','HA01025','HA01027') ");
            
        }
        else if (iCount == 7)
        {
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
            _Sql.Command.Add("   AND b.TranCode  >='5'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            _Sql.Command.Add("   AND b.MedType >= 2000 ");
            // MedType 7650 is excluded here and in selectors 8 and 9, but selector 2 does not
            // exclude it.
            _Sql.Command.Add("   AND b.MedType <> 7650 ");
            _Sql.Command.Add("   AND b.MedType  <> 2112  ");
            _Sql.Command.Add("   AND c.ItemCode <> '11004-1' ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'"); 
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.AccountNo <= 0 ");
            _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            // PreAccountDate must be on or after a fixed cutoff and must not equal the literal on
            // the next line. Selectors 7, 8 and 9 use this pair, with 8 and 9 sharing a later
            // cutoff than 7.
            _Sql.Command.Add("   AND c.PreAccountDate >= '2010/5/3' ");
            _Sql.Command.Add("   AND c.PreAccountDate <> '2999/12/31'");
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120) ");

            
            // Negative SeqNo, as in selectors 5 and 9; the MedCodeSet window below is tested
            // against TreatTime.
            _Sql.Command.Add("   AND c.SeqNo < 0 ");
               _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime   >= c.TreatTime ");
            _Sql.Command.Add("   AND e.StartTime <= c.TreatTime");

        }
        else if (iCount == 8)
        {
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
            // BETWEEN is inclusive at both ends, so MedType 7000 and 7999 both qualify.
            _Sql.Command.Add("   AND b.MedType between  7000  and 7999 ");
            _Sql.Command.Add("   AND b.MedType <> 7650 ");
             _Sql.Command.Add("   AND e.NhiCode not in ('57027B', '57019C', '57003C', '47037B', '47038B','47041C','47070B','53031C','57017B','57021C') ");
            // These NhiCode ranges are compared as text, character by character, not as numbers.
            // '37040A' falls inside '37034B'..'37041B' because it sorts after the first and before
            // the second, so codes in the span with other suffix letters are excluded too. A NULL
            // NhiCode fails NOT IN and NOT BETWEEN alike, so such rows never come back from this
            // selector.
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
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120) ");
            _Sql.Command.Add("   AND c.SeqNo > 0 ");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime   >= c.TreatTime ");
            _Sql.Command.Add("   AND e.StartTime <= c.TreatTime");
            _Sql.Command.Add("   and e.IsAccount='False'");

        }
        else if (iCount == 9)
        {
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
            // This is a text BETWEEN: '3' and '4' qualify, and so would a longer code such as
            // '3A', but '40' sorts after '4' and is left out.
            _Sql.Command.Add("   AND b.TranCode  between '2' and '4' ");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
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
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120) ");
            _Sql.Command.Add("   AND c.SeqNo < 0 ");
            
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime   >= c.TreatTime ");
            _Sql.Command.Add("   AND e.StartTime <= c.TreatTime");
            
        }
        else if (iCount == 10)
        {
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
            // OldCode is a literal here, so every row from this selector carries the same value in
            // that column regardless of MedCodeSet.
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
            _Sql.Command.Add("   AND c.TreatTime < CONVERT(varchar(10), GETDATE(), 120)");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            _Sql.Command.Add("   AND c.ItemCode = 'ZC16' ");

        }
        // Parameters are set by name only after the text is complete, since every branch
        // references both @VisitNo and @VisitZone. The values are passed as parameters rather than
        // pasted into the SQL text.
        _Sql.ParamByName("VisitNo").AsString = VisitNo;
        _Sql.ParamByName("VisitZone").AsString = sZone;

        // The DataTable has the same column names whichever selector ran. Zero rows means no item
        // passed that selector's filters for this visit.
        return _Sql.ExecuteQuery();
    }
}
}
