/*
 * S3Signer prepares the request for the current table, and then a CreateBucketOperation runs
 * through context with the shared settings.
 */
namespace DataProvider
{
    internal class S3ObjectCopyOperation : InsertHandler
    {
        public override void SendInsert()
        {
            PrepareInsert();
            context.Xu(new CreateBucketOperation(), settings);
        }

        public override void PrepareInsert()
        {
            S3Signer.PrepareRequest(connection, settings, this.tableName);
        }
    }
}
