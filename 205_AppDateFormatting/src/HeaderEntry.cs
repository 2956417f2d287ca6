/*
 * Holds one name and one value in separate TextBuffers, with a getter and a setter for each.
 * StorageRequest stores these as query parameters and later groups them by name.
 */
using System;
using System.Data.Common;

namespace App.DateFormatting
{
    internal sealed class HeaderEntry : ICloneable
    {
        private TextBuffer name = new TextBuffer();
        private TextBuffer value = new TextBuffer();

        public HeaderEntry()
        {
        }

        public string GetName()
        {
            string result = name.c();
            return result;
        }

        public string GetValue()
        {
            string result = this.value.c();
            return result;
        }

        public void SetName(string text)
        {
            name.D(text);
        }

        public void SetValue(string text)
        {
            this.value.D(text);
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone refers to the same two TextBuffer
        /// objects as the original rather than to new ones.
        /// </summary>
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
