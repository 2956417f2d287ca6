/*
 * Implements RIGHT by calling LeftFunction.SubstringFromEdge with fromStart false. It returns the
 * last count characters, with count defaulting to 1, and shares LEFT's error and clamping rules.
 */
using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class RightFunction : BuiltInFunction
	{
		
		public override bool IsOptionalArgument(int index)
		{
			
			bool result = index == 1;
			
			return result;
		}
		
		public override object Invoke(object[] args, bool strict)
		{
			
			object result = LeftFunction.SubstringFromEdge(args, strict, false);
			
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
			
			string result = "RIGHT";
			
			return result;
		}
	}
}
