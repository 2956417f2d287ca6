/*
 * Groups incoming pairs by their first element, giving each record a table that maps a key built
 * from that element to a slot which collects the second elements. EnsureSlot attaches an empty
 * table before RecordPair fills it.
 */
namespace App.FileWriting {
	internal sealed class EntryIndexer : IndexerBase {
		public EntryIndexer(IndexContext p, IndexOptions h) : base(p, h) { }

		protected override IndexerBase.IndexerRun CreateRun(RowSource inner, SlotMap h) {
			IndexerBase.IndexerRun ret = new EntryIndexerRun(inner.da(-1, 1), h);
			return ret;
		}


		private sealed class EntryIndexerRun : IndexerBase.IndexerRun {
			public EntryIndexerRun(Cursor p, SlotMap h) : base(p, h) { }

			public override Record EnsureSlot(RecordList rows, int s, bool dontReuse) {
				Record ret = base.EnsureSlot(rows, s, dontReuse);
				// The table is attached only when rows.Count is not above s after the base call.
				bool b1 = (rows.Count > s);
				if(!b1) {
					KeyTable tot = new KeyTable(J());
					ret.Kj(tot);
				}
				return ret;
			}

			public override Value RecordPair(Record state, Value row) {
				// Any row that is not a ValuePair throws InvalidCastException here.
				ValuePair cons = (ValuePair)row;
				Value partitionValue = cons.Hl(0);
				Value id = cons.Hl(1);

				Key partitionValueWrapper = KeyFactory.L(partitionValue);
				KeyTable tot = (KeyTable)state.nX();
				Slot acc;
				// A key seen for the first time gets a new SlotEntry, starting at 0, that is
				// stored in the table. Later pairs with the same key reuse it.
				bool b = tot.ContainsKey(partitionValueWrapper);
				if(!b) {
					acc = new SlotEntry(0, true, partitionValueWrapper);
					tot.XU(partitionValueWrapper, acc);
				} else {
					acc = tot.na(partitionValueWrapper);
				}
				acc.KU(id);

				return state;
			}
		}
	}
}
