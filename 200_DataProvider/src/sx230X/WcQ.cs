using System;
using sz282X;

namespace sx230X
{
	internal class WcQ : TFB
	{
		private string customUrl;
		private int serviceProvider;

		public override void KS() {
			D.X();
			customUrl = N.MA("CustomURL");
			
			serviceProvider = Ba.nu(N.MA("ServiceProvider"), 0);
			
			N.BO("transform:tableName", r);
			bool skip = !Ba.nB(r, "BucketsAnalytics");
			if (!skip) {
				dka.m("FilterPrefix", "/ListBucketAnalyticsConfigurationsResult/AnalyticsConfiguration/Filter/And/Prefix");
			}
			
			string region = N.MA("Region");
			skip = !Ba.ik(TvN.j(region));
			if (!skip) {
				region = TvN.Q(region);
			}
			N.BO("Region", region);
			skip = Ba.ik(customUrl) || !(serviceProvider == 255);
			if (!skip) {
				N.BO("url", customUrl);
			}
			
			this.bucket = ((WcJ)D).j();
			objectName = ((WcJ)D).a();
			
			N.BO("bucket", this.bucket);
			
			A.GO().Mw(true);
			skip = !Ba.nB(r, "buckets");
			if (!skip) {
				TFs.C(A, N, new TvK(), new TIx[] { new WYx() });
			} else {
				skip = !Ba.nB(r, "objects");
				if (!skip) {
					skip = Ba.ik(objectName) || objectName.StartsWith("%");
					if (!skip) {
						N.BO("objectprefix", objectName.Replace("%", ""));
					}
					PrepareBucket();
					TFs.C(A, N, new TvZ(), new TIx[] { new WYx() });
				} else {
					PrepareBucket();
					skip = !Ba.CY(r, "object", true) || !Ba.ik(objectName);
					if (!skip) {
						Txg[] objects = A.OJ(new TvZ(), N);
						foreach (Txg item in objects) {
							objectName = item.MA("object");
							N.BO("object", objectName);
							base.KS();
						}
					} else {
						base.KS();
					}
				}
			}
		}
		
		public override void Kl() {
			F = "get";
			H = N.MA("relativexPath");
			
			WYE.u(k, N, r);
			
			e = N.MA("url");
		}
		
		/// <summary>
		/// Passes the bucket and the object, when set, to the command before the request is sent.
		/// </summary>
		/// <param name="request">The request settings.</param>
		public override void xF(Txg request) {
			bool empty = Ba.ik(this.bucket);
			if (!empty) {
				A.Ol("bucket", this.bucket);
			}
			empty = Ba.ik(objectName);
			if (!empty) {
				A.Ol("object", objectName);
			}
			base.xF(request);
		}
		
		/// <summary>
		/// Sets the bucket to request. When no bucket is given, one is looked up in the account.
		/// </summary>
		/// <exception cref="EvdeFen.AmazonS3.AmazonS3Exception">Thrown if no bucket is available.</exception>
		private void PrepareBucket() {
			bool hasBucket = !Ba.ik(this.bucket);
			if (!hasBucket) {
				hasBucket = this.FindBucket();
				if (!hasBucket) {
					throw WcZ.Q("500", "No bucket found in your account for the region specified by the connection properties.");
				}
			} else {
				SetBucket(this.bucket, false);
			}
		}
		
		/// <summary>
		/// Lists the buckets of the account and uses the first one that is reachable from the current region.
		/// </summary>
		/// <returns>True if a usable bucket was found.</returns>
		private bool FindBucket() {
			Txg[] buckets = A.OJ(new TvK(), N);
			
			bool any = !(buckets.Length == 0);
			if (!any) {
				throw WcZ.Q("500", "No bucket found in your account.");
			}
			
			string region = WYE.s(A);
			
			foreach (Txg item in buckets) {
				bucket = item.MA("bucket");
				string bucketRegion = SetBucket(bucket, true);
				
				bool mismatch = !WYE.b(A) && !Ba.nB(bucketRegion, region);
				if (!mismatch) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Specifies the request bucket and, unless a custom service is used, points the request at the bucket's regional endpoint.
		/// </summary>
		/// <param name="name">The current bucket to request.</param>
		/// <param name="verify">Whether or not the current bucket should be entirely verified.</param>
		/// <returns>Returns the bucket's region.</returns>
        private string SetBucket(string name, bool verify) {
            N.BO("bucket", name);
            N.BO("FollowRedirects", "1");

            string region = null;
            bool custom = serviceProvider == 255;
            if (!custom) {
                region = WYE.s(A, N, verify);
                string url = "https://" + WYE.E(region, customUrl, serviceProvider);
                N.BO("url", url);
            }

            return region;
        }

        private string bucket = "";
        private string objectName = "";
    }
}
