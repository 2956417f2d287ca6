namespace mivavik170B {
	/// <summary>
	/// A class that sets the values of the fields of the records read from the documents.
	/// </summary>
	internal sealed class gDC : ggq, gwD {
		/// <summary>
		/// A helper class that reads the documents.
		/// </summary>
		private readonly gwL reader;
		/// <summary>
		/// The trees of the paths of the fields to extract.
		/// </summary>
		private readonly gDw[] paths;
		protected internal gDC(gHI parameters, ggM batch, gDw[] paths) : base(parameters, batch){
			this.reader = new gwL(this);
			this.paths = paths;
		}
		/// <summary>
		/// Reads and queues in the input data.
		/// </summary>
		public override void Wl(byte[] data, int offset, int length){
			this.reader.R(data, offset, length);
		}
		/// <summary>
		/// Not used.
		/// </summary>
		public void oS(string name){
		}
		/// <summary>
		/// Sets the values for fields of a record when a document has been read.
		/// </summary>
		public void oK(string name){
			bool flag = name == null;
			// A null name marks the end of a top-level document; named callbacks for nested
			// documents are ignored.
			if (flag){
				int count = this.reader.J().C();
				// The finished document is the last one the reader holds.
				gwB document = this.reader.J().fe(count - 1);

				object[] row = new object[paths.Length];
				gDw[] trees = paths;
				// Each path tree fills its own slot of the row, so the row has one value per path.
				for (int index = 0; index < trees.Length; index++){
					gDw path = trees[index];
					gVz.C(row, document, path, g.l, g.D);
				}

				// Adds the record to the buffered batch.
				this.s.oV(row);

				// Clear sub doc log.
				document.A.Clear();

				// The document is removed once copied, so the reader does not keep every document
				// in memory.
				this.reader.J().Remove(document);
			}
		}
		public void fQ(int index, string name){
		}
		public void fH(string name, int index){
		}
	}
}
