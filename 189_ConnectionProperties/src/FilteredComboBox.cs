using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ConnectionProperties {
	internal class FilteredComboBox : ComboBox {
		protected override void OnKeyDown(KeyEventArgs e) {
			
			// Map type 2 turns the virtual key into its unshifted character, or 0 when the key has
			// none, so arrow and function keys pass through.
			int mapped = MapVirtualKey((uint)e.KeyCode, 2);
			char c = Convert.ToChar(mapped & 0xFFFF);
			bool printable = char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || char.IsSeparator(c) || char.IsPunctuation(c) || char.IsSymbol(c);
			if (printable) {
				// Any key that would produce a character is swallowed, so the list can only be
				// changed by picking an item.
				e.SuppressKeyPress = true;
			}
			base.OnKeyDown(e);
		}
		protected override void OnClick(EventArgs e) {
			base.OnClick(e);
			// A click anywhere on the box opens the list, since typing into it is blocked.
			DroppedDown = true;
			Cursor = Cursors.Arrow;
		}
		/// <summary>
		/// Returns an int; a dead key sets the high bit, so the caller masks it to the char range.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int MapVirtualKey(uint uCode, uint uMapType);
	}
}
