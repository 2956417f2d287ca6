/*
 * Holds the parts of one request: host, path, query, fragment and user info as text, plus a status
 * code and a content length, each with its own getter and setter.
 */
using System;
using System.IO;

using System.IO.Compression;

namespace Archiving
{
	internal sealed class RequestInfo : ICloneable
	{
		private TextBuffer	host = new TextBuffer();
		private TextBuffer	path = new TextBuffer();
		private TextBuffer	query = new TextBuffer();
		private TextBuffer	fragment = new TextBuffer();
		private TextBuffer	userInfo = new TextBuffer();
		private int		statusCode;
		private long contentLength;

		public RequestInfo()
		{
			
		}

		public string Host()
		{
			string result = host.y();
			return result;
		}

		public string Path()
		{
			string result = this.path.y();
			return result;
		}

		public string Query()
		{
			string result = this.query.y();
			return result;
		}

		public string Fragment()
		{
			string result = fragment.y();
			return result;
		}

		public string UserInfo()
		{
			string result = userInfo.y();
			return result;
		}

		public int StatusCode()
		{
			int result = statusCode;
			return result;
		}

		public long ContentLength()
		{
			long result = contentLength;
			return result;
		}

		public void SetHost(string value)
		{
			host.dRo(value);
		}

		public void SetPath(string value)
		{
			path.dRo(value);
		}

		public void SetQuery(string value)
		{
			query.dRo(value);
		}

		public void SetFragment(string value)
		{
			fragment.dRo(value);
		}

		public void SetUserInfo(string value)
		{
			userInfo.dRo(value);
		}

		public void SetStatusCode(int value)
		{
			statusCode = value;
		}

		public void SetContentLength(long value)
		{
			contentLength = value;
		}

		public object Clone()
		{
			// MemberwiseClone copies only the field references, so the clone shares all five
			// TextBuffers with the original, and a setter on either one changes the text both
			// return. The status code and the length are copied as values.
			object copy = this.MemberwiseClone();
 			return copy;
		}
	}
}
