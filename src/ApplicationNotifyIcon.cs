/*
 * Gives the main form tray behaviour. Minimizing hides the form and shows the tray icon, while
 * double-clicking it or choosing Open brings the form back. Blink starts a 500 ms timer that swaps
 * the tray icon between the blink and normal images. Restoring stops the timer and resets the
 * normal icon. The blink and normal NotifyIcons serve only as sources of those images.
 */
using System;
using System.Windows.Forms;

namespace MailRadar {
	public sealed class ApplicationNotifyIcon {
		private NotifyIcon _trayIcon;
		private NotifyIcon _blinkIcon;
		private NotifyIcon _normalIcon;
		private Form _parent;
		private Timer _blink_timer = new Timer();

		// Initializes the object, creates handlers
		// for double-click and blinking events, initializes blink timer
		public ApplicationNotifyIcon(Form parent, NotifyIcon trayIcon, NotifyIcon blinkIcon, NotifyIcon normalIcon, string text) {
			
			_blink_timer = new System.Windows.Forms.Timer();
			_trayIcon = trayIcon;
			_blinkIcon = blinkIcon;
			_normalIcon = normalIcon;
			_parent = parent;
			_trayIcon.Text = text;

			// Set up the Timer
			_blink_timer.Interval = 500;
			_blink_timer.Tick += new System.EventHandler(this.TimerEventBlinkIcon);

			// Set up the event handler for double-clicking
			_trayIcon.DoubleClick += new System.EventHandler(this.Event_DoubleClick_Hide);

			// Handlers for right-clicking controls
			System.Windows.Forms.MenuItem menuItemOpen = new MenuItem("Open");
			// In WinForms a menu item whose text is "-" is drawn as a separator line.
			System.Windows.Forms.MenuItem menuItemSeparator = new MenuItem("-");
			System.Windows.Forms.MenuItem menuItemExit = new MenuItem("Exit");
			_trayIcon.ContextMenu = new System.Windows.Forms.ContextMenu();
			_trayIcon.ContextMenu.MenuItems.Add(menuItemOpen);
			_trayIcon.ContextMenu.MenuItems.Add(menuItemSeparator);
			_trayIcon.ContextMenu.MenuItems.Add(menuItemExit);

			// Set up the event handler for Click
			menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			_parent.Resize += new System.EventHandler(this.Parent_Resize);
		}

		// invokes blink_timer
		public void Blink() {
			// Calling this while the timer already runs has no further effect.
			_blink_timer.Enabled = true;
		}

		// Handles double-click event, stop blink timer, show window
		public void Event_DoubleClick_Hide(object sender, System.EventArgs e) {
			if(_blink_timer.Enabled)
				_blink_timer.Enabled = false;
			// Shows the window and hides the tray icon, so only one of them is visible at a time.
			_parent.Visible = true;
			_trayIcon.Visible = false;
			_trayIcon.Icon = _normalIcon.Icon;
			_parent.WindowState = FormWindowState.Normal;
			((MainForm)_parent).listViewMail.Refresh();
		}

		// Blinks icon
		private void TimerEventBlinkIcon(Object myObject, EventArgs myEventArgs) {
			// Compares Icon references, which works because the tray icon is only ever given these
			// two exact objects.
			if(_trayIcon.Icon == _blinkIcon.Icon)
				_trayIcon.Icon = _normalIcon.Icon;
			else
				_trayIcon.Icon = _blinkIcon.Icon;
		}

		// Minimize to tray
		private void Parent_Resize(object sender, System.EventArgs e) {
			// Only minimizing sends the form to the tray; maximize and restore do nothing here.
			if(_parent.WindowState == FormWindowState.Minimized) {
				_parent.Visible = false;
				_trayIcon.Visible = true;
			}
		}

		void menuItemOpen_Click(object sender, System.EventArgs e) {
			Event_DoubleClick_Hide(sender, e);
		}

		void menuItemExit_Click(object sender, System.EventArgs e) {
			// Hides the tray icon before the form closes so no icon is left behind in the tray.
			_trayIcon.Visible=false;
			_parent.Close();
		}
	}
}
