/*
 * Holds nine cah objects and one integer counter, each exposed through its own getter; the string
 * getters return whatever m() yields from the matching field. Clear resets the counter and calls
 * a() on every cah field, and Clone makes a shallow copy.
 */
using System;

namespace sx230X {
	internal sealed class FieldSet: ICloneable {
		private cah value1 = new cah();
		private cah value2 = new cah();
		private cah value3 = new cah();
		private cah value4 = new cah();
		/// <summary>
		/// Starts at 0, and within this class only Clear assigns it, setting it back to 0.
		/// </summary>
		private int number = 0;
		private cah value5 = new cah();
		private cah value6 = new cah();
		private cah value7 = new cah();
		private cah value8 = new cah();
		private cah value9 = new cah();

		/// <summary>
		/// Each cah instance is kept and a() is called on it rather than a new object being
		/// assigned, so any clone sharing these instances is affected by the same calls.
		/// </summary>
		public void Clear() {
			value1.a();
			value2.a();
			value3.a();
			value4.a();
			number = 0;
			value5.a();
			value6.a();
			value7.a();
			value8.a();
			value9.a();
		}
		public string GetValue1() {
			string result = value1.m();
			return result;
		}
		public string GetValue2() {
			string result = value2.m();
			return result;
		}
		public string GetValue3() {
			string result = value3.m();
			return result;
		}
		public string GetValue4() {
			string result = value4.m();
			return result;
		}
		public int GetNumber() {
			return number;
		}
		public string GetValue5() {
			string result = value5.m();
			return result;
		}
		public string GetValue6() {
			string result = value6.m();
			return result;
		}
		public string GetValue7() {
			string result = value7.m();
			return result;
		}
		public string GetValue8() {
			string result = value8.m();
			return result;
		}
		public string GetValue9() {
			string result = value9.m();
			return result;
		}
		/// <summary>
		/// MemberwiseClone copies field references, so the clone shares all nine cah instances with
		/// the original, while number is copied as an independent value.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}
	}
}
