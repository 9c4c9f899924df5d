/*
 * Shows one type of third party as a list of email addresses, with a context menu to add, delete
 * or clear entries. Each change made from the menu updates the list first and then raises
 * FireNewItemEvent, FireDeleteItemEvent or FireClearEvent, so outside code can store it.
 * NewThirdParty, RemoveThirdParty and RemoveAllThirdParties apply changes made elsewhere, keeping
 * only entries whose type matches TypeIsn. Every item is a ThirdPartyListViewItemEx, which
 * FindItem and ThirdParty(int) rely on.
 */
using ListViewEx;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Windows.Forms;

namespace MailRadar.Views
{
	public sealed class ThirdPartyListView : ListViewEx.ListViewEx
	{
		public delegate void FireNewItemHandler(object sender, ThirdPartyListViewEventArgs fe);
        public delegate void FireDeleteItemHandler(object sender, ThirdPartyListViewEventArgs fe);
        public delegate void FireClearHandler(object sender, ThirdPartyListViewEventArgs fe);

		public event FireNewItemHandler FireNewItemEvent;
		/// <summary>
		/// The event is invoked without a null check, so a handler must be attached before the menu
		/// can raise it; the same holds for the other two events.
		/// </summary>
		private void FireNewItem_Event(ThirdParty t)
		{
			FireNewItemEvent(this, new ThirdPartyListViewEventArgs(t));
		}

        public event FireDeleteItemHandler FireDeleteItemEvent;
		private void FireDeleteItem_Event(ThirdParty t)
		{
            FireDeleteItemEvent(this, new ThirdPartyListViewEventArgs(t));
		}

        public event FireClearHandler FireClearEvent;
		private void FireClear_Event(int isnType)
		{
			FireClearEvent(this, new ThirdPartyListViewEventArgs(isnType));
		}
		

		/// <summary>
		/// Each constructor sets one field. The other keeps its default of null or 0.
		/// </summary>
		public sealed class ThirdPartyListViewEventArgs: EventArgs
		{
			public ThirdParty m_ThirdParty;
			public int m_IsnType;
			public ThirdPartyListViewEventArgs(ThirdParty t)
			{
				this.m_ThirdParty = t;
			}
			public ThirdPartyListViewEventArgs(int isnType)
			{
				this.m_IsnType = isnType;
			}
		}
		
		/// <summary>
		/// Set only by the int constructor; the parameterless one leaves it 0.
		/// </summary>
		int m_TypeIsn;
		public int TypeIsn
		{
			get
			{
				return this.m_TypeIsn;
			}
		}

		
		/// <summary>
		/// FindItem returns Items.Count when the address is absent. For example, with 3 items and
		/// no match, ind is 3: a matching type adds the item, and a different type removes nothing.
		/// </summary>
		public void NewThirdParty(ThirdParty tp)
		{
			//Find if in list view - if not add..
			int ind = this.FindItem(tp.EmailAddress);
			if (tp.isnThirdPartyType == this.m_TypeIsn)
			{
				if (ind >= this.Items.Count) this.Items.Add(new ThirdPartyListViewItemEx(tp));
			}
			else
			{
				if (ind < this.Items.Count) this.Items.RemoveAt(ind);
			}
		}


		public void RemoveThirdParty(ThirdParty tp)
		{
            int ind = this.FindItem(tp.EmailAddress);
			if (ind < this.Items.Count) this.Items.RemoveAt(ind);
		}

		public void RemoveAllThirdParties(int isnType)
		{
			if (isnType == this.m_TypeIsn) this.Items.Clear();
		}

		/// <summary>
		/// Loads every entry given, without filtering by type.
		/// </summary>
		public void Load(ThirdPartyList list)
		{
			this.Items.Clear();
			for (int i=0; i < list.Count;i++)
			{
                this.Items.Add(new ThirdPartyListViewItemEx(list[i]));
			}
		}


		public ThirdParty ThirdParty(int index)
		{
			// index must be a valid item index.
			return ((ThirdPartyListViewItemEx)this.Items[index]).ThirdParty;
		}


