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
                DataTable Drg = factDrg.GetFactDrg(NhiYearMonth);

                // DELETE 目標年月資料 --DrgFee
                int delCntMt = factDrg.DeleteFactDrgFeeMt(NhiYearMonth, Zone);

                foreach (DataRow drRow in Drg.Rows)
                {
                    try
                    {
                        int icdIdx = 0;
                        DataRow NewdrRow = factDrg.GetNewDrgFeeMt(drRow);

                        int idx_Mt = factDrg.InsertFactDrgFeeMt(NewdrRow);

                        // insert DRG fee detail --ICD            
                        if (NewdrRow["IcdCode1"].ToString().Trim() != "")
                        {
                            DataRow dr1 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "1", 1);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr1);
                        }

                        if (NewdrRow["IcdCode2"].ToString().Trim() != "")
                        {
                            DataRow dr2 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "1", 2);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr2);
                        }

                        if (NewdrRow["IcdCode3"].ToString().Trim() != "")
                        {
                            DataRow dr3 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "1", 3);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr3);
                        }

                        if (NewdrRow["IcdCode4"].ToString().Trim() != "")
                        {
                            DataRow dr4 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "1", 4);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr4);
                        }

                        // DRG fee detail --Opr            
                        if (NewdrRow["OprCode1"].ToString().Trim() != "")
                        {
                            DataRow dr1 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "2", 1);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr1);
                        }

                        if (NewdrRow["OprCode2"].ToString().Trim() != "")
                        {
                            DataRow dr2 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "2", 2);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr2);
                        }

                        if (NewdrRow["OprCode3"].ToString().Trim() != "")
                        {
                            DataRow dr3 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "2", 3);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr3);
                        }

                        if (NewdrRow["OprCode4"].ToString().Trim() != "")
                        {
                            DataRow dr4 = factDrg.GetNewDrgFeeDt(NewdrRow, idx_Mt, "2", 4);
                            icdIdx += factDrg.InsertFactDrgFeeDt(dr4);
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
                ErrHandler.ErrHandler.WriteLog(ex, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "DrgFeeController");
            }
        }
    }
}
