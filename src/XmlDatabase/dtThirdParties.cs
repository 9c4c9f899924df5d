/*
 * Stores third-party email addresses, each with an integer key IsnThirdParty and the IsnType it
 * belongs to. Both the key and EmailAddress are unique, so adding either one twice throws before
 * saving.
 */
using System ;
using System.Data ;
namespace MailRadar.XmlDatabase
{
	public class dtThirdParties : XmlDataTable
	{
		protected override void Create()
		{
			DataTable t = new DataTable(m_TableName);
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.Int32"), "IsnThirdParty", true));
			// Make the Isn column the primary key column.
			t.PrimaryKey = new DataColumn[] {
												t.Columns["IsnThirdParty"]
											};
		
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.Int32"), "IsnType", false));
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "EmailAddress", true));
			m_DataSet.Tables.Add(t);
			this.Save();
		}

		public void AddThirdParty(int isn, int isnType, string emailaddress ){
			string[] columns = {"IsnThirdParty", "IsnType", "EmailAddress"} ;
			object[] row = {isn,isnType,emailaddress} ;
			this.addRow(columns, row) ;
		}

		public void DeleteThirdParty(int isn){
			// The key is numeric and goes into the filter unquoted, for example IsnThirdParty = 6.
			this.deleteRow("IsnThirdParty = " +  isn.ToString()) ;
		}

		public void DeleteThirdParty(string emailaddress){
			// Deletes by address; since the column is unique, at most one row matches.
			this.deleteRow("EmailAddress = '" + EscapeFilterValue(emailaddress)  + "'") ;
		}
		
		public dtThirdParties() : base("DBThirdParties")
		{
		
		}
	}
}
