/*
 * Copies DRG reference rows from the HealthCare database into the DataWarehouse DimDrg table.
 * GetDimDrg reads every Drg row, and GetNewDimDrg reshapes one row into the DimDrg layout with
 * defaults and audit fields. InsertDimDrg writes one reshaped row, and DeleteDimDrg empties the
 * target table. The class holds one Sql object per database for the life of the instance, and each
 * method rebuilds the command text on that shared object, so calls on one instance must not
 * overlap. InsertDimDrg reads DrgWeight, a column only the reshaped row has, so rows must pass
 * through GetNewDimDrg before they are inserted.
 */
using System;
using System.Data;

namespace BRARARIO.Common
{
    public class DimDrg
    {
        /// <summary>
        /// Writes to the DataWarehouse database. InsertDimDrg and DeleteDimDrg both use it.
        /// </summary>
        private Sql _NonQueryDWarehouse;
        /// <summary>
        /// Reads from the HealthCare database. GetDimDrg uses it.
        /// </summary>
        private Sql _QueryHCare;
        private DataSet _DataSet = new DataSet();

        /// <summary>
        /// The fields are null on a new instance, so both Sql objects are created here, one for
        /// each named database.
        /// </summary>
        public DimDrg()
        {
            if (_NonQueryDWarehouse == null)
            {
                _NonQueryDWarehouse = new Sql("DataWarehouse");
            }
            if (_QueryHCare == null)
            {
                _QueryHCare = new Sql("HealthCare");
            }
        }

        /// <summary>
        /// Returns every Drg row with no filter. The selected column names are the ones
        /// GetNewDimDrg reads from each row.
        /// </summary>
        public DataTable GetDimDrg()
        {
            // The Sql object is reused across calls, so Clear drops the earlier command text;
            // without it these fragments would be appended to the previous query.
            _QueryHCare.Command.Clear();
            _QueryHCare.Command.Add("SELECT DrgCode, ");
            _QueryHCare.Command.Add("       MdcCode, ");
            _QueryHCare.Command.Add("       EngName, ");
            _QueryHCare.Command.Add("       ChtName, ");
            _QueryHCare.Command.Add("       Weight, ");
            _QueryHCare.Command.Add("       AvgDays, ");
            _QueryHCare.Command.Add("       AvgAmount, ");
            _QueryHCare.Command.Add("       MaxAmount, ");
            _QueryHCare.Command.Add("       MinAmount, ");
            _QueryHCare.Command.Add("       DevAmount, ");
            _QueryHCare.Command.Add("       VarAmount, ");
            _QueryHCare.Command.Add("       OprationMark, ");
            _QueryHCare.Command.Add("       DivType, ");
            _QueryHCare.Command.Add("       StartDate, ");
            _QueryHCare.Command.Add("       EndDate, ");
            _QueryHCare.Command.Add("       UpdateUser, ");
            _QueryHCare.Command.Add("       UpdateTime");
            _QueryHCare.Command.Add("  FROM Drg ");

            return _QueryHCare.ExecuteQuery();
        }

