using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using BRARARIO.Common;
using log4net.Appender;
using Xunit;

namespace BRARARIO.Common.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);
    }

    // A service of a calling program: deriving from ALogError is all it does for error handling.
    public class EchoService : ALogError, IEchoService
    {
        public string Echo(string text)
        {
            throw new InvalidOperationException("echo failed for " + text);
        }
    }

    // J18: the global WCF error handler of services deriving from ALogError.
    public class WcfFaultTests
    {
        [Fact]
        public void ALogErrorServiceGetsOneHandlerOnEveryChannelDispatcher()
        {
            ServiceHost host = new ServiceHost(typeof(EchoService));
            host.AddServiceEndpoint(typeof(IEchoService), new BasicHttpBinding(), "http://127.0.0.1:17792/Echo");
            host.AddServiceEndpoint(typeof(IEchoService), new BasicHttpBinding(), "http://127.0.0.1:17793/Echo");
            // Mono does not apply service-behaviour attributes of the service type itself; add them as .NET does.
            foreach (IServiceBehavior behavior in typeof(EchoService).GetCustomAttributes(typeof(IServiceBehavior), true))
            {
                host.Description.Behaviors.Add(behavior);
            }
            host.Open();
            try
            {
                Assert.Equal(2, host.ChannelDispatchers.Count);
                IErrorHandler[] handlers = host.ChannelDispatchers.Cast<ChannelDispatcher>().Select(d => Assert.Single(d.ErrorHandlers)).ToArray();
                Assert.IsType<GlobalExceptionHandler>(handlers[0]);
                Assert.Same(handlers[0], handlers[1]);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void HandlerLogsTheStackTraceAndProvidesAFault()
        {
            Exception error = null;
            try
            {
                new EchoService().Echo("ward 3");
            }
            catch (Exception ex)
            {
                error = ex;
            }
            GlobalExceptionHandler handler = new GlobalExceptionHandler();
            Message fault = null;

            Assert.True(handler.HandleError(error));
            handler.ProvideFault(error, MessageVersion.Soap11, ref fault);

            Assert.True(fault.IsFault);
            MemoryAppender memory = (MemoryAppender)log4net.LogManager.GetRepository().GetAppenders().First(a => a.Name == "Memory");
            string logged = memory.GetEvents().Last(e => e.RenderedMessage.StartsWith("echo failed for ward 3")).RenderedMessage;
            Assert.Contains(error.StackTrace, logged);
        }
    }
}
