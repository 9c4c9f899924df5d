using System;
using System.Drawing;
using System.Windows.Forms;

namespace MailRadar
{
	// FormPersistence
	// keeps a form's bounds and window state between runs, through ViewProfile
	#region FormPersistence
	public sealed class FormPersistence
	{
		private Form m_form;
		private ViewProfile m_profile;

		public FormPersistence(Form form, string subkey)
		{
			m_form = form;
			m_profile = new ViewProfile(subkey);
			// File -> Exit ends the thread without closing the form, so the bounds are kept when its window goes
			m_form.HandleDestroyed += new EventHandler(this.Form_HandleDestroyed);
		}

		// Nothing saved yet leaves the form as it is. The bounds are set when the form loads,
		// after the form has scaled itself, so that they are not scaled again.
		public void RestoreAll()
		{
			try
			{
				m_bounds = m_profile.Read(Names.Bounds);
				m_state = (FormWindowState)m_profile.ReadInt(Names.WindowState);
				m_form.StartPosition = FormStartPosition.Manual;
				m_form.Load += new EventHandler(this.Form_Load);
			}
			catch (Exception)
			{
			}
		}

		private Rectangle m_bounds;
		private FormWindowState m_state;

		private void Form_Load(object sender, EventArgs e)
		{
			m_form.Bounds = m_bounds;
			if (m_state != FormWindowState.Minimized)
			{
				m_form.WindowState = m_state;
			}
		}

		private void Form_HandleDestroyed(object sender, EventArgs e)
		{
			Rectangle bounds = m_form.WindowState == FormWindowState.Normal ? m_form.Bounds : m_form.RestoreBounds;
			m_profile.Write(Names.Bounds, bounds);
			m_profile.Write(Names.WindowState, (int)m_form.WindowState);
		}
	}
	#endregion
}
