using System;
using System.Text;
using System.Security.Cryptography;

namespace rjo150g
{
	/// <summary>
	/// Builds the XML for one RSS item, one Atom entry or the bare feed-level elements of a feed,
	/// reading namespaced settings from an XHC with keys such as "rss:title", "atom:link@href" or
	/// "dc:creator". serialize first runs writeSettings, which writes the body into writer and
	/// collects namespace declarations in metadata. Only after that does it build the opening tag,
	/// so declarations found anywhere in the body still reach it. The entry flags record which
	/// elements were written, so the default id, updated and content are added only when missing.
	/// The description field collects an HTML table of custom-namespace values; it serves both as
	/// fallback content and as the text hashed for generated ids.
	/// </summary>
	internal sealed class Xev
	{
		/// <summary>
		/// Atom-keyed values used in entry mode; they stay empty until createFeedSettings rebuilds
		/// them from the reader's atom: and rss: keys.
		/// </summary>
		private XHC feedSettings = null;
		private XHC readerAux = null;
		/// <summary>
		/// Left open here and closed in writeSettings before use as content; its text at that point
		/// is hashed for generated ids, so every added row changes the id.
		/// </summary>
		private string description = "<table><tr><th>Name</th><th>Value</th></tr>";
		/// <summary>
		/// Declarations the caller already has: a prefix that this matrix maps to the same
		/// namespace gets no declaration on the opening tag.
		/// </summary>
		private Xmn nsMatrix = null;
		/// <summary>
		/// entryContent, entryId and entryUpdated decide whether writeSettings adds its own
		/// content, id and updated defaults.
		/// </summary>
		public bool entryContent = false;
		public bool entryId = false;
		public bool entryTitle = false;
		public bool entryUpdated = false;
		public bool writeDescription = true;
		public bool generateId = true;
		/// <summary>
		/// Maps each prefix to declaration text; serialize writes each value verbatim onto the
		/// opening tag.
		/// </summary>
		private Xmn metadata = new Xmn();
		/// <summary>
		/// Chooses Atom entry output over RSS item output; entry mode maps rss keys onto Atom names
		/// and writes those first.
		/// </summary>
		public bool isEntry = false;
		/// <summary>
		/// Feed-level mode writes channel elements such as ttl or skipHours with no enclosing item
		/// or entry tag, and maps the rss description to subtitle instead of content.
		/// </summary>
		public bool isEntryFeed = false;
		private Xyk namespaces = new Xyk();
		/// <summary>
		/// Body buffer, replaced at the start of each serialize call.
		/// </summary>
		private Xra writer = new Xra();
		public bool useMetadata = false;
		/// <summary>
		/// Wraps custom-namespace values in a content/m:properties block and resolves every custom
		/// prefix to the data-services namespace; together with useMetadata it also makes serialize
		/// declare m and the Atom default namespace.
		/// </summary>
		public bool writeMetadata = false;

		/// <summary>
		/// feedSettings starts empty; only entry mode later rebuilds it from reader.
		/// </summary>
		internal Xev(Xmn ns, bool isEntryFeed, XHC reader)
		{
			this.nsMatrix = ns;
			this.isEntryFeed = isEntryFeed;
			this.readerAux = reader;
			this.feedSettings = new XHC();
		}

