/*
 * Links the third-party list views and the mail list to the XML database. An add, delete or clear
 * from any view is written to the database first. It is then repeated in every ThirdPartyListView,
 * and the main form recolours the mail list. The constructor subscribes every handler, so the
 * controller must be created once the views and database exist. Keeping all changes in
 * NewThirdParty, DeleteThirdParty and DeleteAllThirdParties keeps the stored list and the views in
 * step.
 */
using MailRadar.Views;
using MailRadar.XmlDatabase;
using System.Windows.Forms;

namespace MailRadar 
{
	public sealed class ApplicationEventsController
	{
		// links usercontrols within ListMailView(listview)
		// links ListViewMail(listview)
		// hooks in listview controls - mdi parent is cobbled together, messy
		private MainForm m_mf;
		private MailRadar.Views.ThirdPartyListView[] m_ThirdPartyListViews;
		private ListViewMail m_ListViewMail;
		private XMLDatabase m_base;

		public void NewThirdParty(ThirdParty tp) {
			// Deleting by email address first means adding an existing address replaces its entry
			// instead of duplicating it.
			m_base.DeleteThirdParty(tp.EmailAddress);
			m_base.AddThirdParty(tp);
			// Every view is told, including the one that raised the event.
			for(int i=0;i<m_ThirdPartyListViews.Length;i++)
				m_ThirdPartyListViews[i].NewThirdParty(tp);
		}

		public void DeleteThirdParty(ThirdParty tp) {
			m_base.DeleteThirdParty(tp.EmailAddress);
			for(int i=0;i<m_ThirdPartyListViews.Length;i++)
				m_ThirdPartyListViews[i].RemoveThirdParty(tp);
		}

		public void DeleteAllThirdParties(int isnType) {
			m_base.DeleteThirdParties(isnType);
			for(int i=0;i<m_ThirdPartyListViews.Length;i++)
				m_ThirdPartyListViews[i].RemoveAllThirdParties(isnType);
		}

		private void NewItem_Event(object sender, ThirdPartyListView.ThirdPartyListViewEventArgs fe) {
			NewThirdParty(fe.m_ThirdParty);
			// Recolouring comes after the database change so the mail list reflects it.
			m_mf.ColourListViewMail();
		}

		private void DeleteItem_Event(object sender, ThirdPartyListView.ThirdPartyListViewEventArgs fe) {
			DeleteThirdParty(fe.m_ThirdParty);
			m_mf.ColourListViewMail();
		}

		private void Clear_Event(object sender, ThirdPartyListView.ThirdPartyListViewEventArgs fe) {
			DeleteAllThirdParties(fe.m_IsnType);
			m_mf.ColourListViewMail();
		}

		private void ListViewMail_AddToThirdPartyListEvent_Event(object sender, ListViewMail.ListViewMailEventArgs fe) {
			NewThirdParty(new ThirdParty(0, fe.IsnThirdPartyType, fe.EmailAddress));
			m_mf.ColourListViewMail();
		}

		private void ListViewMail_DeleteAllBlacklistedEvent_event() {
			m_ListViewMail.MarkAllBlacklistedItemsForDeletion();
			// Marks the blacklisted mails, then raises the main form's toolbar handler as if the
			// Delete button were clicked. Deletion therefore follows the same path as a user
			// click.
			m_mf.ToolBarMainFormButtonClick(this, new ToolBarButtonClickEventArgs(m_mf.toolBarDelete));
		}

		public ApplicationEventsController(MainForm m, ListViewMail listViewMail, XMLDatabase xmlbase, ThirdPartyListView[] thirdPartyListViews) {
			m_mf = m;
			m_ListViewMail = listViewMail;
			m_ThirdPartyListViews = thirdPartyListViews;
			m_base = xmlbase;
			// Every view's add, delete and clear events come through the handlers above.
			for(int i=0;i<thirdPartyListViews.Length;i++) {
				thirdPartyListViews[i].FireNewItemEvent+=new ThirdPartyListView.FireNewItemHandler(NewItem_Event);
				thirdPartyListViews[i].FireDeleteItemEvent+=new ThirdPartyListView.FireDeleteItemHandler(DeleteItem_Event);
				thirdPartyListViews[i].FireClearEvent+=new ThirdPartyListView.FireClearHandler(Clear_Event);
			}

			m_ListViewMail.AddToThirdPartyListEvent+=new MailRadar.ListViewMail.AddToThirdPartyListHandler(ListViewMail_AddToThirdPartyListEvent_Event);
			m_ListViewMail.DeleteAllBlacklistedEvent+=new MailRadar.ListViewMail.DeleteAllBlacklistedHandler(ListViewMail_DeleteAllBlacklistedEvent_event);
		}
	}
}
