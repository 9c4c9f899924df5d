/*
 * Keeps the keyword list as one row per unique Word, with a Count column stored as text and set to
 * "0" when the word is added. Existence checks scan all rows in memory.
 */
using System ;
using System.Data ;
using System.Collections ;

namespace MailRadar.XmlDatabase
{
	public class dtKeyWords : XmlDataTable{

		protected override void Create()
		{
			DataTable t = new DataTable(m_TableName);
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Word", true));
			// Make the WORD column the primary key column.
			t.PrimaryKey = new DataColumn[] {
                t.Columns["Word"]
            };
			
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Count", false));

			m_DataSet.Tables.Add(t);
			this.Save();
		}

		public void AddKeyWord(string keyword){
			string[] columns = {"Word", "Count"} ;
			// Adding a word that is already present breaks the primary key, so addRow throws and
			// nothing is saved.
			string[] row = {keyword,"0"} ;
			this.addRow(columns, row) ;
		}

		public void DeleteKeyword(string word){
			this.deleteRow("Word = '" + EscapeFilterValue(word) +"'") ;
		}

		public ArrayList AllKeywords(){
			ArrayList keywords = new ArrayList() ;
			DataRow[] rows = this.readAllRows() ;
			for(int i = 0; i < rows.Length;i++){
				keywords.Add(rows[i]["Word"]) ;
			}
			return keywords ;
		}

		public bool KeywordExists(string word){
			ArrayList keywords = this.AllKeywords() ;
			for(int i = 0; i < keywords.Count;i++){
				// The match is exact and case-sensitive, so "Free" and "free" count as different
				// words.
				if(keywords[i].ToString() == word){
					return true ;
				}
			}
			return false ;
		}

		public dtKeyWords(): base("DBKeyWords")
		{
		
		}




	}
}
