/*
 * Configures and runs a call element that invokes a named operation and renders its result items.
 * The constructor maps the element's attributes onto expression fields and rejects bad
 * combinations, and GU sorts special child elements into handler fields. Each DC run calls r
 * first, which resets per-run state, evaluates the expressions into request settings, paging
 * values and output, meta and input items, and pushes them onto the context p. Items then pass
 * through Un, which applies the paging window and either records them for the cache list K (d) or
 * renders them through the child tags (a). Errors go to the catch handlers in O through l, and any
 * unhandled one is kept in bqf. DC's finally block undoes r's pushes, then rethrows bqf.
 */
using EvdeFen.ODBCm.PowerShell;
using EvdeFen.ODBCm;


using System;
using System.IO;
using System.Management.Automation;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Xml.XPath;

namespace rpo150X
{
	/// <summary>
	/// Fields hold two kinds of state: attribute expressions set once by the constructor, and
	/// per-run values that r resets at the start of every DC.
	/// </summary>
	internal class CoC : Cql, Cok, CqS
	{
		/// <summary>
		/// Catch handlers added by GU, tried in list order by l.
		/// </summary>
		protected internal CHM O;

		protected internal CSS bpo;

		protected internal CSS i;

		protected internal CSS bpp;

		/// <summary>
		/// Set by Un when an item arrives; DC uses it to pick bpt (items seen) or E (no items).
		/// </summary>
		protected internal bool bpq;

		protected internal Col P;

		protected internal CSS N;

		protected internal Col bpu;

		protected internal CSS j;

		protected internal CSS h;

		protected internal CyH bpv;

		protected internal Col U;

		protected internal Col bpw;

		protected internal Col S;

		protected internal CSS bpx;

		public CSS bpz;

		protected internal CSS bqa;

		protected internal CSS bqe;

		protected internal bool bqg;

		protected internal bool L;

		protected internal bool b;

		protected internal bool bqh;

		protected internal CSS bqk;

		protected internal CSS bql;

		private string ignorePrefix;

		protected internal string m = null;

		protected internal string e = null;

		protected internal CSS bpl = null;

		protected internal CSi Y = null;

		private bool writeItemOutput = false;

		public string bpm = null;

		protected internal bool bpn = false;

		protected internal Cql E = null;

		protected internal bool g = false;

		protected internal string bpr = null;

		protected internal CSd v = null;

		protected internal Ceg M = null;

		protected internal CSS X = null;

		protected internal bool s = false;

		protected internal int bps = 0;

		protected internal Car bpt = null;

		/// <summary>
		/// Copied from the element in the constructor and handed to p.OX at the start of each run.
		/// </summary>
		protected internal int o = 1;

		/// <summary>
		/// Receives the "_op", "_index" and "_separator" attributes, and the bpm key; r links it
		/// into S through S.Gp.
		/// </summary>
		protected internal Col V = new Col("rsb:call magicattrs");

		public string D = "_meta";

		public Cqp F = null;

		protected internal string bpy = null;

		public string bqb = "_out";

		/// <summary>
		/// Page number (bqc) and page size (n) of the paging window that Un applies; n stays -1
		/// when paging is off.
		/// </summary>
		protected internal int bqc = 1;

		protected internal int n = -1;

		/// <summary>
		/// True when a page or pagesize attribute turned paging on in r.
		/// </summary>
		protected internal bool bqd = false;

		/// <summary>
		/// Pending error, set by l when no handler claims it and rethrown at the end of DC.
		/// </summary>
		protected internal CoT bqf = null;

		protected internal Cqg bqi = null;

		/// <summary>
		/// Items collected by d for the cache; index 0 is reserved for one copy of p.kk().
		/// </summary>
		protected internal CHM K = null;

		protected internal string bqj = null;

		/// <summary>
		/// Value of p.bte.bnz saved by r and written back in DC's finally, because an authtoken
		/// attribute overwrites it for the run.
		/// </summary>
		private string previousAuthToken = null;

		private CeJ requestSettings = new CeJ();
		/// <summary>
		/// Set only after r has passed requestSettings to p.O, so DC's finally calls p.N with it
		/// only when that step was reached.
		/// </summary>
		private bool hasRequestSettings = false;

		private CSS separator = null;

		private CSS proxyHost = null;

		private CSS proxyPort = null;

		private CSS proxyUser = null;

		private CSS proxyPassword = null;

