/*
 * Moves object data to and from Google Cloud Storage and Amazon S3 over their REST interfaces,
 * reading bucket, path, credentials and object name from settings in props. GCS calls carry a
 * Bearer token. S3 calls are signed by SignS3Request with AWS Signature Version 4, which uses
 * GetTimestamps, GetS3Endpoint and EncodeS3Path to build the same URL and header values that get
 * signed. When _querytagemasterkey is usable, S3 uploads pass content through NBs and send its iv,
 * wrapped key and material description as x-amz-meta headers, which GetS3Metadata reads back.
 * GetS3Metadata also stores a Content-Range result that DownloadFromS3 then sends as Range.
 */
using System;
namespace owo240q{
	
	internal class CloudStorageClient{
		public static string GcsHost = "storage.googleapis.com";
		/// <summary>
		/// {0} takes the bucket and {1} the escaped object path; uploadType=media sends the request
		/// body as the object's raw bytes.
		/// </summary>
		public static string GcsUploadUrl = "https://storage.googleapis.com/upload/storage/v1/b/{0}/o?uploadType=media&name={1}&projection=full";
		/// <summary>
		/// Same placeholders as the upload URL; alt=media returns the object content rather than
		/// its metadata.
		/// </summary>
		public static string GcsDownloadUrl = "https://storage.googleapis.com/storage/v1/b/{0}/o/{1}?alt=media";

		// Upload to Google Storage Bucket
		public static string UploadToGcs( RGc props, byte[] content, fs context){
			string resourcepath = props.xQ("_gcpresourcepath");
			string accesstoken = props.xQ("_gcpaccesstoken");
			string uploadobjectidentifier = props.xQ("_uploadobjectidentifier");
			// _gcpresourcepath holds bucket and path separated by the first slash; i is that
			// slash, and Rui.J gets the range before it for the bucket and the range after it for
			// the path.
			int i = resourcepath.IndexOf("/");
			string bucket = Rui.J(resourcepath, 0, i);
			string path = Rui.J(resourcepath, i + 1);
			// The object identifier is joined with exactly one slash: with identifier "obj", both
			// path "dir" and path "dir/" become "dir/obj".
			path = ( path.EndsWith("/") ? path + uploadobjectidentifier : path + "/" + uploadobjectidentifier);
			String url = GcsUploadUrl;
			// The joined path goes through JQ.WW before it fills the name= query parameter,
			// because it sits inside the query string.
			url = JQ.Wg(url, bucket, JQ.WW(path));
			RY request = new RY(props, context);
			request.MY(url);
			request.Pf("application/octet-stream");
			request.Pb("Bearer " + accesstoken);
			RO rgs = new RO(request, true);
			rgs.J(content);
			RT response = new RT();
			string s;
			// R() runs in the finally even when N throws, and the exception reaches the caller
			// unchanged, unlike the S3 uploads, which route failures through ParseS3Error.
			try{
				s = response.N( rgs, "POST" );
			} finally {
				rgs.R();
			}
			return s;
		}

		/// <summary>
		/// Sends to the same GCS location that UploadToGcs computes, but the body comes from the
		/// reader attached with Pk instead of from a byte array.
		/// </summary>
		public static string UploadStreamToGcs( RGc props, Rmi reader, fs context, String contenttype, Rzz requestCompleteCallback ){
			string resourcepath = props.xQ("_gcpresourcepath");
			string accesstoken = props.xQ("_gcpaccesstoken");
			string uploadobjectidentifier = props.xQ("_uploadobjectidentifier");
			int i = resourcepath.IndexOf("/");
			string bucket = Rui.J(resourcepath, 0, i);
			string path = Rui.J(resourcepath, i + 1);
			path = ( path.EndsWith("/") ? path + uploadobjectidentifier : path + "/" + uploadobjectidentifier);
			String url = GcsUploadUrl;
			url = JQ.Wg(url, bucket, JQ.WW(path));
			RY request = new RY(props, context);
			request.MY(url);
			request.Pf("application/octet-stream");
			request.Pb("Bearer " + accesstoken);
			request.Pk(reader);
			request.MW(false);
			
			RO rgs = new RO(request, true);
			RT response = new RT();
			// The callback receives the request before it is sent and gets yn() in the finally, so
			// it hears of the end whether the POST succeeds or throws.
			if(requestCompleteCallback != null){
				requestCompleteCallback.Ol(rgs);
			}
			string s;
			
			try{
				s = response.N( rgs, "POST" );
			} finally {
				if(requestCompleteCallback != null){
					requestCompleteCallback.yn();
				}
				// This method calls reader.ed() on every path, success or failure, so the caller
				// should not go on using the reader afterwards.
				reader.ed();
				rgs.R();
			}
			return s;
		}
		
