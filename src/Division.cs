/*
 * Copies divisions from HealthCare into the DataWarehouse DimDivision table and adds a grouping
 * label, BigDivName, chosen from the first letter of DivCode. GetDivision reads the rows with an
 * empty BigDivName placeholder, and GetNewDivision fills in the label and audit fields.
 * SelectDivision counts existing rows with the same DivNo and DivCode, and InsertDimDivision
 * writes one row. Each database has its own Sql object, which every method reuses by clearing and
 * rebuilding the command.
 */
using System;
using System.Data;

namespace BRARARIO.Common
{
    public class Division
    {
        private Sql _Sql;
        private Sql _QueryHCare;
        private DataSet _DataSet = new DataSet();

        public Division()
        {
            if (_Sql == null)
            {
                _Sql = new Sql("DataWarehouse");
            }
            if (_QueryHCare == null)
            {
                _QueryHCare = new Sql("HealthCare");
            }
        }

        /// <summary>
        /// The empty BigDivName column makes the result match the warehouse layout. GetNewDivision
        /// sets the real value.
        /// </summary>
        public DataTable GetDivision()
        {
            _QueryHCare.Command.Clear();
            _QueryHCare.Command.Add("SELECT DivNo, ");
            _QueryHCare.Command.Add("       DivCode, ");
            _QueryHCare.Command.Add("       DivName, ");
            _QueryHCare.Command.Add("       '' BigDivName, ");
            _QueryHCare.Command.Add("       UpdateUser, ");
            _QueryHCare.Command.Add("       UpdateTime");
            _QueryHCare.Command.Add("  FROM Division ");

            return _QueryHCare.ExecuteQuery();
        }

        public DataRow GetNewDivision(DataRow Division)
        {
            // DataTable 只負責定義欄位型態
            ObjectTable dT = new ObjectTable();

            // A missing DivNo defaults to 0.
            dT.FieldByName("DivNo").AsInteger = DbConvert.ToInt32(Division["DivNo"], 0);
            dT.FieldByName("DivCode").AsString = DbConvert.ToString(Division["DivCode"], "").Trim();
            dT.FieldByName("DivName").AsString = DbConvert.ToString(Division["DivName"], "").Trim();
            // The first character of the untrimmed DivCode picks the label: M, P and S each get
            // their own label, and every other letter gets "other". A leading space therefore
            // falls through to "other". An empty or DBNull DivCode converts to an empty string, so
            // Substring(0, 1) throws ArgumentOutOfRangeException, which reaches the caller.
            if (Convert.ToString(Division["DivCode"]).Substring(0, 1) == "M")
            {
                dT.FieldByName("BigDivName").AsString = "内科";
            }
            else if (Convert.ToString(Division["DivCode"]).Substring(0, 1) == "P")
            {
                // Within P, only the trimmed codes PET and PSG get "other". For example, "PSG"
                // gives "other" and "PED" gets the P label.
                if (Convert.ToString(Division["DivCode"]).Trim() == "PET" || Convert.ToString(Division["DivCode"]).Trim() == "PSG")
                {
                    dT.FieldByName("BigDivName").AsString = "other";
                }
                else
                {
                    dT.FieldByName("BigDivName").AsString = "小儿科";
                }
            }
            else if (Convert.ToString(Division["DivCode"]).Substring(0, 1) == "S")
            {
                dT.FieldByName("BigDivName").AsString = "外科";
            }
            else
            {
                dT.FieldByName("BigDivName").AsString = "other";
            }
            // UpdateUser is a fixed constant and UpdateTime is the current time; neither is taken
            // from the source row.
            dT.FieldByName("UpdateUser").AsInteger = 1084;
            dT.FieldByName("UpdateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));

            DataRow NewDivision = dT.DataTable.Rows[0];
            return NewDivision;
        }

        /// <summary>
        /// Returns how many warehouse rows have this DivNo and DivCode. COUNT(*) always yields one
        /// row, and exceptions are rethrown to the caller.
        /// </summary>
        public int SelectDivision(DataRow Division)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add(" SELECT  Count(*) TotCount  ");
                _Sql.Command.Add("   FROM  DimDivision    ");
                _Sql.Command.Add("  WHERE  DivNo = @DivNo   ");
                _Sql.Command.Add("    AND  DivCode = @DivCode  ");
                _Sql.ParamByName("DivNo").AsInteger = Convert.ToInt32(Division["DivNo"]);
                _Sql.ParamByName("DivCode").AsString = Division["DivCode"].ToString().Trim();

                DataTable dt = _Sql.ExecuteQuery();
                return int.Parse(dt.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Inserts one row from GetNewDivision. Any exception is logged under the tag DimDivision
        /// and returns 0, so 0 means the insert failed or affected nothing.
        /// </summary>
        public int InsertDimDivision(DataRow Division)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("INSERT INTO DimDivision");
                _Sql.Command.Add(" (DivNo          ,");
                _Sql.Command.Add("  DivCode        ,");
                _Sql.Command.Add("  DivName        ,");
                _Sql.Command.Add("  BigDivName     ,");
                _Sql.Command.Add("  UpdateUser     ,");
                _Sql.Command.Add("  UpdateTime     )");
                _Sql.Command.Add("VALUES");
                _Sql.Command.Add(" (@DivNo          ,");
                _Sql.Command.Add("  @DivCode        ,");
                _Sql.Command.Add("  @DivName        ,");
                _Sql.Command.Add("  @BigDivName     ,");
                _Sql.Command.Add("  @UpdateUser     ,");
                _Sql.Command.Add("  @UpdateTime     )");
                _Sql.ParamByName("DivNo").AsInteger = Convert.ToInt32(Division["DivNo"]);
                _Sql.ParamByName("DivCode").AsString = Division["DivCode"].ToString().Trim();
                _Sql.ParamByName("DivName").AsString = Division["DivName"].ToString().Trim();
                _Sql.ParamByName("BigDivName").AsString = Division["BigDivName"].ToString().Trim();
                _Sql.ParamByName("UpdateUser").AsString = Division["UpdateUser"].ToString().Trim();
                _Sql.ParamByName("UpdateTime").AsDateTime = Convert.ToDateTime(Division["UpdateTime"]);

                int cnt = _Sql.ExecuteNonQuery();
                return cnt;
            }
            catch (Exception ex)
            {
                ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "DimDivision");
                return 0;
            }
        }
    }
}
