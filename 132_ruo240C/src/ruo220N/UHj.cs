/*
 * Walks a result stream token by token. rk stops at each row and reports it, and w skips to the
 * next set of rows by calling rk until the shared state field changes. Code 255 sets Done, 129
 * replaces the column metadata and sets Rows, and 121 sets ReturnStatus. Codes 121 and 172 are
 * also kept in dah, and other codes are read past.
 */
namespace ruo220N {
	internal sealed partial class UHj : USb {
		
		private UHj.HO state;

		/// <summary>
		/// Starts in Rows when the inherited metadata already has columns, so rk can return rows at
		/// once; otherwise it starts in None.
		/// </summary>
		public UHj(Uek b, Ult conn) : base(b, conn) {
			bool flag = base.l.L.Length > 0;
			if (flag) {
				this.state = UHj.HO.Rows;
				return;
			}
			this.state = UHj.HO.None;
		}

		public override bool rk() {
			bool flag = this.t;
			if (flag) {
				throw UYk.f(null, "The query was canceled.", new object[0]);
			}
			flag = this.daf.Fe();
			bool result;
			if (flag) {
				do {
					UFi uFi = base.w(this.daf, base.y.k);
					// Codes 210 and 209 both mean a row is ready for the caller, and the state is
					// left unchanged.
					flag = uFi.m == 210;
					if (flag) {
						return true;
					}
					flag = uFi.m == 209;
					if (flag) {
						return true;
					}
					flag = uFi.m == 255;
					if (flag) {
						Uwk uwk = (Uwk)uFi;
						this.m = uwk.deb;
						this.state = UHj.HO.Done;
						break;
					}
					flag = uFi.m == 253;
					if (flag) {
						UwO uwO = (UwO)uFi;
						this.m = uwO.I;
					} else {
						flag = uFi.m == 121;
						if (flag) {
							this.state = UHj.HO.ReturnStatus;
							this.dah.Add(uFi);
						} else {
							flag = uFi.m == 172;
							if (flag) {
								this.dah.Add(uFi);
							} else {
								// Code 129 rebuilds the metadata, the value buffer X sized to l.D,
								// and the name-to-index map dag, then switches to Rows.
								flag = uFi.m == 129;
								if (flag) {
									UwY uwY = (UwY)uFi;
									this.l = new UwF(uwY.a);
									this.X = new object[this.l.D];
									this.dag = new nHt<string, int>();
									for (int index = 0; index < this.l.L.Length; index++) {
										this.dag.E(this.l.L[index].Y, index);
									}
									this.state = UHj.HO.Rows;
									break;
								}
							}
						}
					}
					flag = this.daf.Fe();
				} while (flag);
				// Reached after a 255 or 129 token, or when data runs out; in each case rk reports
				// no row.
				this.u.yz(true);
				result = false;
			} else {
				result = false;
			}
			return result;
		}

		public bool w() {
			bool flag = !this.daf.Fe();
			bool result;
			if (flag) {
				result = false;
			} else {
				flag = (this.state == UHj.HO.ReturnStatus);
				if (flag) {
					result = false;
				} else {
					flag = (this.state == UHj.HO.Rows);
					if (flag) {
						// The first loop skips the rest of the current rows until Done. The second
						// skips trailing tokens until a 129 token switches the state back to Rows.
						do {
							this.rk();
						} while (this.state != UHj.HO.Done && this.daf.Fe());
						do {
							this.rk();
						} while (this.state == UHj.HO.Done && this.daf.Fe());
						result = (this.state == UHj.HO.Rows && this.daf.Fe());
					} else {
						flag = (this.state == UHj.HO.Done);
						if (flag) {
							do {
								this.rk();
							} while (this.state == UHj.HO.Done && this.daf.Fe());
							result = (this.state == UHj.HO.Rows);
						} else {
							result = false;
						}
					}
				}
			}
			return result;
		}
	}
}
