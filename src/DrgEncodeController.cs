/*
 * Recomputes the payment points of the DRG record with the highest DrgNo for one visit and writes
 * them back to that record. UpdatePayPoint drives the work: GetDrgInfo reads the record joined to
 * its Drg row, and GetChildAdd turns the birth date, MdcCode and DivType into an add-on rate.
 * GetPayAmount and GetPayPoint then combine the weight, that rate, the caller's insured total and
 * the record's limits into points, which UpdatePayAmount stores. Both database methods run on one
 * static Sql object and clear and refill its command text, so every call through it shares that
 * state.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace BRARARIO.Common
{
    /// <summary>
    /// Recalculates the payment points of the newest DRG record for one visit. The connection is
    /// static and shared by every instance; the visit number belongs to each instance.
    /// </summary>
    public class DrgEncodeController
    {
        /// <summary>
        /// Created by the first constructor call that finds it null, then reused by every instance
        /// and by the static UpdatePayAmount. Before any instance exists it is null, so
        /// UpdatePayAmount throws inside its try and returns -1.
        /// </summary>
        private static Sql _Sql;
        private string _VisitNo;

        public DrgEncodeController(string VisitNo)
        {
            if (_Sql == null)
            {
                _Sql = new Sql("HealthCare");
            }

            _VisitNo = VisitNo;
        }

        public void UpdatePayPoint(decimal NhiAmount)
        {
            // A visit number of "-1" means there is no visit, so nothing is read or written.
            if (_VisitNo.Equals("-1"))
            {
                return;
            }

            //Get Drg Data
            DataTable Drg = GetDrgInfo();
            // Null means either no matching record or a failed query, and the method then returns
            // with nothing updated. Every later read takes row 0 only.
            if (Drg == null) return;

            //DRG Number
            int DrgNo = Convert.ToInt32(Drg.Rows[0]["DrgNo"]);

            //secc personal dividend
            string MdcCode = Drg.Rows[0]["MdcCode"].ToString().Trim();
            string DivType = Drg.Rows[0]["DivType"].ToString().Trim();
            DateTime Birthday = Convert.ToDateTime(Drg.Rows[0]["BirthDay"]);

            decimal ChildAdd = GetChildAdd(MdcCode, DivType, Birthday);

            //secc iinsured amount
            decimal Weight = Convert.ToDecimal(Drg.Rows[0]["Weight"]);
            // GetPayPoint compares the caller's NhiAmount, not PayAmount, with these limits.
            // Convert.ToInt32 then rounds its decimal result to the nearest integer, with halves
            // going to the even one: 68315.50 is stored as 68316 and 68316.50 also as 68316.
            decimal PayAmount = GetPayAmount(ChildAdd, Weight);
            decimal MaxAmount = Convert.ToDecimal(Drg.Rows[0]["MaxAmount"]);
            decimal MinAmount = Convert.ToDecimal(Drg.Rows[0]["MinAmount"]);

            //secc NhiPoint
            decimal NhiPoint = GetPayPoint(PayAmount, NhiAmount, MaxAmount, MinAmount);

            //UpdatePayPoint
            UpdatePayAmount(DrgNo, Convert.ToInt32(NhiPoint));
        }

        public decimal GetChildAdd(string MdcCode, string DivType, DateTime Birthday)
        {
            decimal ChildAdd = new decimal(0);
            // Months is whatever Time.GetMonths returns. A count above 72 gets no add-on, and a
            // negative count falls into the youngest band below.
            int Months = Time.GetMonths(Birthday);
            
            if (Months > 6 * 12)
            {
                return ChildAdd;
            }

            // For MdcCode "15" the DivType is ignored and the bands are under 6, 6 to 23, and 24
            // to 72 months. For example, 30 months gives 0.1. The comparison is exact, and the
            // caller trims the value first.
            if (MdcCode.Equals("15"))  //專治ＰＤ增給率
            {
                if (Months < 6)
                {
                    ChildAdd = 0.23M;
                }
                else if (Months >= 6 && Months < 24)
                {
                    ChildAdd = 0.09M;
                }
                else if (Months >= 24 && Months <= 6 * 12)
                {
                    ChildAdd = 0.1M;
                }
                return ChildAdd;
            }
            else
            {
                // Otherwise DivType picks the table: "M" and "P" each have their own rates for the
                // same three bands. Any other DivType leaves ChildAdd at 0. For example, "P" at 10
                // months gives 0.21.
                if (DivType.Equals("M"))
                {
                    if (Months < 6)
                    {
                        ChildAdd += 0.91M;
                    }
                    else if (Months < 24 && Months >= 6)
                    {
                        ChildAdd += 0.23M;
                    }
                    else if (Months >= 24 && Months <= 6 * 12)
                    {
                        ChildAdd += 0.15M;
                    }
                }
                else if (DivType.Equals("P"))
                {
                    if (Months < 6)
                    {
                        ChildAdd += 0.66M;
                    }
                    else if (Months < 24 && Months >= 6)
                    {
                        ChildAdd += 0.21M;
                    }
                    else if (Months >= 24 && Months <= 6 * 12)
                    {
                        ChildAdd += 0.1M;
                    }
                }
                return ChildAdd;
            }
        }

        /// <summary>
        /// PayAmount is Weight times 37230 times (1.071 plus ChildAdd), rounded to 2 places. For
        /// example, weight 1.2 with ChildAdd 0.1 gives 1.2 × 37230 × 1.171 = 52315.60.
        /// </summary>
        public decimal GetPayAmount(decimal ChildAdd, decimal Weight)
        {
            decimal PayAmount = Weight * decimal.Parse("37230") * (decimal.Parse("1.071") + ChildAdd);
            // decimal.Round with no mode uses banker's rounding, so an exact half cent goes to the
            // even cent: 52315.605 becomes 52315.60.
            return decimal.Round(PayAmount, 2);
        }

        /// <summary>
        /// Inside the limits the fixed DRG amount is paid. Above MaxAmount the fixed amount is paid
        /// plus 80% of the excess. For example, 52315.60 + (120000 − 100000) × 0.8 = 68315.60.
        /// Otherwise the insured total itself is paid.
        /// </summary>
        private static decimal GetPayPoint(decimal PayAmount, decimal NhiAmount, decimal MaxAmount, decimal MinAmount)
        {
            decimal NhiPoint = 0;
            // Both limits are exclusive. A total equal to MinAmount or to MaxAmount falls to the
            // last branch and is paid as is. With MaxAmount 100000, a total of exactly 100000
            // yields 100000, not PayAmount.
            if (NhiAmount > MinAmount && NhiAmount < MaxAmount)
            {
                NhiPoint = PayAmount;
            }
            else if (NhiAmount > MaxAmount)
            {
                NhiPoint = PayAmount + (NhiAmount - MaxAmount) * Convert.ToDecimal(0.8);
            }
            else
            {
                NhiPoint = NhiAmount;
            }
            return NhiPoint;
        }

        private DataTable GetDrgInfo()
        {
            try
            {
                // _Sql is shared with UpdatePayAmount, so its command text is cleared before the
                // query lines are added; this keeps an earlier call's text out of the query.
                _Sql.Command.Clear();

                _Sql.Command.Add("SELECT TOP 1 a.DrgNo,");
                _Sql.Command.Add("       a.BirthDay,");
                _Sql.Command.Add("       a.DrgCode,");
                _Sql.Command.Add("       b.Weight,");
                _Sql.Command.Add("       b.MdcCode,");
                _Sql.Command.Add("       b.DivType,");
                _Sql.Command.Add("       b.MaxAmount,");
                _Sql.Command.Add("       b.MinAmount");
                // The comma join with b.DrgCode = a.DrgCode keeps only records whose DrgCode
                // exists in Drg. TOP 1 after ORDER BY a.DrgNo DESC returns the record with the
                // highest DrgNo.
                _Sql.Command.Add("  FROM DrgRecord a,");
                _Sql.Command.Add("       Drg b");
                _Sql.Command.Add(" WHERE a.VisitNo = @VisitNo");
                _Sql.Command.Add("   AND b.DrgCode = a.DrgCode");
                _Sql.Command.Add(" ORDER BY a.DrgNo DESC");

                _Sql.ParamByName("VisitNo").AsString = _VisitNo;
                DataTable dt = _Sql.ExecuteQuery();

                if (dt.Rows.Count > 0)
                {
                    return dt;
                }

                return null;
            }
            catch
            {
                // Any exception is swallowed and reported as null, the same result as no rows, so
                // UpdatePayPoint cannot tell the two apart.
                return null;
            }
        }

        /// <summary>
        /// Although static, this method uses the _Sql that the constructor creates, so an instance
        /// must have been built first. It clears and reuses the same command text as GetDrgInfo. It
        /// returns ExecuteNonQuery's result, or -1 on any exception, and UpdatePayPoint ignores
        /// that value.
        /// </summary>
        public static int UpdatePayAmount(int DrgNo, int PayAmount)
        {
            try
            {
                _Sql.Command.Clear();

                _Sql.Command.Add("UPDATE DrgRecord");
                _Sql.Command.Add("   SET PayAmount = @PayAmount");
                _Sql.Command.Add(" WHERE DrgNo = @DrgNo");

                _Sql.ParamByName("PayAmount").AsInteger = PayAmount;
                _Sql.ParamByName("DrgNo").AsInteger = DrgNo;

                return _Sql.ExecuteNonQuery();
            }
            catch
            {
                return -1;
            }
        }
    }
}
