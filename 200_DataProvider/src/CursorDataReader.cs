/*
 * Reads the rows of a CachedTable held in memory by moving a position through its row list.
 * GetOrdinal goes through the table's name map, and a shared sentinel object marks missing values.
 */
using System;
using System.IO;

namespace DataProvider {
		internal sealed class CursorDataReader : DataReaderBase {
				public CursorDataReader(CachedTable x) {
						// Starts before the first row, so the first Read lands on row 0. With a
						// null table rowCount stays 0 and Read returns false.
						position = -1;
						this.rowCount = 0;
						if (x == null)
								return;
						this.ordinalMap = x.x();
						this.rows = x.K();
						this.rowCount = this.rows.Length();
						RecordList2<string> bt = x.W();
						// An empty key list leaves keyNames null, so ColumnBinder falls back to
						// its default ordinals.
						if (bt != null && bt.Length() > 0)
								keyNames = bt.ToArray();
						ConnectionSettings5[] cy = x.C();
						int cy_l = cy.Length;
						names = new string[cy_l];
						for (int i = 0; i < cy_l; i++)
								names[i] = cy[i].GetPassword();
				}

				public override int GetOrdinal(string x) {
						if (ordinalMap == null)
								return -1;
						if (ordinalMap.ContainsKey(x))
								return (int) ordinalMap.Y(x);
						// The exact name is tried first, then its lower-case form.
						x = x.ToLower();
						if (ordinalMap.ContainsKey(x))
								return (int) ordinalMap.Y(x);
						return -1;
				}

				public override bool Read() {
						if (++position < this.rowCount) {
								current = this.rows.GetAt(position);
								return true;
						}
						return false;
				}

				public override string[] GetNames() => names;

				public override string[] GetKeyNames() => keyNames;

				/// <summary>
				/// Returns the number of rows in the table, not a column count.
				/// </summary>
				public override int GetFieldCount() => this.rowCount;

				public override bool IsNull(int i) {
						if (current != null) {
								string value = current.Lf(i);
								// The sentinel is found by reference identity, not by string
								// equality.
								if (object.ReferenceEquals(SGG.k, value))
										return true;
								return value != null;
						}
						return true;
				}

				public override string GetString(int i) {
						if (current != null) {
								string value = current.Lf(i);
								if (object.ReferenceEquals(SGG.k, value))
										return null;
								return value;
						}
						return null;
				}

				public override int GetBytes(int i, byte[] bb, int i1, int i2) {
						if (current == null)
								return -1;
						object obj;
						// When a name map exists, each row must be a SchemaRowWrapper, or the cast
						// throws InvalidCastException.
						if (ordinalMap != null)
								obj = ((SchemaRowWrapper) this.current).q().ON().q(i);
						else
								obj = this.current.Lf(i);
						// -1 covers three cases: no current row, the sentinel, and any value that
						// is not a DataStream. I/O failures are rethrown as DetailedException.
						if (object.ReferenceEquals(SGG.k, obj))
								return -1;
						if (obj is DataStream)
								try {
										return ((DataStream) obj).U(bb, i1, i2);
								} catch (System.IO.IOException vhc) {
										throw new DetailedException(null, StringUtil.xB(vhc), vhc);
								}
						return -1;
				}

				public override void Close() {
						// After Close, GetOrdinal returns -1.
						this.ordinalMap = null;
						this.rows = null;
				}

				private RecordList2<AttributeCollection2> rows;

				private CookieJar ordinalMap;

				private int position;

				private AttributeCollection2 current;

				private int rowCount;

				private string[] names;

				private string[] keyNames;
		}
}
