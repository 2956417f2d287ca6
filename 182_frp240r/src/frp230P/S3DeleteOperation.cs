/*
 * Deletes S3 objects, either a single key or everything under a prefix. Execute resolves host and
 * key from the shared S3Request and picks DeleteObject or DeleteFolder by Recursive; both go
 * through Send, which signs each request with S3Helper and returns the response text. DeleteFolder
 * repeats a cycle: a GET lists keys under the prefix, the keys go into a Delete document, and a
 * POST to ?delete removes them. The cycle repeats while the listing reports itself truncated, and
 * ListHandler gathers the keys, that flag and any error message.
 */
using System;
using System.Security.Cryptography;
namespace frp230P {
	internal sealed class S3DeleteOperation : S3Operation {
		S3Request request;
		public S3DeleteOperation(S3Request request, Ha connection) : base(connection) {
			this.request = request;
		}
		public void DeleteObject(string host, string key) {
			Send("DELETE", host, key, new byte[0], false);
		}
		/// <summary>
		/// Each pass lists from the start of the prefix again without a marker, so it relies on the
		/// previous pass's keys being gone. The loop stops when a listing returns no keys or the
		/// truncation flag is false, and an empty prefix lists the whole bucket.
		/// </summary>
		public void DeleteFolder(string host, string prefix) {
			bool truncated;
			string query;
			string response;
			S3DeleteOperation.ListHandler handler;
			ILZ context;
			Ry parser;
			xdq<string> keys;
			TTK xml;
			string key;
			byte[] body;
			RcB checksum;
			string contentMd5, deleteQuery;
			bool flag;
			TIL<string> enumerator;
			truncated = false;
			do {
				flag = !NW.CL(prefix);
				if (!flag) {
					query = "";
				} else {
					// Slashes in the prefix are sent as %2F; for example, prefix a/b gives
					// ?prefix=a%2Fb.
					query = String.Concat("?prefix=", prefix.Replace("/", "%2F"));
				}
				response = Send("GET", host, query, new byte[0], true);
				// A new handler per pass, so each batch holds only the keys of this listing.
				handler = new S3DeleteOperation.ListHandler();
				context = new TcK().T();
				parser = new Ry(context);
				parser.N((af)handler);
				// The same response is parsed twice: the Contents entries yield keys, and the root
				// yields IsTruncated.
				parser.l(response, "/ListBucketResult/Contents");
				parser.l(response, "/ListBucketResult");
				keys = handler.GetKeys();
				flag = !(keys.yq() == 0);
				if (!flag) {
					break;
				}
				xml = new TTK();
				xml.tA("<Delete xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">");
				enumerator = keys.p();
				try {
					while (enumerator.MoveNext()) {
						key = enumerator.Current;
						// Keys are escaped as XML text, so characters such as & or < keep the
						// document well formed.
						xml.tA("<Object><Key>").tA(System.Security.SecurityElement.Escape(key)).tA("</Key></Object>");
					}
				} finally {
					flag = enumerator == null;
					if (!flag) {
						((IDisposable)enumerator).Dispose();
					}
				}
				xml.tA("<Quiet>false</Quiet></Delete>");
				body = NW.LE(xml.ToString());
				checksum = new RcB();
				checksum.h(7);
				checksum.I(false);
				checksum.c(body);
				checksum.I();
				// The digest covers the exact body bytes that are sent, so it is taken after the
				// body is complete and set on request.Headers before the POST is built.
				contentMd5 = NW.LV(checksum.w());
				flag = !(request.Headers == null);
				if (!flag) {
					request.Headers = new TIJ();
				}
				request.Headers.o("Content-MD5", contentMd5);
				deleteQuery = "?delete";
				response = Send("POST", host, deleteQuery, body, true);
				// Delete errors pass through the same handler. A message for any key aborts the
				// whole loop with an exception.
				parser.l(response, "/DeleteResult/Error");
				flag = NW.CL(handler.GetMessage());
				if (!flag) {
					throw new Exception(handler.GetMessage());
				}
				truncated = handler.IsTruncated();
				flag = truncated;
			} while (flag);
		}
		/// <summary>
		/// path is the text placed after host and '/', either an object key or a query such as
		/// ?delete. Sign receives the same path, so the signature matches the URL. Status 500 goes
		/// to Uj only when acceptServerError is set, a KL is rethrown as is, and any other failure
		/// is replaced by S3Helper.ParseError's result.
		/// </summary>
		public string Send(string method, string host, string path, byte[] body, bool acceptServerError) {
			TyB settings;
			TTK url;
			String[] timestamps;
			Te httpRequest;
			String payloadHash;
			Ta content;
			TS client;
			String authorization;
			bool flag;
			settings = xdI.m();
			ed.Y(settings, Connection);
			url = new TTK();
			url.tA("").tA(host).tA("/").tA(path);
			// The same payloadHash goes into the x-amz-content-sha256 header and into Sign, so
			// both agree on the body.
			payloadHash = NW.LT(NW.VA(ed.r("SHA256", body), false));
			// Both timestamps come from one clock reading, so x-amz-date and Date describe the
			// same instant.
			timestamps = S3Helper.GetTimestamps();
			httpRequest = new Te(settings, Connection.HA());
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
			authorization = S3Helper.Sign(method, path, S3Helper.ResolveRegion(request.Region), request.SecretKey, request.AccessKey, payloadHash, timestamps, httpRequest);
			httpRequest.r(authorization);
			httpRequest.lS("application/octet-stream");
			flag = !acceptServerError;
			if (!flag) {
				httpRequest.Uj(new int[] {
					500
				});
			}
			content = new Ta(httpRequest, true);
			content.N(body);
			client = new TS();
			try {
				return client.o(content, method);
			} catch (KL) {
				throw;
			} catch (Exception error) {
				throw S3Helper.ParseError(client.l(), error);
			} finally {
				content.h();
			}
		}
		public override void Execute() {
			String host;
			String key;
			bool flag;
			host = S3Helper.GetHost(request.VirtualHostStyle, request.Bucket);
			key = TfW.r(request.Folder, request.FileName);
			// Recursive removes everything under the folder key; otherwise only the one object at
			// that key is removed.
			flag = !request.Recursive;
			if (!flag) {
				this.DeleteFolder(host, key);
			} else {
				this.DeleteObject(host, key);
			}
		}
		/// <summary>
		/// Receives parsed items. Keys accumulate across calls, while truncated and message keep
		/// the last value seen.
		/// </summary>
		sealed class ListHandler : af {
			private string message;
			public void xv(ILZ context) {
				TyB item;
				int index;
				string key;
				bool flag;
				item = context.Ag();
				NW.gR(context.Ay(), item, false);
				for (index = 0; index < item.tx("Key"); index++) {
					key = item.jM("Key", index);
					this.keys.Add(key);
				}
				flag = item.tx("IsTruncated") <= 0;
				if (!flag) {
					truncated = NW.uH(item.tO("IsTruncated"), false);
				}
				flag = item.tx("Message") <= 0;
				if (!flag) {
					message = item.tO("Message");
				}
			}
			public void xi(xdq<TyB> items) {
			}
			public xdq<string> GetKeys() {
				xdq<string> result;
				result = this.keys;
				return result;
			}
			public bool IsTruncated() {
				bool result;
				result = truncated;
				return result;
			}
			public string GetMessage() {
				string result;
				result = message;
				return result;
			}
			xdq<string> keys = new xdq<string>();
			bool truncated = false;
			public ListHandler() {
			}
		}
	}
}
