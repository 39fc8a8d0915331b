/*
 * Fills a DataTable one row at a time by field name and adds each column the first time it is
 * written. ObjectTable wraps a single Columns object that holds the DataTable, a current DataRow
 * not yet in the table, and a FieldName that the As accessors read and write. FieldByName sets
 * that FieldName and returns the shared Columns object. For example, FieldByName("Id").AsInteger =
 * 5 creates an Int32 column "Id" if it is missing and sets it on the current row. The current row
 * joins the table only when Columns.DataTable is read, which AddRow, Rows and DataSet all do, and
 * only if the row holds a non-empty value.
 */
using System;
using System.Data;
using BRARARIO.Common.ErrHandler;
namespace BRARARIO.Common
{
    /// <summary>
    /// ObjectTable 的摘要描述。
    /// </summary>
    public class ObjectTable
    {
        /// <summary>
        /// This is the only Columns instance; FieldByName and Row both return it, so every caller
        /// shares one current row and one FieldName.
        /// </summary>
        private Columns _Columns;

        public ObjectTable()
        {
            _Columns = new Columns();
        }

        public DataRowCollection Rows
        {            
            // Reading Rows goes through Columns.DataTable, so it first adds the pending row when
            // CheckAddRow allows it.
            get { return _Columns.DataTable.Rows; }
        }

        public DataTable DataTable
        {
            get { return _Columns.DataTable; }
            set { _Columns.DataTable = value; }
        }

        public DataSet DataSet
        {
            get
            {
                DataSet dataSet = new DataSet();
                // The getter commits the pending row and then returns a copy inside a new DataSet,
                // so changes to the copy do not reach this table.
                dataSet.Tables.Add(_Columns.DataTable.Copy());
                return dataSet;
            }
            // Only the first table is used, and the Columns.DataTable setter makes that table's
            // first row current, so a table with no rows throws.
            set { _Columns.DataTable = value.Tables[0]; }
        }

        /// <summary>
        /// 新增一筆 ObjectTable.Columns 資料列
        /// </summary>        
        public void AddRow()
        {
            // Reading DataTable here commits the filled current row before NewRow replaces it. For
            // example, if Name is set and then AddRow is called, the Name row is in the table and
            // the new current row is empty.
            _Columns.DataRow = _Columns.DataTable.NewRow();            
        }

        /// <summary>
        /// 以指定欄位名稱取得 ObjectTable.Columns 資料集合
        /// </summary>
        /// <param name="FieldName">欄位名稱</param>
        /// <returns>[ObjectTable.Columns]</returns>
        public Columns FieldByName(string FieldName)
        {
            // Each call overwrites the shared FieldName, so a Columns reference kept from an
            // earlier call now refers to the latest field.
            _Columns.FieldName = FieldName;
            return _Columns;
        }

        /// <summary>
        /// 取得 ObjectTable.Columns 資料集合
        /// </summary>
        public Columns Row
        {
            get { return _Columns; }
            set{}
        }

        public class Columns
        {
            private DataTable _DataTable;
            private DataRow _DataRow;
            private string _FieldName;
            public Columns()
            {
                _DataTable = new DataTable();
                // The first row is created while the table has no columns; the setters add columns
                // to the table and then write to this same row.
                _DataRow = _DataTable.NewRow();
            }

            /// <summary>
            /// 以欄位名稱取得資料集合
            /// </summary>
            /// <param name="ColumnName">欄位名稱</param>
            /// <returns>取得指定名稱之資料集合</returns>
            public object this[string ColumnName]
            {
                get
                {
                    // Reading a name that has no column throws, as DataRow does for an unknown
                    // column.
                    return _DataRow[ColumnName];
                }
                set
                {
                    // Columns.Add with only a name makes a String column, so values written into a
                    // new column through this indexer, Value or AsObject are stored as text.
                    if (_DataTable.Columns.IndexOf(ColumnName) == -1)
                        _DataTable.Columns.Add(ColumnName);

                    _DataRow[ColumnName] = value;
                }
            }

            /// <summary>
            /// 以欄位索引取得資料集合
            /// </summary>
            /// <param name="ColumnIndex">欄位索引</param>
            /// <returns>取得指定索引值之資料集合</returns>
            public object this[int ColumnIndex]
            {
                get
                {
                    // An index past the last column reads as string.Empty and is ignored on write
                    // instead of throwing.
                    if (_DataTable.Columns.Count > ColumnIndex)
                    {
                        return _DataRow[ColumnIndex];
                    }
                    else
                        return string.Empty;
                }
                set
                {
                    if (_DataTable.Columns.Count > ColumnIndex)
                        _DataRow[ColumnIndex] = value;
                }
            }

