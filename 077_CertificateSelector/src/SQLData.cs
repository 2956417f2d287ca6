/*
 * Defines two thin CodedValueBase subclasses that differ only in which constructors they expose.
 */
using System.Data.Common;

namespace CertificateSelector {
	internal class FlexibleCodedLabel : CodedValueBase {
		/// <summary>
		/// The parameterless form hands the base a code of 0 and no text.
		/// </summary>
		public FlexibleCodedLabel() : base(0) {
		}

		public FlexibleCodedLabel(int code, string text) : base(code, text) {
		}

		public FlexibleCodedLabel(string text) : base(text) {
		}
	}

	/// <summary>
	/// Unlike FlexibleCodedLabel, this type can only be built with both a code and a text.
	/// </summary>
	internal class CodedLabel : CodedValueBase {
		public CodedLabel(int code, string text) : base(code, text) {
		}
	}
} // namespace
