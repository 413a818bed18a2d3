using System.Collections.Generic;

namespace Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1
{
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContract(Name = "UnsupportedArgumentException", Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1", ItemName = "UnsupportedTypes")]
    public class UnsupportedArgumentException : List<string>
    {
    }
}
