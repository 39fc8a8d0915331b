/*
 * Turns pending inpatient medication orders into account rows and adds rule-based surcharge rows,
 * then hands the remaining charge types to peer controllers and refreshes each visit's total and
 * DRG pay point. Charging follows one chain for every order: GetPtinp, GetMprice and GetDprice
 * look up the prices, a Get…MedItemd or GetBloodAcnt call builds a row, and InsertInpAcnt stores
 * it. Surcharge rows carry the order's AcntSeq. The class has no fields, and each public method
 * builds its own Account, MedAddCount, SpceiallyCare or TreatRecord object from OdbcIPDDB, so
 * calls share no state. Cancellation and discharge methods mostly delegate. Errors go to
 * ErrHandler.WriteLog; bool methods report a caught exception as false and the string overload as
 * "-1".
 */
using System;
using System.Data;
using System.Diagnostics;
using BRARARIO.Common.ErrHandler;

namespace BRARARIO.Common
{
    /// <summary>
    /// Stateless entry point: with no fields, an instance can be created per call, and every method
    /// takes the data-source value OdbcIPDDB and the zone explicitly.
    /// </summary>
    public class AccountController
    {
        /// <summary>
        /// 自動計價
        /// </summary>
        public void TransferAccount(string OdbcIPDDB, string sZone)
        {
            // This outer try catches failures in setup, in the order query or in
            // TransferMedAddCount. Failures inside a single order are caught per row further down,
            // so one bad order does not stop the batch.
            try
            {
                // These three tables are reused across iterations and are refetched for every row
                // before use, so a row never reads another row's prices on purpose.
                DataTable dtPtinp = null;
                DataTable dtMprice = null;
                DataTable dtDprice = null;
                int iReturn = 0;

                // A single Account instance serves the whole zone run: the order query, all price
                // lookups, the inserts and the final totals update.
                Account accMedItemd = new Account(OdbcIPDDB);
                // These are the pending medication rows for the zone. Each row drives its own
                // charge and may add surcharge rows linked to it by AcntSeq.
                DataTable dtMedItemd = accMedItemd.GetNewMedItemd(sZone);
                foreach (DataRow dr in dtMedItemd.Rows)
                {
                    // This is the per-row guard. An exception, for example Rows[0] on an empty
                    // patient table or a TQty that does not parse, is logged and the loop moves to
                    // the next order.
                    try
                    {
                        // The first row of the patient table is passed to every later price lookup
                        // and row builder for this order.
                        dtPtinp = accMedItemd.GetPtinp(dr);
                        dtMprice = accMedItemd.GetMprice(dr);
                        // Rows without a master price or a price detail are skipped, as in the
                        // per-visit run.
                        if (dtMprice.Rows.Count == 0)
                        {
                            continue;
                        }
                        // The detail price depends on the order, the first master price row and
                        // the patient row. This is why both lookups come before it.
                        dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                        if (dtDprice.Rows.Count == 0)
                        {
                            continue;
                        }
                        // Builds the account row for the order itself. Its AcntSeq is the link
                        // that every surcharge row below carries.
                        DataRow drInpAcnt = accMedItemd.GetOldMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0]);
                        // The medication item is marked with the new AcntSeq only when
                        // InsertInpAcnt returns more than 0. The surcharge checks below run
                        // whatever the insert returned.
                        if (accMedItemd.InsertInpAcnt(drInpAcnt) > 0)
                        {
                            accMedItemd.UpdateMedItem(drInpAcnt, Convert.ToInt32(drInpAcnt["AcntSeq"].ToString()));
                        }
                        //PriceType 3為剩藥銷帳,不算加價
                        if (drInpAcnt["MedType"].ToString().Trim() == "1370" && drInpAcnt["PriceType"].ToString().Trim() != "3")
                        {
                            //HD26011~HD26015
                            if (drInpAcnt["ItemCode"].ToString().Trim() != "KABI" && drInpAcnt["ItemCode"].ToString().Trim() != "KABIP" && drInpAcnt["ItemCode"].ToString().Trim() != "CLIN17")
                            {
                                // The TQty bands are upper-inclusive. For example, 250 gives
                                // HD26011, 251 gives HD26012, 1000 gives HD26013, and every
                                // total above 2000 gives HD26015.
                                if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 250)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26011");//不加價
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 250 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 500)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26012");
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 500 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 1000)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26013");
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 1000 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 2000)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26014");
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 2000)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26015");
                                }
                                // dtMprice now holds the band's master price, so GetDprice prices
                                // the surcharge rather than the drug. If no band was matched,
                                // dtMprice would still hold the drug's own price.
                                dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                // GetTPNMedItemd builds the surcharge row and ties it to the
                                // drug's AcntSeq, passed in as a string.
                                DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                                //1370指定藥計價 都是TPN所以計價
                                if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05220") == 0)
                                {
                                    // 05220 is added only when GetPriceUseDate returns 0 for that
                                    // code on the drug's UseDate with this patient row. The band
                                    // charge above is inserted without such a check.
                                    dtMprice = accMedItemd.GetMprice("05220");
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    DataRow drTPNInpAcnt1 = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                    iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt1);
                                }
                            }
                        }
                        // The 1362 surcharges need all of these: MedType 1362, and a DoseUnit of
                        // vial, pack, amp, bot or mg, compared lower-cased and trimmed so "VIAL "
                        // matches. DrugType must be exactly -1000 and PriceType must not be 3.
                        if (drInpAcnt["MedType"].ToString().Trim() == "1362" && (drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "vial" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "pack" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "amp" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "bot" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "mg") && Convert.ToInt32(drInpAcnt["DrugType"]) == -1000 && drInpAcnt["PriceType"].ToString().Trim() != "3")
                        {
                            // 05221 is inserted only when GetPriceUseDate returns 0 for it on this
                            // UseDate. This zone run has no self-pay update for 05221, unlike the
                            // per-visit run.
                            if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05221") == 0)
                            {   //表示沒有計價,判断是否必須自費
                                dtMprice = accMedItemd.GetMprice("05221");//vial加價
                                dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                            }
                            // Keep-time rows are fetched by visit, by the date part of TreatTime,
                            // and by WayNo. ToShortDateString formats that date with the current
                            // culture, so the string sent depends on the machine's settings.
                            DataTable udtKeepTime = accMedItemd.GetKeepTime(dr["VisitNo"].ToString().Trim(), Convert.ToDateTime(dr["TreatTime"]).ToShortDateString().Trim(), dr["WayNo"].ToString().Trim());
                            int iKeepTime = 0;
                            // Each keep-time row is passed through GetNewKeepTime before its
                            // KeepTime is added. The sum is in whatever unit KeepTime uses.
                            foreach (DataRow udr in udtKeepTime.Rows)
                            {
                                DataRow ddr = accMedItemd.GetNewKeepTime(udr);
                                iKeepTime = iKeepTime + Convert.ToInt32(ddr["KeepTime"]);
                            }
                            // A total of 0, including the case where no keep-time rows were found,
                            // adds no keep-time charge at all.
                            if (iKeepTime != 0)
                            {
                                string sKeepTimeCode = "";
                                // WayNo 1017 selects codes 37034–37037, and any other WayNo
                                // selects 37038–37041. Both sets share the bands up to 60, 61–240,
                                // 241–480 and above 480. For example, 300 gives 37036 with WayNo
                                // 1017 and 37040 otherwise.
                                if (dr["WayNo"].ToString().Trim() != "1017")
                                {
                                    if (iKeepTime <= 60)
                                    {//2小時以下
                                        sKeepTimeCode = "37038";
                                    }
                                    else if (iKeepTime > 60 && iKeepTime <= 240)
                                    {//2-4小時
                                        sKeepTimeCode = "37039";
                                    }
                                    else if (iKeepTime > 240 && iKeepTime <= 480)
                                    {//4-8小時
                                        sKeepTimeCode = "37040";
                                    }
                                    else
                                    {//8-24小時
                                        sKeepTimeCode = "37041";
                                    }
                                }
                                else
                                {
                                    if (iKeepTime <= 60)
                                    {//2小時以下
                                        sKeepTimeCode = "37034";
                                    }
                                    else if (iKeepTime > 60 && iKeepTime <= 240)
                                    {//2-4小時
                                        sKeepTimeCode = "37035";
                                    }
                                    else if (iKeepTime > 240 && iKeepTime <= 480)
                                    {//4-8小時
                                        sKeepTimeCode = "37036";
                                    }
                                    else
                                    {//8-24小時
                                        sKeepTimeCode = "37037";
                                    }
                                }
                                // The existing-charge check is given 37034 and 37041, the outer
                                // codes of both sets above, rather than only sKeepTimeCode. A
                                // return of 0 leads to inserting the chosen code.
                                if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "37034", "37041") == 0)
                                {   //表示沒有計價,判断是否必須自費
                                    dtMprice = accMedItemd.GetMprice(sKeepTimeCode);
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    DataRow drInpAcnt2 = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                    iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                                }
                                else if (accMedItemd.GetPriceIsSelf(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), sKeepTimeCode) != "N" && drInpAcnt["IsSelf"].ToString().Trim() == "N")
                                {   //表示有計價記錄,而且加價必須自費
                                    // Otherwise, if GetPriceIsSelf returns anything but "N" for
                                    // the chosen code and this drug row has IsSelf "N", the
                                    // existing charge is updated instead of a new row being added.
                                    dtMprice = accMedItemd.GetMprice(sKeepTimeCode);
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    double Money = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim());
                                    // SelfMoney treats AddRate as a percentage of Amt. For
                                    // example, Amt 500 with AddRate 20 gives 500 × 20 / 100 = 100,
                                    // while Money stays 500. Both values are parsed from strings
                                    // using the current culture.
                                    double SelfMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(drInpAcnt["AddRate"].ToString().Trim()) / 100;
                                    // UpdateInpAcntIsSelf receives the full amount and the
                                    // self-pay share for this patient, UseDate and code. Its
                                    // return value is kept in i but not checked.
                                    int i = accMedItemd.UpdateInpAcntIsSelf(dtPtinp.Rows[0], Money, SelfMoney, Convert.ToDateTime(drInpAcnt["UseDate"]), sKeepTimeCode);
                                }
                            }
                        }
                        // These are reset only when a row completes. After an exception they keep
                        // the failed row's tables, but the next row reassigns them before reading.
                        dtPtinp = null;
                        dtMprice = null;
                        dtDprice = null;
                    }
                    catch (Exception E)
                    {
                        // The log tag is AccountController. The foreach then continues with the
                        // next order.
                        ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
                    }
                }

                // MedAddCount charging for the whole zone runs once, after every medication row,
                // through the zone-only overload of TransferMedAddCount.
                MedAddCountController macc = new MedAddCountController();
                macc.TransferMedAddCount(OdbcIPDDB, sZone);

                // This block has its own try so that a failure while loading or updating totals is
                // logged under UpdateInPatientNhiAmt and does not reach the outer handler.
                try
                {
                    // The inpatient list is queried only after all charging above has finished, so
                    // the totals step always runs last.
                    DataTable dtInpatient = accMedItemd.GetNewInPatient(sZone);
                    foreach (DataRow drInpatient in dtInpatient.Rows)
                    {
                        try
                        {
                            dtPtinp = accMedItemd.GetPtinp(drInpatient);
                            // One value from GetHlTotAmt, based on the first patient row, is both
                            // stored on the inpatient record and sent as the DRG pay point.
                            double dTotNhiAmt = accMedItemd.GetHlTotAmt(dtPtinp.Rows[0]);
                            iReturn = accMedItemd.UpdateInPatientNhiAmt(drInpatient["VisitNo"], dTotNhiAmt);
                            DrgEncodeController dec = new DrgEncodeController(drInpatient["VisitNo"].ToString());
                            // Convert.ToInt32 rounds the double to the nearest integer, with
                            // halves going to the even neighbour: 1234.5 gives 1234 and 1235.5
                            // gives 1236. A value outside the int range throws and is logged
                            // below.
                            dec.UpdatePayPoint(Convert.ToInt32(dTotNhiAmt));
                        }
                        catch (Exception E)
                        {
                            // Catch per inpatient: one failing visit is logged and the remaining
                            // visits are still updated.
                            ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
                        }
                    }
                }
                catch (Exception E)
                {
                    ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
                }
            }
            catch (Exception E)
            {
                // Anything that escapes the steps above, such as an exception from
                // TransferMedAddCount, ends the run here and skips the totals update.
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
            }
        }
        /// <summary>
        /// 自動計價
        /// </summary>
        public bool TransferAccount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            // This overload has no catch per row. Any exception while charging aborts the
            // remaining steps and the method returns false; only the totals section has its own
            // catch.
            try
            {
                // One Account object handles every order, surcharge and total for this visit.
                Account accMedItemd = new Account(OdbcIPDDB);

                // These working tables are reassigned on every lookup, so after a surcharge branch
                // they no longer hold the order's own prices. dtBloodMprice is used only in the
                // 2112 branch.
                DataTable dtMedItemd = null, dtPtinp = null, dtMprice = null, dtDprice = null, dtSpreadCode = null, dtBloodMprice;
                int iReturn = 0;
                DataRow drInpAcnt;
                // sHlPriceCode is read from the base blood price detail and decides which flag the
                // 93020 row gets.
                string sHlPriceCode;
                double dMoney;
                double dSelfMoney;

                #region 藥及注射劑
                // Runs ten passes with j from 1 to 10. Each pass asks GetNewMedItemd for this
                // visit's pending rows with that j and processes them fully before the next pass
                // begins.
                for (int j = 1; j <= 10; j++)
                {
                    dtMedItemd = accMedItemd.GetNewMedItemd(sZone, VisitNo, j);
                    foreach (DataRow dr in dtMedItemd.Rows)
                    {
                        dtPtinp = accMedItemd.GetPtinp(dr);
                        dtMprice = accMedItemd.GetMprice(dr);
                        // A skipped row gets no account row, no medication-item update and no
                        // surcharge.
                        if (dtMprice.Rows.Count == 0)
                        {
                            continue;
                        }
                        dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                        if (dtDprice.Rows.Count == 0)
                        {
                            continue;
                        }

                        // drInpAcnt is built here but not inserted yet; whether it is inserted
                        // depends on the MedType and PriceType tests below.
                        drInpAcnt = accMedItemd.GetOldMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0]);
                        //2112血液製品計價
                        if (drInpAcnt["MedType"].ToString().Trim() == "2112" && drInpAcnt["PriceType"].ToString().Trim() != "3")
                        {
                            //先計算本金
                            dtBloodMprice = accMedItemd.GetMprice(drInpAcnt["PriceCode"].ToString());
                            // For 2112 the base charge is priced again from drInpAcnt's PriceCode
                            // instead of dtMprice, then built by GetBloodAcnt with flag "N".
                            dtDprice = accMedItemd.GetDprice(dr, dtBloodMprice.Rows[0], dtPtinp.Rows[0]);

                            DataRow drBloodInpAcnt = accMedItemd.GetBloodAcnt(dr, dtPtinp.Rows[0], dtBloodMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString(), "N");
                            iReturn = accMedItemd.InsertInpAcnt(drBloodInpAcnt);
                            // This must be read before dtDprice is overwritten by the 93020 lookup
                            // on the next lines.
                            sHlPriceCode = dtDprice.Rows[0]["hlpricecode"].ToString().Trim();
                            // Every 2112 row with PriceType other than 3 gets a 93020 row; only
                            // the flag passed to GetBloodAcnt changes.
                            dtBloodMprice = accMedItemd.GetMprice("93020");
                            dtDprice = accMedItemd.GetDprice(dr, dtBloodMprice.Rows[0], dtPtinp.Rows[0]);
                            // An hlpricecode of 93004C, 93005C or 93006C passes "Y"; every other
                            // value passes "N".
                            if (sHlPriceCode == "93004C" || sHlPriceCode == "93005C" || sHlPriceCode == "93006C")
                            {   //生技費用
                                drBloodInpAcnt = accMedItemd.GetBloodAcnt(dr, dtPtinp.Rows[0], dtBloodMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString(), "Y");
                            }
                            else
                            {   //一般血品處理費(93020) 
                                drBloodInpAcnt = accMedItemd.GetBloodAcnt(dr, dtPtinp.Rows[0], dtBloodMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString(), "N");
                            }
                            iReturn = accMedItemd.InsertInpAcnt(drBloodInpAcnt);
                            //血品交叉比對/輸注費
                            dtBloodMprice = accMedItemd.GetMprice(drInpAcnt["PriceCode"].ToString().ToLowerInvariant().Trim() + "-1");
                            dtDprice = accMedItemd.GetDprice(dr, dtBloodMprice.Rows[0], dtPtinp.Rows[0]);
                            drBloodInpAcnt = accMedItemd.GetBloodAcnt(dr, dtPtinp.Rows[0], dtBloodMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString(), "N");
                            iReturn = accMedItemd.InsertInpAcnt(drBloodInpAcnt);
                            //血品加價 535
                            if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "535") == 0)
                            {   //表示沒有計價記錄,判断是否必須自費
                                // 535 is added only when GetPriceUseDate returns 0 for it on this
                                // UseDate. It is built with GetTPNMedItemd rather than
                                // GetBloodAcnt.
                                dtBloodMprice = accMedItemd.GetMprice("535");
                                dtDprice = accMedItemd.GetDprice(dr, dtBloodMprice.Rows[0], dtPtinp.Rows[0]);
                                DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtBloodMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                            }
                        }
                        // Only rows that are not 2112 and have PriceType other than 3 insert
                        // drInpAcnt itself. A PriceType 3 row of another type is neither inserted
                        // nor marked.
                        if (drInpAcnt["MedType"].ToString().Trim() != "2112" && drInpAcnt["PriceType"].ToString().Trim() != "3")
                        {
                            // As in the zone run, the medication item gets the new AcntSeq only
                            // when the insert returns more than 0.
                            if (accMedItemd.InsertInpAcnt(drInpAcnt) > 0)//藥專用
                            {
                                accMedItemd.UpdateMedItem(drInpAcnt, Convert.ToInt32(drInpAcnt["AcntSeq"].ToString()));
                            }
                        }//PriceType 3為剩藥銷帳,不算加價 
                        else if (drInpAcnt["MedType"].ToString().Trim() == "2112" && Convert.ToInt32(dr["TotQty"]) == Convert.ToInt32(dr["ExecQty"]))//判断是否應領數與已領數相同
                        {
                            // A 2112 row marks its medication item only when TotQty equals
                            // ExecQty, for example 2 of 2. With 1 of 2, no update is made in this
                            // call.
                            accMedItemd.UpdateMedItem(drInpAcnt, Convert.ToInt32(drInpAcnt["AcntSeq"].ToString()));
                        }
                        //1370指定藥計價 都是TPN所以計價
                        if (drInpAcnt["MedType"].ToString().Trim() == "1370" && drInpAcnt["PriceType"].ToString().Trim() != "3")
                        {
                            // KABI, KABIP and CLIN17 get neither a band charge nor 05220.
                            if (drInpAcnt["ItemCode"].ToString().Trim() != "KABI" && drInpAcnt["ItemCode"].ToString().Trim() != "KABIP" && drInpAcnt["ItemCode"].ToString().Trim() != "CLIN17")
                            {
                                // Same bands as the zone run: 250 gives HD26011, 500 gives
                                // HD26012, and 1001 gives HD26014.
                                if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 250)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26011");//不加價
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 250 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 500)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26012");
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 500 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 1000)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26013");
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 1000 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 2000)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26014");
                                }
                                else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 2000)
                                {
                                    dtMprice = accMedItemd.GetMprice("HD26015");
                                }
                                // Prices the band code that was just selected, for this order and
                                // patient.
                                dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                                // 05220 follows the band charge only if GetPriceUseDate returns 0
                                // for it on the drug's UseDate.
                                if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05220") == 0)
                                {   //表示沒有計價,判断是否必須自費
                                    dtMprice = accMedItemd.GetMprice("05220");//全靜脈營養液輸液管理費
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    DataRow drInpAcnt1 = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                    iReturn = accMedItemd.InsertInpAcnt(drInpAcnt1);
                                }
                            }
                        }
                        // Same 1362 gate as the zone run: the unit list, DrugType -1000, and
                        // PriceType other than 3.
                        if (drInpAcnt["MedType"].ToString().Trim() == "1362" && (drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "vial" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "pack" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "amp" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "bot" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "mg") && Convert.ToInt32(drInpAcnt["DrugType"]) == -1000 && drInpAcnt["PriceType"].ToString().Trim() != "3")
                        {
                            // A 05221 row is inserted when GetPriceUseDate finds none on this
                            // UseDate.
                            if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05221") == 0)
                            {   //表示沒有計價,判断是否必須自費
                                dtMprice = accMedItemd.GetMprice("05221");//vial加價
                                dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                            }
                            else if (accMedItemd.GetPriceIsSelf(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05221") != "N" && drInpAcnt["IsSelf"].ToString().Trim() == "N")
                            {   //表示有計價記錄,而且加價必須自費
                                // Here a recorded 05221 can be turned into a self-pay update when
                                // GetPriceIsSelf is not "N" and the drug row's IsSelf is "N".
                                dtMprice = accMedItemd.GetMprice("05221");
                                dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                dMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim());
                                // For example, Amt 300 with AddRate 50 gives dMoney 300 and
                                // dSelfMoney 150.
                                dSelfMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(drInpAcnt["AddRate"].ToString().Trim()) / 100;
                                int i = accMedItemd.UpdateInpAcntIsSelf(dtPtinp.Rows[0], dMoney, dSelfMoney, Convert.ToDateTime(drInpAcnt["UseDate"]), "05221");
                            }

                            // Keep time is summed the same way as in the zone run: by visit, by
                            // the culture-formatted TreatTime date, and by WayNo.
                            DataTable udtKeepTime = accMedItemd.GetKeepTime(dr["VisitNo"].ToString().Trim(), Convert.ToDateTime(dr["TreatTime"]).ToShortDateString().Trim(), dr["WayNo"].ToString().Trim());
                            int iKeepTime = 0;
                            foreach (DataRow udr in udtKeepTime.Rows)
                            {
                                DataRow ddr = accMedItemd.GetNewKeepTime(udr);
                                iKeepTime = iKeepTime + Convert.ToInt32(ddr["KeepTime"]);
                            }
                            if (iKeepTime != 0)
                            {
                                string sKeepTimeCode = "";
                                // Band edges: 61 gives 37039 (37035 with WayNo 1017), and exactly
                                // 480 gives 37040 (37036 with WayNo 1017).
                                if (dr["WayNo"].ToString().Trim() != "1017")
                                {
                                    if (iKeepTime <= 60)
                                    {//2小時以下
                                        sKeepTimeCode = "37038";
                                    }
                                    else if (iKeepTime > 60 && iKeepTime <= 240)
                                    {//2-4小時
                                        sKeepTimeCode = "37039";
                                    }
                                    else if (iKeepTime > 240 && iKeepTime <= 480)
                                    {//4-8小時
                                        sKeepTimeCode = "37040";
                                    }
                                    else
                                    {//8-24小時
                                        sKeepTimeCode = "37041";
                                    }
                                }
                                else
                                {
                                    if (iKeepTime <= 60)
                                    {//2小時以下
                                        sKeepTimeCode = "37034";
                                    }
                                    else if (iKeepTime > 60 && iKeepTime <= 240)
                                    {//2-4小時
                                        sKeepTimeCode = "37035";
                                    }
                                    else if (iKeepTime > 240 && iKeepTime <= 480)
                                    {//4-8小時
                                        sKeepTimeCode = "37036";
                                    }
                                    else
                                    {//8-24小時
                                        sKeepTimeCode = "37037";
                                    }
                                }
                                //化療藥物注射  37038-37041
                                int iChemCount = accMedItemd.GetNewSumChemItem(sZone, dr["VisitNo"].ToString().Trim(), Convert.ToDateTime(drInpAcnt["UseDate"]));
                                // iChemCountB counts 37033B on the same date. Together with
                                // iChemCount from the line above, it gates the keep-time insert.
                                int iChemCountB = accMedItemd.GetNewSumChemItem(sZone, dr["VisitNo"].ToString().Trim(), Convert.ToDateTime(drInpAcnt["UseDate"]), "37033B");
                                //化療藥物靜脈輸液(含嗎啡類藥物)加價 37034-37037
                                if ((accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "37034", "37041") == 0 && iChemCountB == 0) || (iChemCountB > 0 && iChemCount >= 2) && accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "37034", "37041") == 0)
                                {   //表示沒有計價,判断是否必須自費
                                    // This point is reached when GetPriceUseDate returns 0 for
                                    // 37034–37041 and either iChemCountB is 0, or iChemCountB is
                                    // above 0 with iChemCount at least 2, because && binds tighter
                                    // than ||. For example, iChemCountB 1 with iChemCount 1 goes
                                    // to the self-pay test instead.
                                    dtMprice = accMedItemd.GetMprice(sKeepTimeCode);
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    DataRow drInpAcnt2 = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                    iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                                }
                                else if (accMedItemd.GetPriceIsSelf(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), sKeepTimeCode) != "N" && drInpAcnt["IsSelf"].ToString().Trim() == "N")
                                {   //表示有計價記錄,而且加價必須自費
                                    // The self-pay path reprices the chosen keep-time code and
                                    // updates the existing charge rather than inserting a new one.
                                    dtMprice = accMedItemd.GetMprice(sKeepTimeCode);
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    dMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim());
                                    // Worked: Amt 800 with AddRate 10 gives 80 as the self-pay
                                    // share.
                                    dSelfMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(drInpAcnt["AddRate"].ToString().Trim()) / 100;
                                    int i = accMedItemd.UpdateInpAcntIsSelf(dtPtinp.Rows[0], dMoney, dSelfMoney, Convert.ToDateTime(drInpAcnt["UseDate"]), sKeepTimeCode);
                                }
                            }
                        }
                        #region 處方含生理食水須先給服薬指導單張
                        // The three tests form an else-if chain on the trimmed PriceCode, so a row
                        // adds at most one guidance charge: 8879A or 8879B adds 13012, 8805 adds
                        // 13001C, and the listed codes add 13008.
                        if (drInpAcnt["PriceCode"].ToString().Trim() == "8879A" || drInpAcnt["PriceCode"].ToString().Trim() == "8879B")
                        {
                            // These rows are built by GetOtherMedItemd rather than GetTPNMedItemd,
                            // and are still linked to the drug's AcntSeq.
                            dtMprice = accMedItemd.GetMprice("13012");
                            dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                            DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                            iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);

                        }
                        //情況二:處方含 8805/8841/8841-1/8841-3/8841-4/8842/8843/8844/8845/8880/8881 均顯示即可。
                        //則要給服薬指導單張
                        else if (drInpAcnt["PriceCode"].ToString().Trim() == "8805")
                        {
                            dtMprice = accMedItemd.GetMprice("13001C");
                            dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                            DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                            iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                        }
                        else if (drInpAcnt["PriceCode"].ToString().Trim() == "8841" || drInpAcnt["PriceCode"].ToString().Trim() == "8841-1" ||
                                 drInpAcnt["PriceCode"].ToString().Trim() == "8841-3" || drInpAcnt["PriceCode"].ToString().Trim() == "8841-4" ||
                                 drInpAcnt["PriceCode"].ToString().Trim() == "8842" || drInpAcnt["PriceCode"].ToString().Trim() == "8843" ||
                                 drInpAcnt["PriceCode"].ToString().Trim() == "8844" || drInpAcnt["PriceCode"].ToString().Trim() == "8845" ||
                                 drInpAcnt["PriceCode"].ToString().Trim() == "8880" || drInpAcnt["PriceCode"].ToString().Trim() == "8881")
                        {
                            dtMprice = accMedItemd.GetMprice("13008");
                            dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                            DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                            iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                        }
                        #endregion
                        //特管材料
                        if (drInpAcnt["PriceType"].ToString().Trim() == "3" || drInpAcnt["PriceCode"].ToString().Trim() == "0803051" || drInpAcnt["PriceCode"].ToString().Trim() == "1300657" || drInpAcnt["PriceCode"].ToString().Trim() == "1300658" || drInpAcnt["PriceCode"].ToString().Trim() == "1300659" || drInpAcnt["PriceCode"].ToString().Trim() == "1300660" || drInpAcnt["PriceCode"].ToString().Trim() == "1300661" || drInpAcnt["PriceCode"].ToString().Trim() == "1300662" || drInpAcnt["PriceCode"].ToString().Trim() == "1300663" || drInpAcnt["PriceCode"].ToString().Trim() == "1300664" || drInpAcnt["PriceCode"].ToString().Trim() == "1300665" || drInpAcnt["PriceCode"].ToString().Trim() == "1300666" || drInpAcnt["PriceCode"].ToString().Trim() == "1300667" || drInpAcnt["PriceCode"].ToString().Trim() == "1300668")
                        {
                            // GetSpreadCode receives the current dtDprice row. That is the order's
                            // own detail only if no branch above replaced it, so reordering or
                            // adding branches above changes what is passed here.
                            dtSpreadCode = accMedItemd.GetSpreadCode(dtDprice.Rows[0]);
                            // Each returned code is priced and inserted as its own linked row; an
                            // empty result adds nothing.
                            foreach (DataRow drSpreadCode in dtSpreadCode.Rows)
                            {
                                dtMprice = accMedItemd.GetMprice(drSpreadCode["PriceCode"].ToString().Trim());
                                dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                            }
                        }
                    }
                }
                #endregion

                #region 衛材
                // After all ten passes, MedAddCount, SpceiallyCare and then TreatRecord charging
                // run in that order for this chart and visit. Their results are not checked.
                MedAddCountController macc = new MedAddCountController();
                macc.TransferMedAddCount(OdbcIPDDB, sZone, ChartNo, VisitNo);
                #endregion
                #region 特殊材料
                SpceiallyCareController spcc = new SpceiallyCareController();
                spcc.TransferSpceiallyCare(OdbcIPDDB, sZone, ChartNo, VisitNo);
                #endregion
                #region 處置&治療
                TreatRecordController trec = new TreatRecordController();
                trec.TransferTreatRecord(OdbcIPDDB, sZone, ChartNo, VisitNo);
                #endregion

                #region 更新住院總醫療費用
                try
                {
                    // Only this visit's inpatient rows are refreshed, and each gets both the
                    // GetHlTotAmt total and the DRG pay point.
                    DataTable dtInpatient = accMedItemd.GetNewInPatient(sZone, VisitNo);
                    foreach (DataRow drInpatient in dtInpatient.Rows)
                    {
                        try
                        {
                            dtPtinp = accMedItemd.GetPtinp(drInpatient);
                            double dTotNhiAmt = accMedItemd.GetHlTotAmt(dtPtinp.Rows[0]);
                            iReturn = accMedItemd.UpdateInPatientNhiAmt(drInpatient["VisitNo"], dTotNhiAmt);
                            DrgEncodeController dec = new DrgEncodeController(drInpatient["VisitNo"].ToString());
                            // The same rounding of the total to an int applies as in the zone run.
                            dec.UpdatePayPoint(Convert.ToInt32(dTotNhiAmt));
                        }
                        catch (Exception E)
                        {
                            ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
                        }
                    }
                }
                catch (Exception E)
                {
                    ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
                }
                #endregion
                // true means every step ran without an uncaught exception. The results of
                // individual inserts are not reflected in it.
                return true;

            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
                // Any uncaught failure in charging, including in the peer controllers, comes back
                // as false after logging.
                return false;
            }
        }
        /// <summary>
        /// 取消計價/刪除清單
        /// </summary>
        public bool TransferCencelAccount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                Account delAcc = new Account(OdbcIPDDB);
                // The whole cancellation is delegated to Account, and its bool is returned
                // unchanged.
                return delAcc.TransferCencelAccount(sZone, ChartNo, VisitNo);
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
                return false;
            }
        }
        /// <summary>
        /// 病人出院計費
        /// </summary>
        public bool TransferOutAccount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                #region 衛材取消
                // The order here is MedAddCount, then SpceiallyCare, then the TreatRecord
                // discharge step, and finally Account. The first three results are ignored; only
                // Account's return decides the result.
                MedAddCount med = new MedAddCount(OdbcIPDDB);
                med.TransferOutMedAddCount(OdbcIPDDB, sZone, ChartNo, VisitNo);
                #endregion
                #region 特殊&治療
                SpceiallyCare spc = new SpceiallyCare(OdbcIPDDB);
                spc.TransferOutSpceiallyCare(OdbcIPDDB, sZone, ChartNo, VisitNo);
                TreatRecordController trec = new TreatRecordController();
                trec.TransferOutTreatRecord(OdbcIPDDB, sZone, ChartNo, VisitNo);
                #endregion
                Account transAcc = new Account(OdbcIPDDB);
                // The flag "N" here, and "Y" in TransferOutAccountForOutPt, is the only difference
                // between the two Account calls.
                return transAcc.TransferOutAccount(sZone, ChartNo, VisitNo, "N");
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
                return false;
            }
        }
        /// <summary>
        /// This overload with CkinDate calls only the Account step and returns its string. The
        /// value "-1" marks a caught exception.
        /// </summary>
        public string TransferOutAccount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo, DateTime CkinDate)
        {
            try
            {
                Account transAcc = new Account(OdbcIPDDB);
                return transAcc.TransferOutAccount(sZone, ChartNo, VisitNo, CkinDate);
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
                return "-1";
            }
        }
        /// <summary>
        ///     取消計價/刪除清單
        /// </summary>
        /// <param name="OdbcIPDDB">資料來源</param>
        /// <param name="sZone">院區</param>
        /// <param name="ChartNo">病歷號</param>
        /// <param name="VisitNo">住院號</param>
        /// <param name="ItemCode">藥碼</param>
        /// <param name="AccountNo">費用序號</param>
        public bool TransferCencelAccount(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo, string ItemCode, int AccountNo)
        {
            try
            {
                // Ten codes, each compared with the first five characters of ItemCode.
                string[] Druglst = { "57027", "57019", "57003", "47037", "47038", "47041", "47070", "53031" ,"57017", "57021"};
                string sSpceially = "N";
                for (int i = 0; i < Druglst.Length; i++)
                {
                    // iLen caps the prefix at five characters so Substring never runs past a
                    // shorter code: "4703" compares all four characters, while "47037X" compares
                    // "47037".
                    int iLen = 0;
                    if (ItemCode.Length < 5)
                    {
                        iLen = ItemCode.Length;
                    }
                    else
                    {
                        iLen = 5;
                    }
                    // The prefix is trimmed after it is cut, so " 5702" compares as "5702" and
                    // matches nothing. The loop does not stop at a match, and once sSpceially is
                    // "Y" it stays "Y".
                    if (ItemCode.Substring(0, iLen).Trim() == Druglst[i])//放軟管藥品
                    {
                        sSpceially = "Y";
                    }
                }
                // A null ItemCode throws at ItemCode.Length and returns false through the catch.
                // An empty ItemCode matches nothing and goes to Account.
                if (sSpceially == "N")
                {
                    Account delAcc = new Account(OdbcIPDDB);
                    // Unlisted codes cancel through Account, which receives both ItemCode and
                    // AccountNo.
                    return delAcc.TransferCencelAccount(sZone, ChartNo, VisitNo, ItemCode, AccountNo);
                }
                else
                {   //軟管 57027 57019 57003 47037 47038 47041 47070 53031
                    SpceiallyCare spc = new SpceiallyCare(OdbcIPDDB);
                    // Listed codes cancel through SpceiallyCare by AccountNo alone; ItemCode is
                    // not passed on.
                    return spc.TransferCencelSpceiallyCare(OdbcIPDDB, sZone, ChartNo, VisitNo, AccountNo);
                }
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "CencelAccountController");
                return false;
            }
        }
        /// <summary>
        /// Outpatient variant: it always goes through TransferCencelAccountForPA and does no prefix
        /// check.
        /// </summary>
        public bool TransferCencelAccountForOutPt(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo, string ItemCode, int AccountNo)
        {
            try
            {
                Account delAcc = new Account(OdbcIPDDB);
                return delAcc.TransferCencelAccountForPA(sZone, ChartNo, VisitNo, ItemCode, AccountNo);
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "CencelAccountController--ForOutPt");
                return false;
            }
        }
        /// <summary>
        /// Outpatient discharge: only the Account step runs, with flag "Y", and MedAddCount,
        /// SpceiallyCare and TreatRecord are not called.
        /// </summary>
        public bool TransferOutAccountForOutPt(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                Account transAcc = new Account(OdbcIPDDB);
                return transAcc.TransferOutAccount(sZone, ChartNo, VisitNo, "Y");
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController--ForOutPt");
                return false;
            }
        }
        /// <summary>
        ///     取消計價/刪除清單
        /// </summary>
        /// <param name="OdbcIPDDB">資料來源</param>
        /// <param name="sZone">院區</param>
        /// <param name="ChartNo">病歷號</param>
        /// <param name="VisitNo">住院號</param>
        /// <param name="TreatNo">處置序號</param>
        /// <param name="AccountNo">費用序號</param>
        public bool TransferCencelTreatRecord(string OdbcIPDDB, string sZone, string ChartNo, string VisitNo, int TreatNo, int AccountNo)
        {
            try
            {
                // Cancels a single treatment record by TreatNo and AccountNo. TreatRecord receives
                // OdbcIPDDB both in its constructor and as an argument.
                TreatRecord reTreat = new TreatRecord(OdbcIPDDB);
                return reTreat.TransferCencelTreatRecord(OdbcIPDDB, sZone, ChartNo, VisitNo, TreatNo, AccountNo);
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "TreatRecordController");
                return false;
            }
        }
        /// <summary>
        ///     自動更新費用總額
        /// </summary>
        public void HlAmtAccount(string OdbcIPDDB, string sZone)
        {
            // Refreshes stored totals only; unlike the charging runs, it does not call
            // DrgEncodeController.
            try
            {
                Account accMedItemd = new Account(OdbcIPDDB);
                DataTable dtInpatient = accMedItemd.GetNewInPatient(sZone);
                foreach (DataRow drInpatient in dtInpatient.Rows)
                {
                    try
                    {
                        DataTable dtPtinp = accMedItemd.GetPtinp(drInpatient);
                        // The total is computed from the first patient row and written to the
                        // visit straight away. The result is held in iReturn but not read.
                        int iReturn = accMedItemd.UpdateInPatientNhiAmt(drInpatient["VisitNo"], accMedItemd.GetHlTotAmt(dtPtinp.Rows[0]));
                    }
                    catch (Exception E)
                    {
                        ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
                    }
                }
            }
            catch (Exception E)
            {
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
            }
        }
        /// <summary>
        /// 自動計價
        /// </summary>
        public void TransferAccountAllZone(string OdbcIPDDB, string sZone)
        {
            // Zone-wide run that works visit by visit: for each visit it does the medication
            // passes and then the peer controllers, and once every visit is done it updates the
            // totals.
            try
            {
                DataTable dtPtinp = null;
                DataTable dtMprice = null;
                DataTable dtDprice = null;
                DataTable dtSpreadCode = null;
                int iReturn = 0;
                Account accMedItemd = new Account(OdbcIPDDB);

                // Visits come from GetNewInPatient(sZone). Every later step for a visit uses that
                // row's ChartNo and VisitNo.
                DataTable dtBasePtinp = accMedItemd.GetNewInPatient(sZone);
                foreach (DataRow drBasePtinp in dtBasePtinp.Rows)
                {
                    #region 藥及注射劑
                    // For each visit, ten passes run with j from 1 to 10, as in the per-visit
                    // overload.
                    for (int j = 1; j <= 10; j++)
                    {
                        DataTable dtMedItemd = accMedItemd.GetNewMedItemd(sZone, drBasePtinp["VisitNo"].ToString(), j);
                        foreach (DataRow dr in dtMedItemd.Rows)
                        {
                            // Per-row catch: any exception in a row, including Rows[0] on an empty
                            // lookup result, is logged and the next row follows.
                            try
                            {
                                dtPtinp = accMedItemd.GetPtinp(dr);
                                dtMprice = accMedItemd.GetMprice(dr);
                                dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                DataRow drInpAcnt = accMedItemd.GetOldMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0]);
                                // In this run drInpAcnt is inserted before any MedType test, so
                                // 2112 and PriceType 3 rows are inserted here too.
                                if (accMedItemd.InsertInpAcnt(drInpAcnt) > 0)//藥專用
                                {
                                    accMedItemd.UpdateMedItem(drInpAcnt, Convert.ToInt32(drInpAcnt["AcntSeq"].ToString()));
                                }
                                //2112血液製品計價
                                if (dr["MedType"].ToString().Trim() == "2112" && drInpAcnt["PriceType"].ToString().Trim() != "3")
                                {
                                    // The test above reads MedType from the source row dr, while
                                    // the later branches read it from drInpAcnt.
                                    DataRow drBloodInpAcnt = null;
                                    int iRedReturn = 0;
                                    // This is read from the order's own detail, before dtDprice is
                                    // replaced by the 93020 lookup.
                                    string sHlPriceCode = dtDprice.Rows[0]["hlpricecode"].ToString().Trim();
                                    // This run adds 93020, the "-1" code and 535. No separate base
                                    // row is built through GetBloodAcnt because the order row was
                                    // already inserted above.
                                    dtMprice = accMedItemd.GetMprice("93020");
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    if (sHlPriceCode == "93004C" || sHlPriceCode == "93005C" || sHlPriceCode == "93006C")
                                    {   //生技費用
                                        drBloodInpAcnt = accMedItemd.GetBloodAcnt(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString(), "Y");
                                    }
                                    else
                                    {   //一般血品處理費(93020) 
                                        drBloodInpAcnt = accMedItemd.GetBloodAcnt(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString(), "N");
                                    }
                                    iRedReturn = accMedItemd.InsertInpAcnt(drBloodInpAcnt);
                                    //血品交叉比對/輸注費
                                    dtMprice = accMedItemd.GetMprice(drInpAcnt["PriceCode"].ToString().ToLowerInvariant().Trim() + "-1");
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    drBloodInpAcnt = accMedItemd.GetBloodAcnt(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString(), "N");
                                    iRedReturn = accMedItemd.InsertInpAcnt(drBloodInpAcnt);
                                    //血品加價 535
                                    if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "535") == 0)
                                    {   //表示沒有計價記錄,判断是否必須自費
                                        dtMprice = accMedItemd.GetMprice("535");
                                        dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                        DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                        iRedReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                                    }
                                }
                                // The 1370 band and 05220 logic matches the other two runs.
                                if (drInpAcnt["MedType"].ToString().Trim() == "1370" && drInpAcnt["PriceType"].ToString().Trim() != "3")
                                {
                                    if (drInpAcnt["ItemCode"].ToString().Trim() != "KABI" && drInpAcnt["ItemCode"].ToString().Trim() != "KABIP" && drInpAcnt["ItemCode"].ToString().Trim() != "CLIN17")
                                    {
                                        // Band edges: 2000 gives HD26014, and 2001 gives HD26015.
                                        if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 250)
                                        {
                                            dtMprice = accMedItemd.GetMprice("HD26011");//不加價
                                        }
                                        else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 250 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 500)
                                        {
                                            dtMprice = accMedItemd.GetMprice("HD26012");
                                        }
                                        else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 500 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 1000)
                                        {
                                            dtMprice = accMedItemd.GetMprice("HD26013");
                                        }
                                        else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 1000 && Convert.ToInt32(drInpAcnt["TQty"].ToString()) <= 2000)
                                        {
                                            dtMprice = accMedItemd.GetMprice("HD26014");
                                        }
                                        else if (Convert.ToInt32(drInpAcnt["TQty"].ToString()) > 2000)
                                        {
                                            dtMprice = accMedItemd.GetMprice("HD26015");
                                        }
                                        dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                        DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                        iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                                        if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05220") == 0)
                                        {   //表示沒有計價,判断是否必須自費
                                            dtMprice = accMedItemd.GetMprice("05220");//全靜脈營養液輸液管理費
                                            dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                            DataRow drInpAcnt1 = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                            iReturn = accMedItemd.InsertInpAcnt(drInpAcnt1);
                                        }
                                    }
                                }
                                //化療藥物加價
                                if (drInpAcnt["MedType"].ToString().Trim() == "1362" && drInpAcnt["PriceType"].ToString().Trim() != "3" && (drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "vial" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "pack" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "amp" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "bot" || drInpAcnt["DoseUnit"].ToString().ToLowerInvariant().Trim() == "mg") && Convert.ToInt32(drInpAcnt["DrugType"]) == -1000)
                                {
                                    // The 05221 insert-or-self-pay logic matches the per-visit
                                    // run.
                                    if (accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05221") == 0)
                                    {   //表示沒有計價,判断是否必須自費
                                        dtMprice = accMedItemd.GetMprice("05221");//vial加價
                                        dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                        DataRow drTPNInpAcnt = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                        iReturn = accMedItemd.InsertInpAcnt(drTPNInpAcnt);
                                    }
                                    else if (accMedItemd.GetPriceIsSelf(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "05221") != "N" && drInpAcnt["IsSelf"].ToString().Trim() == "N")
                                    {   //表示有計價記錄,而且加價必須自費
                                        dtMprice = accMedItemd.GetMprice("05221");
                                        dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                        double dMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim());
                                        double dSelfMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(drInpAcnt["AddRate"].ToString().Trim()) / 100;
                                        int i = accMedItemd.UpdateInpAcntIsSelf(dtPtinp.Rows[0], dMoney, dSelfMoney, Convert.ToDateTime(drInpAcnt["UseDate"]), "05221");
                                    }

                                    // Keep-time lookup by visit, culture-formatted TreatTime date,
                                    // and WayNo, as elsewhere.
                                    DataTable udtKeepTime = accMedItemd.GetKeepTime(dr["VisitNo"].ToString().Trim(), Convert.ToDateTime(dr["TreatTime"]).ToShortDateString().Trim(), dr["WayNo"].ToString().Trim());
                                    int iKeepTime = 0;
                                    foreach (DataRow udr in udtKeepTime.Rows)
                                    {
                                        DataRow ddr = accMedItemd.GetNewKeepTime(udr);
                                        iKeepTime = iKeepTime + Convert.ToInt32(ddr["KeepTime"]);
                                    }
                                    // A zero sum, including no rows, skips every keep-time charge
                                    // for this row.
                                    if (iKeepTime != 0)
                                    {
                                        string sKeepTimeCode = "";
                                        if (dr["WayNo"].ToString().Trim() != "1017")
                                        {
                                            if (iKeepTime <= 60)
                                            {//2小時以下
                                                sKeepTimeCode = "37038";
                                            }
                                            else if (iKeepTime > 60 && iKeepTime <= 240)
                                            {//2-4小時
                                                sKeepTimeCode = "37039";
                                            }
                                            else if (iKeepTime > 240 && iKeepTime <= 480)
                                            {//4-8小時
                                                sKeepTimeCode = "37040";
                                            }
                                            else
                                            {//8-24小時
                                                sKeepTimeCode = "37041";
                                            }
                                        }
                                        else
                                        {
                                            if (iKeepTime <= 60)
                                            {//2小時以下
                                                sKeepTimeCode = "37034";
                                            }
                                            else if (iKeepTime > 60 && iKeepTime <= 240)
                                            {//2-4小時
                                                sKeepTimeCode = "37035";
                                            }
                                            else if (iKeepTime > 240 && iKeepTime <= 480)
                                            {//4-8小時
                                                sKeepTimeCode = "37036";
                                            }
                                            else
                                            {//8-24小時
                                                sKeepTimeCode = "37037";
                                            }
                                        }
                                        //化療藥物注射  37038-37041
                                        int iChemCount = accMedItemd.GetNewSumChemItem(sZone, drBasePtinp["VisitNo"].ToString(), Convert.ToDateTime(drInpAcnt["UseDate"]));
                                        // Both counts use the base visit's VisitNo from
                                        // drBasePtinp rather than dr, and 37033B is counted
                                        // separately.
                                        int iChemCountB = accMedItemd.GetNewSumChemItem(sZone, drBasePtinp["VisitNo"].ToString(), Convert.ToDateTime(drInpAcnt["UseDate"]), "37033B");
                                        //化療藥物靜脈輸液(含嗎啡類藥物)加價 37034-37037
                                        if ((accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "37034", "37041") == 0 && iChemCountB == 0) || (iChemCountB > 0 && iChemCount >= 2) && accMedItemd.GetPriceUseDate(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), "37034", "37041") == 0)
                                        {   //表示沒有計價,判断是否必須自費
                                            // The same precedence applies as in the per-visit run:
                                            // there must be no charge in 37034–37041 on this date,
                                            // and either no 37033B count or an iChemCount of at
                                            // least 2.
                                            dtMprice = accMedItemd.GetMprice(sKeepTimeCode);
                                            dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                            DataRow drInpAcnt2 = accMedItemd.GetTPNMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                            iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                                        }
                                        else if (accMedItemd.GetPriceIsSelf(dtPtinp.Rows[0], Convert.ToDateTime(drInpAcnt["UseDate"]), sKeepTimeCode) != "N" && drInpAcnt["IsSelf"].ToString().Trim() == "N")
                                        {   //表示有計價記錄,而且加價必須自費
                                            dtMprice = accMedItemd.GetMprice(sKeepTimeCode);
                                            dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                            double Money = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim());
                                            double SelfMoney = Convert.ToDouble(dtDprice.Rows[0]["Amt"].ToString().Trim()) * Convert.ToDouble(drInpAcnt["AddRate"].ToString().Trim()) / 100;
                                            int i = accMedItemd.UpdateInpAcntIsSelf(dtPtinp.Rows[0], Money, SelfMoney, Convert.ToDateTime(drInpAcnt["UseDate"]), sKeepTimeCode);
                                        }
                                    }
                                }
                                #region 處方含生理食水須先給服薬指導單張
                                // Only one guidance charge per row, chosen by the same else-if
                                // chain on PriceCode.
                                if (drInpAcnt["PriceCode"].ToString().Trim() == "8879A" || drInpAcnt["PriceCode"].ToString().Trim() == "8879B")
                                {
                                    dtMprice = accMedItemd.GetMprice("13012");
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                    iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);

                                }
                                //情況二:處方含 8805/8841/8841-1/8841-3/8841-4/8842/8843/8844/8845/8880/8881 均顯示即可。
                                //則要給服薬指導單張
                                else if (drInpAcnt["PriceCode"].ToString().Trim() == "8805")
                                {
                                    dtMprice = accMedItemd.GetMprice("13001C");
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                    iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                                }
                                else if (drInpAcnt["PriceCode"].ToString().Trim() == "8841" || drInpAcnt["PriceCode"].ToString().Trim() == "8841-1" ||
                                         drInpAcnt["PriceCode"].ToString().Trim() == "8841-3" || drInpAcnt["PriceCode"].ToString().Trim() == "8841-4" ||
                                         drInpAcnt["PriceCode"].ToString().Trim() == "8842" || drInpAcnt["PriceCode"].ToString().Trim() == "8843" ||
                                         drInpAcnt["PriceCode"].ToString().Trim() == "8844" || drInpAcnt["PriceCode"].ToString().Trim() == "8845" ||
                                         drInpAcnt["PriceCode"].ToString().Trim() == "8880" || drInpAcnt["PriceCode"].ToString().Trim() == "8881")
                                {
                                    dtMprice = accMedItemd.GetMprice("13008");
                                    dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                    DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                    iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                                }
                                #endregion
                                //特管材料
                                if (drInpAcnt["PriceType"].ToString().Trim() == "3" || drInpAcnt["PriceCode"].ToString().Trim() == "0803051" || drInpAcnt["PriceCode"].ToString().Trim() == "1300657" || drInpAcnt["PriceCode"].ToString().Trim() == "1300658" || drInpAcnt["PriceCode"].ToString().Trim() == "1300659" || drInpAcnt["PriceCode"].ToString().Trim() == "1300660" || drInpAcnt["PriceCode"].ToString().Trim() == "1300661" || drInpAcnt["PriceCode"].ToString().Trim() == "1300662" || drInpAcnt["PriceCode"].ToString().Trim() == "1300663" || drInpAcnt["PriceCode"].ToString().Trim() == "1300664" || drInpAcnt["PriceCode"].ToString().Trim() == "1300665" || drInpAcnt["PriceCode"].ToString().Trim() == "1300666" || drInpAcnt["PriceCode"].ToString().Trim() == "1300667" || drInpAcnt["PriceCode"].ToString().Trim() == "1300668")
                                {
                                    // As in the per-visit run, this uses whatever dtDprice row was
                                    // fetched last for this order.
                                    dtSpreadCode = accMedItemd.GetSpreadCode(dtDprice.Rows[0]);
                                    foreach (DataRow drSpreadCode in dtSpreadCode.Rows)
                                    {
                                        dtMprice = accMedItemd.GetMprice(drSpreadCode["PriceCode"].ToString().Trim());
                                        dtDprice = accMedItemd.GetDprice(dr, dtMprice.Rows[0], dtPtinp.Rows[0]);
                                        DataRow drInpAcnt2 = accMedItemd.GetOtherMedItemd(dr, dtPtinp.Rows[0], dtMprice.Rows[0], dtDprice.Rows[0], drInpAcnt["AcntSeq"].ToString());
                                        iReturn = accMedItemd.InsertInpAcnt(drInpAcnt2);
                                    }
                                }
                                // Cleared only after a successful row, together with dtSpreadCode.
                                dtPtinp = null;
                                dtMprice = null;
                                dtDprice = null;
                                dtSpreadCode = null;
                            }
                            catch (Exception E)
                            {
                                // The row is logged under AccountController and the next order
                                // follows.
                                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
                            }
                        }
                    }
                    #endregion
                    #region 衛材
                    // These peer controllers run once per visit, after its ten passes. An
                    // exception from them is not caught inside the visit loop; it reaches the
                    // outer catch and ends the run before the totals update.
                    MedAddCountController macc = new MedAddCountController();
                    macc.TransferMedAddCount(OdbcIPDDB, sZone, drBasePtinp["ChartNo"].ToString(), drBasePtinp["VisitNo"].ToString());
                    #endregion
                    #region 特殊材料
                    SpceiallyCareController spcc = new SpceiallyCareController();
                    spcc.TransferSpceiallyCare(OdbcIPDDB, sZone, drBasePtinp["ChartNo"].ToString(), drBasePtinp["VisitNo"].ToString());
                    #endregion
                    #region 處置&治療
                    TreatRecordController trec = new TreatRecordController();
                    trec.TransferTreatRecord(OdbcIPDDB, sZone, drBasePtinp["ChartNo"].ToString(), drBasePtinp["VisitNo"].ToString());
                    #endregion
                }
                #region 更新住院總醫療費用
                try
                {
                    // The inpatient list is queried again after every visit has been charged, and
                    // each visit's total and DRG pay point are refreshed.
                    DataTable dtBaseInpatient = accMedItemd.GetNewInPatient(sZone);
                    foreach (DataRow drInpatient in dtBaseInpatient.Rows)
                    {
                        try
                        {
                            dtPtinp = accMedItemd.GetPtinp(drInpatient);
                            double dTotNhiAmt = accMedItemd.GetHlTotAmt(dtPtinp.Rows[0]);
                            iReturn = accMedItemd.UpdateInPatientNhiAmt(drInpatient["VisitNo"], dTotNhiAmt);
                            DrgEncodeController dec = new DrgEncodeController(drInpatient["VisitNo"].ToString());
                            dec.UpdatePayPoint(Convert.ToInt32(dTotNhiAmt));
                        }
                        catch (Exception E)
                        {
                            ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
                        }
                    }
                }
                catch (Exception E)
                {
                    ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "UpdateInPatientNhiAmt");
                }
                #endregion
            }
            catch (Exception E)
            {
                // This is reached by failures in setup, in the visit query or in a peer
                // controller. The rest of the run is skipped after logging.
                ErrHandler.ErrHandler.WriteLog(E, "ErrHandler", EventLogEntryType.Error, "AccountController");
            }
        }
    }
}
