/*
 * Provides a list item whose visible text sits in subitem 1, with subitem 0 left empty. With
 * UseItemStyleForSubItems off, the colour and font helpers style subitems 1 onward, so each of
 * those keeps its own style.
 */
using System.Windows.Forms; 
using System.Drawing;

namespace ListViewEx
{
    /// <summary>
    /// ListViewItem with support for embedded controls
    /// </summary>
    public class ListViewItemEx : ListViewItem
    {
        public void setBackColour(Color c)
        {
            for (int j = 1; j < SubItems.Count; ++j)
            {
                SubItems[j].BackColor = c;
            }
        }
        public Color getBackColour()
        {
            // Relies on the constructor's added subitem, so index 1 always exists.
            return SubItems[1].BackColor;
        }


        private void setFont(Font f)
        {
            for (int j = 1; j < SubItems.Count; ++j)
            {
                SubItems[j].Font = f;
            }
        }

        public void setBoldFont()
        {
            // Adds bold to the item's current font style; setRegularFont clears every style.
            setFont(new Font(Font, Font.Style | FontStyle.Bold));

        }
        public void setRegularFont()
        {
            setFont(new Font(Font, FontStyle.Regular));
        }



        public ListViewItemEx(string text)
            : base("")
        {
            SubItems.Add(text);
            UseItemStyleForSubItems = false;
        }
    }
}