		////////////////////////////////////////////
		//AWS
		
		// Upload to S3 Bucket using w/AWSS3V4Sig REST
		public static string UploadToS3( string objectKey, RGc props, byte[] contents, fs context){
			string region = props.xQ("_s3region");
			string bucket = props.xQ("_s3bucket");
			string strippedrpath = props.xQ("_s3resourcepath");
			string s3AcessKey = props.xQ("_s3accesskey");
			string s3SecretKey = props.xQ("_s3secretkey");
			string s3TransientKey = props.xQ("_s3securitytoken");
			string system_querytagmasterkey = props.xQ("_querytagemasterkey");
			string s3domain = props.xQ("S3Domain");
			// UseVirtualHosting chooses between the bucket.domain and domain/bucket endpoint forms
			// in GetS3Endpoint; JQ.AO is given false as the fallback.
			bool virtualHosting = JQ.AO(props.xQ("UseVirtualHosting"), false);
			string endpoint = GetS3Endpoint(virtualHosting, bucket, region, s3domain);
			Ruv builder = new Ruv();
			Ruv rpb = new Ruv();
			// rpb, the resource path followed by the key encoded segment by segment, is both the
			// tail of the request URL and the path SignS3Request signs, so the two stay identical.
			rpb.xe(strippedrpath).xe(EncodeS3Path(objectKey, false));
			builder.xe("").xe(endpoint).xe("/").xe(rpb.ToString());
			String url = rpb.ToString();
			NBs keywrapinfo = null;
			// The master key is used only when JQ.PQ yields 1 to 32 bytes: 16 bytes give keyLen
			// 128 and 32 give 256, both accepted, while 48 give 384, and the upload then goes out
			// without the NBs step or encryption headers.
			if(!JQ.Wx(system_querytagmasterkey)){
				byte[] system_key = JQ.PQ(system_querytagmasterkey);
				int keyLen = (system_key.Length * 8);
				if(keyLen > 0 && keyLen <= 256){
					keywrapinfo = new NBs(system_querytagmasterkey);
				}
			}
			if(keywrapinfo != null){
				// Content is replaced before hashing, so x-amz-content-sha256 and the signature
				// cover the bytes actually sent.
				contents = keywrapinfo.u(contents);
			}
			string sha256 = JQ.Ph(JQ.WQ(hk.tg("SHA256", contents), false));
			string[] timestampInfo = GetTimestamps();
			RY conn = new RY(props, context);
			conn.MY(builder.ToString());
			conn.J("x-amz-s3-version", "2009-02-01");
			if(!JQ.Wx(s3TransientKey)){
				conn.J("x-amz-security-token", s3TransientKey);
			}
			String iv = null;
			String wrappedKey = null;
			String matdesc = null;
			// The iv, wrapped key and matdesc go both into locals and into headers because
			// SignS3Request must sign the very same values; it adds each one to the signed list
			// only when it is non-empty.
			if(keywrapinfo != null){
				iv = keywrapinfo.P();
				wrappedKey = keywrapinfo.b();
				matdesc = NBs.v(keywrapinfo, props);
				conn.J("x-amz-meta-x-amz-iv", keywrapinfo.P());
				conn.J("x-amz-meta-x-amz-key", keywrapinfo.b());
				conn.J("x-amz-meta-x-amz-matdesc", matdesc);
			}
			conn.J("x-amz-content-sha256", sha256);
			conn.J("x-amz-date", timestampInfo[0]);
			conn.J("Date", timestampInfo[1]);
			// The headers set on conn above must be exactly the ones SignS3Request signs, with the
			// same values: Date, x-amz-content-sha256, x-amz-date, the optional meta headers,
			// x-amz-s3-version and, when present, the security token.
			string signedHeaders = SignS3Request("PUT", endpoint, url, region, s3SecretKey, s3AcessKey, s3TransientKey, sha256, timestampInfo, iv, wrappedKey, matdesc);
			conn.Pb(signedHeaders);
			conn.Pf("gzip, deflate");
			ConfigureResponseHeaders( conn);
			RO oss = new RO(conn, true);
			oss.J(contents);
			RT response = new RT();
			string s;
			try{
				s = response.N(oss, "PUT");
			} catch(Exception ex){
				// The response text from response.w() goes to ParseS3Error, which returns an fL
				// with the S3 error code and message when it finds them, or ex itself.
				throw ParseS3Error( response.w(), ex);
			} finally {
				oss.R();
			}
			return s;
		}
		