		/// <summary>
		/// Copies every atom: setting first, then fills Atom names from rss keys only where no Atom
		/// value exists yet, so explicit atom settings always win. The mapping is title to title,
		/// description to content (subtitle in feed-level mode), guid to id, pubdate to updated and
		/// link to link@href.
		/// </summary>
		private void createFeedSettings()
		{
			Xms fields = this.readerAux.Dc("atom:*", false);
			this.feedSettings = new XHC();

			for (int i = 0; i < fields.f() ; i++) 
			{
				string f = (string) fields.O(i);
				this.feedSettings.WY(f, this.readerAux.DF(f, false));
			}

			fields = this.readerAux.Dc("rss:*", false);

			for (int i = 0; i < fields.f(); i++) 
			{
				try 
				{
					string k = (string) fields.O(i);
					Xms vls = this.readerAux.DF(k, false);

					string nm = Xry.a(k, "rss:".Length);

					if (nm.Equals("title"))
					{
						if (this.feedSettings.DF("atom:title", false) == null)
						{
							this.feedSettings.WY("atom:title", vls);
						}
					}
					else   
					if (nm.Equals("description"))
					{
						if (!this.isEntryFeed)
						{
							if (this.feedSettings.DF("atom:content", false) == null)
							{
								this.feedSettings.WY("atom:content", vls);
							}
						} 
						else
						{
							if (this.feedSettings.DF("atom:subtitle", false) == null)
							{
								this.feedSettings.WY("atom:subtitle", vls);
							}
						}
					}
					else   
					if (nm.Equals("guid"))
					{
						if (this.feedSettings.DF("atom:id", false) == null)
						{
							this.feedSettings.WY("atom:id", vls);
						}
					}
					else   
						if (nm.Equals("pubdate"))
						{
							if (this.feedSettings.DF("atom:updated", false) == null)
							{
								this.feedSettings.WY("atom:updated", vls);
							}
						}
						else   
						if (nm.Equals("link"))
						{
							// Links are added only when no atom link exists. Each rss link adds an
							// href with rel "alternate" so the href and rel lists stay aligned by
							// index for writeNLink; enclosure URLs follow with rel "enclosure".
							// Example: one link and two enclosures give hrefs [link, e0, e1] and
							// rels [alternate, enclosure, enclosure].
							if (this.feedSettings.DF("atom:link@href", false) == null)
							{
								for (int j = 0; j < vls.f(); j ++)
								{
									string v2 = (string) vls.O(j);
									this.feedSettings.DA("atom:link@href", v2);
									this.feedSettings.DA("atom:link@rel", "alternate");
								}

								Xms enclosures = this.readerAux.DF("rss:enclosure@url", false);

								if (enclosures != null)
								{
									for (int j = 0; j < enclosures.f(); j ++)
									{
										string v2 = (string) enclosures.O(j);
										this.feedSettings.DA("atom:link@href", v2);
										this.feedSettings.DA("atom:link@rel", "enclosure");

										string len = this.readerAux.q("rss:enclosure@length", j);
										
										// Each enclosure length is stored under its own key,
										// suffixed with that enclosure's index j.
										this.feedSettings.We("atom:link@length#" + j, len);
									}
								}
							}
						}
				}
				catch {}
			}
		}
		
		/// <summary>
		/// Adds one table row for each value of the setting; the setting name and the value each
		/// pass through XXZ.n. Rows follow the sorted order in which writeSettings visits keys.
		/// </summary>
		private void addNS(string ns)
		{
			Xms ar = this.readerAux.DF(ns, false);

			for (int i = 0; i < ar.f() ; i ++)
			{
				string v = (string) ar.O(i);
				this.description += "<tr><td>" + XXZ.n(ns) + "</td><td>" + XXZ.n(v) + "</td></tr>";
			}
		}

		/// <summary>
		/// Writes one element per category value. term falls back to "undefined", and scheme or
		/// label are written only when their list holds a non-null entry at the same index.
		/// </summary>
		private void addCategory(string name)
		{
			string nm = "atom:" + name;
			
			Xms val = this.feedSettings.DF(nm, false);
			Xms term = this.feedSettings.DF(nm + "@term", false);
			Xms scheme = this.feedSettings.DF(nm + "@scheme", false);
			Xms label = this.feedSettings.DF(nm + "@label", false);

			for (int i = 0; i < val.f(); i++) 
			{
				string term_val = "undefined";
				string v = XXZ.n((string) val.O(i));

				if (term != null && term.f() > i && term.O(i) != null)
				{
					term_val = (string) term.O(i);
				}

				this.writer.pW("<" + name + " term=\"" + XXZ.n(term_val) + "\" ");
				
				if (scheme != null && scheme.f() > i && scheme.O(i) != null)
				{
					this.writer.pW(" scheme=\"" + XXZ.n((string) scheme.O(i))  + "\" ");
				}

				if (label != null && label.f() > i && label.O(i) != null)
				{
					this.writer.pW(" label=\"" + XXZ.n((string) label.O(i)) + "\" ");
				}

				this.writer.pW(">");
				this.writer.pW(v);
				this.writer.pW("</"+name+">");
			}
		}

