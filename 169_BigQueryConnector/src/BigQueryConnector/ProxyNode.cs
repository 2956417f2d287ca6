namespace BigQueryConnector {
	sealed class ProxyNode : ProxyBase {
		public ProxyNode(object value) : base(null, value) {
		}
		protected internal override WrapperBase CreateWrapper() {
			// Each call builds a new wrapper around this node rather than reusing one.
			WrapperBase wrapper = new ConcreteWrapper(false, this);
			return wrapper;
		}
	}
}
