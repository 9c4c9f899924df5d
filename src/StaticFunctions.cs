/*
 * Shared helpers. Names holds the strings used to build registry paths and value names.
 * ViewProfile stores rectangles and integers under a Software subkey of HKEY_CURRENT_USER. General
 * checks numbers and email addresses, extracts domains and parses mail header dates into DateTime.
 */
using System;
using Microsoft.Win32;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Collections;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using MailRadar.XenXURL;
using ListViewEx;
using System.Runtime.InteropServices;
using System.Management;

namespace MailRadar
{
	//-------------------------------------------------------------------------------------------------------------------
	
	public sealed class Names
	{
		public static string Bounds = "Bounds";
		public static string Column = "Column";
		public static string WindowState = "WindowState";
		public static string X = "X";
		public static string Y = "Y";
		public static string Width = "Width";
		public static string Height = "Height";

		public static string Software = "Software\\";
	}

	//-------------------------------------------------------------------------------------------------------------------
	
	public sealed class ViewProfile
	{
		string subkey;
		public ViewProfile(string subkey)
		{
			this.subkey = subkey;
		}

		/// <summary>
		/// A rectangle is four values named by suffixing the field name; for example,
		/// Read("Bounds") reads BoundsX, BoundsY, BoundsWidth and BoundsHeight.
		/// </summary>
		public Rectangle Read(string fieldName) 
		{
			return new Rectangle(ReadInt(fieldName + Names.X), 
				ReadInt(fieldName + Names.Y), 
				ReadInt(fieldName + Names.Width), 
				ReadInt(fieldName + Names.Height));
		}

		public void Write(string fieldName, Rectangle rect) 
		{ 
			Write(fieldName + Names.X, rect.X); 
			Write(fieldName + Names.Y, rect.Y); 
			Write(fieldName + Names.Width, rect.Width); 
			Write(fieldName + Names.Height, rect.Height);
		}

		public int ReadInt(string fieldName)
		{ 
			// Expects the key and the value to exist, as Write creates them. The unboxing cast
			// also requires a 32-bit integer value; otherwise an exception propagates.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SubKey))
			{
				return (int)key.GetValue(fieldName); 
			}
		}

		public void Write(string fieldName, int value) 
		{
			// CreateSubKey opens the key or creates it if it is missing, and each value write
			// opens and disposes the key on its own.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SubKey))
			{
				key.SetValue(fieldName, value); 
			}
		}

		public string SubKey {
			get {
				return Names.Software + subkey;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------------

	public sealed class General
	{
		public static bool IsNumeric (Object Expression) 
		{ 
			// Convert.ToString of null gives an empty string, so null returns false.
			// NumberStyles.Any with the invariant culture also accepts signs, exponents, currency
			// symbols, parentheses and comma thousands separators.
			return double.TryParse(Convert.ToString(Expression), 
				System.Globalization.NumberStyles.Any,
				System.Globalization.NumberFormatInfo.InvariantInfo, 
				out double dNum);
		}

		public static string ExtractDomain(string email)
		{
			email = email.Trim();
			// Uses the first '@'. Text with no '@', or text that ends in it, returns an empty
			// string; a null argument throws at Trim.
			int domainStart = email.IndexOf('@');
			if (domainStart > -1)
			{
				domainStart++;//do not include the '@'
				if (domainStart < email.Length)
				{
					return email.Substring(domainStart);
				}
			}
			return string.Empty;
		}
		// this function returns true if the email address holds exactly one '@' and otherwise only letters, digits, '.' and '_'
		public bool ValidateEmail(string emailAddress)
		{	
			// matches records whether an '@' has been seen. A second '@' returns false at once,
			// and none by the end returns false, so an empty or whitespace-only string is
			// rejected. Where the '@' sits is not checked.
			int matches = 0;
			emailAddress = emailAddress.Trim();
			for (int i = 0; i < emailAddress.Length; i++)
			{
				string nextChar = emailAddress.Substring(i, 1);
				if (nextChar.Equals(""))
				{
					return false;
				}
				else if (!IsAlphaNumeric(nextChar))
				{
					if (nextChar.Equals("@"))
					{
						if (matches == 1)
						{
							return false;
						}
						matches = 1;
					}
					else if (!nextChar.Equals(".") && !nextChar.Equals("_"))
					{
						return false;
					}
				}
			}
			if (matches == 0)
			{
				return false;
			}
			return true;
		}

		// this function checks the string for any characters other than a-Z or 1-0 
		public bool IsAlphaNumeric(string strToCheck)
		{
			// Matches any character outside ASCII letters and digits, so an empty string counts as
			// alphanumeric.
			Regex objAlphaNumericPattern = new Regex(@"[^a-zA-Z0-9]");
			return !objAlphaNumericPattern.IsMatch(strToCheck);
		}
		
		//this functions parses the Date string and represent it as a DateTime object
		public static DateTime ParseDate (string date)
		{
			try
			{
				// Any failure below, including null input, too few tokens or an unparsable number,
				// falls to the catch and returns the current local time.
				char[] separators = " ,.:".ToCharArray ();
				string[] arrayDate = date.Split (separators);
				ArrayList arrayDate2 = new ArrayList (arrayDate);
				Regex numberPattern = new Regex(@"^\d+$");
				int cnt;
				for (cnt = 0; cnt < arrayDate2.Count; cnt++)
				{
					arrayDate2[cnt] = ((string)arrayDate2[cnt]).Trim ();
					arrayDate2[cnt] = ((string)arrayDate2[cnt]).ToUpper ();
					// Adjacent separators, such as a comma followed by a space, produce the empty
					// tokens removed here; the token moved into this place is looked at next.
					if (((string)arrayDate2[cnt]).Length < 1)
					{
						arrayDate2.RemoveAt (cnt);
						cnt--;
					}
				}
				// Up to two leading non-numeric tokens are dropped, so that the first numeric
				// token ends up at index 0.
				Match m = numberPattern.Match((string)arrayDate2[0]);
				if (!m.Success)
				{
					arrayDate2.RemoveAt(0);//get rid of the day
				}
				m = numberPattern.Match((string)arrayDate2[0]);
				if (!m.Success)
				{
					arrayDate2.RemoveAt(0);//get rid of the day
				}
				// Throws when the first kept token is not an integer, which ends in the catch.
				Convert.ToInt32((string)arrayDate2[0]);
				// Tokens 0 to 2 are joined without separators and parsed for the date part. Tokens
				// 3 to 5 become hour, minute and second, and any later tokens are ignored.
				string shortDate = (string)arrayDate2[0] + (string)arrayDate2[1] + (string)arrayDate2[2];
				DateTime workDate = DateTime.Parse(shortDate);
				return new DateTime(workDate.Year, 
									workDate.Month,
									workDate.Day,
									Convert.ToInt32((string)arrayDate2[3]),
									Convert.ToInt32((string)arrayDate2[4]),
									Convert.ToInt32((string)arrayDate2[5]));
			}
			catch {}
			return DateTime.Now;
		}
	}	

}