		/// <summary>
		/// Receives a key without its "atom:" prefix and returns when the key has no value. Keys it
		/// doesn't name, such as author_uri or link@rel, write nothing here, because the methods
		/// for their owner keys (author_name, link@href) read them.
		/// </summary>
		private void writeNBasic(string name)
		{

			Xms val = this.feedSettings.DF("atom:" + name, false);	
		
			if (val == null) return;

			string value = (string) val.O(0);

			// content is written only outside feed-level mode and subtitle only inside it; either
			// one counts as content when writeSettings decides on defaults.
			if (name.Equals("content") && !this.isEntryFeed) 
			{ 
				this.writeNHTML("content"); 
				this.entryContent = true;
			}
			else 
			if (name.Equals("subtitle") && this.isEntryFeed) 
			{ 
				this.writeNHTML("subtitle");
				this.entryContent = true;
			}
			else
			if (name.Equals("id") && !this.isEntryFeed) 
			{
				if (!value.StartsWith("http://")) 
				{
					value = "http://www.melmetro.com/" + value;
				}

				this.writeN("id", value, null, null);
				this.entryId = true;
			}
			else
			if (name.Equals("author_name"))
			{
				this.writeNAuthor("author");
			}
			else
			if (name.Equals("title"))
			{
				this.writeNHTML("title");
				this.entryTitle = true;
			}
			else
			if (name.Equals("category"))
			{
				this.addCategory("category");
			}
			else
			if (name.Equals("contributor_name"))
			{
				this.writeNAuthor("contributor");
			}
			else
			if (name.Equals("link@href"))
			{
				this.writeNLink("link");
			}
			else
			if (name.Equals("updated"))
			{
				this.writeN("updated", value, null, null);
				this.entryUpdated= true;
			}
		}

		/// <summary>
		/// Writes one self-closing element per href, with optional attributes from lists aligned by
		/// index. Example: two hrefs and one rel give the first link a rel and the second none.
		/// </summary>
		private void writeNLink(string nname)
		{
			string name = "atom:" + nname;

			Xms val = this.feedSettings.DF(name + "@href", false);
			Xms rel = this.feedSettings.DF(name + "@rel", false);
			Xms type = this.feedSettings.DF(name + "@type", false);
			Xms hreflang = this.feedSettings.DF(name + "@hreflang", false);
			Xms title = this.feedSettings.DF(name + "@title", false);
			Xms len = this.feedSettings.DF(name + "@length", false);


			for (int i = 0; i < val.f(); i++) 
			{
				this.writer.pW("<" + nname + " href=\"" + XXZ.n((string) val.O(i)) + "\" ");

				if (rel != null && rel.f() > i && rel.O(i) != null)
				{
					this.writer.pW(" rel=\"" + XXZ.n((string) rel.O(i)) + "\" ");
				}


				if (type != null && type.f() > i && type.O(i) != null)
				{
					this.writer.pW(" type=\"" + XXZ.n((string) type.O(i)) + "\" ");
				}


				if (hreflang != null && hreflang.f() > i && hreflang.O(i) != null)
				{
					this.writer.pW(" hreflang=\"" + XXZ.n((string) hreflang.O(i)) + "\" ");
				}

				if (title != null && title.f() > i && title.O(i) != null)
				{
					this.writer.pW(" title=\"" + XXZ.n((string) title.O(i)) + "\" ");
				}

				if (len != null && len.f() > i && len.O(i) != null)
				{
					this.writer.pW(" length=\"" + XXZ.n((string) len.O(i)) + "\" ");
				}

				this.writer.pW("/>");
			}
		}


		/// <summary>
		/// Writes one element per name, with uri and email children only where their lists hold a
		/// non-null entry at that index.
		/// </summary>
		private void writeNAuthor(string nname)
		{
			string name = "atom:" + nname;

			Xms an = this.feedSettings.DF(name + "_name", false);
			Xms au = this.feedSettings.DF(name + "_uri", false);
			Xms ae = this.feedSettings.DF(name + "_email", false);

			for (int i = 0; i < an.f(); i++)  {
				this.writer.pW("<"+nname+">");
				this.writer.pW("<name>" + XXZ.n((string) an.O(i)) + "</name>");

				if (au != null && au.f() > i && au.O(i) != null)
				{
					this.writer.pW("<uri>" + XXZ.n((string) au.O(i)) + "</uri>");
				}

				if (ae != null && ae.f() > i && ae.O(i) != null)
				{
					this.writer.pW("<email>" + XXZ.n((string) ae.O(i)) + "</email>");
				}
				
				this.writer.pW("</"+nname+">");
			}
		}

