/*
 * Treats a configured URL as a single streamed table. List returns one entry for the item's path,
 * and Download sends one HTTP request whose method, body, query string, content type and signing
 * all come from connection settings. SendRequest drives the build: ResolveContentType,
 * BuildUrlParams and BuildBody produce the pieces, and BuildRequest assembles and signs an
 * HttpRequest2. The result is kept in the request field, where Exists, Flush and ClearValue read
 * or release it.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
	internal class HttpStorage : IPool, IResettable
	{
		public static EntryKind[] GetHttpEntryTypes()
		{
			return new EntryKind[] { EntryKind.STREAMED_TABLE, EntryKind.HTTP };
		}

		private HttpRequest request;

		private readonly ConnectionSettings4 settings;

		private readonly ConnectionHandler2 handler;

		public HttpStorage(ConnectionSettings4 settings, ConnectionHandler2 handler)
		{
			this.settings = settings;
			this.handler = handler;
		}

		public void Download(RemoteItem item)
		{
			// The method setting, with "GET" as the fallback argument, is upper-cased so that the
			// case-sensitive comparisons in BuildBody and ResolveContentType match.
			SendRequest(settings.n("method", "GET").ToUpper(), item.GetFullPath());
		}

		/// <summary>
		/// Returns true as soon as it finds anything that names a local resource: one further
		/// setting, a Kerberos keytab or ticket cache, an SSL server or client certificate that
		/// also passes StringUtil.Y, or a local file.
		/// </summary>
		private bool RequiresLocalFileAccess(HttpRequest2 httpRequest)
		{
			string value = settings.I(new byte[]
			{
				178,
				114,
				175,
				209,
				118,
				128,
				244,
				28,
				183
			}.n(1132608819));
			if (!StringUtil.vO(value))
			{
				return true;
			}
			if (!StringUtil.vO(httpRequest.GetKerberosKeytabFile()))
			{
				return true;
			}
			if (!StringUtil.vO(httpRequest.GetKerberosTicketCache()))
			{
				return true;
			}
			if (!StringUtil.vO(httpRequest.GetSslCert()) && StringUtil.Y(httpRequest.GetSslCert()))
			{
				return true;
			}
			if (!StringUtil.vO(httpRequest.GetSslClientCert()) && StringUtil.Y(httpRequest.GetSslClientCert()))
			{
				return true;
			}
			return !StringUtil.vO(httpRequest.GetLocalFile());
		}

		public FilteredNodeList List(RemoteItem item)
		{
			FilteredNodeList entries = StorageHelper.U(settings);
			// Nothing is fetched for the listing. It holds one entry named streamedtable, marked
			// as a file, whose path is the relative form of the item's path.
			entries.Add(new RemoteItem(settings.I(), PathUtils.GetRelativePath(item.GetFullPath()), "streamedtable", true));
			return entries;
		}

		/// <summary>
		/// Sends a DELETE to the item's path, which replaces the request field, and returns
		/// StorageHelper.d applied to its status code. Any exception goes to StorageHelper.o and
		/// yields false.
		/// </summary>
		public bool Exists(RemoteItem item)
		{
			try
			{
				SendRequest("DELETE", item.GetFullPath());
				return StorageHelper.d(request.GetStatusCode());
			}
			catch (Exception ex)
			{
				StorageHelper.o(settings.bU(), ex);
				return false;
			}
		}

		public void Flush()
		{
			if (this.handler != null)
			{
				this.handler.AbortSession();
			}
			if (request != null)
			{
				request.Release();
			}
		}

		public void Copy(RemoteItem source, RemoteItem destination)
		{
			throw new ParseException("The 'COPY' operation is not supported for this storage.");
		}

		public void Move(RemoteItem source, RemoteItem destination)
		{
			throw new ParseException("The 'MOVE' operation is not supported for this storage.");
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			throw new ParseException("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void ClearValue()
		{
			if (this.handler != null)
			{
				this.handler.CloseSession();
			}
			if (request != null)
			{
				request.Reset();
			}
		}

		private void SendRequest(string method, string url)
		{
			string version = settings.n("version", "Disabled");
			string token = settings.I("token");
			string data = settings.I("data");
			string contentType = ResolveContentType(method, settings.I("contenttype"));
			string urlParams = BuildUrlParams(version, data);
			string body = BuildBody(method, data, contentType, version, urlParams);
			HttpRequest2 httpRequest = BuildRequest(method, url, contentType, version, token, urlParams, body);
			request = new HttpRequest(httpRequest);
			request.SetHandler(this.handler);
			// A built body is sent as it is. Only when there is no body and the content encoding
			// is multipartformdata are form fields added, taken pairwise from formvarname and
			// formvarvalue, whose counts must match.
			if (!StringUtil.vO(body))
			{
				request.SetBody(body);
			}
			else if (StringUtil.tA(httpRequest.GetContentEncoding(), "multipartformdata") && settings.s("formvarname") > 0)
			{
				int nameCount = settings.s("formvarname");
				int valueCount = settings.s("formvarvalue");
				if (nameCount != valueCount)
				{
					throw new ParseException("Mismatch between formvarname and formvarvalue parameters.");
				}
				for (int index = 0; index < nameCount; index++)
				{
					string name = settings.j("formvarname", index);
					string value = settings.j("formvarvalue", index);
					request.AddFormField(name, value);
				}
			}
			request.Execute(method);
		}

		public HttpRequest2 BuildRequest(string method, string url, string contentType, string version, string token, string urlParams, string body)
		{
			HttpRequest2 httpRequest = new HttpRequest2(settings.bC(), settings.bU());
			httpRequest.SetTransferDataLimit(10000000);
			httpRequest.SetUrl(url);
			httpRequest.SetAccept(settings.n("accept", new byte[]
			{
				191,
				30,
				161,
				204,
				160,
				213,
				50,
				177
			}.g(1580162116)));
			httpRequest.AddErrorMessagePath(settings.j("errormsgxpath", 0));
			if (urlParams.Length > 0)
			{
				if (url.IndexOf('?') > 0)
				{
					url = url + "&" + urlParams;
				}
				else
				{
					url = url + "?" + urlParams;
				}
			}
			httpRequest.SetUrl(url);
			httpRequest.SetContentType(contentType);
			// OAuth signing is skipped when StringUtil.vO holds for the version or the token, when
			// the version is neither "1.0" nor "2.0", or when one more setting matches "None"
			// under StringUtil.tA. If signing is skipped and both AccessKey and SecretKey are
			// present, SigV4 headers are added instead.
			bool skipOAuth = StringUtil.vO(version) || !version.Equals("1.0") && !version.Equals("2.0") || StringUtil.vO(token) || StringUtil.tA(settings.I(new SyN(new byte[]
			{
				42,
				93,
				10,
				4,
				80
			}).n(510011684)), "None");
			if (!skipOAuth)
			{
				RequestSigner signer = RequestSigner.fi(settings.bq());
				signer.qp(contentType);
				signer.ql(StringUtil.tQ(settings.I("sign_method"), "HMAC-SHA1"));
				signer.qp(contentType);
				signer.qq(settings.I("custom_token_type"));
				if (urlParams.Length > 0)
				{
					signer.qg(body);
				}
				httpRequest.SetAuthorization(OAuthFlow.BuildSignedRequest(signer, method, url));
			}
			else if (!StringUtil.vO(settings.I("AccessKey")) && !StringUtil.vO(settings.I("SecretKey")))
			{
				if (body != null)
				{
					SigV4Signer.ApplySigV4Headers(httpRequest, settings.I("AccessKey"), settings.I("SecretKey"), url, method, body);
				}
				else
				{
					// With a null body, SigV4 signs a fixed value in place of the body.
					SigV4Signer.ApplySigV4Headers(httpRequest, settings.I("AccessKey"), settings.I("SecretKey"), url, method, new byte[] { 96 }.e(1201014599));
				}
			}
			bool readsLocalFile = !StringUtil.vO(body) && body.StartsWith("file://");
			if (readsLocalFile || RequiresLocalFileAccess(httpRequest))
			{
				settings.p().g(ScriptingOptions.DiskIo, "ReadFromLocalFile");
			}
			return httpRequest;
		}

		/// <summary>
		/// Joins customurlparams, taken verbatim, with a query built from the paired paramname and
		/// paramvalue lists. The two counts must match or a ParseException is thrown. Whether the
		/// version is exactly "1.0" is passed on to BuildQueryStringCore.
		/// </summary>
		public string BuildUrlParams(string version, string data)
		{
			SqlBuilder builder = new SqlBuilder();
			if (!StringUtil.vO(settings.I("customurlparams")))
			{
				builder.NM(settings.I("customurlparams"));
			}
			if (settings.s("paramname") > 0)
			{
				int nameCount = settings.s("paramname");
				int valueCount = settings.s("paramvalue");
				if (nameCount != valueCount)
				{
					throw new ParseException("Mismatch between paramname and paramvalue parameters.");
				}
				RecordList2<NameValuePair4> parameters = new RecordList2<NameValuePair4>();
				bool oauth1 = !StringUtil.vO(version) && version.Equals("1.0");
				for (int index = 0; index < nameCount; index++)
				{
					string name = settings.j("paramname", index);
					string value = settings.j("paramvalue", index);
					parameters.Add(new NameValuePair4(name, value));
				}
				string query = ConnectionHelper.BuildQueryStringCore(parameters, true, false, oauth1);
				if (!StringUtil.vO(query))
				{
					if (builder.I() > 0)
					{
						builder.NM("&");
					}
					builder.NM(query);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// The checks run in order. A GET with data sends the data as its body, and any method
		/// other than POST, PUT or PATCH gets null, including DELETE from Exists. A write without
		/// data reuses urlParams as the body, so those parameters appear in both the URL and the
		/// body. Otherwise the data is sent, encoded with StringUtil.vj for version 1.0 or with
		/// StringUtil.vH for other versions, when encodepostdata allows encoding and the content
		/// type is exactly application/x-www-form-urlencoded.
		/// </summary>
		public string BuildBody(string method, string data, string contentType, string version, string urlParams)
		{
			bool encodePostData = StringUtil.tX(settings.I("encodepostdata"), true);
			if (method.Equals("GET") && !StringUtil.vO(data))
			{
				return data;
			}
			if (!method.Equals("POST") && !method.Equals("PUT") && !method.Equals("PATCH"))
			{
				return null;
			}
			SqlBuilder builder = new SqlBuilder();
			if (StringUtil.vO(data))
			{
				return urlParams;
			}
			if (encodePostData && contentType != null && contentType.Equals("application/x-www-form-urlencoded"))
			{
				if (!StringUtil.vO(version) && version.Equals("1.0"))
				{
					builder.NM(StringUtil.vj(data));
				}
				else
				{
					builder.NM(StringUtil.vH(data));
				}
			}
			else
			{
				builder.NM(data);
			}
			return builder.ToString();
		}

		/// <summary>
		/// For POST, PUT and PATCH, when StringUtil.vO holds for the given type, it returns form
		/// encoding, which lets BuildBody encode the data. Other methods keep the given value,
		/// including null.
		/// </summary>
		public string ResolveContentType(string method, string contentType)
		{
			bool isWrite = method.Equals("POST") || method.Equals("PUT") || method.Equals("PATCH");
			if (isWrite && StringUtil.vO(contentType))
			{
				return "application/x-www-form-urlencoded";
			}
			return contentType;
		}
	}
}
