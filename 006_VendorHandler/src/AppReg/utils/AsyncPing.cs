/*
 * Pings an address until the first success, the retry limit, or cancellation through the optional
 * token. Result keeps the outcome after the call.
 */
using System.Net.NetworkInformation;
using System.Threading;
using log4net;

namespace AppReg.utils
{
	public class AsyncPing
	{
		private CancellationToken ct;
		public bool Result { get; private set; }

		private static ILog log = LogManager.GetLogger(typeof(AsyncPing));

		public AsyncPing()
		{
			ct = CancellationToken.None;
		}

		public AsyncPing(CancellationToken token)
		{
			ct = token;
		}

		public bool Ping(string address, int retries = 3)
		{
			this.Result = false;

			using (var ping = new Ping())
			{
				// The post-decrement allows at most retries attempts. With the default 3, that is
				// up to three pings, and with 0 there is no ping and the result is false.
				while (!Result && retries-- > 0)
				{
					var task = ping.SendPingAsync(address);
					try
					{
						task.Wait(ct);
					}
					catch (System.OperationCanceledException)
					{
					}
					// Exits before reading task.Result, so a task that was cancelled or is still
					// running is never read.
					if (ct.IsCancellationRequested)
						break;
					var reply = task.Result;
					if (reply.Status == IPStatus.Success)
					{
						Result = true;
					}
					else if (reply.Status == IPStatus.BadDestination)
					{
						// A bad destination keeps Result false, and the loop still retries.
						Result = false;
					}
				}
			}
			return Result;
		}
	}
}