		// Upload to S3 Bucket using w/AWSS3V4Sig REST
		public static string UploadStreamToS3( string objectKey, RGc props, Rmi reader, fs context, String contentSHA, Rzz requestCompleteCallback){
			string region = props.xQ("_s3region");
			string bucket = props.xQ("_s3bucket");
			string strippedrpath = props.xQ("_s3resourcepath");
			string s3AcessKey = props.xQ("_s3accesskey");
			string s3SecretKey = props.xQ("_s3secretkey");
			string s3TransientKey = props.xQ("_s3securitytoken");
			string system_querytagmasterkey = props.xQ("_querytagemasterkey");
			string s3domain = props.xQ("S3Domain");
			bool virtualHosting = JQ.AO(props.xQ("UseVirtualHosting"), false);
			string endpoint = GetS3Endpoint(virtualHosting, bucket, region, s3domain);
			Ruv builder = new Ruv();
			Ruv rpb = new Ruv();
			rpb.xe(strippedrpath).xe(EncodeS3Path(objectKey, false));
			builder.xe("").xe(endpoint).xe("/").xe(rpb.ToString());
			String url = rpb.ToString();
			NBs keywrapinfo = null;
			if(!JQ.Wx(system_querytagmasterkey)){
				byte[] system_key = JQ.PQ(system_querytagmasterkey);
				int keyLen = (system_key.Length * 8);
				if(keyLen > 0 && keyLen <= 256){
					keywrapinfo = new NBs(system_querytagmasterkey);
				}
			}
		
			// Without a caller-supplied hash, the whole reader is read into memory, via
			// keywrapinfo.J when a key wrap applies and via JQ.E otherwise. The bytes are hashed
			// and re-served through a Ruc, so the body matches the signed hash. With contentSHA
			// supplied, the reader is sent as it is, so that hash must describe exactly those
			// bytes.
			if(JQ.Wx(contentSHA)){
				byte[] readResult = null;
				if(keywrapinfo != null){
					readResult = keywrapinfo.J(reader);
				}else{
					readResult = JQ.E(reader);
				}
				contentSHA = JQ.Ph(JQ.WQ(hk.tg("sha256", readResult), false));
				reader = new Ruc(readResult);			
			}
			string[] timestampInfo = GetTimestamps();
			RY conn = new RY(props, context);
			conn.MY(builder.ToString());
			conn.J("x-amz-s3-version", "2009-02-01");
			if(!JQ.Wx(s3TransientKey)){
				conn.J("x-amz-security-token", s3TransientKey);
			}
			String iv = null;
			String wrappedKey = null;
			String matdesc = null;
			if(keywrapinfo != null){
				iv = keywrapinfo.P();
				wrappedKey = keywrapinfo.b();
				matdesc = NBs.v(keywrapinfo, props);
				conn.J("x-amz-meta-x-amz-iv", keywrapinfo.P());
				conn.J("x-amz-meta-x-amz-key", keywrapinfo.b());
				conn.J("x-amz-meta-x-amz-matdesc", matdesc);
			}
			conn.J("x-amz-content-sha256", contentSHA);
			conn.J("x-amz-date", timestampInfo[0]);
			conn.J("Date", timestampInfo[1]);
			string signedHeaders = SignS3Request("PUT", endpoint, url, region, s3SecretKey, s3AcessKey, s3TransientKey, contentSHA, timestampInfo, iv, wrappedKey, matdesc);
			conn.Pb(signedHeaders);
			conn.Pf("gzip, deflate");
			conn.Pk(reader);
			conn.MW(false);
			ConfigureResponseHeaders( conn);
			RO oss = new RO(conn, true);
			RT response = new RT();
			
			
			// As in UploadStreamToGcs, the callback gets the request before the PUT and yn() in
			// the finally, and reader.ed() runs on every path.
			if(requestCompleteCallback != null){
				requestCompleteCallback.Ol(oss);
			}
			string s;
			try{
				s = response.N(oss, "PUT");
			} catch(Exception ex){
				throw ParseS3Error( response.w(), ex);
			} finally {
				if(requestCompleteCallback != null){
					requestCompleteCallback.yn();
				}
				reader.ed();
				oss.R();
			}
			return s;
		}


