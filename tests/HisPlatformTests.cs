/*
 * Calls BriviviaHisProxy against the HIS platform service and checks the tables it builds from the
 * replies. GetPtExpenseInfo takes a table of visit numbers and returns one settlement row per
 * visit. GetBriviVia sends a trade type with a dictionary of parameters and returns the parsed
 * DataSet through the static client in _HisApplay. One test breaks that client on purpose to check
 * that later calls still get through.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    // J17: trades with the HIS platform, answered by the stand-in in stubs/HisPlatform.
    public class HisPlatformTests
    {
        /// <summary>
        /// Input table for GetPtExpenseInfo: one VisitNo column, one row per visit.
        /// </summary>
        private static DataTable Visits(params string[] visitNos)
        {
            DataTable table = new DataTable();
            table.Columns.Add("VisitNo");
            foreach (string visitNo in visitNos)
            {
                table.Rows.Add(visitNo);
            }
            return table;
        }

        [Fact]
        public void GetPtExpenseInfoReturnsOneSettlementRowPerVisit()
        {
            DataTable result = BriviviaHisProxy.GetPtExpenseInfo(Visits("20260001", "20260002"), "A01", "Operator");

            // Rows keep the order of the input visits, and the amount comes back as a two-decimal
            // string.
            Assert.Equal("JIESUANJGXX", result.TableName);
            Assert.Equal(2, result.Rows.Count);
            Assert.Equal("20260001", result.Rows[0]["VisitNo"]);
            Assert.Equal("12850.00", result.Rows[0]["JIEGUONR"]);
            Assert.Equal("20260002", result.Rows[1]["VisitNo"]);
            Assert.Equal("3120.50", result.Rows[1]["JIEGUONR"]);
        }

        [Fact]
        public void GetBriviViaReturnsTheDataSetParsedFromTheReply()
        {
            Dictionary<string, string> inParams = new Dictionary<string, string> { { "KESHIDM", "0300" } };

            DataSet ds = BriviviaHisProxy.GetBriviVia(BriviviaHisProxy.TradeType.挂号号源信息, inParams, "A01", "Operator");

            // ERRNO "0" in OUTMSG marks a good reply, and the data rows sit in their own table of
            // the same DataSet.
            Assert.Equal("0", ds.Tables["OUTMSG"].Rows[0]["ERRNO"]);
            DataTable sources = ds.Tables["HAOYUANXX"];
            Assert.Equal(2, sources.Rows.Count);
            Assert.Equal("H02", sources.Rows[1]["HAOYUANID"]);
            Assert.Equal("0", sources.Rows[1]["SHENGYUHS"]);
        }

        [Fact]
        public void GetBriviViaReachesThePlatformAgainAfterTheSharedClientBroke()
        {
            Dictionary<string, string> inParams = new Dictionary<string, string> { { "KESHIDM", "0300" } };
            // The first call makes sure the shared client exists before it is broken.
            BriviviaHisProxy.GetBriviVia(BriviviaHisProxy.TradeType.挂号号源信息, inParams, "I22", "Operator");
            // A communication error or timeout leaves the shared client unusable; Mono's WCF does not
            // fault it on such an error, so it is aborted here.
            ((HisApplayClient)typeof(BriviviaHisProxy).GetField("_HisApplay", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Abort();

            // After Abort the proxy must replace the unusable client instead of failing.
            DataSet ds = BriviviaHisProxy.GetBriviVia(BriviviaHisProxy.TradeType.挂号号源信息, inParams, "I22", "Operator");

            Assert.Equal("H02", ds.Tables["HAOYUANXX"].Rows[1]["HAOYUANID"]);
        }

        [Fact]
        public void RepliesWithoutDataGiveNull()
        {
            // The platform replies nothing for this trade, and an error for a visit it does not hold.
            Assert.Null(BriviviaHisProxy.GetBriviVia(BriviviaHisProxy.TradeType.挂号预约, new Dictionary<string, string>(), "A01", "Operator"));
            // A visit the platform does not hold gives null for the whole result, not an empty
            // table.
            Assert.Null(BriviviaHisProxy.GetPtExpenseInfo(Visits("20269999"), "A01", "Operator"));
        }
    }
}
