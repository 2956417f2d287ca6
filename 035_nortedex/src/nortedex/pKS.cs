/*
 * Holds one parameter as index, key, value, type and length, and turns the stored value into the
 * type a caller asks for. t, u, d and a each return null for a null value, and they raise pvE
 * naming the key when the value can't be read as a string, integer, double or byte array.
 */
using System;
using MelmeTro;
namespace nortedex {
	internal class pKS {
		private int index;
		private string key;
		private object value;
		private int type;
		private int length;
		public pKS(int index, string key, object value, int type, int length) {
			this.index = index;
			this.key = key;
			this.value = value;
			this.type = type;
			this.length = length;
		}
		public int l() {
			int value = index;
			return value;
		}
		public string w() {
			string value = key;
			return value;
		}
		public object k() {
			object value = this.value;
			return value;
		}
		public int g() {
			int value = length;
			return value;
		}
		public int h() {
			int value = type;
			return value;
		}
		/// <summary>
		/// Only a value that already is a string passes; a boxed int such as 5 fails the cast and
		/// raises pvE.
		/// </summary>
		public string t() {
			string returnValue;
			if (value == null) {
				returnValue = null;
			} else {
				try {
					returnValue = (string)value;
					return returnValue;
				} catch(Exception) {
					throw new pvE(@"The value of parameter '" + this.key + @"' is not a valid string value.");
				}
			}
			return returnValue;
		}
		/// <summary>
		/// A boxed int is returned as is and "" becomes null; any other value must be a string for
		/// int.Parse, so "42" gives 42, while "4.2" or a double raises pvE.
		/// </summary>
		public object u() {
			object returnValue;
			if (value == null) {
				returnValue = null;
			} else if (value is int) {
				returnValue = (int)value;
			} else {
				if (@"".Equals(value)) {
					returnValue = null;
				} else {
					try {
						returnValue = int.Parse((string)k());
					} catch (Exception) {
						throw new pvE(@"The value of parameter '" + this.key + @"' is not a valid integer value.");
					}
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Same rules as u for double; double.Parse follows the current culture, so that culture
		/// decides which decimal separator is accepted.
		/// </summary>
		public object d() {
			object returnValue;
			if (value == null) {
				returnValue = null;
			} else if (value is double) {
				returnValue = (double)value;
			} else {
				if (@"".Equals(value)) {
					returnValue = null;
				} else {
					try {
						returnValue = double.Parse((string)k());
					} catch (Exception) {
						throw new pvE(@"The value of parameter '" + this.key + @"' is not a valid double value.");
					}
				}
			}
			return returnValue;
		}
		/// <summary>
		/// There is no conversion here: anything that is neither null nor a byte[] raises pvE.
		/// </summary>
		public byte[] a() {
			byte[] returnValue;
			if (value == null) {
				returnValue = null;
			} else {
				if (value is byte[]) {
					returnValue = (byte[])value;
					return returnValue;
				} else {
					throw new pvE(@"The value of parameter '" + this.key + @"' is not a valid binaray data.");
				}
			}
			return returnValue;
		}
	}
}
