/*
 * Adapts a ResultSet and its EvdeFenStatement to DataReaderBase. Read and the value calls go
 * straight to the result set, and failures other than bpV are rethrown as DetailedException.
 */
using System;

namespace DataProvider {
		internal sealed class ResultSetDataReader : DataReaderBase {
				public ResultSetDataReader(EvdeFenStatement x, ResultSet D) {
						statement = x;
						resultSet = D;
						ConnectionSettings5[] qqes = null;
						int num = 0;
						try {
								qqes = this.resultSet.Rc();
								num = qqes.Length;
						}
						catch (System.Exception) {
						}
						// If reading the column metadata throws, num stays 0 and the reader
						// reports no names.
						names = new string[num];
						for (int i = 0; i < num; i++)
								names[i] = qqes[i].GetPassword();
				}

				public override int GetOrdinal(string x) {
						if (resultSet != null)
								try {
										// Metadata is fetched again on each call and matched with
										// StringSlicer.I. Any exception yields -1.
										ConnectionSettings5[] qqes = resultSet.Rc();
										int num = ((qqes != null) ? qqes.Length : 0);
										for (int i = 0; i < num; i++) {
												ConnectionSettings5 column = qqes[i];
												if (StringSlicer.I(x, column.GetPassword()))
														return i;
										}
								}
								catch (System.Exception) {
								}
						return -1;
				}

				public override bool Read() {
						if (resultSet != null)
								try {
										return this.resultSet.Ri();
								}
								catch (System.Exception ex) {
										throw new DetailedException(null, StringUtil.xB(ex), ex);
								}
						return false;
				}

				public override string[] GetNames() => names;

				/// <summary>
				/// There are no key names, so ColumnBinder uses its default ordinals.
				/// </summary>
				public override string[] GetKeyNames() => null;

				public override int GetFieldCount() => throw ErrorFactory5.d("NotImplemented", "This feature is not yet implemented.", new object[0]);

				public override bool IsNull(int i) {
						if (resultSet != null)
								try {
										// The result of Ve is not used: true means Ve completed,
										// false means it threw bpV. The bpV clause must come
										// before the general catch, or the compiler rejects it.
										this.resultSet.Ve(i);
										return true;
								}
								catch (bpV) {
										return false;
								}
								catch (System.Exception ex) {
										throw new DetailedException(null, StringUtil.xB(ex), ex);
								}
						return false;
				}

				public override string GetString(int i) {
						if (resultSet != null)
								try {
										// Values are fetched with code 16 and cast to string. A
										// bpV gives null.
										return (string) this.resultSet.eP(i, 16);
								}
								catch (bpV) {
								}
								catch (System.Exception ex) {
										throw new DetailedException(null, StringUtil.xB(ex), ex);
								}
						return null;
				}

				public override int GetBytes(int i, byte[] bb, int i1, int i2) => throw ErrorFactory5.d(null, "Not Implemented.", new object[0]);

				public override void Close() {
						System.Exception ex;
						try {
								// Each close has its own try, so the statement is closed even when
								// closing the result set throws. Neither exception leaves Close.
								this.resultSet.RP();
						}
						catch (System.Exception se) {
								ex = se;
						}
						try {
								this.statement.wh();
						}
						catch (System.Exception ex2) {
								ex = ex2;
						}
				}

				private ResultSet resultSet;

				private EvdeFenStatement statement;

				private string[] names;
		}
}
