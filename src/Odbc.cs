/*
 * Wraps one ODBC connection, command and data adapter so callers can build SQL from text
 * fragments, bind parameters and run queries or updates, optionally inside a transaction. Callers
 * add fragments through Command or CommandText and bind values through ParamByName. They then call
 * ExecuteQuery or ExecuteNonQuery, which join the fragments into the command text, run it and
 * clear the bound parameters. The connection is opened on demand and closed after each execution
 * unless a transaction is active; in that case it stays open until Commit or Rollback closes it.
 * All of this state lives on one instance, so two statements cannot be prepared on the same
 * instance at the same time.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.Data.Odbc;
using System.Configuration;

namespace BRARARIO.Common
{
    public class Odbc
    {
        /// <summary>
        /// Reads the named connection string from the application configuration and opens the
        /// connection at once, so a missing name or an unreachable data source fails here. The
        /// command gets a 60-second timeout, and one Params object is bound to the command's
        /// parameter collection for every later ParamByName call.
        /// </summary>
        public Odbc(string ConnectName)
        {                  
            _IsTransaction = false;
            _SQLCommand = new StringCollection();
            _ocConnection = new OdbcConnection();
            _ocConnection.ConnectionString = ConfigurationManager.ConnectionStrings[ConnectName].ToString();
            _ocCommand = new OdbcCommand();
            _ocCommand.CommandTimeout = 60;
            _ocCommand.CommandText = string.Empty;
            _SQLCommandText = string.Empty;
            _ocCommand.Connection = _ocConnection;
            _odaDataAdapter = new OdbcDataAdapter();
            _ocConnection.Open();
            _Params = new Params(_ocCommand.Parameters);
        }

        /// <summary>
        /// Returns true unconditionally; it reflects no connection or command state.
        /// </summary>
        public bool Status
        {                   
            get { return true; }
        }
        
        /// <summary>
        /// Returns the live fragment collection, so callers append SQL pieces to it directly;
        /// assignments through the setter have no effect.
        /// </summary>
        public StringCollection Command
        {
            get { return _SQLCommand; }
            set { }
        }
        /// <summary>
        /// Setting replaces all fragments with this single string. Reading returns the text joined
        /// by the most recent execute call, which is not necessarily the value just set.
        /// </summary>
        public string CommandText
        {
            get { return _SQLCommandText; }
            set
            {
                _SQLCommand.Clear();
                _SQLCommand.Add(value);
            }
        }
        /// <summary>
        /// Opens the connection if needed and attaches the new transaction to the shared command,
        /// so every later execute runs inside it and leaves the connection open. If the driver
        /// refuses the transaction, the connection is closed and the exception is rethrown.
        /// </summary>
        public void BeginTransaction()
        {
            if (_ocConnection.State == ConnectionState.Closed)
            {
                _ocConnection.Open();
            }

            try
            {
                _otTransaction = _ocConnection.BeginTransaction();
                _ocCommand.Transaction = _otTransaction;
                _IsTransaction = true;
            }
            catch (OdbcException e)
            {
                _ocConnection.Close();
                _IsTransaction = false;
                throw e;
            }
        }
        /// <summary>
        /// Rolls back the transaction. Whether or not that succeeds, it then closes the connection
        /// and clears the flag, so later executes go back to closing the connection themselves.
        /// BeginTransaction must have run first, since the transaction field is set only there.
        /// </summary>
        public void Rollback()
        {
            try
            {
                _otTransaction.Rollback();
            }
            catch (OdbcException e)
            {
                throw e;
            }
            finally
            {
                _ocConnection.Close();
                _IsTransaction = false;
            }
        }
        /// <summary>
        /// Commits, then does the same cleanup as Rollback: the connection is closed and the
        /// transaction flag cleared even if the commit throws. BeginTransaction must have run
        /// first.
        /// </summary>
        public void Commit()
        {
            try
            {
                _otTransaction.Commit();
            }
            catch (OdbcException e)
            {
                throw e;
            }
            finally
            {
                _ocConnection.Close();
                _IsTransaction = false;
            }
        }
        /// <summary>
        /// Loads the whole result of the joined fragments into a new table named "Table"; the table
        /// is not kept by this object.
        /// </summary>
        public DataTable ExecuteQuery()
        {
            if (_ocConnection.State == ConnectionState.Closed)
            {
                _ocConnection.Open();
            }

            try
            {
                DataTable objDataTable = new DataTable("Table");

                _SQLCommandText = string.Empty;

                // Fragments are joined with no separator, so each must carry its own spacing:
                // "SELECT *" and "FROM t" become "SELECT *FROM t".
                for (int i = 0; i < _SQLCommand.Count; i++)
                {
                    _SQLCommandText = _SQLCommandText + _SQLCommand[i];
                }

                _ocCommand.CommandText = _SQLCommandText;
                _odaDataAdapter.SelectCommand = _ocCommand;

                // Any exception from the first Fill triggers exactly one more attempt; a second
                // failure propagates to the caller after the finally block runs.
                try
                {
                    _odaDataAdapter.Fill(objDataTable);
                    return objDataTable;
                }
                catch
                {
                    // Rows loaded before the failure are dropped, so the rerun does not add them twice.
                    objDataTable.Clear();
                    _odaDataAdapter.Fill(objDataTable);                    
                    return objDataTable;
                }
            }
            finally
            {
                // Clears the parameters whether the query succeeded or failed, so each bound value
                // is used by one execute and the next statement starts with an empty list. The
                // connection is closed only when no transaction is active.
                _odaDataAdapter.SelectCommand.Parameters.Clear();
                _ocCommand.Parameters.Clear();
                if (!_IsTransaction)
                {
                    _ocConnection.Close();
                }
            }
        }
        /// <summary>
        /// Paged variant: the adapter skips StartRecord rows, counting from zero, and loads at most
        /// MaxRecords, so (20, 10) yields the 21st through 30th rows. Otherwise it joins, retries
        /// and cleans up exactly like the unpaged ExecuteQuery.
        /// </summary>
        public DataTable ExecuteQuery(int StartRecord, int MaxRecords)
        {
            if (_ocConnection.State == ConnectionState.Closed)
            {
                _ocConnection.Open();
            }

            try
            {
                DataTable objDataTable = new DataTable("Table");


                _SQLCommandText = string.Empty;
          
                for (int i = 0; i < _SQLCommand.Count; i++)
                {                
                    _SQLCommandText = _SQLCommandText + _SQLCommand[i];                   
                }

                _ocCommand.CommandText = _SQLCommandText;
                _odaDataAdapter.SelectCommand = _ocCommand;

                try
                {
                    _odaDataAdapter.Fill(StartRecord, MaxRecords, objDataTable);      
                    return objDataTable;
                }
                catch
                {
                    objDataTable.Clear();
                    _odaDataAdapter.Fill(StartRecord, MaxRecords, objDataTable);                    
                    return objDataTable;
                }
            }
            finally
            {
                _odaDataAdapter.SelectCommand.Parameters.Clear();
                _ocCommand.Parameters.Clear();
                if (!_IsTransaction)
                {
                    _ocConnection.Close();
                }
            }
        }
        /// <summary>
        /// Runs the joined text once, with no retry, and returns the driver's affected-row count.
        /// Afterwards the parameters are cleared and, outside a transaction, the connection is
        /// closed.
        /// </summary>
        public int ExecuteNonQuery()
        {
            if (_ocConnection.State == ConnectionState.Closed)
            {
                _ocConnection.Open();
            }

            try
            {
                _SQLCommandText = string.Empty;

                for (int i = 0; i < _SQLCommand.Count; i++)
                {
                    _SQLCommandText = _SQLCommandText + _SQLCommand[i];
                }

                _ocCommand.CommandText = _SQLCommandText;

                return _ocCommand.ExecuteNonQuery();
            }
            finally
            {                
                _ocCommand.Parameters.Clear();
                if (!_IsTransaction)
                {
                    _ocConnection.Close();
                }
            }
        }
        /// <summary>
        /// Stores the name on the shared Params object and returns it; the next As or Set call adds
        /// one parameter under that name. The ODBC provider binds parameters by position to ?
        /// markers, so the order of ParamByName calls must match the order of markers in the SQL.
        /// </summary>
        public Params ParamByName(string sParamName)
        {
            _Params.ParamName=sParamName;
            return _Params;
        }

        private OdbcConnection _ocConnection;
        private OdbcCommand _ocCommand;
        private OdbcDataAdapter _odaDataAdapter;
        private OdbcTransaction _otTransaction;
        /// <summary>
        /// True between a successful BeginTransaction and the next Commit or Rollback; while set,
        /// the execute methods leave the connection open.
        /// </summary>
        private bool _IsTransaction;
        /// <summary>
        /// SQL pieces in order; they are joined only when a statement is executed.
        /// </summary>
        private StringCollection _SQLCommand;
        /// <summary>
        /// Joined text from the last execute; this is also what the CommandText getter returns.
        /// </summary>
        private string _SQLCommandText;
        /// <summary>
        /// Single instance reused for every parameter; only its name and last stored values change
        /// between calls.
        /// </summary>
        private Params _Params;

        /// <summary>
        /// Holds a current parameter name and turns each typed value into an OdbcParameter added to
        /// the command's collection. Every setter adds a new parameter rather than replacing one,
        /// so assigning twice under one name binds two parameters. The getters return the last
        /// value stored for that type, not anything read from the parameter list.
        /// </summary>
        public class Params
        {
            public Params(OdbcParameterCollection Parameters)
            {                
                _Parameters = Parameters;               
            }

            public string ParamName
            {
                get { return _ParamName; }
                set { _ParamName = value; }
            }
            /// <summary>
            /// The parameter type follows the string length. An empty string gives Char of size 1,
            /// 1 to 20 characters give Char, and more than 20 give VarChar: "ABC" binds as Char, a
            /// 25-character string as VarChar.
            /// </summary>
            public string AsString
            {
                get { return _AsString; }
                set
                {
                    _AsString = value;

                    if (_AsString.Length == 0)
                    {
                        _Parameters.Add(_ParamName, OdbcType.Char, 1).Value = _AsString;
                    }
                    else if (_AsString.Length > 20)
                    {
                        _Parameters.Add(_ParamName, OdbcType.VarChar).Value = _AsString;
                    }
                    else
                    {
                        _Parameters.Add(_ParamName, OdbcType.Char).Value = _AsString;
                    }
                }
            }
            /// <summary>
            /// Always binds a 4-byte Int, and the stored copy is what AsInteger and AsDefInteger
            /// read back.
            /// </summary>
            public int AsInteger
            {
                get { return _AsInteger; }
                set
                {
                    _AsInteger = value;
                    _Parameters.Add(_ParamName, OdbcType.Int, 4).Value = _AsInteger;
                }
            }
            public double AsDouble
            {
                get { return _AsDouble; }
                set
                {
                    _AsDouble = value;
                    _Parameters.Add(_ParamName, OdbcType.Double, 8).Value = _AsDouble;
                }
            }
            /// <summary>
            /// The default DateTime value, 0001-01-01 00:00:00, is replaced by 2999-12-31 00:00:00
            /// before binding; every other value is bound unchanged.
            /// </summary>
            public DateTime AsDateTime
            {
                get { return _AsDateTime; }
                set
                {
                    if (value.Equals(new DateTime(1, 1, 1, 0, 0, 0)))
                    {
                        _AsDateTime = new DateTime(2999, 12, 31, 0, 0, 0);
                    }
                    else
                    {
                        _AsDateTime = value;
                    }
                    _Parameters.Add(_ParamName, OdbcType.DateTime, 4).Value = _AsDateTime;
                }
            }
            /// <summary>
            /// Binds as Text; an empty string gets an explicit size of 1, and other lengths leave
            /// the size to the provider.
            /// </summary>
            public string AsText
            {
                get { return _AsText; }
                set
                {
                    _AsText = value;
                    if (_AsText.Length == 0)
                    {
                        _Parameters.Add(_ParamName, OdbcType.Text, 1).Value = _AsText;
                    }
                    else
                    {
                        _Parameters.Add(_ParamName, OdbcType.Text).Value = _AsText;
                    }
                }
            }
            /// <summary>
            /// Forwards to AsString, so the same length-based type choice applies.
            /// </summary>
            public string AsDefString
            {
                get { return _AsString; }
                set
                {
                    if (value.Equals(DBNull.Value))
                    {
                        AsString = string.Empty;
                    }
                    else
                    {
                        AsString = value.ToString();
                    }
                }
            }
            public int AsDefInteger
            {
                get { return _AsInteger; }
                set
                {
                    if (value.Equals(DBNull.Value))
                    {
                        AsInteger = 0;
                    }
                    else
                    {
                        AsInteger = value;
                    }
                }
            }
            public double AsDefDouble
            {
                get { return _AsDouble; }
                set
                {
                    if (value.Equals(DBNull.Value))
                    {
                        AsDouble = 0;
                    }
                    else
                    {
                        AsDouble = value;
                    }
                }
            }
            public DateTime AsDefDateTime
            {
                get { return _AsDateTime; }
                set
                {
                    if (value.Equals(DBNull.Value))
                    {
                        AsDateTime = new DateTime(2999, 12, 31);
                    }
                    else
                    {
                        AsDateTime = value;
                    }
                }
            }
            /// <summary>
            /// Forwards to AsText, so an empty value is still bound with size 1.
            /// </summary>
            public string AsDefText
            {
                get { return _AsText; }
                set
                {
                    if (value.Equals(DBNull.Value))
                    {
                        AsText = string.Empty;
                    }
                    else
                    {
                        AsText = value;
                    }
                }
            }

            /** SetString **/
            public void SetString(object Value)
            {
                SetString(Value, string.Empty);
            }
            /// <summary>
            /// The raw value and default go through DbConvert.ToString. The result is then bound
            /// with the same length rule as AsString: empty as Char of size 1, up to 20 characters
            /// as Char, longer as VarChar.
            /// </summary>
            public void SetString(object Value, object Default)
            {
                string sValue = DbConvert.ToString(Value, Default);

                if (sValue.Length == 0)
                {
                    _Parameters.Add(_ParamName, OdbcType.Char, 1).Value = sValue;
                }
                else if (sValue.Length > 20)
                {
                    _Parameters.Add(_ParamName, OdbcType.VarChar).Value = sValue;
                }
                else
                {
                    _Parameters.Add(_ParamName, OdbcType.Char).Value = sValue;
                }
            }
           

            /** SetInteger **/

            public void SetInt(object Value)
            {
                SetInt(Value, 0) ;
            }
            /// <summary>
            /// The converted integer is stored for AsInteger to read back and bound as a 4-byte
            /// Int.
            /// </summary>
            public void SetInt(object Value, object Default)
            {
                _AsInteger = DbConvert.ToInt32(Value, Default);
                _Parameters.Add(_ParamName, OdbcType.Int, 4).Value = _AsInteger;
            }
            
            /** SetDouble **/

            public void SetDouble(object Value)
            {
                SetDouble(Value, 0);
            }
            public void SetDouble(object Value, object Default)
            {
                // The converted number is stored for AsDouble to read back and bound as an 8-byte
                // Double.
                _AsDouble = DbConvert.ToDouble(Value, Default);

                _Parameters.Add(_ParamName, OdbcType.Double , 8).Value = _AsDouble;
            }

            /** SetDateTime **/
            public void SetDateTime(object Value)
            {
                // Uses 2999-12-31 00:00:00 as the default, the same placeholder AsDateTime
                // substitutes for an unset date.
                SetDateTime(Value, new DateTime(2999, 12, 31, 0, 0, 0 ));
            }
            public void SetDateTime(object Value, object Default)
            {
                // The converted date is stored for AsDateTime to read back; unlike the AsDateTime
                // setter, no 0001-01-01 substitution happens here.
                _AsDateTime = DbConvert.ToDateTime(Value, Default);

                _Parameters.Add(_ParamName, OdbcType.DateTime, 4).Value = _AsDateTime; 
            }

            /// <summary>
            /// The default is already midnight of 2999-12-31, so the truncation in the overload
            /// leaves it unchanged.
            /// </summary>
            public void SetDateMinTime(object Value)
            {
                DateTime Default = new DateTime(2999, 12, 31, 0, 0, 0);
                SetDateMinTime(Value,Default );
            }
            /// <summary>
            /// Both the value and the default are cut to the start of their day; 2024-03-05 14:30
            /// becomes 2024-03-05 00:00:00. A null or database-null value takes the default; any other
            /// value is converted directly, so a value Convert.ToDateTime cannot read throws.
            /// </summary>
            public void SetDateMinTime(object Value, object Default)
            {
                DateTime dtValue = Convert.ToDateTime(Value == null || Value is DBNull ? Default : Value);
                DateTime dtDefault = Convert.ToDateTime(Default);

                DateTime value = new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, 0, 0, 0);
                DateTime Def = new DateTime(dtDefault.Year, dtDefault.Month, dtDefault.Day, 0, 0, 0);

                // Both values passed on are already at midnight, so SetDateTime binds the start of
                // the chosen day.
                this.SetDateTime(value,Def );
            }

            public void SetDateMaxTime(object Value)
            {
                DateTime Default = new DateTime (2999, 12, 31, 23, 59, 59);
                SetDateMaxTime(Value, Default);
            }
            /// <summary>
            /// Both are moved to the last second of their day; 2024-03-05 08:00 becomes 2024-03-05
            /// 23:59:59, and the default becomes 2999-12-31 23:59:59. A null or database-null value takes
            /// the default.
            /// </summary>
            public void SetDateMaxTime(object Value, object Default)
            {
                DateTime dtValue = Convert.ToDateTime(Value == null || Value is DBNull ? Default : Value);
                DateTime dtDefault = Convert.ToDateTime(Default);

                DateTime value = new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, 23, 59, 59 ) ;
                DateTime Def = new DateTime(dtDefault.Year, dtDefault.Month, dtDefault.Day, 23, 59, 59);

                this.SetDateTime(value, Def);
            }

            /** SetText **/
            public void SetText (object Value)
            {
                SetText(Value, string.Empty);
            }
            /// <summary>
            /// The converted text is stored for AsText to read back; as with AsText, an empty
            /// result is bound with size 1.
            /// </summary>
            public void SetText(object Value, object Default)
            {
                _AsText = DbConvert.ToString(Value, Default);

                if (_AsText.Length == 0)
                {
                    _Parameters.Add(_ParamName, OdbcType.Text, 1).Value = _AsText;
                }
                else
                {
                    _Parameters.Add(_ParamName, OdbcType.Text).Value = _AsText;
                }
            }


            private string _ParamName;
            private string _AsString;
            private int _AsInteger;
            private double _AsDouble;
            private DateTime _AsDateTime;
            private string _AsText;           
            private OdbcParameterCollection _Parameters;
        }
    }
}
