/*
 * Static helpers that split connection URIs into named parts, adjust paths, turn exceptions into
 * Af errors with status codes, and build include and exclude filters for file listings. The
 * parsers are l for SFTP, q for FTP, f for WebHDFS and q(type, value) for everything else. They
 * prepare the value and pass its path to h, which writes "remotepath" and "remotefile" into the
 * caller's parts map. Any exception inside a parser is replaced by an Af whose message lists the
 * accepted formats. O splits a comma list with SplitFilters and turns date comparisons into typed
 * SIQ items.
 */
using System;
using static rxo220u.pO;


namespace rxo220u
{
	internal class Sen
	{
		private Sen() { }

		public static clp<string, string> l(string value)
		{
			clp<string, string> parts = new clp<string, string>();
			try
			{
				pf url = new pf(EncodeUrl(value));
				parts.HJ("host", url.C());
				if (url.f() != -1)
				{
					// The port is stored only when url.f() is not -1, as a decimal string.
					parts.HJ("port", string.Concat(url.f()));
				}
				h(YO(url.O()), parts);
			}
			catch (Exception)
			{
				throw new Af("", "The '" + value + "' connection string is invalid. The only supported format is: sftp://server:port/remotePath");
			}
			return parts;
		}

		public static clp<string, string> q(string value)
		{
			clp<string, string> parts = new clp<string, string>();
			try
			{
				pf url = new pf(EncodeUrl(value));
				// "secure" is "true" when url.T() starts with "ftps", ignoring case.
				parts.HJ("secure", url.T().ToLower().StartsWith("ftps") ? "true" : "false");
				parts.HJ("host", url.C());
				if (url.f() != -1)
				{
					parts.HJ("port", string.Concat(url.f()));
				}
				h(YO(url.O()), parts);
			}
			catch (Exception)
			{
				throw new Af("", "The '" + value + "' connection string is invalid. Possible formats are: ftp://server:port/path or ftps://server:port/path");
			}
			return parts;
		}

		public static string[] f(string value)
		{
			try
			{
				pf url = new pf(EncodeUrl(value));
				bool secure = url.T().ToLower().StartsWith("webhdfss");
				string host = url.C();
				string port = Wz(url.f());
				string hostAndPort = port.Equals("-1") ? host : host + ":" + port;
				string[] result = new string[2];
				string[] formatArgs = new string[2];
				formatArgs[0] = secure ? "s" : "";
				formatArgs[1] = hostAndPort;
				result[0] = rr("http{0}://{1}/webhdfs/v1", formatArgs);
				result[1] = url.O();
				string[] parts;
				return parts = result;
			}
			catch (Exception)
			{
				throw new Af("", "The '" + value + "' connection string is invalid. Possible formats are: webhdfs://server:port/path or webhdfss://server:port/path");
			}
		} // f

		/// <summary>
		/// Splits a path into folder ("remotepath", always ending in "/") and file ("remotefile").
		/// With no slash, a name with a dot counts as a file and one without as a folder. Otherwise
		/// the path is split after the last slash, so "dir/a.csv" and "dir/sub" both name a file,
		/// unless the path ends with "/" or only an earlier segment has a dot.
		/// </summary>
		public static void h(string path, clp<string, string> parts)
		{
			string baseUrl = null;
			if (path.ToLower().StartsWith("http://") || path.ToLower().StartsWith("https://"))
			{
				pB urlPattern = new pB("(.+:\\/\\/(?:\\w+\\.)+\\w+)\\/.*");
				baseUrl = urlPattern.T(path).m(1);
			}
			if (baseUrl != null)
			{
				parts.HJ("url", baseUrl);
				path = cuZ.l(path, baseUrl.Length + 1);
			}
			string folder = null;
			string file = null;
			int slashIndex = path.LastIndexOf("/");
			int dotIndex = path.LastIndexOf(".");
			if (slashIndex == -1)
			{
				if (dotIndex == -1)
				{
					folder = path + "/";
				}
				else
				{
					file = path;
				}
			}
			else if (dotIndex < slashIndex && (dotIndex >= 0 || path.EndsWith("/")))
			{
				folder = path.EndsWith("/") ? path : path + "/";
			}
			else
			{
				folder = cuZ.m(path, 0, slashIndex + 1);
				file = cuZ.l(path, slashIndex + 1);
			}
			if (folder != null)
			{
				parts.HJ("remotepath", fM(folder, "\\", "/"));
			}
			if (file != null)
			{
				parts.HJ("remotefile", file);
			}
		} // h