		// Check if key exists on S3 Bucket using the same XML:/REST API
		public static bool S3KeyExists( RGc props, string KeyName, fs context){
			string region = props.xQ("_s3region");
			string bucket = props.xQ("_s3bucket");
			string rpath = props.xQ("_s3resourcepath");
			string s3AcessKey = props.xQ("_s3accesskey");
			string s3SecretKey = props.xQ("_s3secretkey");
			string s3TransientKey = props.xQ("_s3securitytoken");
			string s3domain = props.xQ("S3Domain");
			bool virtualHosting = JQ.AO(props.xQ("UseVirtualHosting"), false);
			string endpoint = GetS3Endpoint(virtualHosting, bucket, region, s3domain);
			Ruv builder = new Ruv();
			Ruv rpb = new Ruv();
			// Lists the bucket with prefix set to the resource path plus the key. Tolerant
			// encoding escapes the whole value, slashes included, because it sits in a query
			// string. encoding-type=url asks S3 to return the listed keys URL-encoded.
			rpb.xe("?encoding-type=url&prefix=").xe(EncodeS3Path(rpath + KeyName, true));
			builder.xe("").xe(endpoint).xe("/").xe(rpb.ToString());
			RY conn = new RY(props, context);
			conn.MY(builder.ToString());
			conn.J("x-amz-s3-version", "2009-02-01");
			if(!JQ.Wx(s3TransientKey)){
				conn.J("x-amz-security-token", s3TransientKey);
			}
			String iv = null;
			String wrappedKey = null;
			String matdesc = null;
			// This request has no body, so the SigV4 literal UNSIGNED-PAYLOAD is used as the
			// payload hash, both in the header and in the signed request.
			String sha256 = "UNSIGNED-PAYLOAD";
			String[] timestampInfo = GetTimestamps();
			
			
			conn.J("x-amz-content-sha256", sha256);
			conn.J("x-amz-date", timestampInfo[0]);
			conn.J("Date", timestampInfo[1]);
			// The signed path starts with "?", so the canonical URI is just "/" and
			// GetCanonicalQuery supplies the query line.
			string signedHeaders = SignS3Request("GET", endpoint, rpb.ToString(), region, s3SecretKey, s3AcessKey, s3TransientKey, sha256, timestampInfo, iv, wrappedKey, matdesc);
			conn.Pb(signedHeaders);
			conn.Pf("gzip, deflate");
			ConfigureResponseHeaders( conn);
			
			RO rgs = new RO(conn, true);
			bool rc = false;
			try {
				Rh xker = new Rh();
				string xmlResult = xker.E(rgs); //request here
				OTO xmlUtils = new OTO();
				xmlUtils.m(true);
				xmlUtils.oj(xmlResult);
				// Contents entries are indexed from 0, and each Key is compared with KeyName
				// passed through JQ.IH. The loop stops at the first match; rc stays false when
				// there are no Contents or no match.
				if(xmlUtils.oF("/ListBucketResult/Contents")){
					xmlUtils.om("/ListBucketResult/Contents");
					int len =xmlUtils.u();
					for(int k=0; k< len;k++){
						if(xmlUtils.oF("/ListBucketResult/Contents["+ k +"]/Key")){
							xmlUtils.om("/ListBucketResult/Contents["+ k +"]/Key");
							string key = xmlUtils.f();
							if(JQ.Yx(key, JQ.IH(KeyName, true), false)){
								rc = true;
								break;
							}
						}
					}
				}
			} finally {
				rgs.R();
			}
			return rc;
		}
		
