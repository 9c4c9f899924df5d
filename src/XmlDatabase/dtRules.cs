/*
 * Stores rules as one row per unique Description, holding the left operand's name, the compared
 * value, the relation's name and a case-sensitivity flag. AddRule flattens a Rule into those
 * columns, and AllRules rebuilds Operand and Relationship objects from the stored names.
 */
using System;
using System.Data ;
using System.Collections ;

namespace MailRadar.XmlDatabase
{
	public class dtRules : XmlDataTable
	{
		protected override void Create()
		{
			DataTable t = new DataTable(m_TableName);

			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Description", true));
			// Make the description column the primary key column.
			t.PrimaryKey = new DataColumn[] {
												t.Columns["Description"]
											};
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Operand1", false));
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Operand2", false));
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Relop", false));
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.Boolean"), "CaseSensitive", false));

			m_DataSet.Tables.Add(t);

			this.Save() ;
		}

		public void AddRule(Rule rule){
			string[] columns = {"Description", "Operand1", "Operand2","Relop", "CaseSensitive"} ;
			// Operand2 holds rule.Value and Relop holds rule.Relation.Name; LeftOperand and
			// Relation must be set, because their Name is read.
			object[] values = {rule.Description,rule.LeftOperand.Name,rule.Value,rule.Relation.Name,rule.CaseSensitive} ;
			this.addRow(columns, values) ;
		}
		
		public void DeleteRule(string description){
			this.deleteRow("Description = '" + EscapeFilterValue(description) + "'") ;
		}

		public ArrayList AllRules(){
			ArrayList rules = new ArrayList() ;
			DataRow[] rows = this.readAllRows() ;
			for(int i = 0; i < rows.Length;i++){
				// The direct casts need real values: a DBNull in Operand1, Relop, Operand2 or
				// CaseSensitive throws InvalidCastException, while Description goes through
				// ToString.
				rules.Add(new Rule( rows[i]["Description"].ToString(), 
									new Operand((string)rows[i]["Operand1"]),
									new Relationship((string)rows[i]["Relop"]),
									(string)rows[i]["Operand2"],
					                (bool)rows[i]["CaseSensitive"])) ;
			}
			return rules ;
		}

		/// <summary>
		/// Scans all rules and compares Description with ==, so the match is exact and
		/// case-sensitive.
		/// </summary>
		public bool RuleExists(string description){
			ArrayList rules = this.AllRules() ;
			for(int i = 0; i < rules.Count;i++){
				if(((Rule)rules[i]).Description == description){
					return true ;
				}
			}
			return false ;
		}
		public dtRules() : base("DBRules")
		{
		
		}




	}
}