		/// <summary>
		/// Everything up to "://" is dropped. The first element fg returns for "?" goes to h. Later
		/// pairs from "&amp;" and "=" are stored under lowercased names with their values
		/// unchanged. Only SP_NATIVE_CONNECTION gets the "Documents" folder when fg returns
		/// nothing.
		/// </summary>
		public static clp<string, string> q(Sec type, string value)
		{
			clp<string, string> parts = new clp<string, string>();
			try
			{
				string path = value.Contains("://") ? cuZ.l(value, value.IndexOf("://") + 3) : value;
				string[] pathAndQuery = fg(path, true, "?");
				if (pathAndQuery.Length > 0)
				{
					h(pathAndQuery[0], parts);
				}
				else if (type == Sec.SP_NATIVE_CONNECTION)
				{
					parts.HJ("remotepath", "Documents");
				}
				if (pathAndQuery.Length > 1)
				{
					string[] parameters = fg(pathAndQuery[1], true, "&");
					foreach (string parameter in parameters)
					{
						string[] pair = bE(parameter, "=");
						parts.HJ(pair[0].ToLower(), pair[1]);
					}
				}
			}
			catch (Exception)
			{
				throw new Af("", "Invalid connection string. Possible formats are: gdrive://path or box://path or s3://path or sp://path");
			}
			return parts;
		}

		/// <summary>
		/// Converts "/" to "\" only when cuB.Y() is a backslash; otherwise the path comes back
		/// unchanged.
		/// </summary>
		public static string R(string path)
		{
			string result;
			if ("\\".Equals(cuB.Y()))
			{
				result = path.Replace("/", "\\");
			}
			else
			{
				result = path;
			}
			return result;
		}

		/// <summary>
		/// Throws for a path ending in "/" or cuB.Y(), so a folder-like path is refused where a
		/// file path is required.
		/// </summary>
		public static void O(string path)
		{
			if (path.EndsWith("/") || path.EndsWith(cuB.Y()))
			{
				throw new Af("500", "Invalid file path.");
			}
		} // O

		/// <summary>
		/// The checks run in order and the first fY hit wins. Messages showing 429, 502, 503, 504
		/// or 524 give a pp with that code, and anything else gives "500". Because pp is assigned
		/// to an Af variable, it derives from Af.
		/// </summary>
		public static Af w(Exception exception)
		{
			Af result;
			if (exception is Af)
			{
				result = (Af)exception;
			}
			else
			{
				string message = Fh(exception);
				if (fY(message, "HTTP protocol error. 429", true))
				{
					result = new pp("429", message);
				}
				else if (fY(message, "HTTP protocol error. 502", true))
				{
					result = new pp("502", message);
				}
				else if (fY(message, "HTTP protocol error. 503", true))
				{
					result = new pp("503", message);
				}
				else if (fY(message, "HTTP protocol error. 504", true))
				{
					result = new pp("504", message);
				}
				else if (fY(message, "HTTP protocol error. 524", true))
				{
					result = new pp("524", message);
				}
				else
				{
					result = new Af("500", message);
				}
			}
			return result;
		}

		public static bool j(int statusCode)
		{
			// Only 200, 202 and 204 count; 201 or 206 return false.
			return statusCode == 200 || statusCode == 202 || statusCode == 204;
		}

		public static void E(Ou logger, Exception exception)
		{
			if (logger != null)
			{
				logger.Wo(3, "[Storage]", Fh(exception));
			}
		}

		public static SIl K(Seh session)
		{
			// IncludeFiles falls back to "*" through Y, while ExcludeFiles has no fallback.
			JQl<SIQ> includes = O(session.Y("IncludeFiles", "*"), session.K());
			JQl<SIQ> excludes = O(session.K("ExcludeFiles"), session.K());
			SIl filter = new SIl(includes, excludes, true);
			return filter;
		}

		public static SIl h()
		{
			SIl filter = new SIl(null, null, false);
			return filter;
		}

