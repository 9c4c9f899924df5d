using System;
using System.Windows.Forms;
using System.Drawing;

namespace MailRadar {
	// The direction in which the progress bar fills.
	public enum ProgressDisplayStyle {LeftToRight};

	// StatusBarProgressPanel class
	// An owner-drawn status bar panel that shows how far a retrieve or delete has got.
	#region StatusBarProgressPanel class
	public sealed class StatusBarProgressPanel : StatusBarPanel {

		// Attributes for StatusBarProgressPanel
		private ProgressDisplayStyle _animationStyle = ProgressDisplayStyle.LeftToRight;
		private TimeSpan _animationTick;
		private long _startPoint = 0;
		private long _endPoint = 100;
		private long _progressPosition = 0;
		private long _stepSize = 1;
		private bool _showText = false;
		private Font _textFont = new Font("Arial", 8);
		private StatusBar _hookedParent;

		public ProgressDisplayStyle AnimationStyle {
			get { return _animationStyle; }
			set { _animationStyle = value; }
		}

		public TimeSpan AnimationTick {
			get { return _animationTick; }
			set { _animationTick = value; }
		}

		public long StartPoint {
			get { return _startPoint; }
			set { _startPoint = value; }
		}

		public long EndPoint {
			get { return _endPoint; }
			set { _endPoint = value; }
		}

		public long ProgressPosition {
			get { return _progressPosition; }
			set { _progressPosition = value; }
		}

		// Step rounds the position down to a multiple of this size.
		public long StepSize {
			get { return _stepSize; }
			set { _stepSize = value; }
		}

		// Shows the percentage done over the bar.
		public bool ShowText {
			get { return _showText; }
			set { _showText = value; }
		}

		public Font TextFont {
			get { return _textFont; }
			set { _textFont = value; }
		}

		// Constructor for StatusBarProgressPanel
		public StatusBarProgressPanel() {
			Style = StatusBarPanelStyle.OwnerDraw;
		}

		// Moves the bar to show that current of total items are done, kept within StartPoint..EndPoint.
		public void Step(int current, int total) {
			long range = _endPoint - _startPoint;
			long done = (total > 0) ? range * current / total : 0;
			if (_stepSize > 0) {
				done -= done % _stepSize;
			}
			_progressPosition = Math.Max(_startPoint, Math.Min(_endPoint, _startPoint + done));
			Redraw();
		}

		// Empties the bar.
		public void Reset() {
			_progressPosition = _startPoint;
			Redraw();
		}

		// Binds the drawing handler to the parent the first time it is seen, then repaints it.
		private void Redraw() {
			if (Parent == null) {
				return;
			}
			if (_hookedParent != Parent) {
				if (_hookedParent != null) {
					_hookedParent.DrawItem -= new StatusBarDrawItemEventHandler(this.Parent_DrawItem);
				}
				_hookedParent = Parent;
				_hookedParent.DrawItem += new StatusBarDrawItemEventHandler(this.Parent_DrawItem);
			}
			Parent.Invalidate();
		}

		// Handler to DrawItem event of the StatusBarProgressPanel's parent.
		// Fills the share of the panel that is done and, if ShowText, writes the percentage.
		private void Parent_DrawItem(Object sender, StatusBarDrawItemEventArgs sbdevent) {
			if (sbdevent.Panel == this) {
				sbdevent.DrawBackground();
				Rectangle bounds = sbdevent.Bounds;
				long range = _endPoint - _startPoint;
				double share = (range > 0) ? (double)(_progressPosition - _startPoint) / range : 0;
				int width = (int)(bounds.Width * share);
				if (width > 0) {
					sbdevent.Graphics.FillRectangle(SystemBrushes.Highlight, bounds.X, bounds.Y, width, bounds.Height);
				}
				if (_showText) {
					StringFormat format = new StringFormat();
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					sbdevent.Graphics.DrawString(((int)(share * 100)).ToString() + "%", _textFont, SystemBrushes.ControlText, bounds, format);
				}
			}
		}
	}
	#endregion
}
