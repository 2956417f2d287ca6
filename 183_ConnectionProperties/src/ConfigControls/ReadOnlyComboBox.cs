using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ConfigControls
{
    /// <summary>
    /// A kludgy combobox that disables the editing of it.
    /// </summary>
    class ReadOnlyComboBox : ComboBox
    {
        #region P/INVOKE

        /// <summary>
        /// Map type 2 asks for the unshifted character of a virtual key, and the result is 0 when
        /// the key has none. Navigation and function keys therefore become a control character that
        /// none of the checks below accept.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int MapVirtualKey(uint uCode, uint uMapType);

        #endregion

        /// <summary>
        /// When the key is down. This fires regardless of the combobox.DropDownStyle.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Get the unicode representation of this key.
            int i = MapVirtualKey((uint)e.KeyCode, 2);

            // Convert it to a character.
            char c = Convert.ToChar(i & 0xFFFF);

            // See if it is not in the valid character range.
            bool exp = !char.IsLetterOrDigit(c)
                                     && !char.IsWhiteSpace(c)
                                     && !char.IsSeparator(c)
                                     && !char.IsPunctuation(c)
                                     && !char.IsSymbol(c);
            // When exp is false, the key produces a printable character, so it is suppressed. Keys
            // with no printable character, such as the arrow keys, Enter and the zero result,
            // still reach the base class and keep the list usable.
            if (!exp)
            {
                // Suppress the keypress.
                e.SuppressKeyPress = true;
            }

            // Call the base class method.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// When the mouse clicks on this control.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            // Call the base class method.
            base.OnClick(e);

            // Make sure the drop-down list is always visible.
            this.DroppedDown = true;

            // Make sure the pointer is always a standard arrow.
            this.Cursor = Cursors.Arrow;
        }
    }
}
