/*
 * Holds the properties of one stored object: content type, encoding, language, cache control,
 * disposition, ETag, location and expiry as text, plus a content length and the active and enabled
 * flags. The constructor runs Reset to put every value at its default, and Reset can be called
 * again to reuse the same instance. Clone gives the copy its own TextBuffers through CopyBuffer,
 * so the two objects can be changed independently.
 */
using System;

using System.IO.Compression;

namespace Archiving
{
	internal sealed class ObjectInfo : ICloneable
	{
		private TextBuffer	contentType = new TextBuffer();
		private TextBuffer	contentEncoding = new TextBuffer();
		private TextBuffer	contentLanguage = new TextBuffer();
		private TextBuffer	cacheControl = new TextBuffer();
		private TextBuffer	contentDisposition = new TextBuffer();
		private TextBuffer	eTag = new TextBuffer();
		private TextBuffer	location = new TextBuffer();
		private TextBuffer	expires = new TextBuffer();
		/// <summary>
		/// After each Reset, active starts false and enabled starts true; their setters change them
		/// independently.
		/// </summary>
		private bool		active;
		private bool		enabled;
		private long	contentLength;

		public ObjectInfo()
		{
			this.Reset();
		}

		public void Reset()
		{
			// Each TextBuffer gets D() in place rather than being replaced, so the same buffer
			// objects stay in use across resets.
			active = false;
			enabled = true;
			contentLength = 0;
			contentType.D();
			contentEncoding.D();
			contentLanguage.D();
			cacheControl.D();
			contentDisposition.D();
			eTag.D();
			location.D();
			expires.D();
		}

		public bool IsActive()
		{
			bool result = active;
			return result;
		}
			
		public void SetActive(bool value)
		{
			active = value;
		}

		public string ContentType()
		{
			string result = contentType.y();
			return result;
		}
			
		public void SetContentType(string value)
		{
			contentType.dRo(value);
		}

		public string ContentEncoding()
		{
			string result = contentEncoding.y();
			return result;
		}
			
		public void SetContentEncoding(string value)
		{
			contentEncoding.dRo(value);
		}

		public bool IsEnabled()
		{
			bool result = enabled;
			return result;
		}
			
		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		public string ContentLanguage()
		{
			string result = contentLanguage.y();
			return result;
		}
			
		public void SetContentLanguage(string value)
		{
			contentLanguage.dRo(value);
		}

		public string CacheControl()
		{
			string result = cacheControl.y();
			return result;
		}
			
		public void SetCacheControl(string value)
		{
			cacheControl.dRo(value);
		}

		public string ContentDisposition()
		{
			string result = contentDisposition.y();
			return result;
		}
			
		public void SetContentDisposition(string value)
		{
			contentDisposition.dRo(value);
		}

		public long ContentLength()
		{
			long result = contentLength;
			return result;
		}
			
		/// <summary>
		/// Any long is stored as given, including negative values; Reset sets it back to 0.
		/// </summary>
		public void SetContentLength(long value)
		{
			contentLength = value;
		}

		public string ETag()
		{
			string result = this.eTag.y();
			return result;
		}
			
		public void SetETag(string value)
		{
			this.eTag.dRo(value);
		}

		public string Location()
		{
			string result = location.y();
			return result;
		}
			
		public void SetLocation(string value)
		{
			location.dRo(value);
		}

		public string Expires()
		{
			string result = expires.y();
			return result;
		}
			
		public void SetExpires(string value)
		{
			expires.dRo(value);
		}

		/// <summary>
		/// Builds a new buffer and passes it the source's y() result through dRo, so the copy holds
		/// the same string in a separate object.
		/// </summary>
		private static TextBuffer CopyBuffer(TextBuffer source)
		{
			TextBuffer result = new TextBuffer();
			result.dRo(source.y());
			return result;
		}
		public object Clone()
		{
			// MemberwiseClone copies the value fields; each TextBuffer is then replaced with its own
			// copy so the original and the clone can be changed independently.
			ObjectInfo copy = (ObjectInfo)this.MemberwiseClone();
			copy.contentType = CopyBuffer(contentType);
			copy.contentEncoding = CopyBuffer(contentEncoding);
			copy.contentLanguage = CopyBuffer(contentLanguage);
			copy.cacheControl = CopyBuffer(cacheControl);
			copy.contentDisposition = CopyBuffer(contentDisposition);
			copy.eTag = CopyBuffer(eTag);
			copy.location = CopyBuffer(location);
			copy.expires = CopyBuffer(expires);
 			return copy;
		}
	}
}
