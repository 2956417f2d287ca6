/*
 * Deletes a bucket or an object after S3Signer prepares the request for the table. The "buckets"
 * table, as tested by StringUtil.tA, runs DeleteBucketOperation, and every other table runs
 * DeleteObjectOperation. A failure whose message passes the "NoSuchBucket" test is rethrown as
 * HttpStatusException.
 */
using System;

namespace DataProvider
{
    internal class S3BucketListOperation : DeleteOperation
    {
        public override void ExecuteDeleteRequest()
        {
            PerformDelete();
            string message;
            try
            {
                if (StringUtil.tA(this.tableName, "buckets"))
                {
                    context.Xu(new DeleteBucketOperation(), settings);
                }
                else
                {
                    context.Xu(new DeleteObjectOperation(), settings);
                }
            }
            catch (Exception ex)
            {
                message = StringUtil.xB(ex);
                if (StringUtil.tU(message, "NoSuchBucket", true))
                {
                    // Other exceptions are rethrown by "throw;", which keeps their original stack
                    // trace.
                    throw new HttpStatusException(message);
                }
                throw;
            }
        }

        public override void PerformDelete()
        {
            S3Signer.PrepareRequest(connection, settings, this.tableName);
        }
    }
}
