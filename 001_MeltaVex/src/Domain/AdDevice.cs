/*
 * Models a networked device with its group, template, price list, jobs, supply readings and
 * current user, and derives behaviour from its numeric Type and Active flag. The capability checks
 * compare Type against DeviceType members. getHttpAddress builds the web address from SslSupport
 * and Type. Ping records or clears a persistent PING error through AdError depending on the
 * outcome. SetCurrentUser and DeleteCurrentUser change CurrentUser and save at once.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace MeltaVex.Domain
{
	/// <summary>
	/// Type codes decide capabilities: supply checks for 0, 1, 5, 6, 7; DORNENIA for 1 and 5; offline
	/// accounting for 0, 2, 3, 4. Each needs Active == 1 except offline accounting.
	/// </summary>
	public class AdDevice : Model<AdDevice>
	{
		/// <summary>
		/// Collections start empty so a new device can be filled and saved without null checks.
		/// </summary>
		public AdDevice()
		{
			Supply = new HashSet<AdSupply>();
			SupplyHistory = new HashSet<AdSupplyHistory>();
			AdJobs = new HashSet<AdJob>();
			CurrentUser = new List<AdUser>();
		}

		public virtual string Description { get; set; }
		public virtual int IdDeviceGroup { get; set; }
		public virtual string Serial { get; set; }
		public virtual string Login { get; set; }
		public virtual int IdTemplate { get; set; }
		public virtual string Password { get; set; }
		public virtual string Name { get; set; }
		public virtual short Active { get; set; }
		public virtual string IpAddress { get; set; }
		public virtual int? IdPriceList { get; set; }
		public virtual short Type { get; set; }
		public virtual short SslSupport { get; set; }
		public virtual string SnmpGet { get; set; }
		public virtual string SnmpSet { get; set; }
		public virtual string Function { get; set; }
		public virtual string Services { get; set; }
		public virtual string SnmpError { get; set; }
		public virtual string Token { get; set; }
		public virtual int Sequence { get; set; }
		public virtual AuthType AuthType { get; set; }

		public virtual AdDeviceGroup DeviceGroup { get; set; }
		public virtual AdTemplate AdTemplate { get; set; }
		public virtual RpPriceList PriceList { get; set; }
		public virtual ISet<AdJob> AdJobs { get; set; }
		public virtual ISet<AdSupply> Supply { get; set; }
		public virtual ISet<AdSupplyHistory> SupplyHistory { get; set; }
		public virtual IList<AdUser> CurrentUser { get; set; }
		public virtual AdPhysicalDevice AdPhysicalDevice { get; set; }

		public virtual short LimitType { get; set; }

		public override string ToString()
		{
			return string.Format("{0} {1}", base.ToString(), IpAddress ?? string.Empty);
		}

		public virtual bool CanCheckSupply()
		{
			return (Type == (int)DeviceType.OBREFEN_NETWORK_ACCOUNTING || Type == (int)DeviceType.OTHER || Type == (int)DeviceType.OBREFEN_FIERY || Type == (int)DeviceType.EPSON || Type == (int)DeviceType.HP) && Active == 1;
		}

		public virtual bool CanCheckDORNENIA()
		{
			return GetDORNENIAExpression().Compile().Invoke(this);
		}

		/// <summary>
		/// Kept as an expression so the same filter can go into queries; CanCheckDORNENIA compiles it on
		/// every call.
		/// </summary>
		public static System.Linq.Expressions.Expression<System.Func<AdDevice, bool>>
			GetDORNENIAExpression()
		{
			return x => (x.Type == (int)DeviceType.OBREFEN_NETWORK_ACCOUNTING || x.Type == (int)DeviceType.OBREFEN_FIERY) && x.Active == 1;
		}

		public virtual bool IsOfflineAcct()
		{
			return Type == (int)DeviceType.OTHER || Type == (int)DeviceType.CANON || Type == (int)DeviceType.OBREFEN_NORMAL || Type == (int)DeviceType.SNMP;
		}

		public virtual void SetCurrentUser(AdUser user)
		{
			// Clearing first keeps at most one user in CurrentUser; this path saves twice, once
			// with the list empty and once with the new user.
			DeleteCurrentUser();
			CurrentUser.Add(user);
			Save();
		}

		public virtual void DeleteCurrentUser()
		{
			CurrentUser.Clear();
			Save();
		}

		public virtual string getHttpAddress(bool forceSSL = false)
		{
			var template = "http{0}://{1}:{2}";
			var port = "";
			var proto = "";
			// The non-short-circuit | evaluates both sides, and either a stored SslSupport of 1 or
			// forceSSL selects https. Example: a Fiery device with SslSupport 0 and forceSSL true
			// gets https on port 8443, and the same device without SSL gets http on 8080; other
			// types use 443 and 80.
			if (SslSupport == 1 | forceSSL)
			{
				port = (Type == (int)DeviceType.OBREFEN_FIERY) ? "8443" : "443";
				proto = "s";
			}
			else
			{
				port = (Type == (int)DeviceType.OBREFEN_FIERY) ? "8080" : "80";
			}

			return string.Format(template, proto, IpAddress, port);
		}

		public virtual bool Ping(int retries = 3)
		{
			// Each failed reply recurses with one retry fewer, so the default of 3 sends three
			// pings. Reaching 0 logs the failure and records a persistent PING error for this
			// device.
			if (retries <= 0)
			{
				log.Debug(string.Format("Unable to ping {0}", ToString()));
				AdError.CreatePersistentError((short)ERROR_TYPE.PING, Id);
				return false;
			}

			try
			{
				using var p = new Ping();
				var reply = p.Send(IpAddress);
				log.Debug(string.Format("Ping sent to {0} ansewered {1}", ToString(), reply.Status.ToString()));

				if (reply.Status == IPStatus.Success)
				{
					// A successful reply clears any active PING error recorded earlier.
					AdError.Deactivate((short)ERROR_TYPE.PING, Id);
					return true;
				}
				else
					return Ping(retries - 1);
			}
			catch (System.Exception e)
			{
				// An exception ends the attempts at once and returns false without recording a
				// PING error.
				log.Warn(e.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns the Ping so the caller owns it and can dispose or cancel it. The token reaches
		/// the callback as the UserState of the completed event.
		/// </summary>
		public virtual Ping PingAsync(PingCompletedEventHandler callback, object token = null)
		{
			var p = new Ping();
			p.PingCompleted += callback;
			p.SendAsync(IpAddress, token);
			return p;
		}
	}
}
