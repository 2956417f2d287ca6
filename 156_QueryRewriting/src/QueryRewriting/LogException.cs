/*
 * Exception carrying an optional code and a details string. By default the details read as the
 * code, " -- ", then the message; a null code gives just " -- " and the message.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
namespace QueryRewriting
{
	[Serializable]
	internal class LogException : System.Exception
	{
		private string code;

		private string details;

		public LogException(string code, string message) : base(message)
		{
			this.code = code;
			this.details = ((code == null) ? "" : code) + " -- " + message;
		}

		public LogException(string code, string message, System.Exception innerException) : base(message, innerException)
		{
			this.code = code;
			this.details = ((code == null) ? "" : code) + " -- " + message;
		}

		public LogException(string code, string message, string details) : base(message)
		{
			this.code = code;
			this.details = details;
		}

		public string GetMessage()
		{
			return base.Message;
		}

		public string GetDetails()
		{
			return this.details;
		}

		public void SetDetails(string details)
		{
			this.details = details;
		}

		public string GetCode()
		{
			return this.code;
		}

		/// <summary>
		/// For example, code "E1" with message "bad" gives "[E1] bad"; a null or empty code gives
		/// the message alone.
		/// </summary>
		public override string ToString()
		{
			if (this.code == null || this.code.Equals(""))
			{
				return base.Message;
			}
			return "[" + this.code + "] " + base.Message;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// Details and code are stored under the keys "GetDetails" and "GetCode" before the
			// base data is added.
			info.AddValue("GetDetails", this.GetDetails());
			info.AddValue("GetCode", this.GetCode());
			base.GetObjectData(info, context);
		}
	}
}
