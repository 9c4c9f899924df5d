/*
 * One mail row: keeps its EmailMessage and a changeable classification, with blank item text for
 * the leading list column. ListViewMail compares classification status with this enum's values,
 * Unconfirmed 0 to SpamCop 3.
 */
using System.Windows.Forms;
using ListViewEx;
using MailRadar;
using MailRadar.EvdaNix;

namespace MailRadar
{
	public sealed class ListViewItemMail : ListViewItemEx 
	{
		EmailMessage m_msg;
		MainForm.EmailClassification m_classification;

		public EmailMessage Message {get {return m_msg;}}
		public MainForm.EmailClassification Classification {get {return m_classification;} set{m_classification = value;}}

		public ListViewItemMail(EmailMessage msg, MainForm.EmailClassification c)
			: base("")
		{
			m_msg = msg;
			m_classification = c;
		}
		//-------------------------------------------------------------------------------------------------------
		public enum ListViewItemMailStatus {Unconfirmed, Friend, BlackList, SpamCop}
	}
}
