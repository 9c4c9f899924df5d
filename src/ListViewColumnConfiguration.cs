/*
 * Describes list view columns in a form XmlSerializer can save and restore. Each column carries a
 * Signature, visibility, display Order, heading, width, alignment and an integer sort type. The
 * list keeps entries in an ArrayList and sorts them by Order through the nested comparer. The
 * stored sort type is a sort manager's position in ListSortManagerTypes, and SortTypeType maps it
 * back to the Type.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MailRadar
{
	[Serializable()]
	[XmlInclude(typeof(ListViewColumnConfiguration))]
	public sealed class ListViewColumnConfigurationList : IEnumerable
	{// The IEnumerable interface from the .NET Framework System.Collections namespace enables you to enumerate a collection's members. 
		private ArrayList innerList = new ArrayList();

		// required for serialization
		public void Add (Object o)
		{
			innerList.Add(o);
		}

		public void Add (ListViewColumnConfiguration a)
		{
			innerList.Add(a);
		}

		public void Remove (ListViewColumnConfiguration a)
		{
			innerList.Remove(a);
		}

		public void RemoveAt (int i)
		{
			innerList.RemoveAt(i);
		}

		public void Sort ()
		{
			innerList.Sort(new ListViewColumnConfigurationComparer());
		}
		/// <summary>
		/// Sorts count items starting at index, by Order.
		/// </summary>
		public void Sort (int index, int count)
		{
			innerList.Sort(index, count, new ListViewColumnConfigurationComparer());
		}

		public int Count 
		{ 
			get { return innerList.Count; }
		}

		public ListViewColumnConfiguration this[int index] 
		{
			get { return (ListViewColumnConfiguration)innerList[index]; }
			set { innerList[index] = value; }
		}

		public IEnumerator GetEnumerator()
		{
			return innerList.GetEnumerator();
		}

		public class ListViewColumnConfigurationComparer : IComparer 
		{
			/// <summary>
			/// Casts both sides, so an object added through Add(Object) that is not a
			/// ListViewColumnConfiguration makes Sort throw InvalidCastException. Entries with
			/// equal Order have no defined relative order after ArrayList.Sort.
			/// </summary>
			int IComparer.Compare(Object x, Object y)
			{// Summary: Compares two column configurations by their order
				return ((ListViewColumnConfiguration)x).Order.CompareTo(((ListViewColumnConfiguration)y).Order);
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------------

	[Serializable()]
	public sealed class ListViewColumnConfiguration 
	{
		private int 		signature;
		private bool 		visible;
		private int 		position;

		private string 		heading;
		private int 		width;
		private HorizontalAlignment alignment;
		private int			sorttype;

		/// <summary>
		/// Order matters: SortType holds an index into this array, so saved values 0 to 3 map to
		/// these four types in this order, and inserting or reordering entries changes what stored
		/// configurations mean.
		/// </summary>
		Type[] ListSortManagerTypes = new Type[] { 	typeof(ListViewTextSort), 
													typeof(ListViewEmailSizeSort),
													typeof(ListViewSpamRatingSort),
													typeof(ListViewEmailDateSort) };
	
		public int Signature 
		{
			get {return signature;}
			set {signature=value;}
		}
		public bool Visible 
		{
			get {return visible;}
			set {visible=value;}
		}
		public int Order 
		{ 
			get { return position; }
			set { position=value; }
		}

		public string Heading
		{
			get {return heading;}
			set {heading=value;}
		}
		public int Width
		{
			get {return width;}
			set {width=value;}
		}
		public HorizontalAlignment Alignment
		{
			get {return alignment;}
			set {alignment=value;}
		}
		public int SortType 
		{
			get {return sorttype;}
			set {sorttype=value;}
		}

		[XmlIgnore()]
		public Type SortTypeType
		{
			// Requires SortType in 0..3; the -1 the constructor leaves for an unmatched Type lies
			// outside the array.
			get {return ListSortManagerTypes[sorttype];}
		}

		public ListViewColumnConfiguration (int sig, bool vis, int ord, string head, int wid, HorizontalAlignment ali, Type sort)
		{
			signature = sig;
			visible = vis;
			position = ord;
			
			heading = head;
			width = wid;
			alignment = ali;
			sorttype = -1; //if I don't find a match
			// Example: passing typeof(ListViewEmailDateSort) sets sorttype to 3. The types are
			// distinct, so at most one index matches.
			for (int i = 0; i < ListSortManagerTypes.Length; i++)
			{
				if (ListSortManagerTypes[i] == sort)
				{
					sorttype = i;
				}
			}
		}
		/// <summary>
		/// Lets XmlSerializer create an instance before it sets the public properties.
		/// </summary>
		public ListViewColumnConfiguration () {}

	}

}
