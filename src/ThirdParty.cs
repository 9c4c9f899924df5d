using System;
using System.Collections;

namespace MailRadar
{
	/// <summary>
	/// One entry of the friends list or the blacklist: an email address, or a bare domain, and
	/// the type of list it is on (1 blacklist, 2 friends).
	/// </summary>
	public sealed class ThirdParty
	{
		public readonly int Isn;
		public readonly int isnThirdPartyType;
		public readonly string EmailAddress;

		public ThirdParty(int isn, int isnType, string emailAddress)
		{
			Isn = isn;
			isnThirdPartyType = isnType;
			EmailAddress = emailAddress;
		}
	}

	public sealed class ThirdPartyList
	{
		private ArrayList innerList = new ArrayList();

		public void Add(ThirdParty t)
		{
			innerList.Add(t);
		}

		public ThirdParty this[int index]
		{
			get { return (ThirdParty) innerList[index]; }
		}

		public int Count
		{
			get { return innerList.Count; }
		}

		/// <summary>
		/// An entry matches the same address; an entry without '@' is a domain and matches every
		/// address at that domain. Case is ignored.
		/// </summary>
		public bool IsEmailAddressInList(string email)
		{
			if (email == null || email.Trim().Length == 0)
			{
				return false;
			}
			string domain = General.ExtractDomain(email);
			for (int i = 0; i < innerList.Count; i++)
			{
				string entry = this[i].EmailAddress;
				if (string.Equals(entry, email.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				if (entry != null && entry.IndexOf('@') < 0 && domain.Length > 0
					&& string.Equals(entry, domain, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}

	public sealed class ThirdPartyType
	{
		public readonly int Isn;
		public readonly string Description;

		public ThirdPartyType(int isn, string description)
		{
			Isn = isn;
			Description = description;
		}
	}
}
