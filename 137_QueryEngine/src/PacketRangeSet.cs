/*
 * Stores received packet numbers as disjoint inclusive ranges in a doubly linked list, ascending
 * from head to tail. AddPacketNumber searches from the tail and extends, merges or inserts ranges.
 * SubtractRanges removes acknowledged spans, splitting ranges where needed.
 */
namespace QueryEngine
{
    sealed class PacketRangeSet
    {
        private PacketRange head = null;
        private PacketRange tail = null;

        public bool IsEmpty()
        {
            var ret = (head == null);
            return ret;
        }

        public PacketRange GetHead()
        {
            // Returns the tail, the range with the highest numbers.
            var ret = IsEmpty() ? null : tail;
            return ret;
        }



        /// <summary>
        /// Ranges are listed from head to tail, lowest first.
        /// </summary>
        public ExtensionList ToList()
        {
            var ret = new ExtensionList();
            for (var i = head; i != null; i = i.Next)
            {
                ret.Add(i);
            }
            return ret;
        }

        public bool AddPacketNumber(long packetNumber)
        {
            // The first number creates a single range that is both head and tail.
            if (tail == null)
            {
                tail = new PacketRange(packetNumber);
                head = tail;
                return true;
            }

            PacketRange prevNode = null; 
            PacketRange nextNode = null;
            PacketRange curNode = tail;
            while (curNode != null)
            {
                // Numbers more than one below the current range are searched further toward the
                // head.
                if (packetNumber < curNode.Start - 1)
                {
                    curNode = curNode.Previous;
                    continue;
                }

                // Example: with ranges [1,3] and [5,8], adding 4 first extends [5,8] to [4,8] and
                // then merges it into [1,8].
                if (packetNumber == curNode.Start - 1)
                {
                    curNode.Start--;
                    MergeWithPrevious(curNode);
                    return true;
                }

                // A number already present returns false, which ReceivedPacketSpace uses to decide
                // whether an ACK is needed.
                if (packetNumber >= curNode.Start && packetNumber <= curNode.End)
                {
                    return false;
                }

                if (packetNumber == curNode.End + 1)
                {
                    curNode.End++;
                    MergeWithNext(curNode);
                    return true;
                }

                // Here the number lies above curNode with a gap of at least one and below the next
                // range, so a new single range goes between them; with no next range it becomes
                // the tail.
                prevNode = new PacketRange(packetNumber);
                nextNode = curNode.Next;
                prevNode.Previous = curNode;
                prevNode.Next = nextNode;
                curNode.Next = prevNode;
                if (nextNode != null) nextNode.Previous = prevNode;
                else tail = prevNode;
                return true;
            }

            // The walk passed the head: the number is below every range and becomes the new head.
            prevNode = new PacketRange(packetNumber);
            nextNode = head;
            prevNode.Next = nextNode;
            nextNode.Previous = prevNode;
            head = prevNode;
            return true;
        }

        /// <summary>
        /// ranges is a flat array of [left, right] pairs; the result is a flat list of the spans
        /// actually removed, two entries per span. Both the pairs and the stored ranges are walked
        /// forward, one comparison at a time.
        /// </summary>
        public ExtensionList SubtractRanges(long[] ranges)
        {
            var acked = new ExtensionList();

            var curNode = head;
            for (var k = 0; curNode != null && k < ranges.Length;)
            {
                var left = ranges[k];
                var right = ranges[k + 1];

                // When a pair starts below a range and covers it to the end, the whole range is
                // removed but k stays, so the same pair can also cover the next range.
                if (left < curNode.Start)
                {
                    if (right < curNode.Start)
                    {
                        k = k + 2;
                    }
                    else if (right < curNode.End)
                    {
                        acked.Add(curNode.Start);
                        acked.Add(right);
                        curNode.Start = right + 1;
                        k = k + 2;
                    }
                    else
                    {
                        acked.Add(curNode.Start);
                        acked.Add(curNode.End);
                        var delNode = curNode;
                        curNode = curNode.Next;
                        RemoveRange(delNode);
                    }
                    continue;
                }

                if (left > curNode.End)
                {
                    curNode = curNode.Next;
                    continue;
                }

                // The pair ends inside the range, so the range's start is trimmed or the range is
                // split. Example: stored [1,10] minus [4,6] records [4,6], inserts [1,3] before it
                // and leaves [7,10].
                if (right < curNode.End)
                {
                    if (left == curNode.Start)
                    {
                        acked.Add(curNode.Start);
                        acked.Add(right);
                        curNode.Start = right + 1;
                        k = k + 2;
                    }
                    else
                    {
                        acked.Add(left);
                        acked.Add(right);
                        var newNode = new PacketRange(curNode.Start, left - 1);
                        curNode.Start = right + 1;
                        InsertBefore(curNode, newNode);
                        k = k + 2;
                    }
                }
                else
                {
                    if (left == curNode.Start)
                    {
                        acked.Add(curNode.Start);
                        acked.Add(curNode.End);
                        var delNode = curNode;
                        curNode = curNode.Next;
                        RemoveRange(delNode);
                    }
                    else
                    {
                        acked.Add(left);
                        acked.Add(curNode.End);
                        // The pair reaches past the end: the range keeps [Start, left - 1] and the
                        // walk moves to the next range with the same pair.
                        curNode.End = left - 1;
                        curNode = curNode.Next;
                    }
                }
            } // End `for`

            return acked;
        }

        private void RemoveRange(PacketRange node)
        {
            // Head and tail are moved first so that removing an end node keeps them valid; the
            // node's own links are cleared afterwards.
            if (head == node) head = node.Next;
            if (tail == node) tail = node.Previous;
            if (node.Previous != null) node.Previous.Next = node.Next;
            if (node.Next != null) node.Next.Previous = node.Previous;
            node.Previous = null;
            node.Next = null;
        }

        private void InsertBefore(PacketRange curNode, PacketRange newNode)
        {
            // tail is never changed here because the new node always goes before an existing one.
            if (head == curNode)
            {
                head = newNode;
            }
            newNode.Previous = curNode.Previous;
            newNode.Next = curNode;
            if (curNode.Previous != null)
            {
                curNode.Previous.Next = newNode;
            }
            curNode.Previous = newNode;
        }


        private void MergeWithPrevious(PacketRange node)
        {
            // Merges only when the two ranges now touch; the previous range absorbs this one,
            // which is then unlinked.
            if (node.Previous != null && node.Previous.End + 1 == node.Start)
            {
                node.Previous.End = node.End;
                RemoveRange(node);
            }
        }
        private void MergeWithNext(PacketRange node)
        {
            if (node.Next != null && node.End + 1 == node.Next.Start)
            {
                node.Next.Start = node.Start;
                RemoveRange(node);
            }
        }
    }
}
