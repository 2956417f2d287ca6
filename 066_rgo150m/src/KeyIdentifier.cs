/*
 * DuH subclass with no added members, holding key identifier bytes.
 */
namespace rgo150m
{
	internal sealed class KeyIdentifier : DuH
	{

		public KeyIdentifier()
		{
		}
	}
}
