/*
 * Loads records from the ODBC inpdtl source for one report month into the warehouse tables
 * FactDrgFeeMt and FactDrgFeeDt. GetFactDrg reads the month's rows that have a discharge date.
 * GetNewDrgFeeMt turns one of those rows into a header record by querying codes, fees, division
 * and doctor keys. InsertFactDrgFeeMt writes that header and yields the DrgFeeNo that
 * GetNewDrgFeeDt puts on each detail row built from the header's numbered codes, and
 * InsertFactDrgFeeDt writes those detail rows. All ODBC queries share one command buffer and all
 * warehouse writes share another, so each method rebuilds its statement from scratch and calls on
 * one instance must not overlap.
 */
using System;
using System.Data;
using BRARARIO.Common;
using System.Data.SqlClient;

namespace BRARARIO.Common
{
    /// <summary>
    /// Holds one ODBC wrapper for the source and two warehouse Sql wrappers on the same connection
    /// name: one is used only for SELECT lookups, the other only for the inserts and the delete.
    /// Keeping them apart gives lookups and writes their own command buffers, so a lookup run while
    /// a header is being built never clears a pending write statement.
    /// </summary>
    public class FactDrg
    {
        // 使用 SQL 連線
        private Sql _NonQueryDWarehouse;
        /// <summary>
        /// Used only by GetDimDivision and GetDimEmployee; _NonQueryDWarehouse above carries every
        /// INSERT and the DELETE.
        /// </summary>
        private Sql _QueryDWarehouse;

        // 使用 ODBC 連線
        private Odbc _OdbcHL;

        // Connection設定
        private string _OdbcHLDB;

        private DataSet _DataSet = new DataSet();

        /// <summary>
        /// Both warehouse wrappers open the connection named "DataWarehouse". OdbcConnHL is handed
        /// to the Odbc wrapper as its connection setting and is also kept in _OdbcHLDB.
        /// </summary>
        public FactDrg(string OdbcConnHL)
        {
            if (_QueryDWarehouse == null)
            {
                _QueryDWarehouse = new Sql("DataWarehouse");
            }

            if (_NonQueryDWarehouse == null)
            {
                _NonQueryDWarehouse = new Sql("DataWarehouse");
            }

            if (_OdbcHL == null || _OdbcHLDB != OdbcConnHL)
            {
                _OdbcHL = new Odbc(OdbcConnHL);
            }
            _OdbcHLDB = OdbcConnHL;
        }

   
        #region Query Inpdtl
        /// <summary>
        /// 取得清單
        /// </summary> 
        public DataTable GetFactDrg(string ReportMonth)
        {
            // Returns every column the header builder reads for the given month. On any failure it
            // returns null instead of a table, so a caller must test for null before iterating; an
            // empty table means the query ran and found nothing.
            try
            {
                _OdbcHL.Command.Clear();
                _OdbcHL.Command.Add("SELECT reportmonth, ");
                _OdbcHL.Command.Add("       drg3code, ");
                _OdbcHL.Command.Add("       mdcno, ");
                _OdbcHL.Command.Add("       zone, ");
                _OdbcHL.Command.Add("       reportmonth, ");
                _OdbcHL.Command.Add("       idno, ");
                _OdbcHL.Command.Add("       chartno, ");
                _OdbcHL.Command.Add("       duplicateno, ");
                _OdbcHL.Command.Add("       birthday, ");
                _OdbcHL.Command.Add("       ckindate, ");
                _OdbcHL.Command.Add("       dischargedate, ");
                _OdbcHL.Command.Add("       division, ");
                _OdbcHL.Command.Add("       casetype, ");
                _OdbcHL.Command.Add("       paytype, ");
                _OdbcHL.Command.Add("       source, ");
                _OdbcHL.Command.Add("       dischargereason, ");
                _OdbcHL.Command.Add("       vsdoctorid, ");
                _OdbcHL.Command.Add("       realdrcode, ");
                _OdbcHL.Command.Add("       drg3paytype, ");
                _OdbcHL.Command.Add("       nondrg3flag, ");
                _OdbcHL.Command.Add("       reporttype, ");
                _OdbcHL.Command.Add("       reportstartdate, ");

                _OdbcHL.Command.Add("       totalamt, ");
                _OdbcHL.Command.Add("       reportamt, ");
                _OdbcHL.Command.Add("       partamt ");

                _OdbcHL.Command.Add("  FROM inpdtl ");
                // The single placeholder is filled by the one parameter set below; rows still
                // lacking a discharge date are left out of the month.
                _OdbcHL.Command.Add(" WHERE reportmonth = ? ");
                _OdbcHL.Command.Add("   AND dischargedate is not null");

                _OdbcHL.ParamByName("reportmonth").SetString(ReportMonth);

                return _OdbcHL.ExecuteQuery();
            }
            catch 
            {
                return null; 
            } 
        }
        #endregion

