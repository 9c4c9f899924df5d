using System;
using System.Windows.Forms;

namespace MailRadar {
	public sealed class ApplicationNotifyIcon {
		private NotifyIcon _icon1;
		private NotifyIcon _icon2;
		private NotifyIcon _icon3;
		private Form _parent;
		private Timer _blink_timer = new Timer();

		// Initializes the object, creates handlers
		// for double-click and blinking events, initializes blink timer
		public ApplicationNotifyIcon(Form parent, NotifyIcon i1, NotifyIcon i2, NotifyIcon i3, string text) {
			
			_blink_timer = new System.Windows.Forms.Timer();
			_icon1 = i1;
			_icon2 = i2;
			_icon3 = i3;
			_parent = parent;
			_icon1.Text = text;

			// Set up the Timer
			_blink_timer.Interval = 500;
			_blink_timer.Tick += new System.EventHandler(this.TimerEventBlinkIcon);

			// Set up the event handler for double-clicking
			_icon1.DoubleClick += new System.EventHandler(this.Event_DoubleClick_Hide);

			// Handlers for right-clicking controls
			System.Windows.Forms.MenuItem menuItem1 = new MenuItem("Open");
			System.Windows.Forms.MenuItem menuItem2 = new MenuItem("-");
			System.Windows.Forms.MenuItem menuItem3 = new MenuItem("Exit");
			_icon1.ContextMenu = new System.Windows.Forms.ContextMenu();
			_icon1.ContextMenu.MenuItems.Add(menuItem1);
			_icon1.ContextMenu.MenuItems.Add(menuItem2);
			_icon1.ContextMenu.MenuItems.Add(menuItem3);

			// Set up the event handler for Click
			menuItem1.Click += new System.EventHandler(this.menuItemOpen_Click);
			menuItem3.Click += new System.EventHandler(this.menuItemExit_Click);
			_parent.Resize += new System.EventHandler(this.Parent_Resize);
		}

		// invokes blink_timer
		public void Blink() {
			_blink_timer.Enabled = true;
		}

		// Handles double-click event, stop blink timer, show window
		public void Event_DoubleClick_Hide(object sender, System.EventArgs e) {
			if(_blink_timer.Enabled)
				_blink_timer.Enabled = false;
			_parent.Visible = true;
			_icon1.Visible = false;
			_icon1.Icon = _icon3.Icon;
			_parent.WindowState = FormWindowState.Normal;
			((MainForm)_parent).listViewMail.Refresh();
		}

		// Blinks icon
		private void TimerEventBlinkIcon(Object myObject, EventArgs myEventArgs) {
			if(_icon1.Icon == _icon2.Icon)
				_icon1.Icon = _icon3.Icon;
			else
				_icon1.Icon = _icon2.Icon;
		}

		// Minimize to tray
		private void Parent_Resize(object sender, System.EventArgs e) {
			if(_parent.WindowState == FormWindowState.Minimized) {
				_parent.Visible = false;
				_icon1.Visible = true;
			}
		}

		void menuItemOpen_Click(object sender, System.EventArgs e) {
			Event_DoubleClick_Hide(sender, e);
		}

		void menuItemExit_Click(object sender, System.EventArgs e) {
			_icon1.Visible=false;
			_parent.Close();
		}
	}
}
