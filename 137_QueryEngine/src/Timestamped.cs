/*
 * Exposes a timestamp field through a virtual getter; Placeholder is an empty sealed class with
 * one static instance.
 */
using System;
namespace QueryEngine {
	using QueryEngine;
	internal class Timestamped {
		static Placeholder placeholder = new Placeholder();
		DateTime timestamp;
		public virtual DateTime GetTimestamp() {
			return timestamp;
		}
	}
	internal sealed class Placeholder {
	}
}
