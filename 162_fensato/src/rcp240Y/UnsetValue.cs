namespace rcp240Y {
    internal sealed class UnsetValue
    {
		private UnsetValue() { }
		public static UnsetValue c = new UnsetValue();
	}
}
