/*
 * Implements MID, which takes a one-based start position and a character count; both are converted
 * by ValueFormatter.TryGetInteger under the strict flag.
 */
using System;




using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class MidFunction : BuiltInFunction
	{
		
		public override object Invoke(object[] args, bool strict)
		{
			
			string text;
			
			int[] holder;
			
			int start, count, length;
			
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
					
					int[] buffer = new int[1];
					
					holder = buffer;
					
					flag = ValueFormatter.TryGetInteger(args[1], holder, strict);
					
					if (!flag)
					{
						
						result = Sentinel.ValueError;
					}
					
					else
					
					{
						
						// The start is converted to zero-based and stored before the same holder
						// array is reused for the count.
						start = holder[0] - 1;
						
						flag = ValueFormatter.TryGetInteger(args[2], holder, strict);
						
						if (!flag)
						{
							
							result = Sentinel.ValueError;
						}
						
						else
						
						{
							
							count = holder[0];
							
							// A start below 1 or a negative count gives ValueError; otherwise both
							// ends are clamped to the text length. For "hello", start 2 and count
							// 3 slice 1 to 4; start 9 slices 5 to 5.
							flag = start >= 0 && !(count < 0);
							
							if (!flag)
							{
								
								result = Sentinel.ValueError;
							}
							
							else
							
							{
								
								length = text.Length;
								
								start = System.Math.Min(start, length);
								
								end = System.Math.Min(start + count, length);
								
								result = PathUtil.Slice(text, start, end);
							}
						}
					}
				}
			}
			
			
			return result;
		}
		
		public override int GetMinArgs()
		{
			
			int result = 3;
			
			return result;
		}
		
		public override int GetMaxArgs()
		{
			
			int result = 3;
			
			return result;
		}
		
		public override string GetName()
		{
			
			string result = "MID";
			
			return result;
		}
	}
}
