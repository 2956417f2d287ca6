/*
 * Builds a shared-key authorization value for requests to an account, and provides helpers for
 * paths and for adl, abfs and abfss URIs. e composes a canonical string from the verb, fixed
 * header slots, extra headers, the account and path, and the sorted query parameters. It then
 * hashes that string with the decoded key and returns "SharedKey account:signature". F builds the
 * date and version headers. The other helpers trim slashes, join paths, build the
 * dfs.core.windows.net endpoint and split a URI into its parts.
 */
using rxo200P;
using System;
using System.Security.Cryptography;

namespace rxo200P
{
	internal sealed class WTi
	{
		private static string GetStringToSign(string account, string url, string verb, string contentLength, string contentType, iPF headers)
		{
			// Only verb, content length and content type are filled; the other nine slots become
			// empty lines.
			string stringToSign = WTi.BuildStringToSign(account, url, verb, "", "", contentLength, "", contentType, "", "", "", "", "", "", headers);
			return stringToSign;
		}

		private static string BuildStringToSign(string account, string url, string verb, string contentEncoding, string contentLanguage, string contentLength, string contentMd5, string contentType, string date, string ifModifiedSince, string ifMatch, string ifNoneMatch, string ifUnmodifiedSince, string range, iPF headers)
		{
			iPT builder = new iPT();
			// Twelve lines, each ending in '\n', in this fixed order; a verb "GET" with everything
			// else empty gives "GET" followed by twelve newlines.
			WTi.AppendLine(builder, verb);
			WTi.AppendLine(builder, contentEncoding);
			WTi.AppendLine(builder, contentLanguage);
			WTi.AppendLine(builder, contentLength);
			WTi.AppendLine(builder, contentMd5);
			WTi.AppendLine(builder, contentType);
			WTi.AppendLine(builder, date);
			WTi.AppendLine(builder, ifModifiedSince);
			WTi.AppendLine(builder, ifMatch);
			WTi.AppendLine(builder, ifNoneMatch);
			WTi.AppendLine(builder, ifUnmodifiedSince);
			WTi.AppendLine(builder, range);
			bool flag = headers != null;
			if (flag)
			{
				// Each header is appended as "name:value\n", in the order LF.oj returns the names.
				string[] array = LF.oj(headers);
				string[] names = array;
				for (int index = 0; index < names.Length; index++)
				{
					string name = names[index];
					WTi.AppendHeader(builder, name, (string)headers.t(name));
				}
			}
			// A leading slash is dropped, so the resource reads "/account/path" with single
			// slashes; an empty path leaves just "/account".
			string path = new OZ(url).r();
			flag = (LF.Sk(path) || !path.StartsWith("/"));
			if (!flag)
			{
				path = iPV.V(path, 1);
			}
			builder.bz("/").bz(account);
			flag = !LF.Sk(path);
			if (flag)
			{
				builder.bz("/").bz(LF.Se(path));
			}
			iPk parameters = WTi.ParseQueryParameters(url);
			// Query parameters follow as "\nname:value" lines, already sorted by name, with no
			// trailing newline.
			foreach (ON parameter in parameters)
			{
				builder.bz('\n').bz(parameter.f).bz(':').bz(parameter.y);
			}
			string result = builder.ToString();
			return result;
		}

		public static string e(string key, string account, string url, string verb, string contentLength, string contentType, iPF headers)
		{
			string signature;
			try
			{
				string stringToSign = WTi.GetStringToSign(account, url, verb, contentLength, contentType, headers);
				igA hmac = new igA(LF.je(key));
				// The key is turned into bytes by LF.je before hashing; any failure in this block
				// comes back as HB wrapping the cause.
				signature = LF.SZ(hmac.ComputeHash(LF.ji(stringToSign)));
			}
			catch (Exception ex)
			{
				throw new HB("", LF.jQ(ex), ex);
			}
			string result = "SharedKey " + account + ":" + signature;
			return result;
		}

		public static iPF F()
		{
			// x-ms-date is the time text in the pattern shown, with " GMT" appended.
			string date = HT.e().Hv("ddd, dd MMM yyyy HH:mm:ss") + " GMT";
			iPF headers = new iPF();
			headers.t("x-ms-date", date);
			headers.t("x-ms-version", "2018-03-28");
			iPF result = headers;
			return result;
		}

