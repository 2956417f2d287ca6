/*
 * Lists the objects of one bucket and turns each into a result row. `Mp` sets up an `OqI` from
 * statement properties (bucket, folder, prefix, maximum count, file mask, extra headers) and
 * registers this object on it with `v(this)`. It then calls `o()`, looping while pushing is on and
 * `s()` returns text. `H` takes one object's listing fields, writes them as statement columns, and
 * emits a row when the folder and mask match. The `pb`, `tW` and `pr` methods forward errors and
 * traffic to `Oqn`; the remaining interface methods do nothing.
 */
using System;
using System.Data.Common;
namespace dds240O
{
	internal class OeL:Oqs, AU, nq, nU
	{

		/// <summary>
		/// The four fields are set in `Mp` and read in `H`, so `H` relies on `Mp` having run first.
		/// </summary>
		private string bucket;
		private string folder;
		private string fileMask;
		private OOg statement;

		public OeL()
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
			statement = pStatement;
			OWV lQConn = pStatement.er();
			// Makes `lQConn.WO` run once only, before the first `Oss.l` call in the paging loop.
			bool lQSent = false;

			// ~NT~ Signer
			OqI lQSigner = new OqI(this);

			if (jd.E()) {
				jd.Um(pStatement, null);
				lQSigner.dh("UsePlatformHTTPClient=true");
			}

			try {
				base.P(pStatement, lQSigner);
			} catch (Exception ex) {
				// Any setup failure is rethrown as `kR` tagged `S3ListObjects`.
				throw new kR("S3ListObjects", jd.wi(ex));
			}
			
			lQSigner.v(this);

			bucket = pStatement.qc("Bucket");
			
			folder = pStatement.qc("Folder");
			// The folder is normalized so `H` can match with `StartsWith`. A leading "/" goes
			// through `OFI.B(folder, 1)`, and a missing trailing "/" is added, so "logs" becomes
			// "logs/".
			if (!jd.tP(folder)) {
				if (folder.StartsWith("/")) {
					folder = OFI.B(folder, 1);
				}
				if (!folder.EndsWith("/")) {
					folder = folder + "/";
				}
			}

			// ~NT~ Method call
			string lQPrefix = pStatement.qc("ObjectPrefix");
			// A non-empty `ObjectPrefix` is always passed to `o(string)`. Otherwise `o("")` is
			// called unless `PushPrefix` evaluates true, with false as its default.
			if (!jd.tP(lQPrefix)) { // override PushPrefix, always set
				lQSigner.o(lQPrefix);
			} else {
				if (!jd.Ws(pStatement.qc("PushPrefix"), false)) {
					lQSigner.o("");
				}
			}

			bool lQPushing = false;
			int lQMaxObjects;
			
			// An empty `MaxObject` becomes -1. Any negative count turns pushing on, so the loop
			// below pages on. A count of zero or more sends `MaxObjects=n` and runs the loop once.
			if (jd.tP(pStatement.qc("MaxObject"))) {
				lQMaxObjects = -1;
			} else {
				lQMaxObjects = Oyk.Y(pStatement.qc("MaxObject"));
			}
			if (lQMaxObjects < 0) {
				lQPushing = true;
			}
			lQSigner.dh("MaxObjects=" + lQMaxObjects);
		
			fileMask = pStatement.qc("FileMask");

			lQSigner.F(bucket);

			// ~NT~ Addtl headers
			Oqn.J(pStatement, lQSigner);
							
			// `o()` runs at least once. With pushing on, each page that leaves `s()` non-empty
			// triggers `Oss.l` with the statement's `connection` value, and the loop repeats.
			do {
				lQSigner.o();

				if (lQPushing && !jd.tP(lQSigner.s())) {
					if (!lQSent) {
						lQConn.WO(pStatement.eD());
						lQSent = true;
					}

					Oss.l(lQConn, pStatement.qe("connection"));
				}
			} while (lQPushing && !jd.tP(lQSigner.s()));
		}

		public void pM(string pOQBucket, string pOQCreatedate, string pOQOwnerId, string pOQOwnerName)
		{
		}

		public void pN(int pCode)
		{
		}

		public void pb(int pCode,string pCmd)
		{

			// Errors from both `pb(int, string)` and `tW` go to `Oqn.B` with type -1; `pb` passes
			// level 1 and `tW` passes level 2.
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

		public void H(string pOQBucketname,string pOQFilename,string pOQTimestamp,long pOQFilesize,string pOQEtag,string pOQOwnerId,string pOQOwnerName,string pOQUploadId,string pOQVersionId,bool pOQLatest,bool pOQDeleted)
		{
			// Objects of size 0 are skipped entirely. For the others, the columns are set before
			// filtering, so they hold the last object's values even when no row is emitted. A `kR`
			// raised while writing is swallowed, so one object does not stop the listing.
			if (pOQFilesize > 0) {
				try {
					statement.Kz("ownerid", pOQOwnerId);
					statement.Kz("ownername", pOQOwnerName);
					statement.Kz("object", pOQFilename);
					statement.Kz("bucket", pOQBucketname);
					statement.Kz("lastmod", pOQTimestamp);
					statement.Kz("isDeleted", jd.tw(pOQDeleted));
					statement.Kz("isLatest", jd.tw(pOQLatest));
					statement.Kz("etag", pOQEtag);
					statement.Kz("size", jd.tm(pOQFilesize));
					statement.Kz("uploadId", pOQUploadId);
					statement.Kz("versionId", pOQVersionId);
					// With no folder, every name qualifies. With a folder, only names starting
					// with it qualify. When a mask is set, a name must also match it through
					// `Cy.P` and must not end in "/".
					if (jd.tP(folder)) {	
						if (jd.tP(fileMask)) { // FileMask
							statement.rH(pOQFilename, "Object " + pOQFilename + " in bucket " + bucket);
						} else {
							if (Cy.P(pOQFilename, fileMask) && !pOQFilename.EndsWith("/")) {
								statement.rH(pOQFilename, "Object " + pOQFilename + " in bucket " + bucket);
							}
						}
					} else {
						if (pOQFilename.StartsWith(folder)) {
							if (jd.tP(fileMask)) { // FileMask
								statement.rH(pOQFilename, "Object " + pOQFilename + " in bucket " + bucket);
							} else {
								if (Cy.P(pOQFilename, fileMask) && !pOQFilename.EndsWith("/")) {
									statement.rH(pOQFilename, "Object " + pOQFilename + " in bucket " + bucket);
								}
							}
						}
					}
				} catch (kR) {
				
				}
			}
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
			// Type 0 is labelled as the request and any other type as the response.
			Oqn.B(statement,pType,1,pType == 0 ? "S3 Request" : "S3 Response","Listing objects.");
		}

		public void pr(int pType,long pTimestamp,int pLength,byte[] pBuf)
		{
			Oqn.F(statement,pType,3,pType == 0 ? "S3 Request" : "S3 Response",pBuf);
		}
	}
}
