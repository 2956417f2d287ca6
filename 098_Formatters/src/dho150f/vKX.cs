namespace dho150f {
    internal sealed class vKX : Ec
    {
        /// <summary>
        /// Each call builds and returns a new vKL instance, typed as Kb.
        /// </summary>
        public override Kb hl()
        {
            return new vKL();
        }
    }
}