        #region GetIcdOpCode
        /// <summary>
        /// GetIcdOpCode
        /// </summary> 
        public string GetIcdOpCode(DataRow PtInp, string IsIcd, int SeqNo)
        {
            try
            {
                _OdbcHL.Command.Clear();
                // IsIcd "Y" reads diseasecode and any other value reads opicd. Both are aliased to
                // IcdCode, so the result is read the same way below whichever branch ran.
                if (IsIcd == "Y")
                {
                    _OdbcHL.Command.Add("SELECT diseasecode IcdCode ");
                }
                else
                {
                    _OdbcHL.Command.Add("SELECT opicd IcdCode ");
                }
                _OdbcHL.Command.Add("  FROM inphldiscode ");
                _OdbcHL.Command.Add(" WHERE reportmonth = ? ");
                _OdbcHL.Command.Add("   AND chartno = ?");
                _OdbcHL.Command.Add("   AND reportstartdate  = ?");
                _OdbcHL.Command.Add("   AND duplicateno  = ?");
                _OdbcHL.Command.Add("   AND reporttype  = ?");
                _OdbcHL.Command.Add("   AND seqno  = ?");

                // The five key values come from a source row with GetFactDrg's column names, and
                // SeqNo picks which of the stay's codes is returned. They are set in the same
                // order as the placeholders they fill.
                _OdbcHL.ParamByName("reportmonth").SetString(PtInp["reportmonth"]);
                _OdbcHL.ParamByName("chartno").SetString(PtInp["chartno"]);
                _OdbcHL.ParamByName("reportstartdate").SetDateTime(PtInp["reportstartdate"]);
                _OdbcHL.ParamByName("duplicateno").SetString(PtInp["duplicateno"]);
                _OdbcHL.ParamByName("reporttype").SetString(PtInp["reporttype"]);
                _OdbcHL.ParamByName("seqno").SetInt(SeqNo);

                DataTable dt = _OdbcHL.ExecuteQuery();
 
                // Only the first matching row is used. When no row exists, Rows[0] throws and the
                // catch turns that, like any query error, into an empty string, so a missing code
                // and a failed lookup look the same to the caller.
                return dt.Rows[0]["IcdCode"].ToString();
            }
            catch 
            {
                return string.Empty;
            } 
        }
        #endregion

        #region GetDrgFee
        /// <summary>
        /// GetDrgFee
        /// </summary> 
        public double GetDrgFee(int AcntPtr, DataRow PtInp)
        {
            try
            {
                // Uses the same five-column key as GetIcdOpCode plus acntptr, which GetNewDrgFeeMt
                // varies from 1 to 17 to fetch one fee bucket per call.
                _OdbcHL.Command.Clear();
                _OdbcHL.Command.Add("SELECT amt ");
                _OdbcHL.Command.Add("  FROM fbreportamt ");
                _OdbcHL.Command.Add(" WHERE reportmonth = ? ");
                _OdbcHL.Command.Add("   AND chartno = ?");
                _OdbcHL.Command.Add("   AND reportstartdate  = ?");
                _OdbcHL.Command.Add("   AND duplicateno  = ?");
                _OdbcHL.Command.Add("   AND reporttype  = ?");
                _OdbcHL.Command.Add("   AND acntptr  = ?");

                _OdbcHL.ParamByName("reportmonth").SetString(PtInp["reportmonth"]);
                _OdbcHL.ParamByName("chartno").SetString(PtInp["chartno"]);
                _OdbcHL.ParamByName("reportstartdate").SetDateTime(PtInp["reportstartdate"]);
                _OdbcHL.ParamByName("duplicateno").SetString(PtInp["duplicateno"]);
                _OdbcHL.ParamByName("reporttype").SetString(PtInp["reporttype"]);
                _OdbcHL.ParamByName("acntptr").SetInt(AcntPtr);

                DataTable dt = _OdbcHL.ExecuteQuery();

                // The amount text goes through int.Parse before widening to double, so it must be
                // whole-number text. No row, a null cell, or text that int.Parse rejects all end
                // in the catch and give 0, the same value as a real zero fee.
                return int.Parse(dt.Rows[0]["amt"].ToString());
            }
            catch
            {
                return 0;
            }
        }
        #endregion

