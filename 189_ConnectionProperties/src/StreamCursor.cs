/*
 * Keeps a set of counters (budget, window, lookahead, span count, tick, capacity) alongside two
 * lists, one of messages and one of links. The constructor calls Reset, so a new cursor starts
 * with budget and window at 2014, capacity at 262144, zero counts and empty lists. Advance and
 * Consume step the counters, and once lookahead is at or below zero, Advance calls
 * UpdateBlockedFlags(1) on each link. AddToken stamps a message with the next id before storing
 * it, and FindToken and RemoveToken later look it up by that id.
 */
using System.Collections.Generic;

namespace ConnectionProperties
{
    internal sealed class StreamCursor : CertificateItemBase
    {
        /// <summary>
        /// The constructor's Reset overwrites these -1 starting values. Reset sets lookahead, mark,
        /// level, stage and code back to -1 itself.
        /// </summary>
        private long budget = -1;
        private long window = -1;
        private long lookahead = -1;
        private long mark = -1;

        private string label = "";
        private long spanCount = -1;
        private long tick = -1;
        private long capacity = -1;
        private int level = -1;
        private int stage = -1;
        private int code = -1;
        /// <summary>
        /// Next delivery id that NextId will hand out. Reset puts it back to 0, so ids restart
        /// after a reset.
        /// </summary>
        private long nextId = 0;
        private NodeList tokens = new NodeList();
        private NodeList segments = new NodeList();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StreamCursor()
        {
            Reset();
        }

        public long GetBudget()
        {
            long c = budget;
            return c;
        }

        public string GetLabel()
        {
            string c = label;
            return c;
        }

        public long GetWindow()
        {
            long c = window;
            return c;
        }

        public int GetCode()
        {
            int c = code;
            return c;
        }

        public long GetSpanCount()
        {
            long c = spanCount;
            return c;
        }

        public long GetTick()
        {
            long c = tick;
            return c;
        }

        public long GetCapacity()
        {
            long c = capacity;
            return c;
        }

        public long GetLookahead()
        {
            long c = lookahead;
            return c;
        }

        public int GetLevel()
        {
            int c = level;
            return c;
        }

        public int GetStage()
        {
            int c = stage;
            return c;
        }

        public void SetBudget(long c)
        {
            budget = c;
        }

        public void SetLabel(string c)
        {
            label = c;
        }

        public void SetWindow(long c)
        {
            window = c;
        }

        public void SetCode(int c)
        {
            code = c;
        }

        public void SetSpanCount(long c)
        {
            spanCount = c;
        }

        public void SetCapacity(long c)
        {
            capacity = c;
        }

        public void SetLookahead(long c)
        {
            lookahead = c;
        }

        public void SetMark(long c)
        {
            mark = c;
        }

        public void SetLevel(int c)
        {
            level = c;
        }

        public void SetStage(int c)
        {
            stage = c;
        }

        /// <summary>
        /// Copies only the scalar fields. nextId and both lists keep this cursor's own values, so
        /// the two cursors can issue the same ids.
        /// </summary>
        public void CopyFrom(StreamCursor c)
        {
            budget = c.budget;
            window = c.window;
            lookahead = c.lookahead;
            mark = c.mark;
            label = c.label;
            spanCount = c.spanCount;
            tick = c.tick;
            capacity = c.capacity;
            level = c.level;
            stage = c.stage;
            code = c.code;
        }

        public void Reset()
        {
            budget = 2014;
            window = 2014;
            lookahead = -1;
            mark = -1;
            label = "";
            spanCount = 0;
            tick = 0;
            capacity = 262144;
            level = -1;
            stage = -1;
            code = -1;
            nextId = 0;
            tokens.Clear();
            segments.Clear();
        }

        public void Advance()
        {
            // Lookahead is -1 after Reset, so unless SetLookahead is called first, the first
            // Advance takes it to -2 and already runs the link update.
            lookahead--;
            window--;
            tick++;
            if (lookahead <= 0)
            {
                // Runs on every Advance while lookahead stays at or below zero, not just on the
                // call where it crosses zero.
                for (int c = 0; c < segments.Count; c++)
                {
                    this.GetSegment(c).UpdateBlockedFlags(1);
                }
            }
        }

        public void Consume()
        {
            budget--;
            spanCount++;
        }

        /// <summary>
        /// Returns the current value and then increments it. After Reset, three calls return 0, 1
        /// and 2. At long.MaxValue it returns MaxValue and wraps the counter to 0 instead of
        /// overflowing.
        /// </summary>
        public long NextId()
        {
            long c = this.nextId;
            if (this.nextId < long.MaxValue)
            {
                this.nextId++;
            }
            else
            {
                this.nextId = 0;
            }
            return c;
        }

        public void AddToken(Message c)
        {
            // Any delivery tag the message already had is replaced, so callers must read the tag
            // back after adding.
            c.SetDeliveryTag(this.NextId());
            tokens.Add(c);
        }

        public void RemoveToken(long c)
        {
            // An unknown id finds nothing and the call does nothing. Only the first message with
            // that tag is removed.
            Message f = FindToken(c);
            if (f != null)
            {
                tokens.Remove(f);
            }
        }

        /// <summary>
        /// Linear scan that returns the first message whose delivery tag matches, or null.
        /// </summary>
        public Message FindToken(long c)
        {
            for (int f = 0; f < tokens.Count; f++)
            {
                Message h = (Message)tokens[f];
                if (h.DeliveryTag() == c)
                {
                    return h;
                }
            }
            return null;
        }

        public void AddSegment(Link c)
        {
            segments.Add(c);
        }

        public void RemoveSegment(Link c)
        {
            segments.Remove(c);
        }

        public int GetSegmentCount()
        {
            int c = segments.Count;
            return c;
        }

        public Link GetSegment(int c)
        {
            // The index must lie in 0..GetSegmentCount()-1.
            Link f = (Link)segments[c];
            return f;
        }

        /// <summary>
        /// Matches on the link's NextDeliveryId and returns the first hit, or null if no link
        /// matches.
        /// </summary>
        public Link FindSegment(long c)
        {
            for (int f = 0; f < segments.Count; f++)
            {
                Link h = (Link)segments[f];
                if (h.NextDeliveryId() == c)
                {
                    return h;
                }
            }
            return null;
        }
    }
}
