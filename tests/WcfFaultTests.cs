/*
 * Hosts a service that always throws, on loopback ports over BasicHttpBinding. One test checks
 * that deriving from ALogError puts a single shared GlobalExceptionHandler on every channel
 * dispatcher. The other checks that a client gets a FaultException carrying the exception message,
 * while the error goes to the log4net appender named "Memory". Each test opens its own host and
 * closes it in finally. Both tests listen on port 17792, which works because the assembly setting
 * turns off parallel runs.
 */
using System;
using System.Linq;
using System.ServiceModel;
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
            // The message includes the argument so that a test can find the log entry for its own
            // call.
            throw new InvalidOperationException("echo failed for " + text);
        }
    }

    // J18: the global WCF error handler of services deriving from ALogError.
    public class WcfFaultTests
    {
        // Opens a host of EchoService on the given addresses.
        private static ServiceHost Open(params string[] addresses)
        {
            ServiceHost host = new ServiceHost(typeof(EchoService));
            foreach (string address in addresses)
            {
                host.AddServiceEndpoint(typeof(IEchoService), new BasicHttpBinding(), address);
            }
            // Mono does not apply service-behaviour attributes of the service type itself; add them as .NET does.
            foreach (IServiceBehavior behavior in typeof(EchoService).GetCustomAttributes(typeof(IServiceBehavior), true))
            {
                host.Description.Behaviors.Add(behavior);
            }
            // Opening applies the behaviours and builds one channel dispatcher for each listen
            // address.
            host.Open();
            return host;
        }

        [Fact]
        public void ALogErrorServiceGetsOneHandlerOnEveryChannelDispatcher()
        {
            ServiceHost host = Open("http://127.0.0.1:17792/Echo", "http://127.0.0.1:17793/Echo");
            try
            {
                Assert.Equal(2, host.ChannelDispatchers.Count);
                // Assert.Single fails if a dispatcher has no handler or more than one.
                IErrorHandler[] handlers = host.ChannelDispatchers.Cast<ChannelDispatcher>().Select(d => Assert.Single(d.ErrorHandlers)).ToArray();
                Assert.IsType<GlobalExceptionHandler>(handlers[0]);
                // Both dispatchers hold the very same handler instance.
                Assert.Same(handlers[0], handlers[1]);
            }
            finally
            {
                // Closing in finally frees the port even when an assertion fails.
                host.Close();
            }
        }

        [Fact]
        public void ClientOfAThrowingOperationGetsTheFaultAndTheErrorIsLogged()
        {
            ServiceHost host = Open("http://127.0.0.1:17792/Echo");
            try
            {
                IEchoService client = new ChannelFactory<IEchoService>(new BasicHttpBinding(), "http://127.0.0.1:17792/Echo").CreateChannel();

                FaultException fault = Assert.Throws<FaultException>(() => client.Echo("ward 3"));

                // The reason is the fixed prefix followed by the thrown exception's message.
                Assert.Equal("WCF 服务出错 echo failed for ward 3", fault.Reason.ToString());
                MemoryAppender memory = (MemoryAppender)log4net.LogManager.GetRepository().GetAppenders().First(a => a.Name == "Memory");
                // Taking the last matching event means older entries with the same text cannot be
                // picked up in its place.
                string logged = memory.GetEvents().Last(e => e.RenderedMessage.StartsWith("echo failed for ward 3")).RenderedMessage;
                Assert.Contains("EchoService.Echo", logged);
            }
            finally
            {
                host.Close();
            }
        }
    }
}