        /// <summary>
        /// Exact, case-sensitive comparison. Returns Items.Count as the not-found value, so callers
        /// test ind &lt; Items.Count.
        /// </summary>
        private int FindItem(string emailaddress)
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (((ThirdPartyListViewItemEx)this.Items[i]).ThirdParty.EmailAddress == emailaddress)
                {
                    return i;
                }
            }
            return (this.Items.Count);
        }
        #region Context Menu

        #region Event Handling
		MenuItem Addmenu;
        MenuItem Clearmenu;
        MenuItem Deletemenu;
		
		/// <summary>
		/// Reopens the dialog until it returns an empty email. Each address entered is added
		/// locally and reported, using two separate ThirdParty instances built from the same
		/// values.
		/// </summary>
		private void Add_Click(object sender, EventArgs e)
		{
			//Launch import dialog
			FormAddFriend fd = new FormAddFriend();
			do
			{
				fd.email = "";
				fd.ShowDialog(this);
				if (fd.email.Length > 0) 
				{
                    this.NewThirdParty(new ThirdParty(0, this.m_TypeIsn, fd.email));
					this.FireNewItem_Event(new ThirdParty(0, this.m_TypeIsn, fd.email));
				}
			}
			while (fd.email.Length > 0);
			fd.Dispose();
		}

		/// <summary>
		/// The list is cleared before the event is raised.
		/// </summary>
		private void Clear_Click(object sender, EventArgs e)
		{
			//Delete all items from list
			DialogResult dr = MessageBox.Show("Delete all ?", "Clear List",
				MessageBoxButtons.YesNo, MessageBoxIcon.Hand, 
				MessageBoxDefaultButton.Button1);
			if (dr == DialogResult.Yes) 
			{
                this.RemoveAllThirdParties(this.m_TypeIsn);
				this.FireClear_Event(this.m_TypeIsn);
			}
        }
        /// <summary>
        /// MultiSelect is off, so the first selected row is the only one.
        /// </summary>
        private void Delete_Click(object sender, EventArgs e)
        {
            //Delete items from list
            int i = this.indexOfFirstSelected();
            if (i > -1)
            {
                ThirdParty tp = this.ThirdParty(i);
                this.RemoveThirdParty(tp);
                this.FireDeleteItem_Event(tp);
            }
        }


        /// <summary>
        /// Delete and Clear are enabled only when the list has items; Add stays enabled.
        /// </summary>
        private void ContextMenu_Popup(object sender, EventArgs e)
        {
			//Refresh
            if (this.Items.Count > 0) 
			{
                Clearmenu.Enabled = true;
                Deletemenu.Enabled = true;
			}
			else
			{
				Clearmenu.Enabled = false;
                Deletemenu.Enabled = false;
			}

        }
        #endregion

		#region Constructors
		/// <summary>
		/// Chaining to this() builds the columns first.
		/// </summary>
		public ThirdPartyListView(int type) : this()
		{
			this.m_TypeIsn = type;
            Addmenu = new MenuItem("Add", new EventHandler(Add_Click));
            Clearmenu = new MenuItem("Clear", new EventHandler(Clear_Click));
            Deletemenu = new MenuItem("Delete", new EventHandler(Delete_Click));
            this.ContextMenu = new ContextMenu();
            this.ContextMenu.MenuItems.Add(Addmenu);
            this.ContextMenu.MenuItems.Add(this.Deletemenu);
            this.ContextMenu.MenuItems.Add(this.Clearmenu);
            ContextMenu.Popup += new EventHandler(ContextMenu_Popup);

        }
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// Column 0 has width 0 and holds the empty item text; the address shows in column 1.
        /// ListViewEx keeps column 0 at 0 and stretches column 1 on each paint.
        /// </summary>
        public ThirdPartyListView()
        {
            
            ColumnHeader ch1 = new ColumnHeader();
            ch1.Text = "Email / Domain";
            ch1.Width = 200;
            ColumnHeader ch0 = new ColumnHeader();
            ch0.Text = "";
            ch0.Width = 0;

            this.Columns.AddRange(new ColumnHeader[] {ch0, ch1});
	
			this.Dock = DockStyle.Fill;
            this.FullRowSelect = true;
            this.Location = new System.Drawing.Point (0,0);
            this.MultiSelect = false;
            this.BorderStyle = BorderStyle.None;
        }

        #endregion


        #region ThirdPartyListViewItemEx
        /// <summary>
        /// Keeps the source ThirdParty beside its row, so a row index leads back to the object it
        /// shows.
        /// </summary>
        private sealed class ThirdPartyListViewItemEx : ListViewItemEx
        {
            public ThirdParty ThirdParty;
            public ThirdPartyListViewItemEx(ThirdParty tp)
                : base(tp.EmailAddress)
            {
                this.ThirdParty = tp;
            }
        }

        #endregion
    }
}