		// Get metadata from amzn s3
		public static NBs GetS3Metadata( RGc props, bool partial, fs context) {
			// Sends a HEAD for the _uploadobjectidentifier object and gathers the wrapped key, the
			// iv and Content-Range from the response headers.
			string region = props.xQ("_s3region");
			string bucket = props.xQ("_s3bucket");
			string strippedrpath = props.xQ("_s3resourcepath");
			string s3AcessKey = props.xQ("_s3accesskey");
			string s3SecretKey = props.xQ("_s3secretkey");
			string s3TransientKey = props.xQ("_s3securitytoken");
			string s3domain = props.xQ("S3Domain");
			bool virtualHosting = JQ.AO(props.xQ("UseVirtualHosting"), false);
			string endpoint = GetS3Endpoint(virtualHosting, bucket, region, s3domain);
			string uoid = props.xQ("_uploadobjectidentifier");
			Ruv builder = new Ruv();
			Ruv rpb = new Ruv();
			rpb.xe(strippedrpath).xe(EncodeS3Path(uoid, false));
			builder.xe("").xe(endpoint).xe("/").xe(rpb.ToString());
			if(partial){
				builder.xe("?").xe("partNumber=1");
			}
			RY conn = new RY(props, context);
			conn.MY(builder.ToString());
			conn.J("x-amz-s3-version", "2009-02-01");
			if(!JQ.Wx(s3TransientKey)){
				conn.J("x-amz-security-token", s3TransientKey);
			}
			String iv = null;
			String wrappedKey = null;
			String matdesc = null;
			String sha256 = "UNSIGNED-PAYLOAD";
			String[] timestampInfo = GetTimestamps();
			
			conn.J("x-amz-content-sha256", sha256);
			conn.J("x-amz-date", timestampInfo[0]);
			conn.J("Date", timestampInfo[1]);
			string signedHeaders = SignS3Request( "HEAD", endpoint, rpb.ToString(), region, s3SecretKey, s3AcessKey, s3TransientKey, sha256, timestampInfo, iv, wrappedKey, matdesc);
			conn.Pb(signedHeaders);
			conn.Pf("gzip, deflate");
			ConfigureResponseHeaders( conn);
			
			String keypred = null;
			String ivpred = null;
			RO rgs = new RO(conn, true);
			try {
				rgs.J();
				Ruf hm = rgs.s();
				var iter = hm.w();
				while(iter.Od()){
					String key = (String)iter.OW();
					if(JQ.IM(key, "x-amz-meta-x-amz-key")){
						keypred = (String)hm.h(key);
					}else if(JQ.IM(key, "x-amz-meta-x-amz-iv")){
						ivpred = (String)hm.h(key);
					}else if(JQ.IM(key, "Content-Range")){
						String range = (String)hm.h(key);
						// Content-Range is split on "_" and, when that gives exactly two parts,
						// saved as S3_Content_Range in the form first=second: "bytes_0-99" becomes
						// "bytes=0-99".
						var split = JQ.Yg(range, true, "_");
						if(split.Length == 2){
							props.ts("S3_Content_Range", JQ.Wg("{0}={1}", split[0], split[1]));
						}
					}
				}
			} finally {
				rgs.R();
			}
			
			NBs nbs = null;
			String system_querytagmasterkey =props.xQ("_querytagemasterkey");
			// NBs is built with the master key only when both the wrapped key and the iv were
			// found; otherwise null is returned.
			if(!JQ.Wx(ivpred) && !JQ.Wx(keypred)){
				nbs = new NBs( system_querytagmasterkey, keypred, ivpred);
			}
			return nbs;
		}
		
		// Get from amzn s3
		public static pa DownloadFromS3( RGc props, fs context, Rzz requestCompleteCallback) {
			string region = props.xQ("_s3region");
			string bucket = props.xQ("_s3bucket");
			string strippedrpath = props.xQ("_s3resourcepath");
			string s3AcessKey = props.xQ("_s3accesskey");
			string s3SecretKey = props.xQ("_s3secretkey");
			string s3TransientKey = props.xQ("_s3securitytoken");
			string s3domain = props.xQ("S3Domain");
			bool virtualHosting = JQ.AO(props.xQ("UseVirtualHosting"), false);
			string endpoint = GetS3Endpoint(virtualHosting, bucket, region, s3domain);
			string uoid = props.xQ("_uploadobjectidentifier");
			Ruv builder = new Ruv();
			Ruv rpb = new Ruv();
			String objectKey = uoid;
			rpb.xe(strippedrpath).xe(EncodeS3Path(objectKey, false));
			builder.xe("").xe(endpoint).xe("/").xe(rpb.ToString());
			RY conn = new RY(props, context);
			conn.MY(builder.ToString());
			conn.J("x-amz-s3-version", "2009-02-01");
			if(!JQ.Wx(s3TransientKey)){
				conn.J("x-amz-security-token", s3TransientKey);
			}
			String iv = null;
			String wrappedKey = null;
			String matdesc = null;
			String sha256 = "UNSIGNED-PAYLOAD";
			String[] timestampInfo = GetTimestamps();
			conn.J("x-amz-content-sha256", sha256);
			conn.J("x-amz-date", timestampInfo[0]);
			conn.J("Date", timestampInfo[1]);
			string signedHeaders = SignS3Request("GET", endpoint, rpb.ToString(), region, s3SecretKey, s3AcessKey, s3TransientKey, sha256, timestampInfo, iv, wrappedKey, matdesc);
			conn.Pb(signedHeaders);
			conn.Pf("application/octet-stream");
			conn.Ps("AllowHTTPCompression=False");
			
			// S3_Content_Range is written into these same props by GetS3Metadata, so a Range
			// header goes out only when that call ran first and saw a two-part Content-Range.
			String crHdr = props.xQ("S3_Content_Range");
			if(!JQ.Wx(crHdr)){
				conn.J("Range", crHdr);
			}
			
			ConfigureResponseHeaders( conn);

			Rh response = new Rh();
				
			RO rgs = new RO(conn, true);
			
			if(requestCompleteCallback != null){
				requestCompleteCallback.Ol(rgs);
			}
			pa r;
			try {
				// Unlike DownloadFromGcs, the content is returned as received, with no NBs step
				// applied here.
				r = new pa(response.m(rgs, "GET"));
			} finally {
				if(requestCompleteCallback != null){
					requestCompleteCallback.yn();
				}
				rgs.R();
			}
			return r;
		}
		
