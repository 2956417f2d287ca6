/*
 * Forward-only cursor over a list of attribute items. The cursor starts at -1, moves one item per
 * MoveNext, and is set to -2 once the end is passed. Current is null whenever the cursor is
 * negative.
 */
using System;
using System.Collections.Generic;
using CalendarEvents;

namespace TorreDex
{
    internal class OdbcResult : ReaderBase
    {
        private int cursor = -1;
        protected List<AttributeItemBase> items;

        protected OdbcResult(List<AttributeItemBase> items)
        {
            this.items = items;
        }

        protected AttributeItemBase Current
        {
            get
            {
                return this.items != null && cursor > -1
                    ? items[cursor]
                    : null;
            }
        }

        public override bool MoveNext()
        {
            // -2 marks an exhausted cursor, so later MoveNext calls keep returning false until
            // Close resets it to -1. Reading then starts again from the first item.
            if (this.cursor == -2)
            {
                return false;
            }
            else
            {
                int i = cursor + 1;
                if (i > -1 && this.items != null && i < items.Count)
                {
                    this.cursor = i;
                    return true;
                }
                else
                {
                    this.cursor = -2;
                    return false;
                }
            }
        }

        public override void Close()
        {
            this.cursor = -1;
        }

        public override int GetResultCount()
        {
            return this.items.Count;
        }
    }
}