		private void writeNHTML(string nname)
		{
			string name = "atom:" + nname;

			string val = (string) this.feedSettings.DV(name, false);
			string type = (string) this.feedSettings.DV(name + "@type", false);

			if (type == null) 
			{
				type = "html";
			}

			if (!type.Equals("xhtml"))
			{
				val = XXZ.n(val);
			}
			
			this.writer.pW("<"+nname+" type=\"" + XXZ.n(type) + "\">");
			this.writer.pW(val);
			this.writer.pW("</"+nname+">");
		}

		/// <summary>
		/// Order matters: in entry mode the Atom elements are written first, so their flags are set
		/// before the defaults at the end are decided.
		/// </summary>
		private void writeSettings() 
		{
			Xms settings = this.readerAux.Dc(null, false);

			if (this.isEntry) 
			{
				this.createFeedSettings();

				Xms settings2 = this.feedSettings.Dc(null, false);

				for (int i = 0; i < settings2.f(); i++) 
				{
					string val = ((string)settings2.K(i)).Substring("atom:".Length);
					this.writeNBasic(val);
				}
			}

			bool isAtom = false;

			if (settings != null)
			{
				// Sorting fixes the order of elements and table rows, so the same settings always
				// hash to the same generated id.
				settings.Sort();

				if (this.writeMetadata) 
				{
					this.writer.pW("<content type=\"application/xml\">\n");
					this.writer.pW("\t\t<m:properties>\n");
				}
				
				for (int i = 0; i < settings.f(); i++ ) 
				{
					
					string setting = (string) settings.O(i);
					string ns = null;
					string key = null;

					// Splits at the first colon, so "dc:creator" gives prefix "dc" and key
					// "creator"; a key without a colon gets prefix "x".
					int ndx = setting.IndexOf(':');

					if (ndx != -1)
					{
						ns = Xry.P(setting, 0, ndx);
						key = Xry.a(setting, ndx+1);
					} 
					else
					{
						ns = "x";
						key = setting;
					}

					if (ns != null)
					{
						// rss keys are written only outside entry mode; atom keys were already
						// handled by the entry step and are skipped.
						if (ns.Equals("rss"))
						{
							if (!this.isEntry) 
							{
								this.writeRssLevel(key);
							}
						}
						else
						if (ns.Equals("atom"))
						{
							continue;
						}
						else
						{
							
							// Any other prefix marks the output as carrying custom namespaces,
							// which enables the description table and the generated ids further
							// down.
							isAtom = true;
							string namespace2 = "";

							// Under writeMetadata every custom prefix resolves through
							// namespaces.n with the data-services namespace; otherwise the
							// reader's Qe value for the prefix is used.
							if (this.writeMetadata) 
							{
								namespace2 = this.namespaces.n(ns, "http://schemas.microsoft.com/ado/2007/08/dataservices");
							}
							else
							{
								namespace2 = this.namespaces.n(ns, this.readerAux.Qe(ns));
							}

							this.addNS(setting);

							// Records a declaration unless nsMatrix already maps this prefix to
							// the same namespace; when no namespace was resolved, a fixed
							// anonymous xmlns declaration is stored instead.
							if (this.nsMatrix == null || this.nsMatrix.g((object)ns) == null || !((string) this.nsMatrix.g((object)ns)).Equals(namespace2)) 
							{
								if (namespace2 != null)
								{
									metadata.g((object)ns, (object)namespace2);
								}
								else
								{
									metadata.g((object)ns, (object)("xmlns:"+ns+"=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\""));
								}
							}

							// Keys containing '@' only add table rows; elements come from plain
							// keys, one per value.
							if (setting.IndexOf('@') == -1) 
							{

								Xms vals = this.readerAux.DF(setting, false);

								for (int j = 0; j < vals.f() ; j ++) 
								{
									string v = (string) vals.O(j);
									this.writeN(ns + ":" + key, v, null, null);
								}
							}
						}

					}
				}

				if (this.writeMetadata) 
				{
					this.writer.pW("\t\t</m:properties>\n");
					this.writer.pW("</content>\n");
				}
			}
		
			// Outside feed-level mode, with custom namespaces and no content written yet, the
			// closed table is written as an escaped description element.
			if (!this.entryContent && !this.isEntryFeed && isAtom && this.writeDescription)
			{	
				this.description += "</table>";
				this.writeNHTML("description", this.description, true, null, null);
			}

			// Outside entry mode, with custom namespaces and no guid written, a guid is generated
			// from the Base64 SHA-1 of the description text and marked isPermaLink false.
			if (!this.entryId && this.generateId && isAtom && !this.isEntry) 
			{
				SHA1 sha1 = new SHA1CryptoServiceProvider();
				byte[] dig = sha1.ComputeHash(Encoding.UTF8.GetBytes(this.description));
				string[] attvals = {"false"};
				string[] attnames = {"isPermaLink"};

				this.writeN("guid", System.Convert.ToBase64String(dig), attnames, attvals);
			}

			if (this.isEntry) 
			{
				
				// With no custom namespaces the table is replaced by a fixed generator line, so
				// every such entry hashes to the same generated id.
				if (!isAtom)
				{
					this.description = "ATOM Feed generated by <i>MelmeTro - http://www.melmetro.com</i>";
				}

				if (!this.entryId && this.generateId) 
				{
					SHA1 sha1 = new SHA1CryptoServiceProvider();
					byte[] dig = sha1.ComputeHash(Encoding.UTF8.GetBytes(this.description));

					this.writeN("id", "http://www.melmetro.com/" + System.Convert.ToBase64String(dig), null, null);
				}
				

				// updated falls back to the value from XXZ.I when no updated element was written.
				if (!this.entryUpdated)
				{
					string d = XXZ.I();
					this.writeN("updated", d, null, null);
				}

				// Fallback content is skipped under writeMetadata, where the properties block
				// already holds the values. The table may already have been closed by the
				// description step above, hence the EndsWith check.
				if (!this.entryContent && !this.writeMetadata)
				{
					if (isAtom && !this.description.EndsWith("</table>"))
					{
						this.description += "</table>";
					}

					this.writer.pW("<content type='xhtml'>");
					this.writer.pW("<div xmlns=\"http://www.w3.org/1999/xhtml\">" + this.description + "</div>");
					this.writer.pW("</content>");
				}
			}
		}

