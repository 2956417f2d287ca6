using System;

namespace rxo220u
{
	/// <summary>
	/// This class represents a LEN function which yields a count of the characters.
	/// 
	/// <code>LEN(TEXT)</code> 
	/// </summary>
	internal sealed class WAh:WAX
	{

		public override object ov (object[] args, bool option)
		{
			string text;
			object result;
			// In every text function below, an error argument is returned unchanged instead of
			// being converted to text.
			bool test = !(args[0] is WJR);
			if (!test) {
				result = args[0];
				} else {
				text=WJO.m (args[0]);
				result = text.Length;
				}
			return result;
		}

		public override int Py()
		{
			int result=1;
			return result;
		}
		
		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result="LEN";
			return result;
		}
	}

	/// <summary>
	/// This class represents the LOWER function which converts the characters into
	/// lowercase.
	/// 
	/// <code>LOWER(TEXT)</code>
	/// </summary>
	internal sealed class WAn:WAX
	{
	
		public override object ov(object[] args, bool option)
		{
			string text;
			object result;
			bool test = !(args[0] is WJR);
			if (!test) {
			result = args[0];
			} else {
			text=WJO.m(args[0]);
			result = text.ToLower();
			}
			return result;
		}

		public override int Py()
		{
			int result=1;
			return result;
		}
		
		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result = "LOWER";
			return result;
		}
	}

	/// <summary>
	/// CHAR function yields the single character by its ASCII code.
	/// 
	/// <code>CHAR(number)</code>
	/// 
	/// It accepts one parameter - an ASCII code of the character.
	/// Codes outside 0 to 255 yield an error.
	/// </summary>
	internal sealed class WAM:WAX
	{

		public override object ov(object[] args, bool option)
		{
			int[] number;
			int code;
			object result;
			bool test = !(args[0] is WJR);
			if (!test) {
				result = args[0];
				} else {
				int[] buffer = new int[1];
				number =buffer;
				// The argument must convert through WJO.V to an integer, or the result is the
				// error WJR.F.
				test = WJO.V (args[0], number, option);
				if (!test) {
					result=WJR.F;
					} else {
					code=number[0];
					// Codes from 0 through 255 map straight to a char, so 65 yields "A"; any code
					// outside that gives WJR.F.
					test = code >=0 && code < 256;
					if (!test) {
						result = WJR.F;
						} else {
						char[] characters = new char[1];
						characters[0] = (char) code;
						result= new string(characters);
						}
					}
				}
			return result;
		}

		public override int Py()
		{
			int result=1;
			return result;
		}

		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result = "CHAR";
			return result;
		}
	}

	/// <summary>
	/// This class represents the UPPER function which converts the characters into
	/// uppercase.
	/// 
	/// <code>UPPER(TEXT)</code>
	/// </summary>
	internal sealed class WAt:WAX
	{
	
		public override object ov(object[] args, bool option)
		{
			string text;
			object result;
			bool test = !(args[0] is WJR);
			if (!test) {
			result = args[0];
			} else {
			text=WJO.m(args[0]);
			result = text.ToUpper();
			}
			return result;
		}

		public override int Py()
		{
			int result=1;
			return result;
		}
		
		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result = "UPPER";
			return result;
		}
	}

	/// <summary>
	/// This class represents a TRIM function which removes all superfluous spaces from
	/// the text.
	/// </summary>
	internal sealed class WAI:WAX
	{
	
		public override object ov(object[] args, bool option)
		{
			string text;
			int start, end;
			ckS builder;
			int index;
			char character;
			object result;
			bool test = !(args[0] is WJR);
			if (!test) {
				result=args[0];
			} else {
			text=WJO.m(args[0]);
			test = text.Length > 0;
			if (!test) {
				result = text;
				} else {
				start = 0;
				end = text.Length;
				// Leading and trailing spaces are dropped first. Inside, a character that passes
				// WJO.i is kept only if the next one does not, so runs collapse to their last
				// character: "  a   b " becomes "a b".
				while (start < end && text[start] == ' ') {
					start++;
					}
				while (start < end && text[end - 1] == ' ') {
					end--;
					}
				builder = new ckS(text.Length);
				for (index = start; index < end; index++) {
					character = text[index];
					test = !WJO.i (character) || index + 1 >= text.Length || !WJO.i (text[index + 1]);
					if (test) {
						builder.Mg (character);
						}
					}
				result = builder.ToString();
				}
			}
			return result;
		}

		public override int Py()
		{
			int result=1;
			return result;
		}
		
		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result = "TRIM";
			return result;
		}
	}

	/// <summary>
	/// This class represents the CLEAN function which removes the control characters.
	/// </summary>
	internal sealed class WAe:WAX
	{

		public override object ov (object[] args, bool option)
		{
			string text;
			int start, end;
			ckS builder;
			int index;
			char character;
			object result;
			bool test = !(args[0] is WJR);
			if (!test) {
				result=args[0];
				} else {
				text = WJO.m (args[0]);
				test = text.Length > 0;
				if (!test) {
					result = text;
					} else {
					start=0;
					end = text.Length;
					builder = new ckS(text.Length);
					for (index = start; index < end; index++) {
						character = text[index];
						// Characters below a space (codes 0 to 31) are removed, and all others are
						// kept in order.
						test = character < ' ';
						if (!test) {
							builder.Mg(character);
							}
						}
					result = builder.ToString();
					}
				}
			return result;
		}

		public override int Py()
		{
			int result=1;
			return result;
		}
		
		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result = "CLEAN";
			return result;
		}
	}

	/// <summary>
	/// This class represents MID function.
	/// </summary>
	internal sealed class WAR:WAX
	{

		public override object ov(object[] args, bool option)
		{
			string text;
			int[] number;
			int start, count, length, end;
			object result;
			bool test = !(args[0] is WJR);
			if (!test) {
				result = args[0];
				} else {
				text=WJO.m(args[0]);
				// Empty text returns as is, before the numeric arguments are converted or checked.
				test = text.Length  > 0;
				if (!test) {
					result=text;
					} else {
					int[] buffer = new int[1];
					number =buffer;
					test = WJO.V (args[1], number, option);
					if (!test) {
						result=WJR.F;
						} else {
						// The start is 1-based in the formula and made 0-based here. A start below
						// 1 or a negative count gives WJR.F.
						start = number[0] -1;
						test = WJO.V (args[2], number, option);
						if (!test) {
							result=WJR.F;
							} else {
							count = number[0];
							test = start >=0 && !(count < 0);
							if (!test) {
								result = WJR.F;
								} else {
								length = text.Length;
								// Both ends are clamped to the text, so MID("abc",5,2) gives ""
								// and MID("abc",2,10) gives "bc".
								start = System.Math.Min (start,length);
								end = System.Math.Min (start + count ,length);
								result = cuZ.m (text,start,end);
								}
							}
						}
					}
				}
			return result;
		}

		public override int Py()
		{
			int result=3;
			return result;
		}
		
		public override int Pa()
		{
			int result=3;
			return result;
		}
		
		public override string PD()
		{
			string result = "MID";
			return result;
		}


	}

	/// <summary>
	/// This class represents the LEFT function which yields the requested
	/// number of characters from the beginning of the text string. 
	/// </summary>
	internal sealed class WAf:WAX
	{
	
		/// <summary>
		/// Argument 1 is the optional character count.
		/// </summary>
		public override  bool  tt (int index)
		{
			bool  result= index == 1;
			return  result;
		}

		public override object ov(object[] args, bool option)
		{
			object result=E(args,option,true);
			return result;
		}
	
		public override int Py()
		{
			int result=2;
			return result;
		}

		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result = "LEFT";
			return result;
		}
		
		/// <summary>
		/// this function is used by both left and right routine as a base.
		/// 
		/// Note: Left function takes characters from the left end, the right one from the right end.
		/// </summary>
		internal static object E (object[] args, bool option, bool fromLeft)
		{
			string text;
			int start, count;
			int[] number;
			int end;
			object result;
			bool test = !(args[0] is WJR);
			if (!test) {
				result=args[0];
				} else {
				text = WJO.m (args[0]);
				test = text.Length > 0;
				if (!test) {
					result = text;
				} else {
				start = 0;
				// Without a count argument, one character is taken.
				count = 1;
				test = args.Length <= 1;
				if (!test) {
					int[] buffer = new int[1];
					number = buffer;
					test = WJO.V (args[1], number, option);
					if (!test) {
						return WJR.F;
						}
					count=number[0];
					}
				// A negative count gives WJR.F. A count past the length returns the whole text:
				// LEFT("abc",5) gives "abc", and RIGHT("abc",2) gives "bc".
				test = count >= 0;
				if (!test) {
						result = WJR.F;
					} else {
						test = !fromLeft;
						if (!test) {
							end = System.Math.Min (text.Length,start +count);
							result=cuZ.m (text,start,end);
							} else {
							end = text.Length;
							start = System.Math.Max (0,end - count);
							result = cuZ.m (text,start,end);
							}
					}
				}
			}
			return result;
		}
		
	}

	/// <summary>
	/// this class represents the RIGHT function. Its implementation is common with the LEFT function.
	/// </summary>
	internal sealed class WAO:WAX
	{ 

		public override  bool  tt (int index)
		{
			bool  result= index == 1;
			return  result;
			}

		public override object ov(object[] args, bool option)
		{object result=WAf.E (args,option,false);
			return result;}
		
		public override int Py()
		{
			int result=2;
			return result;
		}

		public override int Pa()
		{
			int result=1;
			return result;
		}
		
		public override string PD()
		{
			string result = "RIGHT";
			return result;  }
	}
}
