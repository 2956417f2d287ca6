/*
 * Contract for objects that receive an IPropertySet as their context through one setter.
 */
namespace eo160w
{
	internal interface IContextReceiver
	{
		void SetContext(IPropertySet context);
	}
}
