/*
 * Wraps one database connection and one reused command, both made by the provider factory that the
 * named connection string selects. The caller appends SQL pieces to Command, adds parameters
 * through ParamByName(name).AsX, then calls an Execute method. Prepare joins the pieces into the
 * command text and opens the connection; Finish, in a finally block, clears the parameters and
 * closes it. Finish leaves the SQL pieces in place, so the same text can run again with fresh
 * parameters, but a new statement needs Command cleared first. Because the command and its Params
 * helper are shared, one instance handles one statement at a time.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Specialized;
using System.Configuration;

namespace BRARARIO.Common
{
    /// <summary>
    /// The SQL Server twin of Odbc. The ADO.NET provider is the providerName of the connection
    /// string entry (System.Data.SqlClient when none is given); callers name parameters without
    /// the @ that the SQL text uses. The connection is closed after every call.
    /// </summary>
    public class Sql
    {
        public Sql(string ConnectName)
        {
            // An unknown name returns null here, and the next line then throws a
            // NullReferenceException.
            ConnectionStringSettings Settings = ConfigurationManager.ConnectionStrings[ConnectName];
            // GetFactory throws if the provider's invariant name is not registered.
            DbProviderFactory Factory = DbProviderFactories.GetFactory(string.IsNullOrEmpty(Settings.ProviderName) ? "System.Data.SqlClient" : Settings.ProviderName);
            _SQLCommand = new StringCollection();
            _scConnection = Factory.CreateConnection();
            _scConnection.ConnectionString = Settings.ConnectionString;
            _scCommand = Factory.CreateCommand();
            // The timeout is in seconds and applies to every statement this instance runs.
            _scCommand.CommandTimeout = 60;
            _scCommand.CommandText = string.Empty;
            _scCommand.Connection = _scConnection;
            _sdaDataAdapter = Factory.CreateDataAdapter();
            // This open surfaces a bad connection string or an unreachable server from the
            // constructor, not from the first query.
            _scConnection.Open();
            // Closed again at once, as after every call, so a handle that is never used holds no
            // pooled connection (Npgsql, unlike SqlClient, does not take back abandoned ones).
            _scConnection.Close();
            // A single Params object lives as long as this instance and always adds to _scCommand.
            _Params = new Params(_scCommand);
        }

        public StringCollection Command
        {
            get { return _SQLCommand; }
            set { }
        }
        public DataTable ExecuteQuery()
        {
            try
            {
                DataTable objDataTable = new DataTable("Table");
                Prepare();
                // The connection is already open from Prepare, so Fill runs on it; Finish closes
                // it.
                _sdaDataAdapter.SelectCommand = _scCommand;
                _sdaDataAdapter.Fill(objDataTable);
                return objDataTable;
            }
            finally
            {
                // The finally block runs even when the statement throws, so stale parameters never
                // carry into the next call.
                Finish();
            }
        }
        public int ExecuteNonQuery()
        {
            try
            {
                Prepare();
                return _scCommand.ExecuteNonQuery();
            }
            finally
            {
                Finish();
            }
        }
        /// <summary>
        /// Returns the affected row count and gives back, through Identity, the identity of the
        /// row the statement inserted (0 when it inserted none).
        /// </summary>
        public int ExecuteNonQuery(out int Identity)
        {
            try
            {
                Prepare();
                int iCount = _scCommand.ExecuteNonQuery();
                // The identity query takes no parameters. Clearing them and replacing the text is
                // harmless, because the next Prepare rebuilds the text from Command.
                _scCommand.Parameters.Clear();
                _scCommand.CommandText = "SELECT @@IDENTITY";
                // SQL Server's @@IDENTITY returns the last identity the session generated, which
                // includes one from a trigger. When there is none, the scalar is NULL, which
                // DbConvert turns into 0.
                Identity = DbConvert.ToInt32(_scCommand.ExecuteScalar(), 0);
                return iCount;
            }
            finally
            {
                Finish();
            }
        }
        public Params ParamByName(string sParamName)
        {
            _Params.ParamName = sParamName;
            return _Params;
        }

        private void Prepare()
        {
            if (_scConnection.State == ConnectionState.Closed)
            {
                _scConnection.Open();
            }
            _SQLCommandText = string.Empty;
            // Pieces are joined with no separator, so "SELECT *" followed by "FROM T" becomes
            // "SELECT *FROM T". Each piece must carry its own spacing.
            for (int i = 0; i < _SQLCommand.Count; i++)
            {
                _SQLCommandText = _SQLCommandText + _SQLCommand[i];
            }
            _scCommand.CommandText = _SQLCommandText;
        }
        private void Finish()
        {
            // Because parameters are cleared after every execute, each run must add its parameters
            // again.
            _scCommand.Parameters.Clear();
            _scConnection.Close();
        }

        private DbConnection _scConnection;
        private DbCommand _scCommand;
        private DbDataAdapter _sdaDataAdapter;
        private StringCollection _SQLCommand;
        private string _SQLCommandText;
        private Params _Params;

        /// <summary>
        /// Each setter or Set call appends a new parameter, named @ParamName, to the command.
        /// </summary>
        public class Params
        {
            public Params(DbCommand Command)
            {
                _Command = Command;
            }

            public string ParamName
            {
                get { return _ParamName; }
                set { _ParamName = value; }
            }
            /// <summary>
            /// AnsiString sends the value as a non-Unicode string. The getter returns only the last
            /// value set, while each set adds another parameter.
            /// </summary>
            public string AsString
            {
                get { return _AsString; }
                set
                {
                    _AsString = value;
                    Add(DbType.AnsiString, _AsString);
                }
            }
            public int AsInteger
            {
                get { return _AsInteger; }
                set
                {
                    _AsInteger = value;
                    Add(DbType.Int32, _AsInteger);
                }
            }
            public double AsDouble
            {
                get { return _AsDouble; }
                set
                {
                    _AsDouble = value;
                    Add(DbType.Double, _AsDouble);
                }
            }
            public decimal AsDecimal
            {
                get { return _AsDecimal; }
                set
                {
                    _AsDecimal = value;
                    Add(DbType.Decimal, _AsDecimal);
                }
            }
            public DateTime AsDateTime
            {
                get { return _AsDateTime; }
                set
                {
                    // An unset DateTime is sent as 2999-12-31, as Odbc does.
                    _AsDateTime = value.Equals(new DateTime(1, 1, 1, 0, 0, 0)) ? new DateTime(2999, 12, 31, 0, 0, 0) : value;
                    // Equals matches only default(DateTime), midnight of 0001-01-01; every other
                    // value, including other times that day, is sent unchanged.
                    Add(DbType.DateTime, _AsDateTime);
                }
            }
            public void SetDateTime(object Value)
            {
                SetDateTime(Value, new DateTime(2999, 12, 31, 0, 0, 0));
            }
            /// <summary>
            /// A null, DBNull or unconvertible Value falls back to Default. Unlike AsDateTime, this
            /// path does not remap 0001-01-01 when it arrives as a real value.
            /// </summary>
            public void SetDateTime(object Value, object Default)
            {
                _AsDateTime = DbConvert.ToDateTime(Value, Default);
                Add(DbType.DateTime, _AsDateTime);
            }

            private void Add(DbType Type, object Value)
            {
                DbParameter Parameter = _Command.CreateParameter();
                // The @ is added here, so names passed to ParamByName must not include it.
                Parameter.ParameterName = "@" + _ParamName;
                Parameter.DbType = Type;
                Parameter.Value = Value;
                _Command.Parameters.Add(Parameter);
            }

            private string _ParamName;
            private string _AsString;
            private int _AsInteger;
            private double _AsDouble;
            private decimal _AsDecimal;
            private DateTime _AsDateTime;
            private DbCommand _Command;
        }
    }
}
