/*
 * Holds application settings as Description and Value string pairs, keyed by the unique
 * Description. Create seeds every default the first time the table is built and saves them
 * together at the end. UseStatusColouring is the only setting this class can write: it goes
 * through updateColumn, which stores the value as its string form.
 */
using System;
using System.Data ;


// the DataTable for Options
namespace MailRadar.XmlDatabase
{
	public class dtOptions : XmlDataTable
	{
		/// <summary>
		/// Sets columns by position, Description at 0 and Value at 1, so it depends on the column
		/// order Create builds; a duplicate description makes Rows.Add throw.
		/// </summary>
		private void AddNewRowToOptions(DataTable dtOptions, string description, string val){
			DataRow newRow = dtOptions.NewRow() ;
			newRow[0] = description ;
			newRow[1] = val ;
			dtOptions.Rows.Add(newRow) ;
			dtOptions.AcceptChanges() ;
		}

		protected override void Create()
		{
			DataTable t = new DataTable(m_TableName);

			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Description", true));
			// Make the Description Column the primary key column
			t.PrimaryKey = new DataColumn[] {
				   t.Columns["Description"]
			   };
			t.Columns.Add(this.CreateDataColumn(Type.GetType("System.String"), "Value", false));

			m_DataSet.Tables.Add(t);

			// Every value is stored as a string, including numbers and booleans, so readers have
			// to convert them back.
			AddNewRowToOptions( t, "MessageRetrieval" , Convert.ToString(2));
			AddNewRowToOptions( t, "RetrievalLines" , "100");
			AddNewRowToOptions( t, "AttachmentsLocation", "none");
			AddNewRowToOptions( t, "BlacklistColourInt", "-32640");
			AddNewRowToOptions( t, "FirendlistColourInt", "-8323073");
			AddNewRowToOptions( t, "NeutralColourInt", "-1");
			AddNewRowToOptions( t, "UseStatusColouring","true");
			AddNewRowToOptions( t, "AutoMark","false");
			AddNewRowToOptions( t, "ToolbarVisible","true");
			AddNewRowToOptions( t, "FriendsVisible","true");
			AddNewRowToOptions( t, "PreviewVisible" ,"true");
			AddNewRowToOptions( t, "UseTimer" ,"false");
			AddNewRowToOptions( t, "TimerIntervalMinutes","5");
			AddNewRowToOptions( t, "PlaySound" ,"false");
			AddNewRowToOptions( t, "SoundFile","none");
            AddNewRowToOptions(t, "UseThirdPartyBlacklists", "false");
            AddNewRowToOptions(t, "ThirdPartyBlacklistMark", "false");
            AddNewRowToOptions(t, "ThirdPartyBlacklistAddToBlacklist", "false");

			this.Save();
		}

		/// <summary>
		/// Writes the Value column of the first row the filter matches; a filter that matches no
		/// row changes nothing.
		/// </summary>
		private void updateOption(string select, object val){
			this.updateColumn(select,"Value",val) ;
		}

		public bool UseStatusColouring{
            // The property is write-only. Convert.ToString turns the bool into "True" or "False"
            // before it is saved.
            set { updateOption("Description = 'UseStatusColouring'", value); }
		}

		public dtOptions() : base("DBOptions") {}
	}
}