		/////////////////////////////////////////////////////////////////////
		//Google Cloud Storage
		public static pa DownloadFromGcs( RGc props, fs context, Rzz requestCompleteCallback) {
			string resourcepath = props.xQ("_gcpresourcepath");
			string accesstoken = props.xQ("_gcpaccesstoken");
			string uploadobjectidentifier = props.xQ("_uploadobjectidentifier");
			int i = resourcepath.IndexOf("/");
			string bucket = Rui.J(resourcepath, 0, i);
			string path = Rui.J(resourcepath, i + 1);
			// The object path is joined with one slash, as in the GCS uploads, so the same
			// settings address the object that was uploaded.
			Ruv builder = new Ruv();
			builder.xe(path);
			if(!path.EndsWith("/")){
				builder.xe("/");
			}
			builder.xe(uploadobjectidentifier);
			string url = GcsDownloadUrl;
			url = JQ.Wg(url, bucket, JQ.WW(builder.ToString()));
			RY request = new RY(props, context);
			request.MY(url);
			request.Pb("Bearer " + accesstoken);
			Rh response = new Rh();
		
			RO rgs = new RO(request, true);
			if(requestCompleteCallback != null){
				requestCompleteCallback.Ol(rgs);
			}
			pa r;
			try{
				r =  new pa(response.m( rgs, "GET"));
			} finally {
				if(requestCompleteCallback != null){
					requestCompleteCallback.yn();
				}
				rgs.R();
			}
			
			
			String nbsInfo = null;
			mp metadataParser;
			// After the download, the response headers are scanned for x-goog-meta-encryptiondata,
			// and the first match ends the scan.
			Ruf hors = rgs.s();
			var iters = hors.w();
			while(iters.Od()){
				String headername = (String)iters.OW();
				if(JQ.IM(headername, "x-goog-meta-encryptiondata")){
					nbsInfo = (String)hors.h(headername);
					break;
				}
			}
			NBs warns = null;
			if(!JQ.Wx(nbsInfo)){
				metadataParser = new mJ();
				metadataParser.D(nbsInfo);
				metadataParser.S("StringProcessingOptions=3");
				metadataParser.R(true);
				metadataParser.x();
			
				
				String system_querytagmasterkey =props.xQ("_querytagemasterkey");
				warns =  new NBs( system_querytagmasterkey, metadataParser);
			}
			// When encryption data was found, r is replaced by the result of warns.m and props
			// gets Encryption=true, so the caller can tell that the content went through NBs.
			if(warns != null){
				r = warns.m(r);
				props.ts("Encryption", "true");
			}
			return r;
		}

		
		
