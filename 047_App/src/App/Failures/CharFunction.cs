/*
 * Implements CHAR. An error Sentinel argument is returned unchanged; anything else is converted to
 * an integer by ValueFormatter.TryGetInteger under the strict flag. Codes 0 to 255 become a
 * one-character string, so 65 gives "A". A failed conversion or a code outside that range gives
 * ValueError.
 */
using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class CharFunction : BuiltInFunction
	{
		
		public override object Invoke(object[] args, bool strict)
		{
			
			int[] holder;
			
			int code;
			
			object result;
			
			bool flag = !(args[0] is Sentinel);
			
			if (!flag)
			{
				
				result = args[0];
			}
			
			else
			
			{
				
				// TryGetInteger is handed a one-element array, and the result is read back from
				// holder[0].
				int[] buffer = new int[1];
				
				holder = buffer;
				
				flag = ValueFormatter.TryGetInteger(args[0], holder, strict);
				
				if (!flag)
				{
					
					result = Sentinel.ValueError;
				}
				
				else
				
				{
					
					code = holder[0];
					
					flag = code >= 0 && code < 256;
					
					if (!flag)
					{
						
						result = Sentinel.ValueError;
					}
					
					else
					
					{
						
						char[] chars = new char[1];
						
						chars[0] = (char) code;
						
						result = new string(chars);
					}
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
			
			string result = "CHAR";
			
			return result;
		}
	}
}
