/*
 * Keeps EmailMessage objects in an ArrayList behind a typed Add, Remove, RemoveAt, indexer and
 * Count, so callers get messages back without casting.
 */
using System.Collections;

namespace MailRadar.EvdaNix
{
	/// <summary>
	/// Summary description for EmailMessageList.
	/// </summary>
	public sealed class EmailMessageList
	{
		private ArrayList innerList = new ArrayList();

		public EmailMessageList()
		{
		}

		#region Methods
		//-------------------------------------------------------
		//  Methods
		//-------------------------------------------------------

		public void Add(EmailMessage a)
		{
			innerList.Add(a);
		}

		/// <summary>
		/// ArrayList.Remove takes out the first element equal to the argument, which for
		/// EmailMessage means the same object, and does nothing when it is absent.
		/// </summary>
		public void Remove(EmailMessage a)
		{
			innerList.Remove(a);
		}

		/// <summary>
		/// Valid indexes run from 0 to Count - 1, and any other index throws
		/// ArgumentOutOfRangeException; the items after it shift down by one.
		/// </summary>
		public void RemoveAt(int index)
		{
			innerList.RemoveAt(index);
		}

		#endregion

		#region Indexers
		//-------------------------------------------------------
		//  Indexers
		//-------------------------------------------------------

		// Standard access by index

		public EmailMessage this
			[ int index ]
		{
			get	{  return (EmailMessage) innerList[ index ];  }
			set {  innerList[ index ] = value;  }
		}

		#endregion
		#region Properties
		//-------------------------------------------------------
		//  Properties
		//-------------------------------------------------------

		public int Count
		{ 
			get { return innerList.Count; }
		}

		#endregion
	}
}
