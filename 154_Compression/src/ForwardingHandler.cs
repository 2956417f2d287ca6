/*
 * Holds per-session text values set through plain setters and relays callback data to the parent,
 * but only when that parent is a HeaderTarget. Entries are a resizable list edited through a
 * cursor: AddEntry sets the length, SetCurrentIndex picks a slot, and the SetEntry methods write
 * into that slot. ResolveHeaderText answers two keys itself and hands every other key to the base
 * class. ResetState, which ClearState also reaches, nulls the local fields and replaces both
 * collections. Each Forward method does nothing when no HeaderTarget parent was found.
 */
namespace Compression {
	/// <summary>
	///  Keeps header state and forwards callback data to the parent target.
	/// </summary>
	internal sealed class ForwardingHandler : ClientHost {
		// Callback target
		private HeaderTarget target = null;
		private HeaderCollection pendingHeaders = new HeaderCollection();
		private string transferredHeaders = null;
		private string currentText = null;
		private string headerText = null;
		private HeaderCollection entries = new HeaderCollection();
		/// <summary>
		/// -1 means no slot is chosen, and the bounds check in each entry setter rejects it, so
		/// entry writes made before SetCurrentIndex are dropped without error.
		/// </summary>
		private int currentIndex = -1;
		private string selectedValue = null;
		private Certificate certificate = null;
		private string responseText = null;
		private DataTransform transform = null;

		/// <summary>
		/// constructor.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		public ForwardingHandler(object parent, object level) : base(parent, level) {
			transform = new DataTransform(null, level);
			transform.w(3);
			transform.DK(true);
			// For any other parent type, target stays null, and every Forward method tests for
			// that before calling it.
			if (parent is HeaderTarget) {
				target = (HeaderTarget)parent;
			}
		} // constructor


		public void SetTransferredHeaders(string value) {
			transferredHeaders = value;
		}  //SetTransferredHeaders

		public void SetCurrentText(string value) {
			currentText = value;
		}  //SetCurrentText

		public void SetHeaderText(string value) {
			headerText = value;
		}  //SetHeaderText

		public void AddEntry(int value) {
			// Sets the entry count; new slots get empty entries, not null, so the setters work.
			if (entries.Count > value) {
				entries.i(value);
			}
			// Grow path: with 1 entry, AddEntry(3) appends two new HeaderEntry objects to reach 3.
			while (entries.Count < value) {
				entries.Add(new ForwardingHandler.HeaderEntry());
			}
		}  //AddEntry

		public void SetCurrentIndex(int value) {
			currentIndex = value;
		}  //SetCurrentIndex

		public void SetEntryValue(string value) {
			// An index outside 0..Count-1, such as -1 or a slot removed by a later AddEntry
			// shrink, drops the value without error; the name and detail setters apply the same
			// rule.
			if (currentIndex < entries.Count && currentIndex >= 0) {
				((ForwardingHandler.HeaderEntry)entries[currentIndex]).SetValue(value);
			}
		}  //SetEntryValue

		public void SetEntryName(string value) {
			if (currentIndex < entries.Count && currentIndex >= 0) {
				((ForwardingHandler.HeaderEntry)entries[currentIndex]).SetName(value);
			}
		}  //SetEntryName

		public void SetEntryDetail(string value) {
			if (currentIndex < entries.Count && currentIndex >= 0) {
				((ForwardingHandler.HeaderEntry)entries[currentIndex]).SetDetail(value);
			}
		}  //SetEntryDetail

		public void SetSelectedValue(string value) {
			selectedValue = value;
		}  //SetSelectedValue

		public override void ClearState()
		{
			ResetState();
		}

		/// <summary>
		/// override ResolveHeaderText()
		/// </summary>
		/// <returns></returns>
		protected internal override string ResolveHeaderText(ConfigReader reader) {
			string rtnValue;

			// "TransferredHeaders" is answered from mO() only when reader.X() is true. When X() is
			// false, the key falls through to the base class.
			if (reader.a("TransferredHeaders") && reader.X()) {
				rtnValue = this.mO();
			} else if (reader.a("Response")) {
				// For "Response", a true X() returns the stored text; otherwise reader.m() is
				// stored and the empty string is returned. A later X() call then returns what was
				// stored here.
				if (reader.X()) {
					rtnValue = this.responseText;
				} else {
					this.responseText = reader.m();
					rtnValue = "";
				}
			} else {
				rtnValue = base.ResolveHeaderText(reader);
			}

			return rtnValue;
		}  //ResolveHeaderText


		public void ForwardBinary(string name, string columns, byte[] data) {
			if (target != null) {
				target.pW(name, columns, data);
			}
		}  //ForwardBinary

		public void ForwardFullRecord(string first, string second, string third, string fourth, string fifth, string sixth)
		{
			if (target != null) {
				target.qb(first, second, third, fourth, fifth, sixth);
			}
		}  //ForwardFullRecord

		public void ForwardTriple(string first, string second, string third) {
			if (target != null) {
				target.pJ(first, second, third);
			}
		}  //ForwardTriple

		public override void ForwardItemValue(int index, string name, string value) {
			if (target != null) {
				target.pn(index, name, value);
			}
		}  //ForwardItemValue

		public override void ForwardIndexedValue(int index, string value) {
			if (target != null) {
				target.Eb(index, value);
			}
		}  //ForwardIndexedValue

		public override void ForwardFlags(string name, bool[] flags) {
			if (target != null) {
				target.EW(name, flags);
			}
		}  //ForwardFlags

		protected internal override void ResetState() {
			// The base reset runs first. target and transform are not touched, so forwarding still
			// works after a reset.
			base.ResetState();

			transferredHeaders = null;
			currentText = null;
			pendingHeaders = new HeaderCollection();
			headerText = null;
			entries = new HeaderCollection();
			currentIndex = -1;
			selectedValue = null;
			certificate = null;
			responseText = null;
		}

		// ************* Inner Class *********************
		private sealed class HeaderEntry {
			private string value = null;
			private string name = null;
			private string detail = null;
			private HeaderCollection locations = new HeaderCollection();

			public HeaderEntry() {
				// Fields start as empty strings rather than null, so a slot created by AddEntry
				// holds text even if no setter reaches it.
				value = "";
				name = "";
				detail = "";
			}

			public void SetName(string value) {
				this.name = value;
			}

			public void SetValue(string value) {
				this.value = value;
			}

			public void SetDetail(string value) {
				this.detail = value;
			}
		}  //IC
	}  //EOC ForwardingHandler
}
