/*
 * Pairs a value with a field name, which is replaced by Name when useNameField is true, plus a
 * flag.
 */
namespace rfo230H {
	internal class xgP {
		public readonly string W;
		public readonly string H;
		public readonly bool C;

		public xgP(string value, string fieldName, bool useNameField, bool flag) {
			this.W = value;
			this.H = useNameField ? "Name" : fieldName;
			this.C = flag;
		}
	}
}