		private CSS proxyAuthType = null;

		private CSS proxySslType = null;

		public CoC()
		{
		}

		public CoC(CyH p)
		{
			this.bpq = false;
			this.bpv = p;
			// This line ties the expressions created below to the element p.
			this.o = this.bpv.clj;
			this.O = new CHM();
			// Default meta item name; a "meta" attribute replaces it.
			this.j = new CSS("_meta", this.bpv);
			CHi attributes = p.clg.g();
			while (attributes.Do())
			{
				Cyv attribute = (Cyv)attributes.DL();
				string name = attribute.B();
				string value = attribute.g();
				// An attribute whose value satisfies Ceq.a sets nothing and goes through none of
				// the checks below.
				bool flag = Ceq.a(value);
				if (!flag)
				{
					// Matched on a lowercased prefix, so both "op" and "operation" set the
					// operation expression; this test runs before all the others.
					flag = !name.ToLower().StartsWith("op");
					if (!flag)
					{
						this.bpz = new CSS(value, this.bpv);
					}
					else
					{
						flag = !CMo.N(name, "in") && !CMo.N(name, "input");
						if (!flag)
						{
							this.N = new CSS(value, this.bpv);
						}
						else
						{
							flag = !CMo.N(name, "out") && !CMo.N(name, "output");
							if (!flag)
							{
								this.bpx = new CSS(value, this.bpv);
							}
							else
							{
								flag = !CMo.N(name, "meta");
								if (!flag)
								{
									this.j = new CSS(value, this.bpv);
								}
								else
								{
									flag = !CMo.N(name, "return") && !CMo.N(name, "diff");
									if (!flag)
									{
										this.bpo = new CSS(value, this.bpv);
									}
									else
									{
										flag = !CMo.N(name, "format");
										if (!flag)
										{
											this.X = new CSS(value, this.bpv);
										}
										else
										{
											// The value must parse through Ceq.HE into a feed that
											// has neither u nor m set; only its T part is kept as
											// the feed name.
											flag = !CMo.N(name, "cache") && !CMo.N(name, "save");
											if (!flag)
											{
												CeS feed = Ceq.HE(value);
												flag = (feed != null) && !feed.u && !feed.m;
												if (!flag)
												{
													throw new Coy("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, this.bpv);
												}
												this.bpr = feed.T;
											}
											else
											{
												flag = !CMo.N(name, "page");
												if (!flag)
												{
													this.i = new CSS(value, this.bpv);
												}
												else
												{
													flag = !CMo.N(name, "ignoreprefix");
													if (!flag)
													{
														this.ignorePrefix = value;
													}
													else
													{
														flag = !CMo.N(name, "user");
														if (!flag)
														{
															this.bqk = new CSS(value, this.bpv);
														}
														else
														{
															flag = !CMo.N(name, "authtoken");
															if (!flag)
															{
																this.bql = new CSS(value, this.bpv);
															}
															else
															{
																flag = !CMo.N(name, "httpMethod");
																if (!flag)
																{
																	this.h = new CSS(value, this.bpv);
																}
																else
																{
																	flag = !CMo.N(name, "password");
																	if (!flag)
																	{
																		this.bqe = new CSS(value, this.bpv);
																	}
																	else
																	{
																		// Prefix test on the raw name, so "sep" and
																		// "separator" both match.
																		flag = !name.StartsWith("sep");
																		if (!flag)
																		{
																			this.separator = new CSS(value, this.bpv);
																		}
																		else
																		{
																			flag = !CMo.N(name, "http_headers");
																			if (!flag)
																			{
																				this.bqa = new CSS(value, this.bpv);
																			}
																			else
																			{
																				flag = !CMo.N(name, "authtype");
																				if (!flag)
																				{
																					this.bpl = new CSS(value, this.bpv);
																					// The literal value must be basic or digest unless
																					// bpl.M() holds; r checks the evaluated value again
																					// on every run.
																					flag = this.bpl.M() || CMo.N(value, "basic") || CMo.N(value, "digest");
																					if (!flag)
																					{
																						throw new Coy("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.bpv);
																					}
																				}
																				else
																				{
																					flag = !CMo.N(name, "pagesize");
																					if (!flag)
																					{
																						this.bpp = new CSS(value, this.bpv);
																					}
																					else
																					{
																						// item sets the input and the output expression to
																						// the same value, so it cannot follow an in/out
																						// attribute already seen.
																						flag = !CMo.N(name, "item");
																						if (!flag)
																						{
																							flag = this.N == null && this.bpx == null;
																							if (!flag)
																							{
																								throw new Coy("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", this.bpv);
																							}
																							this.N = new CSS(value, this.bpv);
																							this.bpx = new CSS(value, this.bpv);
																						}
																						else
																						{
																							flag = !CMo.N(name, "proxyHost");
																							if (!flag)
																							{
																								this.proxyHost = new CSS(value, this.bpv);
																							}
																							else
																							{
																								flag = !CMo.N(name, "proxyPort");
																								if (!flag)
																								{
																									this.proxyPort = new CSS(value, this.bpv);
																								}
																								else
																								{
																									flag = !CMo.N(name, "proxyuser");
																									if (!flag)
																									{
																										this.proxyUser = new CSS(value, this.bpv);
																									}
																									else
																									{
																										flag = !CMo.N(name, "proxyPassword");
																										if (!flag)
																										{
																											this.proxyPassword = new CSS(value, this.bpv);
																										}
																										else
																										{
																											flag = !CMo.N(name, "proxyAuthType");
																											if (!flag)
																											{
																												this.proxyAuthType = new CSS(value, this.bpv);
																												flag = this.proxyAuthType.M() || CMo.N(value, "basic") || CMo.N(value, "digest");
																												if (!flag)
																												{
																													throw new Coy("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.bpv);
																												}
																											}
																											else
																											{
																												flag = !CMo.N(name, "proxySSLType");
																												if (!flag)
																												{
																													this.proxySslType = new CSS(value, this.bpv);
																													value = value.ToLower();
																													// The check is a lowercase prefix test, so
																													// "Automatic" passes because it starts with "auto".
																													flag = this.proxySslType.M() || value.StartsWith("auto") || value.StartsWith("always") || value.StartsWith("never") || value.StartsWith("tunnel");
																													if (!flag)
																													{
																														throw new Coy("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.bpv);
																													}
																												}
																												else
																												{
																													// Any name not matched above rejects the whole
																													// element.
																													throw new Coy("rsb:call", "Unknown keyword parameter " + name + ".", this.bpv);
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// F is still null at this point, so this requires an op attribute.
			bool flag2 = this.F != null || this.bpz != null;
			if (!flag2)
			{
				throw new Coy("rsb:call", "The parameter op must be specified.", this.bpv);
			}
			// An httpMethod needs an input item, from either in/input or item.
			flag2 = (this.h == null || this.N != null);
			if (!flag2)
			{
				throw new Coy("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", this.bpv);
			}
			// user, password and authtype must be given all together or not at all.
			flag2 = ((this.bqk == null && this.bqe == null && this.bpl == null) || (this.bqk != null && this.bqe != null && this.bpl != null));
			if (!flag2)
			{
				throw new Coy("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", this.bpv);
			}
			// Proxy credentials follow the same all-or-none rule.
			flag2 = ((this.proxyUser == null && this.proxyPassword == null && this.proxyAuthType == null) || (this.proxyUser != null && this.proxyPassword != null && this.proxyAuthType != null));
			if (!flag2)
			{
				throw new Coy("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", this.bpv);
			}
		}

		/// <summary>
		/// Adds the current item to the cache list K while caching or paging is active. Example:
		/// bpr null, bqd true, s false makes the skip test false, so the item is recorded. Once bpn
		/// is set (by DC's final bpm pass) nothing more is recorded.
		/// </summary>
		protected internal void d(Caa p)
		{
			bool flag = (this.bpr == null && (!this.bqd || this.s)) || this.bpn;
			if (!flag)
			{
				// On the first recorded item, slot 0 receives a copy of p.kk(); later items are
				// appended after it.
				flag = (this.K.N() != 0);
				if (!flag)
				{
					Col col = new Col("rsb:call saved feed - meta");
					col.UE(p.kk(), false);
					this.K.k(0, col);
				}
				try
				{
					Col col2 = new Col("rsb:call saved_feed");
					col2.UE(p.ks(), false);
					this.K.Add(col2);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// When true, a writes p.ks() through p.OO after the child tags have run for each item.
		/// </summary>
		public void a(bool p)
		{
			this.writeItemOutput = p;
		}

		/// <summary>
		/// Runs once before the operation: gives M.Ub the current p.kk() wrapped in a Cay and
		/// writes the returned text to bqi unless Ceq.a rejects it.
		/// </summary>
		protected internal void k(Caa p)
		{
			bool flag = this.M == null || this.bqi == null;
			if (!flag)
			{
				Col col = p.kk();
				// "operation" is set only for the M.Ub call; the finally clears it so it does not
				// stay on p.kk().
				col.nb("operation", this.V.Uo("_op", true));
				try
				{
					string text = this.M.Ub(new Cay(p.kk()), null);
					flag = Ceq.a(text);
					if (!flag)
					{
						this.bqi.Gv(CTf.u(text));
					}
				}
				catch (IOException ex)
				{
					throw new CoT("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + Cyk.u(ex));
				}
				finally
				{
					col.nb("operation", (CHM)null);
				}
			}
		}

		/// <summary>
		/// Counterpart of k that runs after the operation: writes M.mo()'s text to the same stream.
		/// </summary>
		protected internal void t()
		{
			bool flag = this.M == null || this.bqi == null;
			if (!flag)
			{
				try
				{
					string text = this.M.mo();
					flag = Ceq.a(text);
					if (!flag)
					{
						this.bqi.Gv(CTf.u(text));
					}
				}
				catch (IOException)
				{
					throw new CoT("rsb:call", "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary>
		/// Order of a run: r for setup, k, then either the return/diff query c or the operation F,
		/// then t, the after-items tags, the cache store, the optional bpm pass, and cleanup.
		/// </summary>
		public virtual void DC(Caa p)
		{
			bool flag;
			try
			{
				this.r(p);
				this.k(p);
				try
				{
					flag = (this.bpo != null);
					if (flag)
					{
						this.c(p);
					}
					else
					{
						// With paging on, l(p) is called before the operation; with s set, F.Up is
						// skipped.
						flag = this.bqd;
						if (flag)
						{
							this.l(p);
						}
						flag = this.s;
						if (!flag)
						{
							this.F.Up(p, false);
						}
					}
				}
				catch (CoX)
				{
				}
				catch (CoT coT)
				{
					flag = coT is CoX;
					if (!flag)
					{
						// A CoT from the operation goes to the catch handlers; one they do not
						// claim lands in bqf and is thrown from the finally.
						this.l(p, coT);
					}
				}
				catch (Exception e)
				{
					// Other exceptions are wrapped with the operation name: with _op "x" the
					// message reads "Operation x failed with the error: ...", and without _op
					// "Operation failed with the error: ...".
					string text = this.V.Uo("_op", true);
					flag = (text == null);
					if (!flag)
					{
						text += " ";
					}
					else
					{
						text = "";
					}
					throw new Coy("rsb:call", "Operation " + text + "failed with the error: " + Cyk.u(e), this.bpv);
				}
				this.t();
				try
				{
					// The after-items tags run only when no error is pending: bpt if Un received
					// at least one item, E if none did.
					flag = (this.bqf == null);
					if (flag)
					{
						flag = (this.bpq && this.bpt != null);
						if (flag)
						{
							this.bpt.DC(p);
						}
						flag = (!this.bpq && this.E != null);
						if (flag)
						{
							this.E.DC(p);
						}
					}
				}
				catch (CoT coT)
				{
					this.l(p, coT);
				}
				// The cache is stored only when there is a feed name or unfiltered paging, and no
				// pending error.
				flag = ((this.bpr == null && (!this.bqd || this.s)) || this.bqf != null);
				if (!flag)
				{
					this.Q(p);
				}
				// For bpm, V receives the cache key bqj and bpn is set, so Un passes S to a once
				// more and d records nothing further.
				flag = (this.bpm != null);
				if (flag)
				{
					this.V.UZ(this.bpm, this.bqj);
					this.bpn = true;
					this.Un(p, this.S);
				}
			}
			finally
			{
				// Each flag was set in r right after its push (bqg after p.f, L after p.z, bqh
				// after p.Ob, b after p.ON), so only the steps r actually reached are undone.
				flag = this.bqg;
				if (flag)
				{
					p.kW();
				}
				flag = this.L;
				if (flag)
				{
					p.kF();
				}
				flag = this.bqh;
				if (flag)
				{
					p.kx();
				}
				flag = (this.e != null);
				if (flag)
				{
					p.N().l(this.e);
				}
				flag = (this.m != null);
				if (flag)
				{
					p.N().l(this.m);
				}
				flag = this.b;
				if (flag)
				{
					p.kL();
				}
				// Restored unconditionally; r saved it before anything could change it.
				p.bte.bnz = this.previousAuthToken;
				flag = this.hasRequestSettings;
				if (flag)
				{
					p.N(this.requestSettings);
				}
				// Binds the output and meta names back to the items p.r returned for them in r,
				// replacing S and bpu, which r bound there for the run.
				flag = (this.bpx != null && this.bpw != null);
				if (flag)
				{
					string key = Ceq.Hb(this.bpx.Q(p));
					p.N().a(key, this.bpw);
				}
				flag = (this.j != null && this.U != null);
				if (flag)
				{
					string key2 = Ceq.Hb(this.j.Q(p));
					p.N().a(key2, this.U);
				}
				flag = (this.bqf != null);
				if (flag)
				{
					// Thrown last so that all the cleanup above has already happened.
					throw this.bqf;
				}
			}
		}

		/// <summary>
		/// Entry point for each result item: bps counts every item, skipped ones included. With
		/// paging, only items with (bqc-1)*n &lt; bps &lt;= bqc*n pass; for example bqc=2 and n=10
		/// admit items 11 to 20. A null item is ignored.
		/// </summary>
		public void Un(Caa p, Col q)
		{
			this.bps++;
			this.bpq = true;
			bool flag = this.bqd && (this.bps <= (this.bqc - 1) * this.n || this.bps > this.bqc * this.n);
			if (!flag)
			{
				flag = (q == null);
				if (!flag)
				{
					// While bpm is set and its final pass has not run, items are only recorded for
					// the cache, not rendered.
					flag = (this.bpm != null && !this.bpn);
					if (flag)
					{
						this.d(p);
					}
					else
					{
						this.a(p, q);
					}
				}
			}
		}

		/// <summary>
		/// Renders one item: pushes q with p.z and p.Ob, runs the element's child tags in order,
		/// then writes the optional per-item output and records the item through d.
		/// </summary>
		protected internal void a(Caa p, Col q)
		{
			this.V.UZ("_index", string.Concat(this.bps));
			try
			{
				// The separator is "," or the evaluated sep attribute, but the first item gets ""
				// and also triggers v once, so "_separator" is empty only before the first item.
				string text = ",";
				bool flag = this.separator != null;
				if (flag)
				{
					text = this.separator.Q(p);
				}
				p.z(q);
				p.Ob(q);
				flag = !this.g;
				if (flag)
				{
					flag = (this.v != null);
					if (flag)
					{
						this.v.DC(p);
					}
					text = "";
				}
				this.g = true;
				this.V.nb("_separator", text);
				CHM children = this.bpv.r();
				CHi iterator = children.g();
				while (iterator.Do())
				{
					CyH child = (CyH)iterator.DL();
					Cql tag = (Cql)child.b;
					flag = (tag != null);
					if (flag)
					{
						tag.DC(p);
					}
				}
				flag = this.writeItemOutput;
				if (flag)
				{
					p.OO(p.ks());
				}
				flag = (this.M != null && this.bqi != null);
				if (flag)
				{
					this.W(q);
				}
				this.d(p);
			}
			catch (Coi)
			{
			}
			catch (CoT ex)
			{
				this.l(p, ex);
			}
			finally
			{
				try
				{
					// The finally tag Y runs even when the item failed; the inner finally still
					// clears q and pops the two pushes made above.
					bool flag = this.Y != null;
					if (flag)
					{
						this.Y.DC(p);
					}
				}
				finally
				{
					q.Gq("*");
					p.kF();
					p.kx();
					bool flag = this.bqf != null;
					if (flag)
					{
						// bqf is cleared before it is thrown, so DC's finally does not throw the
						// same error a second time.
						CoT pending = this.bqf;
						this.bqf = null;
						throw pending;
					}
				}
			}
		}

		/// <summary>
		/// Per-item form of k: gives Col.d(p, false) to M.DR and writes any returned text to bqi.
		/// </summary>
		protected internal void W(Col p)
		{
			bool flag = this.M == null || this.bqi == null;
			if (!flag)
			{
				try
				{
					string text = this.M.DR(new Cay(Col.d(p, false)));
					flag = Ceq.a(text);
					if (!flag)
					{
						this.bqi.Gv(CTf.u(text));
					}
				}
				catch (IOException ex)
				{
					throw new CoT("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + Cyk.u(ex));
				}
			}
		}

		/// <summary>
		/// Gives the error to each handler in O in turn and runs it, stopping at the first whose
		/// g() reports it handled. If no handler handles it, q becomes the pending error.
		/// </summary>
		protected internal void l(Caa p, CoT q)
		{
			bool flag = false;
			try
			{
				int num = 0;
				while (num < this.O.N())
				{
					Coe handler = (Coe)this.O.M(num);
					handler.a(q);
					handler.DC(p);
					flag = handler.g();
					if (flag)
					{
						break;
					}
					num++;
				}
			}
			catch (CoT ex)
			{
				// A handler that throws replaces the original error with its own.
				this.bqf = ex;
				flag = true;
			}
			// A handler that threw sets flag as well, so its own error stays in bqf.
			if (!flag)
			{
				this.bqf = q;
			}
		}

		protected internal void r(Caa p)
		{
			// Saved before the authtoken below can overwrite p.bte.bnz.
			this.previousAuthToken = p.bte.bnz;
			p.u();
			p.OX(this.o);
			// Every per-run field is reset here, so an instance can run DC again without carrying
			// over paging, flags or a pending error.
			this.g = false;
			this.bpq = false;
			this.bqf = null;
			this.bps = 0;
			this.bqh = false;
			this.L = false;
			this.b = false;
			this.bqg = false;
			this.bpn = false;
			this.bqd = false;
			this.n = -1;
			this.bqc = 1;
			this.hasRequestSettings = false;
			string text = this.bpz.Q(p);
			try
			{
				this.V.nb("_op", text);
				// The operation is resolved by name on every run; a failed load is reported with
				// the evaluated name.
				this.F = Ceq.S(p, this.bpv.E.cmi, text);
			}
			catch (CoT)
			{
				throw new Coy("rsb:call", "Unable to load the operation " + text + ".", this.bpv);
			}
			// bpm without a cache attribute makes "feed" the cache feed name.
			bool flag = this.bpm == null || this.bpr != null;
			if (!flag)
			{
				this.bpr = "feed";
			}
			this.requestSettings.F = this.bpz.Q(p);
			flag = (this.bqk != null);
			if (flag)
			{
				this.requestSettings.o = this.bqk.Q(p);
			}
			flag = (this.bqe != null);
			if (flag)
			{
				this.requestSettings.h = this.bqe.Q(p);
			}
			flag = (this.bql != null);
			if (flag)
			{
				this.requestSettings.v = this.bql.Q(p);
				p.bte.bnz = this.requestSettings.v;
			}
			flag = (this.h != null);
			if (flag)
			{
				this.requestSettings.p = this.h.Q(p);
			}
			flag = (this.bpl != null);
			if (flag)
			{
				// Evaluated authtype maps basic to 0 and digest to 1; any other value throws, even
				// though the constructor check passed.
				string text2 = this.bpl.Q(p);
				flag = !CMo.N(text2, "basic");
				if (!flag)
				{
					this.requestSettings.M = 0;
				}
				else
				{
					flag = !CMo.N(text2, "digest");
					if (!flag)
					{
						this.requestSettings.M = 1;
					}
					else
					{
						throw new Coy("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.bpv);
					}
				}
			}
			flag = (this.bqa != null);
			if (flag)
			{
				this.requestSettings.boh = this.bqa.Q(p);
			}
			flag = (this.proxyHost != null);
			if (flag)
			{
				this.requestSettings.T = this.proxyHost.Q(p);
			}
			flag = (this.proxyPort != null);
			if (flag)
			{
				this.requestSettings.f = Ceq.Uy(this.proxyPort.Q(p));
			}
			flag = (this.proxyUser != null);
			if (flag)
			{
				this.requestSettings.Y = this.proxyUser.Q(p);
			}
			flag = (this.proxyPassword != null);
			if (flag)
			{
				this.requestSettings.n = this.proxyPassword.Q(p);
			}
			flag = (this.proxyAuthType != null);
			if (flag)
			{
				string text2 = this.proxyAuthType.Q(p);
				flag = !CMo.N(text2, "basic");
				if (!flag)
				{
					this.requestSettings.N = 0;
				}
				else
				{
					flag = !CMo.N(text2, "digest");
					if (!flag)
					{
						this.requestSettings.N = 1;
					}
					else
					{
						throw new Coy("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.bpv);
					}
				}
			}
			flag = (this.proxySslType != null);
			if (flag)
			{
				// Case-insensitive prefix mapping: auto→0, always→1, never→2, tunnel→3, so
				// "Tunnel" gives 3.
				string text3 = this.proxySslType.Q(p);
				text3 = text3.ToLower();
				flag = !text3.StartsWith("auto");
				if (!flag)
				{
					this.requestSettings.S = 0;
				}
				else
				{
					flag = !text3.StartsWith("always");
					if (!flag)
					{
						this.requestSettings.S = 1;
					}
					else
					{
						flag = !text3.StartsWith("never");
						if (!flag)
						{
							this.requestSettings.S = 2;
						}
						else
						{
							flag = !text3.StartsWith("tunnel");
							if (!flag)
							{
								this.requestSettings.S = 3;
							}
							else
							{
								throw new Coy("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.bpv);
							}
						}
					}
				}
			}
			p.O(this.requestSettings);
			this.hasRequestSettings = true;
			flag = (this.i != null);
			if (flag)
			{
				// If the page value passes Ceq.HH, bqc is set and paging is switched on; a
				// positive page gets size 10 unless pagesize is positive.
				string text4 = this.i.Q(p);
				flag = Ceq.HH(text4);
				if (flag)
				{
					this.bqc = Ceq.Uy(text4);
					flag = (this.bqc > 0);
					if (flag)
					{
						this.n = 10;
						flag = (this.bpp != null);
						if (flag)
						{
							string text5 = this.bpp.Q(p);
							int num = Ceq.Uy(text5);
							flag = (num > 0);
							if (flag)
							{
								this.n = num;
							}
						}
					}
					this.bqd = true;
				}
			}
			// pagesize alone also enables paging. With no page, "1" is used, and a non-positive
			// size falls back to 10. Example: pagesize=25 with no page gives bqc=1 and n=25, so
			// items 1 to 25 pass.
			flag = (this.bpp != null);
			if (flag)
			{
				string text4 = (this.i != null) ? this.i.Q(p) : "1";
				flag = Ceq.HH(text4);
				if (flag)
				{
					this.bqc = Ceq.Uy(text4);
				}
				else
				{
					this.bqc = 1;
				}
				string text5 = this.bpp.Q(p);
				int num = Ceq.Uy(text5);
				flag = (num > 0);
				if (flag)
				{
					this.n = num;
				}
				else
				{
					this.n = 10;
				}
				this.bqd = true;
			}
			flag = (this.X != null);
			if (flag)
			{
				this.M = p.P(this.X.Q(p));
			}
			p.f(this);
			this.bqg = true;
			this.bqi = p.M();
			// The output item is created under a name p.l derives from "_out"; DC's finally passes
			// that name back to p.N().l.
			this.e = p.l(this.bqb);
			this.S = p.r(this.e);
			flag = (this.ignorePrefix != null);
			if (flag)
			{
				// ignoreprefix is split on commas, and only a non-empty list is passed to S.r.
				CHM prefixes = Ceq.Lo(this.ignorePrefix, ",");
				flag = (prefixes.N() > 0);
				if (flag)
				{
					this.S.r(prefixes);
				}
			}
			this.S.DA();
			this.S.Gp(this.V);
			this.m = p.l(this.D);
			this.bpu = p.r(this.m);
			flag = (this.N != null);
			if (flag)
			{
				// Input names are lowercased and split with Ceq.Lo. Each one must resolve through
				// p.e, or the run fails. All their attributes are copied into P, walking the names
				// from last to first.
				CHM inputNames = Ceq.Lo(this.N.Q(p).ToLower(), null);
				this.P = new Col("rsb:call input_reference");
				for (int num2 = inputNames.N() - 1; num2 >= 0; num2--)
				{
					Col col = p.e((string)inputNames.M(num2));
					flag = (col == null);
					if (flag)
					{
						throw new Coy("rsb:call", "Item " + this.N.Q(p) + " used as an input item does not exist.", this.bpv);
					}
					CHM attributeNames = col.UC("*", true);
					int num3 = 0;
					while (num3 < attributeNames.N())
					{
						string text6 = (string)attributeNames.M(num3);
						CHM values = col.UL(text6, true);
						this.P.nb(text6, values);
						num3++;
					}
				}
			}
			flag = (this.bpx != null);
			if (flag)
			{
				// The old item for the output name is kept in bpw, and S is bound under that name
				// for the duration of the run.
				string text7 = Ceq.Hb(this.bpx.Q(p));
				this.bpw = p.r(text7);
				this.S.Gp(this.bpw);
				p.N().a(text7, this.S);
			}
			flag = (this.j != null);
			if (flag)
			{
				string text7 = Ceq.Hb(this.j.Q(p));
				this.U = p.r(text7);
				this.bpu.Gp(this.U);
				p.N().a(text7, this.bpu);
			}
			flag = (this.bpr != null || this.bqd);
			if (flag)
			{
				this.K = new CHM();
				// Cache key example: feed "feed" and op "list" give "feed/list". With query text
				// "a=1" this becomes "feed/list?a=1", or "&a=1" if a '?' is already present. It is
				// then passed to Ceq.Uf and prefixed with the fixed scheme string.
				this.bqj = this.bpr + "/" + this.bpz.Q(p);
				string text8 = Ceq.f(p.kA());
				flag = !text8.Equals("");
				if (flag)
				{
					int num4 = this.bqj.IndexOf('?');
					this.bqj = this.bqj + ((num4 == -1) ? "?" : "&") + text8;
				}
				this.bqj = "rsbcache://local/mem/" + Ceq.Uf(this.bqj);
			}
			// Each push is paired with a flag that DC's finally checks before undoing it.
			flag = (this.P != null);
			if (flag)
			{
				p.z(this.P);
				this.L = true;
			}
			flag = (this.S != null);
			if (flag)
			{
				p.Ob(this.S);
				this.bqh = true;
			}
			flag = (this.bpu != null);
			if (flag)
			{
				p.ON(this.bpu);
				this.b = true;
			}
			this.S.Gp(p.kA());
		}

		protected internal void l(Caa p)
		{
		}

		/// <summary>
		/// Return/diff path used instead of the operation: builds a CST query from the element's
		/// E.cmh and the operation name, then runs it. Rows from index 1 up to M()-1 are each
		/// loaded into S, emitted with p.OG and cleared, so with M()=4 rows 1 to 3 are emitted.
		/// </summary>
		protected internal void c(Caa p)
		{
			CST query = new CST(Ceq.US(this.bpv.E.cmh), this.bpz.Q(p));
			query.j = CST.E;
			query.N = CST.t;
			query.brt = Ceq.Lg(p, this.bpo.Q(p));
			query.brv = true;
			query.X(p);
			for (int i = 1; i < query.M(); i++)
			{
				this.S.UE(query.u(i), false);
				p.OG(this.S);
				this.S.Gq("*");
			}
		}

		/// <summary>
		/// Sorts a child element by the type of its b tag. Coe goes to the handler list O, CSq to
		/// E, CSd to v, Car to bpt and CSi to Y, each after being passed to bpv.S. Other types are
		/// not recorded here.
		/// </summary>
		public void GU(CyH p)
		{
			bool flag = p.b is Coe;
			if (flag)
			{
				this.bpv.S(p);
				this.O.u(p.b);
			}
			else
			{
				flag = (p.b is CSq);
				if (flag)
				{
					this.bpv.S(p);
					this.E = (CSq)p.b;
				}
				else
				{
					flag = (p.b is CSd);
					if (flag)
					{
						this.bpv.S(p);
						this.v = (CSd)p.b;
					}
					else
					{
						flag = (p.b is Car);
						if (flag)
						{
							this.bpv.S(p);
							this.bpt = (Car)p.b;
						}
						else
						{
							flag = (p.b is CSi);
							if (flag)
							{
								// Only one CSi child is accepted; a second one throws before
								// reaching bpv.S.
								flag = (this.Y == null);
								if (flag)
								{
									this.Y = (CSi)p.b;
								}
								else
								{
									throw new Coy("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.bpv);
								}
								this.bpv.S(p);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Publishes the cache: the "_feeds" item gets an attribute named by the feed's A part that
		/// holds bqj, and K is stored in p.btb under bqj.
		/// </summary>
		protected internal void Q(Caa p)
		{
			bool flag = this.bpr != null;
			if (flag)
			{
				CeS feed = Ceq.HE(this.bpr);
				Col col = p.r("_feeds");
				col.Ux(feed.A, this.bqj);
				p.btb.a(this.bqj, this.K);
			}
		}
	}
}
