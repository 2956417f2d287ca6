/*
 * Lists buckets as result rows. `Mp` sets up an `OqI`. With no `Buckets` property it registers
 * this object and calls `l()`. Otherwise it checks each comma-separated bucket with `E()` and
 * calls `pM` itself for each one that exists. `pM` writes the owner, bucket and created columns
 * and emits a row.
 */
using System;
using System.Data.Common;
namespace dds240O
{
	internal class Oet:Oqs, AU, nq, nU
	{

		/// <summary>
		/// Set in `Mp` and used by `pM` and the logging callbacks.
		/// </summary>
		private OOg statement;

		public Oet()
		{
		}

		public string MO()
		{
			// ~NT~ SQL is empty:
			string sql = "";
			return sql;
		}
	
		public void Mp(OOg pStatement)
		{
			// ~NT~ Expose ref
			statement = pStatement;

			// ~NT~ Signer
			OqI lQSigner = new OqI(this);

			if (jd.E()) {
				jd.Um(pStatement, null);
				lQSigner.dh("UsePlatformHTTPClient=true");
			}

			// ~NT~ Signer
			try {
				base.P(pStatement, lQSigner);
			} catch (Exception ex) {
				throw new kR("S3ListBuckets", jd.wi(ex));
			}
		
			// ~NT~ Addtl headers
			Oqn.J(pStatement, lQSigner);
			
			string lQBuckets = pStatement.qc("Buckets");
			if (jd.tP(lQBuckets)) {
				// `v(this)` is registered only in this branch; explicit buckets call `pM`
				// directly.
				lQSigner.v(this);
				lQSigner.l();
			} else {
				// With "a,b", bucket "a" is checked and emitted before "b". The first missing or
				// failing bucket throws `kR`, after the rows for the earlier buckets have been
				// emitted.
				string[] lQBucket = jd.Is(lQBuckets, ",");
				
				foreach (string aLQBucket in lQBucket) {
					// ~NT~ Method call
					lQSigner.F(aLQBucket);
					bool lQExists;
					try {
						lQExists = lQSigner.E();
					} catch (Exception ex) {
						throw new kR("S3ListBuckets", jd.Uv("Could not retrieve bucket '{0}'. Reason: {1}.", aLQBucket, jd.wi(ex)));
					}
					if (lQExists) {
						// Explicit buckets have no owner or creation date, so those columns get
						// null.
						pM(aLQBucket, null, null, null);
					} else {
						throw new kR("S3ListBuckets", jd.Uv("Could not retrieve bucket '{0}'. Reason: {1}.", aLQBucket, "Bucket does not exist"));
					}
				}
			}
		}

		public void pM(string pOQBucket, string pOQCreatedate, string pOQOwnerId, string pOQOwnerName)
		{
			// A `kR` raised while writing the row is swallowed.
			try {
				statement.Kz("ownerid", pOQOwnerId);
				statement.Kz("ownername", pOQOwnerName);
				statement.Kz("bucket", pOQBucket);
				statement.Kz("created", pOQCreatedate);

				statement.rH("Bucket " + pOQBucket);
			} catch (kR) {
			
			}
		}

		public void pN(int pCode)
		{
		}

		public void pb(int pCode,string pCmd)
		{

			Oqn.B(statement,-1,1,"Error: " + pCode,pCmd);
		}

		public void tq(int pCode,int pComplete,bool[] pCancel)
		{
		}

		public void pc(string pCat,string pTxt)
		{
		}

		public void tW(int pCode,string pDetail,string pDescription)
		{
			Oqn.B(statement,-1,2,pDescription,pDetail);
		}

		public void Xb(string pXmlNsp,string pXml)
		{
		}

		public void H(string pOQBucketname, string pOQOwnername, string pOQCreatedate, long pOQBucketsize, string pOQEtag, string pOQOwnerId, string pOQOwnerName, string pOQUploadId, string pOQVersionId, bool pOQLatest, bool pOQDeleted)
		{
		}

		public void X(int pOQCode, string pOQBucket, string pOQObjname, long pOQObjectsize, string pOQHttpcode, string pOQCreatedate, string pOQEtag)
		{
		}
		
		public void XN(string pField, string pValue)
		{
		}

		public void pK(int pCode,long pTotal,long pos,int pLen)
		{
		}

		public void pA(string pCt)
		{
		}

		public void pb(int pType)
		{
			Oqn.B(statement,pType,1,pType == 0 ? "S3 Request" : "S3 Response","Listing buckets.");
		}

		public void pr(int pType,long pTimestamp,int pLength,byte[] pBuf)
		{
			Oqn.F(statement,pType,3,pType == 0 ? "S3 Request" : "S3 Response",pBuf);
		}
	}
}
