using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;
using ListViewEx;

namespace MailRadar
{
	/// <summary>
	/// Pairs a column Signature with the text to show in that column. AddData matches items by
	/// Signature, not by their position.
	/// </summary>
	public sealed class DataItem 
	{
		private int		signature;
		private string	datavalue;

		public int Signature 
		{
			get { return signature;}
		}
		public string Datavalue 
		{
			get { return datavalue;}
		}

		public DataItem (int sig, string val)
		{
			signature = sig;
			datavalue = val;
		}
	}
	//-------------------------------------------------------------------------------------------------------------------

	[Serializable()]
	public sealed class ListViewConfiguration
	{
		/// <summary>
		/// Assigned only in AddColumns, so RemoveColumnClick requires AddColumns to have run first.
		/// </summary>
		ListViewSortManager m_sortMgr;

		[XmlArrayItem(typeof(ListViewColumnConfiguration))]
		public ListViewColumnConfigurationList m_listViewColumnConfigurations;

		public void RemoveColumnClick ()
		{
			m_sortMgr.RemoveColumnClick();
		}

		public void Add (ListViewColumnConfiguration l)
		{
			m_listViewColumnConfigurations.Add(l);
		}

		public void AddColumns (ListView lv)
		{
			lv.Items.Clear();
			lv.Columns.Clear();

			m_listViewColumnConfigurations.Sort(); //sort by 'Order' attribute
			
			// One extra slot holds the leading state column. When columns are hidden, the trailing
			// slots stay null.
			Type[] sortTypes = new Type[m_listViewColumnConfigurations.Count + 1];

			int cnt = 0;
			// This zero-width first column holds the row state and shifts every configured column
			// right by one. indexDeleteColumn and UpdateSubItem both allow for that shift.
			lv.Columns.Add("",0,HorizontalAlignment.Center);
			sortTypes[cnt++] = typeof(ListViewTextSort);
			for (int i = 0; i < m_listViewColumnConfigurations.Count; i++)
			{
				if (m_listViewColumnConfigurations[i].Visible)
				{
					lv.Columns.Add(
						m_listViewColumnConfigurations[i].Heading, 
						m_listViewColumnConfigurations[i].Width, 
						m_listViewColumnConfigurations[i].Alignment);
					sortTypes[cnt++] = m_listViewColumnConfigurations[i].SortTypeType;
				}
			}
			m_sortMgr = new ListViewSortManager(lv, sortTypes);
		}

		public void AddData (ListViewItemMail lvi, ArrayList dataitems)
		{
			// Sorting with the same comparer keeps subitem order aligned with the column order
			// AddColumns used, as long as Order has not changed since.
			m_listViewColumnConfigurations.Sort(); //sort by 'Order' attribute
			for (int i = 0; i < m_listViewColumnConfigurations.Count; i++)
			{
				for (int j = 0; j < dataitems.Count; j++)
				{
					if (m_listViewColumnConfigurations[i].Signature == ((DataItem)dataitems[j]).Signature)
					{
						if (!m_listViewColumnConfigurations[i].Visible)
						{
							// A hidden column gets no subitem, keeping subitems aligned with the
							// visible columns.
							break;
						}
						lvi.SubItems.Add(((DataItem)dataitems[j]).Datavalue);
						break;
					}
				}
			}
		}

		public void UpdateSubItem (ListViewItemMail lvi, int signature, string val)
		{
			int notvisiblecount = 0;
			for (int i = 0; i < m_listViewColumnConfigurations.Count; i++)
			{
				if (!m_listViewColumnConfigurations[i].Visible)
				{
					notvisiblecount++;
				}
				if ((m_listViewColumnConfigurations[i].Signature == signature) && (m_listViewColumnConfigurations[i].Visible))
				{//skip the invisible columns so that grid positions and subitem indexes match.
					// Example: with columns visible, hidden, visible and i = 2, notvisiblecount is
					// 1, so subitem 2 is set. That is the second visible column after the state
					// subitem.
					lvi.SubItems[i+1-notvisiblecount].Text = val;
				}
			}
		}

		//Find the specified heading and return the index
		public int Find (string heading)
		{
			for (int i = 0; i < m_listViewColumnConfigurations.Count; i++)
			{
				if (m_listViewColumnConfigurations[i].Heading == heading)
				{
					return i;
				}
			}
			return -1;
		}

		//In a collection of hidden and visible columns we need to search within the set of visible columns and return the next lower or higher index 
		//eg: indexes 0 1 2 3 vis hid vis 		 if we look for the higher visible index of 1 we should return 2.
		private int FindNextLowerVisibleIndex(int currentIndex)
		{
			// The loop stops before index 0, so the first column is never a swap target.
			for (int i = currentIndex - 1; i > 0; i--)
			{
				if (m_listViewColumnConfigurations[i].Visible)
				{
					return i;
				}
			}
			// Returning currentIndex tells MoveUp and MoveDown that there is nothing to swap with.
			return currentIndex;
		}
		private int FindNextHigherVisibleIndex(int currentIndex)
		{
			for (int i = currentIndex + 1; i < m_listViewColumnConfigurations.Count; i++)
			{
				if (m_listViewColumnConfigurations[i].Visible)
				{
					return i;
				}
			}
			return currentIndex;
		}
		//swaps the ordering columns with the next lower column
		public void MoveUp (int index)
		{
			// Only the Order values are swapped. List positions change at the next Sort, so
			// AddColumns must run to show the move.
			int newIndex = FindNextLowerVisibleIndex(index);
			if (newIndex != index)
			{
				int t = m_listViewColumnConfigurations[index].Order;
				m_listViewColumnConfigurations[index].Order=m_listViewColumnConfigurations[newIndex].Order;
				m_listViewColumnConfigurations[newIndex].Order = t;
			}
		}
		//swaps the ordering columns with the next higher column
		public void MoveDown (int index)
		{
			// The first column stays first as well: every row keeps its Delete check box in list
			// column 1
			int newIndex = FindNextHigherVisibleIndex(index);
			if (newIndex != index && index > 0)
			{
				int t = m_listViewColumnConfigurations[index].Order;
				m_listViewColumnConfigurations[index].Order=m_listViewColumnConfigurations[newIndex].Order;
				m_listViewColumnConfigurations[newIndex].Order = t;
			}
		}

		//used to get the index of a signature.
		public int indexOfSignature (int signature)
		{
			// The index is a position in the list as last sorted and counts hidden columns.
			for (int i = 0; i < m_listViewColumnConfigurations.Count; i++)
			{
				if (m_listViewColumnConfigurations[i].Signature == signature)
				{
					return i;
				}
			}
			return -1;
		}
	
		public ListViewConfiguration ()
		{
			m_listViewColumnConfigurations = new ListViewColumnConfigurationList();
		}

	}
}
