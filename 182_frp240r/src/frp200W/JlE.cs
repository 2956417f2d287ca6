/*
 * Keys a case-insensitive, capacity-bounded cache by the string that o() returns for a UTl. A null
 * UTl reads as default(TValue), is ignored on store and reports false from L.
 */
namespace frp200W  {
	class JlE<TValue> : JlH<TValue> {
		public JlE(int capacity) : base(capacity) {
		}
		public TValue p(UTl statement) {
			TValue result;
			if (statement != null) {
				TValue found = this.x(statement.o());
				result = found;
			}  else {
				result = default(TValue);
			}
			return result;
		}
		public void b(UTl statement, TValue value) {
			bool present = statement != null;
			if (!present) {
				return;
			}
			this.H(statement.o(), value);
		}
		public bool L(UTl statement) {
			bool result = statement != null && this.p(statement.o());
			return result;
		}
	}
}
