namespace QueryEngine {
	internal class ProxySink :ProxySinkBase {
		/// <summary>
		/// With no argument, a null target is handed to the base constructor.
		/// </summary>
		public ProxySink() :this((ProxyTarget)null) {
		}

		public ProxySink(ProxyTarget target) :base(target) {
		}
	}

}
