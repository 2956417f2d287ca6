/*
 * An exception that carries a category and a full message text alongside the base message, and
 * serializes both. The first two constructors build the full message as the category, " -- " and
 * the message, treating a null category as empty: category "IO" with message "failed" gives "IO --
 * failed", and a null category gives " -- failed". The third constructor takes the full message as
 * given.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Archiving
{
	[Serializable]
	internal class LogException : Exception
	{
		private string category;

		private string fullMessage;

		public LogException(string category, string message) : base(message)
		{
			this.category = category;
			this.fullMessage = ((category == null) ? "" : category) + " -- " + message;
		}

		public LogException(string category, string message, Exception innerException) : base(message, innerException)
		{
			this.category = category;
			this.fullMessage = ((category == null) ? "" : category) + " -- " + message;
		}

		public LogException(string category, string message, string fullMessage) : base(message)
		{
			this.category = category;
			this.fullMessage = fullMessage;
		}

		public string GetMessageText()
		{
			return this.Message;
		}

		public string GetFullMessage()
		{
			return this.fullMessage;
		}

		public void SetFullMessage(string value)
		{
			this.fullMessage = value;
		}

		public string GetCategory()
		{
			return this.category;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			bool flag = info == null;
			if (flag)
			{
				throw new ArgumentNullException("info");
			}
			// Both extra values are stored under the keys "GetDetails" and "GetCode" before the
			// base data; a null info throws ArgumentNullException first.
			info.AddValue("GetDetails", this.GetFullMessage());
			info.AddValue("GetCode", this.GetCategory());
			base.GetObjectData(info, context);
		}
	}
}
