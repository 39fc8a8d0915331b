/*
 * Gives tests one way to write and read rows on either of the library's two database wrappers,
 * picked per call from the named connection string. Run and Query follow the same steps: make a
 * new wrapper, add the SQL, bind the values in order, then execute. Run returns what
 * ExecuteNonQuery gives and Query returns the result table. Binding matches each value's runtime
 * type to a typed setter and sends anything else as a string.
 */
using System;
using System.Configuration;
using System.Data;

namespace BRARARIO.Common.Tests
{
    /// <summary>
    /// Sets up and reads rows for the tests through the library's own Sql (connection names with a
    /// providerName) or Odbc (the others). Values are bound in order: as @p0, @p1 … for Sql and
    /// as ? for Odbc.
    /// </summary>
    internal static class TestDb
    {
        public static int Run(string connectionName, string sql, params object[] values)
        {
            // A new wrapper is built on every call, so each statement gets its own parameters.
            if (IsSql(connectionName))
            {
                Sql db = new Sql(connectionName);
                db.Command.Add(sql);
                Bind(db, values);
                return db.ExecuteNonQuery();
            }
            Odbc odbc = new Odbc(connectionName);
            odbc.Command.Add(sql);
            Bind(odbc, values);
            return odbc.ExecuteNonQuery();
        }

        public static DataTable Query(string connectionName, string sql, params object[] values)
        {
            if (IsSql(connectionName))
            {
                Sql db = new Sql(connectionName);
                db.Command.Add(sql);
                Bind(db, values);
                return db.ExecuteQuery();
            }
            Odbc odbc = new Odbc(connectionName);
            odbc.Command.Add(sql);
            Bind(odbc, values);
            return odbc.ExecuteQuery();
        }

        private static bool IsSql(string connectionName)
        {
            // The ConfigurationManager indexer returns null for an unknown name, so a connection
            // name missing from the config throws NullReferenceException here instead of falling
            // through to Odbc.
            return !string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings[connectionName].ProviderName);
        }

        private static void Bind(Sql db, object[] values)
        {
            // Example: values (5, "x") bind p0 as an integer and p1 as a string. A null value goes
            // through Convert.ToString, which gives an empty string. With no values, nothing is
            // bound.
            for (int i = 0; i < values.Length; i++)
            {
                Sql.Params p = db.ParamByName("p" + i);
                if (values[i] is int) p.AsInteger = (int)values[i];
                else if (values[i] is double) p.AsDouble = (double)values[i];
                else if (values[i] is decimal) p.AsDecimal = (decimal)values[i];
                else if (values[i] is DateTime) p.AsDateTime = (DateTime)values[i];
                else p.AsString = Convert.ToString(values[i]);
            }
        }

        private static void Bind(Odbc odbc, object[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                Odbc.Params p = odbc.ParamByName("p" + i);
                // The Odbc side has no decimal branch, so a decimal is sent as a double; for
                // example, 1.5m binds as 1.5.
                if (values[i] is int) p.AsInteger = (int)values[i];
                else if (values[i] is double || values[i] is decimal) p.AsDouble = Convert.ToDouble(values[i]);
                else if (values[i] is DateTime) p.AsDateTime = (DateTime)values[i];
                else p.AsString = Convert.ToString(values[i]);
            }
        }
    }
}
