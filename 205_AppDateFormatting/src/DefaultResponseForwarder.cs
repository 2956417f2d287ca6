/*
 * Concrete ResponseForwarder that adds no behavior, passing both constructor arguments through.
 */
namespace App.DateFormatting
{
	internal class DefaultResponseForwarder : ResponseForwarder
	{
		public DefaultResponseForwarder(object obj, object obj2) : base(obj, obj2)
		{
		}
	}
}
