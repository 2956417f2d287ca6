/*
 * Keeps a list of EntryDocument objects in step with the children of a feed node: adding,
 * inserting, removing and clearing also edit that node, while AppendUnchecked records an element
 * that is already present. List positions map to child positions by an offset, which is the index
 * of the node's first "entry" child.
 */
#region FeedEntryList
using System;

namespace Archiving
{
    internal sealed class FeedEntryList : ObjectList, ICloneable
    {
        internal FeedNode Feed;

        internal FeedEntryList(FeedNode oArg)
        {
            Feed = oArg;
        }

        /// <summary>
        /// The index of the first "entry" child is returned, or 0 if there is none. With children
        /// title, id, entry, entry, the offset is 2, so list index 1 maps to child 3.
        /// </summary>
        private int GetStartPosition()
        {
            int iStartPosition = 0;
            int iLimit = Feed.e();
			
            for (; iStartPosition < iLimit; ++iStartPosition)
            {
                if (Feed.oD(iStartPosition).U().Equals("entry"))
                {
                    break;
                }
            }

            int iRetVal = (iStartPosition == iLimit) ? 0 : iStartPosition;
            return iRetVal;
        }

        public override void Insert(int index, object item)
        {
            int iStartPosition = GetStartPosition();
            
            Feed.D(((EntryDocument) item).GetElement(), iStartPosition + index);
            base.Insert(index, item);
        }

        public override int Add(object item)
        {
            Feed.X(((EntryDocument) item).GetElement());
            int iRetVal = base.Add(item);
            return iRetVal;
        }

        /// <summary>
        /// Only the list changes; the element is assumed to be under the feed already.
        /// </summary>
        public void AppendUnchecked(object item)
        {
            base.Add(item);
        }

        public override void Clear()
        {
            // Entry children are removed one at a time until none remain, and then the list is
            // emptied.
            while (Feed.oI("entry") != null)
            {
                Feed.f("entry");
            }
			
            base.Clear();
        }

        internal override bool RemoveItem(object o)
        {
            Feed.A(((EntryDocument) o).GetElement());
            bool fRetVal = base.RemoveItem(o);
            return fRetVal;
        }

        internal override void RemoveItemAt(int iIndex)
        {
            int iStartPosition = GetStartPosition();

            Feed.oK(iStartPosition + iIndex);
            base.RemoveItemAt(iIndex);
        }

        internal override void InsertItem(object o1, int i1)
        {
            int iStartPosition = GetStartPosition();
            
            Feed.D(((EntryDocument) o1).GetElement(), iStartPosition + i1);
            base.InsertItem(o1, i1);
        }
    }
}
#endregion
