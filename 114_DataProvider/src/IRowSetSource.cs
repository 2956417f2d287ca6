/*
 * Reads a named row set either into an IRowSetWriter or as a returned array.
 */
namespace DataProvider
{
	internal interface IRowSetSource
	{
		void Read(string name, IPropertyBag args, IRowSetWriter writer);
		IPropertyBag[] Fetch(string name, IPropertyBag args);
	}
}
