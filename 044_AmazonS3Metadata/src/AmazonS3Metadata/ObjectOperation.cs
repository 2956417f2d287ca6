/*
 * Applies S3RequestHelper's headers, then runs a CreateBucketCommand through hjn.wt with hjo.
 */
namespace AmazonS3Metadata
{
	internal class ObjectOperation : gAH
	{
		public override void QCC()
		{
			QCQ();

			hjn.wt(new CreateBucketCommand(), hjo);
		}

		public override void QCQ()
		{
			S3RequestHelper.ApplyRequestHeaders(h, hjo, hjr);
		}
	}
}
