/*
 * Keeps list nodes in ascending order of a long key, built on LinkedNodeList with each key stored
 * in the node's Key slot. All other operations pass straight through to the inner list.
 */
using System.Collections.Generic;

namespace reo230i
{
    sealed class SortedNodeList
    {
        private LinkedNodeList list = new LinkedNodeList();

        public LinkedNodeList.Node First()
        {
            LinkedNodeList.Node node = list.First();
            return node;
        }

        public bool IsEmpty()
        {
            bool empty = list.IsEmpty();
            return empty;
        }

        public LinkedNodeList.Node Insert(long key, object value)
        {
            // Scans backward from the tail, so keys that arrive in increasing order are placed
            // after a single comparison.
            LinkedNodeList.Node current = list.Last();
            while (current != null)
            {
                // The cast needs every node to carry a long Key, which holds because nodes enter
                // this list only through Insert.
                long currentKey = (long)current.Key;
                // Equal keys do not stop the scan, so a new node goes ahead of existing nodes with
                // the same key: inserting 20 into 10,20,30 gives 10,20(new),20,30.
                if (currentKey < key)
                {
                    break;
                }
                current = current.Previous;
            }
            LinkedNodeList.Node added = null;
            if (current == null)
            {
                // When no smaller key was found, the node either goes first or becomes the only
                // node.
                added = list.IsEmpty() ? list.AddLast(value) : list.InsertBefore(list.First(), value);
            }
            else
            {
                added = list.InsertAfter(current, value);
            }
            added.Key = key;
            LinkedNodeList.Node result = added;
            return result;
        }

        public object Remove(LinkedNodeList.Node node)
        {
            object value = list.Remove(node);
            return value;
        }

        public void RemoveUntil(LinkedNodeList.Node node)
        {
            list.RemoveUntil(node);
        }

        public void Unlink(LinkedNodeList.Node first, LinkedNodeList.Node last)
        {
            list.Unlink(first, last);
        }

        public void Clear()
        {
            list.Clear();
        }

        public GFm ToList()
        {
            GFm result = list.ToList();
            return result;
        }
    }
}
