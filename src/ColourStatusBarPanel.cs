/*
 * Provides an owner-drawn status bar panel that paints its Text over a solid brush. Init
 * subscribes to the parent StatusBar's DrawItem event. It has to be called after the panel is
 * added to a StatusBar, because Parent is null before that and the call throws. The ColourBrush
 * setter changes the fill used the next time the panel is drawn.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MailRadar {
	// ColourStatusBarPanel class
	// Based on "Extending the StatusBar Control"
	// A panel for colourizing ColourSatusBar
	#region ColourStatusBarPanel class
	public sealed class ColourStatusBarPanel : StatusBarPanel {

		// Attributes for ColourStatusBarPanel
		private Brush _colourBrush;
		private Brush _textBrush;
		private Font  _textFont;

		// Properties for ColourStatusBarPanel
		private System.ComponentModel.Container components = null;

		// Sets background Brush property
		public Brush ColourBrush {
			set {
				_colourBrush = value;
			}
		}

		// Constructor for ColourStatusBarPanel
		public ColourStatusBarPanel(Brush backBrush) {
			InitializeComponent();

			_textFont = new Font("Arial", 8);
			_textBrush = SystemBrushes.ControlText;

			_colourBrush = backBrush;

			// Owner-draw style makes the parent StatusBar raise DrawItem for this panel instead of
			// drawing it.
			Style = StatusBarPanelStyle.OwnerDraw;

		}

		// Initializes the object by binding a handler to 
		// the ColourStatusBarPanel's parent.
		public void Init() {
			// Each call adds another subscription, so calling it twice paints the panel twice per
			// draw.
			Parent.DrawItem += new StatusBarDrawItemEventHandler(this.Parent_DrawItem);
		}

		// Dispose implementation for ColourStatusBarPanel
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		// Initialize the component
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		// Handler to DrawItem event of the ColourStatusBarPanel's parent.
		// Sets a panel's background with the background colour.
		// Sets a panel's text with the parent's text.
		private void  Parent_DrawItem(Object sender, StatusBarDrawItemEventArgs sbdevent) {
			// see if the requesed panel.  since there is only one such panel, check if it is "this" item
			if (sbdevent.Panel == this) {
				// Draw the background
				sbdevent.DrawBackground();
				// The brush covers the entire panel after the default background is drawn. The
				// text is then written in 8-point Arial in the system control-text colour, wrapped
				// within the bounds.
				sbdevent.Graphics.FillRectangle(_colourBrush, sbdevent.Bounds);
				sbdevent.Graphics.DrawString(Text, _textFont, _textBrush, sbdevent.Bounds);
			}
		}
	}
	#endregion
}
