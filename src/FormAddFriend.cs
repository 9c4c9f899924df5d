/*
 * A small modal prompt whose one public field, email, is both the starting text and the answer.
 * Showing the form copies email into the box, OK writes the trimmed text back and closes the form,
 * and Cancel clears email.
 */
using System;
using System.Windows.Forms;

namespace MailRadar
{
	/// <summary>
	/// Asks for one address for the friends list or the blacklist. OK hands back the text in
	/// email once General.ValidateEmail accepts it; Cancel hands back "".
	/// </summary>
	public class FormAddFriend : System.Windows.Forms.Form
	{
		public string email = "";

		private System.Windows.Forms.TextBox textBoxEmail;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public FormAddFriend()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.textBoxEmail = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBoxEmail
			// 
			this.textBoxEmail.Location = new System.Drawing.Point(8, 8);
			this.textBoxEmail.Name = "textBoxEmail";
			this.textBoxEmail.Size = new System.Drawing.Size(272, 20);
			this.textBoxEmail.TabIndex = 0;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(124, 36);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(205, 36);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// FormAddFriend
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(288, 68);
			this.Controls.Add(this.textBoxEmail);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAddFriend";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Email Address";
			this.VisibleChanged += new System.EventHandler(this.FormAddFriend_VisibleChanged);
			this.ResumeLayout(false);
		}

		private void FormAddFriend_VisibleChanged(object sender, EventArgs e)
		{
			// The caller resets email before each showing, so the box starts from it.
			if (this.Visible)
			{
				this.textBoxEmail.Text = this.email;
				this.textBoxEmail.Focus();
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string text = this.textBoxEmail.Text.Trim();
			// An empty box skips validation, so OK then closes with DialogResult.OK and email set
			// to "". Returning without setting DialogResult keeps the form open for correction.
			if (text.Length > 0 && !new General().ValidateEmail(text))
			{
				MessageBox.Show(this, "\"" + text + "\" is not a valid email address.", "Add Email Address",
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			this.email = text;
			this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.email = "";
		}
	}
}
