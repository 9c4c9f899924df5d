/*
 * Provides a Details-view ListView that can host child controls on top of its cells and keeps them
 * lined up with their rows. AddEmbeddedControl records each control with its item, column and dock
 * style, and adds it to the list's Controls. On every WM_PAINT, WndProc places each control inside
 * the cell that GetSubItemBounds computes from the on-screen column order. It hides controls
 * scrolled under the header, and colours them from the row's back colour or the highlight. The
 * same paint stretches the last column to the remaining width and keeps column 0 at width 0.
 * UpdateItem sets the updating flag so that WndProc limits the repaint to one row.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ListViewEx
{
    /// <summary>
    /// Custom ListView with support for embedded controls within the grid.
    /// </summary>
    [ToolboxBitmap(typeof(System.Windows.Forms.Control))]
    public class ListViewEx : ListView
    {
	    /// <summary>
	    /// Field order and layout match the Win32 RECT that ValidateRect receives by reference, so
	    /// the four fields must stay in this order.
	    /// </summary>
	    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	    public struct RECT
	    {
		    public int     left;
		    public int     top;
		    public int     right;
		    public int     bottom;
	    }

	    /// <summary>
	    /// Marks the given client rectangle as already painted, removing it from the window's
	    /// pending update region.
	    /// </summary>
	    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet=CharSet.Auto)]
	    public static extern bool ValidateRect(IntPtr handle, ref RECT rect);
	    /// <summary>
	    /// Message numbers compared with Message.Msg in WndProc. This class reads only WM_NULL,
	    /// WM_ERASEBKGND and WM_PAINT.
	    /// </summary>
	    public enum WM:int
	    {
		WM_NULL                         = 0x0000,
		WM_CREATE                       = 0x0001,
		WM_DESTROY                      = 0x0002,
		WM_MOVE                         = 0x0003,
		WM_SIZE                         = 0x0005,
		WM_ACTIVATE                     = 0x0006,
		WM_SETFOCUS                     = 0x0007,
		WM_KILLFOCUS                    = 0x0008,
		WM_ENABLE                       = 0x000A,
		WM_SETREDRAW                    = 0x000B,
		WM_SETTEXT                      = 0x000C,
		WM_GETTEXT                      = 0x000D,
		WM_GETTEXTLENGTH                = 0x000E,
		WM_PAINT                        = 0x000F,
		WM_CLOSE                        = 0x0010,
		WM_QUERYENDSESSION              = 0x0011,
		WM_QUIT                         = 0x0012,
		WM_QUERYOPEN                    = 0x0013,
		WM_ERASEBKGND                   = 0x0014,
	    }

	    #region Constants
	    private const int LVM_FIRST = 0x1000;
	    /// <summary>
	    /// Fills the buffer in lParam with wParam ints, where element i is the index of the column
	    /// shown at position i.
	    /// </summary>
	    private const int LVM_GETCOLUMNORDERARRAY = (LVM_FIRST + 59);
	    private const int WM_PAINT = 0x000F;
	    #endregion
	    #region PInvoke methods
	    [DllImport("user32.dll")]
	    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wPar, IntPtr lPar);

	    #endregion
	    #region Embedded Control Struct
		    /// <summary>
		    /// Held in an ArrayList as boxed value copies, so loops read copies. Entries are found
		    /// by matching both Item and Column.
		    /// </summary>
		    private struct EmbeddedControl 
		    {
			    public System.Windows.Forms.Control Control;
			    public int Column;
			    public DockStyle Dock;
			    public ListViewItemEx Item;
		    }
		    #endregion

		    #region Members
			    /// <summary>
			    /// Hides the base GridLines. WndProc copies this value to base.GridLines on each
			    /// paint, so the setter only needs to invalidate.
			    /// </summary>
			    private bool _gridLines = false;

			    [DefaultValue(false)]
			    public bool GridLines 
			    {
				    get 
				    {
					    return _gridLines;
				    }
				    set 
				    {
					    _gridLines = value;
					    Invalidate();
				    }
			    }
			    private string _noItemsMessage = "No items";

			    [DefaultValue("No items")]
			    public string NoItemsMessage 
			    {
				    get 
				    {
					    return _noItemsMessage;
				    }
				    set 
				    {
					    _noItemsMessage = value;
					    Invalidate();
				    }
			    }
	    /// <summary>
	    /// Holds one EmbeddedControl per call to AddEmbeddedControl. Duplicate item and column
	    /// pairs are not rejected, and the lookup and remove methods act on the first match.
	    /// </summary>
	    private ArrayList _embeddedControls = new ArrayList();
		    #endregion

		



	    #region Constructor
	    public ListViewEx()
	    {
		    this.View = View.Details;
		    // Sort uses the list's current Sorting or ListViewItemSorter; the clicked column is
		    // not passed on.
		    this.ColumnClick +=new ColumnClickEventHandler(ListViewExColumnClick);
		    // Mono scrolls the rows in a child window without painting the list, so a move of
		    // its scroll bars repaints the list, which puts the embedded controls beside their rows.
		    foreach (string scrollBar in new string[] { "v_scroll", "h_scroll" })
		    {
			    // Reads private scroll bar fields by reflection. Where a field is absent, GetField
			    // returns null and that scroll bar is not hooked.
			    FieldInfo field = typeof(ListView).GetField(scrollBar, BindingFlags.Instance | BindingFlags.NonPublic);
			    if (field != null) ((ScrollBar)field.GetValue(this)).ValueChanged += new EventHandler(ScrollBarValueChanged);
		    }
	    }
	    #endregion

	    #region Event Handling
	    private void ScrollBarValueChanged(object o, EventArgs e)
	    {
		    Invalidate();
	    }

	    private void ListViewExColumnClick(object o, ColumnClickEventArgs e)
	    {
            this.Sort();
	    }
	    

	    /// <summary>
	    /// Clears the selection first, so only the clicked control's row ends up selected even when
	    /// MultiSelect is on.
	    /// </summary>
	    private void _embeddedControl_Click(object sender, EventArgs e)
	    {
		    //make sure parent list view item gets selected
		    foreach (EmbeddedControl ec in _embeddedControls) 
		    {
			    if (ec.Control == (Control)sender) 
			    {
                    SelectedItems.Clear();
				    ec.Item.Selected = true;
			    }
		    }
	    }
	    #endregion

	#region Getting Selected Item
	/// <summary>
	/// Returns the lowest selected index by checking every item in turn, or -1 when nothing is
	/// selected.
	/// </summary>
	public int indexOfFirstSelected()
	    {
            for (int i = 0; i < Items.Count; i++)
            {
                if (this.SelectedIndices.Contains(i))
                {
                    return i;
                }
            }
            return -1;
	    }
	    #endregion


	    #region Getting Column Order
	    /// <summary>
	    /// Returns the display order of the columns, or null when the message reports failure. For
	    /// example, after column 2 is dragged to the front of three columns, the result is {2, 0,
	    /// 1}. The unmanaged buffer holds Columns.Count ints and is freed on both paths.
	    /// </summary>
	    protected int[] GetColumnOrder()
	    {
		    //alloc mem
		    IntPtr lPar = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int))*Columns.Count);

		    IntPtr res = SendMessage(this.Handle, LVM_GETCOLUMNORDERARRAY,
							    (IntPtr)this.Columns.Count,
							    lPar);

		    if(res.ToInt32() == 0) // Something went wrong
		    {
			    Marshal.FreeHGlobal(lPar);
			    return null;
		    }
            
		    // Get item order array
		    int[] iArray = new int[this.Columns.Count];
		    Marshal.Copy(lPar, iArray, 0, this.Columns.Count);
		    Marshal.FreeHGlobal(lPar);

		    return iArray;  
	    }

	    #endregion

	    #region Embedded Controls
	    /// <summary>
	    /// SubItem must be a column index from 0 to Columns.Count-1. The loop then always breaks on
	    /// a match, so order[i] stays in range. The X position is the row's left edge plus the
	    /// widths of every column displayed before the match. For example, with order {0, 2, 1} and
	    /// widths 0, 100 and 200 for columns 0, 1 and 2, SubItem 1 gives X = left + 0 + 200 and
	    /// width 100.
	    /// </summary>
	    protected Rectangle GetSubItemBounds(ListViewItem Item,
			    int SubItem)
	    {
		    Rectangle subItemRect = Rectangle.Empty;
		    if(Item == null)
			    throw new ArgumentNullException("Item");

		    int[] order = GetColumnOrder();
		    if(order == null) // No Columns
			    return subItemRect;

		    if(SubItem >= order.Length)
			    throw new IndexOutOfRangeException("SubItem " + SubItem + " out of range");

		    // Retrieve the bounds of the entire ListViewItem (all subitems)
		    Rectangle lviBounds = Item.GetBounds(ItemBoundsPortion.Entire);
		    int subItemX = lviBounds.Left;

		    // Calculate the X position of the SubItem.
		    // Because the columns can be reordered we have to use Columns[order[i]] instead of Columns[i] !
		    ColumnHeader col;
		    int i;
		    for(i = 0; i < order.Length; i++)
		    {
			    col = Columns[order[i]];
			    if(col.Index == SubItem) 
				    break;
			    subItemX += col.Width;
		    }

		    return new Rectangle(subItemX, lviBounds.Top, 
			    Columns[order[i]].Width, lviBounds.Height);
	    }

	    /// <summary>
	    /// The control becomes a child of the list, but it is positioned only on the next WM_PAINT.
	    /// Its Click handler selects the owning row.
	    /// </summary>
	    public void AddEmbeddedControl(ListViewItemEx item, Control c, int col, DockStyle dock)
	    {
		    if(c == null)
			    throw new ArgumentNullException();
		    if(col >= Columns.Count)
			    throw new ArgumentOutOfRangeException();

		    EmbeddedControl ec;
		    ec.Control = c;
		    ec.Column = col;
		    ec.Dock = dock;
		    ec.Item = item;

		    _embeddedControls.Add(ec);
		    c.Click += new EventHandler(_embeddedControl_Click);
		    Controls.Add(c);
	    }

	    /// <summary>
	    /// Removes only the first entry for this item and column. It unhooks the click handler and
	    /// detaches the control from the list without disposing it.
	    /// </summary>
	    public void RemoveEmbeddedControl(ListViewItem itm, int col)
	    {
		    for(int i=0;i<_embeddedControls.Count;i++)
		    {
			    if (((EmbeddedControl)_embeddedControls[i]).Item == itm && ((EmbeddedControl)_embeddedControls[i]).Column == col)
			    {
				    EmbeddedControl ec = (EmbeddedControl)_embeddedControls[i];
				    ec.Control.Click -= new EventHandler(_embeddedControl_Click);
				    Controls.Remove(ec.Control);
				    _embeddedControls.RemoveAt(i);
				    break;
			    }
		    }
	    }

	    /// <summary>
	    /// Detaches every control and empties the list. The controls themselves are left to the
	    /// caller.
	    /// </summary>
	    public void RemoveAllEmbeddedControls()
	    {
		    for(int i=0;i<_embeddedControls.Count;i++)
		    {
			    EmbeddedControl ec = (EmbeddedControl)_embeddedControls[i];
			    ec.Control.Click -= new EventHandler(_embeddedControl_Click);
			    Controls.Remove(ec.Control);
		    }
		    _embeddedControls.Clear();
	    }

	    /// <summary>
	    /// Returns null when no control is registered for this item and column.
	    /// </summary>
	    public Control GetEmbeddedControl(ListViewItem itm, int col)
	    {
		    Control ret = null;
		    foreach (EmbeddedControl ec in _embeddedControls)
		    {
			    if (ec.Item == itm && ec.Column == col) 
			    {
				    ret = ec.Control;
				    break;
			    }
		    }
		    return ret;
	    }

	    public CheckBox GetEmbeddedCheckBox(ListViewItem itm, int col)
	    {
		    // The cast throws InvalidCastException if the control at this cell is not a CheckBox;
		    // a null result passes through.
		    return (CheckBox)GetEmbeddedControl(itm, col);
	    }

	    /// <summary>
	    /// Hides the base View so that switching away from Details hides every embedded control at
	    /// once, and switching back shows them.
	    /// </summary>
	    [DefaultValue(System.Windows.Forms.View.Details)]
	    public new View View 
	    {
		    get
		    {
			    return base.View;
		    }
		    set
		    {
			    foreach (EmbeddedControl ec in _embeddedControls) 
			    {
				    ec.Control.Visible = (value == View.Details);
			    }
			    base.View = value;
		    }
	    }


        #endregion

        #region Item Updating
        /// <summary>
        /// Covers the whole client area, so ValidateRect clears any paint that is already pending
        /// before UpdateItem's row is invalidated.
        /// </summary>
        private RECT GetWindowRECT()
        {
            RECT rect;
            // The list's own client area, as ValidateRect takes it
            rect.left = 0;
            rect.right = ClientSize.Width;
            rect.top = 0;
            rect.bottom = ClientSize.Height;
            return rect;
        }
        /// <summary>
        /// Sets the row's back colour and, when bold is true, a bold font; false leaves the font
        /// unchanged. Update() then paints synchronously while updating is true, so WndProc narrows
        /// the paint to this row. iIndex must be a valid index of a ListViewItemEx.
        /// </summary>
        public void UpdateItem(int iIndex, Color bkColor, bool bold)
        {
            this.updating = true;
            this.itemnumber = iIndex;
            ((ListViewItemEx)this.Items[itemnumber]).setBackColour(bkColor);
            if (bold) ((ListViewItemEx)this.Items[itemnumber]).setBoldFont();
            Update();
            this.updating = false;
        }
        /// <summary>
        /// Row index read by WndProc; meaningful only while updating is true.
        /// </summary>
        int itemnumber;
        bool updating = false;
        #endregion

        #region Windows Message handling
        // The remaining width the last column was last stretched to fill
        int stretchedFill = -1;
        /// <summary>
        /// While UpdateItem runs, a background erase becomes WM_NULL, and a paint is reduced to the
        /// updated row's bounds. Every WM_PAINT then lays out columns and embedded controls before
        /// the base class handles the message.
        /// </summary>
        protected override void WndProc (ref System.Windows.Forms.Message m)
	    {
            if (updating)
            {

                if ((int)WM.WM_ERASEBKGND == m.Msg)
                {
                    // Turned into a no-op message, so the base does not erase the background
                    // before the row is repainted.
                    m.Msg = (int)WM.WM_NULL;
                }
                else if ((int)WM.WM_PAINT == m.Msg)
                {
                    RECT rect = GetWindowRECT();
                    ValidateRect(this.Handle, ref rect);
                    // After the whole client area is validated, only this row's bounds remain
                    // invalid and are redrawn.
                    this.Invalidate(this.Items[itemnumber].Bounds);
                }
            }

		    switch (m.Msg)
		    {
			    case WM_PAINT:
				    // Outside UpdateItem, a paint stretches the last column to fill the remaining
				    // width (-2) when the list's width or the other columns have changed since the
				    // last stretch, and keeps column 0 hidden at width 0. Item text lives in subitem 1.
				    if (!updating && Columns.Count > 1)
                    {
                        // Setting the width repaints, so it is set once for each remaining width
                        int fill = ClientSize.Width;
                        // Sums all columns but the last. For example, with a client width of 300
                        // and widths 0, 120 and 80, fill = 300 - 0 - 120 = 180. The last column is
                        // resized only when fill differs from the stored value, and the first
                        // paint always does it because the stored value starts at -1.
                        for (int c = 0; c < Columns.Count - 1; c++) fill -= Columns[c].Width;
                        if (fill != stretchedFill) { stretchedFill = fill; this.Columns[Columns.Count - 1].Width = -2; }
                        this.Columns[0].Width = 0;
                    }

                    foreach (EmbeddedControl ec in _embeddedControls)
                    {
                        // Calculate correct bounds for embedded control (may have been scrolled horizontally)
                        Rectangle r = GetSubItemBounds(ec.Item, ec.Column);
                        // Rows scrolled up under the header are hidden rather than drawn over it;
                        // Font.Height stands in for the header height. Outside Details view the
                        // controls stay hidden.
                        if (View != View.Details || this.HeaderStyle != ColumnHeaderStyle.None && r.Top < Font.Height)
                        {
                            // we hit the header
                            ec.Control.Visible = false;
                        }
                        else
                        {
                            if (!ec.Control.Visible)
                            {
                                // Mono stacks a control that is shown again beneath the list's rows, unless it
                                // comes last among the controls, just below another embedded control
                                ec.Control.Visible = true;
                                ec.Control.SendToBack();
                            }
                            // Starts from the row's colour, read from subitem 1. The highlight
                            // below overrides it only while the list has focus.
                            ec.Control.BackColor = ec.Item.getBackColour();
                            if (this.Focused && this.SelectedItems.Count > 0)
                            {
                                // highlight embedded controls
                                ListViewItemEx i = (ListViewItemEx)this.SelectedItems[0];
                                if (i != null)
                                {
                                    // Compares by index against the first selected item, which is
                                    // the only one when MultiSelect is off.
                                    if (i.Index == ec.Item.Index)
                                    {
                                        ec.Control.BackColor = System.Drawing.SystemColors.Highlight;
                                    }
                                }
                            }
                            // Fits the control inside the cell. For example, in a 100x20 cell a
                            // 16-high Bottom control is moved down 4 and made 16 high, and a
                            // 30-wide Right control is moved right 70.
                            switch (ec.Dock)
                            {
                                case DockStyle.Top:
                                    r.Height = ec.Control.Height;
                                    break;
                                case DockStyle.Left:
                                    r.Width = ec.Control.Width;
                                    break;
                                case DockStyle.Bottom:
                                    r.Offset(0, r.Height - ec.Control.Height);
                                    r.Height = ec.Control.Height;
                                    break;
                                case DockStyle.Right:
                                    r.Offset(r.Width - ec.Control.Width, 0);
                                    r.Width = ec.Control.Width;
                                    break;
                                case DockStyle.None:
                                    // Keeps the control's own size, placed at the cell's top-left
                                    // corner.
                                    r.Size = ec.Control.Size;
                                    break;
                                case DockStyle.Fill:
                                    // do nothing
                                    break;
                            }
                            ec.Control.Bounds = r;
                        }
                    }

                    // set grid lines
                    base.GridLines = this.GridLines;
				    break;
		    }


		    // Runs after the adjustments above, so the base sees WM_NULL in place of an erase, and
		    // sees the narrowed invalid region.
		    base.WndProc (ref m);
	    }
	    #endregion
    }

    

}
