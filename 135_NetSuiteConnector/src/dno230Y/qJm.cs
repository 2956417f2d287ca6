/*
 * Validates a schema reference and returns a status object that starts at (hen)0 and is set to 1
 * or 2 as checks fail. Structural checks on the resolved item br come first. Only if they pass is
 * metadata fetched through yX over the connection stored by Fz and registered in a qJR, whose f
 * result then sets the status. Most later checks run only while the status is still 0.
 */
using System;
namespace dno230Y {
	internal class qJm : AqV {
			private uo currentConnection;

			public Ate Nx(hec schemaname) {
				AtA validationResult = new AtA((hen)0);
				if(schemaname == null || schemaname.g().b() == null) {
					validationResult.b((hen)1);
					return validationResult;
				}
				AuG br = schemaname.g().b();
				// The first matching branch wins, and any non-zero status here skips the whole
				// fetch block below.
				if(br is AuX || br.hV().J() != null) {
					validationResult.b((hen)1);
				} else if(br.BD().H() > 0) {
					validationResult.b((hen)2);
				} else if(br.BB().H() > 0) {
					validationResult.b((hen)2);
				} else if(br.t()) {
					validationResult.b((hen)2);
				} else if(br.X() > 0) {
					validationResult.b((hen)2);
				}
				qJR srp = new qJR();
				srp.Y(this.currentConnection);
				hem recordcommandresult = null;
				if(validationResult.PN() == (hen)0) {
					try {
						recordcommandresult = yX.s((cq)this.currentConnection, (string)null, (string)null, br.Y(), true, true);
						if(br.hR()) {
							// The main record is fetched again for srp rather than reusing
							// recordcommandresult.
							srp.u(br.hV().O().ToLower(), yX.s((cq)this.currentConnection, (string)null, (string)null, br.Y(), true, true));
							srp.s(br.hV().O(), yX.M((cq)this.currentConnection, br.Y()));
							// Stops at the first related item whose u().J() is non-null and sets
							// 2; items before it stay registered in srp.
							foreach(AJD rf in br.Bc()) {
								if(rf.u().J() != null) {
									validationResult.b((hen)2);
									break;
								}
								hem rec = yX.s((cq)this.currentConnection, (string)null, (string)null, rf.W(), true, true);
								srp.u(rf.u().O().ToLower(), rec);
								srp.s(rf.u().O(), yX.M((cq)this.currentConnection, rf.W()));
							}
						} else {
							if(wn.sT(recordcommandresult.hL("other:namespaceuri"))) {
								validationResult.b((hen)2);
							} else if((br.hm() != null && !wn.sT(recordcommandresult.hL("other:searchname"))) && "GetAll".Equals(recordcommandresult.hL("other:searchname"))) {
								validationResult.b((hen)1);
							}
							srp.u(br.hV().O().ToLower(), recordcommandresult);
							srp.s(br.hV().O(), yX.M((cq)this.currentConnection, br.Y()));
							srp.O((ARX)br);
							if(((int)validationResult.PN() == 0 && !wn.sT(srp.q())) && !wn.sT(recordcommandresult.hL("other:listname"))) {
								validationResult.b((hen)2);
							}
						}
					} catch(System.Exception ex) {
						string message = wn.gC(ex);
						// These three error codes propagate to the caller; any other failure
						// becomes status 1.
						if((message.Contains("INVALID_LOGIN_CREDENTIALS") || message.Contains("WS_CONCUR_SESSION_DISALLWD")) || message.Contains("WS_REQUEST_BLOCKED")) {
							throw ;
						}
						validationResult.b((hen)1);
					}
				}
				if(validationResult.PN() == (hen)0) {
					validationResult.b(srp.f((ARX)br));
				}
				// Applies only when br has no related items, meaning Bc is null or empty.
				if((((int)validationResult.PN() == 0 && (br.Bc() == null || br.Bc().H() == 0)) && ((br.p() > 0 && !wn.sT(recordcommandresult.hL("other:listname"))) || wn.sT(recordcommandresult.hL("other:iscustomtable"))))) {
					validationResult.b((hen)2);
				}
				if(((int)validationResult.PN() == 0 && recordcommandresult != null && !wn.sT(recordcommandresult.hL("other:listname"))) && schemaname.g().b().hm() != null) {
					validationResult.b((hen)2);
				}
				return validationResult;
			}

			/// <summary>
			/// Always returns status 1, whatever br is.
			/// </summary>
			public Ate NF(hec br) {
				AtA validationResult = new AtA((hen)1);
				return validationResult;
			}

			public cq Ni() {
				return this.currentConnection;
			}

			/// <summary>
			/// Stored as uo, so a connection of another type throws InvalidCastException; Nx needs
			/// this set first.
			/// </summary>
			public void Fz(cq connection) {
				this.currentConnection = (uo)connection;
			}

	}

}
