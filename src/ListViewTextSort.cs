using System;
using System.Windows.Forms;
using System.Collections;

namespace MailRadar
{
	/// <summary>
	/// Compares rows by the text of one subitem. A row with too few subitems is treated as having
	/// an empty cell.
	/// </summary>
	public class ListViewTextSort : IComparer
	{
		private int m_column;
		private bool m_ascending;

		public ListViewTextSort(int sortColumn, bool ascending)
		{
			m_column = sortColumn;
			m_ascending = ascending;
		}

		// IComparer interface
		public int Compare(object lhs, object rhs)
		{
			// Cast back to the ListViewItem type.
			ListViewItem lvleft = lhs as ListViewItem;
			ListViewItem lvright = rhs as ListViewItem;

			// Ensure that these are ListViewItems
            if( null == lvleft || null == lvright)
                return 0;

			// Get the ListViewItem.SubItems collections.  The subitems are strings collected
			//  from the ListViewItem's gerneral properties.
			ListViewItem.ListViewSubItemCollection subleft = lvleft.SubItems;
			ListViewItem.ListViewSubItemCollection subright = lvright.SubItems;

			// if(column index exists) then get the text of the subitem, otherwise use String.Empty
			string col_val_left  = (subleft.Count > m_column) ? subleft[m_column].Text : String.Empty;
			string col_val_right = (subright.Count > m_column) ? subright[m_column].Text : String.Empty;

			int result = 0;
			// An empty cell bypasses OnCompare and sorts before any non-empty one, so subclasses
			// such as ListViewDateSort never have to parse an empty string.
			if (col_val_left.Length == 0 || col_val_right.Length == 0)
			{
				result = col_val_left.CompareTo(col_val_right);
			}
			else
			{
				result = OnCompare(col_val_left, col_val_right);
			}
			// Ensure not to invert the result if our sort order is already descending.
			if (!m_ascending)
				result = -result;

			return result;
		}

		// this method is sensetive to localization and
		// uses the current culture.
		protected virtual int OnCompare(string lhs, string rhs)
		{
			return string.Compare(lhs, rhs, false);
		}
	}
	public class ListViewTextCaseInsensitiveSort : ListViewTextSort
	{
		public ListViewTextCaseInsensitiveSort(int sortColumn, bool ascending) : base(sortColumn, ascending){}

		protected override int OnCompare(string lhs, string rhs)
		{
			// The comparison ignores case but still uses the current culture.
			return string.Compare(lhs, rhs, true);
		}
	}

	public class ListViewDateSort : ListViewTextSort
	{
		public ListViewDateSort(int sortColumn, bool ascending) : base(sortColumn, ascending){}

		protected override int OnCompare(string lhs, string rhs)
		{
			// DateTime.Parse uses the current culture and throws on text it cannot read. That
			// exception propagates out of the sort.
			return DateTime.Parse(lhs).CompareTo(DateTime.Parse(rhs));
		}
	}
}
