/*
 * Keeps values in ascending order of a long key on top of LinkedNodeList, and holds the pending
 * fragments of CryptoStreamReassembler.
 */
using System.Collections.Generic;

namespace QueryEngine
{
        internal sealed class SortedNodeList
        {
            public LinkedNodeList.ListNode GetHeadNode()
            {
                LinkedNodeList.ListNode node = list.GetHead();
                return node;
            }
            public bool IsEmpty()
            {
                bool empty = list.IsEmpty();
                return empty;
            }
            /// <summary>
            /// Walks back from the tail past every node whose key is at least key, so a new value
            /// lands before equal keys. With keys 5 and 9, inserting 7 stops at 5, and InsertBefore
            /// links 7 behind it. Inserting 3 walks off the front, and InsertAfter on the head
            /// makes 3 the new head.
            /// </summary>
            public LinkedNodeList.ListNode InsertSorted(long key, object value)
            {
                LinkedNodeList.ListNode current = list.GetTail();
                while (current != null && (long)current.SortKey >= key) { current = current.Previous; } LinkedNodeList.ListNode inserted = null; if (current == null) { if (list.IsEmpty()) inserted = list.AddFirst(value); else inserted = list.InsertAfter(list.GetHead(), value); }else{ inserted = list.InsertBefore(current, value); } inserted.SortKey = key;
                LinkedNodeList.ListNode result = inserted;
                return result;
            }
            public object RemoveNode(LinkedNodeList.ListNode node)
            {
                object value = list.Remove(node);
                return value;
            }
            public void DiscardNode(LinkedNodeList.ListNode node)
            {
                // Removes every node ahead of node and keeps node itself.
                list.RemoveUntil(node);
            }
            public void ReplaceNode(LinkedNodeList.ListNode first, LinkedNodeList.ListNode last)
            {
                list.Unlink(first, last);
            }
            public void Clear()
            {
                list.Clear();
            }
            public ExtensionList ToList()
            {
                ExtensionList items = list.ToList();
                return items;
            }
            private   LinkedNodeList list = new LinkedNodeList();
            public SortedNodeList() { }
        }
}
