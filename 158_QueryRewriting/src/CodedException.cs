/*
 * An exception that carries a code string next to its message, plus a separate details string. By
 * default the details read "code -- message", while the three-string constructor stores the given
 * details as they are. ToString puts the code in brackets before the message when a code is set,
 * and GetObjectData writes the code and details into the serialization data.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace QueryRewriting
{
	[Serializable]
	internal class CodedException : Exception {
		private String code;
		private String details;

		public CodedException(String code, String message) : base(message) {
			this.code = code;
			// A null code makes the details start with " -- ", e.g. " -- bad input".
			this.details = (code == null ? "" : code)
					+ " -- "
					+ message;
		}

		public CodedException(String code, String message,
				Exception t) : base(message, t) {
			this.code = code;
			this.details = (code == null ? "" : code)
					+ " -- "
					+ message;
		}

		public CodedException(String code, String message,
				String detail) : base(message) {
			this.code = code;
			this.details = detail;
		}

		public String GetMessageText() {
			return this.Message;
		}

		public String ReadDetails() {
			return this.details;
		}

		public void SetDetails(String detail) {
			this.details = detail;
		}

		public String ReadCode() {
			return this.code;
		}

		public override String ToString() {
			if (this.code == null || this.code.Equals("")) {
				return this.Message;
			}
			// Code "E1" with message "fail" gives "[E1] fail".
			return "[" + this.code + "] " + this.Message;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)] 
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			info.AddValue("GetDetails", ReadDetails());
			info.AddValue("GetCode", ReadCode());
			base.GetObjectData(info, context);
		}
	}
}
