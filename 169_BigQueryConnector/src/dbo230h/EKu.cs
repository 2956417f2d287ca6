/*
 * Builds JSON text step by step in one reused buffer. first decides whether a comma goes before
 * the next item. objectFlags holds one entry per c call recording whether a brace was written, so
 * B closes only objects that were written. O clears the buffer and the stack before each new
 * capture, and P returns the text.
 */
using System;

namespace dbo230h
{
	internal sealed class EKu
	{
		private KKl builder;

		private bool first;

		private bool justOpened;

		private PZ objectFlags;

		public EKu()
		{
			builder = new KKl();
			first = true;
			justOpened = false;
			objectFlags = new PZ();
		}

		public string P()
		{
			return builder.ToString();
		}

		public void O()
		{
			first = true;
			builder.Y(0);
			justOpened = false;
			objectFlags.I();
		}

		public void X(string name)
		{
			if (!first)
			{
				builder.at(",");
			}
			if (name != null)
			{
				builder.at("\"").at(name).at("\":");
			}
			builder.at("[");
			first = true;
			justOpened = false;
		}

		public void k()
		{
			builder.at("]");
			first = false;
			justOpened = false;
		}

		public void c(string name)
		{
			// A wrapper ("__…" or "INTERVAL") that directly follows an opened object writes no
			// brace, so its members join the enclosing object.
			bool wrapper = name != null && (EKG.B(name) || name.Equals("INTERVAL"));
			if (wrapper && justOpened)
			{
				objectFlags.G(0);
				justOpened = false;
				return;
			}
			objectFlags.G(1);
			justOpened = true;
			if (!first)
			{
				builder.at(",");
			}
			if (name != null && !wrapper)
			{
				builder.at("\"").at(name).at("\":");
			}
			builder.at("{");
			first = true;
		}

		public void B()
		{
			if (objectFlags.F() == 1)
			{
				builder.at("}");
				first = false;
				justOpened = false;
			}
		}

		public void P(string name, EhW kind, object value)
		{
			if (!first)
			{
				builder.at(",");
			}
			first = false;
			justOpened = false;
			if (name != null)
			{
				builder.at("\"").at(name).at("\":");
			}
			// A Json_null kind or a null value writes null, and binary data that aa.hb cannot
			// render also falls back to null.
			if (kind == EhW.Json_null || value == null)
			{
				builder.at("null");
			}
			else if (kind == EhW.Json_bin)
			{
				try
				{
					builder.at("\"").at(aa.hb((byte[])value)).at("\"");
				}
				catch (System.Exception)
				{
					builder.at("null");
				}
			}
			else if (kind == EhW.Json_str)
			{
				// Strings are written by aa.ER. Every other kind is appended through ToString
				// without quotes.
				aa.ER(value.ToString(), true, builder);
			}
			else
			{
				builder.at(value.ToString());
			}
		}
	}
}
