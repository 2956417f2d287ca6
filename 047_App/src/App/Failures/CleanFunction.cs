/*
 * Implements CLEAN, which removes every character below the space character (codes 0 to 31) from
 * the argument's text form. An error Sentinel is passed back unchanged, and empty text is returned
 * as is. Otherwise the remaining characters are copied in order into a builder sized to the input,
 * so a, tab, b becomes ab.
 */
using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class CleanFunction : BuiltInFunction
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
					
					builder = new XmlBuilder(text.Length);
					
					for (index = start; index < end; index++)
					{
						
						current = text[index];
						
						flag = current < ' ';
						
						if (!flag)
						{
							
							builder.Append(current);
						}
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
			
			string result = "CLEAN";
			
			return result;
		}
	}
}
