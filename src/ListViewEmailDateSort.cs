using System;
using System.Windows.Forms;

namespace MailRadar
{
	/// <summary>
	/// Sorts a list view column that holds e-mail dates.
	/// </summary>
	public class ListViewEmailDateSort : ListViewTextSort
	{
		#region Constructors
		/// <summary>
		/// ListViewEmailDateSort Constructor
		/// </summary>
		/// <param name="sortColumn">
		/// The Column that will be sorted on this listview instance.
		/// </param>
		/// <param name="ascending">
		/// The direction that the items will be sorted. ( bool ascending = true; or bool descending = false; )
		/// </param>
		public ListViewEmailDateSort( int sortColumn, bool ascending ) : base( sortColumn, ascending ) {}
		#endregion

		#region Methods
		/// <summary>
		/// OnCompare
		/// </summary>
		/// <param name="lhs">
		/// The lhs (left hand side) is the Sub Item row string value on the left side of the equation when the event was called.
		/// </param>
		/// <param name="rhs">
		/// The rhs (right hand side) is the Sub Item row string value on the right side of the equation when the event was called.
		/// </param>
		/// <returns>
		/// Less than 0 if lhs is earlier than rhs, 0 if both dates are equal,
		/// greater than 0 if lhs is later than rhs.
		/// </returns>
		protected override int OnCompare( string lhs, string rhs ) {
			// DateTime.Parse reads the text using the current culture and throws on an empty or
			// unreadable cell, so a single bad date ends the sort.
			DateTime lhsr = DateTime.Parse(lhs);
			DateTime rhsr = DateTime.Parse(rhs);
			// CompareTo gives the order of the dates themselves rather than of their text.
			return lhsr.CompareTo(rhsr);
		}
		#endregion
	}
}