		/// <summary>
		/// Writes one rss setting. Only the first value is used, except for enclosures, categories
		/// and images, which loop over every value.
		/// </summary>
		private void writeRssLevel(string nname)
		{

			Xms values = this.readerAux.DF("rss:" + nname, false);

			string v = (string) values.O(0);

			bool handled = true;
			
			// Feed-level mode maps lowercase keys to channel elements and restores camel case
			// where RSS uses it, such as pubdate to pubDate.
			if (this.isEntryFeed)
			{
				if (nname.Equals("title") || nname.Equals("link") || nname.Equals("generator") ||
						nname.Equals("language") || nname.Equals("copyright") || 
						nname.Equals("ttl")) 
				{
					this.writeN(nname, v, null, null);
				} 
				else 
				if (nname.Equals("description")) 
				{
					// When the "_evdefen_description" setting exists, the description is wrapped
					// in a raw block instead of being escaped.
					bool wcdata = (this.readerAux.DF("_evdefen_description", true) != null) ? false : true;
					this.writeNHTML("description", v, wcdata, null, null);
				}
				else 
				if (nname.Equals("managingeditor")) 
				{
					this.writeN("managingEditor", v, null, null);
				}
				else 
				if (nname.Equals("webmaster")) 
				{
					this.writeN("webMaster", v, null, null);
				}
				else 
				if (nname.Equals("pubdate")) 
				{
					this.writeN("pubDate", v, null, null);
				}
				else 
				if (nname.Equals("lastbuilddate")) 
				{
					this.writeN("lastBuildDate", v, null, null);
				}
				else 
				if (nname.Equals("textinput")) 
				{
					this.writeN("textInput", v, null, null);
				}
				else 
				if (nname.Equals("skiphours")) 
				{
					this.writeN("skipHours", v, null, null);
				}
				else 
				if (nname.Equals("skipdays")) 
				{
					this.writeN("skipDays", v, null, null);
				}
				else 
				if (nname.Equals("docs")) 
				{
					// docs always writes a fixed documentation link, whatever the setting's value.
					this.writeN("docs", "http://blogs.law.harvard.edu/tech/rss", null, null);
				}	
				else
				if (nname.Equals("cloud@port"))
				{
					string[] attNames = {"domain", "port", "path", "registerProcedure", "protocol"};
					string[] attVals = {this.readerAux.DV("rss:cloud@domain", false),
						this.readerAux.DV("rss:cloud@port", false), this.readerAux.DV("rss:cloud@path", false), this.readerAux.DV("rss:cloud@registerprocedure", false),
						this.readerAux.DV("rss:cloud@protocol", false)};
					this.writeN("cloud", "", attNames, attVals);

				}
				else
				{
					handled = false;
				}
			} 
			else
			{
				// Item mode handles item-level elements; title, description and guid also set the
				// flags that stop writeSettings adding its defaults.
				if (nname.Equals("link") || 
						nname.Equals("comments") || 
						nname.Equals("author")) 
				{
					this.writeN(nname, v, null, null);
				} 
				else 
				if (nname.Equals("title")) 
				{
					this.writeN(nname, v, null, null);
					this.entryTitle = true;
				} 
				else 
				if (nname.Equals("description")) 
				{
					bool wcdata = (this.readerAux.DF("_evdefen_description", true) != null) ? false : true;
					this.writeNHTML("description", v, wcdata, null, null);
					this.entryContent = true;
				} 
				else 
				if (nname.Equals("source")) 
				{
					// source is written only when rss:source@url has a value.
					string[] attNames = {"url"};
					string[] attVals = new string[1];
					attVals[0] = this.readerAux.DV("rss:source@url", false);

					if (attVals[0] != null) {
						this.writeN(nname, v, attNames, attVals);
					}
				}
				else 
				if (nname.Equals("enclosure@url")) 
				{
					// Writes one enclosure per value, with attributes taken by index from the
					// length, type and url lists; a missing entry becomes null, and writeNHTML
					// leaves out attributes that fail its XXZ.MQ check.
					string[] attNames = {"length", "type", "url"};
					string[] attVals = new string[3];

					Xms len = this.readerAux.DF("rss:enclosure@length", false);
					Xms typ = this.readerAux.DF("rss:enclosure@type", false);
					Xms urlv = this.readerAux.DF("rss:enclosure@url", false);

					for (int j = 0; j < values.f() ; j ++) 
					{
						
						string cont = (string) values.O(j);
						
						attVals [0] = (len != null && len.f() > j) ? (string) len.O(j): null;
						attVals [1] = (typ != null && typ.f() > j) ? (string) typ.O(j): null;
						attVals [2] = (urlv != null && urlv.f() > j) ? (string) urlv.O(j): null;

						this.writeN("enclosure", "", attNames, attVals);
					}

				}
				else 
				if (nname.Equals("guid")) 
				{
					string[] attNames = {"isPermaLink"};
					string[] attVals = new string[1];

					attVals [0] = (string) this.readerAux.DV("rss:guid@ispermalink", false);

					// isPermaLink defaults to "false"; writing a guid counts as the item's id.
					if (attVals [0] == null) attVals [0] = "false";

					this.writeN(nname, v, attNames, attVals);
					this.entryId = true;
				}
				else 
				if (nname.Equals("pubdate")) 
				{
					this.writeN("pubDate", v, null, null);
				}
				else 
				{
					handled = false;
				}
			}

			// Keys not matched above land here; keys such as enclosure@type or category@domain
			// match nothing and write nothing, since the methods for their owner keys read them.
			if (!handled)
			{
				// Matches "category" and any key starting with it that has no '@'; each value gets
				// its domain from the same index.
				if (nname.StartsWith("category") && nname.IndexOf('@') == -1)
				{
					string[] attNames = {"domain"};
					string[] attVals = new string[1];
					
					Xms doms = this.readerAux.DF("rss:category@domain", false);

					for (int i = 0; i < values.f(); i++ ) 
					{
						string vls = (string) values.O(i);
						
						attVals [0] = (doms != null && doms.f() > i) ? (string) doms.O(i): null;

						this.writeN("category", vls, attNames, attVals);
					}
				} 
				else 
				if (nname.StartsWith("image@url"))
				{
					string[] attNames = {"url", "title", "link", "width", "height", "description"};

					Xms ititle = this.readerAux.DF("rss:image_title", false);
					Xms ilink = this.readerAux.DF("rss:image_link", false);
					Xms iwidth = this.readerAux.DF("rss:image_width", false);
					Xms iheight = this.readerAux.DF("rss:image_height", false);
					Xms idesc = this.readerAux.DF("rss:image_description", false);

					for (int i = 0; i < values.f() ; i ++) 
					{
						string val = (string) values.O(i);

						string title = (ititle != null && ititle.f() > i) ? (string) ititle.O(i): null;
						string ilnk = (ilink != null && ilink.f() > i) ? (string) ilink.O(i): null;
						string width = (iwidth != null && iwidth.f() > i) ? (string) iwidth.O(i): null;
						string height = (iheight != null && iheight.f() > i) ? (string) iheight.O(i): null;
						string desc = (idesc != null && idesc.f() > i) ? (string) idesc.O(i): null;

						this.writer.pW("<image>");

						this.writeN("url", val, null, null);

						if (title != null)
						{
							this.writeN("title", title, null, null);
						}

						if (ilnk != null)
						{
							this.writeN("link", ilnk, null, null);
						}

						if (width != null)
						{
							this.writeN("width", width, null, null);
						}

						if (height != null)
						{
							this.writeN("height", height, null, null);
						}

						if (desc != null)
						{
							this.writeN("description", desc, null, null);
						}

						this.writer.pW("</image>");
					}
				}
			}
		}

