/*
 * Provides Amazon S3 download and listing; DELETE (via Exists), copy, move and upload always
 * throw. The constructor reads the region, keys and bucket and resolves the auth scheme once,
 * failing early when the region or the chosen scheme's credentials are missing. Download sends a
 * signed or bearer-authorized GET to the object's endpoint URL. List pages through ListObjectsV2
 * results, and the nested S3ListingHandler turns each row into a RemoteItem and keeps the
 * continuation token that drives the next page.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed partial class S3Storage : IPool, IResettable
	{
		/// <summary>
		/// Appends one entry per row to the list it was given. nextToken is overwritten by every
		/// row, so after a page it holds the rows@next value of that page's last row.
		/// </summary>
		private sealed class S3ListingHandler : IEventSink
		{
			private readonly FilteredNodeList entries;

			private string nextToken;

			public S3ListingHandler(FilteredNodeList entries)
			{
				this.entries = entries;
			}

			public void Track(AttributeCollection2 row)
			{
				nextToken = row.Lf("rows@next");
				// A lastmodified value that fails to parse leaves the time at -1. The exception is
				// swallowed so that a bad date never drops the entry.
				long modified = -1L;
				try
				{
					string lastModified = row.Lf("lastmodified");
					if (!StringUtil.vO(lastModified))
					{
						modified = DateTimeParser.q(lastModified).Er();
					}
				}
				catch (Exception)
				{
				}
				// StringUtil.tQ combines the key and Prefix columns. A trailing "/" marks a
				// folder; that slash is removed before the name is cut from the text after the
				// last remaining "/". The full key, slash included, stays as the entry's path.
				string key = StringUtil.tQ(row.Lf("key"), row.Lf("Prefix"));
				if (!StringUtil.vO(key))
				{
					bool isFolder = key[key.Length - 1] == '/';
					string name = isFolder ? StringSlicer.g(key, 0, key.Length - 1) : key;
					int index = name.LastIndexOf("/");
					if (index != -1)
					{
						name = StringSlicer.j(name, index + 1);
					}
					RemoteItem entry = new RemoteItem(EntryKind.AMAZON_S3, key, name, !isFolder, modified);
					entries.Add(entry);
				}
			}

			public FilteredNodeList GetEntries()
			{
				return entries;
			}

			public string GetNextToken()
			{
				return nextToken;
			}
		}

		public static EntryKind[] GetS3EntryTypes()
		{
			return new EntryKind[] { EntryKind.AMAZON_S3 };
		}

		private readonly ConnectionSettings4 settings;

		private readonly ConnectionHandler2 handler;

		private readonly string region;

		private readonly string accessKey;

		private readonly string secretKey;

		private readonly RequestContext context;

		private readonly string bucketName;

		private HttpRequest request;

		private readonly AuthScheme authScheme;

		/// <summary>
		/// ResolveAuthScheme runs last because it reads the region and keys assigned just before
		/// it.
		/// </summary>
		internal S3Storage(ConnectionSettings4 settings, ConnectionHandler2 handler)
		{
			this.handler = handler;
			this.settings = settings;
			context = settings.bq();
			accessKey = this.settings.x("AccessKey");
			this.secretKey = this.settings.x("SecretKey");
			this.region = this.settings.x("Region");
			bucketName = this.settings.j("BucketName");
			this.authScheme = ResolveAuthScheme();
		}

		public void Download(RemoteItem item)
		{
			string url = RegionEndpoints.BuildEndpointUrl(this.region, bucketName, item.GetFullPath(), new byte[] { 170, 249, 165, 49, 220, 173, 37, 1, 9, 26, 211, 112 }.h(573805495));
			SendGetRequest(this.authScheme, url, handler);
		}

		/// <summary>
		/// The region is checked first. The scheme setting is then compared with "OAUTH", which
		/// needs a token, and with "HMAC", which needs both keys. Any other value throws.
		/// </summary>
		private AuthScheme ResolveAuthScheme()
		{
			if (StringUtil.vO(this.region))
			{
				throw new DetailedException("500", "A region could not be resolved for this bucket.");
			}
			if (StringUtil.tA(settings.x(new byte[]
			{
				158,
				232,
				96,
				225,
				128,
				214
			}.h(2057053839)), "OAUTH"))
			{
				if (StringUtil.vO(settings.I("token")))
				{
					throw new DetailedException("500", "Access Token is null.");
				}
				return AuthScheme.OAuth;
			}
			if (StringUtil.tA(settings.x(new byte[] { 162, 103, 204, 179, 231, 55 }.n(1530080357)), "HMAC"))
			{
				if (StringUtil.vO(accessKey))
				{
					throw LocalizedErrors.CreateError("500", "An Access Key must be specified.", new object[0]);
				}
				if (StringUtil.vO(this.secretKey))
				{
					throw LocalizedErrors.CreateError("500", "A Secret Key must be specified.", new object[0]);
				}
				return AuthScheme.Hmac;
			}
			throw new DetailedException("500", "Please select an auth scheme in order to authenticate. Check documentation for more info.");
		}

		/// <summary>
		/// Error text and codes are read from /json/message and /json/code. HMAC signs the URL with
		/// the keys and region, while OAuth adds a bearer token. Reset in the finally block runs
		/// even when Get throws, so the field keeps a reset request for Flush and ClearValue.
		/// </summary>
		private void SendGetRequest(AuthScheme scheme, string url, ConnectionHandler2 responseHandler)
		{
			HttpRequest2 httpRequest = new HttpRequest2(settings.bC(), settings.bU());
			httpRequest.SetAccept("application/json");
			ConnectionProperties<string, string[]> errorPaths = new ConnectionProperties<string, string[]>();
			errorPaths.I("errormessagepath", new string[] { "/json/message" });
			errorPaths.I("errorcodepath", new string[] { "/json/code" });
			httpRequest.ApplyRetrySettingsFromMap(errorPaths);
			httpRequest.SetUrl(url);
			if (scheme == AuthScheme.Hmac)
			{
				RegionEndpoints.SignGetRequest(httpRequest, url, accessKey, this.secretKey, this.region);
			}
			else if (scheme == AuthScheme.OAuth)
			{
				httpRequest.SetAuthorization("Bearer " + settings.I("token"));
			}
			request = new HttpRequest(httpRequest);
			try
			{
				if (responseHandler != null)
				{
					request.SetHandler(responseHandler);
				}
				request.Get();
			}
			finally
			{
				request.Reset();
			}
		}

		public FilteredNodeList List(RemoteItem item)
		{
			AttributeCollection2 attributes = context.OQ();
			StringUtil.Uk(settings.bC(), attributes, false);
			// A recursive listing needs IncludeSubdirectories on and a depth other than 0. Without
			// it, the "/" delimiter limits the listing to one level. Any non-zero depth, such as
			// 2, returns the whole tree, because no depth limit is applied to the listing.
			bool recursive = settings.s("IncludeSubdirectories", false) && settings.m("DirectoryRetrievalDepth", -1) != 0;
			FilteredNodeList entries = StorageHelper.U(settings);
			S3ListingHandler listingHandler = new S3ListingHandler(entries);
			string prefix = item.GetFullPath();
			bool hasPrefix = !StringUtil.vO(prefix);
			// The trailing slash makes the prefix match only the folder's contents: "data" becomes
			// "data/", which excludes keys such as "database.csv".
			if (hasPrefix && !prefix.EndsWith("/"))
			{
				prefix += "/";
			}
			// The first page is requested without a token. Each page's token feeds the next
			// request until a page yields none. The attributes object is reused, with the url
			// overwritten on each page.
			string continuationToken = null;
			do
			{
				RecordList2<NameValuePair4> parameters = new RecordList2<NameValuePair4>();
				parameters.Add(new NameValuePair4("list-type", "2"));
				if (hasPrefix)
				{
					parameters.Add(new NameValuePair4("prefix", prefix));
				}
				if (!StringUtil.vO(continuationToken))
				{
					parameters.Add(new NameValuePair4("continuation-token", continuationToken));
				}
				if (!recursive)
				{
					parameters.Add(new NameValuePair4("delimiter", "/"));
				}
				string url = RegionEndpoints.BuildEndpointUrl(this.region, bucketName, new byte[] { 198 }.g(317148754), ConnectionHelper.BuildEncodedQueryString(parameters, true));
				attributes.XP("url", url);
				attributes.XP("disablePageProvider", "true");
				if (this.authScheme == AuthScheme.Hmac)
				{
					attributes.XP("AccessKey", accessKey);
					attributes.XP("SecretKey", this.secretKey);
					attributes.XP("Region", this.region);
				}
				context.Rf(new ListObjectsOperation2(), attributes, listingHandler);
				continuationToken = listingHandler.GetNextToken();
			} while (!StringUtil.vO(continuationToken));

			return listingHandler.GetEntries();
		}

		public void Flush()
		{
			if (handler != null)
			{
				handler.AbortSession();
			}
			if (request != null)
			{
				request.Release();
			}
		}

		public bool Exists(RemoteItem item)
		{
			throw new ParseException("The 'DELETE' operation is not supported for this storage.");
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
			if (handler != null)
			{
				handler.CloseSession();
			}
			if (request != null)
			{
				request.Reset();
			}
		}
	}
}
