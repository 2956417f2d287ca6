/*
 * Writes an Atom feed into a text buffer and pushes it to a stream after each step. The first call
 * to Kz, Ha or vu writes the XML header and the opening feed element, declaring namespaces from
 * the settings and the first item. After that, Kz appends one entry per item and Ha closes the
 * feed. HG, if called first, picks the operation information written after the opening tag.
 */
using System;
namespace dxo150O
{
	internal sealed class LxA : LxW, LxN
	{
		private LNm output = new LNm();

		private bool started = false;

		private LVs settings = null;

		public LxZ bge = null;

		public bool F = true;

		private LDG namespaceDeclaration = new LDG();

		/// <summary>
		/// Maps each prefix to its declaration; a prefix already present here is never declared
		/// twice in the opening tag.
		/// </summary>
		private LGA namespaces = new LGA();

		private LOC operationInfo = null;

		private void WriteHeader(LOW context, LVs item)
		{
			started = true;
			output.nD("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			output.nD("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			output.nD("");
			output.nD("xmlns:=\"http://purl.org/dc/elements/1.1/\" ");
			namespaces.g("rsb", "xmlns:rsb=\"http://www.melmetro.example/ns?RsbOps/v2/\"");
			output.nD("xmlns:x=\"http://www.melmetro.example/ns?RsbOps/v2/anonymous/\" ");
			namespaces.g("x", "xmlns:x=\"http://www.melmetro.example/ns?RsbOps/v2/anonymous/\"");
			namespaces.g("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
			if (context != null && settings == null)
			{
				settings = context.R();
			}
			// Each namespace the settings declare is added unless its prefix is already known;
			// then the prefixes used in the settings' own attribute names are covered.
			if (settings != null)
			{
				settings.vj("rss:generator", LDC.Q("MelmeTro - http://www.melmetro.example"));
				LGA declared = settings.Hf();
				LGU enumerator = LDC.Fy(declared);
				while (enumerator.He())
				{
					string prefix = (string)enumerator.HX();
					string uri = (string)declared.x(prefix);
					namespaceDeclaration.L(prefix, uri);
					if (namespaces.x(prefix) == null)
					{
						namespaces.g(prefix, namespaceDeclaration.v);
						output.nD(" " + namespaceDeclaration.v);
					}
				}
				DeclareNamespaces(settings);
			}
			if (item != null)
			{
				DeclareNamespaces(item);
			}
			// Closes the opening feed tag, so every namespace declaration must be written before
			// this line.
			output.nD(">");
			if (operationInfo != null)
			{
				output.nD(operationInfo.E());
			}
			if (settings != null)
			{
				LGx generator = new LGx(namespaces, true, settings);
				generator.k = true;
				generator.n = false;
				output.nD(generator.b());
			}
			else
			{
				output.nD("<generator uri=\"http://www.melmetro.example\" version=\"v2\">" + LDC.Q("MelmeTro - http://www.melmetro.example") + "</generator>");
			}
		}

		/// <summary>
		/// For each attribute name of the item, a name without a colon ensures the x prefix exists,
		/// and a prefix of rss or one already declared is skipped. Otherwise the item's URI for the
		/// prefix is used, or the fallback URI when it has none. Example: geo:lat with no URI gets
		/// xmlns:geo bound to the same fallback URI as x.
		/// </summary>
		private void DeclareNamespaces(LVs item)
		{
			LGY attributes = item.ve(null, false);
			for (int i = 0; i < attributes.R(); i++)
			{
				string text = (string)attributes.c(i);
				int colon = 0;
				if ((colon = text.IndexOf(':')) == -1)
				{
					if (namespaces.x("x") == null)
					{
						namespaces.g("x", "xmlns:x=\"http://www.melmetro.example/ns?RsbOps/v2/anonymous/\"");
						output.nD(" xmlns:x=\"http://www.melmetro.example/ns?RsbOps/v2/anonymous/\"");
					}
					continue;
				}
				string prefix = LNG.M(text, 0, colon);
				if (prefix.Equals("rss") || namespaces.x(prefix) != null)
				{
					continue;
				}
				string uri = item.nK(prefix);
				if (uri != null)
				{
					namespaceDeclaration.L(prefix, uri);
					namespaces.g(prefix, namespaceDeclaration.v);
					output.nD(" " + namespaceDeclaration.v);
				}
				else
				{
					namespaces.g(prefix, "xmlns:" + prefix + "=\"http://www.melmetro.example/ns?RsbOps/v2/anonymous/\"");
					output.nD(" xmlns:" + prefix + "=\"http://www.melmetro.example/ns?RsbOps/v2/anonymous/\"");
				}
			}
		}

		public void Kz(LOW context, LVs item)
		{
			if (!started)
			{
				WriteHeader(context, item);
				started = true;
			}
			LGx generator = new LGx(namespaces, false, item);
			generator.k = true;
			output.nD(generator.b());
			Flush(context);
		}

		public void Ha(LOW context)
		{
			if (!started)
			{
				WriteHeader(context, null);
				started = true;
			}
			output.nD("</feed>\n");
			Flush(context);
		}

		/// <summary>
		/// Encodes the buffer with LkD.h and writes it to bge, or else to context.bkg. It resets
		/// the buffer even when neither stream exists, which discards the text. Write failures
		/// become a CodedException.
		/// </summary>
		private void Flush(LOW context)
		{
			try
			{
				byte[] data = null;
				LxZ stream = bge;
				data = LkD.h(output.ToString());
				if (stream == null && context.bkg != null)
				{
					stream = context.bkg;
				}
				if (stream != null)
				{
					stream.HX(data);
					stream.HK();
				}
				output = new LNm();
			}
			catch (Exception ex)
			{
				throw new CodedException("rsb:atom_repsonse", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + LkV.U(ex));
			}
		}

		/// <summary>
		/// Before the header exists, the error is copied into the title and description so the feed
		/// header shows it; the code and message elements then follow inside the feed.
		/// </summary>
		public void vu(LOW context, CodedException error)
		{
			string text = "";
			text += error.N();
			if (!started)
			{
				if (context != null && settings == null)
				{
					settings = context.R();
				}
				if (settings != null)
				{
					settings.vS("rss:title", "Error code: " + error.N());
					settings.vS("rss:description", "Error : " + error.N());
				}
				WriteHeader(context, null);
				started = true;
			}
			output.nD("<rsb:ecode>" + LDC.Q(error.i()) + "</rsb:ecode>");
			output.nD("<rsb:emessage>" + LDC.Q(text) + "</rsb:emessage>");
			Flush(context);
		}

		public void HG(LOW context)
		{
			if (settings == null)
			{
				settings = context.R();
			}
			// An active call on the context's stack supplies the operation info; otherwise it is
			// looked up by the _opname setting.
			if (context.I.bex.b() > 0)
			{
				LVC call = (LVC)context.I.bex.c();
				if (call != null)
				{
					operationInfo = call.R();
				}
				return;
			}
			string operationName = settings.vX("_opname", false);
			if (operationName != null)
			{
				operationInfo = (LOC)context.I.O.x(operationName);
			}
		}
	}
}
