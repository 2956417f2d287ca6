/*
 * A plain record of five public fields. SkG and SkO read I, W and dpf from it.
 */
namespace rxo220u {

    internal class SZY {
        public int Y;
        public int J;
        public string I;
        public string W;
        public string dpf;
    }

}
