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

		// Nothing saved yet leaves the form as it is
		public void RestoreAll()
		{
			try
			{
				Rectangle bounds = m_profile.Read(Names.Bounds);
				FormWindowState state = (FormWindowState)m_profile.ReadInt(Names.WindowState);
				m_form.StartPosition = FormStartPosition.Manual;
				m_form.Bounds = bounds;
				if (state != FormWindowState.Minimized)
				{
					m_form.WindowState = state;
				}
			}
			catch (Exception)
			{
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
