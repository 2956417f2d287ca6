/*
 * Serves a fixed list of in-memory rows through the Hc reader members. JO moves a cursor that
 * starts before the first row, and QX reads column i of the current row, converting only when the
 * requested type code differs from the field's. The second constructor gives an empty result that
 * only reports a rows-affected count.
 */
namespace ruo220N {
	internal sealed class Ulc : Hc {
		private readonly RaD[] _dataFields;
		private readonly int _rowsAffected;
		private readonly bj serializer;

		private readonly RMS<object[]> values;
		private int position;

		public Ulc(RaD[] dataFields, RMS<object[]> values, int rowsAffected, bj serializer) {
			this._dataFields = dataFields;
			this.values = values;
			this._rowsAffected = rowsAffected;
			this.serializer = serializer;
			this.position = -1;
		}

		public Ulc(int rowsAffected) : this(new RaD[0], new RMS<object[]>(), rowsAffected, bj.biu) {
		}

		public bool Jr() {
			bool result = false;
			return result;
		}

		public bool JO() {
			// position starts at -1, so the first call moves to row 0; with no rows it returns
			// false at once.
			bool result = (this.position = this.position + 1) < this.values.Sy();
			return result;
		}

		public bool JW(int i) {
			bool result = false;
			return result;
		}

		public void Je() {
		}
		public RaS[] JV() {
			RaS[] result = this._dataFields;
			return result;
		}

		public object JD(int i) {
			int field = this._dataFields[i].f();
			object result = this.QX(i, field);
			return result;
		}

		public object QX(int i, int targetType) {
			object obj = this.values.DH(this.position)[i];
			RaS field = this._dataFields[i];
			bool flag = targetType == field.f();
			object result;
			if (flag) {
				result = obj;
			} else {
				// Conversion goes through text: the serializer writes the value to a string, then
				// parses it as the target type using the field's Y() setting.
				string val = this.serializer.lf(obj);
				result = this.serializer.R(val, targetType, field.Y());
			}
			return result;
		}

		public int Jc() {
			int Length = this._dataFields.Length;
			return Length;
		}

		public int JX() {
			int result = this._rowsAffected;
			return result;
		}

		public void Jn(bU h) {
			
		}
	}
}
