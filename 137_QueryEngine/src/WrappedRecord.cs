/*
 * Pairs an int Type with a NestedRecord.
 */
namespace QueryEngine {
	using System;

	internal struct WrappedRecord {
		public int Type;
		public QueryEngine.NestedRecord Record;
	}
}