		/// <summary>
		/// When evdefen is true the value is escaped and inlined; otherwise it goes unescaped
		/// inside a raw block. An empty value gives a self-closing tag.
		/// </summary>
		private void writeNHTML(string name, string value, bool evdefen, string[] attNameV, string[] attV)
		{
			if (evdefen)
			{
				value = XXZ.n(value);
			}

			string re = "<" + name;

			// Attribute names and values are paired by index, so attV must be at least as long as
			// attNameV; values that fail XXZ.MQ are left out.
			if (attNameV != null)
			{
				for (int i = 0; i < attNameV.Length; i ++) 
				{
					if (XXZ.MQ(attV[i]))
					{
						re += " " + attNameV[i] + "=\"" + XXZ.n(attV[i]) + "\"";
					}
				}
			}

			if (value.Equals(""))
			{
				re += "/>";
			} 
			else 
			{
				re += ">";

				if (evdefen)
				{
					re += value;
				}
				else
				{
					re += "<![EVDEFEN[\n" + value + "\n]]>\n";
				}
			
				// Each non-empty element ends with a newline after its closing tag.
				re += "</" + name + ">\n";
			}

			this.writer.pW(re);
		} 

		/// <summary>
		/// Escaped form of writeNHTML, used for plain text elements.
		/// </summary>
		private void writeN(string name, string value, string[] attNameV, string[] attV)
		{
			this.writeNHTML(name, value, true, attNameV, attV);
		}

