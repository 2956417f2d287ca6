/*
 * Defines two RecordBase subclasses whose constructors only pass their arguments on to base
 * constructors.
 */
namespace Records {
	internal class CodedRecord : RecordBase {
		public CodedRecord(int code, string text) : base(code, text) {
		}
	}

	/// <summary>
	/// Unlike CodedRecord, it can also be built with no arguments, which passes 0, or with text
	/// alone.
	/// </summary>
	internal class FlexibleRecord : RecordBase {
		public FlexibleRecord() : base(0) {
		}

		public FlexibleRecord(int code, string text) : base(code, text) {
		}

		public FlexibleRecord(string text) : base(text) {
		}
	}
}
