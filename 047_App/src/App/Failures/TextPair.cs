/*
 * Defines a QueryWrapperException subclass that adds no members and forwards its message and
 * detail unchanged to the base constructor.
 */
namespace App.Failures
{
	internal class TextPair : QueryWrapperException
	{
		public TextPair(string message, string detail) : base(message, detail)
		{
		}
	}
}
