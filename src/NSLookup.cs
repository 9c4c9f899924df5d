using System;
using System.Collections;
using System.Net;

namespace MailRadar
{
	// NSLookup
	// third party DNS blacklist check: a.b.c.d is listed when d.c.b.a.bl.spamcop.net resolves
	#region NSLookup
	public sealed class NSLookup
	{
		public const string BlackListZone = "bl.spamcop.net";

		public bool IsBlackListed(ArrayList ipAddresses)
		{
			foreach (string ip in ipAddresses)
			{
				string[] parts = ip.Split('.');
				Array.Reverse(parts);
				try
				{
					if (Dns.GetHostAddresses(string.Join(".", parts) + "." + BlackListZone).Length > 0)
					{
						return true;
					}
				}
				catch (Exception)
				{
					// no answer means not listed
				}
			}
			return false;
		}
	}
	#endregion
}
