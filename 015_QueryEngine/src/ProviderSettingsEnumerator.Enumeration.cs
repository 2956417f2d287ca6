/*
 * Walks a flat string array as consecutive 12-slot records, with position marking the start of the
 * current record. MoveNext calls FindNext, which looks from the next record boundary onward and
 * takes the first record when includeAll is set, or else the first whose slot 8 is the string
 * "true". Position moves only when a match is found. The ReadField methods read slots 1 to 11 of
 * the current record, and Current is unsupported.
 */
namespace QueryEngine {
	using System;
	using System.Collections;
	internal partial class ProviderSettingsEnumerator :IEnumerator {
		#pragma warning disable 219, 162
		int position;
		int nextPosition;

		object IEnumerator.Current {
			get {
				throw new NotSupportedException();
			}
		}

		private readonly string[] fields;
		public bool MoveNext() {
			if(this.FindNext()) {
				position = nextPosition;
				return true;
			}
			else {
				return false;
			}
		}

		public void Reset() {
			// Minus 12 makes index 0 the first record FindNext checks.
			position = -12;
		}

		public string ReadField1() {
			return fields[position + 1];
		}

		public string ReadField2() {
			return fields[position + 2];
		}

		public string ReadField3() {
			return fields[position + 3];
		}

		public string ReadField4() {
			return fields[position + 4];
		}

		public string ReadField5() {
			return fields[position + 5];
		}

		public string ReadField6() {
			return fields[position + 6];
		}

		public string ReadField7() {
			return fields[position + 7];
		}

		public string ReadField8() {
			return fields[position + 8];
		}

		public string ReadField9() {
			return fields[position + 9];
		}

		public string ReadField10() {
			return fields[position + 10];
		}

		public string ReadField11() {
			return fields[position + 11];
		}

	private bool includeAll;
	private bool FindNext() {
		unchecked {
			if(this.fields != null) {
				for(int offset = 12; offset + position < this.fields.Length; offset += 12) {
					if(this.includeAll) {
						this.nextPosition = offset + position;
						return true;
					}
					else if("true".Equals(this.fields[offset + position + 8])) {
						this.nextPosition = offset + position;
						return true;
					}
				}
			}

			return false;
		}
	}
	}

}
