/*
 * Decodes a list of ContentInfo entries, reading each one with ContentInfo.Decode until the reader
 * reports no more.
 */
using System.Collections.Generic;

namespace rys250J
{
	internal sealed class AuthenticatedSafe
	{

		public void Decode(eLX reader)
		{
			reader.eD();
			while (reader.ex())
			{
				ContentInfo content = new ContentInfo();
				content.Decode(reader);
				Contents.Add(content);
			}
			reader.ec();
		}

		public List<ContentInfo> Contents = new List<ContentInfo>();
	}
}
