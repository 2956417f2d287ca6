/*
 * Keeps ReliableSegments in a doubly linked list ordered by sequence number, with lastNode as the
 * tail (null when empty) and count as the number of linked segments. InsertSorted walks back from
 * the tail to place a segment after the last one whose sequence number is not above it, and it
 * drops repeated data segments. Dequeue takes from the front, and RemoveAcknowledged unlinks the
 * first match found from a given starting node. Dequeue, InsertSorted, Unlink and
 * RemoveAcknowledged hold the syncRoot monitor, and because Monitor locks are reentrant the first
 * two can call Unlink while holding it.
 */
using System.Threading;

namespace QueryRewriting
{
    sealed internal class SegmentQueue
    {
        /// <summary>
        /// Sentinel with sequence number -1; the first real segment's PreviousSegment points here,
        /// so Unlink can always update node.PreviousSegment.NextSegment.
        /// </summary>
        private ReliableSegment headNode;
        
        private ReliableSegment lastNode = null;

        private int count = 0;

        private object syncRoot=new object();

        public SegmentQueue()
        {
            headNode = new ReliableSegment();
        }
        
        public int GetCount()
        {
            int result = this.count;
            return result;
        }
        
        /// <summary>
        /// Returns null on an empty queue, because the sentinel's NextSegment is then null.
        /// </summary>
        public ReliableSegment PeekFirst()
        {
            ReliableSegment result = headNode.NextSegment;
            return result;
        }
        
        public ReliableSegment Dequeue()
        {
            ReliableSegment result;
            
            bool gotten = false;

            try
            {
                Monitor.Enter(syncRoot, ref gotten);

                result = PeekFirst();

                if (result != null)
                {
                    this.Unlink(result);
                    // Unlink leaves the removed segment's own links in place; clearing NextSegment
                    // detaches it from the list.
                    result.NextSegment = null;
                }
            }
            finally
            {
                if (gotten)
                {
                    Monitor.Exit(syncRoot);
                }
            }

            return result;
        }
    
        public void InsertSorted(ReliableSegment node)
        {
            bool gotten = false;
            try
            {
                Monitor.Enter(syncRoot, ref gotten);

                // On an empty queue the segment becomes the only node after the sentinel.
                if (lastNode == null)
                {
                    headNode.NextSegment = node;
                    node.PreviousSegment = headNode;
                    node.NextSegment = null;
                    lastNode = node;
                    this.count++;
                    return;
                }
                
                // The backward walk stops at the first node whose sequence is at or below the new
                // one. For example, with 1, 2, 4 queued, inserting 3 passes 4, stops at 2 and
                // lands between 2 and 4; inserting 0 reaches the sentinel (-1) and lands at the
                // front.
                ReliableSegment last = lastNode;
                while (last != null)
                {
                    // On an equal sequence number the run of equal numbers is scanned backwards. A
                    // non-NUL segment whose payload length matches a queued payload-bearing one is
                    // rejected, so a second seq 4 with 100 bytes is dropped, while a NUL seq 4
                    // goes after the existing run.
                    if(last.GetSequenceNumber() == node.GetSequenceNumber())
                    {
                        bool unexpected_pkt = false;
                        ReliableSegment prev=last;
                        while(prev!=null)
                        {
                            if(prev.GetSequenceNumber()!=node.GetSequenceNumber())
                            {
                                break;
                            }
                            if(prev.GetPayloadLength()>0 && prev.GetPayloadLength()==node.GetPayloadLength() && !node.IsNul())
                            {
                                unexpected_pkt=true;
                                break;
                            }
                            prev=prev.PreviousSegment;
                        }
                        if(unexpected_pkt) {
                            last = null;
                        }
                        break;
                    }
                    if(last.GetSequenceNumber() < node.GetSequenceNumber())
                    {
                        break;
                    }
                    last = last.PreviousSegment;
                }

                // last is null when the segment was rejected; then neither count nor any link
                // changes.
                if (last != null)
                {
                    this.count++;

                    if (last == lastNode)
                    {
                        last.NextSegment = node;
                        node.PreviousSegment = last;
                        node.NextSegment = null;
                        lastNode = node;
                        return;
                    }

                    // Because last is not the tail here, last.NextSegment is non-null, and its
                    // back link can be updated directly.
                    node.NextSegment = last.NextSegment;
                    node.NextSegment.PreviousSegment = node;

                    last.NextSegment = node;
                    node.PreviousSegment = last;
                }
            }
            finally
            {
                if (gotten)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Requires node to be linked in this queue. If node is the tail, the tail moves back to
        /// its predecessor and falls back to null when that is the sentinel, so lastNode == null
        /// still means empty.
        /// </summary>
        public void Unlink(ReliableSegment node)
        {
            bool gotten = false;
            try
            {
                Monitor.Enter(syncRoot, ref gotten);

                if (node == lastNode)
                {
                    lastNode = node.PreviousSegment;
                    if (lastNode == headNode)
                    {
                        lastNode = null;
                    }
                }

                node.PreviousSegment.NextSegment = node.NextSegment;

                if (node.NextSegment != null)
                {
                    node.NextSegment.PreviousSegment = node.PreviousSegment;
                }
                count--;
            }
            finally
            {
                if (gotten)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Walks forward from node, not from the head, and unlinks the first segment whose sequence
        /// equals cseq; it returns that segment, or null when the walk runs off the end.
        /// </summary>
        public ReliableSegment RemoveAcknowledged(ReliableSegment node, long cseq)
        {
            ReliableSegment result;
            
            bool gotten = false;

            try
            {
                Monitor.Enter(syncRoot, ref gotten);

                result = node;
                while (result != null)
                {
                    if (result.GetSequenceNumber() == cseq)
                    {
                        this.Unlink(result);
                        break;
                    }
                    result = result.NextSegment;
                }
            }
            finally
            {
                if (gotten)
                {
                    Monitor.Exit(syncRoot);
                }
            }

            return result;
        }

        /// <summary>
        /// Empties the queue by installing a fresh sentinel; the old nodes keep their links to each
        /// other.
        /// </summary>
        public void Clear()
        {
            headNode = new ReliableSegment();
            lastNode = null;
            count = 0;
        }
    }
}
