/*
 * Holds a byte array with a movable read position, an id, an extra length and a final flag.
 * CopyBlock copies from the position without moving it; only SetPosition changes the position.
 */
namespace eo160p
{
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class DataChunk
    {
        private int id;
        internal byte[] data;
        private int position;
        private int extraLength;
        private bool isFinal;

        public DataChunk(int id, byte[] data, int extraLength, bool isFinal)
        {
            this.id = id;
            this.data = data;
            this.position = 0;
            this.extraLength = extraLength;
            this.isFinal = isFinal;
        }

        [SpecialName]
        public int GetId()
        {
            return this.id;
        }

        [SpecialName]
        public int GetPosition()
        {
            return this.position;
        }

        [SpecialName]
        public void SetPosition(int value)
        {
            this.position = value;
        }

        [SpecialName]
        public int GetExtraLength()
        {
            return this.extraLength;
        }

        [SpecialName]
        public bool IsComplete()
        {
            // A chunk is complete when it is marked final, even with bytes left, or when the
            // position has reached the end of the data.
            return (this.isFinal || (this.position >= this.data.Length));
        }

        [SpecialName]
        public int GetRemaining()
        {
            return Math.Max(0, this.data.Length - this.position);
        }

        /// <summary>
        /// Copies up to count bytes from the position into a new array that is extraLength bytes
        /// longer, with the extra tail left zero. Example: length 10, position 7, count 5,
        /// extraLength 2 returns 5 bytes, 3 of them copied. fallback is returned when count is not
        /// positive or the position lies outside the data.
        /// </summary>
        public byte[] CopyBlock(int count, byte[] fallback)
        {
            if (((this.position > -1) && (this.position < this.data.Length)) && (count > 0))
            {
                int length = Math.Min(count, this.data.Length - this.position);
                byte[] destinationArray = new byte[length + this.extraLength];
                Array.Copy(this.data, this.position, destinationArray, 0, length);
                return destinationArray;
            }
            return fallback;
        }
    }
}
