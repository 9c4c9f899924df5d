/*
 * A facade that holds one instance of each table class and forwards keyword, rule, EALV and
 * third-party calls to them, turning DataRows into ThirdParty and ThirdPartyType objects where
 * needed. Open must be called first, because it creates and opens every table and the fields are
 * null until then. An EALV is stored across two tables: its own row in dtEALVs, and one row per
 * EALVRule in dtEALVRules carrying the EALV name. That is why adding and deleting an EALV touch
 * both tables. Save does nothing here, because each table writes its own file on every change.
 */
using System.Collections ;
using System.Data ;

namespace MailRadar.XmlDatabase
{
	public sealed class XMLDatabase{

		dtKeyWords KeyWords;

		dtRules RulesTable;

		dtEALVs EALVsTable;
		dtEALVRules EALVRulesTable;

		dtThirdPartyTypes ThirdPartyTypesTable;
		dtThirdParties ThirdPartiesTable;

		//
		// key word methods
		// 
		public void AddKeyword(string word){
			KeyWords.AddKeyWord(word) ;
		}

		public void DeleteKeyword(string word){
			KeyWords.DeleteKeyword(word) ;
		}

		public bool KeywordExists(string word){
			return KeyWords.KeywordExists(word) ;
		}

		public ArrayList Keywords(){
			return KeyWords.AllKeywords() ;
		}


		//
		// rule methods
		//
		
		public void AddRule(Rule r){
			RulesTable.AddRule(r) ;
		}

		public void DeleteRule(string desc){
			RulesTable.DeleteRule(desc) ;
		}

		public ArrayList Rules(){
			return RulesTable.AllRules()  ;
		}

		public bool RuleExists(string desc){
			return RulesTable.RuleExists(desc) ;
		}

		/// <summary>
		/// The EALV row goes in first. If its name already exists, the key constraint throws and no
		/// rule rows are added; a failure partway through the rules leaves the rule rows already
		/// added stored.
		/// </summary>
		public void AddEALV(EALV ealv){
			EALVsTable.AddEALV(ealv) ;
			for(int i = 0; i < ealv.EALVRules.Length;i++){
				EALVRulesTable.AddEALVRule(ealv.Name, ealv.EALVRules[i]) ;
			}
		}

		/// <summary>
		/// Removes the EALV row and then every rule row with its name; a name that matches nothing
		/// still rewrites both files.
		/// </summary>
		public void DeleteEALV(string ealvName){
			EALVsTable.DeleteEALV(ealvName) ;
			EALVRulesTable.DeleteEALVRules(ealvName) ;
		}

		public ArrayList EALVs(){
			return EALVsTable.AllEALVs() ;
		}

		public bool EALVExists(string ealvName){
			return EALVsTable.EALVExists(ealvName) ;
		}

		public bool EALVRuleExists(string ealvName, string ealvRuleName){
			return EALVRulesTable.EALVRuleExists(ealvName, ealvRuleName) ;
		}

		/// <summary>
		/// The casts rely on the Int32 and String column types that the saved schema restores when
		/// the file is read.
		/// </summary>
		public ArrayList ThirdPartyTypes(){
			ArrayList types = new ArrayList() ;
			DataRow[] rows = ThirdPartyTypesTable.readAllRows();
			for(int i = 0; i < rows.Length;i++){
				types.Add(new ThirdPartyType((int)rows[i]["IsnType"], (string)rows[i]["Description"])) ;
			}
			return types ;

		}

		//
		// third party methdos
		//
		public void AddThirdParty(ThirdParty p){
			// The new key is one more than the highest existing Isn: existing keys 1, 2 and 5 give
			// 6, and an empty table gives 1. The Isn inside p is ignored, and an address already
			// stored makes the unique EmailAddress column throw.
			ThirdPartyList tpl = this.ThirdParties() ;
			int maxIsn = 0 ;
			for(int i = 0 ; i < tpl.Count; i++){
				if(tpl[i].Isn > maxIsn){
					maxIsn = tpl[i].Isn ;
				}
			}
			maxIsn ++ ;
			ThirdPartiesTable.AddThirdParty( maxIsn, p.isnThirdPartyType, p.EmailAddress) ;
		}

		public void DeleteThirdParty(int isn){
			ThirdPartiesTable.DeleteThirdParty(isn) ;
		}

		public void DeleteThirdParty(string EmailAddress){
			ThirdPartiesTable.DeleteThirdParty(EmailAddress) ;
		}

		/// <summary>
		/// Collects the matching list first, then deletes each entry by Isn, saving the file once
		/// per row.
		/// </summary>
		public void DeleteThirdParties(int isnType){
			ThirdPartyList tpl = this.ThirdParties(isnType) ;
			for(int i = 0; i < tpl.Count;i++){
				this.DeleteThirdParty(tpl[i].Isn) ;
			}
		}

		public  ThirdPartyList ThirdParties(){
			ThirdPartyList t = new ThirdPartyList() ;
			DataRow[] rows = ThirdPartiesTable.readAllRows();
			for(int i = 0; i < rows.Length;i++){
				t.Add(new ThirdParty((int)rows[i]["IsnThirdParty"], (int)rows[i]["IsnType"], (string)rows[i]["EmailAddress"])) ;
			}
			return t ;
		}

		public  ThirdPartyList ThirdParties(int IsnType){
			ThirdPartyList t = new ThirdPartyList() ;
			// The type is an int, so it goes into the filter unquoted, for example IsnType = 2.
			DataRow[] rows = ThirdPartiesTable.readAllRows("IsnType = " + IsnType.ToString());
			for(int i = 0; i < rows.Length;i++){
				t.Add(new ThirdParty((int)rows[i]["IsnThirdParty"], (int)rows[i]["IsnType"], (string)rows[i]["EmailAddress"])) ;
			}
			return t ;
		}

		/// <summary>
		/// Uses the same filter as ThirdParties(int) but returns only the address strings.
		/// </summary>
		public  ArrayList EmailAddressList(int IsnType){
			ArrayList t = new ArrayList() ;
			DataRow[] rows = ThirdPartiesTable.readAllRows("IsnType = " + IsnType.ToString());
			for(int i = 0; i < rows.Length;i++){
				t.Add((string)rows[i]["EmailAddress"]) ;
			}
			return t ;
		}

		/// <summary>
		/// Each table reads or creates its own file; none of the Create methods reads another
		/// table, so the order of these steps is free.
		/// </summary>
		public void Open(){
			this.KeyWords = new dtKeyWords() ;
			this.KeyWords.Open() ;

			this.RulesTable = new dtRules() ;
			this.RulesTable.Open() ;

			this.EALVsTable = new dtEALVs() ;
			this.EALVsTable.Open() ;
		
			this.EALVRulesTable = new dtEALVRules() ;
			this.EALVRulesTable.Open() ;

			this.ThirdPartyTypesTable = new dtThirdPartyTypes() ;
			this.ThirdPartyTypesTable.Open() ;

			this.ThirdPartiesTable = new dtThirdParties() ;
			this.ThirdPartiesTable.Open() ;

		}

		public void Save(){

		}


	
	}
}
