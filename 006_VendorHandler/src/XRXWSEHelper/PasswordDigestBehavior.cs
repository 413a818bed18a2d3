using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace XRXWSEHelper
{
    /// <summary>
    /// Endpoint behaviour that is to add a WS-Security UsernameToken (password digest) to every call.
    /// Declared so far: a client using it fails until the header is written.
    /// </summary>
    public class PasswordDigestBehavior : IEndpointBehavior
    {
        private string user;
        private string password;

        public PasswordDigestBehavior(string user, string password)
        {
            this.user = user;
            this.password = password;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            throw new NotImplementedException();
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
