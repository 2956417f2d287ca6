/*
 * Routes each result item from a running script either to a sink of type mx given at construction,
 * or to a formatter chosen from the requested output format. Without a sink, the first of Ri, B
 * and D creates the formatter and starts it with jd. After that, Ri passes items, D reports errors
 * and B finishes with jl. When collection is on, every item is also kept in a list read back
 * through g(). An unknown format name is looked up as a custom formatter and otherwise falls back
 * to RSS, which then reports the lookup error.
 */
using System;


namespace dlo150p
{
	sealed class Cey: Coa
	{
		private mx sink = null;
		/// <summary>
		/// Set once a formatter has run jd, so jd is not called twice; with a sink and no formatter
		/// it stays false.
		/// </summary>
		private bool started = false;
		/// <summary>
		/// Holds the error for an unknown format; B passes it to D before closing the output.
		/// </summary>
		private CodedException pendingError = null;
		private CoJ formatter = null;
		private ObjectList collected = null;
		private Chf operation = null;


		public Cey(mx output)
		{
			sink = output;
		}

		/// <summary>
		/// Only true turns collection on; false leaves any existing list as it is.
		/// </summary>
		public void g(bool collect)
		{
			if ( collect )
			{
				collected = new ObjectList();
			}
			return ;
		}

		public ObjectList g()
		{
			ObjectList items = null;
			items = collected;
			return items;
		}

		/// <summary>
		/// On the first item, the operation named by _opname in context.VB() receives that input
		/// through K before the formatter starts.
		/// </summary>
		public void Ri(ChJ context, Cat item)
		{
			if ( !(started) )
			{
				if ( sink == null )
				{
					CreateFormatter(context);
				}
				Cat input = context.VB();
				String opName = input.OR("_opname", false);
				if ( opName != null )
				{
					operation = (Chf) context.bxw.k.D(opName);
				}
				if ( operation != null )
				{
					operation.K(input);
				}
				if ( formatter != null )
				{
					started = true;
					formatter.jd(context);
				}
			}
			Cat copy = null;
			// When context.bxw.p is set, the sink and the collected list get a Cat.u copy made
			// before item.jT("*") runs, while a formatter still gets item itself.
			if ( context.bxw.p )
			{
				copy = Cat.u(item, false);
				item.jT("*");
			}
			if ( collected != null )
			{
				// Without a copy, the collected entry is a new Cat filled from item through Rz,
				// with hs(true) applied when item.p() holds.
				if ( copy == null )
				{
					Cat clone = new Cat();
					if ( item.p() )
					{
						clone.hs(true);
					}
					clone.Rz(item, false);
					Chd wrapped = new Chd(clone);
					collected.Add(wrapped);
				}
				else
				{
					collected.Add(copy);
				}
			}
			// A sink takes precedence, so with one present no formatter output is written.
			if ( sink != null )
			{
				Chd entry = null;
				if ( copy == null )
				{
					entry = new Chd(item);
				}
				else
				{
					entry = new Chd(copy);
				}
				sink.GN(entry);
			}
			else
			{
				if ( formatter != null )
				{
					formatter.Ri(context, item);
				}
			}
		}

		public void B(ChJ context)
		{
			if ( !(started) )
			{
				if ( sink == null )
				{
					CreateFormatter(context);
				}
				if ( formatter != null )
				{
					started = true;
					formatter.jd(context);
				}
			}
			if ( pendingError != null && formatter != null )
			{
				D(context, pendingError);
			}
			if ( formatter != null )
			{
				formatter.jl(context);
			}
		}

