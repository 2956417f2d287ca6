/*
 * Wraps a name and a value, passing both unchanged to the base constructor.
 */
namespace EvdeFen.Raldebex.AmazonDynamoDB
{
	internal sealed class NamedValueEntry : Kaa
	{
		public NamedValueEntry(string name, string value) : base(name, value)
		{
		}
	}
}
