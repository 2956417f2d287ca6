/*
 * Parses sync-block text with a gfj parser that calls back into this class through YD, z and
 * SetText. Each sync element becomes a ZK whose p value holds a before map (bqu) and an after map
 * (bqv), filled from the parser's entries and from captured child text. state drives how each
 * callback reacts. The first error found is stored, later callbacks are ignored, and GetBlocks
 * throws the error once parsing has finished. Element names are compared after any namespace
 * prefix is removed.
 */
using System;

namespace CalendarEvents
{
    class SyncBlockParser : ZO
    {
        private gfj parser = null;
        /// <summary>
        /// 0 outside any sync, 4 directly inside a sync, 1 in before, 2 in after, 3 inside a table
        /// element whose children are captured.
        /// </summary>
        private Int32 state = 0;
        /// <summary>
        /// First error stored by YD; once set, YD and z return immediately.
        /// </summary>
        private Exception error = null;
        private StringMap<String, String> values = null;
        private ItemList<ZK> blocks = new ItemList<ZK>();
        private String source = null;
        private String element = "";
        /// <summary>
        /// Last text received in state 3, after StringUtil2.Ly; z stores it under element.
        /// </summary>
        private String text = "";
        /// <summary>
        /// Current ZK; null before the first sync and again after z sees sync.
        /// </summary>
        private ZK block = null;

        public SyncBlockParser(String source)
        {
            // This instance is the parser's callback target; c() and the CacheContent=false option
            // are applied before any parse starts.
            this.parser = new gfj(this, new Object());
            this.parser.c();
            this.parser.i("CacheContent=false");
            this.state = 0;
            this.source = source;
            return;
        }

        public ZK[] GetBlocks()
        {
            // Parsing happens here rather than in the constructor; blocks is not cleared, so a
            // second call appends the same blocks again.
            this.parser.m(this.source);
            if (this.error != null)
            {
                // The stored error is thrown only after the whole source has been parsed, not at
                // the failing element.
                throw this.error;
            }
            ZK[] result;
            result = blocks.m(typeof(ZK));
            return result;
        }

        public void SetText(String value)
        {
            // Text is kept only in state 3, and each call overwrites the previous text instead of
            // adding to it.
            if (this.state == 3)
            {
                this.text = StringUtil2.Ly(value);
            }
            return;
        }

        public void aa(String value)
        {
            return;
        }

        public void z(String namespaceUri, String name, String qualifiedName, Boolean flag)
        {
            String localName;
            if (this.error != null)
            {
                return;
            }
            localName = SyncBlockParser.StripPrefix(name);
            // In state 3, when z gets the current child name, text is stored under it; text is not
            // reset, so a child with no text stores the previous text.
            if (this.state == 3 && OptionMatcher.g(localName, this.element))
            {
                if (this.values != null)
                {
                    this.values.O(this.element, this.text);
                }
            }
            else
            {
                if (OptionMatcher.g(localName, "after"))
                {
                    if (this.block != null)
                    {
                        // Clearing p means the next before or after starts a new pair; a before
                        // and the following after share one p up to this point.
                        this.block.p = null;
                    }
                    this.state = 2;
                }
                else
                {
                    if (OptionMatcher.g(localName, "before"))
                    {
                        this.state = 1;
                    }
                    else
                    {
                        if (OptionMatcher.g(localName, "sync"))
                        {
                            // Ends the block: block and values are dropped and state returns to 0.
                            this.block = null;
                            this.values = null;
                            this.state = 0;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// This and the other empty callbacks take no action on their arguments.
        /// </summary>
        public void ak(String value)
        {
            return;
        }

        public void hw(Int32 code, String value)
        {
            return;
        }

        public void hz(String name, String[] values)
        {
            return;
        }

        public void aX(String value)
        {
            return;
        }

        public void aP(String value)
        {
            return;
        }

        public void aG(String value)
        {
            return;
        }

        public void lD(String name, String value)
        {
            return;
        }

        public void YD(String namespaceUri, String name, String qualifiedName, Boolean flag)
        {
            String localName;
            Zq pair;
            String table;
            Int32 index;
            if (this.error != null)
            {
                return;
            }
            localName = SyncBlockParser.StripPrefix(name);
            if (OptionMatcher.g(localName, "after"))
            {
                // Reuses the pair opened by a preceding before; a new one from block.m() is made
                // only when none is open.
                if (this.block.p == null)
                {
                    this.block.p = this.block.m();
                }
                this.state = 2;
            }
            else
            {
                if (OptionMatcher.g(localName, "before"))
                {
                    // before always starts a fresh pair from block.m(), replacing any open one.
                    this.block.p = this.block.m();
                    this.state = 1;
                }
                else
                {
                    if (OptionMatcher.g(localName, "sync"))
                    {
                        this.block = new ZK();
                        this.blocks.Add(this.block);
                        // In state 4, any element other than before, after or sync is reported as
                        // unexpected.
                        this.state = 4;
                    }
                    else
                    {
                        if (this.state == 2 || this.state == 1)
                        {
                            // p is null here when a table element follows z's handling of after,
                            // which cleared it; such input produces the pairing error.
                            if (this.block.p == null)
                            {
                                this.error = new Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + this.parser.ctk + "," + this.parser.s() + ").");
                            }
                            else
                            {
                                pair = this.block.p;
                                table = pair.P;
                                // The first table element sets the pair's table name in P, and
                                // later ones must match it by OptionMatcher.g or an error is
                                // stored; the values are read even then.
                                if (table.Length == 0)
                                {
                                    pair.P = localName;
                                }
                                else
                                {
                                    if (!OptionMatcher.g(table, localName))
                                    {
                                        this.error = new Exception("The table name does not match. Expected: [" + table + "]. Error Position: (" + this.parser.ctk + "," + this.parser.s() + ").");
                                    }
                                }
                                if (this.state == 2)
                                {
                                    this.values = pair.bqv;
                                }
                                else
                                {
                                    this.values = pair.bqu;
                                }
                                index = 0;
                                // Each of the parser's u() entries is stored from c(index) to
                                // StringUtil2.Ly(E(index)), then state 3 starts capturing child
                                // text.
                                while (index < this.parser.u())
                                {
                                    this.values.O(this.parser.c(index), StringUtil2.Ly(this.parser.E(index)));
                                    index++;
                                }
                                this.state = 3;
                            }
                        }
                        else
                        {
                            if (this.state == 3)
                            {
                                this.element = localName;
                            }
                            else
                            {
                                if (this.state != 0)
                                {
                                    // Unknown elements are an error in every state except 0, where
                                    // they are skipped.
                                    this.error = new Exception("Unexpected element encountered: [" + name + "]");
                                }
                            }
                        }
                    }
                }
            }
            return;
        }

        public void lY(String name, String value)
        {
            return;
        }

        private static String StripPrefix(String name)
        {
            String localName;
            localName = name;
            Int32 colon;
            // When the name contains a colon, the result is OptionMatcher.L(name, position after
            // the first colon); otherwise the name is returned unchanged.
            if ((colon = localName.IndexOf(':')) > -1)
            {
                localName = OptionMatcher.L(name, colon + 1);
            }
            String result;
            result = localName;
            return result;
        }
    }
}
