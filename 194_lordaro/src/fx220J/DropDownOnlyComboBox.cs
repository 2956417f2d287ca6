/*
 * A combo box whose value can only be picked from its list: keystrokes that would type a character
 * are swallowed, and a click opens the list.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace fx220J
{
    internal class DropDownOnlyComboBox : ComboBox
    {
        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        private static extern int MapVirtualKey(uint p0, uint p1);

        protected override void OnKeyDown(KeyEventArgs a)
        {
            // Map type 2 gives the key's unshifted character; keys with none, such as arrows, give
            // 0, a control character, and so still work.
            int value = DropDownOnlyComboBox.MapVirtualKey((uint)a.KeyCode, 2u);
            char c = Convert.ToChar(value & 0xFFFF);
            bool flag = char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || char.IsSeparator(c) || char.IsPunctuation(c) || char.IsSymbol(c);
            if (flag)
            {
                a.SuppressKeyPress = true;
            }
            base.OnKeyDown(a);
        }

        protected override void OnClick(EventArgs a)
        {
            base.OnClick(a);
            base.DroppedDown = true;
            this.Cursor = Cursors.Arrow;
        }
    }
}
