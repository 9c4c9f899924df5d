using System;
using System.Windows.Forms;

namespace MailRadar
{
	/// <summary>
	/// Sorts a list view column that holds spam ratings such as "85%".
	/// </summary>
	public class ListViewSpamRatingSort : ListViewTextSort
	{
		#region Constructors
		/// <summary>
		/// ListViewSpamRatingSort Constructor
		/// </summary>
		/// <param name="sortColumn">
		/// The Column that will be sorted on this listview instance.
		/// </param>
		/// <param name="ascending">
		/// The direction that the items will be sorted. ( bool ascending = true; or bool descending = false; )
		/// </param>
		public ListViewSpamRatingSort( int sortColumn, bool ascending ) : base( sortColumn, ascending ) {}
		#endregion

		/// <summary>
		/// Any value Convert.ToInt32 rejects, such as "12.5" or a number beyond the Int32 range,
		/// counts as not an integer here.
		/// </summary>
		public static bool IsInteger(string theValue) 
		{ 
			try { 
				Convert.ToInt32(theValue); 
				return true; 
			} catch { 
				return false; 
			} 
		}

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
		/// int 0 = both ratings are equal
		/// int -1 = lhs is lower than rhs
		/// int 1 = lhs is higher than rhs
		/// </returns>
		protected override int OnCompare( string lhs, string rhs ) {
			char[] Chars = {'%'};
			string lhsr = lhs.Trim(Chars);
			string rhsr = rhs.Trim(Chars);
			// An unreadable rating is set to "0" before parsing, so it sorts with real zero
			// ratings and never throws.
			if (!(IsInteger(lhsr))) {
				lhsr = "0";
			}
			if (!(IsInteger(rhsr))) {
				rhsr = "0";
			}
			// Both sides are now integer text, so the parse cannot fail. For example, "85%"
			// against "abc" compares 85 with 0 and returns 1.
			double testDif = double.Parse(lhsr)-double.Parse(rhsr);
			if (testDif > 0)
				return 1;
			if (testDif < 0)
				return -1;
			return 0;
 		}
		#endregion
	}
}
