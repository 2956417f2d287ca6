/*
 * Record subtype whose only constructor hands its id and name straight to the base constructor.
 */
namespace App.Records
{
	
	internal class IdentifiedRecord : Record
	{
		
		public IdentifiedRecord(int id, string name) : base(id, name)
		{
		}
	}
}
