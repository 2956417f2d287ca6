/*
 * Wraps any object in a handle whose state is a fresh DefaultState.
 */
namespace DataProvider.Metadata
{
	internal sealed class ObjectHandle : HandleBase
	{
		public ObjectHandle(object value) : base (null,value)
		{
		}
		/// <summary>
		/// Each call returns a new state built with false.
		/// </summary>
		protected internal override StateBase CreateState()
		{StateBase state=new DefaultState(false,(HandleBase)this);return state;}
	}
}