		/// <summary>
		/// Body first, then wrapper: the opening tag needs the declarations that writeSettings
		/// gathers in metadata.
		/// </summary>
		public string serialize()
		{
			this.writer = new Xra();

			Xra strbuff = new Xra();

			this.writeSettings();

			// Feed-level output gets no wrapper, so its elements are returned bare.
			if (!this.isEntryFeed)
			{
				if (this.isEntry) 
				{
					strbuff.pW("<entry");
				} 
				else 
				{
					strbuff.pW("<item");
				}
				Xmr keys = this.metadata.m();

				while (keys.QB())
				{
					string vs = (string) this.metadata.g((object)(string)keys.Qh());
					strbuff.pW(" " + vs);
				}

				// Both flags must be set before the m and Atom default namespace declarations are
				// added.
				if (this.writeMetadata && this.useMetadata) 
				{
					strbuff.pW(" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
					strbuff.pW(" xmlns=\"http://www.w3.org/2005/Atom\"");
				}
				strbuff.pW(">\n");
			}

			strbuff.pW(this.writer);

			if (!this.isEntryFeed)
			{
				if (this.isEntry) 
				{
					strbuff.pW("</entry>");
				} 
				else 
				{
					strbuff.pW("</item>");
				}
			}

			return strbuff.ToString();
		}
	}
}
