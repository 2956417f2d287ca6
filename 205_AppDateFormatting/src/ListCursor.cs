/*
 * Stores five independent text values behind getter/setter pairs, each value in its own
 * TextBuffer: next partition key, next row key, next table name, marker value and continuation
 * token. Nothing here links, orders or validates the five values, so a caller can set any subset
 * and read the rest back unchanged.
 */
using System;
using System.Data.Common;

namespace App.DateFormatting
{
    internal sealed class ListCursor : ICloneable
    {
        private TextBuffer nextPartitionKey = new TextBuffer();
        private TextBuffer nextRowKey = new TextBuffer();
        private TextBuffer nextTableName = new TextBuffer();
        private TextBuffer markerValue = new TextBuffer();
        private TextBuffer continuationToken = new TextBuffer();

        public ListCursor()
        {
        }

        public string GetMarkerValue()
        {
            string value = markerValue.c();
            return value;
        }

        public string GetNextTableName()
        {
            string value = nextTableName.c();
            return value;
        }

        public string GetNextRowKey()
        {
            string value = nextRowKey.c();
            return value;
        }

        public string GetNextPartitionKey()
        {
            string value = nextPartitionKey.c();
            return value;
        }

        public string GetContinuationToken()
        {
            string value = this.continuationToken.c();
            return value;
        }

        public void SetMarkerValue(string value)
        {
            markerValue.D(value);
        }

        public void SetNextTableName(string value)
        {
            nextTableName.D(value);
        }

        public void SetNextRowKey(string value)
        {
            nextRowKey.D(value);
        }

        public void SetNextPartitionKey(string value)
        {
            nextPartitionKey.D(value);
        }

        public void SetContinuationToken(string value)
        {
            this.continuationToken.D(value);
        }

        /// <summary>
        /// MemberwiseClone copies only the five references, so the clone and the original share the
        /// same TextBuffer objects. For independent state, read each value and set it on a new
        /// ListCursor instead.
        /// </summary>
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
