/*
 * Applies S3RequestHelper's headers, then runs DeleteBucketCommand through hjn.wt when
 * ResponseDecoder.ks(hjr, "buckets") is true and DeleteObjectCommand otherwise.
 */
namespace AmazonS3Metadata
{
	internal class BucketListOperation : gAv
	{
		public override void QCC()
		{
			QCQ();

			bool test0 = ResponseDecoder.ks(hjr, "buckets");

			if (test0)
			{
				hjn.wt(new DeleteBucketCommand(), hjo);
			}
			else
			{
				hjn.wt(new DeleteObjectCommand(), hjo);
			}
		}

		public override void QCQ()
		{
			S3RequestHelper.ApplyRequestHeaders(h, hjo, hjr);
		}
	}
}
