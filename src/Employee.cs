/*
 * Reads employee rows from the HealthCare database and writes them, one row per call, into the
 * DataWarehouse DimEmployee table. GetEmployee supplies source rows whose columns are exactly
 * those that GetNewEmployee, SelectEmployee and InsertDimEmployee read. SelectEmployee's count can
 * show whether a row is already in the warehouse before InsertDimEmployee adds it. Each query
 * rebuilds its SQL in a Sql object kept for the life of the instance. The methods handle failure
 * differently: GetEmployee returns null, SelectEmployee rethrows, and InsertDimEmployee logs the
 * error and returns 0.
 */
using System;
using System.Data;
using BRARARIO.Common.ErrHandler;

namespace BRARARIO.Common
{
    public class Employee
    {
        /// <summary>
        /// Reads and writes against DataWarehouse use separate Sql objects, so the count query's
        /// command text and parameters stay apart from the insert's.
        /// </summary>
        private Sql _NonQueryDWarehouse;
        private Sql _QueryDWarehouse;
        private Sql _QueryHCare;
        private DataSet _DataSet = new DataSet();

        public Employee()
        {
            if (_QueryDWarehouse == null)
            {
                _QueryDWarehouse = new Sql("DataWarehouse");
            }

            if (_NonQueryDWarehouse == null)
            {
                _NonQueryDWarehouse = new Sql("DataWarehouse");
            }


            if (_QueryHCare == null)
            {
                _QueryHCare = new Sql("HealthCare");
            }
        }

        public DataTable GetEmployee()
        {
            try
            {
                #region Set Employee Query Data

                // Clearing is needed because the Sql object persists across calls; without it,
                // each call would append another SELECT to the earlier text.
                _QueryHCare.Command.Clear();
                _QueryHCare.Command.Add("SELECT EmpNo,      ");
                _QueryHCare.Command.Add("       EmpCode,    ");
                _QueryHCare.Command.Add("       EmpName,    ");
                _QueryHCare.Command.Add("       EmpType,    ");
                _QueryHCare.Command.Add("       UpdateUser, ");
                _QueryHCare.Command.Add("       UpdateTime  ");
                _QueryHCare.Command.Add("  FROM Employee    ");
                // The range is a string comparison, so 'Y12' sorts between the bounds and is
                // included, while 'Y9990' sorts after 'Y999' and is excluded.
                _QueryHCare.Command.Add(" WHERE EmpCode between 'Y000' and 'Y999' ");
                return _QueryHCare.ExecuteQuery(); 
                #endregion
            }
            catch
            {
                // Any failure, including a connection error, yields null rather than an empty
                // table, so callers must check for null before reading rows.
                return null;
            }
        }

        public DataRow GetNewEmployee(DataRow Employee)
        {
            #region Set Employee Query Data
            ObjectTable emp = new ObjectTable();

            emp.FieldByName("EmpNo").AsInteger = DbConvert.ToInt32(Employee["EmpNo"], 0);
            // Codes and names are trimmed here, matching the trimming that SelectEmployee and
            // InsertDimEmployee apply to the values they bind.
            emp.FieldByName("EmpCode").AsString = DbConvert.ToString(Employee["EmpCode"], "").Trim();
            emp.FieldByName("EmpName").AsString = DbConvert.ToString(Employee["EmpName"], "").Trim();
            emp.FieldByName("EmpType").AsInteger = DbConvert.ToInt32(Employee["EmpType"], 0);
            // UpdateUser and UpdateTime are not copied from the source row; every new row gets
            // this fixed user and the local time of the call.
            emp.FieldByName("UpdateUser").AsInteger = 1084;
            emp.FieldByName("UpdateTime").AsDateTime = DbConvert.ToDateTime(DateTime.Now, Convert.ToDateTime("1912/01/01 00:00:00"));

            DataRow NewEmployee = emp.DataTable.Rows[0];

            return NewEmployee; 
            #endregion
        }

        /// <summary>
        /// Returns the number of warehouse rows matching both EmpNo and EmpCode; an error is thrown
        /// to the caller, so a failed lookup does not read as "not present".
        /// </summary>
        public int SelectEmployee(DataRow Employee)
        {
            try
            {
                _QueryDWarehouse.Command.Clear();
                _QueryDWarehouse.Command.Add(" SELECT  Count(*) TotCount  ");
                _QueryDWarehouse.Command.Add("   FROM  DimEmployee    ");
                _QueryDWarehouse.Command.Add("  WHERE  EmpNo = @EmpNo   ");
                _QueryDWarehouse.Command.Add("    AND  EmpCode = @EmpCode  ");

                // Convert.ToInt32 throws on a DBNull EmpNo, and that exception reaches the caller
                // through the rethrow below.
                _QueryDWarehouse.ParamByName("EmpNo").AsInteger = Convert.ToInt32(Employee["EmpNo"]);
                _QueryDWarehouse.ParamByName("EmpCode").AsString = Employee["EmpCode"].ToString().Trim();

                DataTable dt = _QueryDWarehouse.ExecuteQuery();

                // COUNT(*) always returns exactly one row, so Rows[0] exists even when nothing
                // matches, and 0 then means no matching DimEmployee row.
                return int.Parse(dt.Rows[0]["TotCount"].ToString());
            }
            catch
            {
                throw;
            }
        }

        public int InsertDimEmployee(DataRow Employee)
        {
            try
            {
                _NonQueryDWarehouse.Command.Clear();
                _NonQueryDWarehouse.Command.Add("INSERT INTO DimEmployee");
                _NonQueryDWarehouse.Command.Add(" (EmpNo          ,");
                _NonQueryDWarehouse.Command.Add("  EmpCode        ,");
                _NonQueryDWarehouse.Command.Add("  EmpName        ,");
                _NonQueryDWarehouse.Command.Add("  EmpType        ,");
                _NonQueryDWarehouse.Command.Add("  UpdateUser     ,");
                _NonQueryDWarehouse.Command.Add("  UpdateTime     )");
                _NonQueryDWarehouse.Command.Add("VALUES");
                _NonQueryDWarehouse.Command.Add(" (@EmpNo          ,");
                _NonQueryDWarehouse.Command.Add("  @EmpCode        ,");
                _NonQueryDWarehouse.Command.Add("  @EmpName        ,");
                _NonQueryDWarehouse.Command.Add("  @EmpType        ,");
                _NonQueryDWarehouse.Command.Add("  @UpdateUser     ,");
                _NonQueryDWarehouse.Command.Add("  @UpdateTime     )");
            
                _NonQueryDWarehouse.ParamByName("EmpNo").AsInteger = Convert.ToInt32(Employee["EmpNo"]);
                _NonQueryDWarehouse.ParamByName("EmpCode").AsString = Employee["EmpCode"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("EmpName").AsString = Employee["EmpName"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("EmpType").AsInteger = Convert.ToInt32(Employee["EmpType"]);
                // UpdateUser is bound as a string, so the integer that GetNewEmployee sets, for
                // example 1084, is sent as "1084".
                _NonQueryDWarehouse.ParamByName("UpdateUser").AsString = Employee["UpdateUser"].ToString().Trim();
                _NonQueryDWarehouse.ParamByName("UpdateTime").AsDateTime = Convert.ToDateTime(Employee["UpdateTime"]);

                int RowsAffected = _NonQueryDWarehouse.ExecuteNonQuery();

                return RowsAffected;
            }
            catch (Exception e)
            {
                ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "DimEmployee");
                // A failure is logged and reported as 0 rows affected instead of being thrown, so
                // the caller sees the same value as an insert that wrote nothing.
                return 0;
            }
        }
    }
}
