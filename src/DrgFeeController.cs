/*
 * Loads one NHI year-month of DRG fee data from an ODBC source into header and detail fact rows.
 * It fetches the month's source rows and deletes the existing header data for that month and zone.
 * For each source row it then inserts a header and up to eight detail rows, one for each non-blank
 * slot among IcdCode1 to IcdCode4 and OprCode1 to OprCode4. Failures are logged instead of thrown,
 * and a failure on one row does not stop the rest.
 */
using System;
using System.Data;
using BRARARIO.Common.ErrHandler;

namespace BRARARIO.Common
{
    public class DrgFeeController
    {
        public void TransferDrgFee(string OdbcHLDB, string NhiYearMonth, string Zone)
        {
            try
            {
                FactDrg factDrg = new FactDrg(OdbcHLDB);
                // All source rows for the month are read before the delete runs.
                DataTable Drg = factDrg.GetFactDrg(NhiYearMonth);

                // DELETE 目標年月資料 --DrgFee
                int delCntMt = factDrg.DeleteFactDrgFeeMt(NhiYearMonth, Zone);

                // Each row has its own try block, so an exception is logged and the loop moves on
                // to the next row. Any header and details already inserted for the failing row
                // stay in place, because nothing here removes them.
                foreach (DataRow drRow in Drg.Rows)
                {
                    try
                    {
                        int detailCount = 0;
                        DataRow headerRow = factDrg.GetNewDrgFeeMt(drRow);

                        // The int returned by the header insert is passed to every detail row for
                        // this header.
                        int drgFeeNo = factDrg.InsertFactDrgFeeMt(headerRow);

                        // insert DRG fee detail --ICD            
                        if (headerRow["IcdCode1"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "1", 1);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                        if (headerRow["IcdCode2"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "1", 2);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                        if (headerRow["IcdCode3"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "1", 3);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                        if (headerRow["IcdCode4"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "1", 4);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                        // DRG fee detail --Opr            
                        if (headerRow["OprCode1"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "2", 1);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                        if (headerRow["OprCode2"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "2", 2);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                        if (headerRow["OprCode3"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "2", 3);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                        if (headerRow["OprCode4"].ToString().Trim() != "")
                        {
                            DataRow detailRow = factDrg.GetNewDrgFeeDt(headerRow, drgFeeNo, "2", 4);
                            detailCount += factDrg.InsertFactDrgFeeDt(detailRow);
                        }

                    }
                    catch (Exception ex)
                    {
                        ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "DrgFeeController");
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the loop, in the fetch or the delete. In that case no
                // rows are processed.
                ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "DrgFeeController");
            }
        }
    }
}
