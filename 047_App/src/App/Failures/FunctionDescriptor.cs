/*
 * Base type for function descriptors, each giving a name and a category code; by default a
 * descriptor reports itself as stateless and needing no context. The three static fields hold
 * shared instances.
 */
using System.Windows.Forms;



namespace App.Failures

{
	internal abstract class FunctionDescriptor
	{
		
		public static FunctionDescriptor Generic = new ArrayKind();
		
		public static FunctionDescriptor Reference = new TextCategory();
		
		public static FunctionDescriptor Scalar = new ParenthesisKind();
		
		public abstract string GetName();
		
		public abstract int GetCategoryCode();
		
		public virtual bool IsStateless()
		{
			
			bool result = true;
			
			return result;
		}
		
		public virtual bool RequiresContext()
		{
			
			bool result = false;
			
			return result;
		}
	}
}
