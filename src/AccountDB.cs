/*
 * Reads and updates inpatient billing lines, the inpatient stay record, price master and price
 * detail tables, and order data for one hospital stay. Each method clears a shared command object
 * (`_OdbcIPD` for the ODBC side with `?` markers, `_Sql` for the other side with `@` names),
 * appends SQL text line by line, sets parameters in the order their markers appear, and executes.
 * Most InpAcnt queries match a stay by ChartNo, CkinDate and DuplicateNo, and skip lines whose
 * RollBackAcntSeq is set, so `UpdateInpAcntRollBackAcntSeq` hides a line from every later count.
 * `GetMaxAcntSeq` falls back to the PtInp.NextAcntSeq value that `UpdatePtInp` writes. Error
 * handling differs by method: some return a default, some rethrow, and some have no handler.
 */
using System;
using System.Data;

namespace BRARARIO.Common
{
    public partial class Account
    {
        //取得最新一筆細項流水號
        public int GetMaxAcntSeq(Object ChartNo, Object CkinDate, Object DuplicateNo)
        {
            // Only used to read the single result row. The try block picks the next sequence from
            // existing InpAcnt lines, and the catch block reads the stored value instead.
            DataTable dtTemp;

            try
            {
                // The command object is shared by every method here, so its text is cleared first.
                // Otherwise the new lines would be appended after whatever the previous call left
                // behind.
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT Max(Acntseq)+1 Acntseq ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");

                _OdbcIPD.ParamByName("ChartNo").AsString = ChartNo.ToString();
                // ToShortDateString formats with the current culture, so the string passed as
                // CkinDate depends on the culture the process runs under. All date parameters in
                // this class are built the same way.
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(CkinDate, Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = DuplicateNo.ToString();

                dtTemp = _OdbcIPD.ExecuteQuery();

                // Reads the one aggregate row. A NULL result, such as when there are no rows,
                // makes Convert.ToInt32 throw instead of returning a number.
                return Convert.ToInt32(dtTemp.Rows[0]["Acntseq"].ToString());
            }
            catch
            {
                // Fallback path: reads the counter kept on the stay record in PtInp. Any failure
                // here, such as no PtInp row so that Rows[0] throws, is not caught and reaches the
                // caller.
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT NextAcntSeq ");
                _OdbcIPD.Command.Add("  FROM PtInp");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");

                _OdbcIPD.ParamByName("ChartNo").AsString = ChartNo.ToString();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(CkinDate, Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = DuplicateNo.ToString();

                dtTemp = _OdbcIPD.ExecuteQuery();

                // NextAcntSeq is returned as stored. No +1 is added, unlike the InpAcnt path.
                return Convert.ToInt32(dtTemp.Rows[0]["NextAcntSeq"].ToString());
            }
        }

        //更新住院資料檔
        public int UpdatePtInp(Object ChartNo, Object CkinDate, Object DuplicateNo, Int32 AcntSeq)
        {
            // Writes the stay's NextAcntSeq counter, which is the value `GetMaxAcntSeq` falls back
            // to when InpAcnt has no usable maximum. There is no try block, so database errors
            // reach the caller.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("UPDATE PtInp");
            _OdbcIPD.Command.Add("   SET NextAcntSeq = ? ");
            _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
            _OdbcIPD.Command.Add("   AND CkinDate = ?");
            _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");

            // The SET value comes first because its `?` is the first marker in the statement text.
            _OdbcIPD.ParamByName("AcntSeq").AsInteger = AcntSeq;
            _OdbcIPD.ParamByName("ChartNo").AsString = ChartNo.ToString();
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(CkinDate, Convert.ToDateTime("1912/01/01")).ToShortDateString();
            _OdbcIPD.ParamByName("DuplicateNo").AsString = DuplicateNo.ToString();

            // Returns the affected row count. A result of 0 means no PtInp row matched the stay
            // key.
            return _OdbcIPD.ExecuteNonQuery();
        }

        //更新住院資料檔的資料
        public int UpdatePtInpDrgCode(Object ChartNo, Object CkinDate, Object DuplicateNo, Object DrgCode)
        {
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("UPDATE PtInp");
            _OdbcIPD.Command.Add("   SET DrgCode = ? ");
            _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
            _OdbcIPD.Command.Add("   AND CkinDate = ?");
            _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");

            _OdbcIPD.ParamByName("DrgCode").AsString = DrgCode.ToString();
            _OdbcIPD.ParamByName("ChartNo").AsString = ChartNo.ToString();
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(CkinDate, Convert.ToDateTime("1912/01/01")).ToShortDateString();
            _OdbcIPD.ParamByName("DuplicateNo").AsString = DuplicateNo.ToString();

            return _OdbcIPD.ExecuteNonQuery();
        }

        //更新被刪除的細項table的資料
        public int UpdateInpAcntRollBackAcntSeq(Object ChartNo, Object CkinDate, Object DuplicateNo, Int32 AcntSeq, Int32 RollBackAcntSeq)
        {
            // Marks one billing line, identified by the stay key plus AcntSeq, as rolled back.
            // Once RollBackAcntSeq is non-null, every `RollBackAcntSeq is null` query below stops
            // counting or updating that line.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("UPDATE InpAcnt");
            _OdbcIPD.Command.Add("   SET RollBackAcntSeq = ? ");
            _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
            _OdbcIPD.Command.Add("   AND CkinDate = ?");
            _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
            _OdbcIPD.Command.Add("   AND AcntSeq = ? ");

            // RollBackAcntSeq is set first and AcntSeq last, matching the order of the markers in
            // the SET and WHERE clauses.
            _OdbcIPD.ParamByName("RollBackAcntSeq").AsInteger = RollBackAcntSeq;
            _OdbcIPD.ParamByName("ChartNo").AsString = ChartNo.ToString();
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(CkinDate, Convert.ToDateTime("1912/01/01")).ToShortDateString();
            _OdbcIPD.ParamByName("DuplicateNo").AsString = DuplicateNo.ToString();
            _OdbcIPD.ParamByName("AcntSeq").AsInteger = AcntSeq;

            // Returns the affected row count. A result of 0 means no line had that AcntSeq for the
            // stay.
            return _OdbcIPD.ExecuteNonQuery();
        }

        //判斷是否有被刪除的資料
        public int GetIsRollBackAcntseq(DataRow PtInp, Object AccountNo)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                // The result is 1 when the line with this AcntSeq exists and has not been rolled
                // back, and 0 when it is absent or already rolled back. A failed query reaches the
                // caller.
                _OdbcIPD.Command.Add("SELECT Count(*) TotCount ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND AcntSeq = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");

                // Key values taken from the PtInp row are trimmed here, while the methods that
                // take Object parameters pass ToString() untrimmed.
                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                // AccountNo is the sequence being checked. It is sent as a string, while
                // `UpdateInpAcntRollBackAcntSeq` sends AcntSeq as an integer.
                _OdbcIPD.ParamByName("AcntSeq").AsString = AccountNo.ToString();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                return Convert.ToInt32(dtTemp.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the database error and not a count.
                throw;
            }
        }

        /// <summary>
        /// Counts active billing lines of a stay whose PriceCode starts with the given code and
        /// whose UseDate equals the given day. Any failure, including a bad date or missing row,
        /// yields 0, so 0 does not distinguish "none" from "error".
        /// </summary>
        public int GetXrayCount(DataRow PtInp, Object PriceCode, Object UseDate)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT Count(*) TotCount ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                // LIKE with a trailing `%` on the parameter makes this a prefix match. For
                // example, PriceCode "ABC" becomes "ABC%" and matches "ABC", "ABC01" and so on.
                _OdbcIPD.Command.Add("   AND PriceCode like  ? ");
                _OdbcIPD.Command.Add("   AND UseDate = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");

                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                // Appending the char '%' to the trimmed string produces the prefix pattern used by
                // the LIKE above.
                _OdbcIPD.ParamByName("PriceCode").AsString = PriceCode.ToString().Trim() + '%';
                _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                return Convert.ToInt32(dtTemp.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Counts MedItem rows of one order whose ItemCode shares the first five characters of the
        /// given code and whose AccountNo is above zero. It goes through the `_Sql` command object
        /// with named `@` parameters, not the ODBC one.
        /// </summary>
        public int GetXrayCount(Object OrderNo, Object ItemCode)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("SELECT Count(*) XrayCount ");
                _Sql.Command.Add("  FROM MedItem ");
                _Sql.Command.Add(" WHERE OrderNo = @OrderNo ");
                _Sql.Command.Add("   AND ItemCode like @ItemCode ");
                _Sql.Command.Add("   AND AccountNo > 0 ");

                _Sql.ParamByName("OrderNo").AsInteger = Convert.ToInt32(OrderNo);
                // Substring(0, 5) throws when ItemCode has fewer than five characters, which is
                // caught and returns 0. For example, "ABCDEFG" becomes "ABCDE%", while "AB12"
                // gives 0 without querying.
                _Sql.ParamByName("ItemCode").AsString = ItemCode.ToString().Substring(0, 5).Trim() + "%";

                DataTable dtTemp = _Sql.ExecuteQuery();

                return Convert.ToInt32(dtTemp.Rows[0]["XrayCount"].ToString().Trim());
            }
            catch
            {
                // Every exception, including a non-numeric OrderNo, collapses to 0 here.
                return 0;
            }
        }

