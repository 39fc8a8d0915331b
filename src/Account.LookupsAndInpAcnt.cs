/*
 * Reads and writes hospital billing data through two command helpers on this class: _Sql, which
 * takes named @ parameters, and _OdbcIPD, which takes positional ? markers. Each method clears the
 * helper's shared Command text, appends SQL fragments, sets the parameters and then executes. Most
 * single-value lookups catch any exception and return an empty string, or -1 for UpdateInPatient,
 * so a missing row and a failed query look the same to the caller. The insert, the select and the
 * other update methods let exceptions propagate. Reversing a charge involves GetInpAcnt,
 * SelectInpAcnt and InsertInpAcnt: GetInpAcnt builds a negated copy of a charge row and marks the
 * original, SelectInpAcnt finds the charges grouped under it, and InsertInpAcnt writes an InpAcnt
 * row field by field.
 */
using System;
using System.Data;

namespace BRARARIO.Common
{
    public partial class Account
    {
        #region 類--醫囑
        /// <summary>
        /// Looks up the Way text for a route number in MedWaySet and returns it trimmed. Only WayNo
        /// reaches the query. If WayNo is null, no row matches, or the query fails, the catch
        /// returns the string form of DBNull.Value, which is empty.
        /// </summary>
        public string GetMedWay(object MedType, object WayNo)
        {
            try
            {
                // Clearing first is required because Command belongs to the shared helper. Without
                // it, this SELECT would be appended to the previous call's SQL text.
                this._Sql.Command.Clear();
                this._Sql.Command.Add("SELECT Way ");
                this._Sql.Command.Add("  FROM MedWaySet");
                this._Sql.Command.Add(" WHERE WayNo = @WayNo");

                this._Sql.ParamByName("WayNo").AsString = WayNo.ToString();
                DataTable dtbMedWay = this._Sql.ExecuteQuery();

                // Rows[0] throws when the result is empty, so an unknown WayNo is handled by the
                // catch below and does not return null.
                return dtbMedWay.Rows[0]["Way"].ToString().Trim();
            }
            catch
            {
                return Convert.ToString(DBNull.Value).Trim();
            }
        }

        /// <summary>
        /// Maps an English route name to a Method value through the _OdbcIPD connection. It falls
        /// back to the same empty result as GetMedWay when there is no match or an error occurs.
        /// </summary>
        public string GetMedMethod(string Way)
        {
            try
            {
                this._OdbcIPD.Command.Clear();
                this._OdbcIPD.Command.Add("SELECT Method ");
                this._OdbcIPD.Command.Add("  FROM MedMethod");
                this._OdbcIPD.Command.Add(" WHERE EngName = ?");

                // The SQL uses a positional ? marker, but the value is still set by the name
                // EngName. The helper pairs the two.
                this._OdbcIPD.ParamByName("EngName").AsString = Way;
                DataTable dtbMedMethod = this._OdbcIPD.ExecuteQuery();

                return dtbMedMethod.Rows[0]["Method"].ToString().Trim();
            }
            catch
            {
                return Convert.ToString(DBNull.Value).Trim();
            }
        }
        #endregion

