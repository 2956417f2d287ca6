namespace fi240Q {
    internal class jY : jN {
        /// <summary>
        /// Defaults to 1; ToString hands its current value to je along with this instance.
        /// </summary>
        internal int F = 1;

        internal jY() { }

        public override string ToString() {
            je formatter = new je(this, this.F);
            string result = formatter.ToString();
            return result;
        }
    }
}