		private static iPk ParseQueryParameters(string url)
		{
			iPk parameters = new iPk();
			bool flag = LF.Sk(url);
			iPk result;
			if (flag)
			{
				result = parameters;
			}
			else
			{
				// Only text after the first '?' is parsed. Pieces without '=' are skipped, and
				// names are lower-cased before LF.Sj, so "?Comp=list&flag" gives one pair whose
				// name is built from "comp".
				int queryStart = url.IndexOf('?');
				flag = (queryStart > -1);
				if (flag)
				{
					url = iPV.V(url, queryStart + 1);
					string[] pairs = LF.Pj(url, true, new char[]
					{
						'&'
					});
					for (int i = 0; i < pairs.Length; i++)
					{
						string pair = pairs[i];
						int separator = pair.IndexOf('=');
						flag = (separator > -1);
						if (flag)
						{
							string[] parts = LF.Pj(pair, true, new char[]
							{
								'='
							});
							parameters.Add(new ON(LF.Sj(parts[0].ToLower()), LF.Sj(parts[1])));
						}
					}
				}
				// Sorted by name through ParameterNameComparer, which compares with LF.Dm.
				LF.Dt(parameters, new WTi.ParameterNameComparer());
				result = parameters;
			}
			return result;
		}

		private static void AppendLine(iPT builder, string value)
		{
			builder.bz(value).bz('\n');
		}

		private static void AppendHeader(iPT builder, string name, string value)
		{
			builder.bz(name).bz(':').bz(value).bz('\n');
		}

		public static string l(string path)
		{
			// Strips one trailing '/' or '\\', so "dir/" becomes "dir".
			bool flag = path.EndsWith("/") || path.EndsWith("\\");
			string result;
			if (flag)
			{
				result = iPV.A(path, 0, path.Length - 1);
			}
			else
			{
				result = path;
			}
			return result;
		}

		public static string e(string basePath, string relativePath, bool leadingSlash)
		{
			string format = "{0}{1}{2}";
			string[] parts = new string[3];
			// Base "fs", relative "dir/a" and leadingSlash true give the parts "/fs", "/" and
			// "dir/a" before LF.De and LF.Se; an empty relative path or one that starts with "/"
			// gets no separator.
			parts[0] = ((leadingSlash && !basePath.StartsWith("/")) ? "/" : "") + basePath;
			parts[1] = (relativePath.StartsWith("/") || relativePath.Length == 0) ? "" : "/";
			parts[2] = relativePath;
			string result = LF.Se(LF.De(format, parts));
			return result;
		}

		public static string c(string uri, string account)
		{
			string format = "http{0}://{1}.dfs.core.windows.net/";
			string[] parts = new string[2];
			parts[0] = uri.StartsWith("abfss://") ? "s" : "";
			parts[1] = account;
			string text = LF.De(format, parts);
			return text;
		}

		private sealed class ParameterNameComparer : System.Collections.IComparer
		{
			public int Compare(object first, object second)
			{
				int result = LF.Dm(((ON)first).f, ((ON)second).f);
				return result;
			}
		}

		/// <summary>
		/// Holds the parts that r extracts; the constructor is private, so only r creates
		/// instances.
		/// </summary>
		public sealed class ds
		{
			public string P = "";

			public string o = "";

			public string Y = "";

			private ds()
			{
			}

			public static WTi.ds r(string uri)
			{
				string value = WTi.ds.l(uri);
				bool flag = !LF.Sk(value);
				if (!flag)
				{
					throw new OB("Please specify the filesystem for the URI (e.g. abfss://myfilesystem/myuri)");
				}
				WTi.ds location = new WTi.ds();
				int slash = value.IndexOf('/');
				OP pattern = new OP("(.+)@(.+)\\.dfs\\.core\\.windows\\.net(.*)");
				flag = pattern.k(value);
				if (flag)
				{
					Oj match = pattern.o(value);
					location.P = match.g(1);
					location.Y = match.g(2);
					location.o = match.g(3);
				}
				else
				{
					// Otherwise P takes the text up to the first slash, or all of it when there is
					// none, o takes what follows, and Y stays "". "fs/dir/a" gives P "fs" and o
					// "dir/a".
					location.P = iPV.A(value, 0, (slash > -1) ? slash : value.Length);
					flag = (slash > -1);
					if (flag)
					{
						location.o = iPV.V(value, slash + 1);
					}
				}
				WTi.ds result = location;
				return result;
			}

			public static string l(string uri)
			{
				string result;
				bool flag = !LF.Sk(uri);
				if (flag)
				{
					flag = uri.StartsWith("adl://");
					if (flag)
					{
						result = iPV.V(uri, "adl://".Length);
						return result;
					}
					flag = uri.StartsWith("abfs://");
					if (flag)
					{
						result = iPV.V(uri, "abfs://".Length);
						return result;
					}
					flag = uri.StartsWith("abfss://");
					if (flag)
					{
						result = iPV.V(uri, "abfss://".Length);
						return result;
					}
				}
				result = uri;
				return result;
			}
		}
	}
}
