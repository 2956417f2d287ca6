/*
 * Runs an operation without services: Accept initializes, calls the PrepareOperation hook, then
 * removes locked entries using a new empty map and lock object.
 */
namespace DataProvider
{
	internal abstract class SimpleOperation : S3OperationBase, IIdentified
	{
		public virtual void Accept(RequestContext a)
		{
			Initialize(a);
			PrepareOperation();
			ConnectionHelper.RemoveLockedEntries(a, new ConnectionProperties<string, LockEntry>(), new object());
		}
		
		public override void CreateServices()
		{
		}
		
		public virtual void PrepareOperation()
		{
		}
		
		public string GetIdentifier()
		{
			string a = "";
			return a;
		}
	}
}
