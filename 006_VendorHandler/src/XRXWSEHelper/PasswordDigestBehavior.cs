/*
 * Adds a freshly built UsernameToken Security header to every outgoing WCF client request.
 * ApplyClientBehavior registers this same object as a message inspector. BeforeSendRequest then
 * runs once per call and adds a header that XmlSerializer writes with wsse and wsu prefixes. The
 * remaining interface members are empty because only the client send path does work.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using System.Xml.Serialization;

namespace XRXWSEHelper
{
    /// <summary>
    /// Endpoint behaviour that adds a WS-Security UsernameToken (password digest) to every call.
    /// </summary>
    public class PasswordDigestBehavior : IEndpointBehavior, IClientMessageInspector
    {
        /// <summary>
        /// Kept in plain text because every request needs a new digest computed from the password.
        /// </summary>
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
            // The behaviour object is itself the inspector, so every call through this endpoint
            // uses the same user and password.
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Create runs for each request, giving every message its own nonce and timestamp.
            // Returning null means AfterReceiveReply gets no correlation state.
            request.Headers.Add(new SecurityMessageHeader(UsernameToken.Create(user, password)));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>The wsse:Security header of a WCF message, holding one UsernameToken.</summary>
        private class SecurityMessageHeader : MessageHeader
        {
            /// <summary>
            /// One static serializer is shared by all headers, because building an XmlSerializer
            /// for a type is costly.
            /// </summary>
            private static readonly XmlSerializer serializer = new XmlSerializer(typeof(UsernameToken));
            private UsernameToken token;

            public SecurityMessageHeader(UsernameToken token)
            {
                this.token = token;
            }

            public override string Name { get { return "Security"; } }

            public override string Namespace { get { return UsernameToken.WsseNamespace; } }

            /// <summary>
            /// WCF writes the Security start element from Name and Namespace. The serializer then
            /// writes the UsernameToken inside it, and the prefix map makes its elements appear as
            /// wsse:… and Created as wsu:Created.
            /// </summary>
            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("wsse", UsernameToken.WsseNamespace);
                ns.Add("wsu", UsernameToken.WsuNamespace);
                serializer.Serialize(writer, token, ns);
            }
        }
    }
}
