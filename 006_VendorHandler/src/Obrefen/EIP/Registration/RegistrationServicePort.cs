namespace Obrefen.EIP.Registration { 
    using System;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInterfaceVersionRequest1 {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        public GetInterfaceVersionRequest GetInterfaceVersionRequest;
        public GetInterfaceVersionRequest1() {
        }
        
        public GetInterfaceVersionRequest1(GetInterfaceVersionRequest GetInterfaceVersionRequest) {
            this.GetInterfaceVersionRequest = GetInterfaceVersionRequest;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class InterfaceVersionResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        public InterfaceVersion InterfaceVersion;
        public InterfaceVersionResponse() {
        }
        
        public InterfaceVersionResponse(InterfaceVersion InterfaceVersion) {
            this.InterfaceVersion = InterfaceVersion;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ChecksumResponse1 {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
        public ChecksumResponse ChecksumResponse;
        public ChecksumResponse1() {
        }
        
        public ChecksumResponse1(ChecksumResponse ChecksumResponse) {
            this.ChecksumResponse = ChecksumResponse;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class VoidResponse1 {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        public VoidResponse VoidResponse;
        public VoidResponse1() {
        }
        
        public VoidResponse1(VoidResponse VoidResponse) {
            this.VoidResponse = VoidResponse;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateChecksumResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        public ChecksumResponse ChecksumResponse;
        public UpdateChecksumResponse() {
        }
        
        public UpdateChecksumResponse(ChecksumResponse ChecksumResponse) {
            this.ChecksumResponse = ChecksumResponse;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetRegistrationRequest1 {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        public GetRegistrationRequest GetRegistrationRequest;
        public GetRegistrationRequest1() {
        }
        
        public GetRegistrationRequest1(GetRegistrationRequest GetRegistrationRequest) {
            this.GetRegistrationRequest = GetRegistrationRequest;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetRegistrationResponse1 {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        public GetRegistrationResponse GetRegistrationResponse;
        public GetRegistrationResponse1() {
        }
        
        public GetRegistrationResponse1(GetRegistrationResponse GetRegistrationResponse) {
            this.GetRegistrationResponse = GetRegistrationResponse;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListRegistrationsRequest1 {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
        public ListRegistrationsRequest ListRegistrationsRequest;
        public ListRegistrationsRequest1() {
        }
        
        public ListRegistrationsRequest1(ListRegistrationsRequest ListRegistrationsRequest) {
            this.ListRegistrationsRequest = ListRegistrationsRequest;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListRegistrationsResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListRegistrationsResponse", Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
        [System.Xml.Serialization.XmlArrayItemAttribute("element", IsNullable=false)]
        public ListRegistrationsResponseElement[] ListRegistrationsResponse1;
        public ListRegistrationsResponse() {
        }
        
        public ListRegistrationsResponse(ListRegistrationsResponseElement[] ListRegistrationsResponse1) {
            this.ListRegistrationsResponse1 = ListRegistrationsResponse1;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PutWebletResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        public VoidResponse VoidResponse;
        public PutWebletResponse() {
        }
        
        public PutWebletResponse(VoidResponse VoidResponse) {
            this.VoidResponse = VoidResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class CUIRegistrationPortClient : System.ServiceModel.ClientBase<CUIRegistrationPort>, CUIRegistrationPort {
        
        public CUIRegistrationPortClient() {
        }
        
        public CUIRegistrationPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CUIRegistrationPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CUIRegistrationPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CUIRegistrationPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obrefen.EIP.Registration.InterfaceVersionResponse Obrefen.EIP.Registration.CUIRegistrationPort.GetInterfaceVersion(Obrefen.EIP.Registration.GetInterfaceVersionRequest1 request) {
            return base.Channel.GetInterfaceVersion(request);
        }
        
        public Obrefen.EIP.Registration.InterfaceVersion GetInterfaceVersion(Obrefen.EIP.Registration.GetInterfaceVersionRequest GetInterfaceVersionRequest) {
            Obrefen.EIP.Registration.GetInterfaceVersionRequest1 inValue = new Obrefen.EIP.Registration.GetInterfaceVersionRequest1();
            inValue.GetInterfaceVersionRequest = GetInterfaceVersionRequest;
            Obrefen.EIP.Registration.InterfaceVersionResponse retVal = ((Obrefen.EIP.Registration.CUIRegistrationPort)(this)).GetInterfaceVersion(inValue);
            return retVal.InterfaceVersion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obrefen.EIP.Registration.ChecksumResponse1 Obrefen.EIP.Registration.CUIRegistrationPort.PutRegistration(Obrefen.EIP.Registration.PutRegistrationRequest1 request) {
            return base.Channel.PutRegistration(request);
        }
        
        public Obrefen.EIP.Registration.ChecksumResponse PutRegistration(Obrefen.EIP.Registration.SecurityHeaderType Security, Obrefen.EIP.Registration.PutRegistrationRequest PutRegistrationRequest) {
            Obrefen.EIP.Registration.PutRegistrationRequest1 inValue = new Obrefen.EIP.Registration.PutRegistrationRequest1();
            inValue.Security = Security;
            inValue.PutRegistrationRequest = PutRegistrationRequest;
            Obrefen.EIP.Registration.ChecksumResponse1 retVal = ((Obrefen.EIP.Registration.CUIRegistrationPort)(this)).PutRegistration(inValue);
            return retVal.ChecksumResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obrefen.EIP.Registration.VoidResponse1 Obrefen.EIP.Registration.CUIRegistrationPort.DeleteRegistration(Obrefen.EIP.Registration.DeleteRegistrationRequest1 request) {
            return base.Channel.DeleteRegistration(request);
        }
        
        public Obrefen.EIP.Registration.VoidResponse DeleteRegistration(Obrefen.EIP.Registration.SecurityHeaderType Security, Obrefen.EIP.Registration.DeleteRegistrationRequest DeleteRegistrationRequest) {
            Obrefen.EIP.Registration.DeleteRegistrationRequest1 inValue = new Obrefen.EIP.Registration.DeleteRegistrationRequest1();
            inValue.Security = Security;
            inValue.DeleteRegistrationRequest = DeleteRegistrationRequest;
            Obrefen.EIP.Registration.VoidResponse1 retVal = ((Obrefen.EIP.Registration.CUIRegistrationPort)(this)).DeleteRegistration(inValue);
            return retVal.VoidResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obrefen.EIP.Registration.UpdateChecksumResponse Obrefen.EIP.Registration.CUIRegistrationPort.UpdateRegistration(Obrefen.EIP.Registration.UpdateRegistrationRequest1 request) {
            return base.Channel.UpdateRegistration(request);
        }
        
        public Obrefen.EIP.Registration.ChecksumResponse UpdateRegistration(Obrefen.EIP.Registration.SecurityHeaderType Security, Obrefen.EIP.Registration.UpdateRegistrationRequest UpdateRegistrationRequest) {
            Obrefen.EIP.Registration.UpdateRegistrationRequest1 inValue = new Obrefen.EIP.Registration.UpdateRegistrationRequest1();
            inValue.Security = Security;
            inValue.UpdateRegistrationRequest = UpdateRegistrationRequest;
            Obrefen.EIP.Registration.UpdateChecksumResponse retVal = ((Obrefen.EIP.Registration.CUIRegistrationPort)(this)).UpdateRegistration(inValue);
            return retVal.ChecksumResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obrefen.EIP.Registration.GetRegistrationResponse1 Obrefen.EIP.Registration.CUIRegistrationPort.GetRegistration(Obrefen.EIP.Registration.GetRegistrationRequest1 request) {
            return base.Channel.GetRegistration(request);
        }
        
        public Obrefen.EIP.Registration.GetRegistrationResponse GetRegistration(Obrefen.EIP.Registration.GetRegistrationRequest GetRegistrationRequest) {
            Obrefen.EIP.Registration.GetRegistrationRequest1 inValue = new Obrefen.EIP.Registration.GetRegistrationRequest1();
            inValue.GetRegistrationRequest = GetRegistrationRequest;
            Obrefen.EIP.Registration.GetRegistrationResponse1 retVal = ((Obrefen.EIP.Registration.CUIRegistrationPort)(this)).GetRegistration(inValue);
            return retVal.GetRegistrationResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obrefen.EIP.Registration.ListRegistrationsResponse Obrefen.EIP.Registration.CUIRegistrationPort.ListRegistrations(Obrefen.EIP.Registration.ListRegistrationsRequest1 request) {
            return base.Channel.ListRegistrations(request);
        }
        
        public Obrefen.EIP.Registration.ListRegistrationsResponseElement[] ListRegistrations(Obrefen.EIP.Registration.ListRegistrationsRequest ListRegistrationsRequest) {
            Obrefen.EIP.Registration.ListRegistrationsRequest1 inValue = new Obrefen.EIP.Registration.ListRegistrationsRequest1();
            inValue.ListRegistrationsRequest = ListRegistrationsRequest;
            Obrefen.EIP.Registration.ListRegistrationsResponse retVal = ((Obrefen.EIP.Registration.CUIRegistrationPort)(this)).ListRegistrations(inValue);
            return retVal.ListRegistrationsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obrefen.EIP.Registration.PutWebletResponse Obrefen.EIP.Registration.CUIRegistrationPort.PutWeblet(Obrefen.EIP.Registration.PutWebletRequest request) {
            return base.Channel.PutWeblet(request);
        }
        
        public Obrefen.EIP.Registration.VoidResponse PutWeblet(Obrefen.EIP.Registration.SecurityHeaderType Security, Obrefen.EIP.Registration.PutWebletRequestType PutWebletRequest1) {
            Obrefen.EIP.Registration.PutWebletRequest inValue = new Obrefen.EIP.Registration.PutWebletRequest();
            inValue.Security = Security;
            inValue.PutWebletRequest1 = PutWebletRequest1;
            Obrefen.EIP.Registration.PutWebletResponse retVal = ((Obrefen.EIP.Registration.CUIRegistrationPort)(this)).PutWeblet(inValue);
            return retVal.VoidResponse;
        }
    }


    #region Helper

    /// <summary>
    /// Provides methods to transparently consume web services
    /// provided by the device.
    /// </summary>
    public class RegistrationServiceHelper
    {
        private static string sWebserviceLocation = "webservices/office/cuiregistration/1";
        private CUIRegistrationPortClient ServiceProxy;
        private CUIRegistrationPortClient ServiceProxyMTOM;

        private const string FMT_URL = "https://{0}/{1}";
        private const string FMT_NOSSL_URL = "http://{0}/{1}";

        private bool bSecured = false;

        private string sPassword = "";
        private string sUser = "";
        private string sDevice = "";
        private System.ServiceModel.Channels.MessageVersion spvSoapVersion = System.ServiceModel.Channels.MessageVersion.Soap11;

        /// <summary>
        /// Construct a new RegitrationServiceHelper instance.
        /// </summary>
        public RegistrationServiceHelper()
        {
        }

        /// <summary>
        /// Get the label of this application...
        /// </summary>
        public string ApplicationLabel { get { return "EIP WCF Registration Client"; } }

        /// <summary>
        /// Get or set device name (or IP address).  Must be set
        /// before calling Connect().
        /// </summary>
        public string Device { get { return sDevice; } set { sDevice = value; } }

        /// <summary>
        /// Get or set user name, if Userid/Password authention
        /// is to be used.  Must be set before calling Connect().
        /// </summary>
        public string User { get { return sUser; } set { sUser = value; } }

        /// <summary>
        /// Get or set password, if Userid/Password authentication
        /// is to be used.  Must be set before calling Connect().
        /// </summary>
        public string Password { get { return sPassword; } set { sPassword = value; } }

        /// <summary>
        /// If true, make secure https connections.
        /// </summary>
        public bool Secured { get { return bSecured; } set { bSecured = value; } }

         /// <summary>
        /// SOAP version used to communicate with server.
        /// </summary>
        /// <returns>a SoapProtocolVersion</returns>
        public System.Web.Services.Protocols.SoapProtocolVersion SoapVersion
        {
            get
            {
                if (spvSoapVersion == System.ServiceModel.Channels.MessageVersion.Soap11)
                    return System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
                else
                    return System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
            }

            set
            {
                if (value == System.Web.Services.Protocols.SoapProtocolVersion.Soap11)
                    spvSoapVersion = System.ServiceModel.Channels.MessageVersion.Soap11;
                else
                    spvSoapVersion = System.ServiceModel.Channels.MessageVersion.Soap12;
            }
        }

        /// <summary>
        /// Establish SOAP connection to proxy.
        /// </summary>
        /// <returns>nothing</returns>
        public void Connect()
        {
            string sDestination = BuildUri(sDevice).ToString();

            System.ServiceModel.BasicHttpBinding binding;
            System.ServiceModel.BasicHttpBinding bindingMtom;

            if (bSecured)
            {
                binding = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.Transport);
                bindingMtom = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.Transport);
            }
            else
            {
                binding = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.None);
                bindingMtom = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.None);
            }

            // Buffered mode is required to avoid chunked transfer, which the local web 
            // server does not seem to support.
            binding.MessageEncoding = System.ServiceModel.WSMessageEncoding.Text;
            binding.TransferMode = System.ServiceModel.TransferMode.Buffered;
            System.ServiceModel.Channels.CustomBinding cb = new System.ServiceModel.Channels.CustomBinding(binding);
            System.ServiceModel.Channels.BindingElementCollection bec = cb.Elements;
            TextAndMtom.TextOrMtomEncodingBindingElement replaceMe = new TextAndMtom.TextOrMtomEncodingBindingElement();
            replaceMe.MessageVersion = spvSoapVersion;
            bec.RemoveAt(0);
            bec.Insert(0, replaceMe);

            bindingMtom.MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom;
            bindingMtom.TransferMode = System.ServiceModel.TransferMode.Buffered;
            System.ServiceModel.Channels.CustomBinding cbMtom = new System.ServiceModel.Channels.CustomBinding(bindingMtom);
            bec = cbMtom.Elements;
            TextAndMtom.TextOrMtomEncodingBindingElement replaceMetoo = new TextAndMtom.TextOrMtomEncodingBindingElement();
            replaceMetoo.MessageVersion = System.ServiceModel.Channels.MessageVersion.Soap12;
            bec.RemoveAt(0);
            bec.Insert(0, replaceMetoo);

            System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(sDestination);
            this.ServiceProxy = new CUIRegistrationPortClient((System.ServiceModel.Channels.Binding)cb, endpointAddress);
            XRXWSEHelper.PasswordDigestBehavior behavior = new XRXWSEHelper.PasswordDigestBehavior(sUser, sPassword);
            this.ServiceProxy.Endpoint.Behaviors.Add(behavior);

            this.ServiceProxyMTOM = new CUIRegistrationPortClient((System.ServiceModel.Channels.Binding)cbMtom, endpointAddress);
            this.ServiceProxyMTOM.Endpoint.Behaviors.Add(behavior);
        }

        private Uri BuildUri(string Destination)
        {
            Uri uri = null;
            if (bSecured)
            {
                uri = new Uri(String.Format(FMT_URL, Destination, sWebserviceLocation));
            }
            else
            {
                uri = new Uri(String.Format(FMT_NOSSL_URL, Destination, sWebserviceLocation));
            }

            return uri;
        }

        /// <summary>
        /// Return URL
        /// </summary>
        public string Url { get { return BuildUri(sDevice).ToString(); } }


        /// <summary>
        /// Get the version of the web service supported on the device.
        /// </summary>
        /// <return>the InterfaceVersion</return>
        public InterfaceVersion GetInterfaceVersion()
        {
            try
            {
                return ServiceProxy.GetInterfaceVersion(new GetInterfaceVersionRequest());
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw ParseSoapException(e);
            }
        }


 

        /// <summary>
        /// Get a list of registered Applications
        /// </summary>
        /// <return>array of ListResponseElements</return>
        public ListRegistrationsResponseElement[] ListRegistrations()
        {
            try
            {
                return ServiceProxy.ListRegistrations(new ListRegistrationsRequest());
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw ParseSoapException(e);
            }
        }

        /// <summary>
        /// Get the registration information for the specified registration.
        /// </summary>
        /// <param name="regName">registration name</param>
        /// <return>GetRegistrationResponse</return>
        public GetRegistrationResponse GetRegistration(string regName)
        {
            GetRegistrationRequest getReg = new GetRegistrationRequest();
            getReg.name = regName;
            try
            {
                return ServiceProxy.GetRegistration(getReg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw ParseSoapException(e);
            }
        }

        /// <summary>
        /// Remove an existing registration.
        /// </summary>
        /// <param name="regName">registration name</param>
        /// <param name="checksum">checksum from registration</param>
        /// <return>nothing</return>
        public void DeleteRegistration(string regName, int checksum)
        {
            DeleteRegistrationRequest delReq = new DeleteRegistrationRequest();
            delReq.checksum = checksum;
            delReq.name = regName;
            try
            {
                ServiceProxy.DeleteRegistration(null, delReq);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw ParseSoapException(e);
            }
        }



        /// <summary>
        /// Add a registration.
        /// </summary>
        /// <param name="regEntry">registration entry containing registration data</param>
        /// <return>success</return>
        public ChecksumResponse PutRegistration(PutRegistrationRequest regEntry)
        {
            try
            {
                return ServiceProxy.PutRegistration(null, regEntry);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw ParseSoapException(e);
            }
        }

        public VoidResponse PutWebletRegistration(byte[] WebletFile)
        {
            PutWebletRequestType req = new PutWebletRequestType();
            req.WebletFile = WebletFile;
            try
            {
                return ServiceProxyMTOM.PutWeblet(null, req);
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        /// <summary>
        /// Replace an existing registration.
        /// </summary>
        /// <param name="regEntry">registration settings</param>
        /// <param name="checksum">checksum from registration</param>
        /// <return>success</return>
        public ChecksumResponse UpdateRegistration(
            RegistrationSettings regEntry,
            int checksum)
        {
            UpdateRegistrationRequest updateReg = new UpdateRegistrationRequest();
            updateReg.entry = regEntry.RegistrationItem;
            updateReg.checksum = checksum;
            updateReg.BrowserType = regEntry.BrowserType;
            try
            {
                return ServiceProxy.UpdateRegistration(null, updateReg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw ParseSoapException(e);
            }
        }

        public void ReadRegistrationFile(string fName, out RegistrationSettings Settings)
        {
            Settings = null;
            if (ReadOldRegistration(fName, ref Settings) == false)
            {
                ReadCurrentRegistration(fName, ref Settings);
            }
        }

        public void ReadCurrentRegistration(string fName, ref RegistrationSettings Settings)
        {
            Settings = null;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                doc.Load(fName);

                Settings = new RegistrationSettings();

                System.Xml.XmlNodeList regList = doc.GetElementsByTagName("Registration");
                if (regList != null)
                {
                    foreach (System.Xml.XmlNode node in regList[0])
                    {
                        if (node.Name == "Name")
                            Settings.RegistrationItem.Name = node.InnerText;
                        else if (node.Name == "Url")
                            Settings.RegistrationItem.Url = node.InnerText;
                        else if (node.Name == "VendorName")
                            Settings.RegistrationItem.VendorName = node.InnerText;
                        else if (node.Name == "ToolsIconUrl")
                            Settings.RegistrationItem.ToolsIconUrl = node.InnerText;
                        else if (node.Name == "SmallIconUrl")
                            Settings.RegistrationItem.SmallIconUrl = node.InnerText;
                        else if (node.Name == "DescriptionUrl")
                            Settings.RegistrationItem.DescriptionUrl = node.InnerText;
                        else if (node.Name == "Description")
                            Settings.RegistrationItem.Description = node.InnerText;
                        else if (node.Name == "AllowSoftKeypad")
                        {
                            Settings.RegistrationItem.AllowSoftKeypadSpecified = true;
                            Settings.RegistrationItem.AllowSoftKeypad = Convert.ToBoolean(node.InnerText);
                        }
                    }
                }

                System.Xml.XmlNodeList usesList = doc.GetElementsByTagName("Use");
                if (usesList != null)
                {
                    Settings.RegistrationItem.Uses = new String[usesList.Count];
                    for (int i = 0; i < usesList.Count; i++)
                    {
                        System.Xml.XmlNode node = usesList[i];
                        Settings.RegistrationItem.Uses[i] = node.InnerText;
                    }
                }

                System.Xml.XmlNodeList browserType = doc.GetElementsByTagName("BrowserType");
                if (browserType != null)
                {
                    Settings.BrowserType = browserType[0].InnerText;
                }

            }
            catch
            {
            }
        }

        private bool ReadOldRegistration(string fName, ref RegistrationSettings Settings)
        {
            Eip_Reg reg = null;
            System.IO.FileStream fs = null;
            bool ret = false;
            try
            {
                System.Xml.Serialization.XmlSerializer serializer =
                    new System.Xml.Serialization.XmlSerializer(typeof(Eip_Reg));
                fs = new System.IO.FileStream(fName, System.IO.FileMode.Open);
                reg = (Eip_Reg)serializer.Deserialize(fs);

                Settings = new RegistrationSettings();
                Settings.RegistrationItem.Name = reg.ApplicationName;
                Settings.RegistrationItem.Url = reg.Urls.ApplicationUrl;
                Settings.RegistrationItem.IsDisabled = false;
                Settings.RegistrationItem.VendorName = reg.VendorName;
                Settings.RegistrationItem.SmallIconUrl = reg.Urls.SmallIconUrl;
                Settings.RegistrationItem.DescriptionUrl = reg.Urls.DescriptionUrl;
                Settings.RegistrationItem.ToolsIconUrl = reg.Urls.ToolsIconUrl;
                Settings.RegistrationItem.Description = reg.Description;

                ret = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            if (fs != null) fs.Close();

            return ret;
        }

        public void WriteRegistrationFile(string SaveFile, string Client, string ClientVersion,
            RegistrationSettings Settings)
        {
            System.Xml.XmlWriter doc = System.Xml.XmlWriter.Create(SaveFile);

            doc.WriteStartElement("Registration");
            doc.WriteAttributeString("Version", "1.7.2");
            doc.WriteAttributeString("ClientVersion", ClientVersion);
            doc.WriteAttributeString("Client", Client);
            doc.WriteAttributeString("Date", DateTime.Now.ToShortDateString());

            doc.WriteElementString("Name", "http://www.obrefen.com/webservices/office/cuiregistration/1", Settings.RegistrationItem.Name);
            doc.WriteElementString("Description", "http://www.obrefen.com/webservices/office/cuiregistration/1", Settings.RegistrationItem.Description);
            doc.WriteElementString("VendorName", "http://www.obrefen.com/webservices/office/cuiregistration/1", Settings.RegistrationItem.VendorName);
            doc.WriteElementString("SmallIconUrl", "http://www.obrefen.com/webservices/office/cuiregistration/1", Settings.RegistrationItem.SmallIconUrl);
            doc.WriteElementString("ToolsIconUrl", "http://www.obrefen.com/webservices/office/cuiregistration/1", Settings.RegistrationItem.ToolsIconUrl);
            doc.WriteElementString("Url", "http://www.obrefen.com/webservices/office/cuiregistration/1", Settings.RegistrationItem.Url);
            doc.WriteElementString("DescriptionUrl", "http://www.obrefen.com/webservices/office/cuiregistration/1", Settings.RegistrationItem.DescriptionUrl);
            if (Settings.RegistrationItem.AllowSoftKeypadSpecified)
            {
                doc.WriteElementString("AllowSoftKeypad", "http://www.obrefen.com/webservices/office/cuiregistration/1",
                    Settings.RegistrationItem.AllowSoftKeypad.ToString());
            }

            if (Settings.RegistrationItem.Uses != null)
            {
                doc.WriteStartElement("Uses", "http://www.obrefen.com/webservices/office/cuiregistration/1");
                foreach (string use in Settings.RegistrationItem.Uses)
                {
                    doc.WriteElementString("Use", use);
                }
                doc.WriteEndElement();
            }

            doc.WriteElementString("BrowserType", Settings.BrowserType);

            doc.WriteEndElement();
            doc.Close();
        }

 #endregion Helper 

        #region Exception Parsing
		/// <summary>
		/// Turn the FaultException of a WCF call into the SoapException parsed below.
		/// </summary>
		private System.Exception ParseSoapException(System.ServiceModel.FaultException faultExc)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlElement detail = doc.CreateElement("detail");
			System.ServiceModel.Channels.MessageFault fault = faultExc.CreateMessageFault();
			if (fault.HasDetail)
			{
				System.Xml.XmlReader reader = fault.GetReaderAtDetailContents();
				reader.MoveToContent();
				detail.AppendChild(doc.ReadNode(reader));
			}
			return ParseSoapException(new System.Web.Services.Protocols.SoapException(faultExc.Message,
				System.Web.Services.Protocols.SoapException.ClientFaultCode, null, fault.HasDetail ? detail : null));
		}

		/// <summary>
		/// Parse SoapException in to useful format.
		/// </summary>
		/// <param name="soapExc">soap exception</param>
		/// <returns>Exception</returns>
		private System.Exception ParseSoapException(System.Web.Services.Protocols.SoapException soapExc)
		{
			//Check to make sure the SoapException contains a detail node		
			//If not then simply return the SoapException
			if (soapExc.Detail == null || soapExc.Detail.InnerXml == null)
				return soapExc;

			//Place detail data into an XmlDocument
			System.Xml.XmlDocument detailDoc = new System.Xml.XmlDocument();
			try
			{
				detailDoc.LoadXml(soapExc.Detail.InnerXml);
			}
			catch (System.Exception)
			{
				try
				{
					detailDoc.LoadXml(soapExc.Detail.OuterXml);
				}
				catch (System.Exception)
				{
					return new System.Xml.XmlException("Unable to parse soap exception detail!", soapExc);
				}
			}

			return HandleSoapException(soapExc, detailDoc);
		}

		/// <summary>
		/// Parse the Detail information on a SoapException
		/// </summary>
		/// <param name="soapExc">SoapException that contains Detail</param>
		/// <param name="detailDoc">Detail XMLDocument</param>
		/// <returns>An exception that is built from the Detail information</returns>
		private System.Exception HandleSoapException(System.Web.Services.Protocols.SoapException soapExc, System.Xml.XmlDocument detailDoc)
		{
			System.Exception excep;

			switch (detailDoc.DocumentElement.LocalName)
			{ 
                case "Detail":
    		    case "detail":
                    {
                        if (soapExc.Detail.InnerXml == "")
                        {
                            return new System.Exception("Invalid \"Detail\" fault element, tag is empty.");
                        }
                        else
                        {
                            return new System.Exception(soapExc.Detail.InnerXml);
                        }
                    }
				case "RegistrationExistsException":
					{
						return new System.Exception(string.Format("Registration exists."));
					}
				case "RegistryFullException":
					{
						return new System.Exception(soapExc.Message);
					}
				case "RegistrationNotFoundException":
					{
						return new System.Exception(string.Format("Registration not found."));
					}
				case "UnsupportedArgumentException":
					{
						System.Text.StringBuilder sb = new System.Text.StringBuilder("Unsupported App Type(s): ");
						foreach (System.Xml.XmlElement appTypeElem in detailDoc.SelectNodes("ApplicationType"))
						{
							sb.Append(appTypeElem.InnerText + " ");
						}
						return new System.Exception(sb.ToString());
					}
				case "InvalidArgumentException":
					{
						return new System.Exception(soapExc.Message);
					}

				case "InvalidChecksumException":
					{
						try
						{
							int newCheckSum = int.Parse(detailDoc.SelectSingleNode("//Checksum").InnerText);
							excep = new System.Exception("Invalid checksum: " + newCheckSum);
						}
						catch (System.Exception)
						{
							excep = new System.Exception("Invalid checksum (unable to parse).");
						}
						break;
					}
				case "FailedAuthentication":
					{
						return new System.Exception(soapExc.Message);
					}
				case "InvalidStateException":
					{
						return new System.Exception(soapExc.Message);
					}
				case "OperationNotSupportedException":
					{
						return new System.Exception(soapExc.Message);
					}
				default:
					return soapExc;
			}
			return excep;
        }

        #endregion Exception Parsing
    
    }

    public class RegistrationSettings
    {
        public RegistrationSettings() { }
        public RegistrationSettings(Registration Settings, String Browser)
        {
            this.RegistrationItem = Settings;
            this.BrowserType = Browser;
        }

        public Registration RegistrationItem = new Registration();
        public String BrowserType = "";
    }
}
