using System;
using System.Windows.Forms;

namespace MailRadar
{
	/// <summary>
	/// Sorts a list view column that holds e-mail sizes such as "12k".
	/// </summary>
	public class ListViewEmailSizeSort : ListViewTextSort
	{
		#region Constructors
		/// <summary>
		/// ListViewEmailSizeSort Constructor
		/// </summary>
		/// <param name="sortColumn">
		/// The Column that will be sorted on this listview instance.
		/// </param>
		/// <param name="ascending">
		/// The direction that the items will be sorted. ( bool ascending = true; or bool descending = false; )
		/// </param>
		public ListViewEmailSizeSort( int sortColumn, bool ascending ) : base( sortColumn, ascending ) {
		}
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
		/// int 0 = both sizes are equal
		/// int -1 = lhs is smaller than rhs
		/// int 1 = lhs is larger than rhs
		/// </returns>
		protected override int OnCompare( string lhs, string rhs ) {
			// Trim takes away only a lowercase 'k' at either end, so a value like "12K" or "12 kb"
			// keeps its letters and makes the parse fail.
			char[] Chars = {'k'};
			string lhsr = lhs.Trim(Chars);
			string rhsr = rhs.Trim(Chars);
			// The parse uses the current culture and throws on text it cannot read, so every cell
			// in this column must hold a plain number before the "k".
			double testDif = double.Parse(lhsr)-double.Parse(rhsr);
			// The sign of the difference gives the order, for example "12k" against "9k" gives 3
			// and returns 1.
			if (testDif > 0)
				return 1;
			if (testDif < 0)
				return -1;
			return 0;
		}
		#endregion
	}
}
