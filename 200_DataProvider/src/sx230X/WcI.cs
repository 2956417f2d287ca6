using sz282X;

namespace sx230X {
internal class WcI : TFE {
	/// <summary>
	/// Registers the tables that are queried per bucket.
	/// </summary>
	public WcI() {
        v.yJ("objects", new string[1] { "bucket" });
        v.yJ("bucketsacl", new string[1] { "bucket" });
        v.yJ("bucketsanalytics", new string[1] { "bucket" });
        v.yJ("bucketscompliance", new string[1] { "bucket" });
        v.yJ("bucketscors", new string[1] { "bucket" });
        v.yJ("bucketsinventory", new string[1] { "bucket" });
        v.yJ("bucketslifecycle", new string[1] { "bucket" });
        v.yJ("bucketsreplication", new string[1] { "bucket" });
        v.yJ("objectsacl", new string[1] { "bucket" });
        v.yJ("objectscompliance", new string[1] { "bucket" });
        v.yJ("publicaccessblock", new string[1] { "bucket" });
	}
	
	/// <summary>
	/// Initializes the internal fields associated with the metadata
	/// service.
	/// </summary>
	public override void KB() {
		i = new WcJ();
	}
}
}
