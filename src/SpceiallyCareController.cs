/*
 * Bills a fixed list of care item codes for one inpatient visit, then refreshes the visit's
 * insured total and DRG points. For each code, SpceiallyCare turns each per-day sum from
 * GetNewSumCareItemd into a price code and a quantity. That pair is priced through Account and
 * inserted as an account entry, and the day's care rows are stamped with its AcntSeq. When
 * GetPriceUseTqty is not 0, rows built by GetInpAcnt from the existing entries are inserted first,
 * and the day is summed, priced and billed again. After the list, each patient from
 * GetNewInPatient gets a new total and a DrgEncodeController run.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;

namespace BRARARIO.Common
{
    public class SpceiallyCareController
    {
        public bool TransferSpceiallyCare(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                Account objAccount = new Account(OdbcIPDDB);  //住院

                {
                    SpceiallyCare objSpceiallyCare = new SpceiallyCare(OdbcIPDDB);

                    DataTable PtinpTable = null;
                    DataTable MpriceTab = null;
                    DataTable DpriceTab = null;

                    //產生 amd明細 --- 到這裡所有事情都是已經入到系統的md統計檔做的事情
                    string[] meditem = { "57027B", "57019C", "57003C", "47037B", "47038B", "47041C", "47070B", "53031C", "57017B", "57021C" };
                    string ItemCode = "";
                    for (int i = 0; i < meditem.Length; i++)
                    {
                        // Only the first five characters name the price item, so "57027B" becomes
                        // "57027". The full code is still used when querying care rows.
                        ItemCode = meditem[i].ToString().Substring(0, 5);
                        DataTable MedItemd = objSpceiallyCare.GetNewSumCareItemd(sZone, VisitNo, meditem[i].ToString().Trim(), "I");
                        if (MedItemd.Rows.Count == 0)
                            continue;
                        double TQty = 0;
                        foreach (DataRow rowmed in MedItemd.Rows)
                        {
                            try
                            {
                                // Both the quantity and the price code depend on the day's TotQty,
                                // so the billed item for one code can change with the amount.
                                TQty = objSpceiallyCare.ChangeQty(meditem[i].ToString().Substring(0, 5), Convert.ToDouble(rowmed["TotQty"]));
                                ItemCode = objSpceiallyCare.ChangePriceCode(meditem[i].ToString().Substring(0, 5), Convert.ToDouble(rowmed["TotQty"]));
                                // For these five price codes the quantity is set to 1 whatever
                                // TotQty was.
                                if (ItemCode == "57004" || ItemCode == "57020" || ItemCode == "57025" || ItemCode == "47037" || ItemCode == "47038") //20061121 1L day TQty=1
                                {
                                    TQty = 1;
                                }
                                //* 建立temp table 來當新增 Such1Itemd料
                                //只需取裡面幾個必要資料來新增，剩下的資料再to 統計檔統計資料時再取得
                                //1. 取得此次使用的treatitemd資料列
                                DataTable CareItemd = objSpceiallyCare.GetNewCareItemd(sZone, VisitNo, meditem[i].ToString().Trim(), Convert.ToDateTime(rowmed["RealTreatDate"]));
                                //1.2 取得ptinp
                                PtinpTable = objAccount.GetPtinp(CareItemd.Rows[0]);
                                //1.3 取得mprice
                                MpriceTab = objAccount.GetMprice(ItemCode);
                                //1.4 取得Dprice
                                DpriceTab = objAccount.GetDprice(CareItemd.Rows[0], MpriceTab.Rows[0], PtinpTable.Rows[0]);
                                //1.5 取得Such1Itemd料
                                DataRow transferMedItemdrow = objSpceiallyCare.GetOldMedItemd(CareItemd.Rows[0], PtinpTable.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], TQty);
                                
                                // For 57003 and 57004, the day is skipped entirely when
                                // GetPriceNoUseTqty is not 0 for that UseDate, and the continue
                                // moves to the next day row.
                                if ((ItemCode == "57003" || ItemCode == "57004") && objSpceiallyCare.GetPriceNoUseTqty(PtinpTable.Rows[0], Convert.ToDateTime(transferMedItemdrow["UseDate"]), ItemCode) != 0)
                                    continue; 

                                //1.7 到此開始轉換到ＭＤ明細
                                if (objSpceiallyCare.GetPriceUseTqty(PtinpTable.Rows[0], Convert.ToDateTime(transferMedItemdrow["UseDate"]), ItemCode) == 0)
                                {
                                    // On this first billing of the day, each row of CareItemd is
                                    // stamped with the new AcntSeq, but only when the insert
                                    // reports at least one row.
                                    if (objAccount.InsertInpAcnt(transferMedItemdrow) > 0)
                                    {
                                        foreach (DataRow r in CareItemd.Rows)
                                        {
                                            objAccount.UpdateMedItem(r, Convert.ToInt32(transferMedItemdrow["AcntSeq"].ToString()));
                                        }
                                    }
                                }
                                else
                                {
                                    // For re-billing, each entry SelectInpAcnt finds is turned by
                                    // GetInpAcnt into a row that is inserted.
                                    // SpceiallyCare.UpdateMedItem is then called with the visit,
                                    // that entry's AcntSeq and the full code.
                                    DataTable TransferMedItemd = objSpceiallyCare.SelectInpAcnt(transferMedItemdrow);

                                    foreach (DataRow tmprow in TransferMedItemd.Rows)
                                    {
                                        DataRow drReversal = objSpceiallyCare.GetInpAcnt(tmprow);
                                        int InsertInp = objAccount.InsertInpAcnt(drReversal);
                                        objSpceiallyCare.UpdateMedItem(VisitNo, Convert.ToInt32(tmprow["AcntSeq"].ToString().Trim()), meditem[i].ToString().Trim());
                                    }
                                    // After those updates the day is summed again with the date
                                    // overload. Quantity, price code, care rows and price are all
                                    // recomputed from the new sum before the replacement entry is
                                    // inserted, and PtinpTable from the first pass is reused.
                                    DataTable MedItemdAgain = objSpceiallyCare.GetNewSumCareItemd(sZone, VisitNo, meditem[i].ToString().Trim(), Convert.ToDateTime(rowmed["RealTreatDate"]));
                                    TQty = objSpceiallyCare.ChangeQty(meditem[i].ToString().Substring(0, 5).Trim(), Convert.ToDouble(MedItemdAgain.Rows[0]["TotQty"]));
                                    ItemCode = objSpceiallyCare.ChangePriceCode(meditem[i].ToString().Substring(0, 5).Trim(), Convert.ToDouble(MedItemdAgain.Rows[0]["TotQty"]));
                                    if (ItemCode == "57004" || ItemCode == "57020" || ItemCode == "57025" || ItemCode == "47037" || ItemCode == "47038") //20061121 1L day TQty=1
                                    {
                                        TQty = 1;
                                    }

                                    DataTable CareItemdAgain = objSpceiallyCare.GetNewCareItemd(sZone, VisitNo, meditem[i].ToString().Trim(), Convert.ToDateTime(rowmed["RealTreatDate"]));

                                    MpriceTab = objAccount.GetMprice(ItemCode);
                                    DpriceTab = objAccount.GetDprice(CareItemdAgain.Rows[0], MpriceTab.Rows[0], PtinpTable.Rows[0]);
                                    transferMedItemdrow = objSpceiallyCare.GetOldMedItemd(CareItemdAgain.Rows[0], PtinpTable.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], TQty);
                                    if (objAccount.InsertInpAcnt(transferMedItemdrow) > 0)
                                    {
                                        foreach (DataRow r in CareItemdAgain.Rows)
                                        {
                                            objAccount.UpdateMedItem(r, Convert.ToInt32(transferMedItemdrow["AcntSeq"].ToString()));
                                        }
                                    }
                                }
                            }
                            catch (Exception er3)
                            {
                                // One failing day is logged under TransferSpceiallyCare1 and the
                                // loop goes to the next day; the remaining codes still run.
                                ErrHandler.ErrHandler.WriteLog(er3, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferSpceiallyCare1");
                            }
                        }
                    }
                    //1.12 更新病患資料檔
                    try
                    {
                        // Runs after all care codes even if some days failed, so the totals
                        // reflect whatever was inserted.
                        DataTable InPatientTab = objAccount.GetNewInPatient(sZone, VisitNo);
                        foreach (DataRow InPatientRow in InPatientTab.Rows)
                        {
                            try
                            {
                                DataTable Patinf = objAccount.GetPtinp(InPatientRow);
                                double npTotAmt = objAccount.GetHlTotAmt(Patinf.Rows[0]);
                                // The total from GetHlTotAmt is written to the patient first and
                                // is then handed to the DRG step.
                                objAccount.UpdateInPatientNhiAmt(InPatientRow["VisitNo"], npTotAmt);

                                //自動門診入住院傳DRG
                                DrgEncodeController DrgController = new DrgEncodeController(InPatientRow["VisitNo"].ToString());
                                // Convert.ToInt32 on a double rounds halves to even, so 1234.5 is
                                // passed as 1234 and 1235.5 as 1236. A visit number of "-1" makes
                                // UpdatePayPoint do nothing.
                                DrgController.UpdatePayPoint(Convert.ToInt32(npTotAmt));
                            }
                            catch (Exception er4)
                            {
                                // A failing patient is logged and the next patient is still
                                // updated.
                                ErrHandler.ErrHandler.WriteLog(er4, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferSpceiallyCare2");
                            }
                        }
                    }
                    catch (Exception er5)
                    {
                        ErrHandler.ErrHandler.WriteLog(er5, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferSpceiallyCare3");
                    }
                }
                // True even when inner steps failed and were logged. False only when something
                // outside the inner tries throws, such as a constructor or GetNewSumCareItemd.
                return true;
            }
            catch (Exception exp)
            {
                ErrHandler.ErrHandler.WriteLog(exp, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "TransferSpceiallyCare4");
                return false;
            }
        }
    }

}
