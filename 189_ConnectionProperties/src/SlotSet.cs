/*
 * Keeps nine text builders and an integer count; each Read method returns one builder's current
 * text through GetText, Reset clears every builder and zeroes the count, and Clone makes a shallow
 * copy.
 */
using System;

namespace ConnectionProperties {
    internal sealed class SlotSet: ICloneable {
        /// <summary>
        /// Within this class only Reset assigns this, setting it to zero.
        /// </summary>
        private int count;

        /// <summary>
        /// Resets the existing builders in place rather than replacing them, so a clone sharing
        /// them would also see them cleared.
        /// </summary>
        public void Reset() {
            primary.Reset();
            secondary.Reset();
            tertiary.Reset();
            quaternary.Reset();
            count = 0;
            quinary.Reset();
            senary.Reset();
            septenary.Reset();
            octary.Reset();
            nonary.Reset();
        }

        public string ReadPrimary() {
            string result = primary.GetText();
            return result;
        }

        public string ReadSecondary() {
            string result = secondary.GetText();
            return result;
        }

        public string ReadTertiary() {
            string result = tertiary.GetText();
            return result;
        }

        public string ReadQuaternary() {
            string result = quaternary.GetText();
            return result;
        }

        public int Count() {
            int result = count;
            return result;
        }

        public string ReadQuinary() {
            string result = quinary.GetText();
            return result;
        }

        public string ReadSenary() {
            string result = senary.GetText();
            return result;
        }

        public string ReadSeptenary() {
            string result = septenary.GetText();
            return result;
        }

        public string ReadOctary() {
            string result = octary.GetText();
            return result;
        }

        public string ReadNonary() {
            string result = nonary.GetText();
            return result;
        }

        /// <summary>
        /// MemberwiseClone copies field values only, so if TextBuilder is a reference type, the
        /// clone shares these builder instances.
        /// </summary>
        public object Clone() {
            object result = MemberwiseClone();
            return result;
        }

        /// <summary>
        /// Field initializers run at construction, so each new SlotSet starts with nine separate
        /// builders.
        /// </summary>
        private TextBuilder primary = new TextBuilder();
        private TextBuilder secondary = new TextBuilder();
        private TextBuilder tertiary = new TextBuilder();
        private TextBuilder quaternary = new TextBuilder();
        private TextBuilder quinary = new TextBuilder();
        private TextBuilder senary = new TextBuilder();
        private TextBuilder septenary = new TextBuilder();
        private TextBuilder octary = new TextBuilder();
        private TextBuilder nonary = new TextBuilder();
    }
}
