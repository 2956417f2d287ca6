namespace AmazonS3Metadata
{
	internal class TestConnection : gAc
	{
		public override void QCb()
		{
		}

		public override void QCX()
		{
			string region = hjo.pz("Region");

			string text = hjo.pz("CustomURL");

			int serviceProvider = ResponseDecoder.ka(hjo.pz("ServiceProvider"), 0);

			bool test1 = ResponseDecoder.JJ(text) || serviceProvider != 255;

			if (!test1)
			{
				hjo.LJ("url", text);
			}
			else
			{
				hjo.LJ("url", ResponseDecoder.Rz("https://s3.{0}", SignatureHelper.j(hjo.pz("Region"))));
			}

			hjo.LJ("Region", SignatureHelper.a(region));

			// Listing buckets is the connection test; failures surface from this call.
			hjn.wU(new ListBucketsCommand(), hjo);
		}
	}
}
