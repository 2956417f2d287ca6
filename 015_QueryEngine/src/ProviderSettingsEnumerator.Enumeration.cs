namespace QueryEngine {
	using System;
	using System.Collections;
	internal partial class ProviderSettingsEnumerator :IEnumerator {
		#pragma warning disable 219, 162
		int position;
		int nextPosition;

		/// <summary>
		/// Not supported; read the current record through the ReadField methods.
		/// </summary>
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
			// Starts one record before index 0, so the next FindNext checks the group at index 0
			// first.
			position = -12;
		}

		public string ReadField1() {
			string value = fields[position + 1];
			return value;
		}

		public string ReadField2() {
			string value = fields[position + 2];
			return value;
		}

		public string ReadField3() {
			string value = fields[position + 3];
			return value;
		}

		public string ReadField4() {
			string value = fields[position + 4];
			return value;
		}

		public string ReadField5() {
			string value = fields[position + 5];
			return value;
		}

		public string ReadField6() {
			string value = fields[position + 6];
			return value;
		}

		public string ReadField7() {
			string value = fields[position + 7];
			return value;
		}

		public string ReadField8() {
			string value = fields[position + 8];
			return value;
		}

		public string ReadField9() {
			string value = fields[position + 9];
			return value;
		}

		public string ReadField10() {
			string value = fields[position + 10];
			return value;
		}

		public string ReadField11() {
			string value = fields[position + 11];
			return value;
		}

	private bool includeAll;
	private bool FindNext() {
		unchecked {
			if(this.fields != null) {
				// Scans forward one 12-field record at a time; when nothing matches, position
				// stays unchanged.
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
