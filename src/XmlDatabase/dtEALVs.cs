/*
 * Keeps one row per EALV, keyed by its unique Name, holding its status colour as an ARGB integer
 * and its display order. Adding a name that already exists throws on the key; reads rebuild EALV
 * objects from the stored integers.
 */
using System ;
using System.Data ;
using System.Collections ;

namespace MailRadar.XmlDatabase
{
	public sealed class dtEALVs : XmlDataTable
	{
		
		protected override void Create()
		{
			DataTable t = new DataTable(m_TableName);
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Name", true));
			// Make the Name column the primary key column.
			t.PrimaryKey = new DataColumn[] {
                t.Columns["Name"]
            };
			
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.Int32"), "StatusColour", false));
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.Int32"), "DisplayOrder", false));

			m_DataSet.Tables.Add(t);

			this.Save();
			
		}
	
		public void AddEALV(EALV ealv){
			string[] columns = {"Name", "StatusColour", "DisplayOrder"} ;
			// ToArgb packs the colour into one Int32; for example, opaque red 0xFFFF0000 is stored
			// as -65536. AllEALVs passes that integer back to the EALV constructor.
			object[] row = {ealv.Name,ealv.StatusColor.ToArgb(),ealv.Order} ;
			this.addRow(columns, row) ;
		}

		public void DeleteEALV(string Name){
			this.deleteRow("Name = '" + EscapeFilterValue(Name) +"'") ;
		}

		public ArrayList AllEALVs(){
			ArrayList ealvs = new ArrayList() ;
			DataRow[] rows = this.readAllRows() ;
			for(int i = 0; i < rows.Length;i++){
				ealvs.Add(new EALV( rows[i]["Name"].ToString(), 
									Convert.ToInt32(rows[i]["StatusColour"]),
									Convert.ToInt32(rows[i]["DisplayOrder"]))) ;
			}
			return ealvs ;
		}

		/// <summary>
		/// Scans every row in memory instead of filtering, comparing names ordinally with ==.
		/// </summary>
		public bool EALVExists(string Name){
			ArrayList ealvs = this.AllEALVs() ;
			for(int i = 0; i < ealvs.Count;i++){
				if(((EALV)ealvs[i]).Name == Name){
					return true ;
				}
			}
			return false ;
		}
		public dtEALVs(): base("DBEALVs")
		{

		}
	}
}
