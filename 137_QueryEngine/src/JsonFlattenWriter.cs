/*
 * Flattens JSON into name/value pairs as the parser reports values and element starts and ends.
 * Value hands text to F, StartElement builds paths in KeyPaths and dik from the parser stack, and
 * EndElement emits pairs through EmitPair for elements within the EmitNames depth limit.
 * WriteValue writes values directly under PathState's path. Exceptions in these callbacks are
 * stored in pendingException rather than thrown, and StartElement stops doing any work while one
 * is pending.
 */
using System;
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using gic;
using dds230n;
using dds230s;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal partial class JsonFlattenWriter : JsonStream {
		// Methods
		public override SyncHashtable<string, string> GetStreamContent() {
			SyncHashtable<string, string> content = this.Writer.M();
			return content;
		}
		public override void SetElementMap(ConnectionContext3 map) {
			// This writer never accepts an element map; the call always throws and names the
			// stream classes to use instead.
			throw new CdcException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}
		public override void SetIgnoreCase(bool ignoreCase) {
			base.SetIgnoreCase(ignoreCase);
			// dik is updated together with the base so that both use the same case setting.
			this.dik.A(ignoreCase);
		}
		public override void Value(string value) {
			base.Value(value);
			try {
				bool keyPaths = this.KeyPaths.S();
				if (!keyPaths) {
					this.F.Py(value);
				}
			} catch (System.Exception ex) {
				// The exception is kept rather than rethrown, so parsing continues. Because
				// StartElement then returns early, no further paths are built.
				this.pendingException = ex;
			}
		}
		public override void StartElement(string name) {
			string path;
			int index;
			string arrayPath;
			// Returns before even the base StartElement runs once an earlier callback has failed.
			bool flag = this.pendingException == null;
			if (!flag) {
				return;
			}

			base.StartElement(name);
			name = this.ResolveCurrentName(name);
			flag = this.Writer.x();
			if (!flag) {
				return;
			}

			// Returns when repeat paths exist, an array is open, and PathState.S() equals the
			// length of Writer.n().
			flag = !this.HasRepeatPaths || !this.ArrayOpened || !(this.PathState.S() == this.Writer.n().Length);
			if (!flag) {
				return;
			}

			// Two routes follow. When KeyPaths.S() is true, paths come from PathState; otherwise
			// they are built in dik from the parser stack. Either way, a path is added to KeyPaths
			// and, when C is set, is also recorded in ExcludedPaths as object or array.
			try {
				flag = !this.KeyPaths.S();
				if (!flag) {
					flag = !this.ObjectOpened || this.O;
					if (!flag) {
						flag = this.PathState.S() <= this.Writer.n().Length;
						if (!flag) {
							path = this.PathState.ToString();
							this.KeyPaths.R(path);
							flag = !this.C;
							if (!flag) {
								this.ExcludedPaths.Put(path, "object");
							}
						}
					} else {
						flag = !this.ArrayOpened;
						if (!flag) {
							flag = this.PathState.S() <= this.Writer.n().Length;
							if (!flag) {
								path = this.PathState.ToString();
								this.KeyPaths.R(path);
								flag = !this.C;
								if (!flag) {
									this.ExcludedPaths.Put(path, "array");
								}
								flag = !this.HasNameLimit();
								if (!flag) {
									flag = this.dik.S() <= 0;
									if (!flag) {
										this.dik.I(this.ResolveNameAt(this.Parser.I() - 2, null));
									} else {
										this.dik.x(path);
									}
								}
							}
						}
					}
				} else {
					flag = this.dik.S() <= 0;
					if (!flag) {
						flag = !this.ArrayOpened && !this.ObjectOpened;
						if (!flag) {
							// Walks back from two below the parser top for as long as
							// JsonPathHelper.H holds. If the entry found there is [, its index
							// goes into dik through U; otherwise dik.M() is called.
							index = this.Parser.I() - 2;
							while (JsonPathHelper.H(this.Parser, index)) {
								index--;
							}
							flag = !this.IsWithinLimit(this.Parser.I(index));
							if (!flag) {
								flag = !this.Parser.C(index).Equals("[");
								if (!flag) {
									this.dik.U(this.Parser.I(index));
								} else {
									this.dik.M();
								}
								flag = this.KeyPaths.e() >= 2;
								if (!flag) {
									flag = !this.ObjectOpened || this.O;
									if (!flag) {
										arrayPath = this.dik.ToString();
										this.KeyPaths.R(arrayPath);
										flag = !this.C;
										if (!flag) {
											this.ExcludedPaths.Put(arrayPath, "object");
										}
									} else {
										flag = !this.ArrayOpened || !this.HasNameLimit();
										if (!flag) {
											arrayPath = this.dik.ToString();
											this.KeyPaths.R(arrayPath);
											flag = !this.C;
											if (!flag) {
												this.ExcludedPaths.Put(arrayPath, "array");
											}
										}
									}
								}
							} else {
								this.dik.I();
							}
						} else {
							this.dik.I(name);
						}
					}
				}

				// When KeyPaths.S() is false, the name two below the parser top is passed to
				// KeyPaths.Q if an array is open, or to KeyPaths.g if an object is open.
				flag = this.KeyPaths.S();
				if (!flag) {
					flag = !this.ArrayOpened;
					if (!flag) {
						this.KeyPaths.Q(this.ResolveNameAt(this.Parser.I() - 2, null));
					} else {
						flag = !this.ObjectOpened;
						if (!flag) {
							this.KeyPaths.g(this.ResolveNameAt(this.Parser.I() - 2, null));
						}
					}
				}
			} catch (System.Exception ex) {
				this.pendingException = ex;
			}
		}
		public override void EndElement(string element) {
			// The outer finally calls F.W(0) on every exit, including after an exception has been
			// stored.
			try {
				try {
					string name = this.ResolveCurrentName(element);
					bool isIndex = StringUtil.wF(name);
					int depth;
					bool flag = this.KeyPaths.S();
					if (!flag) {
						// A closing ] or } ends a group in KeyPaths. When KeyPaths.B() is true,
						// its C() and F() pair is emitted and KeyPaths.O() is called; for ] only,
						// ValuePending is also cleared.
						flag = !name.Equals("]");
						if (!flag) {
							this.KeyPaths.W();
							flag = !this.KeyPaths.B();
							if (!flag) {
								this.EmitPair(this.KeyPaths.C(), this.KeyPaths.F());
								this.KeyPaths.O();
								this.ValuePending = false;
							}
						} else {
							flag = !name.Equals("}");
							if (!flag) {
								this.KeyPaths.d();
								flag = !this.KeyPaths.B();
								if (!flag) {
									this.EmitPair(this.KeyPaths.C(), this.KeyPaths.F());
									this.KeyPaths.O();
								}
							} else {
								// Other names are processed only when the name is an index or
								// Parser.T() is neither 0 nor 1. Pairs from dik are emitted only
								// while KeyPaths.e() is below 2 and dik holds something.
								flag = !isIndex && (this.Parser.T() == 0 || this.Parser.T() == 1);
								if (!flag) {
									flag = this.KeyPaths.e() >= 2 || !(this.dik.S() > 0);
									if (!flag) {
										flag = !isIndex;
										if (!flag) {
											depth = this.Parser.I(this.Parser.I() - 1);
											flag = !this.IsWithinLimit(depth);
											if (!flag) {
												this.dik.U(depth);
												this.EmitPair(this.dik.ToString(), this.PendingValue);
												this.dik.R();
											}
										} else {
											this.EmitPair(this.dik.ToString(), this.PendingValue);
										}
									}
									flag = this.KeyPaths.B();
									if (!flag) {
										this.KeyPaths.I(name, this.F.ToString());
									}
								}
							}
						}
					} else {
						// Without key paths, an index name at the Writer.n() depth appends that
						// depth to PathState, emits the pair with PendingValue, and then calls
						// PathState.R(). For example, depth 2 is emitted when EmitNames is 3 but
						// not when it is 2.
						flag = !isIndex || !(this.PathState.S() == this.Writer.n().Length);
						if (!flag) {
							depth = this.Parser.I(this.Parser.I() - 1);
							flag = !this.IsWithinLimit(depth);
							if (!flag) {
								this.PathState.U(depth);
								this.EmitPair(this.PathState.ToString(), this.PendingValue);
								this.PathState.R();
							}
						}
					}

					// dik.R() runs for every name that is not an index, after any pair has been
					// emitted.
					flag = isIndex;
					if (!flag) {
						this.dik.R();
					}

					base.EndElement(element);
				} catch (System.Exception ex) {
					this.pendingException = ex;
				}
			} finally {
				this.F.W(0);
			}
		}
		protected internal override void WriteValue(string value) {
			string path = this.PathState.ToString();
			// LastValue is updated only when no page has started, ExcludedPaths has keys, and
			// JsonPathBuilder.T matches the current path against them.
			bool skip = this.PageStarted || base.ExcludedPaths.GetKeys() <= 0 || !JsonPathBuilder.T(base.ExcludedPaths, path);
			if (!skip) {
				this.LastValue = this.PendingValue;
			}

			// Values are written under the full path only when Writer.x() and KeyPaths.S() are
			// both true; otherwise pairs come only from EndElement.
			skip = !this.Writer.x() || !this.KeyPaths.S();
			if (!skip) {
				this.Writer.x(path, this.PendingValue);
			}
		}
		/// <summary>
		/// Every emit in this class goes through this virtual method, except the write in
		/// WriteValue, which calls Writer.x directly.
		/// </summary>
		protected internal virtual void EmitPair(string name, string value) {
			this.Writer.x(name, value);
		}
		private bool HasNameLimit() {
			// Only zero means there is no limit, so a negative EmitNames also counts here.
			bool result = !(this.EmitNames == 0);
			return result;
		}
		private bool IsWithinLimit(int depth) {
			// A negative EmitNames admits any depth. Otherwise the depth must be below it; for
			// example, EmitNames 3 admits depths 0, 1 and 2.
			bool result = this.EmitNames < 0 || depth < this.EmitNames;
			return result;
		}
	}
}
