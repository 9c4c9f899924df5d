namespace MailRadar {
	// Rule
	// a test on a mail:
	//	its description (the name it is stored and linked by)
	//	the left operand, the relation and the value compared with
	//	whether the comparison minds case
	#region Rule
	public sealed class Rule {
		private string m_description;
		private Operand m_left_operand;
		private Relationship m_relation;
		private string m_value;
		private bool m_case_sensitive;

		public string Description {
			get {
				return m_description;
			}
		}

		public Operand LeftOperand {
			get {
				return m_left_operand;
			}
		}

		public Relationship Relation {
			get {
				return m_relation;
			}
		}

		public string Value {
			get {
				return m_value;
			}
		}

		public bool CaseSensitive {
			get {
				return m_case_sensitive;
			}
		}

		public Rule(string d, Operand o, Relationship r, string v, bool c) {
			m_description = d;
			m_left_operand = o;
			m_relation = r;
			m_value = v;
			m_case_sensitive = c;
		}
	}
	#endregion

	#region Operand
	public sealed class Operand {
		private string m_name;

		public string Name {
			get {
				return m_name;
			}
		}

		public Operand(string n) {
			m_name = n;
		}
	}
	#endregion

	#region Relationship
	public sealed class Relationship {
		private string m_name;

		public string Name {
			get {
				return m_name;
			}
		}

		public Relationship(string n) {
			m_name = n;
		}
	}
	#endregion
}
