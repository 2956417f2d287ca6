/*
 * Collects fields for a TYPEOF clause. C groups WHEN fields under the lower-cased key from
 * field.C(), q adds each ELSE field only once, and ToString writes the whole clause.
 */
namespace rfo230H {
	internal class xgM {
		private readonly string typeName;
		private IcB<xgc> elseFields;
		private AcR<string, IcB<xgc>> whenFields;

		internal xgM(string name) {
			this.typeName = name;
			this.elseFields = new IcB<xgc>();
			this.whenFields = new AcR<string, IcB<xgc>>();
		}

		/// <summary>
		/// Duplicates are kept in WHEN lists, unlike the ELSE list built by q.
		/// </summary>
		public void C(xgc field) {
			string key = field.C().ToLower();

			if (this.whenFields.ContainsKey(key)) {
				this.whenFields.W(key).Add(field);
			} else {
				IcB<xgc> fields = new IcB<xgc>();
				fields.Add(field);
				this.whenFields.Pi(key, fields);
			}
		}

		public void q(xgc field) {
			if (!this.elseFields.Contains(field)) {
				this.elseFields.Add(field);
			}
		}

		public string x() {
			string name = this.typeName;
			return name;
		}

		public AcR<string, IcB<xgc>> t() {
			AcR<string, IcB<xgc>> fields = this.whenFields;
			return fields;
		}

		public IcB<xgc> n() {
			IcB<xgc> fields = this.elseFields;
			return fields;
		}

		/// <summary>
		/// E.g. type What, key account with Name and Phone, and else field Id give TYPEOF What WHEN
		/// account THEN Name,Phone ELSE Id END with a trailing space; the order of the keys follows
		/// the map's enumerator.
		/// </summary>
		public override string ToString() {
			xxg builder = new xxg();
			builder.im("TYPEOF ").im(this.typeName);

			xxy keys = this.whenFields.S();

			while (keys.QH()) {
				string key = (string)(keys.Qg());
				builder.im(" WHEN ").im(key).im(" THEN ");

				bool first = true;

				using (xxt<xgc> enumerator = this.whenFields.W(key).a()) {
					while (enumerator.MoveNext()) {
						xgc field = enumerator.get_Current();

						if (first) {
							first = false;
						} else {
							builder.im(",");
						}

						builder.im(field.a().ToString());
					}
				}
			}

			// ELSE is written only when at least one else field exists.
			if (this.elseFields != null && this.elseFields.Kw() > 0) {
				builder.im(" ELSE ");

				bool first = true;

				using (xxt<xgc> enumerator = this.elseFields.a()) {
					while (enumerator.MoveNext()) {
						xgc field = enumerator.get_Current();

						if (first) {
							first = false;
						} else {
							builder.im(",");
						}

						builder.im(field.a().ToString());
					}
				}
			}

			builder.im(" END ");
			string text = builder.ToString();
			return text;
		}
	}
}