        #region GetDimDivision
        /// <summary>
        /// 取得單一Division
        /// </summary> 
        /// <param name="DivCode">DivCode</param>
        public int GetDimDivision(object DivCode)
        {
            try
            {
                // Maps a source division code to the warehouse DivNo. The code is trimmed before
                // matching, so padded source values still find their row.
                _QueryDWarehouse.Command.Clear();
                _QueryDWarehouse.Command.Add("SELECT DivNo ");
                _QueryDWarehouse.Command.Add("  FROM DimDivision");
                _QueryDWarehouse.Command.Add(" WHERE DivCode = @DivCode");

                _QueryDWarehouse.ParamByName("DivCode").AsString = DivCode.ToString().Trim();

                DataTable dt = _QueryDWarehouse.ExecuteQuery();

                // A null DivCode throws at ToString, which the catch turns into 0, as it does when
                // no row matches or DivNo is not numeric text.
                return int.Parse(dt.Rows[0]["DivNo"].ToString());
            }
            catch
            {
                return 0;
            }
        }
        #endregion
        #region GetDimEmployee
        /// <summary>
        /// 取得單一GetDimEmployee
        /// </summary> 
        /// <param name="EmpCode">EmpCode</param>
        public int GetDimEmployee(object EmpCode)
        {
            try
            {
                // Same lookup pattern as GetDimDivision, run against DimEmployee with the trimmed
                // employee code.
                _QueryDWarehouse.Command.Clear();
                _QueryDWarehouse.Command.Add("SELECT EmpNo ");
                _QueryDWarehouse.Command.Add("  FROM DimEmployee");
                _QueryDWarehouse.Command.Add(" WHERE EmpCode = @EmpCode");

                _QueryDWarehouse.ParamByName("EmpCode").AsString = EmpCode.ToString().Trim();

                DataTable dt = _QueryDWarehouse.ExecuteQuery();

                // Returns 0 when the code is null, unmatched or the query fails, so 0 becomes the
                // stored DrNo for any doctor code with no warehouse entry.
                return int.Parse(dt.Rows[0]["EmpNo"].ToString());
            }
            catch
            {
                return 0;
            }
        }
        #endregion


