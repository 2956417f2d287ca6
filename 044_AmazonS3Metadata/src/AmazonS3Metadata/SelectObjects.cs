/*
 * Routes a select by the table name hjr. When ResponseDecoder.ks matches "buckets", buckets are
 * listed through ListBucketsCommand. When it matches "objects", objects are listed through
 * ObjectListOperation. Otherwise a bucket is resolved and the base query runs. Each listing is
 * copied through a PropertyCopier. QCF writes region, url, bucket and tableName into hjo before
 * branching. QCn then sets a GET request from relativexPath and url, and vn passes bucket and
 * object to hjn.wh, each only when JJ returns false for it.
 */
namespace AmazonS3Metadata
{
	internal class SelectObjects : gAA
	{
		private string customUrl;
		private int serviceProvider;

		public override void QCF()
		{
			hjt.S();

			customUrl = hjo.pz("CustomURL");

			serviceProvider = ResponseDecoder.ka(hjo.pz("ServiceProvider"), 0);

			hjo.LJ("transform:tableName", hjr);

			string text = hjo.pz("Region");

			// Region is replaced by SignatureHelper.a's result only when JJ returns true for
			// SignatureHelper.e(text); otherwise the original value is written back.
			bool test1 = !ResponseDecoder.JJ(SignatureHelper.e(text));

			if (!test1)
			{
				text = SignatureHelper.a(text);
			}

			hjo.LJ("Region", text);

			// customUrl becomes the request url only when ServiceProvider is exactly 255 and JJ
			// returns false for it.
			test1 = ResponseDecoder.JJ(customUrl) || serviceProvider != 255;

			if (!test1)
			{
				hjo.LJ("url", customUrl);
			}
			_bucket = ((BucketObjectInfo)(object)hjt).GetBucketName();

			_objectName = ((BucketObjectInfo)(object)hjt).GetObjectName();

			hjo.LJ("bucket", _bucket);

			hjn.OF().On(true);

			test1 = !ResponseDecoder.ks(hjr, "buckets");

			gpf[] copiers;

			if (!test1)
			{
				IActionContext context = hjn;

				IPropertyBag settings = hjo;

				ListBucketsCommand command = new ListBucketsCommand();

				copiers = new gpf[1];

				copiers[0] = new PropertyCopier();

				gky.e(context, settings, command, copiers);
			}
			else
			{
				test1 = !ResponseDecoder.ks(hjr, "objects");

				if (!test1)
				{
					// An object name starting with "%" sets no prefix. Otherwise every "%" is
					// removed, so "logs/%" becomes the prefix "logs/".
					test1 = ResponseDecoder.JJ(_objectName) || _objectName.StartsWith("%");

					if (!test1)
					{
						hjo.LJ("objectprefix", _objectName.Replace("%", ""));
					}
					ResolveBucket();

					IActionContext context = hjn;

					IPropertyBag settings = hjo;

					ObjectListOperation command = new ObjectListOperation();

					copiers = new gpf[1];

					copiers[0] = new PropertyCopier();

					gky.e(context, settings, command, copiers);
				}
				else
				{
					ResolveBucket();

					// With this table-name test true and no object name, each object from
					// ObjectListOperation is written to hjo's object setting and the base query
					// runs once per object. _objectName therefore ends as the last object listed.
					test1 = ResponseDecoder.VV(hjr, "object", true) && ResponseDecoder.JJ(_objectName);

					if (test1)
					{
						IPropertyBag[] objects = hjn.wU(new ObjectListOperation(), hjo);

						foreach (IPropertyBag item in objects)
						{
							_objectName = item.pz("object");

							hjo.LJ("object", _objectName);

							base.QCF();
						}
					}
					else
					{
						base.QCF();
					}
				}
			}
		}

		public override void QCn()
		{
			((gHN)this).a = "get";

			((gHN)this).B = hjo.pz("relativexPath");

			S3RequestHelper.ApplyRequestHeaders(h, hjo, hjr);

			hjs = hjo.pz("url");
		}

		public override void vn(IPropertyBag row)
		{
			bool empty = ResponseDecoder.JJ(_bucket);

			if (!empty)
			{
				hjn.wh("bucket", _bucket);
			}

			empty = ResponseDecoder.JJ(_objectName);

			if (!empty)
			{
				hjn.wh("object", _objectName);
			}

			base.vn(row);
		}

		private void ResolveBucket()
		{
			string region;
			string text;

			bool test1 = !ResponseDecoder.JJ(_bucket);

			if (!test1)
			{
				IPropertyBag[] buckets = hjn.wU(new ListBucketsCommand(), hjo);

				test1 = buckets.Length > 0;

				if (!test1)
				{
					throw ErrorFactory.CreateError("500", "No bucket found in your account.");
				}
				_bucket = buckets[0].pz("bucket");
			}
			hjo.LJ("bucket", _bucket);

			hjo.LJ("FollowRedirects", "1");

			test1 = serviceProvider == 255;

			if (test1) return;
			region = S3RequestHelper.ResolveRegion(hjn, hjo);

			text = "https://" + S3RequestHelper.BuildEndpoint(region, customUrl, serviceProvider);

			hjo.LJ("url", text);
		}

		private string _bucket = "";

		private string _objectName = "";
	}
}
