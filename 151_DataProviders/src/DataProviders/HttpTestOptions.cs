/*
 * Holds the comparison switches and file settings for one HTTP test. Parse builds it from a test
 * file path, a test name and a comma-separated flag string, and detects the file's line ending.
 * ToString turns the switches back into a comma-separated summary.
 */
using System;
using lk1501j;
using DataProviders.h;
using DataProviders.pQ;

namespace DataProviders
{
	internal class HttpTestOptions
	{
		public bool StatusCode;

		public bool ResponseHeaders;

		public bool RequestHeaders;

		public bool ResponseLines;

		public bool RequestLines;

		public bool ValidateUrl;

		public bool ValidateHttpMethod;

		public bool CaseInsensitive;

		public bool IgnoreOrder;

		public bool ValidateRequestHeaders;

		public bool EncodeRequest;

		public bool EncodeResponse;

		public bool RessetConnection;

		public bool Interrupted;

		public string SkipHeaders;

		public string SkipURLParameters;

		public string SkipRequestElements;

		public string LineSeparator;

		public string HttpTestFile;

		public string TestName;

		public string ReplayFile;

		public string ReplayDirectory;

		public string ExpectedOutput;

		public bool? HasSkipFlag = null;

		public bool? HasStrictFlag = null;

		public ContentSource ExpectedHeaders = new ContentSource();

		/// <summary>
		/// A missing file leaves content null and the separator at CRLF. The separator becomes LF
		/// only when the file contains LF but no CRLF, so a file that mixes both stays at CRLF.
		/// </summary>
		public static HttpTestOptions Parse(string path, string testName, string flags)
		{
			string content = null;
			HttpTestOptions result = new HttpTestOptions();
			bool exists = new FileProbe(path).O();
			if (exists)
			{
				content = KeywordValidator.G(path, "utf-8");
			}
			result.LineSeparator = "\r\n";
			if (exists)
			{
				if (!content.Contains("\r\n"))
				{
					if (content.Contains("\n"))
					{
						result.LineSeparator = "\n";
					}
				}
			}
			result.HttpTestFile = path;
			result.TestName = testName;
			// When KeywordValidator.uh(flags) is true, only RequestLines and ResponseLines are
			// enabled and no other flag is read.
			if (KeywordValidator.uh(flags))
			{
				result.RequestLines = true;
				result.ResponseLines = true;
				return result;
			}
			string[] array = KeywordValidator.Yx(flags, ",");
			// Each entry is matched through KeywordValidator.QO against the known names, and the
			// first match wins. Unknown entries are ignored, and a repeated entry just sets the
			// same field again.
			foreach (string option in array)
			{
				if (KeywordValidator.QO(option, "StatusCode"))
				{
					result.StatusCode = true;
				}
				else if (KeywordValidator.QO(option, "RequestHeaders"))
				{
					result.RequestHeaders = true;
				}
				else if (KeywordValidator.QO(option, "ResponseHeaders"))
				{
					result.ResponseHeaders = true;
				}
				else if (KeywordValidator.QO(option, "RequestLines"))
				{
					result.RequestLines = true;
				}
				else if (KeywordValidator.QO(option, "ResponseLines"))
				{
					result.ResponseLines = true;
				}
				else if (KeywordValidator.QO(option, "ValidateUrl"))
				{
					result.ValidateUrl = true;
				}
				else if (KeywordValidator.QO(option, "ValidateHttpMethod"))
				{
					result.ValidateHttpMethod = true;
				}
				else if (KeywordValidator.QO(option, "ValidateRequestHeaders"))
				{
					result.ValidateRequestHeaders = true;
				}
				else if (KeywordValidator.QO(option, "IgnoreOrder"))
				{
					result.IgnoreOrder = true;
				}
				else if (KeywordValidator.QO(option, "CaseInsensitive"))
				{
					result.CaseInsensitive = true;
				}
				else if (KeywordValidator.QO(option, "EncodeRequest"))
				{
					result.EncodeRequest = true;
				}
				else if (KeywordValidator.QO(option, "EncodeResponse"))
				{
					result.EncodeResponse = true;
				}
				else if (KeywordValidator.QO(option, "RessetConnection"))
				{
					result.RessetConnection = true;
				}
				else if (KeywordValidator.QO(option, "Interrupted"))
				{
					result.Interrupted = true;
				}
				else if (KeywordValidator.LF(option, "SkipURLParameters=", true))
				{
					result.SkipURLParameters = SqlFormatter.U(option, 18);
				}
				else if (KeywordValidator.LF(option, "SkipRequestElements=", true))
				{
					result.SkipRequestElements = SqlFormatter.U(option, 20);
				}
				else if (KeywordValidator.LF(option, "SkipHeaders=", true))
				{
					result.SkipHeaders = SqlFormatter.U(option, 12);
				}
			}
			return result;
		}

