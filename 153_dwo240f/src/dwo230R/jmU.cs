/*
 * Lists the S3 buckets the connection can see and emits one output item per bucket. Exec
 * configures the jIW request through the inherited F, registers itself as the event sink and calls
 * nx. Each bucket then arrives through jx, which sets ownerid, ownername, bucket and created and
 * pushes an item named after the bucket. Errors and request or response traces go to jmy.
 */
using System;
using MelmeTro;

namespace dwo230R {
	internal class jmU : jmK, RSBOperation, BUQ, BUj
	{
		private RSBContext mContext;

		public jmU()
		{
		}

		public string Info()
		{
			string @in = "";
			return @in;
		}

		public void Exec(RSBContext oRSBContext)
		{
			this.mContext = oRSBContext;
			jIW req = new jIW(this);

			if (KK.F())
			{
				KK.CU(oRSBContext, null);

				req.uc("UsePlatformHTTPClient=true");
			}

			try
			{
				F(oRSBContext, req);
			}
			catch (System.Exception ex)
			{
				throw new RSBException("S3ListBuckets", KK.BG(ex));
			}

			req.F(this);

			jmy.g(oRSBContext, req);
			req.nx();
		}

		/// <summary>
		/// Hides the empty jmK version; an RSBException while reporting one bucket is swallowed, so
		/// the buckets after it are still reported.
		/// </summary>
		public new void jx(string BucketName, string CreationDate, string OwnerID, string OwnerName)
		{
			try
			{
				this.mContext.SetOutput("ownerid", OwnerID);
				this.mContext.SetOutput("ownername", OwnerName);
				this.mContext.SetOutput("bucket", BucketName);
				this.mContext.SetOutput("created", CreationDate);

				this.mContext.PushItem("Bucket " + BucketName, (String)null);
			}
			catch (RSBException ex)
			{
			}
		}

		public void jl(int Idx)
		{

		}

		public void jy(int ErrCode, string ErrDesc)
		{
			jmy.E(this.mContext, -1, 1, "Error: " + ErrCode, ErrDesc);
		}

		public void em(int Size, int Offset, bool[] bEOF)
		{

		}

		public void je(string ErrDesc, string Resource)
		{
		}

		public void K(int ErrCode, string ErrDesc, string Resource)
		{
			jmy.E(this.mContext, -1, 2, Resource, ErrDesc);
		}

		public void aj(string uploadId, string fileKey)
		{

		}

		public void l(string Name, string Prefix, string Marker, long MaxKeys, string Delimiter, string NextMarker, string RequestId, string HostId, string Region, bool IsTruncated, bool KeyCount)
		{
		}

		public void O(int Idx, string Key, string LastModified, long Size, string ETag, string StorageClass, string Owner)
		{

		}

		public void ay(string uploadId, string eTag)
		{

		}

		public void jd(int nPartOfTotalInPercents, long Written, long CntBytesWrote, int Hash)
		{

		}

		public void jj(string CntBytesWrote)
		{
		}

		public void jy(int Hash)
		{
			// Hash 0 labels the trace as the request and any other value as the response.
			jmy.E(this.mContext, Hash, 1, Hash == 0 ? "S3 Request" : "S3 Response", "Listing buckets.");
		}

		public void O(int szAttr, long szValue, int nValue, byte[] ListOfBuckets)
		{
			jmy.R(this.mContext, szAttr, 3, szAttr == 0 ? "S3 Request" : "S3 Response", ListOfBuckets);
		}
	}
}
