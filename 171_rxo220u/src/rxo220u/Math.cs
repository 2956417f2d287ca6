/*
 * Implements math and logic functions as sealed WAX subclasses, each identified by the name string
 * its PD returns and computing a result from an object[] of arguments in ov. Scalar arguments are
 * converted through WJO.n or WJO.V into one-slot buffers, and a failed conversion usually returns
 * WJR.F. Range arguments of type WJI are flattened with S, and several classes return the first
 * WJR value they meet as the result. Most results pass through WJO.j, but some are returned as a
 * raw double, int or bool. Wlt does no math of its own: it forwards to WQk instances chosen by a
 * numeric code and uses a flag to block re-entry.
 */
using System;
using System.Collections.Generic;

namespace rxo220u {
	sealed class Wdt : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				// Zero takes the non-negative branch because the test is "not less than zero".
				// Both branches test evenness with %, which also works for negatives: in C# -4 % 2
				// yields -0, and -0 equals 0d. An even result is moved one step away from zero,
				// decremented when negative and incremented otherwise, so an even 4 becomes 5 and
				// an even -4 becomes -5.
				ok = !(number[0] < 0d);
				if (!ok) {
					number[0] = WJu.m(number[0]);
					ok = !(number[0] % 2d == 0d);
					if (!ok) { number[0]--; }
				} else {
					number[0] = WJu.R(number[0]);
					ok = !(number[0] % 2d == 0d);
					if (!ok) { number[0]++; }
				}
				// The result is returned as the raw double, without WJO.j, unlike most classes
				// here.
				result = number[0];
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "ODD"; return name; }
	}

	sealed class WdI : WAX {
		/// <summary>
		/// The constant is returned whatever args holds.
		/// </summary>
		public override object ov(object[] args, bool strict) { object result = 3.141592653589793; return result; }
		public override int Py() { int count = 0; return count; }
		public override int Pa() { int count = 0; return count; }
		public override string PD() { string name = "PI"; return name; }
	}

	sealed class Wde : WAX {
		public override bool tt(int count) { bool valid = count == 1; return valid; }
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double[] exponent = new double[1];
			object result;
			// Each argument is converted on its own and the first failure returns WJR.F, so the
			// exponent is never read when the base fails.
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				ok = WJO.n(args[1], exponent, strict);
				if (!ok) {
					result = WJR.F;
				} else {
					result = WJO.j(System.Math.Pow(number[0], exponent[0]));
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "POWER"; return name; }
	}

	sealed class WdR : WAX {
		public override bool tt(int count) { bool valid = count > 0; return valid; }
		public override object ov(object[] args, bool strict) {
			// product starts at 1, and factors counts the numbers actually multiplied in. This
			// lets the last line tell "nothing multiplied" apart from a real product of 1.
			double product = 1d;
			int factors = 0;
			double[] number = new double[1];
			for (int i = 0; i < args.Length; i++) {
				if (args[i] is WJI) {
					// Range args are flattened with S(true). The first WJR element met, in
					// argument order, is returned as the result, and any element WJO.n cannot
					// convert ends evaluation with WJR.F.
					object[] values = ((WJI)args[i]).S(true);
					for (int j = 0; j < values.Length; j++) {
						object value = values[j];
						if (value is WJR) return value;
						if (!WJO.n(value, number, strict)) return WJR.F;
						product *= number[0];
						factors++;
					}
				} else {
					// A WJR passed directly is returned unchanged, before any conversion is tried.
					if (args[i] is WJR) return args[i];
					if (!WJO.n(args[i], number, strict)) return WJR.F;
					product *= number[0];
					factors++;
				}
			}
			// With no factors, for example a single empty range, the result is 0 rather than the
			// starting value of 1.
			return WJO.j(factors > 0 ? product : 0d);
		}
		public override int Py() { int count = 255; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "PRODUCT"; return name; }
	}

	sealed class Wdf : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double numerator, denominator;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				numerator = number[0];
				ok = WJO.n(args[1], number, strict);
				if (!ok) {
					result = WJR.F;
				} else {
					denominator = number[0];
					// A zero denominator returns WJR.X before the division, so neither infinity
					// nor NaN reaches the int cast.
					ok = !(denominator == 0d);
					if (!ok) {
						result = WJR.X;
					} else {
						// The cast truncates toward zero: 7 / 2 = 3.5 gives 3, and -7 / 2 = -3.5
						// gives -3. The int result is returned without WJO.j.
						result = (int)(numerator / denominator);
					}
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "QUOTIENT"; return name; }
	}

	sealed class WdO : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				// Degrees are scaled by pi/180, so 180 gives pi and 90 gives pi/2, and the result
				// then goes through WJO.j.
				result = WJO.j(3.141592653589793 * number[0] / 180d);
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "RADIANS"; return name; }
	}

	sealed class WdG : WAX {
		/// <summary>
		/// NextDouble yields a double in [0, 1) from this instance's own Random field, so separate
		/// WdG instances draw from separate generators. The value is returned raw.
		/// </summary>
		public override object ov(object[] args, bool strict) { object result = this.random.NextDouble(); return result; }
		public override int Py() { int count = 0; return count; }
		public override int Pa() { int count = 0; return count; }
		public override string PD() { string name = "RAND"; return name; }
		public override bool PN() { bool volatileResult = true; return volatileResult; }
		/// <summary>
		/// Created once per instance and reused on every ov call.
		/// </summary>
		private System.Random random = new System.Random();
	}

	sealed class Wdu : WAX {
		public override object ov(object[] args, bool strict) {
			int[] low = new int[1];
			int[] high = new int[1];
			object result;
			bool ok = WJO.V(args[0], low, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				ok = WJO.V(args[1], high, strict);
				if (!ok) {
					result = WJR.F;
				} else {
					// Equal bounds are accepted. Both bounds are inclusive, so low and high can
					// each be returned.
					ok = high[0] >= low[0];
					if (!ok) {
						result = WJR.w;
					} else {
						// The span high - low + 1 is computed in long so that wide bounds do not
						// overflow int; for example, low = int.MinValue and high = int.MaxValue
						// give 4294967296. NextDouble in [0, 1) times the span, truncated by the
						// long cast, gives an offset from 0 to span - 1. For low 1 and high 6 the
						// offset runs 0 to 5, so results run 1 to 6, and the sum always lies
						// between low and high.
						result = (int)(low[0] + (long)(this.random.NextDouble() * ((long)high[0] - low[0] + 1)));
					}
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "RANDBETWEEN"; return name; }
		public override bool PN() { bool volatileResult = true; return volatileResult; }
		private System.Random random = new System.Random();
	}

	sealed class Wdk : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			int[] digitsBuffer;
			double value;
			int digits;
			double scale;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				digitsBuffer = new int[1];
				ok = WJO.V(args[1], digitsBuffer, strict);
				if (!ok) {
					result = WJR.F;
				} else {
					value = number[0];
					digits = digitsBuffer[0];
					// The single scale value serves both signs of digits. The value is multiplied
					// by scale when digits is zero or positive and divided when digits is
					// negative. The last step undoes this in the opposite direction, so the helper
					// always acts on the scaled value.
					scale = WJu.n(System.Math.Abs(digits));
					ok = digits >= 0;
					if (!ok) { value /= scale; } else { value *= scale; }
					ok = !(value < 0d);
					// The 0.5 offset is applied away from zero: it is subtracted for negatives and
					// added otherwise. Negatives then go through WJu.R and all other values
					// through WJu.m, the same helper pairing WdZ uses without the offset.
					if (!ok) { value = WJu.R(value - 0.5); } else { value = WJu.m(value + 0.5); }
					ok = digits >= 0;
					if (!ok) { value *= scale; } else { value /= scale; }
					result = WJO.j(value);
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "ROUND"; return name; }
	}

	/// <summary>
	/// Follows the same scale, apply, unscale steps as Wdk, but calls the helper without the 0.5
	/// offset.
	/// </summary>
	sealed class WdZ : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			int[] digitsBuffer;
			double value;
			int digits;
			double scale;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				digitsBuffer = new int[1];
				ok = WJO.V(args[1], digitsBuffer, strict);
				if (!ok) {
					result = WJR.F;
				} else {
					value = number[0];
					digits = digitsBuffer[0];
					scale = WJu.n(System.Math.Abs(digits));
					ok = digits >= 0;
					if (!ok) { value /= scale; } else { value *= scale; }
					ok = !(value < 0d);
					// Negatives use WJu.R and all other values use WJu.m, the same pairing as Wdk
					// and WlI.
					if (!ok) { value = WJu.R(value); } else { value = WJu.m(value); }
					ok = digits >= 0;
					if (!ok) { value *= scale; } else { value /= scale; }
					result = WJO.j(value);
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "ROUNDDOWN"; return name; }
	}

	/// <summary>
	/// Follows the same steps as WdZ, with the helpers swapped by sign.
	/// </summary>
	sealed class WlY : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			int[] digitsBuffer;
			double value;
			int digits;
			double scale;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				digitsBuffer = new int[1];
				ok = WJO.V(args[1], digitsBuffer, strict);
				if (!ok) {
					result = WJR.F;
				} else {
					value = number[0];
					digits = digitsBuffer[0];
					scale = WJu.n(System.Math.Abs(digits));
					ok = digits >= 0;
					if (!ok) { value /= scale; } else { value *= scale; }
					ok = !(value < 0d);
					// Negatives use WJu.m and all other values use WJu.R, the reverse of WdZ.
					if (!ok) { value = WJu.m(value); } else { value = WJu.R(value); }
					ok = digits >= 0;
					if (!ok) { value *= scale; } else { value /= scale; }
					result = WJO.j(value);
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "ROUNDUP"; return name; }
	}

	sealed class WlJ : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double value;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				value = number[0];
				// Returns an int -1, 0 or 1 rather than a double. Zero is tested first, so -0 also
				// yields 0, because -0 == 0 in C#.
				result = (value == 0) ? 0 : ((value < 0) ? -1 : 1);
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SIGN"; return name; }
	}

	sealed class Wlc : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			// The first three args are converted into the same one-slot buffer, and each value is
			// copied out at once because the next conversion overwrites it.
			if (!WJO.n(args[0], number, strict)) return WJR.F;
			double x = number[0];
			if (!WJO.n(args[1], number, strict)) return WJR.F;
			double power = number[0];
			if (!WJO.n(args[2], number, strict)) return WJR.F;
			double step = number[0];
			List<double> coefficients = new List<double>();
			// The fourth arg can be a range or a single value. A range is flattened with S(true)
			// and converted element by element: a WJR element is returned as the result, and any
			// other failure gives WJR.F. A single value gives exactly one coefficient.
			if (args[3] is WJI) {
				object[] values = ((WJI)args[3]).S(true);
				for (int i = 0; i < values.Length; i++) {
					object value = values[i];
					if (value is WJR) return value;
					if (!WJO.n(value, number, strict)) return WJR.F;
					coefficients.Add(number[0]);
				}
			} else {
				if (!WJO.n(args[3], number, strict)) return WJR.F;
				coefficients.Add(number[0]);
			}
			double sum = 0d;
			for (int t = 0; t < coefficients.Count; t++) {
				// Term t uses the exponent power + t * step. With x = 2, power = 1, step = 1 and
				// coefficients {3, 4}, the sum is 3·2^1 + 4·2^2 = 22.
				sum += coefficients[t] * System.Math.Pow(x, power + t * step);
			}
			return WJO.j(sum);
		}
		public override int Py() { int count = 4; return count; }
		public override int Pa() { int count = 4; return count; }
		public override string PD() { string name = "SERIESSUM"; return name; }
	}

	sealed class WlS : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				result = WJO.j(System.Math.Sin(number[0]));
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SIN"; return name; }
	}

	sealed class WlW : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double value;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				value = number[0];
				result = WJO.j(System.Math.Sinh(value));
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SINH"; return name; }
	}

	sealed class WlA : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double value;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				value = number[0];
				// A negative input returns WJR.w before Sqrt is called; zero passes the test.
				ok = !(value < 0d);
				if (!ok) {
					result = WJR.w;
				} else {
					result = WJO.j(System.Math.Sqrt(value));
				}
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SQRT"; return name; }
	}

	sealed class WlB : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double value;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				value = number[0];
				// The sign test is made on the input before it is multiplied by pi, so 1 gives
				// sqrt(pi) and -1 gives WJR.w.
				ok = !(value < 0d);
				if (!ok) {
					result = WJR.w;
				} else {
					result = WJO.j(System.Math.Sqrt(value * 3.141592653589793));
				}
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SQRTPI"; return name; }
	}

	sealed class Wlp : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double value;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				value = number[0];
				result = WJO.j(System.Math.Tan(value));
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "TAN"; return name; }
	}

	sealed class Wld : WAX {
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double value;
			object result;
			bool ok = WJO.n(args[0], number, strict);
			if (!ok) {
				result = WJR.F;
			} else {
				value = number[0];
				result = WJO.j(WJu.h(value));
			}
			return result;
		}
		public override int Py() { int count = 1; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "TANH"; return name; }
	}

	sealed class Wll : WAX {
		public override bool tt(int count) { bool valid = count > 0; return valid; }
		public override object ov(object[] args, bool strict) {
			double sum = 0d;
			double[] number = new double[1];
			for (int i = 0; i < args.Length; i++) {
				if (args[i] is WJI) {
					object[] values = ((WJI)args[i]).S(true);
					for (int j = 0; j < values.Length; j++) {
						object value = values[j];
						if (value is WJR) return value;
						// Inside a range, an element WJO.n cannot convert adds 0. The buffer is
						// reset because it otherwise still holds whatever the last conversion
						// left, which would be added again.
						if (!WJO.n(value, number, strict)) number[0] = 0d;
						sum += number[0];
					}
				} else {
					if (args[i] is WJR) return args[i];
					// A direct argument that fails conversion ends evaluation with WJR.F, which is
					// stricter than the rule for range elements. A direct WJR is returned
					// unchanged.
					if (!WJO.n(args[i], number, strict)) return WJR.F;
					sum += number[0];
				}
			}
			// The sum is returned as a raw double, without WJO.j.
			return sum;
		}
		public override int Py() { int count = 255; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SUM"; return name; }
	}

	sealed class WlQ : WAX {
		public override bool tt(int count) { bool valid = count > 1; return valid; }
		public override object ov(object[] args, bool strict) {
			// The first arg must be a WJI, and the WSW from its Y() must be non-null and pass
			// WSd.K.
			if (!(args[0] is WJI)) return WJR.F;
			WJI range = (WJI)args[0];
			WSW area = range.Y();
			if (area == null || !WSd.K(area)) return WJR.Q;
			object[] rangeValues = range.S(false);
			// Without a third arg, the tested values are also the summed ones, because both names
			// refer to the same array.
			object[] sumValues = rangeValues;
			if (args.Length > 2) {
				if (!(args[2] is WJI)) return WJR.F;
				WJI sumRange = (WJI)args[2];
				WSW sumArea = sumRange.Y();
				if (sumArea == null || !WSd.K(sumArea)) return WJR.Q;
				// The new WSW takes G, S and i from sumArea and K and O from area. Its values are
				// read through a new WJI built with sumRange.R(). The loop below indexes sumValues
				// by the positions of rangeValues, so sumValues must have at least as many
				// entries.
				sumArea = new WSW(sumArea.G(), area.K(), sumArea.S(), area.O(), sumArea.i());
				sumValues = new WJI(sumArea, sumRange.R()).S(false);
			}
			// The criteria object is built once from args[1], and ta is called on each tested
			// value in turn.
			WcY criteria = WJk.i(args[1], strict);
			double sum = 0d;
			double[] number = new double[1];
			for (int i = 0; i < rangeValues.Length; i++) {
				if (criteria.ta(rangeValues[i])) {
					// A matched position whose sum value WJO.n cannot convert ends evaluation with
					// WJR.F. Unmatched positions are never converted.
					if (!WJO.n(sumValues[i], number, strict)) return WJR.F;
					sum += number[0];
				}
			}
			return WJO.j(sum);
		}
		public override int Py() { int count = 3; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "SUMIF"; return name; }
	}

	sealed class WlV : WAX {
		public override bool tt(int count) { bool valid = count > 0; return valid; }
		public override object ov(object[] args, bool strict) {
			double[] products = null;
			double[] number = new double[1];
			WJI first = null;
			for (int i = 0; i < args.Length; i++) {
				// Every arg must be a WJI; a plain value gives WJR.F.
				if (!(args[i] is WJI)) return WJR.F;
				WJI range = (WJI)args[i];
				object[] values = range.S(false);
				if (i == 0) {
					// The first range fixes the length of products, with every slot starting at 1.
					// Later ranges must match the first range's w() and U() results, otherwise
					// WJR.F is returned. Indexing products[j] requires later ranges to give no
					// more values than the first.
					products = new double[values.Length];
					for (int j = 0; j < products.Length; j++) products[j] = 1d;
					first = range;
				} else {
					if (range.w() != first.w() || range.U() != first.U()) return WJR.F;
				}
				for (int j = 0; j < values.Length; j++) {
					// A value that cannot be converted sets its slot to 0, and later
					// multiplications keep that slot at 0. For example, {2, "x"} with {3, 4} gives
					// slots {6, 0} and a sum of 6.
					if (WJO.n(values[j], number, strict)) products[j] *= number[0];
					else products[j] = 0d;
				}
			}
			double sum = 0d;
			for (int i = 0; i < products.Length; i++) sum += products[i];
			return WJO.j(sum);
		}
		public override int Py() { int count = 30; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SUMPRODUCT"; return name; }
	}

	sealed class WlX : WAX {
		public override bool tt(int count) { bool valid = count > 0; return valid; }
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			double sum = 0d;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] is WJI) {
					object[] values = ((WJI)args[i]).S(false);
					for (int j = 0; j < values.Length; j++) {
						object value = values[j];
						if (value is WJR) return value;
						// Unlike WdR, elements that fail conversion are skipped, both inside
						// ranges read with S(false) and as direct args; only WJR values stop
						// evaluation. For example, {3, "a", 4} gives 9 + 16 = 25.
						if (WJO.n(value, number, strict)) sum += number[0] * number[0];
					}
				} else {
					if (args[i] is WJR) return args[i];
					if (WJO.n(args[i], number, strict)) sum += number[0] * number[0];
				}
			}
			return WJO.j(sum);
		}
		public override int Py() { int count = 30; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "SUMSQ"; return name; }
	}

	sealed class Wlh : WAX {
		public override object ov(object[] args, bool strict) {
			double sum; object[] xs, ys; int length; double[] x, y; int k; object result;
			// Both args must be WJI and must give equal numbers of values from S(false), otherwise
			// WJR.J is returned.
			if (!(args[0] is WJI) || !(args[1] is WJI)) result = WJR.J;
			else {
				sum = 0d;
				xs = ((WJI)args[0]).S(false);
				ys = ((WJI)args[1]).S(false);
				length = xs.Length;
				if (length != ys.Length) result = WJR.J;
				else {
					x = new double[1];
					y = new double[1];
					// A pair counts only if both sides convert with the eight-argument WJO.n.
					// Because && short-circuits, y is not converted when x fails. Each counted
					// pair adds x² - y², so {3, 1} and {2, 1} give (9 - 4) + (1 - 1) = 5.
					for (k = 0; k < length; k++)
						if (WJO.n(xs[k], x, strict, false, false, false, true, false) && WJO.n(ys[k], y, strict, false, false, false, true, false))
							sum += x[0] * x[0] - y[0] * y[0];
					result = WJO.j(sum);
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "SUMX2MY2"; return name; }
	}

	sealed class Wln : WAX {
		public override object ov(object[] args, bool strict) {
			double sum; object[] xs, ys; int length; double[] x, y; int k; object result;
			if (!(args[0] is WJI) || !(args[1] is WJI)) result = WJR.J;
			else {
				sum = 0d;
				xs = ((WJI)args[0]).S(false);
				ys = ((WJI)args[1]).S(false);
				length = xs.Length;
				if (length != ys.Length) result = WJR.J;
				else {
					x = new double[1];
					y = new double[1];
					// Uses the same pairing rules as Wlh, but each counted pair adds x² + y², so
					// {3} and {4} give 25.
					for (k = 0; k < length; k++)
						if (WJO.n(xs[k], x, strict, false, false, false, true, false) && WJO.n(ys[k], y, strict, false, false, false, true, false))
							sum += x[0] * x[0] + y[0] * y[0];
					result = WJO.j(sum);
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "SUMX2PY2"; return name; }
	}

	sealed class WlM : WAX {
		public override object ov(object[] args, bool strict) {
			double sum; object[] xs, ys; int length; double[] x, y; int k; double difference; object result;
			if (!(args[0] is WJI) || !(args[1] is WJI)) result = WJR.J;
			else {
				sum = 0d;
				xs = ((WJI)args[0]).S(false);
				ys = ((WJI)args[1]).S(false);
				length = xs.Length;
				if (length != ys.Length) result = WJR.J;
				else {
					x = new double[1];
					y = new double[1];
					for (k = 0; k < length; k++) {
						difference = 0d;
						// Uses the same pairing rules; each counted pair adds (x - y)². With x {1,
						// 3} and y {2, "a"} the result is 1, because the second pair is skipped.
						if (WJO.n(xs[k], x, strict, false, false, false, true, false) && WJO.n(ys[k], y, strict, false, false, false, true, false)) {
							difference = x[0] - y[0];
							sum += difference * difference;
						}
					}
					result = WJO.j(sum);
				}
			}
			return result;
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "SUMXMY2"; return name; }
	}

	sealed class Wlt : WAX {
		public override bool tt(int count) { bool valid = count > 1; return valid; }
		public override object ov(object[] args, bool strict) {
			// busy marks an evaluation in progress on this instance. A call that arrives while the
			// flag is set returns WWu.E instead of proceeding.
			if (busy) return WWu.E;
			busy = true;
			// try/finally clears busy on every exit, including the early WJR.F return and any
			// exception thrown by the dispatched call, so the flag cannot stay set.
			try {
				int[] function = new int[1];
				if (!WJO.V(args[0], function, strict)) return WJR.F;
				// rest is sized for every arg after the first, and cuW.n is given source offset 1,
				// target offset 0 and that length. With only one arg, rest is empty.
				object[] rest = new object[args.Length - 1];
				cuW.n(args, 1, rest, 0, args.Length - 1);
				object result = null;
				// Codes n and n + 100 go to the same WQk target; for example, 9 and 109 both reach
				// WQk.YF. Any code outside 1–11 and 101–111 gives WJR.F.
				switch (function[0]) {
					case 1: case 101: result = WQk.Wk.ov(rest, strict); break;
					case 2: case 102: result = WQk.FS.ov(rest, strict); break;
					case 3: case 103: result = WQk.Fk.ov(rest, strict); break;
					case 4: case 104: result = WQk.jW.ov(rest, strict); break;
					case 5: case 105: result = WQk.jY.ov(rest, strict); break;
					case 6: case 106: result = WQk.FI.ov(rest, strict); break;
					case 7: case 107: result = WQk.jF.ov(rest, strict); break;
					case 8: case 108: result = WQk.jj.ov(rest, strict); break;
					case 9: case 109: result = WQk.YF.ov(rest, strict); break;
					case 10: case 110: result = WQk.jO.ov(rest, strict); break;
					case 11: case 111: result = WQk.jC.ov(rest, strict); break;
					default: result = WJR.F; break;
				}
				return result;
			} finally {
				busy = false;
			}
		}
		public override int Py() { int count = 255; return count; }
		public override int Pa() { int count = 2; return count; }
		public override string PD() { string name = "SUBTOTAL"; return name; }
		/// <summary>
		/// Per-instance, so a separate Wlt instance is not blocked by this one.
		/// </summary>
		private bool busy = false;
	}

	sealed class WlI : WAX {
		public override bool tt(int count) { bool valid = count > 0; return valid; }
		public override object ov(object[] args, bool strict) {
			double[] number = new double[1];
			if (!WJO.n(args[0], number, strict)) return WJR.F;
			double value = number[0];
			// digits defaults to 0 when only one arg is given.
			int digits = 0;
			if (args.Length > 1) {
				int[] digitsBuffer = new int[1];
				if (!WJO.V(args[1], digitsBuffer, strict)) return WJR.F;
				digits = digitsBuffer[0];
			}
			double scale = WJu.n(System.Math.Abs(digits));
			if (digits >= 0) { value *= scale; } else { value /= scale; }
			// Uses the same scale, apply, unscale steps and helper pairing as WdZ, so both give
			// the same result for the same value and digits.
			if (value < 0d) { value = WJu.R(value); } else { value = WJu.m(value); }
			if (digits >= 0) { value /= scale; } else { value *= scale; }
			return WJO.j(value);
		}
		public override int Py() { int count = 2; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "TRUNC"; return name; }
	}

	sealed class Wle : WAX {
		public override object ov(object[] args, bool strict) {
			bool[] flag = new bool[1];
			// all starts true, so a call with no args returns true.
			bool all = true;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] is WJI) {
					object[] values = ((WJI)args[i]).S(true);
					for (int j = 0; j < values.Length; j++) {
						object value = values[j];
						if (value is WJR) return value;
						if (!WJO.f(value, flag, strict)) return WJR.F;
						// &= does not short-circuit, so scanning continues after a false. A later
						// WJR element or unconvertible value therefore still decides the result.
						all &= flag[0];
					}
				} else {
					if (args[i] is WJR) return args[i];
					if (!WJO.f(args[i], flag, strict)) return WJR.F;
					all &= flag[0];
				}
			}
			// The result is returned as a raw bool.
			return all;
		}
		public override int Py() { int count = 255; return count; }
		public override int Pa() { int count = 1; return count; }
		public override string PD() { string name = "AND"; return name; }
	}
}
