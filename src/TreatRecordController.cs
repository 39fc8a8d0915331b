/*
 * Bills a visit's new treatment records into account entries. For each row from GetNewTreatRecord,
 * it reads the patient and price master through Account and the price detail through TreatRecord.
 * It then builds the entry with TreatRecord, inserts it with Account and stamps the record with
 * the new AcntSeq. Rows without a price master or price detail row are skipped, and a failing row
 * is logged while the loop continues. TransferOutTreatRecord hands its work to TreatRecord.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace BRARARIO.Common
{
    public class TreatRecordController
    {
        public bool TransferTreatRecord(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                TreatRecord objTreatRecord = new TreatRecord(OdbcIPDDB);

                {
                    //產生 amd明細
                    Account objAccount = new Account(OdbcIPDDB);
                    DataTable TreatItemd = objTreatRecord.GetNewTreatRecord(sZone, VisitNo, "I");
                    DataTable PtinpTable;
                    DataTable MpriceTab;
                    DataTable DpriceTab;
                    foreach (DataRow row in TreatItemd.Rows)
                    {
                        try
                        {
                            //* 建立temp table 來當新增ＭＤ明細料
                            //只需取裡面幾個必要資料來新增，剩下的資料再to 統計檔統計資料時再取得

                            //1.2取得ptinp
                            PtinpTable = objAccount.GetPtinp(row);
                            //1.3取得mprice
                            MpriceTab = objAccount.GetMprice(row);
                            // With no price master or price detail, the row stays unbilled and
                            // unstamped. An empty PtinpTable throws at Rows[0] instead, and the
                            // row's catch logs it.
                            if (MpriceTab.Rows.Count == 0)
                                continue;
                            //1.4取得Dprice
                            DpriceTab = objTreatRecord.GetDprice(row, MpriceTab.Rows[0], PtinpTable.Rows[0]);
                            if (DpriceTab.Rows.Count == 0)
                                continue;
                            //1.5取得ＭＤ明細料
                            DataRow transferMedItemdrow = objTreatRecord.GetOldMedItemd(row, PtinpTable.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0]);

                            // The record gets the AcntSeq only when the insert reports a row;
                            // otherwise it is left as it was.
                            if (objAccount.InsertInpAcnt(transferMedItemdrow) > 0)
                            {
                                objTreatRecord.UpdateTreatRecord(transferMedItemdrow, Convert.ToInt32(transferMedItemdrow["AcntSeq"].ToString()));
                            }
                        }
                        catch (Exception er2)
                        {
                            ErrHandler.ErrHandler.WriteLog(er2, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TreatRecordController");
                        }
                    }
                }
                // True once the loop ends, however many rows were skipped or failed.
                return true;
            }
            catch (Exception er)
            {
                ErrHandler.ErrHandler.WriteLog(er, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TreatRecordController");
                return false;
            }
        }

        public bool TransferOutTreatRecord(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                TreatRecord objTreatRecord = new TreatRecord(OdbcIPDDB);
                // Returns the result of TreatRecord.TransferOutTreatRecord. An exception,
                // including one from the TreatRecord constructor, is logged and becomes false.
                return objTreatRecord.TransferOutTreatRecord(OdbcIPDDB, sZone, ChartNo, VisitNo);
            }
            catch (Exception er)
            {
                ErrHandler.ErrHandler.WriteLog(er, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TreatRecordController");
                return false;
            }
        }

    }
}
