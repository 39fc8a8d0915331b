using System.CodeDom.Compiler;
using System.ServiceModel;

[ServiceContractAttribute(ConfigurationName = "IHisApplay")]
[GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public interface IHisApplay
{
    [OperationContractAttribute(Action = "http://tempuri.org/IHisApplay/RunService", ReplyAction = "http://tempuri.org/IHisApplay/RunServiceResponse")]
    int RunService(string TradeType, string TradeMsg, ref string TradeOut);
}
