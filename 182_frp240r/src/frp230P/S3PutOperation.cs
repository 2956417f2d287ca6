/*
 * Uploads one object to S3 with a signed PUT. The constructor takes the bytes from source.e()
 * once. vE builds the URL from GetHost and the folder/file key, hashes the bytes, adds the session
 * token when set, signs with the key as path and sends the bytes.
 */
using System;
using System.Security.Cryptography;
namespace frp230P {
	internal sealed class S3PutOperation : Tfc {
		S3Request request;
		byte[] data;
		public S3PutOperation(KM source, S3Request request, Ha connection) : base(connection) {
			this.request = request;
			data = source.e();
		}
		protected internal override void vE() {
			TyB settings;
			String host;
			String key;
			TTK url;
			String payloadHash;
			String[] timestamps;
			Te httpRequest;
			String authorization;
			Ta content;
			TS client;
			bool flag;
			settings = xdI.m();
			ed.Y(settings, this.f);
			host = S3Helper.GetHost(request.VirtualHostStyle, request.Bucket);
			key = TfW.r(request.Folder, request.FileName);
			url = new TTK();
			url.tA("").tA(host).tA("/").tA(key);
			payloadHash = NW.LT(NW.VA(ed.r("SHA256", data), false));
			timestamps = S3Helper.GetTimestamps();
			httpRequest = new Te(settings, this.f.HA());
			httpRequest.Uw(url.ToString());
			httpRequest.p("x-amz-s3-version", "2009-02-01");
			flag = NW.CL(request.SessionToken);
			if (!flag) {
				httpRequest.p("x-amz-security-token", request.SessionToken);
			}
			TfW.l(httpRequest, request.Headers);
			httpRequest.p("x-amz-content-sha256", payloadHash);
			httpRequest.p("x-amz-date", timestamps[0]);
			httpRequest.p("Date", timestamps[1]);
			// The key is signed as the path, so it must equal what follows host and '/' in the
			// URL.
			authorization = S3Helper.Sign("PUT", key, S3Helper.ResolveRegion(request.Region), request.SecretKey, request.AccessKey, payloadHash, timestamps, httpRequest);
			httpRequest.r(authorization);
			httpRequest.lS("application/octet-stream");
			httpRequest.UI(true);
			httpRequest.Uj(new int[] {
				500
			});
			content = new Ta(httpRequest, true);
			content.N(data);
			client = new TS();
			// A KL escapes unchanged, and any other failure is replaced by S3Helper.ParseError's
			// result for client.l(). content.h() runs on every exit.
			try {
				try {
					client.o(content, "PUT");
				} catch (KL) {
					throw;
				} catch (Exception error) {
					throw S3Helper.ParseError(client.l(), error);
				}
			} finally {
				content.h();
			}
		}
	}
}
