/*
 * Combo box whose text cannot be typed: printable key presses are swallowed, and any click opens
 * the list.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace rxo220u
{
	class ReadOnlyComboBox : System.Windows.Forms.ComboBox
	{
		[DllImport("user32.dll")]
		private static extern int MapVirtualKey(uint uCode, uint uMapType);

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Map type 2 yields the key's character, or 0 for keys like arrows, which therefore
			// still pass through.
			int mappedKey = MapVirtualKey((uint)e.KeyCode, 2);
			char keyChar = Convert.ToChar(mappedKey & 0xFFFF);
			bool isNonPrintable = !Char.IsLetterOrDigit(keyChar) && !Char.IsWhiteSpace(keyChar)
				&& !Char.IsSeparator(keyChar) && !Char.IsPunctuation(keyChar)
				&& !Char.IsSymbol(keyChar);
			if (!isNonPrintable) e.SuppressKeyPress = true;
			base.OnKeyDown(e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			DroppedDown = true;
			Cursor = Cursors.Arrow;
		}

		internal static byte[] SharedData;
	}
}
