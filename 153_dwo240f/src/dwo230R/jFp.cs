/*
 * Base for formatters that consume response characters. A formatter is configured from the context
 * in sj and optionally initialized in nn. It is fed characters through Of and finished with nc,
 * while sl and sy pass a string or a target object to the concrete type. Y fills the tables W
 * (aggregates), dgr (elements) and E (delimited) and the lists d (repeat element paths) and r
 * (sub-repeat elements), taking them either from an OpSettings object or from the context inputs.
 * C reports the format of an instance, and U builds an instance for a given format.
 */
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal abstract class jFp
	{
		public MelmeTro.RSBContext V = null;
		public QW v = null;
		protected internal int n = 0;

		public abstract void sl(string p0);

		public abstract void sj(MelmeTro.RSBContext p0);

		public abstract void sy(object p0);

		public abstract void nn();

		public abstract void Of(char[] p0, int p1, int p2);

		public abstract void nc();

		public jNy W = new jNy();

		public jNy dgr = new jNy();

		public jNy E = new jNy();

		public BmU<string> d = new BmU<string>();

		public BmU<string> r = new BmU<string>();

		public jFp()
		{
		}

		public jFp(MelmeTro.RSBContext context) : this(context, true)
		{
		}

		/// <summary>
		/// sj and nn are virtual and run inside the base constructor, so overrides execute before
		/// the subclass constructor body. Subclass field initializers have already run at that
		/// point, which is why state created in sj survives.
		/// </summary>
		public jFp(MelmeTro.RSBContext context, bool initialize)
		{
			V = context;
			this.sj(context);
			bool skip = !initialize;
			if (!skip)
			{
				nn();
			}
		}

		/// <summary>
		/// Each call creates a fresh QW from V; jeK extends this to hand the new QW to its builder.
		/// </summary>
		public virtual void ns()
		{
			v = new QW(V);
		}

		/// <summary>
		/// Checks the runtime type in a fixed order and returns Raw for any type that none of these
		/// checks match.
		/// </summary>
		public jem C()
		{
			jem format;
			bool skip = !(this is jed);
			if (!skip)
			{
				format = jem.Json;
			}
			else
			{
				skip = !(this is jeK);
				if (!skip)
				{
					format = jem.Xml;
				}
				else
				{
					skip = !(this is jey);
					if (!skip)
					{
						format = jem.Html;
					}
					else
					{
						skip = !(this is jea);
						if (!skip)
						{
							format = jem.Rss;
						}
						else
						{
							skip = !(this is jeO);
							if (!skip)
							{
								format = jem.Atom;
							}
							else
							{
								skip = !(this is jep);
								if (!skip)
								{
									format = jem.OData;
								}
								else
								{
									skip = !(this is jex);
									if (!skip)
									{
										format = jem.Excel;
									}
									else
									{
										skip = !(this is jev);
										if (!skip)
										{
											format = jem.Soap;
										}
										else
										{
											skip = !(this is jeZ);
											if (!skip)
											{
												format = jem.Custom;
											}
											else
											{
												skip = !(this is jeB);
												if (!skip)
												{
													format = jem.File;
												}
												else
												{
													skip = !(this is jFv);
													if (!skip)
													{
														format = jem.Csv;
													}
													else
													{
														format = jem.Raw;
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

			return format;
		}

		/// <summary>
		/// Settings stored under 'OpSettings' take precedence over the individual inputs. The two
		/// sources are never merged.
		/// </summary>
		public void Y(MelmeTro.RSBContext context)
		{
			jeI settings;
			settings = (jeI)context.GetObject("OpSettings");
			bool skip = !(settings == null);
			if (!skip)
			{
				L(context);
			}
			else
			{
				this.W.J(settings.C());
				dgr.J(settings.M());
				d.R(settings.b());
				r.R(settings.v());
				E.J(settings.J());
			}
		}

		/// <summary>
		/// Formats with no case here, such as OData, Soap and Custom, get a jeU. File takes its
		/// path from the 'filepath' input and appends unless 'append' says otherwise. Csv starts
		/// with no target.
		/// </summary>
		public static jFp U(jem format, MelmeTro.RSBContext context)
		{
			jFp result;
			bool skip = !(format == jem.Json);
			if (!skip)
			{
				result = new jed(context);
			}
			else
			{
				skip = !(format == jem.Xml);
				if (!skip)
				{
					result = new jeK(context);
				}
				else
				{
					skip = !(format == jem.Html);
					if (!skip)
					{
						result = new jey(context);
					}
					else
					{
						skip = !(format == jem.Rss);
						if (!skip)
						{
							result = new jea(context);
						}
						else
						{
							skip = !(format == jem.Text);
							if (!skip)
							{
								result = new jeh(context);
							}
							else
							{
								skip = !(format == jem.Atom);
								if (!skip)
								{
									result = new jeO(context);
								}
								else
								{
									skip = !(format == jem.Excel);
									if (!skip)
									{
										result = new jex(context);
									}
									else
									{
										skip = !(format == jem.File);
										if (!skip)
										{
											result = new jeB(context, context.GetInput("filepath"), KK.Rk(context.GetInput("append"), true));
										}
										else
										{
											skip = !(format == jem.Csv);
											if (!skip)
											{
												result = new jFv(context, null);
											}
											else
											{
												result = new jeU(context);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Each table entry pairs the path input and the name input at the same index. The count
		/// comes from the name input, so a path with no name at that index is never read. The two
		/// repeat lists take each value as given.
		/// </summary>
		public void L(MelmeTro.RSBContext context)
		{
			for (int index = 0; index < context.GetInputCount("aggregatename"); index++)
			{
				this.W.W(context.GetInput("aggregatepath", index), context.GetInput("aggregatename", index));
			}

			for (int index = 0; index < context.GetInputCount("elementname"); index++)
			{
				dgr.W(context.GetInput("elementpath", index), context.GetInput("elementname", index));
			}

			for (int index = 0; index < context.GetInputCount("repeatelementxpath"); index++)
			{
				d.Add(context.GetInput("repeatelementxpath", index));
			}

			for (int index = 0; index < context.GetInputCount("subrepeatelement"); index++)
			{
				r.Add(context.GetInput("subrepeatelement", index));
			}

			for (int index = 0; index < context.GetInputCount("delimitedname"); index++)
			{
				E.W(context.GetInput("delimitedpath", index), context.GetInput("delimitedname", index));
			}
		}

		/// <summary>
		/// Returns null unless overridden; jeK overrides it to return its builder's output.
		/// </summary>
		public virtual string nf()
		{
			string text = null;
			return text;
		}
	}
}
