using System;

namespace App.ConnectionMetadata {
    internal sealed class TextBufferSet : ICloneable {
        /// <summary>
        /// Calls o on each of the nine buffers and sets count back to 0. The buffers are the same
        /// objects before and after, so any clone made earlier sees the effect of o on them too.
        /// </summary>
        public void ResetAll() {
            primary.o();
            secondary.o();
            tertiary.o();
            quaternary.o();
            count = 0;
            quinary.o();
            senary.o();
            septenary.o();
            octonary.o();
            nonary.o();
        }

        /// <summary>
        /// Each string getter returns whatever J produces for its own buffer field. Primary through
        /// nonary each map to one field of the same name.
        /// </summary>
        public string GetPrimary() {
            string result = primary.J();
            return result;
        }

        public string GetSecondary() {
            string result = secondary.J();
            return result;
        }

        public string GetTertiary() {
            string result = tertiary.J();
            return result;
        }

        public string GetQuaternary() {
            string result = quaternary.J();
            return result;
        }

        public int GetCount() {
            int result = count;
            return result;
        }

        public string GetQuinary() {
            string result = quinary.J();
            return result;
        }

        public string GetSenary() {
            string result = senary.J();
            return result;
        }

        public string GetSeptenary() {
            string result = septenary.J();
            return result;
        }

        public string GetOctonary() {
            string result = octonary.J();
            return result;
        }

        public string GetNonary() {
            string result = nonary.J();
            return result;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The clone gets its own copy of count, but it
        /// shares the same nine ByteBuffer instances with the original.
        /// </summary>
        public object Clone() {
            object result = MemberwiseClone();
            return result;
        }

        /// <summary>
        /// The field initializers create every buffer when the object is constructed, so the
        /// getters and ResetAll never meet a null buffer.
        /// </summary>
        private ByteBuffer primary = new ByteBuffer();

        private ByteBuffer secondary = new ByteBuffer();

        private ByteBuffer tertiary = new ByteBuffer();

        private ByteBuffer quaternary = new ByteBuffer();

        /// <summary>
        /// As an int field, count starts at 0 until it is assigned.
        /// </summary>
        private int count;

        private ByteBuffer quinary = new ByteBuffer();

        private ByteBuffer senary = new ByteBuffer();

        private ByteBuffer septenary = new ByteBuffer();

        private ByteBuffer octonary = new ByteBuffer();

        private ByteBuffer nonary = new ByteBuffer();
    }
}
