/*
 * A combo box that swallows typed characters but lets other keys through, and opens its list on
 * every click, so an item can only be picked.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Windows.Forms;

namespace eo160p
{
	internal class SelectOnlyComboBox : ComboBox
	{
		[DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
		private static extern int MapVirtualKey(uint code, uint mapType);

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Map type 2 turns the virtual key into a character, or 0 for keys such as arrows. 0
			// counts as non-printable, so navigation keys still work.
			int charCode = SelectOnlyComboBox.MapVirtualKey((uint)((int)e.KeyCode), 2U);
			char keyChar = Convert.ToChar(charCode & 0xFFFF);
			bool isNonPrintable = !char.IsLetterOrDigit(keyChar) && !char.IsWhiteSpace(keyChar) && !char.IsSeparator(keyChar) && !char.IsPunctuation(keyChar) && !char.IsSymbol(keyChar);
			if (!isNonPrintable)
			{
				e.SuppressKeyPress = true;
			}
			base.OnKeyDown(e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			base.DroppedDown = true;
			base.Cursor = Cursors.Arrow;
		}
	}
}