		/// <summary>
		/// Builds the SigV4 Authorization value from the canonical request, the credential scope
		/// and a signing key derived from the secret.
		/// </summary>
		public static String SignS3Request( String method, String host, String path, 
		String region, String secretKey, 
		String accessKey, String sessionKey, String sha256payload, 
		String[] timestampInfo, 
		String iv, String wrappedKey, String matdesc){
			// rothets holds the signed header names and values their values, paired by index. Both
			// are filled in alphabetical order, as SigV4 requires, and x-amz-security-token comes
			// last because it sorts after x-amz-s3-version. Adding an entry to only one list
			// misaligns every later pair.
			epX<String> rothets = new epX<String>();
			epX<String> values = new epX<String>();
			
			rothets.Add("date");
			rothets.Add("host");
			rothets.Add("x-amz-content-sha256");
			rothets.Add("x-amz-date");
		
			if(!JQ.Wx(iv)){
				rothets.Add("x-amz-meta-x-amz-iv");
			}
			if(!JQ.Wx(wrappedKey)){
				rothets.Add("x-amz-meta-x-amz-key");
			}
			if(!JQ.Wx(matdesc)){
				rothets.Add("x-amz-meta-x-amz-matdesc");
			}
			rothets.Add("x-amz-s3-version");
			
			values.Add(timestampInfo[1]);
			values.Add(host);
			values.Add(sha256payload);
			values.Add(timestampInfo[0]);

			if(!JQ.Wx(iv)){
				values.Add(iv);
			}
			if(!JQ.Wx(wrappedKey)){
				values.Add(wrappedKey);
			}
			if(!JQ.Wx(matdesc)){
				values.Add(matdesc);
			}
			const String s3Version = "2009-02-01";
			values.Add(s3Version);
			
			if(!JQ.Wx(sessionKey)){
				rothets.Add("x-amz-security-token");
				values.Add(sessionKey);
			}
		
			Ruv rscbl = new Ruv();
			// Names are joined with ";". With neither encryption nor a token this gives
			// "date;host;x-amz-content-sha256;x-amz-date;x-amz-s3-version", and the same text goes
			// into the canonical request and into SignedHeaders.
			for(int k =0; k < rothets.HF(); k++){
				rscbl.xe(rothets.tC(k));
				if(k+1 < rothets.HF()){
					rscbl.xe(";");
				}
			}
		
			Ruv requestBuilder = new Ruv();
			// The canonical request lines are: method, URI ("/" plus the path before any "?"),
			// canonical query (empty when none), one name:value line per header, a blank line, the
			// signed header list and the payload hash.
			requestBuilder.xe(method).xe("\n/");
			
			if(path.IndexOf('?') >= 0){
				requestBuilder.xe(Rui.J(path, 0, path.IndexOf('?')));
			}else{
				requestBuilder.xe(path);
			}
			requestBuilder.xe("\n");
			String queryPart = GetCanonicalQuery(path);
			if(!JQ.Wx(queryPart)){
				requestBuilder.xe(queryPart);
			}
			requestBuilder.xe("\n");

			for(int k =0; k < rothets.HF(); k++){
				requestBuilder.xe(rothets.tC(k));
				requestBuilder.xe(":");
				requestBuilder.xe(values.tC(k));
				requestBuilder.xe("\n");
			}
			requestBuilder.xe("\n");
			requestBuilder.xe(rscbl.ToString());
			requestBuilder.xe("\n");
			requestBuilder.xe(sha256payload);
			
			Ruv stringToSign = new Ruv();
			// The string to sign is the algorithm name, the x-amz-date stamp, the credential scope
			// and the hex hash of the canonical request, one per line.
			stringToSign.xe("AWS4-HMAC-SHA256\n").xe(timestampInfo[0]).xe("\n");
			
			Ruv localCredentialScope = new Ruv();
			// The scope is the first eight characters of the stamp (yyyyMMdd), then the region,
			// "s3" and "aws4_request". It must read the same in the string to sign and in the
			// Credential field.
			localCredentialScope.xe(timestampInfo[0].Substring(0, 8)).xe("/").xe(region).xe("/").xe( "s3/aws4_request");
			
			stringToSign.xe(localCredentialScope.ToString()).xe("\n");
			
			string hex = HashHex(requestBuilder.ToString());
			stringToSign.xe(hex);
			
			String kstr = "AWS4" + secretKey;
			// The key is chained through kB.m in SigV4 order, each step keyed by the previous
			// result: "AWS4" plus the secret, then date, region, "s3" and "aws4_request". The
			// final step over the string to sign yields the signature bytes.
			byte[] signingKey = kB.m( JQ.PS(kstr),  JQ.PS(timestampInfo[0].Substring(0, 8)), "SHA256");
			signingKey = kB.m(signingKey, JQ.PS(region), "SHA256");
			signingKey = kB.m(signingKey, JQ.PS( "s3"), "SHA256");
			signingKey = kB.m(signingKey, JQ.PS("aws4_request"), "SHA256"); 
			signingKey = kB.m(signingKey, JQ.PS(stringToSign.ToString()), "SHA256");
		
			String signed_digest = JQ.Ph( JQ.WQ( signingKey, false));
			
			
			Ruv authorization = new Ruv();
			// The result has the form "AWS4-HMAC-SHA256
			// Credential=key/scope,SignedHeaders=list,Signature=hex", and callers hand it to
			// conn.Pb.
			authorization.xe("AWS4-HMAC-SHA256 Credential=").xe(accessKey).xe("/").xe(localCredentialScope.ToString()).xe(",SignedHeaders=").xe(rscbl.ToString()).xe(",Signature=").xe(signed_digest);
			string signedHeaders = authorization.ToString();
			return signedHeaders;
		}

		
		/// <summary>
		/// Builds the endpoint: with bucket "b" and domain "d", virtual hosting gives "b.d" and
		/// path style gives "d/b". When JQ.Wx(s3domain) holds, the domain becomes "s3." followed by
		/// RYN.m(region).
		/// </summary>
		public static String GetS3Endpoint( bool vHost, string bucket, string region, string s3domain){
			
			if(JQ.Wx(s3domain)){
				s3domain = "s3." + RYN.m(region);
			}
			Ruv endpointUrl = new Ruv();			
			if(vHost){
				endpointUrl.xe(bucket).xe(".").xe(s3domain);
			}else{
				endpointUrl.xe(s3domain).xe("/").xe(bucket);
			}
			string zero = endpointUrl.ToString();
			return zero;
		}
	
