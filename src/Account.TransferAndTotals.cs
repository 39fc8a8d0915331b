/*
 * Reads usage repeat values, executing users and times, stock codes, visit numbers, admission
 * lists, charge totals and drug counts, and writes a visit's NhiAmt, for the posting and rollback
 * routines further down. Every query runs through one of four shared command objects (_Sql,
 * _SqlHealthRecord, _SqlHealthResource, _OdbcIPD), so each method clears and rebuilds the command
 * text before it binds parameters and executes. Most readers swallow any exception and return a
 * fixed fallback (1, 0, -1, "-1", an empty string or a fixed date) instead of throwing, so callers
 * must test for those values. The cancel paths pass each detail row through RollBackMedItemd,
 * carrying the latest total from GetHlTotAmt, and then write that total to InPatient and to
 * DrgEncodeController.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BRARARIO.Common.ErrHandler;

namespace BRARARIO.Common
{
    public partial class Account
    {
        public double GetUsageValue(object UsageNo)
        {
            try
            {
                // The command text is built by appending lines, so without Clear this query would
                // be tacked onto whatever the previous caller left in _Sql.
                _Sql.Command.Clear();
                _Sql.Command.Add("SELECT RepeatValue ");
                _Sql.Command.Add("  FROM MedUsageTime");
                _Sql.Command.Add(" WHERE UsageNo = @UsageNo");
                _Sql.ParamByName("UsageNo").AsString = UsageNo.ToString();
                DataTable _tableTemp = _Sql.ExecuteQuery();
                return Convert.ToDouble(_tableTemp.Rows[0]["RepeatValue"]);
            }
            catch
            {
                return 1;
            }
        }
        /// <summary>
        /// Looks up the executing user first in ExamReportMt and, if that fails for any reason, in
        /// LabReportMt, returning 0 when both fail. A missing row, a NULL, or a blank value
        /// (Convert.ToInt32("") throws FormatException) all count as failure and trigger the next
        /// step.
        /// </summary>
        public int GetExecUser(object OrderNo)
        {
            DataTable _tableTemp;
            try
            {
                _SqlHealthRecord.Command.Clear();
                _SqlHealthRecord.Command.Add("SELECT ExamUser ");
                _SqlHealthRecord.Command.Add("  FROM ExamReportMt");
                _SqlHealthRecord.Command.Add(" WHERE OrderNo = @OrderNo");
                _SqlHealthRecord.ParamByName("OrderNo").AsString = OrderNo.ToString();
                _tableTemp = _SqlHealthRecord.ExecuteQuery();
                return Convert.ToInt32(_tableTemp.Rows[0]["ExamUser"].ToString().Trim());
            }
            catch
             {
                 // Reached for any failure of the first query, not only a missing row, so a
                 // malformed ExamUser also falls through to the lab table.
                 try
                 {
                     _SqlHealthRecord.Command.Clear();
                     _SqlHealthRecord.Command.Add("SELECT LabUser ");
                     _SqlHealthRecord.Command.Add("  FROM LabReportMt");
                     _SqlHealthRecord.Command.Add(" WHERE OrderNo = @OrderNo");
                     _SqlHealthRecord.ParamByName("OrderNo").AsString = OrderNo.ToString();
                     _tableTemp = _SqlHealthRecord.ExecuteQuery();
                     return Convert.ToInt32(_tableTemp.Rows[0]["LabUser"].ToString().Trim());
                 }
                 catch
                 {
                     return 0;
                 }
                 
             
            }
           
        }
        /// <summary>
        /// Same two-step lookup as GetExecUser, for the execution time. ExamReportMt.ExamTime is
        /// tried first, then LabReportMt.LabTime, and a fixed fallback date is returned when both
        /// fail. The value goes through ToString and Convert.ToDateTime, so it is parsed with the
        /// current culture.
        /// </summary>
        public DateTime GetExecTime(object OrderNo)
        {
            DataTable _tableTemp;
            try
            {
                _SqlHealthRecord.Command.Clear();
                _SqlHealthRecord.Command.Add("SELECT ExamTime ");
                _SqlHealthRecord.Command.Add("  FROM ExamReportMt");
                _SqlHealthRecord.Command.Add(" WHERE OrderNo = @OrderNo");
                _SqlHealthRecord.ParamByName("OrderNo").AsString = OrderNo.ToString();
                _tableTemp = _SqlHealthRecord.ExecuteQuery();
                return Convert.ToDateTime(_tableTemp.Rows[0]["ExamTime"].ToString().Trim());
            }
            catch
            {
                try
                {
                    _SqlHealthRecord.Command.Clear();
                    _SqlHealthRecord.Command.Add("SELECT LabTime ");
                    _SqlHealthRecord.Command.Add("  FROM LabReportMt");
                    _SqlHealthRecord.Command.Add(" WHERE OrderNo = @OrderNo");
                    _SqlHealthRecord.ParamByName("OrderNo").AsString = OrderNo.ToString();
                    _tableTemp = _SqlHealthRecord.ExecuteQuery();
                    return Convert.ToDateTime(_tableTemp.Rows[0]["LabTime"].ToString().Trim());
                }
                catch
                {
                    // Returned when neither table gives a parsable time; callers can recognise
                    // this exact value to detect "not found".
                    return Convert.ToDateTime("1912/01/01");
                }
                
            }
        }
          
        /// <summary>
        /// Returns the trimmed StockCode of the ExpenseStock row for a department and zone, or an
        /// empty string. A DepartNo that Convert.ToInt32 cannot convert throws, so it also yields
        /// an empty string rather than an error.
        /// </summary>
        public string GetStockCode(object DepartNo,object Zone)
        {
            try
            {
                _SqlHealthResource.Command.Clear();
                _SqlHealthResource.Command.Add("SELECT StockCode ");
                _SqlHealthResource.Command.Add("  FROM ExpenseStock");
                _SqlHealthResource.Command.Add(" WHERE DepartNo = @DepartNo");
                _SqlHealthResource.Command.Add("   AND Zone = @Zone");
                _SqlHealthResource.ParamByName("DepartNo").AsInteger = Convert.ToInt32(DepartNo);
                _SqlHealthResource.ParamByName("Zone").AsString = Zone.ToString();
                DataTable _tableTemp = _SqlHealthResource.ExecuteQuery();
                return  _tableTemp.Rows[0]["StockCode"].ToString().Trim();
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Finds the VisitNo whose VisitRecord.VisitDate equals CkinDate exactly and whose
        /// InPatient.ChargeStatus is not 'C'. With several matches, the first row returned is used.
        /// With none, the thrown IndexOutOfRangeException becomes "-1", the same value
        /// TransferOutAccount(..., DateTime) checks for.
        /// </summary>
        public string GetVisitNo(string ChartNo, DateTime CkinDate)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("SELECT a.VisitNo VisitNo ");
                _Sql.Command.Add("  FROM VisitRecord a,InPatient b");
                _Sql.Command.Add(" WHERE a.VisitNo= b.VisitNo ");
                _Sql.Command.Add("   AND a.ChartNo = @ChartNo ");
                _Sql.Command.Add("   AND a.VisitDate   = @AdmitTime ");
                _Sql.Command.Add("   AND b.ChargeStatus <>'C' ");
                _Sql.ParamByName("ChartNo").AsString = ChartNo;
                _Sql.ParamByName("AdmitTime").AsDateTime = CkinDate;
                DataTable _tableTemp = _Sql.ExecuteQuery();
                return _tableTemp.Rows[0]["VisitNo"].ToString().Trim();
            }
            catch
            {
                return "-1";
            }
        }
        /// <summary>
        /// Lists the ChartNo, VisitNo, admission time and zone of inpatient visits in one zone,
        /// filtered on the fixed DischargeTime literal and excluding ChartNo 99999999, sorted by
        /// zone and then chart. This method has no catch, so a database error reaches the caller.
        /// </summary>
        public DataTable GetNewInPatient(string sZone)
        {
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT a.ChartNo,");
            _Sql.Command.Add("       a.VisitNo,");
            _Sql.Command.Add("       a.VisitDate  AdmitTime,");
            _Sql.Command.Add("       a.VisitZone");
            _Sql.Command.Add("  FROM VisitRecord a,InPatient b");
            _Sql.Command.Add(" WHERE a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND b.DischargeTime ='2999/12/31' ");
            _Sql.Command.Add("   AND a.ChartNo <> 99999999 ");
            _Sql.Command.Add(" ORDER BY  a.VisitZone,a.ChartNo");
            _Sql.ParamByName("VisitZone").AsString = sZone;
            return _Sql.ExecuteQuery();
        }
        /// <summary>
        /// Single-visit form of the lookup above, with a different filter: it checks ChargeStatus
        /// &lt;&gt; 'C' instead of DischargeTime and has no ChartNo exclusion. The same visit can
        /// therefore appear here and not in the zone list, or the other way round.
        /// </summary>
        public DataTable GetNewInPatient(string sZone, string VisitNo)
        {
            _Sql.Command.Clear();
            _Sql.Command.Add("SELECT a.ChartNo,");
            _Sql.Command.Add("       a.VisitNo,");
            _Sql.Command.Add("       a.VisitDate  AdmitTime,");
            _Sql.Command.Add("       a.VisitZone");
            _Sql.Command.Add("  FROM VisitRecord a,InPatient b");
            _Sql.Command.Add(" WHERE a.VisitZone = @VisitZone");
            _Sql.Command.Add("   AND a.VisitNo =@VisitNo");
            _Sql.Command.Add("   AND b.VisitNo = a.VisitNo");
            _Sql.Command.Add("   AND b.ChargeStatus <>'C' ");
            _Sql.Command.Add(" ORDER BY  a.VisitZone,a.ChartNo");
            _Sql.ParamByName("VisitZone").AsString = sZone;
            _Sql.ParamByName("VisitNo").AsString = VisitNo;
            return _Sql.ExecuteQuery();
        }
        public double GetHlTotAmt(DataRow PtInp)
        {
            try
            {
                _OdbcIPD.Command.Clear();
                _OdbcIPD.Command.Add("SELECT Sum(RealAmt)  TotAmt ");
                _OdbcIPD.Command.Add("  FROM InpAcnt");
                // The ODBC placeholders are positional, so the three ParamByName assignments below
                // are made in the same order as the ? marks.
                _OdbcIPD.Command.Add(" WHERE ChartNo = ?");
                _OdbcIPD.Command.Add("   AND CkinDate = ?");
                _OdbcIPD.Command.Add("   AND DuplicateNo = ? ");
                _OdbcIPD.Command.Add("   AND IsSelf = 'N' ");
                _OdbcIPD.Command.Add("   AND IsCharge = 'Y' ");
                _OdbcIPD.Command.Add("   AND Performer is not null  ");
                _OdbcIPD.Command.Add("   AND Performer <>'' ");
                _OdbcIPD.ParamByName("ChartNo").AsString = PtInp["ChartNo"].ToString().Trim();
                // A missing or unconvertible CkinDate falls back to a fixed date.
                // ToShortDateString formats with the current culture, so the string sent to the
                // database depends on the machine's regional settings.
                _OdbcIPD.ParamByName("CkinDate").AsString = DbConvert.ToDateTime(PtInp["CkinDate"], Convert.ToDateTime("1912/01/01")).ToShortDateString();
                _OdbcIPD.ParamByName("DuplicateNo").AsString = PtInp["DuplicateNo"].ToString().Trim();
                DataTable _tableTemp = _OdbcIPD.ExecuteQuery();
                return Convert.ToDouble(_tableTemp.Rows[0]["TotAmt"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Counts MedItem rows on one treatment day for the visit's orders, restricted to MedType
        /// 1362 orders and to MedCodeSet items of MedType -1000 with the listed dose units. The
        /// code set must have been valid at the order time. COUNT always returns one row, so 0
        /// normally means no match, though the catch also returns 0 on any error.
        /// </summary>
        public int GetNewSumChemItem(string sZone, string VisitNo, DateTime RealTreatDate)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("SELECT count(*) CountQty");
                _Sql.Command.Add("  FROM MedOrder b,MedItem c,MedCodeSet e");
                _Sql.Command.Add(" WHERE b.VisitNo = @VisitNo ");
                _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                _Sql.Command.Add("   AND b.TranCode  >='2'");
                _Sql.Command.Add("   AND b.TranCode  <>'D'");
                _Sql.Command.Add("   AND b.MedType  = 1362 ");
                _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                // convert style 111 drops the time of day, so a treatment at 14:30 compares as
                // that day at 00:00. RealTreatDate must therefore carry no time part, or nothing
                // matches.
                _Sql.Command.Add("   AND cast( convert(char(10),c.TreatTime,111) as datetime) = @TreatDate ");
                _Sql.Command.Add("   AND e.MedType    = -1000 ");
                _Sql.Command.Add("   AND e.DoseUnit  in ('mg','vial','pack','amp','bot') ");
                _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
                _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                _Sql.ParamByName("VisitZone").AsString = sZone;
                _Sql.ParamByName("VisitNo").AsString = VisitNo;
                _Sql.ParamByName("TreatDate").AsDateTime = RealTreatDate;
                DataTable _tableTemp = _Sql.ExecuteQuery();
                return Convert.ToInt32(_tableTemp.Rows[0]["CountQty"].ToString().Trim());
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Same count as above, but the item filter is a single NhiCode instead of the MedType and
        /// dose-unit restrictions, and it covers orders of any MedType.
        /// </summary>
        public int GetNewSumChemItem(string sZone, string VisitNo, DateTime RealTreatDate,string NhiCode)
               {
                   try
                   {
                       _Sql.Command.Clear();
                       _Sql.Command.Add("SELECT count(*) CountQty");
                       _Sql.Command.Add("  FROM MedOrder b,MedItem c,MedCodeSet e");
                       _Sql.Command.Add(" WHERE b.VisitNo = @VisitNo ");
                       _Sql.Command.Add("   AND b.ExpandTime >= '2009/8/4'");
                       _Sql.Command.Add("   AND b.TranCode  >='2'");
                       _Sql.Command.Add("   AND b.TranCode  <>'D'");
                       _Sql.Command.Add("   AND c.OrderNo = b.OrderNo");
                       _Sql.Command.Add("   AND c.TreatStatus in ('Y','O','B') ");
                       _Sql.Command.Add("   AND c.ItemCode <> 'OTHERS' ");
                       _Sql.Command.Add("   AND cast( convert(char(10),c.TreatTime,111) as datetime) = @TreatDate ");
                       _Sql.Command.Add("   AND e.ItemCode    =  c.ItemCode");
                       _Sql.Command.Add("   AND e.NhiCode = @NhiCode ");
                       _Sql.Command.Add("   AND e.EndTime     >= b.OrderTime");
                       _Sql.Command.Add("   AND e.StartTime   <= b.OrderTime");
                       _Sql.ParamByName("VisitZone").AsString = sZone;
                       _Sql.ParamByName("VisitNo").AsString = VisitNo;
                       _Sql.ParamByName("TreatDate").AsDateTime = RealTreatDate;
                       _Sql.ParamByName("NhiCode").AsString = NhiCode;
                       DataTable _tableTemp = _Sql.ExecuteQuery();
                       return Convert.ToInt32(_tableTemp.Rows[0]["CountQty"].ToString().Trim());
                   }
                   catch
                   {
                       return 0;
                   }
               }
        /// <summary>
        /// Writes TotAmt into InPatient.NhiAmt for the visit and returns ExecuteNonQuery's result.
        /// Any exception gives -1, which the cancel methods below do not check.
        /// </summary>
        public int UpdateInPatientNhiAmt(object VisitNo,double TotAmt)
        {
            try
            {
                _Sql.Command.Clear();
                _Sql.Command.Add("UPDATE InPatient");
                _Sql.Command.Add("   SET NhiAmt = @NhiAmt ");
                _Sql.Command.Add(" WHERE VisitNo = @VisitNo");
                _Sql.ParamByName("NhiAmt").AsDouble = TotAmt;
                _Sql.ParamByName("VisitNo").AsString = VisitNo.ToString();
                return _Sql.ExecuteNonQuery();
            }
            catch
            {
                return -1;
            }
           
        }

        /// <summary>
        /// Calls GetCencelNewMedItemd, discards its result, then calls UpdateInPatient with an
        /// empty status. Returns true whenever neither call throws, whatever UpdateInPatient's
        /// result.
        /// </summary>
        public bool TransferCencelAccount(string sZone, string ChartNo, string VisitNo)
        {
            try
            {
                GetCencelNewMedItemd(sZone, VisitNo);
                UpdateInPatient(VisitNo, string.Empty);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool TransferOutAccount(string sZone, string ChartNo, string VisitNo, string IsOut)
        {
            try
            {
                // Posts the visit's discharge rows (take-home drugs among them) as the per-visit
                // run posts its drug rows; the outpatient settlement ("Y") takes its patient row
                // from GetOutPtinp.
                for (int j = 1; j <= 16; j++)
                {
                    // GetNewOutMedItemd is called once for each j from 1 through 16, so one visit
                    // causes 16 queries.
                    foreach (DataRow _medItemd in GetNewOutMedItemd(sZone, VisitNo, j).Rows)
                    {
                        // IsOut "Y" picks the patient row from GetOutPtinp, anything else from
                        // GetPtinp. An empty result makes _ptInp.Rows[0] throw further down, which
                        // aborts the whole loop and returns false.
                        DataTable _ptInp = IsOut == "Y" ? GetOutPtinp(_medItemd) : GetPtinp(_medItemd);
                        DataTable _mprice = GetMprice(_medItemd);
                        // A detail row without a master price or a detail price is skipped
                        // silently instead of failing the run.
                        if (_mprice.Rows.Count == 0)
                            continue;
                        DataTable _dprice = GetDprice(_medItemd, _mprice.Rows[0], _ptInp.Rows[0]);
                        if (_dprice.Rows.Count == 0)
                            continue;
                        DataRow _oldMedItemd = GetOldMedItemd(_medItemd, _ptInp.Rows[0], _mprice.Rows[0], _dprice.Rows[0]);
                        // MedItem is marked with the positive AcntSeq only when the InpAcnt insert
                        // reports at least one row.
                        if (InsertInpAcnt(_oldMedItemd) > 0)
                            UpdateMedItem(_oldMedItemd, Convert.ToInt32(_oldMedItemd["AcntSeq"]));
                    }
                }
                // The method reports success only when the final InPatient update touches at least
                // one row. Earlier inserts in this loop are not undone by a false result here.
                return UpdateInPatient(VisitNo, "C") > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only resolves a visit number: a VisitNo of "-1" is replaced by GetVisitNo's lookup, and
        /// any other value is returned as is. The lookup can itself return "-1" when no matching
        /// visit exists.
        /// </summary>
        public string TransferOutAccount(string sZone, string ChartNo, string VisitNo, DateTime CkinDate)
        {
            try
            {
                if (VisitNo.Equals("-1"))
                    VisitNo = GetVisitNo(ChartNo, CkinDate);
                return VisitNo;
            }
            catch
            {
                return "-1";
            }
        }

        /// <summary>
        /// Rolls back one item of an inpatient account. Rows from GetCencelNewMedItemd are used, or
        /// those of GetCencelNewMedItemd1 when the first returns none. The final total is then
        /// written to InPatient.NhiAmt and to the visit's DrgEncodeController pay point.
        /// </summary>
        public bool TransferCencelAccount(string sZone, string ChartNo, string VisitNo, string ItemCode, int AccountNo)
        {
            try
            {
                double _totAmt = 0;
                DataTable _medItemdTable = GetCencelNewMedItemd(sZone, VisitNo, ItemCode, AccountNo);
                if (_medItemdTable.Rows.Count == 0)
                    _medItemdTable = GetCencelNewMedItemd1(sZone, VisitNo, ItemCode, AccountNo);
                foreach (DataRow _medItemd in _medItemdTable.Rows)
                {
                    DataTable _ptInp = GetPtinp(_medItemd);
                    // _totAmt is threaded through rather than summed. Each rolled-back row
                    // replaces it with a fresh GetHlTotAmt, and skipped rows keep the previous
                    // value. If row A rolls back to 1200 and row B is skipped, 1200 is written;
                    // with no rows, 0 is written.
                    _totAmt = RollBackMedItemd(_medItemd, _ptInp, AccountNo, _totAmt);
                }
                UpdateInPatientNhiAmt(VisitNo, _totAmt);
                DrgEncodeController _drgEncode = new DrgEncodeController(VisitNo);
                _drgEncode.UpdatePayPoint(Convert.ToDecimal(_totAmt));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as the inpatient cancel, except that there is no fallback to
        /// GetCencelNewMedItemd1 and the patient row comes from GetOutPtinp.
        /// </summary>
        public bool TransferCencelAccountForPA(string sZone, string ChartNo, string VisitNo, string ItemCode, int AccountNo)
        {
            try
            {
                double _totAmt = 0;
                DataTable _medItemdTable = GetCencelNewMedItemd(sZone, VisitNo, ItemCode, AccountNo);
                foreach (DataRow _medItemd in _medItemdTable.Rows)
                {
                    DataTable _ptInp = GetOutPtinp(_medItemd);
                    _totAmt = RollBackMedItemd(_medItemd, _ptInp, AccountNo, _totAmt);
                }
                UpdateInPatientNhiAmt(VisitNo, _totAmt);
                DrgEncodeController _drgEncode = new DrgEncodeController(VisitNo);
                _drgEncode.UpdatePayPoint(Convert.ToDecimal(_totAmt));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rolls back one detail row and returns the patient's recomputed total, or the incoming
        /// _totAmt unchanged when GetIsRollBackAcntseq does not return exactly 1. The price lookups
        /// run before that check, so an empty _mprice or _ptInp throws even for a row that would be
        /// skipped, and the caller then returns false.
        /// </summary>
        private double RollBackMedItemd(DataRow _medItemd, DataTable _ptInp, int AccountNo, double _totAmt)
        {
            DataTable _mprice = GetMprice(_medItemd);
            DataTable _dprice = GetDprice(_medItemd, _mprice.Rows[0], _ptInp.Rows[0]);
            if (GetIsRollBackAcntseq(_ptInp.Rows[0], AccountNo) != 1)
                return _totAmt;

            DataRow _oldMedItemd = GetOldMedItemd(_medItemd, _ptInp.Rows[0], _mprice.Rows[0], _dprice.Rows[0]);
            // The sign of AcntSeq is flipped here, so AcntSeq 57 is written to MedItem as -57;
            // TransferOutAccount writes the positive value.
            if (InsertInpAcnt(_oldMedItemd) > 0)
                UpdateMedItem(_oldMedItemd, Convert.ToInt32(_oldMedItemd["AcntSeq"]) * -1);

            // Every existing InpAcnt row that SelectInpAcnt matches for the rolled-back row is
            // rebuilt by GetInpAcnt and inserted again. These insert results are not checked.
            DataTable _inpAcntTable = SelectInpAcnt(_oldMedItemd);
            foreach (DataRow _inpAcntRow in _inpAcntTable.Rows)
            {
                DataRow _inpAcnt = GetInpAcnt(_inpAcntRow);
                InsertInpAcnt(_inpAcnt);
            }

            string _priceType = _oldMedItemd["PriceType"].ToString().Trim();
            string _priceCode = _oldMedItemd["PriceCode"].ToString().Trim();
            // Rows with PriceType "3" or one of the listed price codes also carry spread codes,
            // each needing its own InpAcnt row.
            if (_priceType == "3" || _priceCode == "0803051" ||
                _priceCode == "1300657" || _priceCode == "1300658" || _priceCode == "1300659" ||
                _priceCode == "1300660" || _priceCode == "1300661" || _priceCode == "1300662" ||
                _priceCode == "1300663" || _priceCode == "1300664" || _priceCode == "1300665" ||
                _priceCode == "1300666" || _priceCode == "1300667" || _priceCode == "1300668")
            {
                DataTable _spreadCode = GetSpreadCode(_dprice.Rows[0]);
                foreach (DataRow _spread in _spreadCode.Rows)
                {
                    // _mprice and _dprice are overwritten for each spread code, and each companion
                    // row is tied to the parent by the parent's AcntSeq.
                    _mprice = GetMprice(_spread["PriceCode"].ToString().Trim());
                    _dprice = GetDprice(_medItemd, _mprice.Rows[0], _ptInp.Rows[0]);
                    DataRow _otherMedItemd = GetOtherMedItemd(_medItemd, _ptInp.Rows[0], _mprice.Rows[0], _dprice.Rows[0], _oldMedItemd["AcntSeq"].ToString());
                    if (InsertInpAcnt(_otherMedItemd) > 0)
                        UpdateMedItem(_otherMedItemd, Convert.ToInt32(_otherMedItemd["AcntSeq"]) * -1);
                }
            }
            // The total is re-read from InpAcnt after all inserts, so it already includes the rows
            // added above.
            return GetHlTotAmt(_ptInp.Rows[0]);
        }
    }
}
