/*
 * Turns column names that may be dotted paths, such as "a.b.c", into a backtick-quoted column
 * header and a matching nested row of values. The constructor records each column's dot depth and
 * the first column index of each top-level root. O collects the distinct roots of an assignment
 * list into the header and remembers them. F stores each row value under its resolved name, and m
 * writes the row root by root, opening and closing parentheses as the depth changes. J clears only
 * the values, so O must run before m for the remembered roots to match the header.
 */
using System;
using System.rQ;
using System.oi;
using b.K;
using System.bU;
using System.hN;
using System.BC;
using System.ph;
using System.Td;
using b.hQ;
using System.xP;
using System.wK;
using System.UV;
using System.WB;
using System.CoreLib;
using System.aT;
using System.RC;
using System.gg;
using System.fa;
using System.ED;
using System.Vb;
using System.Ic;
using wh229Ns;
using dbo230h;
using System.RT;
namespace dbo230h
{
	internal sealed class EWE
	{

		private hlD<string, string> values;

		private ma columns;

		/// <summary>
		/// First schema position of each root. m starts its scan here, so all columns sharing a
		/// root must sit next to each other in the schema.
		/// </summary>
		private hlD<string, int> firstIndexByRoot;

		private SlR<string> roots;

		/// <summary>
		/// Dot count per column index, so "a.b.c" gives 2.
		/// </summary>
		private int[] depths;

		internal static byte[] q;

		public EWE(ma c)
		{
			values = new hlD<string, string>();
			columns = c;
			depths = new int[columns.s()];
			firstIndexByRoot = new hlD<string, int>();
			roots = new SlR<string>();
			for (int i = 0; i < columns.s(); i++)
			{
				string name = columns.E(i);
				depths[i] = GetDepth(name);
				string root = GetRoot(name);
				if (!firstIndexByRoot.ContainsKey(root))
				{
					firstIndexByRoot.k(root, i);
				}
			}
		}

		public void O(SfR<Sih> c, KKl d)
		{
			roots.Clear();
			hlD<string, string> seen = new hlD<string, string>();
			SfZ<Sih> items = c.P();
			try
			{
				while (items.MoveNext())
				{
					Sih item = items.Current;
					string name = columns.J(item.A());
					string root = GetRoot(name);
					// Duplicate roots collapse: "a.x" and "a.y" give a single "`a`" entry.
					if (seen.ContainsKey(root))
					{
						continue;
					}
					roots.Add(root);
					if (seen.Y() > 0)
					{
						d.at(", ");
					}
					seen.k(root, root);
					d.at("`").at(root).at("`");
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
		}

		public void J()
		{
			values.Clear();
		}

		public void F(string c, string d)
		{
			// Resolves the name the same way O does, so the lookups in m match.
			c = columns.J(c);
			values.k(c, d);
		}

		public void m(KKl c)
		{
			bool written = false;
			int depth = 0;
			KKh<string> items = roots.R();
			try
			{
				while (items.MoveNext())
				{
					string root = items.Current;
					// The trailing dot keeps "ab" from matching root "a".
					string prefix = root + ".";
					int index = firstIndexByRoot.k(root);
					int level = 0;
					while (index < columns.s())
					{
						string name = columns.E(index);
						if (!(name.Equals(root) || name.StartsWith(prefix)))
						{
							break;
						}
						depth = depths[index];
						// Example: columns "s", "s.x" and "s.y" with values 1, 2 and 3 write "1",
						// then ", (2", then ", 3", and the loop below closes with ")", giving "1,
						// (2, 3)".
						if (depth > level)
						{
							if (written)
							{
								c.at(", ");
							}
							while (depth > level)
							{
								level++;
								c.at("(");
							}
						}
						else if (depth < level)
						{
							while (depth < level)
							{
								level--;
								c.at(")");
							}
							c.at(",");
						}
						else if (written)
						{
							c.at(", ");
						}
						if (values.ContainsKey(name))
						{
							c.at(values.k(name));
						}
						else
						{
							// A schema column with no stored value is written as NULL.
							c.at("NULL");
						}
						index++;
						written = true;
					}
					// Closes any parentheses still open after the root's last column.
					while (depth > 0)
					{
						depth--;
						c.at(")");
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
		}

		private string GetRoot(string name)
		{
			int dot = name.IndexOf('.');
			if (dot == -1)
			{
				return name;
			}
			return KKa.I(name, 0, dot);
		}

		private int GetDepth(string name)
		{
			int depth = 0;
			int dot = name.IndexOf('.');
			while (dot != -1)
			{
				depth++;
				dot = name.IndexOf('.', dot + 1);
			}
			return depth;
		}
	}
}
