/*
 * Maintains a versioned ICD dimension in the DataWarehouse, fed from an ODBC source. GetOldICD
 * reads the active codes from two source tables, and GetNewDimIcd converts each row to the
 * warehouse layout with numeric flags and a far-future EndDate. SelectDimIcd counts current
 * warehouse rows that already hold identical values, UpdateDimIcd closes a code's current row by
 * setting its EndDate to today, and InsertDimIcd adds a row. A row counts as current while its
 * EndDate equals the far-future sentinel, so both UpdateDimIcd and SelectDimIcd depend on
 * GetNewDimIcd writing exactly that value. All warehouse methods share one Sql object and rebuild
 * its command on each call.
 */
using System;
using System.Data;
using BRARARIO.Common.ErrHandler;

namespace BRARARIO.Common
{
    public class DimIcd
    {
        private Sql _Sql;
        /// <summary>
        /// The ODBC source that GetOldICD reads from.
        /// </summary>
        private Odbc _OdbcIPD;
        /// <summary>
        /// Holds the connection string the ODBC object was built with.
        /// </summary>
        private string _OdbcIPDDB;
        private DataSet _DataSet = new DataSet();

        /// <summary>
        /// Every GetOldICD call on this instance reads from the ODBC connection passed here. The
        /// warehouse side always uses the DataWarehouse Sql connection.
        /// </summary>
        public DimIcd(string OdbcConnIPD)
        {

            if (_Sql == null)
            {
                _Sql = new Sql("DataWarehouse");
            }
            if (_OdbcIPD == null || _OdbcIPDDB != OdbcConnIPD)
            {
                _OdbcIPD = new Odbc(OdbcConnIPD);
            }
            _OdbcIPDDB = OdbcConnIPD;
        }

        /// <summary>
        /// Returns the rows not marked deleted from icdcm, tagged IcdType '2', and from icdop,
        /// tagged '1', as one result. UNION ALL keeps every row, so a code present in both tables
        /// appears twice. icdop supplies no rare, chronic or severe columns, so those come back as
        /// empty strings, which GetNewDimIcd maps to "0".
        /// </summary>
        public DataTable GetOldICD()
        {
            _OdbcIPD.Command.Clear();
            _OdbcIPD.Command.Add("SELECT cmcode        as IcdCode,   ");
            _OdbcIPD.Command.Add("       '2'           as IcdType,   ");
            _OdbcIPD.Command.Add("       engname       as EngName,   ");
            _OdbcIPD.Command.Add("       chiname       as ChtName,   ");
            _OdbcIPD.Command.Add("       ismain        as IsMain,    ");
            _OdbcIPD.Command.Add("       sextype       as Sex,       ");
            _OdbcIPD.Command.Add("       isbaby        as IsChild,   ");
            _OdbcIPD.Command.Add("       isspeccode    as IsRare,    ");
            _OdbcIPD.Command.Add("       iswestchronic as IsChronic, ");
            _OdbcIPD.Command.Add("       severeicd     as IsSevere,  ");
            _OdbcIPD.Command.Add("       effectdate    as StartDate, ");
            // modifiedtime is returned as StartDate1 so that GetNewDimIcd can use it as the
            // fallback when effectdate is missing.
            _OdbcIPD.Command.Add("       modifiedtime  as StartDate1,");
            _OdbcIPD.Command.Add("       drgcode       as DrgCode ,  ");
            _OdbcIPD.Command.Add("       ctrlflag      as OprCode    ");
            _OdbcIPD.Command.Add("  FROM icdcm                       ");
            _OdbcIPD.Command.Add(" WHERE hasdelete = 'N'             ");
            _OdbcIPD.Command.Add(" UNION ALL                         ");
            _OdbcIPD.Command.Add("SELECT cpcode        as IcdCode,   ");
            _OdbcIPD.Command.Add("       '1'           as IcdType,   ");
            _OdbcIPD.Command.Add("       engname       as EngName,   ");
            _OdbcIPD.Command.Add("       chiname       as ChtName,   ");
            _OdbcIPD.Command.Add("       ismain        as IsMain,    ");
            _OdbcIPD.Command.Add("       sextype       as Sex,       ");
            _OdbcIPD.Command.Add("       isbaby        as IsChild,   ");
            _OdbcIPD.Command.Add("       ''            as IsRare,    ");
            _OdbcIPD.Command.Add("       ''            as IsChronic, ");
            _OdbcIPD.Command.Add("       ''            as IsSevere,  ");
            _OdbcIPD.Command.Add("       effectdate    as StartDate, ");
            _OdbcIPD.Command.Add("       modifiedtime  as StartDate1,");
            _OdbcIPD.Command.Add("       drgcode       as DrgCode,   ");
            _OdbcIPD.Command.Add("       ctrlflag      as OprCode    ");
            _OdbcIPD.Command.Add("  FROM icdop                       ");
            _OdbcIPD.Command.Add(" WHERE hasdelete = 'N'             ");

            return _OdbcIPD.ExecuteQuery();
        }

