namespace rcp240Y {
    internal sealed class COs
    {
		private COs() { }
		public static COs c = new COs();
	}
}