            public DataTable DataTable
            {
                get
                {
                    // Even a read can change the table by adding the current row; the row is added
                    // at most once, because CheckAddRow finds it in Rows on later reads.
                    if (CheckAddRow())
                        _DataTable.Rows.Add(_DataRow);

                    return _DataTable;
                }
                set
                {
                    _DataTable = value;
                    // Makes the first row of the assigned table current, so later writes edit that
                    // row in place; an empty table throws here.
                    _DataRow = _DataTable.Rows[0];
                }
            }

            /// <summary>
            /// 實際之Table 欄位資料
            /// </summary>
            public DataRow DataRow
            {
                get { return _DataRow; }
                set { _DataRow = value; }
            }
            /// <summary>
            /// 累寄存器 - 欄位名稱
            /// </summary>
            public string FieldName
            {
                get { return _FieldName; }
                set { _FieldName = value; }
            }
            /// <summary>
            /// 累寄存器 - 欄位資料
            /// </summary>
            public object Value
            {
                get { return _DataRow[FieldName]; }
                set
                {
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName);

                    _DataRow[FieldName] = value;
                }
            }
            /// <summary>
            /// 累寄存器 - object 型態資料
            /// </summary>
            public object AsObject
            {
                get { return _DataRow[FieldName]; }
                set
                {
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName);

                    _DataRow[FieldName] = value;
                }
            }
            /// <summary>
            /// 累寄存器 - string 型態資料
            /// </summary>
            public string AsString
            {
                // An unset field reads as "", since DBNull's ToString is empty.
                get { return _DataRow[FieldName].ToString(); }
                set
                {
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName,System.Type.GetType("System.String"));

                    _DataRow[FieldName] = value;
                }
            }
            
            /// <summary>
            /// 累寄存器 - boolean 型態資料
            /// </summary>
            public bool AsBoolean
            {
                get {
                    // The value is parsed through ToString, so an unset (DBNull) field gives ""
                    // and Convert.ToBoolean throws FormatException; AsInteger, AsDouble and
                    // AsDecimal behave the same way.
                    return Convert.ToBoolean(_DataRow[FieldName].ToString()); }
                set
                {
                    // The column type is set only when the column is new; writing a bool into an
                    // existing String column stores its text.
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName, System.Type.GetType("System.Boolean"));

                    _DataRow[FieldName] = value;
                }
            }
            /// <summary>
            /// 累寄存器 - integer 型態資料
            /// </summary>
            public int AsInteger
            {
                get { return Convert.ToInt32(_DataRow[FieldName].ToString()); }
                set
                {
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName, System.Type.GetType("System.Int32"));

                    _DataRow[FieldName] = value;
                }
            }
            /// <summary>
            /// 累寄存器 - double 型態資料
            /// </summary>
            public double AsDouble
            {
                get { return Convert.ToDouble(_DataRow[FieldName].ToString()); }
                set
                {
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName, System.Type.GetType("System.Double"));

                    _DataRow[FieldName] = value;
                }
            }
            /// <summary>
            /// 累寄存器 - decimal 型態資料
            /// </summary>
            public decimal AsDecimal
            {
                get { return Convert.ToDecimal(_DataRow[FieldName].ToString()); }
                set
                {
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName, System.Type.GetType("System.Decimal"));

                    _DataRow[FieldName] = value;
                }
            }
            /// <summary>
            /// 累寄存器 - datetime 型態資料
            /// </summary>
            public DateTime AsDateTime
            {
                // Unlike the other getters, this one converts the stored value directly, so a
                // DBNull field throws InvalidCastException.
                get { return Convert.ToDateTime(_DataRow[FieldName]); }
                set
                {
                    if (_DataTable.Columns.IndexOf(FieldName) == -1)
                        _DataTable.Columns.Add(FieldName, System.Type.GetType("System.DateTime"));

                    _DataRow[FieldName] = value;
                }
            }

            public bool CheckAddRow()
            {
                foreach (DataRow row in _DataTable.Rows)
                {
                    // Rows are compared by reference: if the current row is already in Rows, it is
                    // not added again.
                    if (this._DataRow.Equals(row))
                    {
                        return false;
                    }
                }

                // A row counts as filled when any value has non-empty text. A row holding only
                // DBNull or "" values is left out, so setting AsString = "" alone does not add the
                // row.
                for (int i = 0; i < _DataRow.ItemArray.Length; i++)
                {
                    if (DataRow.ItemArray[i].ToString().Length > 0)
                        return true;
                }
                return false;
            }
        }
    }
}
