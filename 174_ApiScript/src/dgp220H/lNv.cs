namespace dgp220H {
    /// <summary>
    /// F is the name or "*"; D is the parsed depth.
    /// </summary>
    internal sealed class lNv {
        public string F;
        public int D;
    }
}
