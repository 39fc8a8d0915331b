/*
 * A WCF service behavior attribute that installs an error handler. When WCF applies dispatch
 * behaviors, it creates one handler of the configured type and adds it to each channel dispatcher
 * of the host. The type must implement IErrorHandler and have a public parameterless constructor.
 * Otherwise ApplyDispatchBehavior throws while the host opens.
 */
namespace BRARARIO.Common
{
    using System;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    public class GlobalExceptionHandlerBehaviourAttribute : Attribute, IServiceBehavior
    {
        /// <summary>
        /// The handler type is supplied through the attribute argument and instantiated only in
        /// ApplyDispatchBehavior.
        /// </summary>
        private readonly Type _errorHandlerType;

        public GlobalExceptionHandlerBehaviourAttribute(Type errorHandlerType)
        {
            this._errorHandlerType = errorHandlerType;
        }

        /// <summary>
        /// No binding parameters or validation are needed, so these interface members stay empty.
        /// </summary>
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // A single instance is shared by every dispatcher, so the handler must tolerate calls
            // from concurrent requests.
            IErrorHandler errorHandler = (IErrorHandler)Activator.CreateInstance(this._errorHandlerType);
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                // The foreach casts each dispatcher to ChannelDispatcher, and null entries are
                // skipped.
                if (dispatcher != null)
                {
                    dispatcher.ErrorHandlers.Add(errorHandler);
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
