using System;
using System.Collections.Generic;

namespace QueryRewriting {
	/// <summary>
	/// Values by name, names compared without case: "AuthMechanism", "authmechanism" and
	/// "AUTHMECHANISM" are one entry.
	/// </summary>
	internal sealed class ColumnEncodings : Dictionary<string, object> {
		public ColumnEncodings() : base(StringComparer.OrdinalIgnoreCase) {
		}

		/// <summary>
		/// Puts the value under the name, replacing one already there.
		/// </summary>
		public void Set(string name, object value) {
			this[name] = value;
		}

		/// <summary>
		/// Puts the value under the name, replacing one already there.
		/// </summary>
		public void u(string name, object value) {
			this[name] = value;
		}
	}
}
