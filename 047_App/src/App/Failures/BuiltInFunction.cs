/*
 * Base for spreadsheet functions. Subclasses must implement Invoke and report their argument
 * bounds. The virtual defaults describe a function with no optional arguments, category code 0, no
 * volatility, no need for a worksheet, and array input accepted.
 */
using System;




using System.Windows.Forms;



namespace App.Failures

{
	internal abstract class BuiltInFunction : FunctionDescriptor
	{
		
		public abstract object Invoke(object[] args, bool strict);
		
		public virtual bool IsOptionalArgument(int index)
		{
			
			bool result = false;
			
			return result;
		}
		
		public override int GetCategoryCode()
		{
			
			int result = 0;
			
			return result;
		}
		
		/// <summary>
		/// Throws unless a subclass overrides it.
		/// </summary>
		public virtual object InvokeWithoutContext(object[] args, int row, int column)
		{
			
			throw new NotSupportedException("The method cannot work with context free functions.");
		}
		
		public virtual bool IsVolatileFunction()
		{
			
			bool result = false;
			
			return result;
		}
		
		public virtual bool NeedsWorksheet()
		{
			
			bool result = false;
			
			return result;
		}
		
		public virtual bool AcceptsArrays()
		{
			
			bool result = true;
			
			return result;
		}
		
		public abstract int GetMinArgs();
		
		public abstract int GetMaxArgs();
	}
}
