/*
 * Declares a sealed label type that adds no members to LabelBase beyond its constructor.
 */
using System.Drawing.Drawing2D;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace App.Labels
{
	internal sealed class NumberedLabel2 : LabelBase
	{
		/// <summary>
		/// Passes number and text to LabelBase unchanged and checks neither itself.
		/// </summary>
		public NumberedLabel2(int number, string text) : base(number, text)
		{
		}
	}
}
