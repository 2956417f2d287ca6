/*
 * Implements file operations on Azure Blob storage through signed REST calls: open, copy, delete,
 * container creation, file name and last-modified time. Each public method parses the path into a
 * BlobAddress, which takes the account, content type and required SharedKey from the URI. It then
 * builds a BlobRequest that wraps one HttpWebRequest, signs it with an HMAC-SHA256 SharedKey
 * Authorization header and sends it. Reads return the GET response stream directly. Writes go
 * through BlobWriteStream, whose PUT is only sent when the stream is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using dko150S;

namespace dko150S
{
	internal sealed class AzureBlobFileService : OQy
	{
		public global::System.IO.Stream Qw(string strPath, string strFlags, bool check)
		{
			ValidateFlags(strFlags);
			BlobAddress address = ParseAddress(strPath);
			if (strFlags.IndexOf('f') >= 0)
			{
				TryCreateContainer(address.GetParent());
			}
			Stream result;
			if (strFlags.IndexOf('r') >= 0)
			{
				BlobRequest request = new BlobRequest(address);
				result = request.OpenRead();
			}
			else
			{
				result = new BlobWriteStream(address);
			}
			return result;
		}

		/// <summary>
		/// Forces write mode by appending 'w', so flags that already contain 'r' fail validation in
		/// Qw.
		/// </summary>
		public global::System.IO.Stream Qe(string strPath, string strFlags, bool check)
		{
			return Qw(strPath, strFlags + "w", check);
		}

		/// <summary>
		/// Copies a blob by streaming a GET response into a new write stream in 4096-byte chunks.
		/// Disposing the write stream is what sends the PUT, so it is disposed only after the read
		/// loop finishes. If reading or writing throws, the upload is never sent, and the exception
		/// propagates after the source stream is closed.
		/// </summary>
		public void Su(string strSrc, string strDest)
		{
			BlobAddress address = ParseAddress(strSrc);
			BlobAddress address2 = ParseAddress(strDest);
			BlobRequest request = new BlobRequest(address);
			global::System.IO.Stream stream = request.OpenRead();
			try
			{
				global::System.IO.Stream stream2 = new BlobWriteStream(address2);
				bool copied = false;
				try
				{
					byte[] array = new byte[4096];
					for (int count = stream.Read(array, 0, array.Length); count > 0; count = stream.Read(array, 0, array.Length))
					{
						stream2.Write(array, 0, count);
					}
					copied = true;
				}
				finally
				{
					if (stream2 != null && copied)
					{
						((global::System.IDisposable)stream2).Dispose();
					}
				}
			}
			finally
			{
				if (stream != null)
				{
					((global::System.IDisposable)stream).Dispose();
				}
			}
		}

		public void mz(string strPath)
		{
			BlobAddress address = ParseAddress(strPath);
			BlobRequest request = new BlobRequest(address);
			request.Delete();
		}

		/// <summary>
		/// Sends the container PUT with the public-access header; unlike the 'f' flag in Qw, a
		/// failure here reaches the caller.
		/// </summary>
		public void wk(string strPath)
		{
			BlobAddress address = ParseAddress(strPath);
			BlobRequest request = new BlobRequest(address);
			request.CreateContainer();
		}

		public string wQ(string strPath)
		{
			global::System.Uri uri = new global::System.Uri(strPath);
			return global::System.IO.Path.GetFileName(uri.AbsolutePath);
		}

		/// <summary>
		/// Reads Last-Modified with a HEAD request, converts it to local time and passes its ticks
		/// to Oml.b; the response is disposed before the value is used.
		/// </summary>
		public long wS(string path)
		{
			BlobAddress address = ParseAddress(path);
			BlobRequest request = new BlobRequest(address);
			global::System.DateTime time;
			using (global::System.Net.HttpWebResponse httpWebResponse = request.GetProperties())
			{
				time = httpWebResponse.LastModified.ToLocalTime();
			}
			return Oml.b(time.Ticks);
		}

		/// <summary>
		/// Ignores every exception, so Qw goes on to the read or write even when the container PUT
		/// fails.
		/// </summary>
		private void TryCreateContainer(BlobAddress blob)
		{
			try
			{
				new BlobRequest(blob).CreateContainer();
			}
			catch (global::System.Exception)
			{
			}
		}

		/// <summary>
		/// Maps the mscs scheme to http and mscss to https, keeping any other scheme as given. The
		/// query is carried through, so the SharedKey parameter reaches BlobAddress.
		/// </summary>
		private BlobAddress ParseAddress(string strPath)
		{
			global::System.UriBuilder uriBuilder = new global::System.UriBuilder(strPath);
			if (uriBuilder.Scheme == "mscs")
			{
				uriBuilder.Scheme = global::System.Uri.UriSchemeHttp;
			}
			else if (uriBuilder.Scheme == "mscss")
			{
				uriBuilder.Scheme = global::System.Uri.UriSchemeHttps;
			}
			return new BlobAddress(uriBuilder.ToString());
		}

		private void ValidateFlags(string strFlags)
		{
			if (strFlags.IndexOf('r') >= 0 && strFlags.IndexOf('w') >= 0)
			{
				throw new Ovu("mscs:FileService", "Opening a file in Read/Write mode is not supported.");
			}
			if (strFlags.IndexOf('+') >= 0)
			{
				throw new Ovu("mscs:FileService", "Append mode is not supported at this time.");
			}
		}

		/// <summary>
		/// Parsed blob URI: the request target (scheme, host, port, path), the account used in
		/// signatures, and values read from the query string.
		/// </summary>
		internal sealed class BlobAddress
		{
			private string scheme;

			private string host;

			private int port;

			private string path = "";

			private string account;

			private string sharedKey;

			private string component;

			private string contentType;

			/// <summary>
			/// True when the account came from the host name; the path is then kept whole and no
			/// account is taken from it.
			/// </summary>
			private bool isHostedAccount;

			public string GetAccount()
			{
				return account;
			}

			public string GetSharedKey()
			{
				return sharedKey;
			}

			public string GetPath()
			{
				return path;
			}

			public string GetComponent()
			{
				return component;
			}

			public string GetContentType()
			{
				return contentType;
			}

			/// <summary>
			/// Supplies the comp parameter both to the request URL and to the signed canonical
			/// resource, so the two stay identical; returns empty when no component is set.
			/// </summary>
			public string GetQuery()
			{
				if (!string.IsNullOrEmpty(component))
				{
					return "?comp=" + GetComponent();
				}
				return "";
			}

			public BlobAddress()
			{
			}

			public BlobAddress(string uri)
			{
				global::System.Uri uri2 = new global::System.Uri(uri);
				scheme = uri2.Scheme;
				host = uri2.Host;
				port = uri2.Port;
				ParsePath(uri2.AbsolutePath);
				ParseQuery(uri2);
			}

			/// <summary>
			/// Cuts the path at its last '/', so /acct/cont/a.txt becomes /acct/cont. Content type
			/// and component are not copied, so the parent request carries neither. A path with no
			/// '/' after its first character becomes empty.
			/// </summary>
			public BlobAddress GetParent()
			{
				BlobAddress obj = new BlobAddress
				{
					account = account,
					scheme = scheme,
					port = port,
					sharedKey = sharedKey,
					host = host
				};
				int num = path.LastIndexOf('/');
				if (num > 0)
				{
					obj.path = path.Substring(0, num);
				}
				else
				{
					obj.path = "";
				}
				return obj;
			}

			/// <summary>
			/// The rebuilt query holds only the comp parameter, so the SharedKey and ContentType
			/// from the input query are not sent in the URL.
			/// </summary>
			public global::System.Uri ToUri()
			{
				return new UriBuilder
				{
					Scheme = scheme,
					Host = host,
					Port = port,
					Path = path,
					Query = GetQuery()
				}.Uri;
			}

			/// <summary>
			/// Keeps the full absolute path for requests either way. Without a host-style account,
			/// the first path segment is the account: /acct/cont/a.txt gives acct. A path of just
			/// /acct leaves the account null, because no second '/' follows.
			/// </summary>
			private void ParsePath(string absolutePath)
			{
				isHostedAccount = ParseAccountFromHost();
				path = absolutePath;
				if (isHostedAccount)
				{
					return;
				}
				if (absolutePath.StartsWith("/"))
				{
					absolutePath = absolutePath.Substring(1);
				}
				int num = absolutePath.IndexOf('/');
				if (num > 0)
				{
					account = absolutePath.Substring(0, num);
				}
			}

			private bool ParseAccountFromHost()
			{
				// Case-insensitive match: acct.blob.core.windows.net leaves acct.blob, and the
				// text before its first dot, acct, becomes the account. A host with no dot before
				// the suffix returns false.
				if (host.EndsWith(".core.windows.net", global::System.StringComparison.CurrentCultureIgnoreCase))
				{
					string text = host.Substring(0, host.Length - ".core.windows.net".Length);
					int num = text.IndexOf('.');
					if (num > 0)
					{
						account = text.Substring(0, num);
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Reads ContentType and SharedKey from the query string. A missing or empty SharedKey
			/// throws, so every BlobAddress built from a URI has a key to sign with.
			/// </summary>
			private void ParseQuery(global::System.Uri uri)
			{
				Oms oms = OQg.h(uri.Query, '&');
				foreach (OQg item in oms)
				{
					if (item.c("ContentType"))
					{
						contentType = item.d();
					}
					else if (item.c("SharedKey"))
					{
						sharedKey = item.d();
					}
				}
				if (!string.IsNullOrEmpty(sharedKey))
				{
					// A '+' in a Base64 key reads as a space after form-style decoding; restoring
					// it lets Convert.FromBase64String decode the key correctly.
					sharedKey = sharedKey.Replace(' ', '+');
					return;
				}
				throw new Ovu("mscs:FileService", "The Azure SharedKey is required on the query string");
			}
		}

		/// <summary>
		/// Wraps one HttpWebRequest for one operation. The verb methods set the method and headers,
		/// then Send stamps the date, signs and fetches the response. An HttpWebRequest cannot be
		/// sent twice, so each operation creates a new BlobRequest.
		/// </summary>
		private sealed class BlobRequest
		{
			private HttpWebRequest request;

			private HttpWebResponse response;

			private BlobAddress address;

			public BlobRequest(BlobAddress strUri)
			{
				address = strUri;
				CreateRequest();
			}

			private void CreateRequest()
			{
				request = (HttpWebRequest)WebRequest.Create(address.ToUri());
				// Timeout is in milliseconds, so 500000 allows 500 seconds.
				request.Timeout = 500000;
			}

			public Stream OpenRead()
			{
				request.Method = "GET";
				Send();
				return response.GetResponseStream();
			}

			/// <summary>
			/// Only prepares the PUT and returns the request body stream; nothing is sent until
			/// Send runs, which BlobWriteStream does on dispose.
			/// </summary>
			public Stream OpenWrite()
			{
				request.Method = "PUT";
				if (!string.IsNullOrEmpty(address.GetContentType()))
				{
					request.ContentType = address.GetContentType();
				}
				return request.GetRequestStream();
			}

			/// <summary>
			/// The response stays open; the caller owns and disposes it.
			/// </summary>
			public HttpWebResponse GetProperties()
			{
				request.Method = "HEAD";
				Send();
				return response;
			}

			public void Delete()
			{
				request.Method = "DELETE";
				Send();
			}

			public void CreateContainer()
			{
				request.Method = "PUT";
				request.Headers["x-ms-prop-publicaccess"] = "true";
				request.ContentLength = 0L;
				Send();
			}

			/// <summary>
			/// x-ms-date is set before signing because it is part of the signed string. GET and
			/// HEAD responses stay open for the caller, while others are closed at once. A
			/// WebException that carries a response becomes the error parsed from the service XML.
			/// One without a response, such as a connection failure, is rethrown unchanged.
			/// </summary>
			public void Send()
			{
				request.Headers["x-ms-date"] = DateTime.UtcNow.ToString("R");
				Sign();
				try
				{
					response = (HttpWebResponse)request.GetResponse();
					if (request.Method != "GET" && request.Method != "HEAD")
					{
						response.Close();
					}
				}
				catch (WebException ex)
				{
					if (ex.Response == null)
					{
						throw;
					}
					throw CreateError(ex.Response);
				}
			}

			private void Sign()
			{
				// The string to sign is the method, an empty line, the content type, an empty
				// line, the canonical headers and the canonical resource. Deleting /cont/a.txt on
				// acct.blob.core.windows.net signs
				// "DELETE\n\n\n\nx-ms-date:<date>\n/acct/cont/a.txt".
				if (!string.IsNullOrEmpty(address.GetSharedKey()))
				{
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append(request.Method).Append('\n').Append('\n')
						.Append(request.ContentType)
						.Append('\n')
						.Append('\n')
						.Append(GetCanonicalHeaders())
						.Append(GetCanonicalResource());
					request.Headers["Authorization"] = "SharedKey " + address.GetAccount() + ":" + ComputeSignature(stringBuilder.ToString());
				}
			}

			/// <summary>
			/// Takes headers whose names start with x-ms- (case-sensitive) and sorts them. Each is
			/// written as lower-case name, colon and value, followed by '\n'. For CreateContainer
			/// this gives the x-ms-date line, then x-ms-prop-publicaccess:true.
			/// </summary>
			private string GetCanonicalHeaders()
			{
				List<string> headerNames = new List<string>();
				foreach (string key in request.Headers.Keys)
				{
					if (key.StartsWith("x-ms-"))
					{
						headerNames.Add(key);
					}
				}
				headerNames.Sort();
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < headerNames.Count; i++)
				{
					string text = request.Headers[headerNames[i]];
					stringBuilder.Append(headerNames[i].ToLower()).Append(':');
					// An empty character array makes TrimStart remove leading whitespace.
					text = text.TrimStart(new char[0]);
					text = text.Replace("\r\n", " ");
					text = text.Replace("\r", " ");
					text = text.Replace("\n", " ");
					stringBuilder.Append(text).Append('\n');
				}
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Joins '/' and the account with the request path, then adds the comp query. A
			/// path-style address already starts with the account, so /acct/cont/a.txt signs as
			/// /acct/acct/cont/a.txt; a host-style address signs as /acct/cont/a.txt.
			/// </summary>
			private string GetCanonicalResource()
			{
				string text = "/" + address.GetAccount();
				string text2 = address.GetPath();
				if (!string.IsNullOrEmpty(text2))
				{
					if (text2.StartsWith("/"))
					{
						text += text2;
					}
					else
					{
						text = text + '/' + text2;
					}
				}
				return text + address.GetQuery();
			}

			private string ComputeSignature(string strToSign)
			{
				// The Base64-decoded SharedKey is the HMAC key, and the hash of the UTF-8 bytes is
				// returned as Base64; a key that is not valid Base64 throws FormatException here.
				byte[] key = Convert.FromBase64String(address.GetSharedKey());
				HMACSHA256 hMACSHA = new HMACSHA256(key);
				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(strToSign);
					return Convert.ToBase64String(hMACSHA.ComputeHash(bytes));
				}
				finally
				{
					if (hMACSHA != null)
					{
						((System.IDisposable)hMACSHA).Dispose();
					}
				}
			}

			/// <summary>
			/// Reads the XML error body with DTDs ignored and no resolver. A Code or code element
			/// gives the code text. If the reader is not already on an element afterwards, it moves
			/// to the next Message sibling, whose text becomes the message. The result reads
			/// "(code) message", and a body with neither gives "() ".
			/// </summary>
			private global::System.Exception CreateError(WebResponse errorResponse)
			{
				string text = null;
				string text2 = null;
				Stream stream = errorResponse.GetResponseStream();
				try
				{
					XmlTextReader xmlReader = new XmlTextReader(stream);
					xmlReader.DtdProcessing = DtdProcessing.Ignore;
					xmlReader.XmlResolver = null;
					try
					{
						while (xmlReader.Read())
						{
							if (xmlReader.NodeType != XmlNodeType.Element)
							{
								continue;
							}
							string localName = xmlReader.LocalName;
							if (localName == null)
							{
								continue;
							}
							switch (localName)
							{
								case "code":
								case "Code":
								{
									text = xmlReader.ReadElementContentAsString();
									if (xmlReader.NodeType != XmlNodeType.Element)
									{
										xmlReader.ReadToNextSibling("Message");
									}
									text2 = xmlReader.ReadElementContentAsString();
									break;
								}
							}
						}
					}
					finally
					{
						if (xmlReader != null)
						{
							((System.IDisposable)xmlReader).Dispose();
						}
					}
				}
				finally
				{
					if (stream != null)
					{
						((System.IDisposable)stream).Dispose();
					}
				}
				return new Ovu("rd:FileService", string.Format("({0}) {1}", text, text2));
			}
		}

		/// <summary>
		/// Write stream for a PUT: bytes go straight into the request body, and disposing closes
		/// the body and sends the request. That is when the blob is stored or the service error is
		/// thrown.
		/// </summary>
		private sealed class BlobWriteStream : Stream
		{
			private BlobRequest request;

			private Stream inner;

			public BlobWriteStream(BlobAddress blob)
			{
				request = new BlobRequest(blob);
				inner = request.OpenWrite();
			}

			protected override void Dispose(bool disposing)
			{
				// Once the send succeeds, inner is null, so later Dispose calls do nothing.
				if (disposing && inner != null)
				{
					inner.Close();
					request.Send();
					inner = null;
				}
			}

			public override int EndRead(global::System.IAsyncResult asyncResult)
			{
				return inner.EndRead(asyncResult);
			}

			public override void EndWrite(global::System.IAsyncResult asyncResult)
			{
				inner.EndWrite(asyncResult);
			}

			public override void Flush()
			{
				inner.Flush();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				return inner.Read(buffer, offset, count);
			}

			public override int ReadByte()
			{
				return inner.ReadByte();
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				return inner.Seek(offset, origin);
			}

			public override void SetLength(long value)
			{
				inner.SetLength(value);
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				inner.Write(buffer, offset, count);
			}

			public override void WriteByte(byte value)
			{
				inner.WriteByte(value);
			}

			public override bool CanRead => inner.CanRead;

			public override bool CanSeek => inner.CanSeek;

			public override bool CanWrite => inner.CanWrite;

			public override long Length => inner.Length;

			public override long Position
			{
				get
				{
					return inner.Position;
				}
				set
				{
					inner.Position = value;
				}
			}
		}
	}
}
