/*
 * Base class for tables that each live in their own XML file, named after the table with .xml
 * added and loaded into m_DataSet by Open. A subclass passes its table name to the constructor and
 * implements Create to build its columns when the file is missing, unreadable or lacks the table.
 * Open must run before any read or write, because every helper goes through m_DataSet. Every add
 * and delete saves the whole DataSet with its schema at once, and updateColumn does the same when
 * it finds a row.
 */
using System;
using System.Data;

namespace MailRadar.XmlDatabase
{
	public abstract class XmlDataTable
	{
        protected string m_TableName;
        private string m_DataSetName;
        protected DataSet m_DataSet;

		abstract protected void Create() ;
       
		protected DataColumn CreateDataColumn(Type t, string name, bool unique){
			DataColumn n = new DataColumn(name, t) ;
			n.ReadOnly = false ;
			n.Unique = unique ;
			return n ;
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted Select filter; for example,
		/// O'Neil becomes O''Neil. Null becomes an empty string, so the filter still parses.
		/// </summary>
		protected static string EscapeFilterValue(string value){
			return value == null ? "" : value.Replace("'", "''") ;
		}

		/// <summary>
		/// If ReadXml fails because the file is absent or holds bad XML, the catch starts an empty
		/// DataSet and builds the table. If the file reads but lacks this table, its other tables
		/// are kept and this one is added.
		/// </summary>
		public void Open(){ 
			try{
				m_DataSet = new DataSet() ;
				m_DataSet.ReadXml(m_DataSetName) ;
				if(m_DataSet.Tables[m_TableName] == null){
					Create() ;
				}
			}catch(Exception){
				// we need to create a new database
				m_DataSet = new DataSet(m_DataSetName) ;
				// Every Create override shown ends by saving, so this writes a new file that the
				// next Open can read.
				Create() ;
			}
		}

		public void Save(){
			// WriteSchema stores column types and keys in the file, so ReadXml restores Int32 and
			// Boolean columns and primary keys instead of plain strings.
			m_DataSet.WriteXml(m_DataSetName, XmlWriteMode.WriteSchema) ;
		}
		
		// command methods
		protected void updateColumn(string select, string ColumnName, object val){
			// Only the first matching row changes, and the value is stored in its string form; if
			// nothing matches, nothing is changed or saved.
			DataRow[] foundRows = m_DataSet.Tables[m_TableName].Select(select) ;
			if(foundRows.Length > 0){
				foundRows[0][ColumnName] = Convert.ToString(val) ;
				m_DataSet.Tables[m_TableName].AcceptChanges() ;
				Save() ;
			}
		}

		//command methods
		protected DataRow ReadRow(string select){
			// Throws IndexOutOfRangeException when the filter matches no row.
			return m_DataSet.Tables[m_TableName].Select(select)[0] ;
		}

		internal DataRow[] readAllRows(){
			return m_DataSet.Tables[m_TableName].Select() ;
		}

		internal DataRow[] readAllRows(string select){
			return m_DataSet.Tables[m_TableName].Select(select) ;
		}

		/// <summary>
		/// ColumnNames and Values are paired by index, so Values must be at least as long as
		/// ColumnNames. A duplicate in a unique or key column makes Rows.Add throw before anything
		/// is saved.
		/// </summary>
		public void addRow(string[] ColumnNames, object[] Values){
			DataRow dr = m_DataSet.Tables[m_TableName].NewRow() ;
			for(int i=0;i<ColumnNames.Length;i++){
				dr[ColumnNames[i]] = Values[i] ;
			}
			m_DataSet.Tables[m_TableName].Rows.Add(dr) ;
			m_DataSet.Tables[m_TableName].AcceptChanges() ;
			Save() ;
		}

		protected void deleteRow(string select){
			DataRow[] rows = m_DataSet.Tables[m_TableName].Select(select) ;
			foreach(DataRow r in rows){
				// No AcceptChanges follows, so the rows stay in the table in the Deleted state,
				// which the default Select leaves out.
				r.Delete() ;
			}
			Save() ;
		}

		/// <summary>
		/// The file name is the table name plus .xml, resolved against the current directory.
		/// </summary>
		public XmlDataTable(string name){
			m_TableName = name ;
			m_DataSetName = name + ".xml" ;
		}
		
	}
}
