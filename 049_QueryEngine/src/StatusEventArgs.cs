/*
 * Event data holding a numeric status code and a message, both fixed at construction.
 */
using System;
using System.Windows.Forms;
namespace QueryEngine
{
	internal class StatusEventArgs : EventArgs
	{
		private int code;
		private string message;

		public StatusEventArgs(int code, string message) : base()
		{
			this.code = code;
			this.message = message;
		}
	}
}
