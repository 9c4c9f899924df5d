/*
 * List view of mail rows with a context menu for adding a sender's address or domain to the
 * friends list or blacklist, and for marking rows for deletion. Menu choices either raise events
 * for the owner to handle or set embedded check boxes in the Delete column, whose position comes
 * from the LVConfiguration column configuration. Each item's classification status drives delete
 * marking and background colour. DeleteSelectedItems turns checked boxes into the Delete flag on
 * each message. CreateMenu and LVConfiguration must be set up before the handlers and the delete
 * methods are used.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using ListViewEx;
using System.Drawing;

namespace MailRadar
{
	[System.Drawing.ToolboxBitmapAttribute(typeof(Control))]
	public sealed class ListViewMail : ListViewEx.ListViewEx
	{
		public event AddToThirdPartyListHandler AddToThirdPartyListEvent;
		public delegate void AddToThirdPartyListHandler(object sender, ListViewMailEventArgs fe);

		public event DeleteAllBlacklistedHandler DeleteAllBlacklistedEvent;
		public delegate void DeleteAllBlacklistedHandler();

		MenuItem AddToFriends;
		MenuItem AddDomainToFriends;
		MenuItem AddToBlack;
		MenuItem AddDomainToBlack;

		/// <summary>
		/// Must be assigned through LVConfiguration before the Delete column methods or
		/// UpdateStatusColumn run, because indexDeleteColumn dereferences it.
		/// </summary>
		private ListViewConfiguration lvConfiguration;

		//-------------------------------------------------------------------------------------------------------

		public enum lvMailColumnSignature {Delete, Size, Subject, From, To, Date, MessageId, ThirdPartyStatus, ISPSpamLevel, ISPSpamRating};
		//-------------------------------------------------------------------------------------------------------

		public sealed class ListViewMailEventArgs : EventArgs
		{
			/// <summary>
			/// Holds 2 for friends or 1 for blacklist, as chosen in AddThirdParty_Click, plus the
			/// sender's address or domain.
			/// </summary>
			public readonly int		IsnThirdPartyType;
			public readonly string	EmailAddress;

			public ListViewMailEventArgs(int type, string email)
			{
				IsnThirdPartyType = type;
				EmailAddress = email;
			}
			public ListViewMailEventArgs(){}
		}

		private void AddToThirdPartyListEvent_Event (int type, string email)
		{
			// Invokes the delegate with no null check, so a handler must be attached before any of
			// the add menu items is clicked.
			AddToThirdPartyListEvent (this, new ListViewMailEventArgs(type, email));
		}

		private void DeleteAllBlacklistedEvent_Event ()
		{
			// The same holds here: a handler must be attached before the menu item is used.
			DeleteAllBlacklistedEvent ();
		}


		/// <summary>
		/// Shared by the four add menu items. The sender's identity chooses the list and whether
		/// the address or the domain is sent. Example: Add Domain To BlackList gives type 1 and
		/// FromDomain(). A negative index means no selection, and an empty string raises nothing.
		/// </summary>
		private void AddThirdParty_Click(object sender, EventArgs e)
		{
			int idx = indexOfFirstSelected();
			if (idx > -1)
			{
				int type = 2; /* Add to friends by default*/
				if ((sender == AddToBlack) || (sender == AddDomainToBlack))
				{
					type = 1; /* Add to blacklist */						
				}
				string s = this[idx].Message.FromEmail();
				//if we need to add the 'FromDomain' instead of the email
				if ((sender == AddDomainToFriends) || (sender == AddDomainToBlack))
				{
					s = this[idx].Message.FromDomain();
				}
				if (s.Length > 0)
				{
					AddToThirdPartyListEvent_Event(type, s);						
				}
			}
		}

		private void DeleteAllBlacklisted_Click(object sender, EventArgs e)
		{
			DeleteAllBlacklistedEvent_Event();
		}

		//-------------------------------------------------------------------------------------------------------

		public void menuItemMarkForDeletion_Click(object sender, EventArgs e)
		{
			MarkSelectedItemForDeletion();
		}

		public void menuItemMarkAllForDeletion_Click(object sender, EventArgs e)
		{
			MarkAllDeleteColumn();
		}

		public void menuItemUnMarkAll_Click(object sender, EventArgs e)
		{
			UnMarkAllDeleteColumn();
		}

		public void CreateMenu()
		{
			// Must run before any add item is clicked, because AddThirdParty_Click compares sender
			// with the fields set here. Calling it again builds a new menu and new fields. The "-"
			// entries are separators.
			this.ContextMenu = new ContextMenu();

			AddToFriends = new MenuItem ("Add To Friends", new EventHandler (AddThirdParty_Click));
			this.ContextMenu.MenuItems.Add (AddToFriends);

			AddDomainToFriends = new MenuItem ("Add Domain To Friends", new EventHandler (AddThirdParty_Click));
			this.ContextMenu.MenuItems.Add (AddDomainToFriends);

			this.ContextMenu.MenuItems.Add ("-");
			
			AddToBlack = new MenuItem ("Add To BlackList", new EventHandler (AddThirdParty_Click));
			this.ContextMenu.MenuItems.Add (AddToBlack);

			AddDomainToBlack = new MenuItem ("Add Domain To BlackList", new EventHandler (AddThirdParty_Click));
			this.ContextMenu.MenuItems.Add (AddDomainToBlack);
			
			this.ContextMenu.MenuItems.Add ("-");

			this.ContextMenu.MenuItems.Add(new MenuItem("Mark this email for deletion", new EventHandler(menuItemMarkForDeletion_Click)));
			this.ContextMenu.MenuItems.Add(new MenuItem("Mark all emails for deletion", new EventHandler(menuItemMarkAllForDeletion_Click)));
			this.ContextMenu.MenuItems.Add(new MenuItem("Unmark all emails", new EventHandler(menuItemUnMarkAll_Click)));

			this.ContextMenu.MenuItems.Add (new MenuItem("Delete All Mail From Blacklisted Sources", new EventHandler(DeleteAllBlacklisted_Click)));
		}

		//-------------------------------------------------------------------------------------------------------

		public ListViewConfiguration LVConfiguration {get {return lvConfiguration;} set{lvConfiguration = value;}}

		//-------------------------------------------------------------------------------------------------------

		public ListViewItemMail this[int index] 
		{
			// The cast requires every row in Items to be a ListViewItemMail.
			get { return (ListViewItemMail)Items[index]; }
			set { Items[index] = value; }
		}

		//-------------------------------------------------------------------------------------------------------

		public int indexDeleteColumn ()
		{
			// Example: Delete at configuration index 0 gives list column 1, because AddColumns
			// inserts a zero-width blank column first. A result of -1, meaning no Delete column,
			// is returned unchanged and makes every caller do nothing.
			int deleteColumn = lvConfiguration.indexOfSignature((int)ListViewMail.lvMailColumnSignature.Delete);
			if (deleteColumn > -1)
			{
				deleteColumn++;//+1 because of the state display in listview header
			}
			return deleteColumn;
		}

		//uncheck any checkboxes
		public void UnMarkAllDeleteColumn ()
		{
			int deleteColumn = indexDeleteColumn();
			if (deleteColumn > -1)//delete column exists
			{
				for (int i = 0; i < Items.Count; i++)
				{
					GetEmbeddedCheckBox(Items[i], deleteColumn).Checked = false;
				}
			}
		}

		public void MarkAllDeleteColumn ()
		{
			int deleteColumn = indexDeleteColumn();
			if (deleteColumn > -1)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					GetEmbeddedCheckBox(Items[i], deleteColumn).Checked = true;
				}
			}
		}

		public void MarkSelectedItemForDeletion ()
		{
			int deleteColumn = indexDeleteColumn();
			if (deleteColumn > -1)
			{
				int idx = indexOfFirstSelected();
				if (idx > -1)
				{
					GetEmbeddedCheckBox(Items[idx], deleteColumn).Checked = true;
				}
			}
		}

		//if the email is blacklisted then mark it for deletion else unmark it
		public void MarkItemIfBlacklisted (int index)
		{
			int deleteColumn = indexDeleteColumn();
			if (deleteColumn > -1)
			{
				// Only BlackList status sets the mark; SpamCop and every other status clear it,
				// whereas ColourItem treats SpamCop like BlackList.
				if (this[index].Classification.status == (int)ListViewItemMail.ListViewItemMailStatus.BlackList)
				{//blacklisted
					GetEmbeddedCheckBox(Items[index], deleteColumn).Checked = true;
					return;
				}
				//not blacklisted.
				GetEmbeddedCheckBox(Items[index], deleteColumn).Checked = false;
			}
		}

		//mark every blacklisted email for deletion
		public void MarkAllBlacklistedItemsForDeletion()
		{
			int deleteColumn = indexDeleteColumn();
			if (deleteColumn > -1)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					// Only sets marks; rows that are not blacklisted keep whatever mark they
					// already had.
					if (this[i].Classification.status == (int)ListViewItemMail.ListViewItemMailStatus.BlackList)
					{//blacklisted
						GetEmbeddedCheckBox(Items[i], deleteColumn).Checked = true;
					}
				}
			}
		}

		//flags the emails marked for deletion; returns true if at least one was flagged, else returns false
		public bool DeleteSelectedItems ()
		{
			bool retval = false;
			int deleteColumn = indexDeleteColumn();
			if (deleteColumn > -1)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					if (GetEmbeddedCheckBox(Items[i], deleteColumn).Checked)
					{
						// Only flags the message; the row stays in the list and nothing is removed
						// here.
						this[i].Message.Delete = true;
						retval = true;
					}
				}
			}
			return retval;
		}

		//-------------------------------------------------------------------------------------------------------

		public void ColourItem(int index, Color c)
		{
			this[index].setBackColour(c);
		}

		public void ColourItem(int index, Color neutral, Color black, Color friend)
		{
			// Friend gets the friend colour, SpamCop and BlackList get the black colour, and
			// Unconfirmed or any other value gets the neutral colour.
			Color c = neutral;
			if (this[index].Classification.status == (int)ListViewItemMail.ListViewItemMailStatus.Friend)
			{
				c = friend;
			}
			else if (this[index].Classification.status == (int)ListViewItemMail.ListViewItemMailStatus.SpamCop)
			{
				c = black;
			}
			else if (this[index].Classification.status == (int)ListViewItemMail.ListViewItemMailStatus.BlackList)
			{
				c = black;
			}
			ColourItem(index, c);
		}

		public void UpdateStatusColumn (int index)//Status = 7
		{
			// UpdateSubItem writes only when the status column is visible, so a hidden status
			// column leaves the row unchanged.
			lvConfiguration.UpdateSubItem(this[index], (int)lvMailColumnSignature.ThirdPartyStatus, this[index].Classification.status_text);
		}

		public ListViewMail()
		{
			// SortOrder.None turns off the ListView's built-in sorting.
			Sorting = SortOrder.None;
		}
	}
}
