/*
 * Holds data only. EALVRule pairs a Rule with the boolean it must evaluate to, and EALV gives a
 * level a name, a colour, an order and its rules. Nothing here evaluates rules or compares orders.
 */
using System.Drawing;

namespace MailRadar {
	// EALVRule
	// an EALV rule:
	//	rule to be evaluated
	//	the result to evaluate it to.
	#region EALVRule
	public sealed class EALVRule {
		private Rule m_rule;
		private bool m_evaluate_to;

		public Rule Rule {
			get {
				return m_rule;
			}
		}

		public bool EvaluateTo {
			get {
				return m_evaluate_to;
			}
		}

		public EALVRule(Rule r, bool e) {
			m_rule = r;
			m_evaluate_to = e;
		}
	}
	#endregion

	// EALV
	// an influence level and its identifying data:
	//	a name
	//	colour
	//	order (level) of influence
	//	the rules that tag it
	#region EALV
	public sealed class EALV {
		private string m_name;
		private Color m_status_color;
		private int m_order;
		private EALVRule[] m_ealv_rules;

		public string Name {
			get {
				return m_name;
			}
		}

		public Color StatusColor {
			get {
				return m_status_color;
			}
		}

		public int Order {
			get {
				return m_order;
			}
		}

		public EALVRule[] EALVRules {
			get {
				return m_ealv_rules;
			}
		}

		public EALV(string n, int c, int o, EALVRule[] r) {
			m_name = n;
			// The int is read as 32-bit ARGB with alpha in the top byte, so -65536 (0xFFFF0000)
			// gives opaque red.
			m_status_color = Color.FromArgb(c);
			m_order = o;
			m_ealv_rules = r;
		}

		/// <summary>
		/// With this constructor EALVRules stays null.
		/// </summary>
		public EALV(string n, int c, int o) {
			m_name = n;
			m_status_color = Color.FromArgb(c);
			m_order = o;
		}
	}
	#endregion
}
