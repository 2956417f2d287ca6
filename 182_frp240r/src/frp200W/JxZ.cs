/*
 * An exception type with no message or data of its own.
 */
using System;
namespace frp200W  {
	sealed class JxZ : Exception {
		public JxZ() {
		}
	}
}
