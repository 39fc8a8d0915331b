/*
 * Copies rows from source tables into dimension tables for four data sets: ICD codes, employees,
 * divisions and DRG entries. Each Transfer method creates a helper object (DimIcd, Employee,
 * Division or DimDrg) and reads the source rows into a DataTable. It maps each row with the
 * helper's GetNew method and passes the result to the helper's insert method. The ICD, employee
 * and division transfers insert a row only when the helper's Select call returns 0 for it, while
 * the DRG transfer calls DeleteDimDrg once and then inserts every row. A failure on one row is
 * logged through ErrHandler.WriteLog under the method's name and the loop moves on; a failure
 * before the loop is logged by the outer handler and ends the method.
 */
using System;
using System.Data;
using BRARARIO.Common.ErrHandler;
using System.Diagnostics;
using BRARARIO.Common;

namespace BRARARIO.Common
{
    #region Carrier

    #region DimIcdController 類別物件
    /// <summary>
    /// 移轉處理控制物件。
    /// </summary>
    public class DimIcdController
    {
        #region 公用函數。
        
        /// <summary>
        /// 移轉診斷ICD檔。
        /// </summary>
        public void TransferDimIcd(string OdbcIPDDB)
        {
            try
            {
                // The ODBC argument goes only to DimIcd; the other three helpers are constructed
                // without arguments.
                DimIcd dimicd = new DimIcd(OdbcIPDDB);
                DataTable dtDimIcd = dimicd.GetOldICD();
                foreach (DataRow r in dtDimIcd.Rows)
                {
                    try
                    {
                        // The counters are declared inside the per-row block, so each starts at
                        // zero for every row and holds at most 1.
                        int RecordCnt = 0, ErrorCnt = 0;

                        DataRow dr = dimicd.GetNewDimIcd(r);
                        // A mapped row is written only when SelectDimIcd returns 0; any other
                        // value skips the row without a log entry.
                        if (dimicd.SelectDimIcd(dr) == 0)
                        {
                            // UpdateDimIcd runs on the same mapped row before InsertDimIcd, and
                            // its result is not checked.
                            dimicd.UpdateDimIcd(dr);

                            int retInsert = dimicd.InsertDimIcd(dr);
                            // Only a positive insert result counts as success; 0 or a negative
                            // value counts as an error.
                            if (retInsert > 0)
                            {
                                RecordCnt++;
                            }
                            else
                            {
                                ErrorCnt++;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Catching inside the loop means one failing row is logged and the
                        // remaining rows are still processed.
                        ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimIcd");
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when construction or GetOldICD throws, in which case no row is
                // processed.
                ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimIcd");
            }
        }
        /// <summary>
        /// 移轉Employee
        /// </summary>
        public void TransferDimEmpLoyee()
        {

            try
            {
                Employee employee = new Employee();
                DataTable dtEmployee = employee.GetEmployee();

                foreach (DataRow r in dtEmployee.Rows)
                {
                    try
                    {
                        int RecordCnt = 0, ErrorCnt = 0;

                        DataRow dr = employee.GetNewEmployee(r);
                        // Same select-then-insert rule as the ICD transfer, but with no update
                        // step before the insert.
                        if (employee.SelectEmployee(dr) == 0)
                        {
                            int retInsert = employee.InsertDimEmployee(dr);
                            if (retInsert > 0)
                            {
                                RecordCnt++;
                            }
                            else
                            {
                                ErrorCnt++;
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimEmpLoyee");
                    }
                }
            }
            catch (Exception e)
            {
                ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimEmpLoyee");
            }
        }
        /// <summary>
        /// 移轉Division科別
        /// </summary>
        public void TransferDimDivision()
        {
            try
            {
                Division division = new Division();
                DataTable dt = division.GetDivision();

                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        int RecordCnt = 0, ErrorCnt = 0;

                        DataRow dr = division.GetNewDivision(r);
                        // A division row is inserted only when SelectDivision returns 0 for it.
                        if (division.SelectDivision(dr) == 0)
                        {
                            int retInsert = division.InsertDimDivision(dr);
                            if (retInsert > 0)
                            {
                                RecordCnt++;
                            }
                            else
                            {
                                ErrorCnt++;
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimDivision");
                    }
                }

            }
            catch (Exception e)
            {
                ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimDivision");
            }
        }
        /// <summary>
        /// 移轉DimDrg
        /// </summary>
        public void TransferDimDrg()
        {
            try
            {
                DimDrg dimdrg = new DimDrg();
                DataTable dt = dimdrg.GetDimDrg();
                // GetDimDrg runs before DeleteDimDrg, so the source rows are already in memory
                // when the delete is called; if GetDimDrg throws, DeleteDimDrg is never reached.
                dimdrg.DeleteDimDrg();
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        int RecordCnt = 0, ErrorCnt = 0;
                        DataRow dr = dimdrg.GetNewDimDrg(r);

                        // There is no select check here: every mapped DRG row goes to
                        // InsertDimDrg.
                        int retInsert = dimdrg.InsertDimDrg(dr);
                        if (retInsert > 0)
                        {
                            RecordCnt++;
                        }
                        else
                        {
                            ErrorCnt++;
                        }
                    }
                    catch (Exception e)
                    {
                        ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimDrg");
                    }
                }
            }
            catch (Exception e)
            {
                ErrHandler.ErrHandler.WriteLog(e, "ErrHandler", EventLogEntryType.Error, "TransferDimDrg");
            }
        }
        #endregion
    }
    #endregion
    #endregion
}
