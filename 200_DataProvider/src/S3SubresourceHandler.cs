/*
 * Installs S3ObjectPath as the processor. For a Bucket column on any of the nine bucket-related
 * tables, as matched by StringUtil.tm, it answers a comparison with an all-mode SlicingSpec, and
 * other comparisons go to the base handling.
 */
namespace DataProvider
{
    internal class S3SubresourceHandler : SafeVisitor
    {
        public override void OnPrepared()
        {
            Processor = new S3ObjectPath();
        }

        protected internal override object TryBuildNativeQuery(ComparePredicate predicate, QualifiedName table, string column)
        {
            object result;
            if (StringUtil.tA(column, "Bucket") && StringUtil.tm(bucketTables, table.GetName()))
            {
                result = new SlicingSpec(SlicingSpec.SlicingMode.All);
            }
            else
            {
                result = base.TryBuildNativeQuery(predicate, table, column);
            }
            return result;
        }

        private static readonly string[] bucketTables = new string[9] { "objects", "bucketsacl", "bucketsanalytics", "bucketscors", "bucketsinventory", "bucketslifecycle", "bucketsreplication", "objectsacl", "publicaccessblock" };
    }
}
