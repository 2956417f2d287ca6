/*
 * Provides file operations over S3 resources addressed by URIs with the s3 or s3s scheme. Each
 * operation parses the path into an S3FileInfo (host, bucket, object path, and credentials from
 * the query string), then opens an S3Connection that builds one HttpWebRequest and issues GET,
 * HEAD, PUT or DELETE. Writing goes through S3FileStream, which opens a PUT request body and sends
 * the request only when the stream is disposed, so nothing is uploaded before Dispose. Every sent
 * request carries an HMAC-SHA1 Authorization header built from the method, content type, x-amz
 * headers and resource.
 */
using System;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace dzo150g
{
	// S3FileService implements methods to manage files on the S3 file system.

	internal sealed class Ean : dzo150g.EFg
	{
      
		/// <summary>
		/// A mode containing 'r' returns the body of a GET; any other mode returns an S3FileStream
		/// whose upload happens on Dispose.
		/// </summary>
		public Stream jV(string path, string mode, bool truncate) 
		{
			CheckMode(mode);
			S3FileInfo
				info = GetFileInfo(path);
			S3Connection
				connection;
			Stream
				stream;
			// 'f' is checked before 'r', so "rf" also attempts bucket creation; failures there are
			// swallowed by CreateBucket.
			if ((mode.IndexOf('f') >= 0))
			{
				CreateBucket(info.BucketInfo());
			}
			if ((mode.IndexOf('r') >= 0))
			{
				connection = new S3Connection (info);
				stream = connection.Get();
			}
			else
			{
				stream = new S3FileStream (info);
			}
			return (stream);
		}

		/// <summary>
		/// Appends 'w' before delegating, so the result is always a writing stream; a mode
		/// containing 'r' or '+' is rejected by CheckMode.
		/// </summary>
		public Stream jN(string path, string mode, bool truncate) 
		{
			Stream
				stream = jV (path, (mode + "w"), truncate);
			return (stream);
		}

		/// <summary>
		/// Streams a GET of the source into a PUT of the destination; the upload is sent when the
		/// output is disposed in the inner finally, and only then is the input closed.
		/// </summary>
		public void yu(string source, string destination) 
		{
			S3FileInfo
				sourceInfo = GetFileInfo(source);
			S3FileInfo
				destinationInfo = GetFileInfo(destination);
			S3Connection
				connection = new S3Connection (sourceInfo);
			Stream
				input = connection.Get();
			Stream
				output;
			byte[]
				buffer;
			int
				count;
			try 
			{
				output = new S3FileStream (destinationInfo);
				try 
				{
					buffer = new byte[4096];
					// Read returns 0 at end of stream, ending the loop; a 10000-byte object is
					// copied in reads of 4096, 4096 and 1808 bytes.
					for (;(count = input.Read(buffer, 0, buffer.Length)) > 0;)
					{
						output.Write(buffer, 0, count);
					}
				}
				finally 
				{
					if (output != null)
					{
						((IDisposable)(output)).Dispose();
					}
				}

			}
			finally 
			{
				if (input != null)
				{
					((IDisposable)(input)).Dispose();
				}
			}

		}

		/// <summary>
		/// Sends a DELETE for the object; an S3 error response surfaces as the Ein built by
		/// CreateError.
		/// </summary>
		public void Hy(string path) 
		{
			S3FileInfo
				info = GetFileInfo(path);
			S3Connection
				connection = new S3Connection (info);
			connection.Delete();
		}

		/// <summary>
		/// Sends an empty PUT with x-amz-acl set to public-read on the object's URI.
		/// </summary>
		public void Hb(string path) 
		{
			S3FileInfo
				info = GetFileInfo(path);
			S3Connection
				connection = new S3Connection (info);
			connection.PutPublicRead();
		}

		public string Hr(string path) 
		{
			Uri
				uri = new Uri(path);
			string
				name = Path.GetFileName(uri.AbsolutePath);
			return (name);
		}

		/// <summary>
		/// Reads Last-Modified from a HEAD response, converts it to local time and passes its ticks
		/// to EyH.A.
		/// </summary>
		public long Hm(string path) 
		{
			S3FileInfo
				info;
			S3Connection
				connection;
			HttpWebResponse
				response;
			long
				result;
			DateTime
				modified;
            info = GetFileInfo(path);
            connection = new S3Connection(info);
            response = connection.Head();
            modified = response.LastModified;
            modified = modified.ToLocalTime();
			result = (EyH.A(modified.Ticks));
			return (result);
		}

		/// <summary>
		/// Sends an empty PUT to the bucket root built by BucketInfo; every exception is swallowed,
		/// so an existing bucket or a refused request does not stop the caller.
		/// </summary>
		private void CreateBucket(S3FileInfo bucketInfo) 
		{
			try 
			{
				S3Connection
					connection = new S3Connection (bucketInfo);
				Stream
					body = connection.Put();
				body.Close();
				connection.Send();
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Maps s3 to http and s3s to https so HttpWebRequest can use the address; any other scheme
		/// is kept, and the query carrying the keys stays in place.
		/// </summary>
		private S3FileInfo GetFileInfo(string path) 
		{
			UriBuilder
				builder = new UriBuilder(path);
			S3FileInfo
				info;
			if (builder.Scheme == "s3")
			{
				builder.Scheme = Uri.UriSchemeHttp;
			}
			else
			{
				if (builder.Scheme == "s3s")
				{
					builder.Scheme = Uri.UriSchemeHttps;
				}
			}
			info = new S3FileInfo (builder.ToString());
			return (info);
		}

		/// <summary>
		/// Rejects a mode containing both 'r' and 'w', and any mode with '+'; 'f' and other letters
		/// pass.
		/// </summary>
		private void CheckMode(string mode) 
		{
			if (mode.IndexOf('r') >= 0 && mode.IndexOf('w') >= 0)
			{
				throw new Ein ("s3:FileService", "Opening a file in Read/Write mode is not supported");
			}
			if ((mode.IndexOf('+') >= 0))
			{
				throw new Ein ("s3:FileService", "Append mode not supported at this time");
			}
		}

		// FileInfo provides information for an S3 file resource
		internal sealed class S3FileInfo 
		{

			/// <summary>
			/// Host and port come from the address, the bucket and path from SetPath, and the keys
			/// from ParseQuery; construction throws Ein when SecretKey or AccessKey is missing.
			/// </summary>
			public S3FileInfo(string address) 
			{
				Uri
					uri = new Uri(address);
				this.host = uri.Host;
				this.port = uri.Port;
				this.SetPath(uri.AbsolutePath);
				this.ParseQuery(uri);
			}

			/// <summary>
			/// Empty instance that BucketInfo fills field by field.
			/// </summary>
			public S3FileInfo()
			{
				
			}

			public string GetBucket() 
			{
					string
						value = this.bucket;
				return (value);
			}

			public string GetSecretKey() 
			{
					string
						value = this.secretKey;
				return (value);
			}

			public string GetAccessKey() 
			{
					string
						value = this.accessKey;
				return (value);
			}

			public string GetPath() 
			{
					string
						value = this.path;
				return (value);
			}

			public string GetComp() 
			{
					string
						value = this.comp;
				return (value);
			}

			public string GetContentType() 
			{
					string
						value = this.contentType;
				return (value);
			}

			/// <summary>
			/// Only comp contributes to the request query; the credential and ContentType
			/// parameters parsed from the address are not put back on the URI.
			/// </summary>
			public string GetQuery() 
			{
				string
					query;
				if ((!String.IsNullOrEmpty(this.comp)))
				{
					query = "?comp=" + this.GetComp();
				}
				else
				{
					query = "";
				}
				return (query);
			}

			/// <summary>
			/// Copies host, port, bucket and keys and sets path to "/"; contentType is not copied,
			/// so the bucket PUT carries no content type.
			/// </summary>
			public S3FileInfo BucketInfo() 
			{
				S3FileInfo
					copy = new S3FileInfo();
				copy.bucket = this.bucket;
				copy.port = this.port;
				copy.secretKey = this.secretKey;
				copy.accessKey = this.GetAccessKey();
				copy.host = this.host;
				copy.path = "/";
				S3FileInfo
					result = copy;
				return (result);
			}

			public Uri ToUri() 
			{
				UriBuilder
					builder = new UriBuilder();
				builder.Host = this.host;
				builder.Port = this.port;
				builder.Path = this.path;
				builder.Query = this.GetQuery();
				Uri result = builder.Uri;
				return (result);
			}

			/// <summary>
			/// For virtual-host addresses the bucket comes from the host name; otherwise it is the
			/// first path segment, so "/mybucket/dir/a.txt" gives "mybucket" and "/mybucket" leaves
			/// it unset. The full path, bucket segment included, stays in path.
			/// </summary>
			private void SetPath(string absolutePath) 
			{
				this.virtualHost = this.ParseVirtualHost();
				this.path = absolutePath;
				int
					slash;
				if (!this.virtualHost)
				{
					if ((absolutePath.StartsWith("/")))
					{
						absolutePath = absolutePath.Substring(1);
					}
					slash = absolutePath.IndexOf('/');
					if ((slash > 0))
					{
						this.bucket = absolutePath.Substring(0, slash);
					}
				}
			}

			private bool ParseVirtualHost() 
			{
				string
					name;
				bool
					result;
				// A host such as "photos.s3.amazonaws.com" yields bucket "photos" by dropping the
				// 17-character suffix; the match ignores case.
				if ((this.host.EndsWith(".s3.amazonaws.com", StringComparison.CurrentCultureIgnoreCase)))
				{
					name = this.host.Substring(0, (this.host.Length - ".s3.amazonaws.com".Length));
					this.bucket = name;
					result = true;
				}
				else
				{
					result = false;
				}
				return (result);
			}

			private void ParseQuery(Uri uri) 
			{
				// Pairs are matched with i against ContentType, SharedKey or SecretKey, and
				// AccessKey, and M supplies the stored value; SharedKey and SecretKey fill the
				// same field, so the later pair wins.
				EyZ
					pairs = EvR.D(uri.Query, '&');
				foreach (EvR pair in pairs)
				{
					if (pair.i("ContentType"))
					{
						this.contentType = pair.M();
					}
					else
					{
						if (pair.i("SharedKey") || pair.i("SecretKey"))
						{
							this.secretKey = pair.M();
						}
						else
						{
							if (pair.i("AccessKey"))
							{
								this.accessKey = pair.M();
							}
						}
					}
				}

				if (String.IsNullOrEmpty(this.secretKey))
				{
					throw new Ein ("s3:FileService", "The AWS SecretKey is required on the query string");
				}
				if (String.IsNullOrEmpty(this.accessKey))
				{
					throw new Ein ("s3:FileService", "The AWS AccessKey is required on the query string");
				}
				if ((!String.IsNullOrEmpty(this.secretKey)))
				{
					// Spaces are replaced with '+', since form-style query encoding writes '+' as
					// a space; "ab cd" becomes "ab+cd".
					this.secretKey = this.secretKey.Replace(' ', '+');
				}
			}
			private string host;
			private int port;
			private string bucket;
			private string secretKey;
			private string accessKey;
			private string comp;
			private string contentType;
			/// <summary>
			/// True when the bucket was taken from the host name; set by SetPath.
			/// </summary>
			private bool virtualHost;
			private string path = "";
		}

		// Communicates with the S3 file service.
		private sealed class S3Connection 
		{

			/// <summary>
			/// The request is built once at construction, so an instance serves a single HTTP call.
			/// </summary>
			public S3Connection(S3FileInfo fileInfo) 
			{
				this.info = fileInfo;
				this.CreateRequest();
			}

			private void CreateRequest() 
			{
				this.request = ((HttpWebRequest)(System.Net.WebRequest.Create(this.info.ToUri())));
                // The timeout of 500000 ms applies to GetResponse and GetRequestStream.
                this.request.Timeout = 500000;
			}

			/// <summary>
			/// Returns the live response body; disposing it is left to the caller.
			/// </summary>
			public Stream Get() 
			{
				this.request.Method = "GET";
				this.Send();
				Stream
					stream = this.response.GetResponseStream();
				return (stream);
			}

			public HttpWebResponse Head() 
			{
				this.request.Method = "HEAD";
				this.Send();
				HttpWebResponse
					result = this.response;
				return (result);
			}

			/// <summary>
			/// Only opens the request body; the request is sent by a later Send after the body is
			/// closed, which S3FileStream.Dispose and CreateBucket both do.
			/// </summary>
			public Stream Put() 
			{
				this.request.Method = "PUT";
				if ((!String.IsNullOrEmpty(this.info.GetContentType())))
				{
					this.request.ContentType = this.info.GetContentType();
				}
				Stream
					stream = this.request.GetRequestStream();
				return (stream);
			}

			public void Delete() 
			{
				this.request.Method = "DELETE";
				this.Send();
			}

			public void PutPublicRead() 
			{
				this.request.Method = "PUT";
				this.request.Headers["x-amz-acl"] = "public-read";
				// A zero ContentLength lets the PUT be sent without writing a body.
				this.request.ContentLength = 0L;
				this.Send();
			}

			public void Send() 
			{
				// x-amz-date is set before Sign so it is included among the canonical x-amz
				// headers; a non-success status arrives as WebException and is converted by
				// CreateError.
				this.request.Headers["x-amz-date"] = System.DateTime.UtcNow.ToString("R");
				this.Sign();
				try 
				{
					this.response = ((HttpWebResponse)(this.request.GetResponse()));
				}
				catch (WebException ex)
				{
					throw CreateError(ex.Response);
				}

			}

			private void Sign() 
			{
				StringBuilder
					builder;
				if ((!String.IsNullOrEmpty(info.GetSecretKey())))
				{
					builder = new StringBuilder();
					// String to sign: method, empty Content-MD5 line, content type, empty Date
					// line (the date travels in x-amz-date), then x-amz headers and resource; a
					// GET of "/b/a.txt" without content type gives
					// "GET\n\n\n\nx-amz-date:<date>\n/b/a.txt".
					builder.Append(this.request.Method).Append('\n').Append('\n').Append(this.request.ContentType).Append('\n').Append('\n').Append(this.CanonicalizedAmzHeaders()).Append(this.CanonicalizedResource());
					this.request.Headers["Authorization"] = ("AWS " + info.GetAccessKey() + ":" + this.ComputeSignature(builder.ToString()));
				}
			}

			/// <summary>
			/// Collects header names that start with lower-case "x-amz-", sorts them, and writes
			/// each as lower-case name, colon, and value with leading spaces trimmed and line
			/// breaks turned into spaces, one header per line.
			/// </summary>
			private string CanonicalizedAmzHeaders() 
			{
				List<string>
					names = new List<string>();
				StringBuilder
					builder;
				int
					index;
				string
					value, result;
				
				foreach (string name in this.request.Headers.Keys)
				{
					if (name.StartsWith("x-amz-"))
					{
						names.Add(name);
					}
				}

				names.Sort();
				builder = new StringBuilder();
				for (index = 0;index < names.Count;index++)
				{
					value = (string)this.request.Headers[names[index]];
					builder.Append(names[index].ToLower()).Append(':');
					value = value.TrimStart();
					value = value.Replace("\r\n", " ");
					value = value.Replace("\r", " ");
					value = value.Replace("\n", " ");
					builder.Append(value).Append('\n');
				}

				result = builder.ToString();
				return (result);
			}

			private string CanonicalizedResource() 
			{
				// Virtual-host requests prefix the bucket, so host "b.s3.amazonaws.com" with path
				// "/a.txt" gives "/b/a.txt"; path-style requests use the path alone, which already
				// begins with the bucket.
				string
					resource = info.ToUri().Host.EndsWith(".s3.amazonaws.com", StringComparison.CurrentCultureIgnoreCase) ? "/" + info.GetBucket() : "";
				string
					path = (info.GetPath());
				string
					result;
				if ((!String.IsNullOrEmpty(path)))
				{
					if ((!path.StartsWith("/")))
					{
						resource = resource + '/';
					}
					resource = resource + path;
				}
				result = resource + info.GetQuery();
				return (result);
			}

			private string ComputeSignature(string data) 
			{
				Console.WriteLine(data);
				// HMAC-SHA1 over the UTF-8 string to sign, keyed with the UTF-8 secret, returned
				// as Base64.
				byte[]
					key = Encoding.UTF8.GetBytes(this.info.GetSecretKey());
				HMACSHA1
					hmac = new HMACSHA1(key);
				try 
				{
					byte[]
						bytes = Encoding.UTF8.GetBytes(data);
					return (System.Convert.ToBase64String(hmac.ComputeHash(bytes)));
				}
				finally 
				{
					if ((hmac != null))
					{
						((IDisposable)(hmac)).Dispose();
					}
				}


			}

			/// <summary>
			/// Reads the XML error body: after a Code element the reader moves to the Message
			/// sibling if it is not already on an element, and that text becomes message; a later
			/// Code overwrites earlier values, and missing elements leave both null.
			/// </summary>
			private Exception CreateError(WebResponse errorResponse) 
			{
				string
					code = null;
				string
					message = null;
				Stream
					input = errorResponse.GetResponseStream();
				XmlTextReader
					reader;
				Exception
					error;
				try 
				{
					reader = new XmlTextReader(input);
					reader.DtdProcessing = DtdProcessing.Ignore;
					reader.XmlResolver = null;
					try 
					{
						while (reader.Read())
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								switch (reader.LocalName)
								{
									case "code": 
									case "Code": 
										code = reader.ReadElementContentAsString();
										if ((reader.NodeType != XmlNodeType.Element))
										{
											reader.ReadToNextSibling("Message");
										}
										message = reader.ReadElementContentAsString();
										break;
								}
							}
						}
					}
					finally 
					{
						if ((reader != null))
						{
							((IDisposable)(reader)).Dispose();
						}
					}

				}
				finally 
				{
					if ((input != null))
					{
						((IDisposable)(input)).Dispose();
					}
				}

				// Code "NoSuchKey" and message "The specified key does not exist." give
				// "(NoSuchKey) The specified key does not exist."; with neither found the text is
				// "() ".
				error = new Ein ("s3:FileService", string.Format("({0}) {1}", code, message));
				return (error);
			}
			private HttpWebRequest request;
			private HttpWebResponse response;
			private S3FileInfo info;
		}


		// FileStream implements Stream to provide stream access to an S3 file resource.
		private sealed class S3FileStream : System.IO.Stream
		{

			public S3FileStream(S3FileInfo info) 
			{
				this.connection = new S3Connection (info);
				// The PUT body is opened immediately, so writes go straight into the request
				// stream.
				this.stream = this.connection.Put();
			}

			protected override void Dispose(bool disposing) 
			{
				if ((disposing && this.stream != null))
				{
					this.stream.Close();
					// Closing the body and then calling Send performs the upload; stream is set to
					// null so a second Dispose does nothing.
					this.connection.Send();
					this.stream = null;
				}
			}

			public override int EndRead(System.IAsyncResult asyncResult) 
			{
				int
					result = this.stream.EndRead(asyncResult);
				return (result);
			}

			public override void EndWrite(System.IAsyncResult asyncResult) 
			{
				this.stream.EndWrite(asyncResult);
			}

			public override void Flush() 
			{
				this.stream.Flush();
			}

			/// <summary>
			/// Reads, seeks and lengths all forward to the request body stream, so whether they
			/// work depends on that stream.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count) 
			{
				int
					result = this.stream.Read(buffer, offset, count);
				return (result);
			}

			public override int ReadByte() 
			{
				int
					result = this.stream.ReadByte();
				return (result);
			}

			public override long Seek(long offset, System.IO.SeekOrigin origin) 
			{
				long
					result = this.stream.Seek(offset, origin);
				return (result);
			}

			public override void SetLength(long value) 
			{
				this.stream.SetLength(value);
			}

			public override void Write(byte[] buffer, int offset, int count) 
			{
				this.stream.Write(buffer, offset, count);
			}

			public override void WriteByte(byte value) 
			{
				this.stream.WriteByte(value);
			}

			public override bool CanRead
			{
				get 
				{
					bool
						result = this.stream.CanRead;
					return (result);
				}
			}

			public override bool CanSeek
			{
				get 
				{
					bool
						result = this.stream.CanSeek;
					return (result);
				}
			}

			public override bool CanWrite
			{
				get 
				{
					bool
						result = this.stream.CanWrite;
					return (result);
				}
			}

			public override long Length
			{
				get 
				{
					long
						result = this.stream.Length;
					return (result);
				}
			}

			public override long Position
			{
				get 
				{
					long
						result = this.stream.Position;
					return (result);
				}
				set 
				{
					this.stream.Position = value;
				}
			}
			private S3Connection connection;
			private Stream stream;
		}
	}
}
