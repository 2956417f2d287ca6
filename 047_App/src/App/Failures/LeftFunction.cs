/*
 * Implements LEFT and holds SubstringFromEdge, which RightFunction also calls with fromStart
 * false.
 */
using System;




using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class LeftFunction : BuiltInFunction
	{
		
		/// <summary>
		/// Only the second argument, the count, may be left out.
		/// </summary>
		public override bool IsOptionalArgument(int index)
		{
			
			bool result = index == 1;
			
			return result;
		}
		
		public override object Invoke(object[] args, bool strict)
		{
			
			object result = LeftFunction.SubstringFromEdge(args, strict, true);
			
			return result;
		}
		
		/// <summary>
		/// Takes count characters from the start when fromStart is true, and from the end
		/// otherwise; the count defaults to 1 when only the text is passed. An error Sentinel
		/// passes through, and empty text is returned before the count is read. A count that fails
		/// conversion or is negative gives ValueError, and a count past the length is clamped. For
		/// "hello" and 3 the slice runs 0 to 3 from the start and 2 to 5 from the end; a count of 9
		/// slices 0 to 5.
		/// </summary>
		internal static object SubstringFromEdge(object[] args, bool strict, bool fromStart)
		{
			
			string text;
			
			int start, count;
			
			int[] holder;
			
			int end;
			
			object result;
			
			bool flag = !(args[0] is Sentinel);
			
			if (!flag)
			{
				
				result = args[0];
			}
			
			else
			
			{
				
				text = ValueFormatter.ToText(args[0]);
				
				flag = text.Length > 0;
				
				if (!flag)
				{
					
					result = text;
				}
				
				else
				
				{
					
					start = 0;
					
					count = 1;
					
					flag = args.Length <= 1;
					
					if (!flag)
					{
						
						int[] buffer = new int[1];
						
						holder = buffer;
						
						flag = ValueFormatter.TryGetInteger(args[1], holder, strict);
						
						if (!flag)
						{
							
							return Sentinel.ValueError;
						}
						
						
						count = holder[0];
					}
					
					
					flag = count >= 0;
					
					if (!flag)
					{
						
						result = Sentinel.ValueError;
					}
					
					else
					
					{
						
						flag = !fromStart;
						
						if (!flag)
						{
							
							end = System.Math.Min(text.Length, start + count);
							
							result = PathUtil.Slice(text, start, end);
						}
						
						else
						
						{
							
							end = text.Length;
							
							start = System.Math.Max(0, end - count);
							
							result = PathUtil.Slice(text, start, end);
						}
					}
				}
			}

			return result;
		}
		
		public override int GetMinArgs()
		{
			
			int result = 2;
			
			return result;
		}
		
		public override int GetMaxArgs()
		{
			
			int result = 1;
			
			return result;
		}
		
		public override string GetName()
		{
			
			string result = "LEFT";
			
			return result;
		}
	}
}
