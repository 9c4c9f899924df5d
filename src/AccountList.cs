/*
 * Stores Accounts in an ArrayList behind a typed indexer, so XmlSerializer can write the list as
 * Account elements. It can set or clear the abort flag on every account at once and sort a range
 * by Description.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace MailRadar {
	// AccountList - a typed collection of accounts
	#region AccountList
	[Serializable()]
	[XmlInclude(typeof(Account))]
	public class AccountList : IEnumerable {

		private ArrayList innerList = new ArrayList();

		public void UnAbort() {
			for(int i=0;i<Count;i++) {
				// Clears the flag that each account's MailBoxCallBack.Aborting reports.
				this[i].abortCurrentOperation = false;
			}
		}

		public void Abort() {
			for(int i=0;i<Count;i++) {
				this[i].abortCurrentOperation = true;
			}
		}

		// Comparison classes

		public class AccountComparer : IComparer {
			int IComparer.Compare(object x, Object y) {
				// Uses String.CompareTo, which compares by the current culture. A null Description
				// on x throws NullReferenceException.
				return ((Account)x).Description.CompareTo(((Account)y).Description);
			}
		}

		// Collection methods
		#region Methods
		public void Add(Object o) {
			// Accepts any object. Reading a non-Account back through the indexer throws
			// InvalidCastException.
			innerList.Add(o);
		}

		public void Add(Account a) {
			innerList.Add(a);
		}

		public void Remove(Account a) {
			innerList.Remove(a);
		}

		public void RemoveAt(int i) {
			innerList.RemoveAt(i);
		}

		public void Sort(int index, int count) {
			// Sorts only the count items starting at index, ordered by Description.
			innerList.Sort(index, count, new AccountComparer());
		}
		#endregion
		
		// Properties
		#region Properties
		public int Count {
			get {
				return innerList.Count;
			}
		}

		public Account this[int index] {
			get {
				return (Account)innerList[index];
			}
			set {
				innerList[index] = value;
			}
		}
		#endregion
		
		// Preferred method of iteration over collection
		public IEnumerator GetEnumerator() {
			return innerList.GetEnumerator();
		}
	}
	#endregion
}