        /// <summary>
        /// Translates an order item code into its OldCode. An empty string means the code is not
        /// mapped, ItemCode was null, or the query failed.
        /// </summary>
        public string GetMedCode(object ItemCode)
        {
            try
            {
                //醫令轉媒體碼（費用計算用）
                this._Sql.Command.Clear();
                // DISTINCT collapses duplicate mappings, but two different OldCodes for one
                // ItemCode would still give two rows. Because there is no ORDER BY, Rows[0] then
                // takes whichever row the database returns first.
                this._Sql.Command.Add("SELECT DISTINCT OldCode OldCode ");
                this._Sql.Command.Add("  FROM MedCode");
                this._Sql.Command.Add(" WHERE ItemCode = @ItemCode");
                this._Sql.ParamByName("ItemCode").AsString = ItemCode.ToString();
                DataTable dtbMedCode = this._Sql.ExecuteQuery();

                return dtbMedCode.Rows[0]["OldCode"].ToString().Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Finds an employee's division code by joining Division to EmpDivision on DivNo. An
        /// employee listed under several divisions gets the first joined row, in no guaranteed
        /// order.
        /// </summary>
        public string GetDivision(object EmpNo)
        {
            try
            {
                this._Sql.Command.Clear();
                this._Sql.Command.Add("SELECT a.DivCode ");
                this._Sql.Command.Add("  FROM Division a,EmpDivision b");
                this._Sql.Command.Add(" WHERE a.DivNo = b.DivNo");
                this._Sql.Command.Add("   AND b.EmpNo = @EmpNo");
                this._Sql.ParamByName("EmpNo").AsString = EmpNo.ToString();
                DataTable dtbDivision = this._Sql.ExecuteQuery();

                return dtbDivision.Rows[0]["DivCode"].ToString().Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the EmpCode stored for an employee number, or an empty string when there is no
        /// match or an error occurs.
        /// </summary>
        public string GetEmployee(object EmpNo)
        {
            try
            {
                this._Sql.Command.Clear();
                this._Sql.Command.Add("SELECT EmpCode ");
                this._Sql.Command.Add("  FROM Employee");
                this._Sql.Command.Add(" WHERE EmpNo = @EmpNo");
                this._Sql.ParamByName("EmpNo").AsString = EmpNo.ToString();
                DataTable dtbEmployee = this._Sql.ExecuteQuery();

                return dtbEmployee.Rows[0]["EmpCode"].ToString().Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns a doctor's degree, taking only Doctor rows that have no ExpireDate and have
        /// HasDelete set to 'N'. An expired or deleted doctor gives the empty fallback, just as an
        /// unknown code does.
        /// </summary>
        public string GetDrDegree(string DrCode)
        {
            try
            {
                this._OdbcIPD.Command.Clear();
                this._OdbcIPD.Command.Add("SELECT DrDegree ");
                this._OdbcIPD.Command.Add("  FROM Doctor");
                this._OdbcIPD.Command.Add(" WHERE DrCode = ?");
                this._OdbcIPD.Command.Add("   AND ExpireDate is null ");
                this._OdbcIPD.Command.Add("   AND HasDelete ='N' ");
                this._OdbcIPD.ParamByName("DrCode").AsString = DrCode;
                DataTable dtbDrDegree = this._OdbcIPD.ExecuteQuery();

                return dtbDrDegree.Rows[0]["DrDegree"].ToString().Trim();
            }
            catch
            {
                return Convert.ToString(DBNull.Value).Trim();
            }
        }

        /// <summary>
        /// Writes one InpAcnt row from the fields of the DataRow. It has no try/catch, so a
        /// conversion or database error reaches the caller. It returns the helper's ExecuteNonQuery
        /// result.
        /// </summary>
        public int InsertInpAcnt(DataRow InpAcnt)
        {
            this._OdbcIPD.Command.Clear();
            this._OdbcIPD.Command.Add("INSERT INTO InpAcnt");
            this._OdbcIPD.Command.Add("( ChartNo,");
            this._OdbcIPD.Command.Add("  CkInDate,");
            this._OdbcIPD.Command.Add("  DuplicateNo,");
            this._OdbcIPD.Command.Add("  AcntSeq,");
            this._OdbcIPD.Command.Add("  StartUseDate,");
            this._OdbcIPD.Command.Add("  EndUseDate,");
            this._OdbcIPD.Command.Add("  PriceCode,");
            this._OdbcIPD.Command.Add("  PriceCode2,");
            this._OdbcIPD.Command.Add("  PriceType,");
            this._OdbcIPD.Command.Add("  AcntNo,");
            this._OdbcIPD.Command.Add("  UseDate,");
            this._OdbcIPD.Command.Add("  IsCopy,");
            this._OdbcIPD.Command.Add("  RollbackAcntSeq,");
            this._OdbcIPD.Command.Add("  GroupSeq,");
            this._OdbcIPD.Command.Add("  IsCharge,");
            this._OdbcIPD.Command.Add("  IsSelf,");
            this._OdbcIPD.Command.Add("  IsEmg,");
            this._OdbcIPD.Command.Add("  OrigAmt,");
            this._OdbcIPD.Command.Add("  AddRate,");
            this._OdbcIPD.Command.Add("  DiscountRate,");
            this._OdbcIPD.Command.Add("  RealAmt,");
            this._OdbcIPD.Command.Add("  HasPayOrAr,");
            this._OdbcIPD.Command.Add("  Method,");
            this._OdbcIPD.Command.Add("  RuleUse,");
            this._OdbcIPD.Command.Add("  NonRuleUse,");
            this._OdbcIPD.Command.Add("  ExecMunite,");
            this._OdbcIPD.Command.Add("  StartDateTime,");
            this._OdbcIPD.Command.Add("  EndDateTime,");
            this._OdbcIPD.Command.Add("  SendPath,");
            this._OdbcIPD.Command.Add("  Qty,");
            this._OdbcIPD.Command.Add("  QtyNumerator,");
            this._OdbcIPD.Command.Add("  QtyDenominator,");
            this._OdbcIPD.Command.Add("  TQty,");
            this._OdbcIPD.Command.Add("  StockCode,");
            this._OdbcIPD.Command.Add("  IsAllPay,");
            this._OdbcIPD.Command.Add("  DoctorCode,");
            this._OdbcIPD.Command.Add("  Performer,");
            // Performtime is the only optional column. It is left out of the column list whenever
            // the source field converts to an empty string, which includes DBNull. That way no
            // empty value goes to Convert.ToDateTime, and the database decides what the column
            // holds.
            if (Convert.ToString(InpAcnt["Performtime"]) != "")
            {
                this._OdbcIPD.Command.Add("  Performtime,");
            }
            this._OdbcIPD.Command.Add("  ModifiedClerk,");
            this._OdbcIPD.Command.Add("  ModifiedTime,");
            this._OdbcIPD.Command.Add("  CashClerk,");
            this._OdbcIPD.Command.Add("  CashAmt,");
            this._OdbcIPD.Command.Add("  Remark,");
            this._OdbcIPD.Command.Add("  BillNo,");
            this._OdbcIPD.Command.Add("  MainDiv,");
            this._OdbcIPD.Command.Add("  DivCode,");
            this._OdbcIPD.Command.Add("  CreateTime,");
            this._OdbcIPD.Command.Add("  ProcessSystem,");
            this._OdbcIPD.Command.Add("  AvisoDate)");
            this._OdbcIPD.Command.Add(" VALUES ");
            // There are 37 markers here, one for each column from ChartNo through Performer. The
            // number of ? markers must stay equal to the number of listed columns.
            this._OdbcIPD.Command.Add("( ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            // This must use the same test as the column-list check above and the parameter
            // assignment below. If only one of the three changed, the column count and the marker
            // count would differ, giving 48 markers against 49 columns or the reverse.
            if (Convert.ToString(InpAcnt["Performtime"]) != "")
            {
                this._OdbcIPD.Command.Add("  ?,");
            }

            // These 11 markers cover ModifiedClerk through AvisoDate.
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?,");
            this._OdbcIPD.Command.Add("  ?)");


            // The assignments follow the same order as the columns and markers, and that order has
            // to be kept when columns are added.
            this._OdbcIPD.ParamByName("ChartNo").AsString = Convert.ToString(InpAcnt["ChartNo"]);
            // CkInDate and UseDate are turned into strings before parsing, so they parse under the
            // current culture. A DBNull value becomes "" and throws a FormatException.
            this._OdbcIPD.ParamByName("CkInDate").AsDateTime = Convert.ToDateTime(InpAcnt["CkInDate"].ToString());
            this._OdbcIPD.ParamByName("DuplicateNo").AsString = Convert.ToString(InpAcnt["DuplicateNo"]);
            this._OdbcIPD.ParamByName("AcntSeq").AsString = Convert.ToString(InpAcnt["AcntSeq"]);
            // Convert.ToDateTime on a DBNull field throws InvalidCastException. Every date except
            // Performtime must therefore be present in the row.
            this._OdbcIPD.ParamByName("StartUseDate").AsDateTime = Convert.ToDateTime(InpAcnt["StartUseDate"]);
            this._OdbcIPD.ParamByName("EndUseDate").AsDateTime = Convert.ToDateTime(InpAcnt["EndUseDate"]);
            this._OdbcIPD.ParamByName("PriceCode").AsString = Convert.ToString(InpAcnt["PriceCode"]);
            this._OdbcIPD.ParamByName("PriceCode2").AsString = Convert.ToString(InpAcnt["PriceCode2"]);
            this._OdbcIPD.ParamByName("PriceType").AsString = Convert.ToString(InpAcnt["PriceType"]);
            this._OdbcIPD.ParamByName("AcntNo").AsString = Convert.ToString(InpAcnt["AcntNo"]);
            this._OdbcIPD.ParamByName("UseDate").AsDateTime = Convert.ToDateTime(InpAcnt["UseDate"].ToString());
            this._OdbcIPD.ParamByName("IsCopy").AsString = Convert.ToString(InpAcnt["IsCopy"]);
            this._OdbcIPD.ParamByName("RollbackAcntSeq").AsString = Convert.ToString(InpAcnt["RollbackAcntSeq"]);
            this._OdbcIPD.ParamByName("GroupSeq").AsString = Convert.ToString(InpAcnt["GroupSeq"]);
            this._OdbcIPD.ParamByName("IsCharge").AsString = Convert.ToString(InpAcnt["IsCharge"]);
            this._OdbcIPD.ParamByName("IsSelf").AsString = Convert.ToString(InpAcnt["IsSelf"]);
            this._OdbcIPD.ParamByName("IsEmg").AsString = Convert.ToString(InpAcnt["IsEmg"]);
            // The amount and quantity fields are sent as strings, so the database does the numeric
            // conversion.
            this._OdbcIPD.ParamByName("OrigAmt").AsString = Convert.ToString(InpAcnt["OrigAmt"]);
            this._OdbcIPD.ParamByName("AddRate").AsString = Convert.ToString(InpAcnt["AddRate"]);
            this._OdbcIPD.ParamByName("DiscountRate").AsString = Convert.ToString(InpAcnt["DiscountRate"]);
            this._OdbcIPD.ParamByName("RealAmt").AsString = Convert.ToString(InpAcnt["RealAmt"]);
            this._OdbcIPD.ParamByName("HasPayOrAr").AsString = Convert.ToString(InpAcnt["HasPayOrAr"]);
            this._OdbcIPD.ParamByName("Method").AsString = Convert.ToString(InpAcnt["Method"]);
            this._OdbcIPD.ParamByName("RuleUse").AsString = Convert.ToString(InpAcnt["RuleUse"]);
            this._OdbcIPD.ParamByName("NonRuleUse").AsString = Convert.ToString(InpAcnt["NonRuleUse"]);
            this._OdbcIPD.ParamByName("ExecMunite").AsString = Convert.ToString(InpAcnt["ExecMunite"]);
            this._OdbcIPD.ParamByName("StartDateTime").AsDateTime = Convert.ToDateTime(InpAcnt["StartDateTime"]);
            this._OdbcIPD.ParamByName("EndDateTime").AsDateTime = Convert.ToDateTime(InpAcnt["EndDateTime"]);
            this._OdbcIPD.ParamByName("SendPath").AsString = Convert.ToString(InpAcnt["SendPath"]);
            this._OdbcIPD.ParamByName("Qty").AsString = Convert.ToString(InpAcnt["Qty"]);
            this._OdbcIPD.ParamByName("QtyNumerator").AsString = Convert.ToString(InpAcnt["QtyNumerator"]);
            this._OdbcIPD.ParamByName("QtyDenominator").AsString = Convert.ToString(InpAcnt["QtyDenominator"]);
            this._OdbcIPD.ParamByName("TQty").AsString = Convert.ToString(InpAcnt["TQty"]);
            this._OdbcIPD.ParamByName("StockCode").AsString = Convert.ToString(InpAcnt["StockCode"]);
            this._OdbcIPD.ParamByName("IsAllPay").AsString = Convert.ToString(InpAcnt["IsAllPay"]);
            this._OdbcIPD.ParamByName("DoctorCode").AsString = Convert.ToString(InpAcnt["DoctorCode"]);
            this._OdbcIPD.ParamByName("Performer").AsString = Convert.ToString(InpAcnt["Performer"]);
            if (Convert.ToString(InpAcnt["Performtime"]) != "")
            {
                // This is reached only when the text was non-empty, so a present Performtime that
                // cannot be parsed still throws.
                this._OdbcIPD.ParamByName("Performtime").AsDateTime = Convert.ToDateTime(InpAcnt["Performtime"]);
            }
            this._OdbcIPD.ParamByName("ModifiedClerk").AsString = Convert.ToString(InpAcnt["ModifiedClerk"]);
            this._OdbcIPD.ParamByName("ModifiedTime").AsDateTime = Convert.ToDateTime(InpAcnt["ModifiedTime"]);
            this._OdbcIPD.ParamByName("CashClerk").AsString = Convert.ToString(InpAcnt["CashClerk"]);
            this._OdbcIPD.ParamByName("CashAmt").AsString = Convert.ToString(InpAcnt["CashAmt"]);
            this._OdbcIPD.ParamByName("Remark").AsString = Convert.ToString(InpAcnt["Remark"]);
            this._OdbcIPD.ParamByName("BillNo").AsString = Convert.ToString(InpAcnt["BillNo"]);
            this._OdbcIPD.ParamByName("MainDiv").AsString = Convert.ToString(InpAcnt["MainDiv"]);
            this._OdbcIPD.ParamByName("DivCode").AsString = Convert.ToString(InpAcnt["DivCode"]);
            this._OdbcIPD.ParamByName("CreateTime").AsDateTime = Convert.ToDateTime(InpAcnt["CreateTime"]);
            this._OdbcIPD.ParamByName("ProcessSystem").AsString = Convert.ToString(InpAcnt["ProcessSystem"]);
            // AvisoDate is bound as a string rather than a date. The row built by GetInpAcnt sets
            // it to an empty string.
            this._OdbcIPD.ParamByName("AvisoDate").AsString = Convert.ToString(InpAcnt["AvisoDate"]);

            return this._OdbcIPD.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the live charges of one admission that are grouped under the charge being
        /// reversed. The admission is identified by ChartNo, CkInDate and DuplicateNo, and the rows
        /// are those whose GroupSeq equals the given row's RollBackAcntSeq.
        /// </summary>
        public DataTable SelectInpAcnt(DataRow InpAcnt)
        {
            this._OdbcIPD.Command.Clear();
            this._OdbcIPD.Command.Add("SELECT  ChartNo,");
            this._OdbcIPD.Command.Add("        CkInDate,");
            this._OdbcIPD.Command.Add("        DuplicateNo,");
            this._OdbcIPD.Command.Add("        AcntSeq,");
            this._OdbcIPD.Command.Add("        StartUseDate,");
            this._OdbcIPD.Command.Add("        EndUseDate,");
            this._OdbcIPD.Command.Add("        PriceCode,");
            this._OdbcIPD.Command.Add("        PriceCode2,");
            this._OdbcIPD.Command.Add("        PriceType,");
            this._OdbcIPD.Command.Add("        AcntNo,");
            this._OdbcIPD.Command.Add("        UseDate,");
            this._OdbcIPD.Command.Add("        IsCopy,");
            this._OdbcIPD.Command.Add("        RollbackAcntSeq,");
            this._OdbcIPD.Command.Add("        GroupSeq,");
            this._OdbcIPD.Command.Add("        IsCharge,");
            this._OdbcIPD.Command.Add("        IsSelf,");
            this._OdbcIPD.Command.Add("        IsEmg,");
            this._OdbcIPD.Command.Add("        OrigAmt,");
            this._OdbcIPD.Command.Add("        AddRate,");
            this._OdbcIPD.Command.Add("        DiscountRate,");
            this._OdbcIPD.Command.Add("        RealAmt,");
            this._OdbcIPD.Command.Add("        HasPayOrAr,");
            this._OdbcIPD.Command.Add("        Method,");
            this._OdbcIPD.Command.Add("        RuleUse,");
            this._OdbcIPD.Command.Add("        NonRuleUse,");
            this._OdbcIPD.Command.Add("        ExecMunite,");
            this._OdbcIPD.Command.Add("        StartDateTime,");
            this._OdbcIPD.Command.Add("        EndDateTime,");
            this._OdbcIPD.Command.Add("        SendPath,");
            this._OdbcIPD.Command.Add("        Qty,");
            this._OdbcIPD.Command.Add("        QtyNumerator,");
            this._OdbcIPD.Command.Add("        QtyDenominator,");
            this._OdbcIPD.Command.Add("        TQty,");
            this._OdbcIPD.Command.Add("        StockCode,");
            this._OdbcIPD.Command.Add("        IsAllPay,");
            this._OdbcIPD.Command.Add("        DoctorCode,");
            this._OdbcIPD.Command.Add("        Performer,");
            this._OdbcIPD.Command.Add("        Performtime,");
            this._OdbcIPD.Command.Add("        ModifiedClerk,");
            this._OdbcIPD.Command.Add("        ModifiedTime,");
            this._OdbcIPD.Command.Add("        CashClerk,");
            this._OdbcIPD.Command.Add("        CashAmt,");
            this._OdbcIPD.Command.Add("        Remark,");
            this._OdbcIPD.Command.Add("        BillNo,");
            this._OdbcIPD.Command.Add("        MainDiv,");
            this._OdbcIPD.Command.Add("        DivCode,");
            this._OdbcIPD.Command.Add("        CreateTime,");
            this._OdbcIPD.Command.Add("        ProcessSystem,");
            this._OdbcIPD.Command.Add("        AvisoDate ");
            this._OdbcIPD.Command.Add("  FROM  InpAcnt ");
            this._OdbcIPD.Command.Add(" WHERE  ChartNo = ? ");
            this._OdbcIPD.Command.Add("   AND  CkInDate = ? ");
            this._OdbcIPD.Command.Add("   AND  DuplicateNo = ? ");
            this._OdbcIPD.Command.Add("   AND  GroupSeq = ? ");
            // These PriceCode filters are plain string comparisons. Codes in the listed pair or in
            // the '37034' to '37041' range are never returned, whatever their group.
            this._OdbcIPD.Command.Add("   AND  PriceCode not in ('05221','05220') ");
            this._OdbcIPD.Command.Add("   AND  PriceCode not between '37034' and '37041' ");
            // Rows that already carry a RollbackAcntSeq are skipped, so a charge that has already
            // been reversed is not returned again.
            this._OdbcIPD.Command.Add("   AND  RollbackAcntSeq is null ");
            this._OdbcIPD.ParamByName("ChartNo").AsString = Convert.ToString(InpAcnt["ChartNo"]);
            this._OdbcIPD.ParamByName("CkInDate").AsDateTime = Convert.ToDateTime(InpAcnt["CkInDate"].ToString());
            this._OdbcIPD.ParamByName("DuplicateNo").AsString = Convert.ToString(InpAcnt["DuplicateNo"]);
            // The row passed in is the reversal of a charge, so its RollBackAcntSeq names the
            // original AcntSeq that the charges added with it carry as GroupSeq.
            this._OdbcIPD.ParamByName("GroupSeq").AsString = Convert.ToString(InpAcnt["RollBackAcntSeq"]);

            return this._OdbcIPD.ExecuteQuery();
        }

        /// <summary>
        /// Builds, without inserting it, a row that reverses the given charge. The row keeps the
        /// admission key, negates the amounts and quantities, and points RollbackAcntSeq at the
        /// original AcntSeq. Its field names mirror the columns InsertInpAcnt writes.
        /// </summary>
        public DataRow GetInpAcnt(DataRow InpAcnt)
        {
            ObjectTable objInpAcnt = new ObjectTable();

            objInpAcnt.FieldByName("ChartNo").AsString = InpAcnt["ChartNo"].ToString().Trim();
            objInpAcnt.FieldByName("CkInDate").AsDateTime = Convert.ToDateTime(InpAcnt["CkInDate"].ToString());
            objInpAcnt.FieldByName("DuplicateNo").AsString = InpAcnt["DuplicateNo"].ToString().Trim();
            // GetMaxAcntSeq returns the highest AcntSeq for the admission. This value sets the
            // reversal's sequence number below.
            int maxAcntSeq = GetMaxAcntSeq(InpAcnt["ChartNo"], InpAcnt["CkInDate"], InpAcnt["DuplicateNo"]);
            // At or below 501, the number is offset by 501: a maximum of 120 gives 621, and a
            // maximum of 501 gives 1002. Above 501, the maximum is used as it is, so a maximum of
            // 700 gives 700.
            if (maxAcntSeq <= 501)
            {
                objInpAcnt.FieldByName("Acntseq").AsInteger = maxAcntSeq + 501;
            }
            else
            {
                objInpAcnt.FieldByName("Acntseq").AsInteger = maxAcntSeq;
            }
            // UpdatePtInp always receives the unadjusted maximum plus one, which is 121 in the
            // example above, whichever branch was taken. This call and the next one write to the
            // database before any later conversion here can throw, and nothing in this method
            // undoes them.
            int intUpdatePtInp = UpdatePtInp(InpAcnt["ChartNo"], InpAcnt["CkInDate"], InpAcnt["DuplicateNo"], maxAcntSeq + 1);
            // The original entry is marked with the reversal's sequence number, the adjusted
            // AcntSeq set above.
            int intUpdateInpAcntRollBackAcntSeq = UpdateInpAcntRollBackAcntSeq(InpAcnt["ChartNo"], InpAcnt["CkInDate"], InpAcnt["DuplicateNo"], Convert.ToInt32(InpAcnt["AcntSeq"]), objInpAcnt.FieldByName("Acntseq").AsInteger);
            objInpAcnt.FieldByName("StartUseDate").AsDateTime = Convert.ToDateTime(InpAcnt["StartUseDate"]);
            objInpAcnt.FieldByName("EndUseDate").AsDateTime = Convert.ToDateTime(InpAcnt["EndUseDate"]);
            objInpAcnt.FieldByName("PriceCode").AsString = InpAcnt["PriceCode"].ToString().Trim();
            objInpAcnt.FieldByName("PriceCode2").AsString = InpAcnt["PriceCode2"].ToString().Trim();
            objInpAcnt.FieldByName("PriceType").AsString = InpAcnt["PriceType"].ToString().Trim();
            objInpAcnt.FieldByName("AcntNo").AsString = InpAcnt["AcntNo"].ToString().Trim();
            objInpAcnt.FieldByName("UseDate").AsDateTime = Convert.ToDateTime(InpAcnt["UseDate"].ToString());
            objInpAcnt.FieldByName("IsCopy").AsString = InpAcnt["IsCopy"].ToString().Trim();
            // Linking the reversal back to the original's AcntSeq is what lets SelectInpAcnt
            // identify the original as reversed.
            objInpAcnt.FieldByName("RollbackAcntSeq").AsString = InpAcnt["AcntSeq"].ToString().Trim();
            // GroupSeq is copied unchanged, so the reversal stays in the original charge's group.
            objInpAcnt.FieldByName("GroupSeq").AsString = InpAcnt["GroupSeq"].ToString().Trim();
            objInpAcnt.FieldByName("IsCharge").AsString = InpAcnt["IsCharge"].ToString().Trim();
            objInpAcnt.FieldByName("IsSelf").AsString = InpAcnt["IsSelf"].ToString().Trim();
            objInpAcnt.FieldByName("IsEmg").AsString = InpAcnt["IsEmg"].ToString().Trim();
            objInpAcnt.FieldByName("OrigAmt").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["OrigAmt"]) * -1, 0);
            objInpAcnt.FieldByName("AddRate").AsString = InpAcnt["AddRate"].ToString().Trim();
            objInpAcnt.FieldByName("DiscountRate").AsString = InpAcnt["DiscountRate"].ToString().Trim();
            // RealAmt is negated the same way, so the original charge and its reversal add up to
            // zero.
            objInpAcnt.FieldByName("RealAmt").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["RealAmt"]) * -1, 0);
            objInpAcnt.FieldByName("HasPayOrAr").AsString = InpAcnt["HasPayOrAr"].ToString().Trim();
            objInpAcnt.FieldByName("Method").AsString = InpAcnt["Method"].ToString().Trim();
            objInpAcnt.FieldByName("RuleUse").AsString = InpAcnt["RuleUse"].ToString().Trim();
            objInpAcnt.FieldByName("NonRuleUse").AsString = InpAcnt["NonRuleUse"].ToString().Trim();
            objInpAcnt.FieldByName("ExecMunite").AsString = InpAcnt["ExecMunite"].ToString().Trim();
            objInpAcnt.FieldByName("StartDateTime").AsDateTime = Convert.ToDateTime(InpAcnt["StartDateTime"]);
            objInpAcnt.FieldByName("EndDateTime").AsDateTime = Convert.ToDateTime(InpAcnt["EndDateTime"]);
            objInpAcnt.FieldByName("SendPath").AsString = InpAcnt["SendPath"].ToString().Trim();
            // Qty is negated too, along with TQty below, so quantities also cancel against the
            // original.
            objInpAcnt.FieldByName("Qty").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["Qty"]) * -1, 0);
            // QtyNumerator and QtyDenominator are copied as they are. Only Qty and TQty change
            // sign.
            objInpAcnt.FieldByName("QtyNumerator").AsString = InpAcnt["QtyNumerator"].ToString().Trim();
            objInpAcnt.FieldByName("QtyDenominator").AsString = InpAcnt["QtyDenominator"].ToString().Trim();
            objInpAcnt.FieldByName("TQty").AsDecimal = DbConvert.ToDecimal(Convert.ToDouble(InpAcnt["TQty"]) * -1, 0);
            objInpAcnt.FieldByName("StockCode").AsString = InpAcnt["StockCode"].ToString().Trim();
            objInpAcnt.FieldByName("IsAllPay").AsString = InpAcnt["IsAllPay"].ToString().Trim();
            objInpAcnt.FieldByName("DoctorCode").AsString = InpAcnt["DoctorCode"].ToString().Trim();
            objInpAcnt.FieldByName("Performer").AsString = InpAcnt["Performer"].ToString().Trim();
            // A source row without a perform time, as the insert allows, takes the 1912 default.
            objInpAcnt.FieldByName("Performtime").AsDateTime = DbConvert.ToDateTime(InpAcnt["Performtime"], Convert.ToDateTime("1912/01/01 00:00:00"));
            objInpAcnt.FieldByName("ModifiedClerk").AsString = InpAcnt["ModifiedClerk"].ToString().Trim();
            // ModifiedTime takes the current time rather than the source row's value.
            objInpAcnt.FieldByName("ModifiedTime").AsDateTime = DbConvert.ToDateTime(System.DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));
            objInpAcnt.FieldByName("CashClerk").AsString = InpAcnt["CashClerk"].ToString().Trim();
            objInpAcnt.FieldByName("CashAmt").AsString = InpAcnt["CashAmt"].ToString().Trim();
            objInpAcnt.FieldByName("Remark").AsString = InpAcnt["Remark"].ToString().Trim();
            objInpAcnt.FieldByName("BillNo").AsString = InpAcnt["BillNo"].ToString().Trim();
            objInpAcnt.FieldByName("MainDiv").AsString = InpAcnt["MainDiv"].ToString().Trim();
            objInpAcnt.FieldByName("DivCode").AsString = InpAcnt["DivCode"].ToString().Trim();
            // CreateTime is also the current time, so the reversal records when it was built, not
            // when the original was created.
            objInpAcnt.FieldByName("CreateTime").AsDateTime = DbConvert.ToDateTime(System.DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00.00001"));
            objInpAcnt.FieldByName("ProcessSystem").AsString = InpAcnt["ProcessSystem"].ToString().Trim();
            // AvisoDate is cleared to an empty string instead of being copied from the source row.
            objInpAcnt.FieldByName("AvisoDate").AsString = Convert.ToString(DBNull.Value).Trim();

            // The first row of the ObjectTable's DataTable is returned, and that row holds the
            // fields set above.
            return objInpAcnt.DataTable.Rows[0];
        }

        /// <summary>
        /// Sets the AccountNo of the MedItem row with the given ItemNo and returns the
        /// ExecuteNonQuery result. There is no catch, so errors reach the caller.
        /// </summary>
        public int UpdateMedItem(DataRow MedItem, int AccountNo)
        {
            this._Sql.Command.Clear();
            this._Sql.Command.Add("UPDATE MedItem");
            this._Sql.Command.Add("   SET AccountNo = @AccountNo ");
            this._Sql.Command.Add(" WHERE ItemNo = @ItemNo");

            this._Sql.ParamByName("AccountNo").AsInteger = AccountNo;
            this._Sql.ParamByName("ItemNo").AsString = Convert.ToString(MedItem["ItemNo"]);

            return this._Sql.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets AccountNo on the blood transfer records for one OrderNo and BloodNo. It returns the
        /// ExecuteNonQuery result, and errors are not caught.
        /// </summary>
        public int UpdateBlood(DataRow Blood, int AccountNo)
        {
            this._Sql.Command.Clear();
            this._Sql.Command.Add("UPDATE BloodTransRecord");
            this._Sql.Command.Add("   SET AccountNo = @AccountNo ");
            this._Sql.Command.Add(" WHERE OrderNo = @OrderNo");
            this._Sql.Command.Add("   AND BloodNo =@BloodNo ");
            // Records whose StartTime is still null are not updated.
            this._Sql.Command.Add("   AND StartTime is not null ");

            this._Sql.ParamByName("AccountNo").AsInteger = AccountNo;
            this._Sql.ParamByName("OrderNo").AsString = Convert.ToString(Blood["OrderNo"]);
            this._Sql.ParamByName("BloodNo").AsString = Convert.ToString(Blood["BloodNo"]);

            return this._Sql.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets an inpatient's ChargeStatus, UpdateUser and PreDischargeTime. It returns the
        /// ExecuteNonQuery result, or -1 if anything throws, including a null VisitNo.
        /// </summary>
        public int UpdateInPatient(object VisitNo, string sType)
        {
            try
            {
                this._Sql.Command.Clear();
                this._Sql.Command.Add("UPDATE InPatient");
                this._Sql.Command.Add("   SET ChargeStatus = @ChargeStatus, ");
                this._Sql.Command.Add("       UpdateUser = @UpdateUser, ");
                this._Sql.Command.Add("       PreDischargeTime = @PreDischargeTime ");
                this._Sql.Command.Add(" WHERE VisitNo = @VisitNo");

                this._Sql.ParamByName("ChargeStatus").AsString = sType;
                // UpdateUser is always set to the fixed value -2222, whoever makes the call.
                this._Sql.ParamByName("UpdateUser").AsInteger = -2222;
                this._Sql.ParamByName("VisitNo").AsString = VisitNo.ToString();

                // The comparison is ordinal and case-sensitive, so "c" or any other status takes
                // the else branch.
                if (sType == "C")
                {
                    // Only status "C" records the current time as the pre-discharge time.
                    this._Sql.ParamByName("PreDischargeTime").AsDateTime = DateTime.Now;
                }
                else
                {
                    // Every other status stores 31 December 2999. It is set with SetDateTime
                    // rather than the AsDateTime property used in the "C" branch.
                    this._Sql.ParamByName("PreDischargeTime").SetDateTime(new DateTime(2999, 12, 31));
                }

                return this._Sql.ExecuteNonQuery();
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the IsInclude flag for one department, item and material combination. An empty
        /// string means there is no such row, one of the arguments was null, or the query failed.
        /// </summary>
        public string GetMedMaterial(object DepartNo, object ItemCode, object MateCode)
        {
            try
            {
                this._Sql.Command.Clear();
                this._Sql.Command.Add("SELECT IsInclude ");
                this._Sql.Command.Add("  FROM MedMaterial");
                this._Sql.Command.Add(" WHERE DepartNo = @DepartNo");
                this._Sql.Command.Add("   AND ItemCode = @ItemCode");
                this._Sql.Command.Add("   AND MateCode = @MateCode");

                this._Sql.ParamByName("DepartNo").AsString = DepartNo.ToString();
                this._Sql.ParamByName("ItemCode").AsString = ItemCode.ToString();
                this._Sql.ParamByName("MateCode").AsString = MateCode.ToString();
                DataTable dtbMedMaterial = this._Sql.ExecuteQuery();

                return dtbMedMaterial.Rows[0]["IsInclude"].ToString().Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the ItemCode of a MedItem row found by OrderNo and the negated SeqNo.
        /// </summary>
        public string GetMedItem1(object OrderNo, object SeqNo)
        {
            try
            {
                this._Sql.Command.Clear();
                this._Sql.Command.Add("SELECT ItemCode ");
                this._Sql.Command.Add("  FROM MedItem");
                this._Sql.Command.Add(" WHERE OrderNo = @OrderNo");
                this._Sql.Command.Add("   AND SeqNo = @SeqNo");

                this._Sql.ParamByName("OrderNo").AsString = OrderNo.ToString();
                // The sequence number is negated before the lookup, so a SeqNo of 3 looks up SeqNo
                // -3. A SeqNo that does not parse as an integer throws FormatException, and the
                // catch turns that into an empty string.
                this._Sql.ParamByName("SeqNo").AsInteger = Convert.ToInt32(SeqNo.ToString()) * -1;
                DataTable dtbMedItem = this._Sql.ExecuteQuery();

                return dtbMedItem.Rows[0]["ItemCode"].ToString().Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the TimePoint text stored for a usage number in MedUsageTime, or an empty string
        /// when there is no match or an error occurs.
        /// </summary>
        public string GetUsageTime(object UsageNo)
        {
            try
            {
                this._Sql.Command.Clear();
                this._Sql.Command.Add("SELECT TimePoint ");
                this._Sql.Command.Add("  FROM MedUsageTime");
                this._Sql.Command.Add(" WHERE UsageNo = @UsageNo");

                this._Sql.ParamByName("UsageNo").AsString = UsageNo.ToString();
                DataTable dtbMedUsageTime = this._Sql.ExecuteQuery();

                return dtbMedUsageTime.Rows[0]["TimePoint"].ToString().Trim();
            }
            catch
            {
                return "";
            }
        }
    }
}