        /// <summary>
        /// Builds one warehouse-shaped row. Code, type and names get an empty-string default and
        /// are trimmed.
        /// </summary>
        public DataRow GetNewDimIcd(DataRow DimIcd)
        {
            // DataTable 只負責定義欄位型態
            ObjectTable dT = new ObjectTable();

            dT.FieldByName("IcdCode").AsString = DbConvert.ToString(DimIcd["IcdCode"], "").Trim();
            dT.FieldByName("IcdType").AsString = DbConvert.ToString(DimIcd["IcdType"], "").Trim();
            dT.FieldByName("EngName").AsString = DbConvert.ToString(DimIcd["EngName"], "").Trim();
            dT.FieldByName("ChtName").AsString = DbConvert.ToString(DimIcd["ChtName"], "").Trim();
            // A trimmed "Y" becomes "1", and anything else becomes "0", including blank values and
            // DBNull, whose ToString is empty. IsChild, IsRare, IsChronic and IsSevere below
            // follow the same rule.
            if (DimIcd["IsMain"].ToString().Trim() == "Y")
            {
                dT.FieldByName("IsMain").AsString = "1";
            }
            else
            {
                dT.FieldByName("IsMain").AsString = "0";
            }
            // M maps to 1, F to 2 and anything else to 0. For example, "F " trims to F and yields
            // 2.
            if (DimIcd["Sex"].ToString().Trim() == "M")
            {
                dT.FieldByName("Sex").AsInteger = 1;
            }
            else if (DimIcd["Sex"].ToString().Trim() == "F")
            {
                dT.FieldByName("Sex").AsInteger = 2;
            }
            else
            {
                dT.FieldByName("Sex").AsInteger = 0;
            }
            if (DimIcd["IsChild"].ToString().Trim() == "Y")
            {
                dT.FieldByName("IsChild").AsString = "1";
            }
            else
            {
                dT.FieldByName("IsChild").AsString = "0";
            }
            if (DimIcd["IsRare"].ToString().Trim() == "Y")
            {
                dT.FieldByName("IsRare").AsString = "1";
            }
            else
            {
                dT.FieldByName("IsRare").AsString = "0";
            }
            if (DimIcd["IsChronic"].ToString().Trim() == "Y")
            {
                dT.FieldByName("IsChronic").AsString = "1";
            }
            else
            {
                dT.FieldByName("IsChronic").AsString = "0";
            }

            if (DimIcd["IsSevere"].ToString().Trim() == "Y")
            {
                dT.FieldByName("IsSevere").AsString = "1";
            }
            else
            {
                dT.FieldByName("IsSevere").AsString = "0";
            }
            // Uses effectdate and passes the modifiedtime value as the fallback argument.
            // ToShortDateString drops the time part and formats the date by the current culture,
            // and that text is what gets stored.
            dT.FieldByName("StartDate").AsString = DbConvert.ToDateTime(DimIcd["StartDate"], DimIcd["StartDate1"]).ToShortDateString();
            // The far-future EndDate marks this row as the current version. UpdateDimIcd and
            // SelectDimIcd both filter on this same value.
            dT.FieldByName("EndDate").AsDateTime = Convert.ToDateTime("2999/12/31");
            // DrgCode and OprCode are not trimmed here. InsertDimIcd and SelectDimIcd trim them
            // when they bind the parameters.
            dT.FieldByName("DrgCode").AsString = DbConvert.ToString(DimIcd["DrgCode"], "");
            dT.FieldByName("OprCode").AsString = DbConvert.ToString(DimIcd["OprCode"], "");
            dT.FieldByName("UpdateUser").AsInteger = 1084;
            dT.FieldByName("UpdateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));


            DataRow NewDimIcd = dT.DataTable.Rows[0];

            return NewDimIcd;
        }

        /// <summary>
        /// Inserts one row from GetNewDimIcd, trimming each text value. The integer Sex is bound as
        /// its text, so 2 becomes "2". A conversion failure or database error is logged and returns
        /// 0.
        /// </summary>
        public int InsertDimIcd(DataRow DimIcd)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("INSERT INTO DimIcd");
                _Sql.Command.Add(" (IcdCode,   ");
                _Sql.Command.Add("  IcdType,   ");
                _Sql.Command.Add("  EngName,   ");
                _Sql.Command.Add("  ChtName,   ");
                _Sql.Command.Add("  IsMain,    ");
                _Sql.Command.Add("  Sex,       ");
                _Sql.Command.Add("  IsChild,   ");
                _Sql.Command.Add("  IsRare,    ");
                _Sql.Command.Add("  IsChronic, ");
                _Sql.Command.Add("  IsSevere,  ");
                _Sql.Command.Add("  StartDate, ");
                _Sql.Command.Add("  EndDate,   ");
                _Sql.Command.Add("  DrgCode,   ");
                _Sql.Command.Add("  OprCode,   ");
                _Sql.Command.Add("  UpdateUser,");
                _Sql.Command.Add("  UpdateTime)");
                _Sql.Command.Add("VALUES");
                _Sql.Command.Add(" (@IcdCode,   ");
                _Sql.Command.Add("  @IcdType,   ");
                _Sql.Command.Add("  @EngName,   ");
                _Sql.Command.Add("  @ChtName,   ");
                _Sql.Command.Add("  @IsMain,    ");
                _Sql.Command.Add("  @Sex,       ");
                _Sql.Command.Add("  @IsChild,   ");
                _Sql.Command.Add("  @IsRare,    ");
                _Sql.Command.Add("  @IsChronic, ");
                _Sql.Command.Add("  @IsSevere,  ");
                _Sql.Command.Add("  @StartDate, ");
                _Sql.Command.Add("  @EndDate,   ");
                _Sql.Command.Add("  @DrgCode,   ");
                _Sql.Command.Add("  @OprCode,   ");
                _Sql.Command.Add("  @UpdateUser,");
                _Sql.Command.Add("  @UpdateTime)");
                _Sql.ParamByName("IcdCode").AsString = DimIcd["IcdCode"].ToString().Trim();
                _Sql.ParamByName("IcdType").AsString = DimIcd["IcdType"].ToString().Trim();
                _Sql.ParamByName("EngName").AsString = DimIcd["EngName"].ToString().Trim();
                _Sql.ParamByName("ChtName").AsString = DimIcd["ChtName"].ToString().Trim();
                _Sql.ParamByName("IsMain").AsString = DimIcd["IsMain"].ToString().Trim();
                _Sql.ParamByName("Sex").AsString = DimIcd["Sex"].ToString().Trim();
                _Sql.ParamByName("IsChild").AsString = DimIcd["IsChild"].ToString().Trim();
                _Sql.ParamByName("IsRare").AsString = DimIcd["IsRare"].ToString().Trim();
                _Sql.ParamByName("IsChronic").AsString = DimIcd["IsChronic"].ToString().Trim();
                _Sql.ParamByName("IsSevere").AsString = DimIcd["IsSevere"].ToString().Trim();
                _Sql.ParamByName("StartDate").AsDateTime = Convert.ToDateTime(DimIcd["StartDate"]);
                _Sql.ParamByName("EndDate").AsDateTime = Convert.ToDateTime(DimIcd["EndDate"]);
                _Sql.ParamByName("DrgCode").AsString = DimIcd["DrgCode"].ToString().Trim();
                _Sql.ParamByName("OprCode").AsString = DimIcd["OprCode"].ToString().Trim();
                _Sql.ParamByName("UpdateUser").AsString = DimIcd["UpdateUser"].ToString().Trim();
                _Sql.ParamByName("UpdateTime").AsDateTime = Convert.ToDateTime(DimIcd["UpdateTime"]);

                int cnt = _Sql.ExecuteNonQuery();
                return cnt;
            }
            catch (Exception ex)
            {
                ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "FactDrg");
                return 0;
            }
        }

        /// <summary>
        /// Closes the current version of the row's IcdCode by setting EndDate to today and
        /// UpdateTime to the row's value. Only rows still at the sentinel change, so earlier closed
        /// versions are kept. Returns the number of rows changed, which is 0 when the code has no
        /// current row or when an error occurs.
        /// </summary>
        public int UpdateDimIcd(DataRow DimIcd)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("UPDATE DimIcd");
                _Sql.Command.Add("   SET EndDate    = @EndDate   ,   ");
                _Sql.Command.Add("       UpdateTime = @UpdateTime");
                _Sql.Command.Add("  WHERE  IcdCode = @IcdCode   ");
                _Sql.Command.Add("    AND  EndDate = '2999/12/31'  ");
                // DateTime.Now always has a value, so this yields today's date as short-date text
                // without the time.
                _Sql.ParamByName("EndDate").AsString = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00")).ToShortDateString();
                _Sql.ParamByName("UpdateTime").AsDateTime = Convert.ToDateTime(DimIcd["UpdateTime"]);
                _Sql.ParamByName("IcdCode").AsString = DimIcd["IcdCode"].ToString().Trim();

                int cnt = _Sql.ExecuteNonQuery();
                return cnt;
            }
            catch (Exception ex)
            {
                ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "FactDrg");
                return 0;
            }
        }

        /// <summary>
        /// Counts the current rows for this IcdCode whose descriptive columns all match. StartDate,
        /// EndDate and the audit columns are not compared, so a row that differs only in StartDate
        /// still counts. For example, if only ChtName changed, the count is 0.
        /// </summary>
        public int SelectDimIcd(DataRow DimIcd)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add(" SELECT  Count(*) TotCount  ");
                _Sql.Command.Add("   FROM  DimIcd    ");
                _Sql.Command.Add("  WHERE  IcdCode = @IcdCode      ");
                _Sql.Command.Add("    AND  EndDate = '2999/12/31'  ");
                _Sql.Command.Add("    AND  IcdType    = @IcdType   ");
                _Sql.Command.Add("    AND  EngName    = @EngName   ");
                _Sql.Command.Add("    AND  ChtName    = @ChtName   ");
                _Sql.Command.Add("    AND  IsMain     = @IsMain    ");
                _Sql.Command.Add("    AND  Sex        = @Sex       ");
                _Sql.Command.Add("    AND  IsChild    = @IsChild   ");
                _Sql.Command.Add("    AND  IsRare     = @IsRare    ");
                _Sql.Command.Add("    AND  IsChronic  = @IsChronic ");
                _Sql.Command.Add("    AND  IsSevere   = @IsSevere  ");
                _Sql.Command.Add("    AND  DrgCode    = @DrgCode   ");
                _Sql.Command.Add("    AND  OprCode    = @OprCode   ");
                _Sql.ParamByName("IcdCode").AsString = DimIcd["IcdCode"].ToString().Trim();
                _Sql.ParamByName("IcdType").AsString = DimIcd["IcdType"].ToString().Trim();
                _Sql.ParamByName("EngName").AsString = DimIcd["EngName"].ToString().Trim();
                _Sql.ParamByName("ChtName").AsString = DimIcd["ChtName"].ToString().Trim();
                _Sql.ParamByName("IsMain").AsString = DimIcd["IsMain"].ToString().Trim();
                _Sql.ParamByName("Sex").AsString = DimIcd["Sex"].ToString().Trim();
                _Sql.ParamByName("IsChild").AsString = DimIcd["IsChild"].ToString().Trim();
                _Sql.ParamByName("IsRare").AsString = DimIcd["IsRare"].ToString().Trim();
                _Sql.ParamByName("IsChronic").AsString = DimIcd["IsChronic"].ToString().Trim();
                _Sql.ParamByName("IsSevere").AsString = DimIcd["IsSevere"].ToString().Trim();
                _Sql.ParamByName("DrgCode").AsString = DimIcd["DrgCode"].ToString().Trim();
                _Sql.ParamByName("OprCode").AsString = DimIcd["OprCode"].ToString().Trim();

                DataTable dt = _Sql.ExecuteQuery();
                // COUNT(*) always returns exactly one row, so Rows[0] exists whenever the query
                // succeeds.
                return int.Parse(dt.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                // Any failure returns 0, the same value as "no matching current row".
                return 0;
            }
        }
    }
}
