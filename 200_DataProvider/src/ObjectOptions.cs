/*
 * Holds option values: active and isDefault flags, a long length, and eight text values (bucket,
 * key, content type, cache control, etag, encoding, language and disposition), each in its own
 * TextBuilder. The constructor runs Reset, so every new instance starts from the state Reset sets,
 * and Reset can be called later to return to it. Text getters return each builder's E result, and
 * setters pass the string to C. Clone gives the copy separate builders.
 */
using System;

namespace DataProvider
{
	internal sealed class ObjectOptions : ICloneable
	{
		/// <summary>
		/// These three fields have no access modifier, so they are private. Reset sets their
		/// starting values.
		/// </summary>
		bool	active;
		bool	isDefault;
		long	length;
		private TextBuilder bucket = new TextBuilder();
		private TextBuilder key = new TextBuilder();
		private TextBuilder contentType = new TextBuilder();
		private TextBuilder cacheControl = new TextBuilder();
		private TextBuilder etag = new TextBuilder();
		private TextBuilder encoding = new TextBuilder();
		private TextBuilder language = new TextBuilder();
		private TextBuilder disposition = new TextBuilder();

		/// <summary>
		/// Without this call isDefault would start as false, the field default, instead of true.
		/// </summary>
		public ObjectOptions()
		{
			Reset();
			return;
		}

		/// <summary>
		/// Restores defaults: inactive, isDefault true, length 0, and every text field cleared
		/// through its builder. The builder objects themselves are kept.
		/// </summary>
		public void Reset()
		{
			active = false;

			isDefault = true;

			length = 0;

			this.bucket.s();
			this.key.s();
			this.contentType.s();
			this.cacheControl.s();
			this.etag.s();
			this.encoding.s();
			this.language.s();
			this.disposition.s();
		}

		public bool IsActive()
		{
			bool result = active;
			return result;
		}

		public void SetActive(bool y)
		{
			this.active = y;
		}

		public string GetBucket()
		{
			string s = this.bucket.E();
			return (s);
		}

		public void SetBucket(string As)
		{
			this.bucket.C(As);
		}

		public string GetKey()
		{
			string s = this.key.E();
			return (s);
		}

		public void SetKey(string As)
		{
			this.key.C(As);
		}

		public bool IsDefault()
		{
			return this.isDefault;
		}

		/// <summary>
		/// Apart from Reset, which returns this flag to true, this setter is the only code in the
		/// class that changes it.
		/// </summary>
		public void SetDefault(bool y)
		{
			this.isDefault = y;
		}

		public string GetContentType()
		{
			string s = this.contentType.E();
			return (s);
		}

		public void SetContentType(string As)
		{
			this.contentType.C(As);
		}

		public string GetCacheControl()
		{
			string s = this.cacheControl.E();
			return (s);
		}

		public void SetCacheControl(string As)
		{
			this.cacheControl.C(As);
		}

		public string GetEtag()
		{
			string s = this.etag.E();
			return (s);
		}

		public void SetEtag(string As)
		{
			this.etag.C(As);
		}

		public long GetLength()
		{
			return this.length;
		}

		/// <summary>
		/// The value is stored as given with no range check, so zero or negative lengths are kept
		/// unchanged.
		/// </summary>
		public void SetLength(long n)
		{
			this.length = n;
		}

		public string GetEncoding()
		{
			string s = this.encoding.E();
			return (s);
		}

		public void SetEncoding(string As)
		{
			this.encoding.C(As);
		}

		public string GetLanguage()
		{
			string s = this.language.E();
			return (s);
		}

		public void SetLanguage(string As)
		{
			this.language.C(As);
		}

		public string GetDisposition()
		{
			string s = this.disposition.E();
			return (s);
		}

		public void SetDisposition(string As)
		{
			this.disposition.C(As);
		}

		/// <summary>
		/// The flags and length are copied by value, and each of the eight TextBuilder fields gets
		/// its own copy, so setting text on the clone does not change the original.
		/// </summary>
		public object Clone()
		{
		   // MemberwiseClone copies the three value fields but would leave both objects sharing
		   // the same builders, which the following lines replace.
		   ObjectOptions o = (ObjectOptions)base.MemberwiseClone();
		   o.bucket = new TextBuilder();
		   o.bucket.C(this.bucket.E());
		   o.key = new TextBuilder();
		   o.key.C(this.key.E());
		   o.contentType = new TextBuilder();
		   o.contentType.C(this.contentType.E());
		   o.cacheControl = new TextBuilder();
		   o.cacheControl.C(this.cacheControl.E());
		   o.etag = new TextBuilder();
		   o.etag.C(this.etag.E());
		   o.encoding = new TextBuilder();
		   o.encoding.C(this.encoding.E());
		   o.language = new TextBuilder();
		   o.language.C(this.language.E());
		   o.disposition = new TextBuilder();
		   o.disposition.C(this.disposition.E());
		   return o;
		}
	}
}
