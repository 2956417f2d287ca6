/*
 * Holds one metadata header name and its value, each in its own TextBuilder. After storing the
 * name, SetHeader also checks it against two prefixes.
 */
using System;

namespace DataProvider
{
	internal sealed class UserMetadata : ICloneable
	{
		private TextBuilder header = new TextBuilder();
		private TextBuilder headerValue = new TextBuilder();

		public UserMetadata()
		{}

		public string GetHeader()
		{
			 string s = header.E();
			 return (s);
		}

		public void SetHeader(string As)
		{
			header.C(As);
			// The arguments to NA match the prefix lengths: "x-amz-meta-" has 11 characters and
			// "x-goog-meta-" has 12.
			if (header.NC("x-amz-meta-"))
			{
				header.NA(11);
			}
			else if (header.NC("x-goog-meta-"))
			{
				header.NA(12);
			}
		}

		public string GetHeaderValue()
		{
			 string s = headerValue.E();
			 return (s);
		}

		 public void SetHeaderValue(string As)
		 {
			 headerValue.C(As);
		 }

		/// <summary>
		/// The copy gets its own header and value builders holding the same text.
		/// </summary>
		public object Clone()
		{
		   UserMetadata o = (UserMetadata)MemberwiseClone();
		   o.header = new TextBuilder();
		   o.header.C(header.E());
		   o.headerValue = new TextBuilder();
		   o.headerValue.C(headerValue.E());
		   return o;
		}
	}
}