        #region GetNewDrgFeeMt
        /// <summary>
        /// 取得新患者Row
        /// </summary> 
        public DataRow GetNewDrgFeeMt(DataRow DrgFee)
        {
            // Builds a single-row header record in an ObjectTable and returns that row. For each
            // source row it runs 29 further queries: 2 dimension lookups, 10 code lookups and 17
            // fee lookups. This method has no try, so an exception from the idno check or the
            // amount conversions reaches the caller.
            ObjectTable _Ot = new ObjectTable();

            _Ot.FieldByName("DrgCode").AsString = DbConvert.ToString(DrgFee["drg3code"], "").Trim();
            _Ot.FieldByName("MdcCode").AsString = DbConvert.ToString(DrgFee["mdcno"], "").Trim();

            _Ot.FieldByName("Zone").AsString = DbConvert.ToString(DrgFee["zone"], "").Trim();
            _Ot.FieldByName("NhiYearMonth").AsString = DbConvert.ToString(DrgFee["reportmonth"], "").Trim();
            // ChartNo is held as an integer here, although InsertFactDrgFeeMt later binds it as
            // trimmed text.
            _Ot.FieldByName("ChartNo").AsInteger = DbConvert.ToInt32(DrgFee["chartno"], 0);
        
            // The second character of idno decides Sex: 1, A, C or Y give "1"; 2, B, D or X give
            // "2"; anything else gives an empty string. For example, an idno whose second
            // character is B yields "2". idno must have at least two characters, because Substring
            // throws otherwise; a DBNull idno becomes an empty string and throws too.
            if (DrgFee["idno"].ToString().Substring(1, 1).Trim() == "1" 
                || DrgFee["idno"].ToString().Substring(1, 1).Trim() == "A"
                || DrgFee["idno"].ToString().Substring(1, 1).Trim() == "C"
                || DrgFee["idno"].ToString().Substring(1, 1).Trim() == "Y")
            {
                _Ot.FieldByName("Sex").AsString = "1";
            }
            else if (DrgFee["idno"].ToString().Substring(1, 1).Trim() == "2"
                || DrgFee["idno"].ToString().Substring(1, 1).Trim() == "B"
                || DrgFee["idno"].ToString().Substring(1, 1).Trim() == "D"
                || DrgFee["idno"].ToString().Substring(1, 1).Trim() == "X")
            {
                _Ot.FieldByName("Sex").AsString = "2";
            }
            else
            {
                _Ot.FieldByName("Sex").AsString = "";
            }
            // The second argument to each DbConvert call is the default for that conversion. The
            // insert passes these dates on through Convert.ToDateTime unchanged.
            _Ot.FieldByName("BirthDay").AsDateTime = DbConvert.ToDateTime(DrgFee["birthday"], Convert.ToDateTime("1912/01/01"));
            _Ot.FieldByName("AdmitDate").AsDateTime = DbConvert.ToDateTime(DrgFee["ckindate"], Convert.ToDateTime("1912/01/01"));
            _Ot.FieldByName("DischargeDate").AsDateTime = DbConvert.ToDateTime(DrgFee["dischargedate"], Convert.ToDateTime("1912/01/01"));
            _Ot.FieldByName("CaseType").AsString = DbConvert.ToString(DrgFee["casetype"], "");
            _Ot.FieldByName("PayType").AsString = DbConvert.ToString(DrgFee["paytype"], "");
            _Ot.FieldByName("PtSource").AsString = DbConvert.ToString(DrgFee["source"], "");
            _Ot.FieldByName("DischargeReason").AsString = DbConvert.ToString(DrgFee["dischargereason"], "");
            // DivNo and DrNo are warehouse keys looked up by code. An unknown code yields 0 rather
            // than an error.
            _Ot.FieldByName("DivNo").AsInteger = GetDimDivision(DrgFee["division"]);
            _Ot.FieldByName("DrNo").AsInteger = GetDimEmployee(DrgFee["realdrcode"]);
            // Sequence numbers 1 to 5 fill IcdCode through IcdCode4 and OprCode through OprCode4.
            // The header insert stores only IcdCode and OprCode (seq 1), while the numbered ones
            // are read by GetNewDrgFeeDt for detail rows. Any missing code comes back as an empty
            // string.
            _Ot.FieldByName("IcdCode").AsString = GetIcdOpCode(DrgFee, "Y", 1);
            _Ot.FieldByName("IcdCode1").AsString = GetIcdOpCode(DrgFee, "Y", 2);
            _Ot.FieldByName("IcdCode2").AsString = GetIcdOpCode(DrgFee, "Y", 3);
            _Ot.FieldByName("IcdCode3").AsString = GetIcdOpCode(DrgFee, "Y", 4);
            _Ot.FieldByName("IcdCode4").AsString = GetIcdOpCode(DrgFee, "Y", 5);
            _Ot.FieldByName("OprCode").AsString = GetIcdOpCode(DrgFee, "N", 1);
            _Ot.FieldByName("OprCode1").AsString = GetIcdOpCode(DrgFee, "N", 2);
            _Ot.FieldByName("OprCode2").AsString = GetIcdOpCode(DrgFee, "N", 3);
            _Ot.FieldByName("OprCode3").AsString = GetIcdOpCode(DrgFee, "N", 4);
            _Ot.FieldByName("OprCode4").AsString = GetIcdOpCode(DrgFee, "N", 5);
            // acntptr 1 to 17 maps one-to-one onto these fee fields in the order listed. Each
            // double is converted to decimal, and a fee that could not be read is stored as 0.
            _Ot.FieldByName("DiagFee").AsDecimal = Convert.ToDecimal(GetDrgFee(1, DrgFee));
            _Ot.FieldByName("RoomFee").AsDecimal = Convert.ToDecimal(GetDrgFee(2, DrgFee));
            _Ot.FieldByName("DietFee").AsDecimal = Convert.ToDecimal(GetDrgFee(3, DrgFee));
            _Ot.FieldByName("ExamFee").AsDecimal = Convert.ToDecimal(GetDrgFee(4, DrgFee));
            _Ot.FieldByName("RadiologyFee").AsDecimal = Convert.ToDecimal(GetDrgFee(5, DrgFee));
            _Ot.FieldByName("TreatFee").AsDecimal = Convert.ToDecimal(GetDrgFee(6, DrgFee));
            _Ot.FieldByName("OperFee").AsDecimal = Convert.ToDecimal(GetDrgFee(7, DrgFee));
            _Ot.FieldByName("RehabFee").AsDecimal = Convert.ToDecimal(GetDrgFee(8, DrgFee));
            _Ot.FieldByName("BloodFee").AsDecimal = Convert.ToDecimal(GetDrgFee(9, DrgFee));
            _Ot.FieldByName("DialysisFee").AsDecimal = Convert.ToDecimal(GetDrgFee(10, DrgFee));
            _Ot.FieldByName("AnestheticFee").AsDecimal = Convert.ToDecimal(GetDrgFee(11, DrgFee));
            _Ot.FieldByName("MaterialFee").AsDecimal = Convert.ToDecimal(GetDrgFee(12, DrgFee));
            _Ot.FieldByName("DrugFee").AsDecimal = Convert.ToDecimal(GetDrgFee(13, DrgFee));
            _Ot.FieldByName("DrugServiceFee").AsDecimal = Convert.ToDecimal(GetDrgFee(14, DrgFee));
            _Ot.FieldByName("PsychoFee").AsDecimal = Convert.ToDecimal(GetDrgFee(15, DrgFee));
            _Ot.FieldByName("InjectFee").AsDecimal = Convert.ToDecimal(GetDrgFee(16, DrgFee));
            _Ot.FieldByName("BabyFee").AsDecimal = Convert.ToDecimal(GetDrgFee(17, DrgFee));
 
            // These amount columns are converted without a default, so a DBNull totalamt,
            // reportamt or partamt throws here and stops the row.
            _Ot.FieldByName("MedAmount").AsDecimal = Convert.ToDecimal(DrgFee["totalamt"]);
            // PayAmount is reportamt plus partamt; for example, 30000 + 5000 = 35000. The sum is
            // done in double before becoming decimal.
            _Ot.FieldByName("PayAmount").AsDecimal = Convert.ToDecimal(Convert.ToDouble(DrgFee["reportamt"]) + Convert.ToDouble(DrgFee["partamt"]));
            _Ot.FieldByName("PartAmount").AsDecimal = Convert.ToDecimal(DrgFee["partamt"]);
            // BreakAmount is the same sum minus totalamt. With the figures above and totalamt
            // 32000, that is 35000 - 32000 = 3000. The result is negative whenever totalamt
            // exceeds the sum.
            _Ot.FieldByName("BreakAmount").AsDecimal = Convert.ToDecimal(Convert.ToDouble(DrgFee["reportamt"]) + Convert.ToDouble(DrgFee["partamt"]) - Convert.ToDouble(DrgFee["totalamt"]));
            _Ot.FieldByName("DrgPayType").AsString = DbConvert.ToString(DrgFee["drg3paytype"], "").Trim();
            _Ot.FieldByName("NonDrgType").AsString = DbConvert.ToString(DrgFee["nondrg3flag"], "").Trim();

            // UpdateUser is a fixed value, and UpdateTime is the time this row was built, not the
            // time of the insert.
            _Ot.FieldByName("UpdateUser").AsInteger = 1084;
            _Ot.FieldByName("UpdateTime").AsDateTime = DbConvert.ToDateTime(System.DateTime.Now,
                                                                                Convert.ToDateTime("1912/01/01 00:00:00"));

            // Only row 0 is returned. InsertFactDrgFeeMt reads these same field names, so renaming
            // a field here needs the same change there.
            DataRow _NewDataRow = _Ot.DataTable.Rows[0];

            return _NewDataRow;
        }
        #endregion
        #region InsertFactDrgFeeMt
        /// <summary>
        /// 增加一筆患者
        /// </summary> 
        public int InsertFactDrgFeeMt(DataRow FactDrg)
        {
            try
            {

                // Receives the identity of the new header row (its DrgFeeNo) through the out parameter.
                int drgFeeNo = 0;
                // Clearing first matters because this Sql object also carries the detail inserts
                // and the delete; without it, the new statement text would follow whatever the
                // last write left behind.
                _NonQueryDWarehouse.Command.Clear();
                _NonQueryDWarehouse.Command.Add("INSERT INTO FactDrgFeeMt");
                _NonQueryDWarehouse.Command.Add(" (DrgCode        ,");
                _NonQueryDWarehouse.Command.Add("  MdcCode        ,");
                _NonQueryDWarehouse.Command.Add("  Zone           ,");
                _NonQueryDWarehouse.Command.Add("  NhiYearMonth   ,");
                _NonQueryDWarehouse.Command.Add("  ChartNo        ,");
                _NonQueryDWarehouse.Command.Add("  Sex            ,");
                _NonQueryDWarehouse.Command.Add("  BirthDay       ,");
                _NonQueryDWarehouse.Command.Add("  AdmitDate      ,");
                _NonQueryDWarehouse.Command.Add("  DischargeDate  ,");
                _NonQueryDWarehouse.Command.Add("  CaseType       ,");
                _NonQueryDWarehouse.Command.Add("  PayType        ,");
                _NonQueryDWarehouse.Command.Add("  PtSource       ,");
                _NonQueryDWarehouse.Command.Add("  DischargeReason,");
                _NonQueryDWarehouse.Command.Add("  DivNo          ,");
                _NonQueryDWarehouse.Command.Add("  DrNo           ,");
                _NonQueryDWarehouse.Command.Add("  IcdCode        ,");
                _NonQueryDWarehouse.Command.Add("  OprCode        ,");
                _NonQueryDWarehouse.Command.Add("  DiagFee        ,");
                _NonQueryDWarehouse.Command.Add("  RoomFee        ,");
                _NonQueryDWarehouse.Command.Add("  DietFee        ,");
                _NonQueryDWarehouse.Command.Add("  ExamFee        ,");
                _NonQueryDWarehouse.Command.Add("  RadiologyFee   ,");
                _NonQueryDWarehouse.Command.Add("  TreatFee       ,");
                _NonQueryDWarehouse.Command.Add("  OperFee        ,");
                _NonQueryDWarehouse.Command.Add("  RehabFee       ,");
                _NonQueryDWarehouse.Command.Add("  BloodFee       ,");
                _NonQueryDWarehouse.Command.Add("  DialysisFee    ,");
                _NonQueryDWarehouse.Command.Add("  AnestheticFee  ,");
                _NonQueryDWarehouse.Command.Add("  MaterialFee    ,");
                _NonQueryDWarehouse.Command.Add("  DrugFee        ,");
                _NonQueryDWarehouse.Command.Add("  DrugServiceFee ,");
                _NonQueryDWarehouse.Command.Add("  PsychoFee      ,");
                _NonQueryDWarehouse.Command.Add("  InjectFee      ,");
                _NonQueryDWarehouse.Command.Add("  BabyFee        ,");
                _NonQueryDWarehouse.Command.Add("  MedAmount      ,");
                _NonQueryDWarehouse.Command.Add("  PayAmount      ,");
                _NonQueryDWarehouse.Command.Add("  PartAmount     ,");
                _NonQueryDWarehouse.Command.Add("  BreakAmount    ,");
                _NonQueryDWarehouse.Command.Add("  DrgPayType     ,");
                _NonQueryDWarehouse.Command.Add("  NonDrgType     ,");
                _NonQueryDWarehouse.Command.Add("  UpdateUser     ,");
                _NonQueryDWarehouse.Command.Add("  UpdateTime     )");
                _NonQueryDWarehouse.Command.Add("VALUES");
                _NonQueryDWarehouse.Command.Add(" (@DrgCode        ,");
                _NonQueryDWarehouse.Command.Add("  @MdcCode        ,");
                _NonQueryDWarehouse.Command.Add("  @Zone           ,");
                _NonQueryDWarehouse.Command.Add("  @NhiYearMonth   ,");
                _NonQueryDWarehouse.Command.Add("  @ChartNo        ,");
                _NonQueryDWarehouse.Command.Add("  @Sex            ,");
                _NonQueryDWarehouse.Command.Add("  @BirthDay       ,");
                _NonQueryDWarehouse.Command.Add("  @AdmitDate      ,");
                _NonQueryDWarehouse.Command.Add("  @DischargeDate  ,");
                _NonQueryDWarehouse.Command.Add("  @CaseType       ,");
                _NonQueryDWarehouse.Command.Add("  @PayType        ,");
                _NonQueryDWarehouse.Command.Add("  @PtSource       ,");
                _NonQueryDWarehouse.Command.Add("  @DischargeReason,");
                _NonQueryDWarehouse.Command.Add("  @DivNo          ,");
                _NonQueryDWarehouse.Command.Add("  @DrNo           ,");
                _NonQueryDWarehouse.Command.Add("  @IcdCode        ,");
                _NonQueryDWarehouse.Command.Add("  @OprCode        ,");
                _NonQueryDWarehouse.Command.Add("  @DiagFee        ,");
                _NonQueryDWarehouse.Command.Add("  @RoomFee        ,");
                _NonQueryDWarehouse.Command.Add("  @DietFee        ,");
                _NonQueryDWarehouse.Command.Add("  @ExamFee        ,");
                _NonQueryDWarehouse.Command.Add("  @RadiologyFee   ,");
                _NonQueryDWarehouse.Command.Add("  @TreatFee       ,");
                _NonQueryDWarehouse.Command.Add("  @OperFee        ,");
                _NonQueryDWarehouse.Command.Add("  @RehabFee       ,");
                _NonQueryDWarehouse.Command.Add("  @BloodFee       ,");
                _NonQueryDWarehouse.Command.Add("  @DialysisFee    ,");
                _NonQueryDWarehouse.Command.Add("  @AnestheticFee  ,");
                _NonQueryDWarehouse.Command.Add("  @MaterialFee    ,");
                _NonQueryDWarehouse.Command.Add("  @DrugFee        ,");
                _NonQueryDWarehouse.Command.Add("  @DrugServiceFee ,");
                _NonQueryDWarehouse.Command.Add("  @PsychoFee      ,");
                _NonQueryDWarehouse.Command.Add("  @InjectFee      ,");
                _NonQueryDWarehouse.Command.Add("  @BabyFee        ,");
                _NonQueryDWarehouse.Command.Add("  @MedAmount      ,");
                _NonQueryDWarehouse.Command.Add("  @PayAmount      ,");
                _NonQueryDWarehouse.Command.Add("  @PartAmount     ,");
                _NonQueryDWarehouse.Command.Add("  @BreakAmount    ,");
                _NonQueryDWarehouse.Command.Add("  @DrgPayType     ,");
                _NonQueryDWarehouse.Command.Add("  @NonDrgType     ,");
                _NonQueryDWarehouse.Command.Add("  @UpdateUser     ,");
                _NonQueryDWarehouse.Command.Add("  @UpdateTime     )");

                // Values come from the row built by GetNewDrgFeeMt. The four dates go through
                // Convert.ToDateTime, and every other value, including numbers and fees, is bound
                // as trimmed text. A column missing from FactDrg throws and lands in the catch
                // below.
                _NonQueryDWarehouse.ParamByName("DrgCode").AsString = FactDrg["DrgCode"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("MdcCode").AsString = FactDrg["MdcCode"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("Zone").AsString = FactDrg["Zone"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("NhiYearMonth").AsString = FactDrg["NhiYearMonth"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("ChartNo").AsString = FactDrg["ChartNo"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("Sex").AsString = FactDrg["Sex"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("BirthDay").AsDateTime = Convert.ToDateTime(FactDrg["BirthDay"]);
                _NonQueryDWarehouse.ParamByName("AdmitDate").AsDateTime = Convert.ToDateTime(FactDrg["AdmitDate"]);
                _NonQueryDWarehouse.ParamByName("DischargeDate").AsDateTime = Convert.ToDateTime(FactDrg["DischargeDate"]);
                _NonQueryDWarehouse.ParamByName("CaseType").AsString = FactDrg["CaseType"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("PayType").AsString = FactDrg["PayType"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("PtSource").AsString = FactDrg["PtSource"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DischargeReason").AsString = FactDrg["DischargeReason"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DivNo").AsString = FactDrg["DivNo"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DrNo").AsString = FactDrg["DrNo"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("IcdCode").AsString = FactDrg["IcdCode"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("OprCode").AsString = FactDrg["OprCode"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DiagFee").AsString = FactDrg["DiagFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("RoomFee").AsString = FactDrg["RoomFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DietFee").AsString = FactDrg["DietFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("ExamFee").AsString = FactDrg["ExamFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("RadiologyFee").AsString = FactDrg["RadiologyFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("TreatFee").AsString = FactDrg["TreatFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("OperFee").AsString = FactDrg["OperFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("RehabFee").AsString = FactDrg["RehabFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("BloodFee").AsString = FactDrg["BloodFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DialysisFee").AsString = FactDrg["DialysisFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("AnestheticFee").AsString = FactDrg["AnestheticFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("MaterialFee").AsString = FactDrg["MaterialFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DrugFee").AsString = FactDrg["DrugFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DrugServiceFee").AsString = FactDrg["DrugServiceFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("PsychoFee").AsString = FactDrg["PsychoFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("InjectFee").AsString = FactDrg["InjectFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("BabyFee").AsString = FactDrg["BabyFee"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("MedAmount").AsString = FactDrg["MedAmount"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("PayAmount").AsString = FactDrg["PayAmount"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("PartAmount").AsString = FactDrg["PartAmount"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("BreakAmount").AsString = FactDrg["BreakAmount"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DrgPayType").AsString = FactDrg["DrgPayType"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("NonDrgType").AsString = FactDrg["NonDrgType"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("UpdateUser").AsString = FactDrg["UpdateUser"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("UpdateTime").AsDateTime = Convert.ToDateTime(FactDrg["UpdateTime"]);

                // A successful insert returns the new DrgFeeNo, which the caller puts on every detail
                // row. Any exception is logged under "FactDrgFeeMt" and returns 0.
                _NonQueryDWarehouse.ExecuteNonQuery(out drgFeeNo);

                return drgFeeNo;
            }
            catch (Exception exErr)
            {
                // Of all the methods, only the two inserts log their failures; the lookups and the
                // delete return their fallback value with no trace.
                ErrHandler.ErrHandler.WriteLog(exErr, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "FactDrgFeeMt");
                return 0;
            }
        }
        #endregion

        #region GetNewDrgFeeDt
        /// <summary>
        /// 取得新患者Row
        /// </summary> 
        public DataRow GetNewDrgFeeDt(DataRow DrgFee, int DrgFeeNo, string IcdType, int DrgNum)
        {
            // Builds one detail row that links an extra code to a header. DrgFeeNo is the value
            // returned by InsertFactDrgFeeMt. DrgFee must be the header row from GetNewDrgFeeMt,
            // because the IcdCode1 to IcdCode4 and OprCode1 to OprCode4 fields it reads exist only
            // there.
            ObjectTable _Ot = new ObjectTable();

            _Ot.FieldByName("DrgFeeNo").AsInteger = DrgFeeNo;

            // IcdType "1" selects diagnosis fields with SeqNo 21 to 24; any other value selects
            // procedure fields with SeqNo 11 to 14. For example, IcdType "1" with DrgNum 3 gives
            // SeqNo 23 and the code in IcdCode3, which came from inphldiscode seqno 4.
            if (IcdType =="1")         
            {
                // A DrgNum outside 1 to 4 matches no case, so neither SeqNo nor IcdCode is
                // assigned in the returned row.
                switch(DrgNum)
                {
                    case 1:
                        _Ot.FieldByName("SeqNo").AsInteger = 21;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["IcdCode1"], "");
                        break;
                    case 2:
                        _Ot.FieldByName("SeqNo").AsInteger = 22;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["IcdCode2"], "");
                        break;
                    case 3:
                        _Ot.FieldByName("SeqNo").AsInteger = 23;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["IcdCode3"], "");
                        break;
                    case 4:
                        _Ot.FieldByName("SeqNo").AsInteger = 24;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["IcdCode4"], "");
                        break;
                }
            }
            else
            {
                // OprCode1 to OprCode4 map to SeqNo 11 to 14 the same way; for example, DrgNum 1
                // gives SeqNo 11 with OprCode1.
                switch (DrgNum)
                {
                    case 1:
                        _Ot.FieldByName("SeqNo").AsInteger = 11;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["OprCode1"], "");
                        break;
                    case 2:
                        _Ot.FieldByName("SeqNo").AsInteger = 12;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["OprCode2"], "");
                        break;
                    case 3:
                        _Ot.FieldByName("SeqNo").AsInteger = 13;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["OprCode3"], "");
                        break;
                    case 4:
                        _Ot.FieldByName("SeqNo").AsInteger = 14;
                        _Ot.FieldByName("IcdCode").AsString = DbConvert.ToString(DrgFee["OprCode4"], "");
                        break;
                }            
            }
            
            // Same fixed UpdateUser and build-time UpdateTime as the header row.
            _Ot.FieldByName("UpdateUser").AsInteger = 1084;
            _Ot.FieldByName("UpdateTime").AsDateTime = DbConvert.ToDateTime(System.DateTime.Now,
                                                                                Convert.ToDateTime("1912/01/01 00:00:00"));

            DataRow _NewDataRow = _Ot.DataTable.Rows[0];

            return _NewDataRow;
        }
        #endregion
        #region InsertFactDrgFeeDt
        /// <summary>
        /// 增加一筆患者
        /// </summary> 
        public int InsertFactDrgFeeDt(DataRow FactDrg)
        {
            try
            {

            // Clears the shared write command first, as the header insert does. An empty IcdCode
            // is still inserted, because nothing here skips blank codes.
            _NonQueryDWarehouse.Command.Clear();
            _NonQueryDWarehouse.Command.Add("INSERT INTO FactDrgFeeDt");
            _NonQueryDWarehouse.Command.Add(" (DrgFeeNo       ,");
            _NonQueryDWarehouse.Command.Add("  SeqNo        ,");
            _NonQueryDWarehouse.Command.Add("  IcdCode        ,");
            _NonQueryDWarehouse.Command.Add("  UpdateUser     ,");
            _NonQueryDWarehouse.Command.Add("  UpdateTime     )");
            _NonQueryDWarehouse.Command.Add("VALUES");
            _NonQueryDWarehouse.Command.Add(" (@DrgFeeNo       ,");
            _NonQueryDWarehouse.Command.Add("  @SeqNo        ,");
            _NonQueryDWarehouse.Command.Add("  @IcdCode        ,");
            _NonQueryDWarehouse.Command.Add("  @UpdateUser     ,");
            _NonQueryDWarehouse.Command.Add("  @UpdateTime     )");

            // DrgFeeNo and SeqNo go through Convert.ToInt32. A row whose SeqNo was never assigned,
            // from an out-of-range DrgNum, therefore fails here and is logged instead of inserted.
            _NonQueryDWarehouse.ParamByName("DrgFeeNo").AsInteger = Convert.ToInt32(FactDrg["DrgFeeNo"]);
            _NonQueryDWarehouse.ParamByName("SeqNo").AsInteger = Convert.ToInt32(FactDrg["SeqNo"]);
            _NonQueryDWarehouse.ParamByName("IcdCode").AsString = FactDrg["IcdCode"].ToString().Trim();
            _NonQueryDWarehouse.ParamByName("UpdateUser").AsString = FactDrg["UpdateUser"].ToString().Trim();
            _NonQueryDWarehouse.ParamByName("UpdateTime").AsDateTime = Convert.ToDateTime(FactDrg["UpdateTime"]);

            // Returns the affected-row count from ExecuteNonQuery, which is 1 for this single-row
            // insert; 0 comes back from the catch on any failure.
            int i = _NonQueryDWarehouse.ExecuteNonQuery();

            return i;
            }
            catch (Exception exErr)
            {
                ErrHandler.ErrHandler.WriteLog(exErr, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "FactDrgFeeDt");
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Removes every FactDrgFeeMt row for one month and zone, and returns how many were
        /// deleted. The arguments are bound exactly as given, with no Trim.
        /// </summary>
        public int DeleteFactDrgFeeMt(string NhiYearMonth, string Zone)
        {
            try
            {
                _NonQueryDWarehouse.Command.Clear();
                _NonQueryDWarehouse.Command.Add(" DELETE   ");
                _NonQueryDWarehouse.Command.Add("   FROM  FactDrgFeeMt    ");
                _NonQueryDWarehouse.Command.Add("  WHERE  NhiYearMonth = @NhiYearMonth   ");
                _NonQueryDWarehouse.Command.Add("    AND  Zone = @Zone   ");

                _NonQueryDWarehouse.ParamByName("NhiYearMonth").AsString = NhiYearMonth;
                _NonQueryDWarehouse.ParamByName("Zone").AsString = Zone;

                int i = _NonQueryDWarehouse.ExecuteNonQuery();

                return i;
            }
            catch
            {
                // Errors are not logged and give 0, the same value as when no rows matched, so a 0
                // alone does not show that the delete ran.
                return 0;
            }
        }
    }
}
