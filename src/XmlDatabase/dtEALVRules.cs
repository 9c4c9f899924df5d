/*
 * Stores the rules attached to each EALV: one row per EALV name and rule description, together
 * with the boolean that rule is expected to evaluate to. Neither name column is unique, so the
 * same pair can be stored twice, and every lookup filters by EALVName. Reads rebuild each EALVRule
 * around a Rule that carries only its description.
 */
using System ;
using System.Data ;
using System.Collections ;
namespace MailRadar.XmlDatabase
{
	public sealed class dtEALVRules : XmlDataTable
	{
		protected override void Create()
		{
			DataTable t = new DataTable(m_TableName);
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "EALVName", false));
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "RuleName", false));
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.Boolean"), "EvaluateTo", false));
			m_DataSet.Tables.Add(t);
			this.Save();
		}

		public void AddEALVRule(string ealvName,EALVRule ealvRule){
			string[] columns = {"EALVName", "RuleName", "EvaluateTo"} ;
			// ealvRule.Rule must be set, because its Description is read to fill RuleName.
			object[] row = {ealvName,ealvRule.Rule.Description,ealvRule.EvaluateTo} ;
			this.addRow(columns, row) ;
		}

		public void DeleteRule(string ealvName, string ealvRuleName){
			// Both names are escaped and joined with AND, so only rows matching both are deleted.
			this.deleteRow("EALVName = '" + EscapeFilterValue(ealvName) + "' AND RuleName = '" + EscapeFilterValue(ealvRuleName) + "'" ) ;
		}

		public void DeleteEALVRules(string ealvName){
			this.deleteRow("EALVName = '" + EscapeFilterValue(ealvName) + "'" ) ;
		}

		public ArrayList AllEALVRules(string ealvName){
			ArrayList ealvrules = new ArrayList() ;
			DataRow[] rows = this.readAllRows( "EALVName = '" + EscapeFilterValue(ealvName) + "'" ) ;
			for(int i = 0; i < rows.Length;i++){
				// Only the rule's description is stored here.
				ealvrules.Add(new EALVRule( new Rule(rows[i]["RuleName"].ToString(), null, null, null, false), 
										Convert.ToBoolean(rows[i]["EvaluateTo"]))) ;
			}
			return ealvrules ;
		}

		/// <summary>
		/// Loads every rule row for ealvName and compares descriptions with ==, which is ordinal
		/// and case-sensitive.
		/// </summary>
		public bool EALVRuleExists(string ealvName, string ealvRuleName){
		    ArrayList ealvrules = this.AllEALVRules(ealvName) ;
			for(int i = 0; i < ealvrules.Count;i++){
				if(((EALVRule)ealvrules[i]).Rule.Description == ealvRuleName){
					return true ;
				}
			}
			return false ;
		}

		public dtEALVRules(): base("DBEALVRules")
		{

		}
	}
}
