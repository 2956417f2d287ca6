/*
 * A sealed subtype that declares no members of its own and passes both constructor arguments
 * unchanged to NamedRecordBase.
 */
namespace App.Faults
{
	internal sealed class TaggedRecord : NamedRecordBase
	{
		public TaggedRecord(int rinstalled, string szServiceName) : base(rinstalled,szServiceName)
		{
		}
	}
}
