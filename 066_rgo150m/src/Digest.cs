/*
 * DuH subclass with no added members, holding digest bytes.
 */
namespace rgo150m
{
	internal sealed class Digest : DuH
	{

		public Digest()
		{
		}
	}
}
