using System;

namespace DataProvider
{
	/// <summary>
	/// Header name and value pair for user metadata.
	/// </summary>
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
			// Strips the provider prefix so only the user key remains. 11 and 12 are the lengths
			// of "x-amz-meta-" and "x-goog-meta-". Only the first matching prefix is removed.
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
		/// Shallow copy: both the header and value builders are shared with the original.
		/// </summary>
		public object Clone()
		{
		   object o = MemberwiseClone();
		   return o;
		}
	}
}
