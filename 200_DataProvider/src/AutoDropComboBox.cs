/*
 * Keeps the drop-down list open on click and blocks typed characters, so a value can only be
 * picked from the list.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace DataProvider
{
internal class AutoDropComboBox : ComboBox
{
    [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
    private static extern int MapVirtualKey(uint code, uint mapType);
    protected override void OnKeyDown(KeyEventArgs a)
    {
        // Map type 2 turns the virtual-key code into its unshifted character, or 0 when the key
        // produces none.
        int c = MapVirtualKey((uint)a.KeyCode, 2);
        char d = Convert.ToChar(c & 0xFFFF);
        bool f = !char.IsLetterOrDigit(d) && !char.IsWhiteSpace(d) && !char.IsSeparator(d) && !char.IsPunctuation(d) && !char.IsSymbol(d);
        // Letters, digits, spaces, punctuation and symbols are suppressed. Keys with no printable
        // character, such as arrows, still reach the base handler.
        if (!f)
        {
            a.SuppressKeyPress = true;
        }
        
        base.OnKeyDown(a);
    }
    
    protected override void OnClick(EventArgs a)
    {
        base.OnClick(a);
        DroppedDown = true;
        this.Cursor = Cursors.Arrow;
    }
}
}
