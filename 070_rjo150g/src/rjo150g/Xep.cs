/*
 * Turns every "*.rsb" file in a directory into an Xei service description. The constructor lists
 * the matching names once through XXZ.R, so a file added later is seen only by a new instance.
 * load parses each file with Xsm. When the result is an XHk, load copies the header values into
 * the Xei's attributes and the XGZ operations into its operations. A file that throws is skipped,
 * and the failure is logged only when a log was supplied.
 */
using System;

namespace rjo150g
{
	internal sealed class Xep
	{
		private XaQ log = null;
		private string dir = null;
		private Xms files = new Xms();

		public Xep(string directory)
		{
			this.dir = directory;
			this.files = XXZ.R(directory, "*.rsb");
		}

		public Xep(string directory, XaQ log) : this(directory)
		{
			this.log = log;
		}

		public Xms load()
		{
			Xms services = new Xms();
			
			for (int i = 0; i < this.files.f () ; i ++)
			{
				try 
				{
					Xei entry = new Xei();

					string file = XXZ.Z(this.dir, (string) this.files.O(i));

					XmH st = new XmH(file);
					Xsm r = new Xsm(file);
					r.bjd = false;
					r.U();

					// Parse results that aren't XHk add no entry, and nothing is logged for them.
					if (r.L is XHk)
					{

						XHk re = (XHk) r.L;
						Xmr n = re.X.m();

						while (n.QB())
						{
							string nm = ((string) n.Qh()).ToLower();
							string vl = (string) re.X.g(nm);

							// Only title must match exactly. Other names match by prefix and the
							// first branch wins, so "ver" and "version" both set q; names that
							// match nothing are dropped.
							if (nm.Equals("title"))
							{
								entry.attributes.v = vl;
							}
							else if (nm.StartsWith("desc"))
							{
								entry.attributes.o = vl;
							}
							else if (nm.StartsWith("ver"))
							{
								entry.attributes.q = vl;
							}
							else if (nm.StartsWith("prod"))
							{
								entry.attributes.l = vl;
							}
							else if (nm.StartsWith("conf"))
							{
								entry.attributes.m = vl;
							}
							else if (nm.StartsWith("comp"))
							{
								entry.attributes.K = vl;
							}
							else if (nm.StartsWith("copy"))
							{
								entry.attributes.y = vl;
							}
							else if (nm.StartsWith("keyword"))
							{
								entry.attributes.b = vl;
							}
							else if (nm.StartsWith("url"))
							{
								entry.attributes.g = vl;
							}
						}

						// W comes from the XmH built on the same path; T keeps the full file path.
						entry.attributes.W = st.j();
						entry.attributes.T = file;

						for (int j = 0; j < r.L.bik.f(); j++ )
						{
							XGZ o = (XGZ) r.L.bik.O(j);
							// Each operation's path is reset to its bare name I, unlike Xej, which
							// appends the name after the existing path.
							o.C().bju = o.I;

							entry.operations.Add(o);
						}

						services.Add(entry);
					}
				} 
				catch (Exception en)
				{
					if (this.log != null)
					this.log.n("script_connector_failed_to_load", en);
				}
			}

			return services;
		}
	
	}
}
