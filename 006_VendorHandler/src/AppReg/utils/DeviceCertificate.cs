using System;
using System.Net;
using System.Net.Security;

namespace AppReg.utils
{
	/// <summary>
	/// Certificate check for the connections to a device: a valid certificate passes, and any other,
	/// such as the device's own self-signed one, passes only on a request to the device's address.
	/// </summary>
	public static class DeviceCertificate
	{
		public static RemoteCertificateValidationCallback Check(string deviceAddress)
		{
			return (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
				|| (sender as HttpWebRequest)?.Address.Authority == new Uri("https://" + deviceAddress).Authority;
		}
	}
}