		/// <summary>
		/// Does nothing unless the context has an output (context.R) and no formatter exists yet. A
		/// null or empty format, or a name that is neither built in nor found by context.p, ends
		/// with the RSS formatter and the format reset to 'rss'. Several names, such as iqy, wsdl
		/// and null, share Cho. Cff.ce then runs on the context.
		/// </summary>
		private void CreateFormatter(ChJ context)
		{
			if ( formatter == null && context.R != null )
			{
				String format = context.bxw.W;
				if ( format != null && !format.Equals("") )
				{
					if ( format.Equals("html") )
					{
						formatter = new CJi();
					}
					else
					{
						if ( format.Equals("json") )
						{
							formatter = new Chx();
						}
						else
						{
							if ( format.Equals("jsonp") )
							{
								formatter = new Chr();
							}
							else
							{
								if ( format.Equals("atom") )
								{
									formatter = new CoB();
								}
								else
								{
									if ( format.Equals("rss") )
									{
										formatter = new Ced();
									}
									else
									{
										if ( format.Equals("iqy") )
										{
											formatter = new Cho();
										}
										else
										{
											if ( format.Equals("infoxml") )
											{
												formatter = new Cho();
											}
											else
											{
												if ( format.Equals("raw_response_bytes") )
												{
													formatter = new Cho();
												}
												else
												{
													if ( format.Equals("console") )
													{
														formatter = new Caa();
													}
													else
													{
														if ( format.Equals("dsmetadata") )
														{
															formatter = new Coi();
														}
														else
														{
															if ( format.Equals("wsdl") )
															{
																formatter = new Cho();
															}
															else
															{
																if ( format.Equals("googlegadgetinfo") )
																{
																	formatter = new Cho();
																}
																else
																{
																	if ( format.Equals("csv") || format.Equals("tsv") )
																	{
																		formatter = new CaB();
																	}
																	else
																	{
																		if ( format.Equals("soap") )
																		{
																			formatter = new Cyf();
																		}
																		else
																		{
																			if ( format.Equals("odata") )
																			{
																				formatter = new Coy();
																			}
																			else
																			{
																				if ( format.Equals("odata_json") )
																				{
																					formatter = new Cou();
																				}
																				else
																				{
																					if ( format.Equals("dsdefault") )
																					{
																						formatter = new Cod();
																					}
																					else
																					{
																						if ( format.Equals("dsdefault_json") )
																						{
																							formatter = new Cox();
																						}
																						else
																						{
																							if ( format.Equals("odata_action") )
																							{
																								formatter = new Coh();
																							}
																							else
																							{
																								if ( format.Equals("odata_action_json") )
																								{
																									formatter = new Coe();
																								}
																								else
																								{
																									if ( format.Equals("phone") )
																									{
																										formatter = new Cev();
																									}
																									else
																									{
																										if ( format.Equals("phoneinfo") || format.Equals("null") )
																										{
																											formatter = new Cho();
																										}
																										else
																										{
																											if ( format.Equals("sharepoint") )
																											{
																												formatter = new Cor();
																											}
																											else
																											{
																												Cfl custom = null;
																												try
																												{
																													// Exceptions from the custom lookup are ignored and
																													// treated as not found.
																													custom = context.p(format);
																												}
																												catch (System.Exception)
																												{
																												}
																												if ( custom != null )
																												{
																													formatter = new CeJ(custom);
																												}
																												else
																												{
																													pendingError = new CodedException("format", "Feed formatter " + format + " could not be found. Using rss to report error.");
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
				if ( formatter == null )
				{
					formatter = new Ced();
					context.bxw.W = "rss";
				}
				Cff.ce(context);
			}
			return ;
		}

		/// <summary>
		/// Without a formatter, for example when a sink is used or no output exists, the error is
		/// rethrown to the caller.
		/// </summary>
		public void D(ChJ context, CodedException error)
		{
			if ( !(started) )
			{
				if ( sink == null )
				{
					CreateFormatter(context);
				}
				if ( formatter != null )
				{
					started = true;
					formatter.jd(context);
				}
			}
			if ( formatter != null )
			{
				formatter.RW(context, error);
			}
			else
			{
				throw error;
			}
		}
	}
}
