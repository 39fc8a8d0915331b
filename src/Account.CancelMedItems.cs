/*
 * Reads medication item rows for one visit in one zone by joining visit, order, item, inpatient
 * and code-set tables, and returns them as a DataTable with the same column layout from each
 * method. All three methods reuse the shared _Sql object: they clear its command text, append the
 * query line by line, bind the @ parameters by name and run it. The first overload lists pending
 * billed items of a fixed order type range. The other two narrow the query to one item code and
 * account number, and differ only in which time the code-set row must cover.
 */
using System;
using System.Data;
using BRARARIO.Common;

namespace BRARARIO.Common
{
    public partial class Account
    {
        /// <summary>
        /// Returns every matching item for the visit, with no item or account filter, limited to
        /// orders with TranCode '2', MedType in the string range below, untreated items and account
        /// numbers above zero.
        /// </summary>
        public DataTable GetCencelNewMedItemd(String sZone, String VisitNo)
        {
            // _Sql is shared by every query on this object, so its old text is cleared first; two
            // calls running at once on the same Account would mix their SQL and parameters.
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
            // WayNo1 and Remark are constant columns, 0 and empty text on every row, so callers
            // get the same table shape as from the other two methods.
            _Sql.Command.Add("       0  as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark ");
            // The tables use comma joins, with the WHERE conditions doing the joining; InPatient
            // adds no columns and only keeps visits that have an InPatient row, and a visit with
            // two such rows would return each item twice.
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
            _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
            // Orders must carry TranCode '2', which also makes the <> 'D' test below always true
            // for rows that reach it.
            _Sql.Command.Add("   AND b.TranCode  ='2'");
            _Sql.Command.Add("   AND b.TranCode  <>'D'");
            // MedType is compared as text, so BETWEEN works by character order: '1450' passes,
            // while '1500' and '1399' fail.
            _Sql.Command.Add("   AND b.MedType between '1400' and '1499' ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            // Only items that already have an account number above zero and an empty TreatStatus
            // are returned; a null TreatStatus does not equal '' and is dropped too.
            _Sql.Command.Add("   AND c.AccountNo > 0 ");
            _Sql.Command.Add("   AND c.TreatStatus ='' ");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            // The code-set row joined for each item is the one whose StartTime..EndTime window
            // contains the order's OrderTime; if two windows for one ItemCode overlap, the item
            // appears once per matching window.
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            // Parameter values are bound by name after the full text is built, matching the
            // @VisitNo and @VisitZone markers in the WHERE clause.
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("VisitZone").AsString = sZone;
            // The result is whatever rows the query finds; the date cutoffs on ExpandTime and
            // TreatTime are fixed in the text, so older orders never appear.
            return _Sql.ExecuteQuery();
        }
        /// <summary>
        /// Looks up the rows for one item code and account number within the visit; unlike the
        /// first overload it does not filter on TranCode, MedType, TreatStatus or AccountNo &gt; 0,
        /// so items in any of those states are returned.
        /// </summary>
        public DataTable GetCencelNewMedItemd(String sZone, String VisitNo, String ItemCode, int AccountNo)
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
            _Sql.Command.Add("       0  as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark ");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
            _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
            // Exact matches on ItemCode and AccountNo replace the broad filters of the first
            // overload; an AccountNo of 0 matches only rows whose account number is 0.
            _Sql.Command.Add("   AND c.ItemCode = @ItemCode");
            _Sql.Command.Add("   AND c.AccountNo =@AccountNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
            _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
            // IsAddCount is compared as the strings 'False' and 'True'. For example, 'True' with
            // SaleRate 0 is kept, 'True' with SaleRate 12 is dropped, and any other value,
            // including null, is dropped.
            _Sql.Command.Add("   AND ((e.IsAddCount = 'False') or (e.IsAddCount = 'True' AND e.SaleRate = 0)) ");
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("ItemCode").AsString = ItemCode;
            // AccountNo is bound as an integer while the other parameters are bound as strings,
            // matching the numeric comparison on c.AccountNo.
            _Sql.ParamByName("AccountNo").AsInteger = AccountNo;
            return _Sql.ExecuteQuery();
        }
        /// <summary>
        /// Same query, parameters and filters as the four-argument GetCencelNewMedItemd, except
        /// that the code-set row is chosen by the item's TreatTime rather than by the order's
        /// OrderTime.
        /// </summary>
        public DataTable GetCencelNewMedItemd1(String sZone, String VisitNo, String ItemCode, int AccountNo)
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
            _Sql.Command.Add("       0  as WayNo1,");
            _Sql.Command.Add("       c.KeepTime,");
            _Sql.Command.Add("       c.PreAccountDate,");
            _Sql.Command.Add("       c.InvLoc,");
            _Sql.Command.Add("       b.MedSummary,");
            _Sql.Command.Add("       '' as Remark ");
            _Sql.Command.Add("  FROM VisitRecord a,MedOrder b,MedItem c,InPatient d,MedCodeSet e");
            _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
            _Sql.Command.Add("   AND a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND c.ItemCode = @ItemCode");
            _Sql.Command.Add("   AND c.AccountNo =@AccountNo ");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo ");
            _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
            _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
            _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
            _Sql.Command.Add("   AND c.TreatTime >= '2009/8/5'");
            _Sql.Command.Add("   AND d.VisitNo = b.VisitNo ");
            _Sql.Command.Add("   AND e.ItemCode = c.ItemCode ");
            // Choosing by TreatTime means that an item treated after a code-set change gets the
            // SaleRate, OldCode and DoseUnit valid at treatment. For example, an order placed
            // under one window but treated under the next joins the later row here and the earlier
            // row in the other overload.
            _Sql.Command.Add("   AND e.EndTime     >= c.TreatTime");
            _Sql.Command.Add("   AND e.StartTime   <= c.TreatTime");
            _Sql.Command.Add("   AND ((e.IsAddCount = 'False') or (e.IsAddCount = 'True' AND e.SaleRate = 0)) ");
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("ItemCode").AsString = ItemCode;
            _Sql.ParamByName("AccountNo").AsInteger = AccountNo;
            // Callers pick between this method and the OrderTime version according to which
            // code-set period should apply to the item.
            return _Sql.ExecuteQuery();
        }
    }
}
