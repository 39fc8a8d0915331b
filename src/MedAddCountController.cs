/*
 * Turns newly recorded supply items of inpatients into account entries and adds the extra charges
 * tied to some of them. For each item row, the two transfer methods look up the patient, price
 * master and price detail through Account, build a billing row with MedAddCount, insert it and
 * stamp the item with the new AcntSeq. Qualifying MedType 1370 rows then get a quantity-band item
 * and possibly 05220. Qualifying MedType 1362 rows get 05221 and a time item chosen from keep-time
 * records. Each row has its own try, so one failing row is logged and the loop continues;
 * TransferOutMedAddCount passes its call on to MedAddCount.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace BRARARIO.Common
{
    public class MedAddCountController
    {
        /// <summary>
        /// Takes the rows GetNewAddMedItemd returns for the zone alone. It returns nothing, so
        /// failures show only in the event log.
        /// </summary>
        public void TransferMedAddCount(string OdbcIPDDB, string sZone)
        {
            try
            {
                MedAddCount objMedAddCount = new MedAddCount(OdbcIPDDB);
                Account objAccount = new Account(OdbcIPDDB);
                // If either constructor or this query throws, the whole batch is skipped and the
                // outer catch logs it.
                DataTable MedItem = objMedAddCount.GetNewAddMedItemd(sZone);
                foreach (DataRow row in MedItem.Rows)
                {
                    try
                    {
                        //1.2取得ptinp
                        DataTable PtinpTab = objAccount.GetPtinp(row);
                        //1.3取得mprice
                        DataTable MpriceTab = objAccount.GetMprice(row);
                        // A row whose item has no price master row is skipped unbilled, and so is
                        // one with no price detail row at the next check. An empty PtinpTab
                        // instead makes Rows[0] throw, and the row's catch logs that.
                        if (MpriceTab.Rows.Count == 0)
                            continue;
                        //1.4取得Dprice
                        DataTable DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                        if (DpriceTab.Rows.Count == 0)
                            continue;
                        //1.5取得dstatud
                        DataRow dstatudrow = objMedAddCount.GetOldAddMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0]);
                        //1.6add dstatud
                        if (objMedAddCount.GetIsAddCount(PtinpTab.Rows[0], MpriceTab.Rows[0]) == -1)
                        {
                            // InsertDstatud runs only when GetIsAddCount returns -1 and TQty is
                            // not zero; a zero quantity is never written there.
                            if (Convert.ToInt32(dstatudrow["TQty"]) != 0)
                            {
                                int InsertDstatud = objMedAddCount.InsertDstatud(dstatudrow);
                            }
                        }
                        //1.7++   20061123
                        if (objAccount.InsertInpAcnt(dstatudrow) > 0)
                        {
                            // UpdateMedItem receives the AcntSeq held in dstatudrow after the
                            // insert. When InsertInpAcnt returns 0 or less the item is not
                            // stamped, but the extra charges below are still checked.
                            objAccount.UpdateMedItem(dstatudrow, Convert.ToInt32(dstatudrow["AcntSeq"].ToString()));
                        }
                        // The band charge applies only to MedType "1370" with a PriceType other
                        // than "3", and it leaves out the item codes KABI, KABIP and CLIN17.
                        // Values are trimmed before comparing, so padded codes still match.
                        if (dstatudrow["MedType"].ToString().Trim() == "1370" && dstatudrow["PriceType"].ToString().Trim() != "3")
                        {
                            if (dstatudrow["ItemCode"].ToString().Trim() != "KABI" && dstatudrow["ItemCode"].ToString().Trim() != "KABIP" && dstatudrow["ItemCode"].ToString().Trim() != "CLIN17") //20061222
                            {

                                // The bands are ≤250, ≤500, ≤1000, ≤2000 and above 2000; the last
                                // band, HD26015, also takes quantities above 3000.
                                if (Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 250)
                                {
                                    // A TQty of zero or below also lands in this first band.
                                    MpriceTab = objAccount.GetMprice("HD26011");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 250 && Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 500)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26012");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 500 && Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 1000)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26013");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 1000 && Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 2000)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26014");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 2000)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26015");
                                }

                                // The band item is priced against the original item row and the
                                // patient. GetTPNMedItemd receives the AcntSeq of the entry billed
                                // just above, so the new entry carries it.
                                DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                DataRow newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                int InsertInp = objAccount.InsertInpAcnt(newrow);

                                // 05220 is added only when GetPriceUseDate returns 0 for it for
                                // this patient on the item's UseDate.
                                Int32 resultNum = objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "05220");
                                if (resultNum == 0)
                                {
                                    MpriceTab = objAccount.GetMprice("05220");
                                    DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                    newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                    InsertInp = objAccount.InsertInpAcnt(newrow);
                                }
                            }
                        }
                        // Applies to MedType "1362" with a PriceType other than "3", DrugType
                        // -1000 and a DoseUnit of vial, pack, amp, bot or mg. DoseUnit is
                        // lower-cased and trimmed, so "VIAL " and "Vial" both match.
                        if (dstatudrow["MedType"].ToString().Trim() == "1362" && dstatudrow["PriceType"].ToString().Trim() != "3" && (dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "vial" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "pack" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "amp" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "bot" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "mg") && Convert.ToInt32(dstatudrow["DrugType"]) == -1000)
                        {

                            //1.8
                            Int32 resultNum = objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "05221");
                            // When GetPriceUseDate returns 0 for 05221 on UseDate, a new 05221
                            // entry is inserted. Otherwise the existing one is updated through
                            // UpdateInpAcntIsSelf, but only when GetPriceIsSelf reports something
                            // other than "N" while this item's IsSelf is "N".
                            if (resultNum == 0)
                            {

                                MpriceTab = objAccount.GetMprice("05221");
                                DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                DataRow newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                int InsertInp = objAccount.InsertInpAcnt(newrow);

                            }
                            else if (objAccount.GetPriceIsSelf(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "05221") != "N" && dstatudrow["IsSelf"].ToString().Trim() == "N")
                            {
                                MpriceTab = objAccount.GetMprice("05221");
                                DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                double Amount = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim());
                                double SPerAmt = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(dstatudrow["AddRate"].ToString().Trim()) / 100;
                                int No = objAccount.UpdateInpAcntIsSelf(PtinpTab.Rows[0], Amount, SPerAmt, Convert.ToDateTime(dstatudrow["UseDate"]), "05221");
                            }

                            //1.9
                            DataTable KeepTimeTab = objAccount.GetKeepTime(row["VisitNo"].ToString().Trim(), Convert.ToDateTime(row["TreatTime"]).ToShortDateString().Trim(), row["WayNo"].ToString().Trim());
                            int SumKeepTime = 0;
                            foreach (DataRow tmprow in KeepTimeTab.Rows)
                            {
                                DataRow newrow = objAccount.GetNewKeepTime(tmprow);
                                // Each keep-time row goes through GetNewKeepTime before its
                                // KeepTime is added. No rows, or rows that sum to 0, add no time
                                // charge.
                                SumKeepTime += Convert.ToInt32(newrow["KeepTime"]);
                            }
                            if (SumKeepTime != 0)
                            {
                                string ItemCode = "";
                                // WayNo "1017" uses the codes 37034 to 37037 and every other WayNo
                                // uses 37038 to 37041, over the same bands: up to 60, 61 to 240,
                                // 241 to 480 and above 480. For example, a sum of 300 with WayNo
                                // 1017 gives "37036", and a negative sum lands in the first band.
                                if (row["WayNo"].ToString().Trim() != "1017")
                                {
                                    if (SumKeepTime <= 60)
                                        ItemCode = "37038";
                                    else if (SumKeepTime > 60 && SumKeepTime <= 240)
                                        ItemCode = "37039";
                                    else if (SumKeepTime > 240 && SumKeepTime <= 480)
                                        ItemCode = "37040";
                                    else
                                        ItemCode = "37041";
                                }
                                else
                                {
                                    if (SumKeepTime <= 60)
                                        ItemCode = "37034";
                                    else if (SumKeepTime > 60 && SumKeepTime <= 240)
                                        ItemCode = "37035";
                                    else if (SumKeepTime > 240 && SumKeepTime <= 480)
                                        ItemCode = "37036";
                                    else
                                        ItemCode = "37037";
                                }

                                // Both counts come from GetNewSumChemItem for this row's VisitNo
                                // and the item's UseDate; the second call also passes 37033B.
                                int SumChemItem = objAccount.GetNewSumChemItem(sZone, row["VisitNo"].ToString().Trim(), Convert.ToDateTime(dstatudrow["UseDate"]));
                                int SumChemItem2 = objAccount.GetNewSumChemItem(sZone, row["VisitNo"].ToString().Trim(), Convert.ToDateTime(dstatudrow["UseDate"]), "37033B");
                                // Because && binds before ||, the test reads: GetPriceUseDate
                                // returns 0 for 37034 and 37041 on UseDate, and either
                                // SumChemItem2 is 0 or SumChemItem is at least 2. For example,
                                // SumChemItem2 of 1 with SumChemItem of 1 fails, so only the
                                // IsSelf branch below can apply.
                                if (objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "37034", "37041") == 0 && SumChemItem2 == 0 || (SumChemItem2 > 0 && SumChemItem >= 2 && objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "37034", "37041") == 0)) //20061226
                                {
                                    MpriceTab = objAccount.GetMprice(ItemCode);
                                    DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                    DataRow newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                    int InsertInp = objAccount.InsertInpAcnt(newrow);
                                }
                                else if (objAccount.GetPriceIsSelf(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), ItemCode) != "N" && dstatudrow["IsSelf"].ToString().Trim() == "N")
                                {
                                    // This is the same IsSelf update as for 05221, now for the
                                    // chosen time item: the existing entry gets Amt as Amount and
                                    // Amt × AddRate / 100 as SPerAmt.
                                    MpriceTab = objAccount.GetMprice(ItemCode);
                                    DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                    double Amount = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim());
                                    double SPerAmt = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(dstatudrow["AddRate"].ToString().Trim()) / 100;
                                    int No = objAccount.UpdateInpAcntIsSelf(PtinpTab.Rows[0], Amount, SPerAmt, Convert.ToDateTime(dstatudrow["UseDate"]), ItemCode);
                                }
                            }
                        }

                    }
                    catch (Exception er2)
                    {
                        // A failure in one row is logged and the loop moves to the next row.
                        // Inserts already made for that row stay, since nothing here undoes them.
                        ErrHandler.ErrHandler.WriteLog(er2, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "MedAddCountController");
                    }
                }

            }
            catch (Exception er)
            {
                // Reached when the setup or the item query throws. No rows are processed then, and
                // the caller gets no signal.
                ErrHandler.ErrHandler.WriteLog(er, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "MedAddCountController");
            }
        }
        //20061025
        public bool TransferMedAddCount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            // Passes null so that the five-argument method fetches the visit's rows itself.
            return TransferMedAddCount(OdbcIPDDB, sZone, ChartNo, VisitNo, null);
        }
        /// <summary>
        /// Bills the given supply rows; null bills the visit's unbilled supplies used before today.
        /// </summary>
        public bool TransferMedAddCount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo, DataTable MedItem)
        {
            try
            {
                MedAddCount objMedAddCount = new MedAddCount(OdbcIPDDB);
                Account objAccount = new Account(OdbcIPDDB);
                // A supplied table is used as it is; only null triggers the fetch by zone and
                // visit.
                if (MedItem == null)
                    MedItem = objMedAddCount.GetNewAddMedItemd(sZone, VisitNo);
                // The per-row steps match the zone-wide method above; they differ only at the
                // GetNewSumChemItem calls.
                foreach (DataRow row in MedItem.Rows)
                {
                    try
                    {
                        //1.2取得ptinp
                        DataTable PtinpTab = objAccount.GetPtinp(row);
                        //1.3取得mprice
                        DataTable MpriceTab = objAccount.GetMprice(row);
                        if (MpriceTab.Rows.Count == 0)
                            continue;
                        //1.4取得Dprice
                        DataTable DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                        if (DpriceTab.Rows.Count == 0)
                            continue;
                        //1.5取得dstatud
                        DataRow dstatudrow = objMedAddCount.GetOldAddMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0]);
                        //1.6add dstatud
                        if (objMedAddCount.GetIsAddCount(PtinpTab.Rows[0], MpriceTab.Rows[0]) == -1)
                        {
                            if (Convert.ToInt32(dstatudrow["TQty"]) != 0)
                            {
                                int InsertDstatud = objMedAddCount.InsertDstatud(dstatudrow);
                            }
                        }
                        //1.7++   20061123
                        if (objAccount.InsertInpAcnt(dstatudrow) > 0)
                        {
                            objAccount.UpdateMedItem(dstatudrow, Convert.ToInt32(dstatudrow["AcntSeq"].ToString()));
                        }
                        if (dstatudrow["MedType"].ToString().Trim() == "1370" && dstatudrow["PriceType"].ToString().Trim() != "3")
                        {
                            if (dstatudrow["ItemCode"].ToString().Trim() != "KABI" && dstatudrow["ItemCode"].ToString().Trim() != "KABIP" && dstatudrow["ItemCode"].ToString().Trim() != "CLIN17") //20061222
                            {

                                // The chain covers every integer TQty, so MpriceTab is always
                                // replaced by a band item before GetDprice uses it.
                                if (Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 250)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26011");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 250 && Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 500)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26012");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 500 && Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 1000)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26013");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 1000 && Convert.ToInt32(dstatudrow["TQty"].ToString()) <= 2000)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26014");
                                }
                                else if (Convert.ToInt32(dstatudrow["TQty"].ToString()) > 2000)
                                {
                                    MpriceTab = objAccount.GetMprice("HD26015");
                                }

                                DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                DataRow newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                int InsertInp = objAccount.InsertInpAcnt(newrow);

                                // As above, 05220 follows only when GetPriceUseDate returns 0 for
                                // it on this item's UseDate.
                                Int32 resultNum = objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "05220");
                                if (resultNum == 0)
                                {
                                    MpriceTab = objAccount.GetMprice("05220");
                                    DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                    newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                    InsertInp = objAccount.InsertInpAcnt(newrow);
                                }
                            }
                        }
                        if (dstatudrow["MedType"].ToString().Trim() == "1362" && dstatudrow["PriceType"].ToString().Trim() != "3" && (dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "vial" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "pack" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "amp" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "bot" || dstatudrow["DoseUnit"].ToString().ToLowerInvariant().Trim() == "mg") && Convert.ToInt32(dstatudrow["DrugType"]) == -1000)
                        {

                            //1.8
                            Int32 resultNum = objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "05221");
                            if (resultNum == 0)
                            {

                                MpriceTab = objAccount.GetMprice("05221");
                                DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                DataRow newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                int InsertInp = objAccount.InsertInpAcnt(newrow);

                            }
                            else if (objAccount.GetPriceIsSelf(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "05221") != "N" && dstatudrow["IsSelf"].ToString().Trim() == "N")
                            {
                                MpriceTab = objAccount.GetMprice("05221");
                                DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                double Amount = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim());
                                double SPerAmt = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(dstatudrow["AddRate"].ToString().Trim()) / 100;
                                int No = objAccount.UpdateInpAcntIsSelf(PtinpTab.Rows[0], Amount, SPerAmt, Convert.ToDateTime(dstatudrow["UseDate"]), "05221");
                            }

                            //1.9
                            DataTable KeepTimeTab = objAccount.GetKeepTime(row["VisitNo"].ToString().Trim(), Convert.ToDateTime(row["TreatTime"]).ToShortDateString().Trim(), row["WayNo"].ToString().Trim());
                            int SumKeepTime = 0;
                            foreach (DataRow tmprow in KeepTimeTab.Rows)
                            {
                                DataRow newrow = objAccount.GetNewKeepTime(tmprow);
                                SumKeepTime += Convert.ToInt32(newrow["KeepTime"]);
                            }
                            if (SumKeepTime != 0)
                            {
                                string ItemCode = "";
                                if (row["WayNo"].ToString().Trim() != "1017")
                                {
                                    if (SumKeepTime <= 60)
                                        ItemCode = "37038";
                                    else if (SumKeepTime > 60 && SumKeepTime <= 240)
                                        ItemCode = "37039";
                                    else if (SumKeepTime > 240 && SumKeepTime <= 480)
                                        ItemCode = "37040";
                                    else
                                        ItemCode = "37041";
                                }
                                else
                                {
                                    if (SumKeepTime <= 60)
                                        ItemCode = "37034";
                                    else if (SumKeepTime > 60 && SumKeepTime <= 240)
                                        ItemCode = "37035";
                                    else if (SumKeepTime > 240 && SumKeepTime <= 480)
                                        ItemCode = "37036";
                                    else
                                        ItemCode = "37037";
                                }

                                // Here both counts use the VisitNo argument, while the zone-wide
                                // method uses each row's own VisitNo.
                                int SumChemItem = objAccount.GetNewSumChemItem(sZone, VisitNo, Convert.ToDateTime(dstatudrow["UseDate"]));
                                int SumChemItem2 = objAccount.GetNewSumChemItem(sZone, VisitNo, Convert.ToDateTime(dstatudrow["UseDate"]), "37033B");
                                if (objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "37034", "37041") == 0 && SumChemItem2 == 0 || (SumChemItem2 > 0 && SumChemItem >= 2 && objAccount.GetPriceUseDate(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), "37034", "37041") == 0)) //20061226
                                {
                                    MpriceTab = objAccount.GetMprice(ItemCode);
                                    DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                    DataRow newrow = objAccount.GetTPNMedItemd(row, PtinpTab.Rows[0], MpriceTab.Rows[0], DpriceTab.Rows[0], dstatudrow["AcntSeq"].ToString());
                                    int InsertInp = objAccount.InsertInpAcnt(newrow);
                                }
                                else if (objAccount.GetPriceIsSelf(PtinpTab.Rows[0], Convert.ToDateTime(dstatudrow["UseDate"]), ItemCode) != "N" && dstatudrow["IsSelf"].ToString().Trim() == "N")
                                {
                                    MpriceTab = objAccount.GetMprice(ItemCode);
                                    DpriceTab = objAccount.GetDprice(row, MpriceTab.Rows[0], PtinpTab.Rows[0]);
                                    double Amount = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim());
                                    double SPerAmt = Convert.ToDouble(DpriceTab.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(dstatudrow["AddRate"].ToString().Trim()) / 100;
                                    int No = objAccount.UpdateInpAcntIsSelf(PtinpTab.Rows[0], Amount, SPerAmt, Convert.ToDateTime(dstatudrow["UseDate"]), ItemCode);
                                }
                            }
                        }

                    }
                    catch (Exception er2)
                    {
                        ErrHandler.ErrHandler.WriteLog(er2, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "MedAddCountController");
                    }
                }
                // True means the loop finished, not that every row was billed: rows that were
                // skipped or failed inside their own try still give true.
                return true;
            }
            catch (Exception er)
            {
                ErrHandler.ErrHandler.WriteLog(er, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "MedAddCountController");
                // False only when the setup or the fetch of rows throws.
                return false;
            }
        }

        /// <summary>
        /// Hands the whole transfer-out to MedAddCount.TransferOutMedAddCount and returns its
        /// result. Any exception, including one from the MedAddCount constructor, is logged and
        /// turned into false.
        /// </summary>
        public bool TransferOutMedAddCount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                MedAddCount objMedAddCount = new MedAddCount(OdbcIPDDB);
                return objMedAddCount.TransferOutMedAddCount(OdbcIPDDB, sZone, ChartNo, VisitNo);
            }
            catch (Exception er)
            {
                ErrHandler.ErrHandler.WriteLog(er, "ErrHandler", System.Diagnostics.EventLogEntryType.Error, "AccountController");
                return false;
            }
        }


    }
}
