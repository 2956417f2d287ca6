/*
 * Implements LOWER. The argument's text form is lower-cased with string.ToLower, which follows the
 * current culture's casing rules. An error Sentinel is returned unchanged, and the argument bounds
 * are reported as exactly 1.
 */
using System;




using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class LowerFunction : BuiltInFunction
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
				
				result = text.ToLower();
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
			
			string result = "LOWER";
			
			return result;
		}
	}
}
