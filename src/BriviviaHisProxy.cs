/*
 * Sends trade requests to a hospital platform service and returns each reply as a DataSet.
 * GetBriviVia maps a TradeType to its trade code, builds the request XML with CreateInParams,
 * calls the shared static HisApplayClient through RunService under the name MsgHead plus the code,
 * and parses the reply with XmlToDataSet. Any exception along that path is rethrown as one plain
 * Exception carrying the inner message and stack trace. GetPtExpenseInfo repeats the 住院费用信息 trade
 * once per input row and gathers the JIESUANJGXX tables of the replies into one result table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;
using System.IO;

namespace BRARARIO.Common
{
    /// <summary>
    /// 平台代理类
    /// </summary>
    public class BriviviaHisProxy
    {
        /// <summary>
        /// 平台地址
        /// </summary>
        private static HisApplayClient _HisApplay;
        /// <summary>
        /// Created on first access and reused for every later call, with the address named by the
        /// appSettings key HisPlatformAddress, or the fixed platform address when the key is absent.
        /// A client left faulted or closed by a failed call is aborted and replaced by a new one.
        /// </summary>
        private static HisApplayClient HisApplay
        {
            get
            {
                if (_HisApplay == null || _HisApplay.State == System.ServiceModel.CommunicationState.Faulted || _HisApplay.State == System.ServiceModel.CommunicationState.Closed)
                {
                    // Abort is used for the old client because calling Close on a faulted WCF
                    // channel throws, while Abort tears it down locally.
                    if (_HisApplay != null) _HisApplay.Abort();
                    System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(System.Configuration.ConfigurationManager.AppSettings["HisPlatformAddress"] ?? "http://203.0.113.10:7790/HisPlatform.svc?wsdl");
                    _HisApplay = new HisApplayClient(ConfigBinding.BasicHttpBinding, endpointAddress);
                }
                return _HisApplay;
            }
        }

        /// <summary>
        /// Each member needs a case in GetTradeTypeName; without one its code is an empty string,
        /// so the service is called with MsgHead alone and the request root is named just _IN.
        /// </summary>
        public enum TradeType
        {
            住院费用明细,
            住院费用信息,
            挂号号源信息,
            挂号预约,
            挂号病人信息查询,
            住院预约,
            挂号预约记录查询
        }
        /// <summary>
        /// V3消息前缀
        /// </summary>
        private static string MsgHead = "HIS4.";
        /// <summary>
        /// 获取全称交易方法
        /// </summary>
        /// <param name="tradeType"></param>
        /// <returns></returns>
        public static string GetTradeTypeName(TradeType tradeType)
        {
            switch (tradeType)
            {
                case TradeType.住院费用明细:
                    return "ZHUYUANFYMX";
                case TradeType.住院费用信息:
                    return "ZHUYUANFYXX";
                case TradeType.挂号号源信息:
                    return "GUAHAOHYXX";
                case TradeType.挂号预约:
                    return "GUAHAOYY";
                case TradeType.挂号病人信息查询:
                    return "GUAHAOBRXXCX";
                case TradeType.住院预约:
                    return "ZHUYUANYY";
                case TradeType.挂号预约记录查询:
                    return "GUAHAOYYJLCX";
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// The service's int result is passed back but GetBriviVia ignores it; the reply XML
        /// arrives only through TradeOut.
        /// </summary>
        private static int RunService(string TradeType, string TradeMsg, ref string TradeOut)
        {
            return HisApplay.RunService(TradeType, TradeMsg, ref TradeOut);
        }

        /// <summary>
        /// 创建入参XML
        /// </summary>
        /// <param name="inParams"></param>
        /// <param name="tradeCode"></param>
        /// <param name="operatorNo"></param>
        /// <param name="operatorName"></param>
        /// <returns></returns>
        private static string CreateInParams(Dictionary<string, string> inParams, string tradeCode, string operatorNo, string operatorName)
        {
            // The request is the declaration, a root named after the trade code plus _IN, a
            // BASEINFO block, then one child per dictionary entry in enumeration order; e.g. code
            // ZHUYUANFYXX and entry BINGRENID=123 give
            // <ZHUYUANFYXX_IN><BASEINFO>…</BASEINFO><BINGRENID>123</BINGRENID></ZHUYUANFYXX_IN>.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = xmlDoc.CreateElement(tradeCode + "_IN");
            xmlDoc.AppendChild(root);
            XmlElement base_Info = xmlDoc.CreateElement("BASEINFO");
            root.AppendChild(base_Info);
            // BASEINFO is set as raw markup, so operatorNo and operatorName go in unescaped and
            // must not hold characters such as < or &, or setting InnerXml throws an XmlException.
            // Each call stamps the local time and a fresh Guid as MessageId.
            base_Info.InnerXml = string.Format(
                                              @"<CAOZUOYDM>{0}</CAOZUOYDM><CAOZUOYXM>{1}</CAOZUOYXM><CAOZUORQ>{2}</CAOZUORQ><XITONGBS>{3}</XITONGBS>
                                              <FENYUANDM>{4}</FENYUANDM><JIGOUDM>{5}</JIGOUDM><JESHOUJGDM>{6}</JESHOUJGDM><ZHONGDUANJBH>{7}</ZHONGDUANJBH>
                                              <ZHONGDUANLSH>{8}</ZHONGDUANLSH><MessageId>{9}</MessageId>",
                                              operatorNo, operatorName, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                              string.Empty, System.Guid.NewGuid().ToString());
            foreach (KeyValuePair<string, string> item in inParams)
            {
                // Keys become element names, so each must be a valid XML name or CreateElement
                // throws; values go through InnerText and are escaped.
                XmlElement xmlChild = xmlDoc.CreateElement(item.Key);
                xmlChild.InnerText = item.Value;
                root.AppendChild(xmlChild);
            }
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// 转换出参
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        private static DataSet XmlToDataSet(string xmlStr)
        {
            // A null or empty reply returns null rather than an empty DataSet, so callers must
            // test for null.
            if (!string.IsNullOrEmpty(xmlStr))
            {
                StringReader sr = null;
                XmlTextReader xmlRead = null;
                try
                {
                    DataSet ds = new DataSet();
                    sr = new StringReader(xmlStr);
                    xmlRead = new XmlTextReader(sr);
                    // With no resolver the reader does not fetch external entities or DTDs named
                    // in the reply.
                    xmlRead.XmlResolver = null;
                    // ReadXml infers tables from the element structure, naming each table after
                    // its element, which is how GetPtExpenseInfo finds JIESUANJGXX.
                    ds.ReadXml(xmlRead);
                    return ds;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (xmlRead != null)
                    {
                        xmlRead.Close();
                        sr.Close();
                        sr.Dispose();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the parsed reply, or null when the reply is empty. Every exception, a failed
        /// parse included, is wrapped in a plain Exception, so callers cannot catch by the original
        /// type.
        /// </summary>
        public static DataSet GetBriviVia(TradeType tradeType, Dictionary<string, string> inParams, string operatorNo, string operatorName)
        {
            try
            {
                string tradeCode = GetTradeTypeName(tradeType);
                string xmlIn = CreateInParams(inParams, tradeCode, operatorNo, operatorName);
                string xmlOut = string.Empty;
                // E.g. 住院费用信息 is sent as HIS4.ZHUYUANFYXX.
                RunService(MsgHead + tradeCode, xmlIn, ref xmlOut);
                DataSet ds = XmlToDataSet(xmlOut);
                return ds;
            }
            catch (Exception ex)
            {
                throw new Exception("访问平台接口发生异常：" + ex.Message + ex.StackTrace);
            }
        }


        #region 特殊业务


        /// <summary>
        /// 获取病人平台费用信息
        /// </summary>
        /// <param name="table"></param>
        /// <param name="EmpNo"></param>
        /// <param name="EmpName"></param>
        /// <returns></returns>
        public static DataTable GetPtExpenseInfo(DataTable table, string EmpNo, string EmpName)
        {
            if (table.Rows == null || table.Rows.Count <= 0) return null;

            DataTable dtResult = null;
            foreach (DataRow dr in table.Rows)
            {
                // Each input row gives one service call: only BINGRENID carries data, from the
                // row's VisitNo, and every other field is sent as an empty element.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("BINGRENID", Convert.ToString(dr["VisitNo"]));
                dict.Add("BINGRENLB", string.Empty);
                dict.Add("BINGRENXZ", string.Empty);
                dict.Add("YIBAOKLX", string.Empty);
                dict.Add("YIBAOKMM", string.Empty);
                dict.Add("YIBAOKXX", string.Empty);
                dict.Add("YIBAOBRXX", string.Empty);
                dict.Add("YILIAOLB", string.Empty);
                dict.Add("JIESUANLB", string.Empty);
                dict.Add("HISBRXX", string.Empty);
                dict.Add("JIAOYANMM", string.Empty);
                DataSet ds = GetBriviVia(TradeType.住院费用信息, dict, EmpNo, EmpName);
                // A row whose reply is empty or has no JIESUANJGXX table adds nothing to the
                // result.
                if (ds != null && ds.Tables.Contains("JIESUANJGXX"))
                {
                    if (dtResult == null)
                    {
                        // The first matching reply's table is copied so the result owns its rows,
                        // and the VisitNo column is added once here; VisitNo is filled on the last
                        // row, which is the reply's only row when the reply holds one.
                        dtResult = ds.Tables["JIESUANJGXX"].Copy();
                        dtResult.Columns.Add("VisitNo");
                        dtResult.Rows[dtResult.Rows.Count - 1]["VisitNo"] = Convert.ToString(dr["VisitNo"]);
                    }
                    else
                    {
                        // With no primary key Merge appends the rows rather than matching them;
                        // VisitNo is again set on the result's last row, so with one-row replies
                        // each result row carries the visit it came from.
                        dtResult.Merge(ds.Tables["JIESUANJGXX"]);
                        dtResult.Rows[dtResult.Rows.Count - 1]["VisitNo"] = Convert.ToString(dr["VisitNo"]);
                    }
                }

            }
            return dtResult;
        }
        #endregion
    }
}
