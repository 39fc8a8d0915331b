using System.ServiceModel;
using System.ServiceModel.Channels;

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "3.0.0.0")]
[System.Diagnostics.DebuggerStepThrough]
public class HisApplayClient : ClientBase<IHisApplay>, IHisApplay
{
    public HisApplayClient()
    {
    }

    public HisApplayClient(string endpointConfigurationName)
        : base(endpointConfigurationName)
    {
    }

    public HisApplayClient(string endpointConfigurationName, string remoteAddress)
        : base(endpointConfigurationName, remoteAddress)
    {
    }

    public HisApplayClient(string endpointConfigurationName, EndpointAddress remoteAddress)
        : base(endpointConfigurationName, remoteAddress)
    {
    }

    public HisApplayClient(Binding binding, EndpointAddress remoteAddress)
        : base(binding, remoteAddress)
    {
    }

    public int RunService(string TradeType, string TradeMsg, ref string TradeOut)
    {
        return Channel.RunService(TradeType, TradeMsg, ref TradeOut);
    }
}
