/*
 * Holds context values (a stage number, three byte arrays and curve parameters), plus static
 * helpers that set Windows Forms properties and format a two-argument message.
 */
using System;
using System.Security;
using System.Windows.Forms;
namespace Ciphers
{
	internal sealed class FormControlHelper
	{
		public int Stage;

		public byte[] Header = null;

		public byte[] Trailer = null;

		public byte[] Digest = null;

		public EcCurveParams Inner = null;

		public FormControlHelper()
		{
		}

		/// <summary>
		/// Runs once, before the first instance or static helper use, so resource registration
		/// comes before every helper.
		/// </summary>
		[SecuritySafeCritical]
		static FormControlHelper()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static void SetTaskbarVisible<T0>(T0 form, bool visible, short key1, int key2) where T0 : Form
		{
			form.ShowInTaskbar = visible;
		}

		[SecuritySafeCritical]
		internal static void SetDialogResult<T0>(T0 button, DialogResult result, char key1, short key2) where T0 : Button
		{
			button.DialogResult = result;
		}

		[SecuritySafeCritical]
		internal static string FormatMessage<T0, T1, T2>(T2 format, T0 arg0, T1 arg1, char key1, short key2) where T2 : class
		{
			// At runtime, format must be a string or the cast throws InvalidCastException; for
			// example, "{0}-{1}" with 3 and 'x' gives "3-x".
			IComparable comparable = string.Format((string)(object)format, (object)arg0, (object)arg1);
			return (string)comparable;
		}
	}
}
