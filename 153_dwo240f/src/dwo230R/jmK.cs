/*
 * Base for the S3 operations. F wires the connection stored under "connection" in the context into
 * an S3 request and keeps the connection-derived value, the request and the context in the
 * inherited fields afp, afq and afm. The remaining methods are empty default callbacks that
 * deriving classes supply with their own bodies.
 */
using MelmeTro;

namespace dwo230R {
	internal class jmK : QQ, BUj
	{
		protected internal void F(RSBContext oRSBContext, jIs oS3)
		{
			// The cast throws if the stored object is not an sG.
			sG oConnection = (sG)oRSBContext.GetObject("connection");
			Qy.A(oS3, (cN)oConnection);

			this.afp = Qy.A(oConnection);
			oS3.uc("SSLIncludeCertChain=true");

			this.afq = oS3;
			this.afm = oRSBContext;
		}

		public void jx(string BucketName, string CreationDate, string OwnerID, string OwnerName)
		{

		}

		public void em(int Size, int Offset, bool[] bEOF)
		{

		}

		public void K(int ErrCode, string ErrDesc, string Resource)
		{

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

		public void O(int nPartOfTotalInPercents, long Written, int CntBytesWrote, byte[] buffer)
		{

		}
	}
}
