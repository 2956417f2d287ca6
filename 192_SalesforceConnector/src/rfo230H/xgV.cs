/*
 * Mutable result of column resolution, filled by the resolvers and adjusted by xJx.Xm.
 */
namespace rfo230H {
	internal class xgV {
		public string I;
		public string B;
		public string N;
		public string w;
		public string M;
	}
}
