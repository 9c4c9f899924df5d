using System;
using System.Collections;
using System.Windows.Forms;

namespace MailRadar
{
	/// <summary>
	/// Sorts a list view when a column header is clicked, using the comparer type given for that
	/// column. A second click on the same column reverses the order; a null type leaves the column
	/// unsorted.
	/// </summary>
	public sealed class ListViewSortManager
	{
		private ListView m_list;
		private Type[] m_sortTypes;
		private int m_column = -1;
		private bool m_ascending = true;

		/// <param name="sortTypes">
		/// One comparer type a column, each built with (int column, bool ascending).
		/// </param>
		public ListViewSortManager( ListView list, Type[] sortTypes ) {
			m_list = list;
			m_sortTypes = sortTypes;
			m_list.ColumnClick += new ColumnClickEventHandler(OnColumnClick);
		}

		public void RemoveColumnClick() {
			m_list.ColumnClick -= new ColumnClickEventHandler(OnColumnClick);
		}

		private void OnColumnClick( object sender, ColumnClickEventArgs e ) {
			if (e.Column >= m_sortTypes.Length || m_sortTypes[e.Column] == null)
				return;
			m_ascending = (e.Column == m_column) ? !m_ascending : true;
			m_column = e.Column;
			// Setting a new sorter sorts the list.
			m_list.ListViewItemSorter = (IComparer)Activator.CreateInstance(m_sortTypes[e.Column], new object[] { e.Column, m_ascending });
		}
	}
}
