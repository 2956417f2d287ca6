/*
 * Holds a decimal as a digit string times ten to the power scale, plus a sign flag. Precision,
 * conversion to decimal and the three text formats all work from the cached digit string. A minus
 * is written only when the positive flag is false, and that flag is what IsNegative returns.
 */
using System.Globalization;

namespace DataProvider {
		public class DecimalValue {
				public DecimalValue(string digits, int scale, bool positive) : this(new BigNumber(digits), scale, positive) {
				}

				internal DecimalValue(BigNumber digits, int scale, bool positive) {
						this.digits = digits;
						this.scale = scale;
						this.positive = positive;
				}

				private string GetDigits() {
						if (digitsText == null)
								digitsText = digits.ToString();
						return digitsText;
				}

				public int GetScale() => this.scale;

				/// <summary>
				/// Digits "123" with scale 2 mean 12300, precision 5. With scale -5 they mean
				/// 0.00123, precision 5, and with scale -1 they mean 12.3, precision 3.
				/// </summary>
				public int GetPrecision() {
						int length = this.GetDigits().Length;
						if (this.scale < 0)
								return (-this.scale > length) ? -this.scale : length;
						return length + this.scale;
				}

				public bool IsNegative() => positive;

				public decimal ToDecimal(int p) {
						if (p <= 0) {
								return 0;
						}
						// When p digits suffice, the general text (for example "123E-2") is parsed
						// with NumberStyles.Any, which allows the exponent, in the current
						// culture.
						if (this.GetPrecision() <= p)
								return decimal.Parse(ToString(), NumberStyles.Any);
						string v = GetDigits();
						// n is the number of digits before the decimal point. The branches below
						// cut the value to p digits without rounding.
						int n = v.Length + GetScale();
						string integerPart;
						string fractionPart;
						if (n <= 0) {
								integerPart = "0";
								// "12345" with scale -7 is 0.0012345, so n = -2. p = 4 keeps two
								// zeros and two digits, giving 0.0012.
								fractionPart = ((p <= -n) ? "0" : ((p < v.Length + -n) ? Zeros(-n) + StringSlicer.g(v, 0, p - -n) : Zeros(-n) + v));
						}
						else if (n >= v.Length) {
								fractionPart = "0";
								if (p <= v.Length)
										integerPart = ((v.Length == p) ? v : StringSlicer.g(v, 0, p));
								else if (p >= n)
										integerPart = ((n == v.Length) ? v : (v + Zeros(n - v.Length)));
								else
										integerPart = v + Zeros(p - v.Length);
						}
						else if (p <= n) {
								integerPart = StringSlicer.g(v, 0, (n == p) ? n : p);
								fractionPart = "0";
						}
						else if (p >= v.Length) {
								integerPart = StringSlicer.g(v, 0, n);
								fractionPart = StringSlicer.g(v, n, v.Length);
						}
						else {
								integerPart = StringSlicer.g(v, 0, n);
								// "12345" with scale -2 is 123.45, so n = 3. p = 4 gives "123" and
								// "4", that is 123.4.
								fractionPart = StringSlicer.g(v, n, p);
						}
						string value = ((!IsNegative()) ? "-" : "") + integerPart + "." + fractionPart;
						return decimal.Parse(value, CultureInfo.InvariantCulture);
				}

				public string Format(int format) {
						string text = GetDigits();
						int i;
						if (format == FormatFixed) {
								i = this.scale;
								// Trailing zeros move into the exponent: "1200" with scale 0
								// becomes "12" with i = 2, printed as 1200.
								int x = CountTrailingZeros(text);
								if (x > 0) {
										text = StringSlicer.g(text, 0, text.Length - x);
										i += x;
								}
								SqlBuilder sb = new SqlBuilder();
								if (i == 0) {
										if (!IsNegative())
												sb.NM("-");
										sb.NM(text);
								}
								else if (i > 0) {
										if (!IsNegative())
												sb.NM("-");
										sb.NM(text);
										sb.NM(Zeros(i));
								}
								else {
										// num digits stand before the point. "123" with i = -5
										// gives num = -2 and the text "0.00123".
										int num = text.Length - -i;
										if (num == 0) {
												sb.ab(0, "0.");
												sb.NM(text);
										}
										else if (num > 0) {
												sb.NM(text);
												sb.ab(num, ".");
										}
										else {
												sb.NM(text);
												sb.ab(0, Zeros(-num));
												sb.ab(0, "0.");
										}
										if (!IsNegative())
												sb.ab(0, "-");
								}
								return sb.ToString();
						}
						else if (format == FormatExponential) {
								i = this.scale;
								int x = CountTrailingZeros(text);
								if (x > 0) {
										text = StringSlicer.g(text, 0, text.Length - x);
										i += x;
								}
								SqlBuilder sb = new SqlBuilder();
								sb.NM(text);
								sb.ab(1, ".");
								// A single digit still gets a fraction, so "5" prints as "5.0".
								if (text.Length == 1)
										sb.NM("0");
								if (i >= 0) {
										int num = text.Length - 1 + i;
										if (num > 0) {
												sb.NM("E+");
												sb.NM(num);
										}
								}
								else {
										// "12345" with scale -7 gives -3, printed as "1.2345E-3".
										// An exponent of zero prints no exponent.
										int num = text.Length - 1 - -i;
										if (num > 0) {
												sb.NM("E+");
												sb.NM(num);
										}
										else if (num < 0) {
												sb.NM("E-");
												sb.NM(-num);
										}
								}
								if (!IsNegative())
										sb.ab(0, "-");
								return sb.ToString();
						}
						else {
								// Format values other than 1 and 2 land here: the digits followed
								// by the raw scale, with no zero stripping.
								SqlBuilder sb = new SqlBuilder();
								if (!IsNegative())
										sb.NM("-");
								sb.NM(text);
								if (this.scale != 0) {
										if (this.scale > 0) {
												sb.NM("E+");
												sb.NM(this.scale);
										}
										else {
												sb.NM("E-");
												sb.NM(-this.scale);
										}
								}
								return sb.ToString();
						}
				}

				public override string ToString() => Format(FormatGeneral);

				/// <summary>
				/// Returns an empty string for a zero or negative count.
				/// </summary>
				private string Zeros(int x) {
						SqlBuilder sb = new SqlBuilder();
						while (x-- > 0)
								sb.NM('0');
						return sb.ToString();
				}

				private int CountTrailingZeros(string n) {
						int num = 0;
						int num2 = n.Length - 1;
						// Stops before index 1, so the first two characters are always kept:
						// "1000" loses only two zeros.
						while (num2 > 1) {
								if (n[num2] != '0')
										break;
								num++;
								num2--;
						}
						return num;
				}

				public static int FormatGeneral = 0;

				public static int FormatFixed = 1;

				public static int FormatExponential = 2;

				private int scale;

				private bool positive;

				private BigNumber digits;

				private string digitsText;
		}
}
