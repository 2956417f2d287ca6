/*
 * Implements TRIM. An error Sentinel passes through and empty text is returned as is. Otherwise
 * spaces are cut from both ends, and each inner run of spaces shrinks to its last space.
 */
using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class TrimFunction : BuiltInFunction
	{
		
		public override object Invoke(object[] args, bool strict)
		{
			
			string text;
			
			int start;
			
			int end;
			
			XmlBuilder builder;
			
			int index;
			
			char current;
			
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
					
					end = text.Length;
					
					// Only the plain space character is cut at the ends; the inner test uses
					// ValueFormatter.IsSpace.
					while (start < end && text[start] == ' ')
					{
						
						start++;
					}
					
					while (start < end && text[end - 1] == ' ')
					{
						
						end--;
					}
					
					builder = new XmlBuilder(text.Length);
					
					for (index = start; index < end; index++)
					{
						
						current = text[index];
						
						// A space is dropped when the next character is also a space. For "  a   b
						// " the ends trim to indices 2 to 6, the spaces at 3 and 4 are dropped and
						// the one at 5 is kept, giving "a b".
						flag = !ValueFormatter.IsSpace(current) || index + 1 >= text.Length || !ValueFormatter.IsSpace(text[index + 1]);
						
						if (!flag)
						{
							
							continue;
						}
						
						
						builder.Append(current);
					}
					
					
					result = builder.ToString();
				}
			}
			
			
			return result;
		}
		
		public override int GetMinArgs()
		{
			
			int result = 1;
			
			return result;
		}
		
		public override int GetMaxArgs()
		{
			
			int result = 1;
			
			return result;
		}
		
		public override string GetName()
		{
			
			string result = "TRIM";
			
			return result;
		}
	}
}
