/*
 * Holds the list of third-party types keyed by IsnType. The list is seeded on creation with
 * Neutral, Spam and Friend as 0, 1 and 2, and rows are read back by key.
 */
using System ;
using System.Data ;
namespace MailRadar.XmlDatabase
{
	public sealed class dtThirdPartyTypes : XmlDataTable
	{
		protected override void Create()
		{
			DataTable t = new DataTable(m_TableName);
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.Int32"), "IsnType", true));
			// Make the Isn column the primary key column.
			t.PrimaryKey = new DataColumn[] {
												t.Columns["IsnType"]
											};
		
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Description", false));
			m_DataSet.Tables.Add(t);
			// The empty table is saved first, and each AddType saves again, so the file ends up
			// with all three rows.
			this.Save();
			AddType(0, "Neutral") ;
			AddType(1, "Spam") ;
			AddType(2, "Friend") ;
		}

		public void AddType(int isn, string description ){
			string[] columns = {"IsnType", "Description"} ;
			object[] row = {isn, description} ;
			this.addRow(columns, row) ;
		}

		public void DeleteType(int isn){
			this.deleteRow("IsnType = "    + isn.ToString()) ;
		}

		public DataRow ReadRow(int isn){
			// Builds the filter for the inherited ReadRow(string), which throws if no type has
			// this key.
			return this.ReadRow("IsnType = " + isn.ToString()) ;
		}
		public dtThirdPartyTypes() : base("DBThirdPartyTypes")
		{
		}
	}
}
