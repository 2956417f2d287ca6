/*
 * A ComboBox that only allows picking from its list: typed printable keys are swallowed, and any
 * click opens the dropdown.
 */
using System;
using System.Windows.Forms;

namespace TorreDex
{
    public class DropdownComboBox : ComboBox
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int MapVirtualKey(uint uCode, uint uMapType);
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Map type 2 turns the virtual key into its unshifted character in the low word. Keys
            // with no character, such as the arrow keys, give zero and still reach the base
            // handler.
            int ret = MapVirtualKey((uint)e.KeyCode, 2);
            char character = Convert.ToChar(ret & 0xFFFF);
            if (Char.IsLetterOrDigit(character) || Char.IsWhiteSpace(character) || Char.IsSeparator(character) || Char.IsPunctuation(character) || Char.IsSymbol(character))
                e.SuppressKeyPress = true;
            base.OnKeyDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            this.DroppedDown = true;
            Cursor = Cursors.Arrow;
        }
    }
}