        /// <summary>
        /// Maps one source row into a fresh single-row table. Text values get an empty-string
        /// default and are trimmed, and amounts get a 0 default, so a null source value becomes
        /// blank or zero instead of failing.
        /// </summary>
        public DataRow GetNewDimDrg(DataRow DimDrg)
        {
            // DataTable 只負責定義欄位型態
            ObjectTable dT = new ObjectTable();

            dT.FieldByName("DrgCode").AsString = DbConvert.ToString(DimDrg["DrgCode"], "").Trim();
            dT.FieldByName("MdcCode").AsString = DbConvert.ToString(DimDrg["MdcCode"], "").Trim();
            dT.FieldByName("EngName").AsString = DbConvert.ToString(DimDrg["EngName"], "").Trim();
            dT.FieldByName("ChtName").AsString = DbConvert.ToString(DimDrg["ChtName"], "").Trim();
            // The source column Weight is written under DrgWeight, the name InsertDimDrg reads.
            dT.FieldByName("DrgWeight").AsString = DbConvert.ToString(DimDrg["Weight"], "").Trim();
            dT.FieldByName("AvgDays").AsString = DbConvert.ToString(DimDrg["AvgDays"], "").Trim();
            dT.FieldByName("AvgAmount").AsDecimal = DbConvert.ToDecimal(DimDrg["AvgAmount"], 0);
            dT.FieldByName("MaxAmount").AsDecimal = DbConvert.ToDecimal(DimDrg["MaxAmount"], 0);
            dT.FieldByName("MinAmount").AsDecimal = DbConvert.ToDecimal(DimDrg["MinAmount"], 0);
            dT.FieldByName("DevAmount").AsDecimal = DbConvert.ToDecimal(DimDrg["DevAmount"], 0);
            dT.FieldByName("VarAmount").AsString = DbConvert.ToString(DimDrg["VarAmount"], "").Trim();
            dT.FieldByName("OprationMark").AsString = DbConvert.ToString(DimDrg["OprationMark"], "").Trim();
            dT.FieldByName("DivType").AsString = DbConvert.ToString(DimDrg["DivType"], "").Trim();
            // A missing StartDate falls back to an early fixed date and a missing EndDate to a
            // far-future one, so both date fields always hold a value.
            dT.FieldByName("StartDate").AsDateTime = DbConvert.ToDateTime(DimDrg["StartDate"], Convert.ToDateTime("1912/01/01 00:00:00"));
            dT.FieldByName("EndDate").AsDateTime = DbConvert.ToDateTime(DimDrg["EndDate"], Convert.ToDateTime("2999/12/31 00:00:00"));
            // UpdateUser is a fixed constant and is not taken from the source row.
            dT.FieldByName("UpdateUser").AsInteger = 1084;
            dT.FieldByName("UpdateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));

            // The returned row belongs to dT's DataTable, not to the caller's table.
            DataRow NewDimDrg = dT.DataTable.Rows[0];

            return NewDimDrg;
        }

        /// <summary>
        /// Inserts one row shaped by GetNewDimDrg. Convert.ToDecimal and Convert.ToDateTime throw
        /// on DBNull or unparsable values, and every exception is logged with 0 returned. A result
        /// of 0 therefore means the insert failed or affected nothing.
        /// </summary>
        public int InsertDimDrg(DataRow DimDrg)
        {
            try
            {
                _NonQueryDWarehouse.Command.Clear();
                _NonQueryDWarehouse.Command.Add("INSERT INTO DimDrg");
                _NonQueryDWarehouse.Command.Add(" (DrgCode,");
                _NonQueryDWarehouse.Command.Add("  MdcCode, ");
                _NonQueryDWarehouse.Command.Add("  EngName, ");
                _NonQueryDWarehouse.Command.Add("  ChtName, ");
                _NonQueryDWarehouse.Command.Add("  DrgWeight, ");
                _NonQueryDWarehouse.Command.Add("  AvgDays, ");
                _NonQueryDWarehouse.Command.Add("  AvgAmount, ");
                _NonQueryDWarehouse.Command.Add("  MaxAmount, ");
                _NonQueryDWarehouse.Command.Add("  MinAmount, ");
                _NonQueryDWarehouse.Command.Add("  DevAmount, ");
                _NonQueryDWarehouse.Command.Add("  VarAmount, ");
                _NonQueryDWarehouse.Command.Add("  OprationMark, ");
                _NonQueryDWarehouse.Command.Add("  DivType, ");
                _NonQueryDWarehouse.Command.Add("  StartDate, ");
                _NonQueryDWarehouse.Command.Add("  EndDate, ");
                _NonQueryDWarehouse.Command.Add("  UpdateUser,");
                _NonQueryDWarehouse.Command.Add("  UpdateTime  )");
                _NonQueryDWarehouse.Command.Add("VALUES");
                _NonQueryDWarehouse.Command.Add(" (@DrgCode,");
                _NonQueryDWarehouse.Command.Add("  @MdcCode, ");
                _NonQueryDWarehouse.Command.Add("  @EngName, ");
                _NonQueryDWarehouse.Command.Add("  @ChtName, ");
                _NonQueryDWarehouse.Command.Add("  @DrgWeight, ");
                _NonQueryDWarehouse.Command.Add("  @AvgDays, ");
                _NonQueryDWarehouse.Command.Add("  @AvgAmount, ");
                _NonQueryDWarehouse.Command.Add("  @MaxAmount, ");
                _NonQueryDWarehouse.Command.Add("  @MinAmount, ");
                _NonQueryDWarehouse.Command.Add("  @DevAmount, ");
                _NonQueryDWarehouse.Command.Add("  @VarAmount, ");
                _NonQueryDWarehouse.Command.Add("  @OprationMark, ");
                _NonQueryDWarehouse.Command.Add("  @DivType, ");
                _NonQueryDWarehouse.Command.Add("  @StartDate, ");
                _NonQueryDWarehouse.Command.Add("  @EndDate, ");
                _NonQueryDWarehouse.Command.Add("  @UpdateUser,");
                _NonQueryDWarehouse.Command.Add("  @UpdateTime  )");
                // Parameters are matched by name to the @ placeholders above. Text values are
                // trimmed again even though GetNewDimDrg already trimmed them.
                _NonQueryDWarehouse.ParamByName("DrgCode").AsString = DimDrg["DrgCode"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("MdcCode").AsString = DimDrg["MdcCode"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("EngName").AsString = DimDrg["EngName"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("ChtName").AsString = DimDrg["ChtName"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DrgWeight").AsString = DimDrg["DrgWeight"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("AvgDays").AsString = DimDrg["AvgDays"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("AvgAmount").AsDecimal = Convert.ToDecimal(DimDrg["AvgAmount"]);
                _NonQueryDWarehouse.ParamByName("MaxAmount").AsDecimal = Convert.ToDecimal(DimDrg["MaxAmount"]);
                _NonQueryDWarehouse.ParamByName("MinAmount").AsDecimal = Convert.ToDecimal(DimDrg["MinAmount"]);
                _NonQueryDWarehouse.ParamByName("DevAmount").AsDecimal = Convert.ToDecimal(DimDrg["DevAmount"]);
                _NonQueryDWarehouse.ParamByName("VarAmount").AsString = DimDrg["VarAmount"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("OprationMark").AsString = DimDrg["OprationMark"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("DivType").AsString = DimDrg["DivType"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("StartDate").AsDateTime = Convert.ToDateTime(DimDrg["StartDate"]);
                _NonQueryDWarehouse.ParamByName("EndDate").AsDateTime = Convert.ToDateTime(DimDrg["EndDate"]);
                _NonQueryDWarehouse.ParamByName("UpdateUser").AsString = DimDrg["UpdateUser"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("UpdateTime").AsDateTime = Convert.ToDateTime(DimDrg["UpdateTime"]);

                // Returns the affected-row count, which is 1 for a successful single-row insert.
                int cnt = _NonQueryDWarehouse.ExecuteNonQuery();
                return cnt;
            }
            catch (Exception ex)
            {
                ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "InsertDimDrg");
                return 0;
            }
        }

        /// <summary>
        /// Removes every DimDrg row because there is no WHERE clause, and returns how many rows
        /// were deleted. Unlike the insert, any exception reaches the caller.
        /// </summary>
        public int DeleteDimDrg()
        {
            try
            {
                _NonQueryDWarehouse.Command.Clear();
                _NonQueryDWarehouse.Command.Add(" DELETE FROM DimDrg    ");

                int cnt = _NonQueryDWarehouse.ExecuteNonQuery();
                return cnt;
            }
            catch
            {
                throw;
            }
        }
    }
}
