/*
 * Writes an RSS 2.0 feed into an in-memory buffer and pushes it to an output after each item, at
 * the end and on error. The header is written once, by whichever of Ri, jl or RW comes first. It
 * holds the XML declaration, the rss root with namespace declarations, the channel opening,
 * optional list info, operation text and channel properties. jd is meant to run first so s and
 * operation are set. namespaces records every prefix already declared, and the same map is handed
 * to each item rendering.
 */
using System;

namespace dlo150p
{
	sealed class Ced: CoJ, Coa
	{
		/// <summary>
		/// Set by WriteHeader and checked by each public writer so the header appears only once.
		/// </summary>
		private Boolean headerWritten = false;
		public Cat s = null;
		/// <summary>
		/// Text waiting for Flush; it is replaced by a new, empty Cue after every write attempt
		/// that does not throw.
		/// </summary>
		private Cue buffer = new Cue();
		/// <summary>
		/// Explicit output; when null, Flush falls back to context.R.
		/// </summary>
		public Col R = null;
		private Chf operation = null;
		private Cfo nsDecl = new Cfo();
		/// <summary>
		/// Maps each prefix seen so far to its declaration text; it is checked before a declaration
		/// from s is added to the root tag.
		/// </summary>
		private CyB namespaces = new CyB();

		public Ced()
		{
		}

		/// <summary>
		/// Emits a sort entry only for attribute names that have a prefix which item.jH resolves;
		/// unprefixed names and unresolved prefixes are skipped. For example, 'dc:title' with a
		/// resolved dc namespace yields an entry with that namespace and the label 'title'.
		/// </summary>
		private void WriteListInfo(Cat item)
		{
			if ( item == null )
			{
				return ;
			}
			this.buffer.Mj("<ls:treatAs>list</ls:treatAs>\n");
			this.buffer.Mj("<ls:listinfo>\n");
			ObjectList names = item.K("*");
			int i = 0;
			while ( i < names.t() )
			{
				String name = (String) names.u(i);
				int colon = name.IndexOf(':');
				if ( colon != -1 )
				{
					String ns = item.jH(Cuo.t(name, 0, colon));
					if ( ns != null )
					{
						name = Cuo.c(name, colon + 1);
						Cue output = this.buffer;
						String[] parts = new String[7];
						parts[0] = "<ls:sort ns=\"";
						parts[1] = ns;
						parts[2] = "\" label=\"";
						parts[3] = name;
						parts[4] = "\" CXMLElement=\"";
						parts[5] = name;
						parts[6] = "\"/>\n";
						output.Mj(String.Concat(parts));
					}
				}
				i++;
			}
			this.buffer.Mj("</ls:listinfo>\n");
		}

