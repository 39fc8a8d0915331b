// Stand-in for the HIS integration platform: a WCF service (basicHttpBinding, contract IHisApplay)
// that answers RunService from its own data file, HisPlatform.xml. stubs/start.sh runs it as
//   mono HisPlatform.exe <address> <data file>
// For trade "HIS4.<CODE>" it takes the <trade code="CODE"> entry of the data file, reads the request
// element that entry's key names from <CODE_IN>, and replies <CODE_OUT> with an OUTMSG (ERRNO 0) and
// the children of the <reply> whose value matches; an error OUTMSG when none does. A trade code the
// file does not hold gets an empty reply.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;

public class HisPlatform : IHisApplay
{
    private static XElement _Data;

    public int RunService(string TradeType, string TradeMsg, ref string TradeOut)
    {
        string code = TradeType.Substring(TradeType.IndexOf('.') + 1);
        XElement trade = _Data.Elements("trade").FirstOrDefault(t => (string)t.Attribute("code") == code);
        if (trade == null)
        {
            TradeOut = string.Empty;
            return -1;
        }
        XElement request = XDocument.Parse(TradeMsg).Root;
        string key = (string)trade.Attribute("key");
        string value = request.Name == code + "_IN" ? (string)request.Element(key) : null;
        XElement reply = trade.Elements("reply").FirstOrDefault(r => (string)r.Attribute("value") == value);
        XElement outMsg = new XElement("OUTMSG",
            new XElement("ERRNO", reply == null ? -1 : 0),
            new XElement("ERRMSG", reply == null ? "no " + key + " " + value : string.Empty));
        TradeOut = new XElement(code + "_OUT", outMsg, reply == null ? null : reply.Elements()).ToString(SaveOptions.DisableFormatting);
        return reply == null ? -1 : 0;
    }

    public static void Main(string[] args)
    {
        _Data = XElement.Load(args[1]);
        ServiceHost host = new ServiceHost(typeof(HisPlatform));
        host.AddServiceEndpoint(typeof(IHisApplay), new BasicHttpBinding(), args[0]);
        host.Open();
        Console.WriteLine("HIS platform stand-in at " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
