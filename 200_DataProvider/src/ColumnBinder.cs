/*
 * Fills ordinals and names for the columns array from a reader. When the reader has key names,
 * each is mapped to an ordinal; otherwise every non-null column that passes IsColumnHidden is
 * used.
 */
namespace DataProvider {
		internal class ColumnBinder {
				public virtual void Initialize() {
				}

				public virtual void Seek(int i) {
				}

				public void SetOrdinals(int[] i) {
						ordinals = i;
						names = new string[ordinals.Length];
						// Each ordinal must be a valid index into columns, so a -1 from GetOrdinal
						// would throw here.
						for (int j = 0; j < ordinals.Length; j++)
								names[j] = columns[ordinals[j]].GetPassword();
				}

				protected internal virtual void Bind(DataReaderBase x) {
						// Without columns nothing is bound, and ordinals and names keep their
						// earlier values.
						if (columns == null)
								return;
						string[] qb = x.GetKeyNames();
						if (qb != null) {
								ordinals = new int[qb.Length];
								for (int i = 0; i < qb.Length; i++)
										ordinals[i] = x.GetOrdinal(qb[i]);
								SetOrdinals(ordinals);
								return;
						}
						SetOrdinals(GetDefaultOrdinals());
				}

				private int[] GetDefaultOrdinals() {
						RecordList2<int> k = new RecordList2<int>();
						for (int i = 0; i < columns.Length; i++) {
								if (columns[i] == null)
										continue;
								// The default check is AllowBatch, and subclasses can override
								// which columns are picked.
								if (this.IsColumnHidden(columns[i]))
										k.Add(i);
						}
						int[] n = new int[k.Length()];
						for (int i = 0; i < k.Length(); i++)
								n[i] = k.GetAt(i);
						return n;
				}

				protected internal virtual bool IsColumnHidden(ConnectionSettings5 i) => i.AllowBatch();

				public string[] names;

				public int[] ordinals;

				public readonly ConnectionSettings5[] columns;
		}
}
