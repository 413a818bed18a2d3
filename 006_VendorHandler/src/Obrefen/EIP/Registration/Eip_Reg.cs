/*
 * Serializable shape of an XML application registration with name, description, vendor and a
 * nested set of URLs. Public fields map to XML elements, and the root must be present, since
 * IsNullable is false.
 */
using System.Xml.Serialization;

namespace Obrefen.EIP.Registration
{
    [XmlType(Namespace = "http://tempuri.org/XMLSchema_EIP_Reg.xsd")]
    [XmlRoot(Namespace = "http://tempuri.org/XMLSchema_EIP_Reg.xsd", IsNullable = false)]
    public class Eip_Reg
    {
        public string ApplicationName;
        public string Description;
        public string VendorName;
        public Eip_RegUrls Urls;
    }

    [XmlType(Namespace = "http://tempuri.org/XMLSchema_EIP_Reg.xsd")]
    public class Eip_RegUrls
    {
        public string ApplicationUrl;
        public string LargeIconUrl;
        public string ToolsIconUrl;
        public string SmallIconUrl;
        public string DescriptionUrl;
    }
}
