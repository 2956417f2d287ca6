/*
 * Holds one document's control record fields, a growing list of SchemaSegment entries and a text
 * holder. AddSegment feeds the list that GetSegment and GetSegmentCount read, and AppendText hands
 * each string to the text holder.
 */
namespace QueryRewriting {
	internal class IdocDocument {
		#region Private Fields

		private readonly Segment text = new Segment();
		private readonly ControlRecordFields controlRecord = new ControlRecordFields();
		private readonly ResultList<SchemaSegment> segments = new ResultList<SchemaSegment>();

		#endregion
		#region Methods

		public ControlRecordFields GetControlRecord() {
			return this.controlRecord;
		}

		public int GetSegmentCount() {
			return this.segments.ra();
		}

		public SchemaSegment GetSegment(int ColIndex) {
			return this.segments.LB(ColIndex);
		}

		internal void AppendText(string iString) {
			this.text.J(iString);
		}

		internal void AddSegment(SchemaSegment segment) {
			this.segments.Add(segment);
		}

		#endregion
	}
}
