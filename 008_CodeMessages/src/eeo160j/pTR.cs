namespace eeo160j {
    internal class pTR : CaldaVio {
        public Scm s;

        /// <summary>
        /// Retrieves the SlateSQL phase.
        /// </summary>
        /// <returns>eeo160j.Scn object, representing the SlateSQL phase.</returns>
        public Scn yy() {
            Scn result = null;
            return result;
        }

        /// <summary>
        /// Retrieves the phase result.
        /// </summary>
        /// <returns>eeo160j.Scm object, representing the phase result.</returns>
        public Scm yD() {
            Scm result = s;
            return result;
        }

        /// <summary>
        /// Retrieves the phase commands.
        /// </summary>
        /// <returns>eeo160j.SlF object, representing the phase commands.</returns>
        public SlF<object> yS() {
            SlF<object> result = null;
            return result;
        }
    }
}