        /// <summary>
        /// Returns one row per OrderNo with a KeepTime value for a visit, a treatment day and a
        /// WayNo. Only orders of MedType 1362 with TranCode at or above '2', excluding 'D', and
        /// TreatStatus Y, O or B are included. On any error it returns null, not an empty table, so
        /// callers must check for null before use.
        /// </summary>
        public DataTable GetKeepTime(Object VisitNo, Object TreatTime, Object WayNo)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("SELECT DISTINCT a.OrderNo, ");
                // The first branch takes positive KeepTime and multiplies it by 60, so a stored 2
                // becomes 120. The second branch takes negative KeepTime and uses its absolute
                // value, so -45 becomes 45. Rows with KeepTime 0 appear in neither branch.
                _Sql.Command.Add("       a.KeepTime*60 KeepTime ");
                _Sql.Command.Add("  FROM MedItem a , MedOrder b");
                _Sql.Command.Add(" WHERE a.OrderNo = b.OrderNo ");
                _Sql.Command.Add("   AND b.VisitNo = @VisitNo ");
                // Style 111 with char(10) keeps only the date part of TreatTime. Casting it back
                // to datetime gives midnight, so the comparison matches the whole day, provided
                // @TreatTime carries no time of day.
                _Sql.Command.Add("   AND cast( convert(char(10),a.TreatTime,111) as datetime)  = @TreatTime ");
                _Sql.Command.Add("   AND a.WayNo  = @WayNo ");
                _Sql.Command.Add("   AND b.TranCode  >='2'");
                _Sql.Command.Add("   AND b.TranCode  <>'D'");
                _Sql.Command.Add("   AND b.MedType = 1362 ");
                _Sql.Command.Add("   AND a.TreatStatus in ('Y','O','B') ");
                _Sql.Command.Add("   AND a.KeepTime > 0 ");
                _Sql.Command.Add(" UNION ALL ");
                _Sql.Command.Add("SELECT DISTINCT a.OrderNo, ");
                // The two branches cannot share a row because they test opposite signs of
                // KeepTime. An order with items of both signs can still appear twice, once per
                // branch.
                _Sql.Command.Add("       abs(a.KeepTime) KeepTime ");
                _Sql.Command.Add("  FROM MedItem a , MedOrder b");
                _Sql.Command.Add(" WHERE a.OrderNo = b.OrderNo ");
                _Sql.Command.Add("   AND b.VisitNo = @VisitNo ");
                _Sql.Command.Add("   AND cast( convert(char(10),a.TreatTime,111) as datetime)  = @TreatTime ");
                _Sql.Command.Add("   AND a.WayNo  = @WayNo ");
                _Sql.Command.Add("   AND b.TranCode  >='2'");
                _Sql.Command.Add("   AND b.TranCode  <>'D'");
                _Sql.Command.Add("   AND b.MedType = 1362 ");
                _Sql.Command.Add("   AND a.TreatStatus in ('Y','O','B') ");
                _Sql.Command.Add("   AND a.KeepTime < 0 ");

