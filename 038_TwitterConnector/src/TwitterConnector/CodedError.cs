/*
 * Sealed error type that pairs a numeric code with a message, both passed unchanged to
 * CodedErrorBase.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TwitterConnector {
	internal sealed class CodedError : CodedErrorBase {

        #region Constructors.

        public CodedError(Int32 code, String message) : base(code, message) {
        }

		#endregion
	}
}
