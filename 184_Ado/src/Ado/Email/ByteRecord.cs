namespace Ado.Email {
	/// <summary>
	/// A record that carries a byte payload in addition to its text.
	/// </summary>
	internal sealed class ByteRecord : RecordBase {
		protected internal byte[] Payload;
		/// <summary>
		/// Initializes a new empty instance of the <see cref="ByteRecord"/> class.
		/// </summary>
		public ByteRecord() : this("", "", "") { }
		/// <summary>
		/// Initializes a new instance of the <see cref="ByteRecord"/> class with given text.
		/// </summary>
		/// <param name="text">A text of the new record.</param>
        public ByteRecord(string text, string name, string tag)
            : base(text, name, tag) {
        }
		/// <summary>
		/// Initializes a new instance of the <see cref="ByteRecord"/> class with a payload.
		/// </summary>
		/// <param name="payload">The payload bytes.</param>
        public ByteRecord(byte[] payload, string name, string tag)
            : base(name, name, tag) {
            // The array is stored exactly as given, without the steps SetPayload applies, and the
            // name also serves as the text.
            this.Payload = payload;
        }
		/// <summary>
		/// Returns the text of the record.
		/// </summary>
		public string ReadText() {
			string text = E();
            return text;
		}
		/// <summary>
		/// Returns the payload bytes of the record.
		/// </summary>
		public byte[] GetPayload() {
			// The stored array itself is handed out, not a copy, so a caller that writes into it
			// changes this record's payload.
			byte[] payload = this.Payload;
            return (payload);
		}
		/// <summary>
		/// Sets the payload bytes of the record.
		/// </summary>
		/// <param name="payload">payload bytes value</param>
		public void SetPayload( byte[] payload) {
			bool keep = !ByteArrayUtil.uz( payload);
			if (!keep) {
				// This extra step runs only when uz reports true for the payload.
				payload = ByteArrayUtil.H( 8, payload);
			}
			this.Payload = ByteArrayUtil.r( payload);

        }
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public override object Clone() {
			// MemberwiseClone makes a shallow copy, so the copy and this record share the same
			// Payload array, and writing into its bytes through either one changes both.
			object copy = this.MemberwiseClone();
			return copy;
		}
	}
}