		private static void ConfigureResponseHeaders( RY conn){
			epX<String> cids = conn.cm();
			string commaSepVal = JQ.IZ(",", cids);
			conn.Mv(commaSepVal + ",x-amz-security-token,x-ms-meta-encryptiondata");
			conn.PO(true);
			conn.Mf("x-amz-meta-x-amz-key,x-amz-meta-x-amz-iv");
		}
		
		/// <summary>
		/// Both stamps come from one UtcNow reading, so they name the same instant: result[0] is
		/// the compact form for x-amz-date and the scope, and result[1] the RFC 1123 form for the
		/// Date header.
		/// </summary>
		private static String[] GetTimestamps() {
			String[] result = new String[2];
			{ // HTTP Date
				System.DateTime date = System.DateTime.UtcNow;
				result[0] = date.ToString("yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.InvariantCulture);
				result[1] = date.ToString("R");
			}
			return result;
		}
		
		
		/// <summary>
		/// Rewrites the part after "?" pair by pair, keeping their order, so "a&amp;b=1" becomes
		/// "a=&amp;b=1". Returns null when there is no "?", which leaves the query line empty.
		/// </summary>
		private static String GetCanonicalQuery( String path){
			int pi = path.IndexOf('?');
			if(pi >= 0){
				Ruv r = new Ruv();
				String querypart = Rui.J(path, pi + 1);
				String[] qps = JQ.YW(querypart, true, '&');
				for(int i =0; i < qps.Length; i++){
					if(i > 0){
						r.xe('&');
					}
					String[] tqp = JQ.YW(qps[i], true, '=');
					r.xe(tqp[0]).xe("=");
					if(tqp.Length == 2 && !JQ.Wx(tqp[1])){
						r.xe(tqp[1]);
					}
				}
				return r.ToString();
			}
			return null;
		}
		
		/// <summary>
		/// Hashes the canonical request text; the result becomes the last line of the string to
		/// sign.
		/// </summary>
		private static String HashHex( string canonical_request){
			byte[] payload_digest = hk.tg( "sha256",  JQ.Pj( canonical_request));
			byte[] payload_hashbytes =  JQ.WQ( payload_digest, false);
			string encoded_payload = JQ.Wj( payload_hashbytes, "US-ASCII");
			return encoded_payload;
		}
		
		/// <summary>
		/// When the body has an /Error/Code entry, that code and /Error/Message are wrapped with
		/// mfe in an fL. An empty body, a missing code or any parse exception returns mfe itself.
		/// </summary>
		private static System.Exception ParseS3Error( string xml, System.Exception mfe){
			if(xml.Length!= 0){
				try{
					OTO x = new OTO();
					x.m(true);
					x.oj(xml);
					if(x.oF("/Error/Code")){
						x.om("/Error/Code");
						String code = x.f();
						x.om("/Error/Message");
						String message = x.f();
						return new fL(code, message, mfe);
					}
				} catch(Exception){}
			}
			return mfe;
		}
		
		/// <summary>
		/// Non-tolerant mode encodes each "/"-separated segment and rejoins them, so object paths
		/// keep their slashes; tolerant mode encodes the whole string, slashes included. The result
		/// then goes through JQ.Yf with "+" and "%20".
		/// </summary>
		private static String EncodeS3Path( String path, bool tolerant){
			Ruv queryependring = new Ruv();
			if(!tolerant){
				String[] pathparts =JQ.Yg(path, true, "/");
				for(int i =0; i < pathparts.Length; i++){
					queryependring.xe(JQ.IH( pathparts[i], true));
					if(i+1 < pathparts.Length){
						queryependring.xe("/");
					}
				}
			}else{
				queryependring.xe(JQ.IH( path, true));
			}
			path = JQ.Yf( queryependring.ToString(), "+", "%20");
			return path;
		}
		
	}		
}
