/*
 * Holds one claim as a name, a value and an integer value type that is 2 unless set otherwise;
 * JwtProcessor keeps these in its claims list and writes them into the claims JSON.
 */
using System;

namespace QueryRewriting {

    internal sealed class JwtClaim : AsnCodecBase {
        private int valueType = 2;
        private TextBuffer name = new TextBuffer();
        private TextBuffer value = new TextBuffer();

        public JwtClaim() {
            this.valueType = 2;
        }

        public string GetName() {
            string result = this.name.L();
            return result;
        }

        public void SetName(string text) {
            this.name.k(text);
        }

        public string GetValue() {
            string result = this.value.L();
            return result;
        }

        public void SetValue(string text) {
            this.value.k(text);
        }

        public int GetValueType() {
            int result = this.valueType;
            return result;
        }

        public void SetValueType(int type) {
            this.valueType = type;
        }

        /// <summary>
        /// MemberwiseClone alone would leave the copy sharing both TextBuffers with the original,
        /// so new buffers are made and filled from L(); valueType is carried over by the memberwise
        /// step.
        /// </summary>
        public override object Clone() {
            JwtClaim copy = (JwtClaim)base.MemberwiseClone();
            copy.name = new TextBuffer();
            copy.name.k(this.name.L());
            copy.value = new TextBuffer();
            copy.value.k(this.value.L());
            return copy;
        }

        /// <summary>
        /// Two claims are equal when their name, value and type all match. GetHashCode is derived
        /// from the value type so that equal claims share a hash code.
        /// </summary>
        public override bool Equals(object obj) {
            bool result;
            if (obj is JwtClaim) {
                JwtClaim other = ((JwtClaim)obj);
                result = (other.name.IN(this.name.M()) && other.value.IN(this.value.M()) && other.valueType == this.valueType);
            } else {
                // Anything that is not a JwtClaim falls back to base.Equals.
                result = base.Equals(obj);
            }

            return result;
        }

        public override int GetHashCode() {
            int hashCode = this.valueType.GetHashCode();
            return hashCode;
        }
    }
}