		/// <summary>
		/// Lists the set switches in a fixed order that differs slightly from Parse, then the
		/// non-blank string settings as name=value. For example, StatusCode and IgnoreOrder read
		/// from a CRLF file give "StatusCode,IgnoreOrder,LineSeparator=\r\n,HttpTestFile=...", with
		/// the separator characters embedded.
		/// </summary>
		public override string ToString()
		{
			SqlStringBuilder builder = new SqlStringBuilder();
			if (StatusCode)
			{
				builder.SL("StatusCode");
			}
			if (RequestHeaders)
			{
				AppendSeparator(builder);
				builder.SL("RequestHeaders");
			}
			if (ResponseHeaders)
			{
				AppendSeparator(builder);
				builder.SL("ResponseHeaders");
			}
			if (RequestLines)
			{
				AppendSeparator(builder);
				builder.SL("RequestLines");
			}
			if (ResponseLines)
			{
				AppendSeparator(builder);
				builder.SL("ResponseLines");
			}
			if (ValidateUrl)
			{
				AppendSeparator(builder);
				builder.SL("ValidateUrl");
			}
			if (ValidateHttpMethod)
			{
				AppendSeparator(builder);
				builder.SL("ValidateHttpMethod");
			}
			if (IgnoreOrder)
			{
				AppendSeparator(builder);
				builder.SL("IgnoreOrder");
			}
			if (ValidateRequestHeaders)
			{
				AppendSeparator(builder);
				builder.SL("ValidateRequestHeaders");
			}
			if (CaseInsensitive)
			{
				AppendSeparator(builder);
				builder.SL("CaseInsensitive");
			}
			if (EncodeRequest)
			{
				AppendSeparator(builder);
				builder.SL("EncodeRequest");
			}
			if (EncodeResponse)
			{
				AppendSeparator(builder);
				builder.SL("EncodeResponse");
			}
			if (RessetConnection)
			{
				AppendSeparator(builder);
				builder.SL("RessetConnection");
			}
			if (Interrupted)
			{
				AppendSeparator(builder);
				builder.SL("Interrupted");
			}
			if (!KeywordValidator.uh(LineSeparator))
			{
				AppendSeparator(builder);
				builder.SL("LineSeparator=").SL(LineSeparator);
			}
			if (!KeywordValidator.uh(HttpTestFile))
			{
				AppendSeparator(builder);
				builder.SL("HttpTestFile=").SL(HttpTestFile);
			}
			if (!KeywordValidator.uh(SkipHeaders))
			{
				AppendSeparator(builder);
				builder.SL("SkipHeaders=").SL(SkipHeaders);
			}
			if (!KeywordValidator.uh(SkipURLParameters))
			{
				AppendSeparator(builder);
				builder.SL("SkipURLParameters=").SL(SkipURLParameters);
			}
			if (!KeywordValidator.uh(SkipRequestElements))
			{
				AppendSeparator(builder);
				builder.SL("SkipRequestElements=").SL(SkipRequestElements);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Adds a comma only once the builder already holds text, so the first entry has no leading
		/// comma.
		/// </summary>
		private void AppendSeparator(SqlStringBuilder builder)
		{
			if (builder.O() > 0)
			{
				builder.SL(",");
			}
		}
	}
}
