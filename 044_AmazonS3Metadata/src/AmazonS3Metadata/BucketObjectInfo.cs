/*
 * Reads the "bucket" and "object" entries through h.u. Each getter returns the entry's S() text
 * only when the entry is non-null and its c() equals ydv.Value, and returns null otherwise. QCA
 * returns an empty string.
 */
namespace AmazonS3Metadata
{
	internal class BucketObjectInfo : gAe
	{
		public BucketObjectInfo()
		{
		}

		public override string QCA()
		{
			string text = "";
			return text;
		}

		internal string GetBucketName()
		{
			gAf parameter = h.u("bucket");

			string result;
			bool test1 = parameter != null && parameter.c() == ydv.Value;
			if (!test1)
			{
				result = null;
			}
			else
			{
				result = parameter.S();
			}

			return result;
		}

		internal string GetObjectName()
		{
			gAf parameter = h.u("object");

			string result;
			bool test1 = parameter != null && parameter.c() == ydv.Value;
			if (!test1)
			{
				result = null;
			}
			else
			{
				result = parameter.S();
			}

			return result;
		}
	}
}
