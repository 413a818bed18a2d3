using System;
using System.Net;

namespace prironex.utils
{
    /// <summary>
    /// Makes the requests for a prefix registered with WebRequest.RegisterPrefix. CreateDefault is used
    /// because WebRequest.Create would come back here.
    /// </summary>
    public class WebRequestCreator : IWebRequestCreate
    {
        public WebRequest Create(Uri uri)
        {
            return WebRequest.CreateDefault(uri);
        }
    }
}
