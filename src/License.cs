/*
 * Holds a license key and email address for XML persistence and checks them through a new Xen
 * instance on each call. Checked and DaysLeft are XmlIgnore, so only the key, email and Activated
 * are saved, and Validate sets the other two again.
 */
using System;
using System.Xml.Serialization;
using MailRadar.XenXURL;

namespace MailRadar
{
	[Serializable()]
	public sealed class License 
	{ 
		private string m_license; 
		private string m_email_address; 
		private bool m_activated = false;
		private int m_days_left = 0;
		private bool m_checked = false;

		[XmlIgnore()]
		public bool Checked {
			get { return m_checked; } 
			set { m_checked = value; } 
		}
		public string LicenseKey {
			get { return m_license; } 
			set { m_license = value; } 
		}
		public string EmailAddress {
			get { return m_email_address; } 
			set { m_email_address = value; } 
		}
		public bool Activated {
			get { return m_activated; } 
			set { m_activated = value; } 
		}
		[XmlIgnore()]
		public int DaysLeft {
			get { return m_days_left; } 
			set { m_days_left = value; } 
		}

		public License () { }
		public License (string license, string email) {
			m_license = license; 
			m_email_address = email;
		}

		/// <summary>
		/// Only a zero F1 result sets Activated and returns true; any other result returns false
		/// and leaves Activated as it was.
		/// </summary>
		public bool Activate ()
		{
			Xen service = new Xen ();
			Result res = new Result ();
			res = service.F1 (m_license);
			if (res.result == 0) //license OK
			{
				Activated = true;
				return true;
			}
			return false;
		}

		public int Validate (string email)
		{
			Xen service = new Xen ();
			Result res = new Result ();
			res = service.F2 (m_license, email);
			if (res.result == 0) //license OK
			{
				m_checked = true;
				m_days_left = res.days;
				// Example: days 61 stores -1 and days 60 stores 60; a non-zero result leaves
				// Checked and DaysLeft untouched.
				if (res.days > 60) {
					m_days_left = -1; //alert for unlimited
				}
			}
			return res.result;
		}

		public void Ping ()
		{
			try
			{
				Xen service = new Xen();
				service.F4(m_license);
			} 
			catch {}
		}
	}

}
