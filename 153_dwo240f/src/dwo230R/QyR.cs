namespace dwo230R {
	using MelmeTro;

/// <summary>
/// Emits one row per table path found in the JSON stream, using the path as the single value.
/// Errors during parsing are stored in ajy and stop further handling instead of being thrown.
/// </summary>
internal class QyR : Ga {
		// If true, output just objects from arrays of objects in repeated elements
		private bool objectsOnly = false;
		// If true, output objects with a hierarchy of values based on keyvalue pairs with a name followed by an object. 
		private bool objectsWithValues = false;
		// If true, output arrays from arrays of objects in repeated elements
		private bool arrays = false;

		private jNy keyIndex = new jNy(); //cached vector item (reused by all rows)

		private string lastTable = ""; // stores the last repeat element for table determination

		public QyR(MelmeTro.RSBContext context): base(context) {
		}

		/// <summary>
		/// Resets the shared key index so every pushed table row has exactly one column,
		/// "repeatelement", at index 0.
		/// </summary>
		public override void yy(BmU<string> repeatElements) {
			base.yy(repeatElements);

			akc.Clear();
			keyIndex = new jNy();
			keyIndex.W("repeatelement", 0);
		}

		/// <summary>
		/// Options are comma separated and matched without regard to case. OBJECTS and
		/// OBJECTSWITHVALUES exclude each other, and the last one given wins. ARRAYS can be
		/// combined with either. A null value leaves all three off.
		/// </summary>
		public void I(string tableOptions) {
			objectsOnly = false;
			objectsWithValues = false;
			arrays = false;
			if (tableOptions == null)
				return;
			string[] options = KK.ak(tableOptions.ToUpper(), ",");
			foreach (string option in options) {
				if (option.Equals("OBJECTS")) {
					objectsOnly = true;
					objectsWithValues = false;
				} else if (option.Equals("OBJECTSWITHVALUES")) {
					objectsWithValues = true;
					objectsOnly = false;
				} else if (option.Equals("ARRAYS")) {
					arrays = true;
				}
			}
		}

		public override void ja(string name) {
		}

		public override void ji(string name) {
			if (ajy != null)
				return;

			try {
				base.ji(name);
				// An element directly under the root always counts as a table.
				if (this.j == Gh.ajx && akr.J() == 1) {
					this.pushCurrentPath();
				} else if (akt) {
					int parentIndex = akr.J() - 2;
					// An object whose parent is an array is a table in every mode. Other objects
					// count only when OBJECTS is set.
					if (akr.D(parentIndex).Equals("[")) {
						this.pushCurrentPath();
					} else if (objectsOnly) {
						this.pushCurrentPath();
					}
				} else if (this.p) {
					if (arrays) {
						this.pushCurrentPath();
					}
				}
			} catch (System.Exception ex) {
				ajy = ex;
			}
		}

		public override void jr(string name) {
			if (ajy != null)
				return;

			try {
				base.jr(name);
				// to determine other tables, just track the second level of elements.
				int parentIndex = 0;

				// Only in OBJECTSWITHVALUES mode: a value whose parent is an object or array names
				// a table. The depth check keeps parentIndex from going negative.
				if (objectsWithValues && akr.U() > 1) {
					// check if parent is "{" or "["
					parentIndex = akr.J() - 2;
					if (parentIndex >= 0 && (akr.D(parentIndex).Equals("[") || akr.D(parentIndex).Equals("{"))) {
						// Push table
						string path = D.ToString();
						// Consecutive values under the same path push a single table, not one per
						// value.
						if (!lastTable.Equals(path)) {
							pushTable(path);
						}
						lastTable = path;
					}
				}
			} catch (System.Exception ex) {
				ajy = ex;
			}
		}

		protected internal override void ya(string name) {
		}

		private void pushCurrentPath() {
			pushTable(D.ToString());
		}

		private void pushTable(string path) {
			jNl values = new jNl();
			values.Add(path);

			// Push data
			MelmeTro.RSBItem item = akq.GetOutputItem();

			// Each pushed row carries only the path, so it is read through the vector item and the
			// shared key index.
			item.UseVectorItem(true); // always push vector item, regardless of value of UseVectorItems

			item.SetValues(values);
			item.SetKeyIndex(keyIndex);

			// Without a downstream consumer the row goes straight to the output. Otherwise the
			// consumer receives it.
			if (aks == null) {
				akq.PushItem();
			} else {
				aks.jt(akq);
			}
		}
	}
}
