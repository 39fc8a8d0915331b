/*
 * Turns exceptions thrown inside WCF service operations into a logged error plus a SOAP fault for
 * the caller. ProvideFault writes the message and stack trace through SILogUtil, then replaces the
 * outgoing fault.
 */
namespace BRARARIO.Common
{
    using System;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    public class GlobalExceptionHandler : IErrorHandler
    {
        /// <summary>
        /// Returning true tells WCF the error is handled, so the session and instance context are
        /// not aborted.
        /// </summary>
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception ex, MessageVersion version, ref Message fault)
        {
            string errMessage = ex.Message + "\r\n" + ex.StackTrace;
            SILogUtil.Error(errMessage);
            // The fault code is Sender, and the reason is the exception message after a fixed
            // prefix. The stack trace goes only to the log.
            FaultException exception = new FaultException(new FaultReason(string.Format("WCF 服务出错 {0}", ex.Message)), new FaultCode("Sender"));
            MessageFault messageFault = exception.CreateMessageFault();
            fault = Message.CreateMessage(version, messageFault, exception.Action);
        }
    }
}
