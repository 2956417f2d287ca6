/*
 * Decodes a SEQUENCE of ContentInfo items, appending each to ContentInfos without clearing it
 * first; an item with an unsupported content type aborts the whole read.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class ContentInfoSequence
    {
        public List<ContentInfo> ContentInfos = new List<ContentInfo>();

        public void ReadContentInfos(AsnParser d)
        {
            d.BeginSequence();

            while (d.HasMoreChildren())
            {
                ContentInfo info = new ContentInfo();
                info.ReadContentInfo(d);
                ContentInfos.Add(info);
            }

            d.EndSequence();
        }
    }
}