		private void WriteHeader(ChJ context, Cat item)
		{
			this.headerWritten = true;
			this.buffer.Mj("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			this.buffer.Mj("<rss version=\"2.0\" ");
			this.buffer.Mj("");
			this.buffer.Mj("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
			this.buffer.Mj("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
			this.namespaces.r("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
			this.buffer.Mj("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
			this.namespaces.r("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
			this.namespaces.r("ls", "xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
			this.namespaces.r("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
			// Channel properties come from context.Q() only when none were assigned, and s then
			// also receives the escaped generator value.
			if ( context != null && this.s == null )
			{
				this.s = context.Q();
			}
			if ( this.s != null )
			{
				this.s.OG("rss:generator", Cff.Y("MelmeTro - http://www.melmetro.com"));
				CyB declared = this.s.jO();
				ListEnumerator prefixes = Cff.cL(declared);
				// Prefixes declared on s that are not yet in namespaces are appended to the root
				// tag. Prefixes already registered above are not repeated.
				while ( prefixes.jW() )
				{
					String prefix = (String) prefixes.ji();
					String uri = (String) declared.D(prefix);
					this.nsDecl.I(prefix, uri);
					if ( this.namespaces.D(prefix) == null )
					{
						this.namespaces.r(prefix, this.nsDecl.W);
						this.buffer.Mj(" " + this.nsDecl.W);
					}
				}
				this.buffer.Mj(Cff.g(this.s, this.namespaces, false));
			}
			if ( item != null )
			{
				this.buffer.Mj(Cff.g(item, this.namespaces, false));
			}
			this.buffer.Mj(">");
			this.buffer.Mj("<channel>\n");
			// An rss:treatas value other than 'list' suppresses list info. The value is cleared
			// before s is rendered as the channel below. With no such value, list info is written.
			if ( this.s != null && this.s.OV("rss:treatas", false) != null )
			{
				if ( this.s.OR("rss:treatas", false).Equals("list") )
				{
					this.WriteListInfo(item);
				}
				this.s.Oj("rss:treatas", (String) null);
			}
			else
			{
				this.WriteListInfo(item);
			}
			if ( this.operation != null )
			{
				this.buffer.Mj(this.operation.I());
			}
			if ( this.s != null )
			{
				CyC channel = new CyC(this.namespaces, true, this.s);
				channel.bzc = false;
				this.buffer.Mj(channel.w());
			}
			else
			{
				// Without channel properties, only a generator element is written.
				this.buffer.Mj("<generator>" + Cff.Y("MelmeTro - http://www.melmetro.com") + "</generator>");
			}
		}

		/// <summary>
		/// Each item is rendered with the shared namespaces and flushed at once, so output goes out
		/// item by item. bzc is cleared when context.bxw.G is false.
		/// </summary>
		public void Ri(ChJ context, Cat item)
		{
			if ( !(this.headerWritten) )
			{
				this.WriteHeader(context, item);
				this.headerWritten = true;
			}
			CyC entry = new CyC(this.namespaces, false, item);
			if ( context != null && !(context.bxw.G) )
			{
				entry.bzc = false;
			}
			this.buffer.Mj(entry.w());
			this.Flush(context);
		}

		/// <summary>
		/// Closes the channel. If no item or error came first, the header is written here, so an
		/// empty result still gets its header and channel.
		/// </summary>
		public void jl(ChJ context)
		{
			if ( !(this.headerWritten) )
			{
				this.WriteHeader(context, null);
				this.headerWritten = true;
			}
			this.buffer.Mj("</channel>\n");
			this.buffer.Mj("");
			this.Flush(context);
		}

		/// <summary>
		/// Converts the buffer with CxS.t and writes it to R, or else to context.R. When neither
		/// exists, the text is dropped but the buffer is still reset. Any failure is rethrown as a
		/// CodedException carrying CxP.p of the cause.
		/// </summary>
		private void Flush(ChJ context)
		{
			try
			{
				Byte[] bytes = null;
				Col output = this.R;
				bytes = CxS.t(this.buffer.ToString());
				if ( output == null && ( context != null && context.R != null ) )
				{
					output = context.R;
				}
				if ( output != null )
				{
					output.jE(bytes);
					output.bN();
				}
				this.buffer = new Cue();
			}
			catch (System.Exception ex)
			{
				throw new CodedException("rsb:rss_repsonse", "Unable to write RSS to the response." + "The write failed because of the following error." + CxP.p(ex));
			}
		}

		/// <summary>
		/// Before any header exists, the error goes into the channel title and description. The
		/// error code and message elements follow in the channel body either way.
		/// </summary>
		public void RW(ChJ context, CodedException error)
		{
			String message = "";
			message = message + error.m();
			if ( !(this.headerWritten) )
			{
				if ( context != null && this.s == null )
				{
					this.s = context.Q();
				}
				this.s.Ob("rss:title", "Error: " + message);
				this.s.Ob("rss:description", "Error Code: " + error.B() + " -- Error Description: " + message);
				this.WriteHeader(context, null);
				this.headerWritten = true;
			}
			this.buffer.Mj("<rsb:ecode>" + Cff.Y(error.B()) + "</rsb:ecode>");
			this.buffer.Mj("<rsb:emessage>" + Cff.Y(message) + "</rsb:emessage>");
			this.Flush(context);
		}

		/// <summary>
		/// With a non-empty script stack on context.bxw.I, the operation comes from the script
		/// returned by B(). Otherwise it is looked up in context.bxw.k by the _opname value of s.
		/// WriteHeader later writes its text.
		/// </summary>
		public void jd(ChJ context)
		{
			if ( this.s == null )
			{
				this.s = context.Q();
			}
			if ( context.bxw.I.K() > 0 )
			{
				Caf script = (Caf) context.bxw.I.B();
				if ( script != null )
				{
					this.operation = script.D();
				}
			}
			else
			{
				String opName = this.s.OR("_opname", false);
				if ( opName != null )
				{
					this.operation = (Chf) context.bxw.k.D(opName);
				}
			}
		}
	}
}