                _Sql.ParamByName("VisitNo").AsInteger = Convert.ToInt32(VisitNo);
                _Sql.ParamByName("TreatTime").AsDateTime = Convert.ToDateTime(TreatTime);
                _Sql.ParamByName("WayNo").AsString = Convert.ToString(WayNo);

                return _Sql.ExecuteQuery();
            }
            catch
            {
                // Null signals failure. A successful query with no matches returns an empty table
                // instead.
                return null;
            }
        }

        /// <summary>
        /// Copies OrderNo, trimmed, and KeepTime, as an integer, from a `GetKeepTime` row into a
        /// new ObjectTable and returns that table's first row. There is no try block, so a DBNull
        /// or non-numeric KeepTime makes Convert.ToInt32 throw to the caller.
        /// </summary>
        public DataRow GetNewKeepTime(DataRow KeepTime)
        {
            ObjectTable objTable = new ObjectTable();

            objTable.FieldByName("OrderNo").AsString = KeepTime["OrderNo"].ToString().Trim();
            objTable.FieldByName("KeepTime").AsInteger = Convert.ToInt32(KeepTime["KeepTime"]);

            // The returned row still belongs to the new ObjectTable's DataTable, not to the table
            // the input row came from.
            return objTable.DataTable.Rows[0];
        }

        //判斷TPN是否有資料
        public int GetTPNUseDate(DataRow PtInp, Object UseDate1)
        {
            // Counts active lines with the fixed price code in the WHERE clause, dated within a
            // three-day window that ends on UseDate1. Errors are rethrown.
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT Count(*)  TotCount ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND PriceCode ='HD28002'  ");
                // BETWEEN is inclusive on both ends. With UseDate1 on day D, lines dated D-2, D-1
                // and D all count.
                _OdbcIPD.Command.Add("   AND UseDate between ? and ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");
                _OdbcIPD.Command.Add(" ORDER BY UseDate Desc");

                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                // Both bounds come from the same UseDate1. The lower bound is moved back two days
                // before formatting, and the upper bound is the day itself.
                _OdbcIPD.ParamByName("UseDate1").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).AddDays(-2).ToShortDateString();
                _OdbcIPD.ParamByName("UseDate2").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                return Convert.ToInt32(dtTemp.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                throw;
            }
        }

        //判斷Account是否有資料
        public int GetPriceUseDate(DataRow PtInp, Object UseDate1, Object PriceCode)
        {
            // Counts active lines of the stay with exactly this PriceCode on exactly this UseDate.
            // Errors are rethrown, unlike the four-parameter overload below, which returns 0.
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT Count(*)  TotCount ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND PriceCode = ?  ");
                _OdbcIPD.Command.Add("   AND UseDate = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");

                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                _OdbcIPD.ParamByName("PriceCode").AsString = PriceCode.ToString().Trim();
                _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                // Count(*) always returns one row, so Rows[0] exists whenever the query succeeds.
                return Convert.ToInt32(dtTemp.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                throw;
            }
        }

        //判斷Account是否有資料
        public int GetPriceUseDate(DataRow PtInp, Object UseDate1, Object PriceCode1, Object PriceCode2)
        {
            // Same count as above, but PriceCode may fall anywhere in an inclusive range. Any
            // failure returns 0 instead of throwing.
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT Count(*)  TotCount ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                // The range is compared as strings. For example, PriceCode1 "A100" and PriceCode2
                // "A199" also include "A10X", because the ordering is character by character.
                _OdbcIPD.Command.Add("   AND PriceCode between ? and ?  ");
                _OdbcIPD.Command.Add("   AND UseDate = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");

                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                _OdbcIPD.ParamByName("PriceCode1").AsString = PriceCode1.ToString().Trim();
                _OdbcIPD.ParamByName("PriceCode2").AsString = PriceCode2.ToString().Trim();
                _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                return Convert.ToInt32(dtTemp.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Sums Tqty over active lines with this PriceCode on this UseDate.
        /// </summary>
        public int GetPriceUseTqty(DataRow PtInp, Object UseDate1, Object PriceCode)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT Sum(Tqty)  SumTot ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND PriceCode = ?  ");
                _OdbcIPD.Command.Add("   AND UseDate = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");

                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                _OdbcIPD.ParamByName("PriceCode").AsString = PriceCode.ToString().Trim();
                _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                // With no matching lines, Sum is NULL, which converts to an empty string, and
                // Convert.ToInt32 then throws. The catch below turns that into 0. A fractional sum
                // also fails here and gives 0.
                return Convert.ToInt32(dtTemp.Rows[0]["SumTot"].ToString());
            }
            catch
            {
                // Covers both "no lines" and real database errors, so callers cannot tell them
                // apart.
                return 0;
            }
        }

        /// <summary>
        /// Returns the IsSelf value of the first active line that matches the stay, PriceCode and
        /// UseDate. If several lines match, the one returned depends on database row order, because
        /// the query has no ORDER BY.
        /// </summary>
        public string GetPriceIsSelf(DataRow PtInp, Object UseDate1, Object PriceCode)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT IsSelf ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND PriceCode = ?  ");
                _OdbcIPD.Command.Add("   AND UseDate = ? ");
                _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");

                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                _OdbcIPD.ParamByName("PriceCode").AsString = PriceCode.ToString().Trim();
                _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                // With no matching line, Rows[0] throws and control moves to the catch.
                return dtTemp.Rows[0]["IsSelf"].ToString();
            }
            catch
            {
                // On no match or error, returns the trimmed string form of DBNull.Value instead of
                // throwing.
                return Convert.ToString(DBNull.Value).Trim();
            }
        }

        //更新Account檔
        public int UpdateInpAcntIsSelf(DataRow PtInp, Double OrigAmt, Double RealAmt, Object UseDate1, Object PriceCode)
        {
            // Updates every active line of the stay with this PriceCode on this UseDate, not only
            // one. Each such line gets the same amounts. There is no try block, so errors reach
            // the caller.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("UPDATE InpAcnt");
            _OdbcIPD.Command.Add("   SET IsSelf = ?, ");
            _OdbcIPD.Command.Add("       OrigAmt = ?, ");
            _OdbcIPD.Command.Add("       RealAmt = ? ");
            _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
            _OdbcIPD.Command.Add("   AND CkinDate = ?");
            _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
            _OdbcIPD.Command.Add("   AND PriceCode = ?  ");
            _OdbcIPD.Command.Add("   AND UseDate = ? ");
            _OdbcIPD.Command.Add("   AND RollBackAcntSeq is null ");

            // IsSelf is always written as "N". The method's inputs cannot set any other value.
            _OdbcIPD.ParamByName("IsSelf").AsString = "N";
            _OdbcIPD.ParamByName("OrigAmt").AsDouble = OrigAmt;
            _OdbcIPD.ParamByName("RealAmt").AsDouble = RealAmt;
            _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
            _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
            _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
            _OdbcIPD.ParamByName("PriceCode").AsString = PriceCode.ToString().Trim();
            _OdbcIPD.ParamByName("UseDate").AsString = DbConvert.ToDateTime(UseDate1.ToString().Trim(), Convert.ToDateTime("1912/01/01")).ToShortDateString();

            // Returns how many lines were changed. This can be 0, or more than 1 when the same
            // code was billed several times that day.
            return _OdbcIPD.ExecuteNonQuery();
        }

        //取得內外服狀態
        public string GetBodyPosition(Object WayNo)
        {
            // Looks up the instrument value of an active BodyPosition row whose PositionCode
            // equals the trimmed WayNo.
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT instrument");
                _OdbcIPD.Command.Add("  FROM BodyPosition ");
                _OdbcIPD.Command.Add(" WHERE PositionCode = ? ");
                _OdbcIPD.Command.Add("   AND hasdelete = 'N' ");

                _OdbcIPD.ParamByName("PositionCode").AsString = WayNo.ToString().Trim();

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                return dtTemp.Rows[0]["instrument"].ToString();
            }
            catch
            {
                // "O" is the default when no active row exists, since Rows[0] throws then, and
                // also for any database error.
                return "O";
            }
        }

        //取得Mprice檔的內容
        public DataTable GetMprice(DataRow InpAcnt)
        {
            // Looks up price master rows by the billing line's OldCode. Any failure returns a new
            // DataTable with no columns, so callers that read a column by name from it need a row
            // count check first.
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT PriceCode,");
                _OdbcIPD.Command.Add("       PriceCode2,");
                _OdbcIPD.Command.Add("       AcntNo, ");
                _OdbcIPD.Command.Add("       hasemgadd, ");
                _OdbcIPD.Command.Add("       haskidadd, ");
                _OdbcIPD.Command.Add("       inpdrgcode, ");
                _OdbcIPD.Command.Add("       minpriceqty, ");
                _OdbcIPD.Command.Add("       PriceType ");
                _OdbcIPD.Command.Add("  FROM mprice");
                _OdbcIPD.Command.Add(" WHERE PriceCode like ?");

                // The two short codes "CMV-B" and "CMV-U" are swapped for their full master codes
                // before the lookup. Every other code is used as read, after trimming.
                if (InpAcnt["OldCode"].ToString().Trim() == "CMV-B")
                {
                    _OdbcIPD.ParamByName("PriceCode").AsString = "CMV-BLOOD";
                }
                else if (InpAcnt["OldCode"].ToString().Trim() == "CMV-U")
                {
                    _OdbcIPD.ParamByName("PriceCode").AsString = "CMV-URINE";
                }
                else
                {
                    // Codes of eight or more characters get a trailing `%` and match as a prefix.
                    // For example, "ABCD1234" also matches "ABCD1234X". Shorter codes go to LIKE
                    // with no wildcard of their own, so they match only the exact value unless the
                    // code itself contains `%` or `_`.
                    if (InpAcnt["OldCode"].ToString().Trim().Length >= 8)
                    {
                        _OdbcIPD.ParamByName("PriceCode").AsString = InpAcnt["OldCode"].ToString().Trim() + "%";
                    }
                    else
                    {
                        _OdbcIPD.ParamByName("PriceCode").AsString = InpAcnt["OldCode"].ToString().Trim();
                    }
                }
                return _OdbcIPD.ExecuteQuery();
            }
            catch
            {
                // Returns an empty table instead of throwing, so a lookup error looks the same to
                // the caller as "no such price code".
                return new DataTable();
            }
        }

        /// <summary>
        /// Exact-match variant that takes a code string. It applies the same two CMV aliases but
        /// never adds a wildcard, and it passes PriceCode untrimmed.
        /// </summary>
        public DataTable GetMprice(string PriceCode)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT PriceCode,");
                _OdbcIPD.Command.Add("       PriceCode2,");
                _OdbcIPD.Command.Add("       AcntNo, ");
                _OdbcIPD.Command.Add("       hasemgadd, ");
                _OdbcIPD.Command.Add("       haskidadd, ");
                _OdbcIPD.Command.Add("       inpdrgcode, ");
                _OdbcIPD.Command.Add("       minpriceqty, ");
                _OdbcIPD.Command.Add("       PriceType ");
                _OdbcIPD.Command.Add("  FROM mprice");
                // Equality here, unlike the LIKE in the DataRow overload.
                _OdbcIPD.Command.Add(" WHERE PriceCode = ?");

                if (PriceCode == "CMV-B")
                {
                    _OdbcIPD.ParamByName("PriceCode").AsString = "CMV-BLOOD";
                }
                else if (PriceCode == "CMV-U")
                {
                    _OdbcIPD.ParamByName("PriceCode").AsString = "CMV-URINE";
                }
                else
                {
                    _OdbcIPD.ParamByName("PriceCode").AsString = PriceCode;
                }
                return _OdbcIPD.ExecuteQuery();
            }
            catch
            {
                return new DataTable();
            }
        }
        //取得Dprice檔的內容
        public DataTable GetDprice(DataRow InpAcnt, DataRow Mprice, DataRow PtInp)
        {
            // Fetches the single price detail row in force for a billing line. Any error,
            // including a DBNull MedType that makes Convert.ToInt32 throw, returns an empty
            // DataTable.
            try
            {
                _OdbcIPD.Command.Clear();
                // FIRST 1 together with ORDER BY EffectDate DESC returns only the newest row whose
                // EffectDate is on or before the chosen date. If a later price row is added, it
                // takes over from its own effect date onward.
                _OdbcIPD.Command.Add("SELECT first 1 EffectDate,");
                _OdbcIPD.Command.Add("       Amt,");
                _OdbcIPD.Command.Add("       AddAmt, ");
                _OdbcIPD.Command.Add("       hlpricecode, ");
                _OdbcIPD.Command.Add("       IsSelf, ");
                _OdbcIPD.Command.Add("       inpspreadcode, ");
                _OdbcIPD.Command.Add("       inpspreadmethod ");
                _OdbcIPD.Command.Add("  FROM Dprice");
                _OdbcIPD.Command.Add(" WHERE PriceCode = ?");
                _OdbcIPD.Command.Add("   AND PtType = ?");
                _OdbcIPD.Command.Add("   AND EffectDate <= ?");
                _OdbcIPD.Command.Add("   AND hasdelete ='N' ");
                _OdbcIPD.Command.Add(" ORDER BY EffectDate DESC");

                _OdbcIPD.ParamByName("PriceCode").AsString = Mprice["PriceCode"].ToString().Trim();

                // PtType is always sent as "1" or "2". The stay's own PtType "1" passes through.
                // Any other stay type becomes "1" when the line's IsSelf reads "True" and "2"
                // otherwise.
                if (PtInp["PtType"].ToString().Trim() == "1")
                {
                    _OdbcIPD.ParamByName("PtType").AsString = PtInp["PtType"].ToString().Trim();
                }
                else
                {
                    if (InpAcnt["IsSelf"].ToString().Trim() == "True")
                    {
                        _OdbcIPD.ParamByName("PtType").AsString = "1";
                    }
                    else
                    {
                        _OdbcIPD.ParamByName("PtType").AsString = "2";
                    }
                }
                // Chooses which timestamp of the line sets the price date. MedType 1450 uses
                // ExpandTime. MedType 1300 with UsageNo 9001 or 8001 uses TreatTime. MedType 1300
                // with another UsageNo uses PreExecTime. MedType 2100 uses TreatTime.
                if (Convert.ToInt32(InpAcnt["MedType"]) < 2000)
                {
                    if (Convert.ToInt32(InpAcnt["MedType"]) >= 1410 && Convert.ToInt32(InpAcnt["MedType"]) <= 1499)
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
                // An empty table here can mean an error or simply no price row effective on that
                // date.
                return new DataTable();
            }
        }

        //取得dpricespread檔的內容
        public DataTable GetSpreadCode(DataRow Dprice)
        {
            // Reads the active spread rows (spreadcode, PriceCode, qty) listed under the
            // inpspreadcode of a price detail row. There is no try block, so a missing column or
            // database error reaches the caller.
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("SELECT spreadcode,");
            _OdbcIPD.Command.Add("       PriceCode,");
            _OdbcIPD.Command.Add("       qty  ");
            _OdbcIPD.Command.Add("  FROM dpricespread ");
            _OdbcIPD.Command.Add(" WHERE spreadcode = ?");
            _OdbcIPD.Command.Add("   AND hasdelete ='N' ");

            _OdbcIPD.ParamByName("spreadcode").AsString = Dprice["inpspreadcode"].ToString().Trim();

            return _OdbcIPD.ExecuteQuery();
        }

        /// <summary>
        /// Returns the trimmed Usage text for a UsageNo through the `_Sql` connection. On no row or
        /// error, it returns the trimmed string form of DBNull.Value.
        /// </summary>
        public string GetMedUsage(Object MedType, Object UsageNo)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("SELECT Usage ");
                _Sql.Command.Add("  FROM MedUsageSet");
                // The lookup filters on UsageNo alone. The MedType argument does not take part in
                // the query.
                _Sql.Command.Add(" WHERE UsageNo = @UsageNo");

                _Sql.ParamByName("UsageNo").AsString = UsageNo.ToString();

                DataTable dtTemp = _Sql.ExecuteQuery();

                return dtTemp.Rows[0]["Usage"].ToString().Trim();
            }
            catch
            {
                return Convert.ToString(DBNull.Value).Trim();
            }
        }

        /// <summary>
        /// Returns the trimmed UseCode whose EngName exactly equals the given string. EngName is
        /// passed untrimmed, so surrounding spaces affect the match.
        /// </summary>
        public string GetMedUse(string EngName)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT UseCode ");
                _OdbcIPD.Command.Add("  FROM MedUse");
                _OdbcIPD.Command.Add(" WHERE EngName = ?");

                _OdbcIPD.ParamByName("EngName").AsString = EngName;

                DataTable dtTemp = _OdbcIPD.ExecuteQuery();

                return dtTemp.Rows[0]["UseCode"].ToString().Trim();
            }
            catch
            {
                // A missing row (Rows[0] throws) and a database error both end here, with the same
                // result as `GetMedUsage` gives on failure.
                return Convert.ToString(DBNull.Value).Trim();
            }

        }
    }
}
