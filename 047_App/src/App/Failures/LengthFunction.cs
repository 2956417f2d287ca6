/*
 * Implements LEN, returning the character count of the argument's text form as an int, so empty
 * text gives 0. An error Sentinel argument is returned unchanged instead of being measured.
 */
using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class LengthFunction : BuiltInFunction
	{
		
		public override object Invoke(object[] args, bool strict)
		{
			
			object result;
			
			bool flag = !(args[0] is Sentinel);
			
			if (!flag)
			{
				
				result = args[0];
			}
			
			else
			
			{
				
				string text = ValueFormatter.ToText(args[0]);
				
				result = text.Length;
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
			
			string result = "LEN";
			
			return result;
		}
	}
}
