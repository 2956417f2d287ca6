/*
 * Declares a sealed result type that passes its numeric code and message straight to MessageBase's
 * constructor.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace App.Results
{
	internal sealed class SessionInfo
		: MessageBase
	{
		public SessionInfo(int code, string message)
			 : base(code, message)
		{
		}
	}
}
