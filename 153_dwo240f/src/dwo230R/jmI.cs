/*
 * Deletes the S3 object named by the Bucket and Object inputs and reports the result as outputs.
 * Exec configures a jIW request through the inherited F, registers itself as the event sink and
 * calls QE. The request reports back through the callbacks here: jy(int, string) records the error
 * that Exec checks afterwards, and the trace callbacks hand request and response data to jmy.
 */
using System;
using MelmeTro;

namespace dwo230R {
	internal class jmI : jmK, RSBOperation, BUQ, BUj
	{
		/// <summary>
		/// Stays -1 until jy reports an error.
		/// </summary>
		private int mErrCode = -1;
		private string mErrDesc = null;
		private RSBContext mContext;

		public string Info()
		{
			string @in = "";
			return @in;
		}

		public void Exec(RSBContext oRSBContext)
		{
			mContext = oRSBContext;
			string bucketName = oRSBContext.GetInput("Bucket");
			string id = oRSBContext.GetInput("Object");
			jIW req = new jIW();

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
				throw new RSBException("S3DeleteObject", KK.BG(ex));
			}

			// Registering before QE lets errors reach jy and set the fields checked below.
			req.F(this);
			req.Y(bucketName);
			jmy.g(oRSBContext, req);
			req.QE(id);

			// Both fields must be set, so a reported code of -1 is treated the same as no error.
			if (this.mErrCode != -1 && mErrDesc != null)
			{
				throw new ye(this.mErrCode + ": " + mErrDesc);
			}

			oRSBContext.SetOutput("Bucket", bucketName);
			oRSBContext.SetOutput("Object", id);
			oRSBContext.SetOutput("success", "true");

			oRSBContext.PushItem("Object Deleted", "Object " + id + " in bucket " + bucketName + " deleted.");
		}

		public void jx(string BucketName, string CreationDate, string OwnerID, string OwnerName)
		{
		}

		public void jl(int Idx)
		{
			
		}

		public void jy(int ErrCode, string ErrDesc)
		{
			this.mErrCode = ErrCode;
			this.mErrDesc = ErrDesc;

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
			jmy.E(this.mContext, Hash, 1, Hash == 0 ? "S3 Request" : "S3 Response", "Deleting object.");
		}

		public void O(int szAttr, long szValue, int nValue, byte[] DeletedPrefix)
		{
			jmy.R(this.mContext, szAttr, 3, szAttr == 0 ? "S3 Request" : "S3 Response", DeletedPrefix);
		}
	}
}
