/*
 * Reuses the REST handler behaviour of IHH without any changes.
 */
namespace ixberia {
	internal class IHj : IHH {
		public IHj() {
		}
	}
}