		public static JQl<SIQ> O(string value, tB connection)
		{
			JQl<SIQ> result = new JQl<SIQ>();
			// A value rejected by YF gives an empty list. Only filters starting exactly with
			// "CreatedDate" or "ModifiedDate" are date filters; "modifieddate>x" stays a name
			// pattern.
			if (!YF(value))
			{
				JQl<string> filters = SplitFilters(value);
				cue<string> enumerator = filters.U();
				try
				{
					while (enumerator.MoveNext())
					{
						string filter = enumerator.Current;
						SIQ item = new SIQ();
						if (filter.StartsWith("CreatedDate") || filter.StartsWith("ModifiedDate"))
						{
							item.s = true;
							if (filter.StartsWith("CreatedDate"))
							{
								item.W = "CreatedDate";
							}
							else
							{
								item.W = "ModifiedDate";
							}
							try
							{
								// The filter is parsed as the WHERE clause of a query so its
								// operator and operand can be read. Only <, <=, > and >= are
								// allowed. Every error here, including the Af thrown below, leaves
								// wrapped in pS.
								JMV statement = JMV.R("SELECT * FROM [Table] WHERE " + filter);
								Jhf condition = (Jhf)statement.E().oZ();
								JXY op = condition.j();
								if (op != JXY.GREATERTHAN && op != JXY.GREATERTHANOREQUAL && op != JXY.LESSTHAN && op != JXY.LESSTHANOREQUAL)
								{
									throw new Af("", "The operator '" + IV.By(op) + "' for the '" + filter + "' date time filter is not supported.");
								}
								item.u = op;
								JhV operand = condition.K();
								if (operand is JnB)
								{
									// A function operand is evaluated now, with arguments
									// converted by Jtp.w, and only when HQ() is 5 or 6. A literal
									// operand is converted by AG.E instead.
									tI function = connection.Dt(statement.O()).HJ((JnB)operand);
									if (function.HQ() == 6 || function.HQ() == 5)
									{
										Jhp<JhV> arguments = ((JnB)operand).n();
										object[] values = new object[arguments.w()];
										int index = 0;
										while (index < arguments.w())
										{
											values[index] = Jtp.w(arguments.w(index).rH());
											index++;
										}
										item.p = function.Wk(null, values);
										result.Add(item);
									}
									else
									{
										throw new Af("", "The function '" + function.HP() + "' is not supported for filtering files.");
									}
								}
								else if (operand is JtX)
								{
									item.p = AG.E(operand.rH().f(null), false, true);
									result.Add(item);
								}
								else
								{
									throw new Af("", "The datetime filter '" + filter + "' is not supported.");
								}
							}
							catch (Exception ex)
							{
								throw new pS(ex);
							}
						}
						else
						{
							item.s = false;
							item.p = filter;
							result.Add(item);
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			JQl<SIQ> filterItems;
			return filterItems = result;
		}

		private static JQl<string> SplitFilters(string value)
		{
			JQl<string> result = new JQl<string>();
			if (value != null)
			{
				// The separator is appended so the final token is flushed inside the loop. Commas
				// inside parentheses stay in the token, and tokens of length 0 are dropped.
				char separator = ',';
				value += string.Concat(separator);
				value = YB(value);
				bool inParentheses = false;
				ckS current = new ckS();
				for (int index = 0; index < value.Length; index++)
				{
					char ch = value[index];
					if (ch == separator && !inParentheses)
					{
						if (current.Y() > 0)
						{
							result.Add(current.ToString());
						}
						current = new ckS();
					}
					else
					{
						current.Mg(ch);
						if (ch == '(')
						{
							inParentheses = true;
						}
						else if (ch == ')')
						{
							inParentheses = false;
						}
					}
				}
			}
			return result;
		} // SplitFilters

		private static string EncodeUrl(string value)
		{
			string result;
			if (YF(value))
			{
				result = "";
			}
			else
			{
				// Each listed character is replaced by the code at the same index, and all other
				// characters pass through. "%" is encoded too, so an already encoded "a%20b"
				// becomes "a%2520b".
				char[] unsafeChars = new []{ ' ', '<', '>', '%', '{', '}', '|', '\\', '^', '~', '‘' };
				string[] encodings = new []{ "%20", "%3C", "%3E", "%25", "%7B", "%7D", "%7C", "%5C", "%5E", "%7E", "%60" };
				ckS builder = new ckS();
				for (int index = 0; index < value.Length; index++)
				{
					char ch = value[index];
					int found = -1;
					for (int k = 0; k < unsafeChars.Length; k++)
					{
						if (ch == unsafeChars[k])
						{
							found = k;
							break;
						}
					}
					if (found >= 0)
					{
						builder.Mg(encodings[found]);
					}
					else
					{
						builder.Mg(ch);
					}
				}
				result = builder.ToString();
			}
			return result;
		} // EncodeUrl
	}
}
