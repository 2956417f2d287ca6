/*
 * Static helpers that render VTh expression trees as query text through a VTP writer from EUM.j,
 * and that rewrite a tree before rendering. S(expr, ro, table) runs the optional ETQ pass, then
 * the ETE resolver, then SimplifyQuery on the result.
 */
using fensato;
using NVFd;

namespace fensato
{
	internal class ETO
	{
		public static string L(VTh expr, string type, bool brackets, bool filter)
		{
			string str = S(expr, type, brackets, filter, false);
			return str;
		}

		/// <summary>
		/// When expr is null, the type string is returned unchanged and " ALLOW FILTERING" is not
		/// appended.
		/// </summary>
		public static string S(VTh expr, string type, bool brackets, bool filter, bool fd)
		{
			string str = type;
			if (expr != null)
			{
				VTP writer = EUM.j(brackets, fd);
				str = writer.Se(expr);
				if (filter)
				{
					str += " ALLOW FILTERING";
				}
			}

			string result = str;
			return result;
		}

		public static string S(VTh expr, bool brackets)
		{
			VTP writer = EUM.j(brackets, true);
			writer.U().U(false);
			string str = writer.Se(expr);
			return str;
		}

		public static VTh S(VTh expr, IO ro, ETM table)
		{
			VTh current = expr;
			// The ETQ pass is skipped when PP.xy, given the EUy.P setting from ro.JJ and true,
			// returns true.
			if (!PP.xy(ro.JJ(EUy.P), true))
			{
				SL rewriter = new ETQ();
				// The root is wrapped in a VCN so the rewriter can replace the root itself.
				// Reading I() afterwards picks up that replacement.
				VCN node = new VCN(null, current, VfV.A);
				rewriter.Nz(node);
				current = node.I();
			}

			ETE resolver = new ETE(ro, table);
			VCN holder = new VCN(null, current, VfV.A);
			resolver.Nz(holder);
			current = holder.I();
			if (current is VMV query)
			{
				current = SimplifyQuery(query);
			}

			VTh result = current;
			return result;
		}

		public static VCN U(VCN node, IO ro)
		{
			VTh converted = S(node.I(), ro, null);
			VCN result = new VCN(node.n(), converted, node.a());
			return result;
		}

		public static string o(VTh expr, bool brackets)
		{
			VTP writer = EUM.j(brackets, false);
			writer.e(expr);
			// For a VMQ, the writer also receives a single-item VMz list through j before o()
			// produces the text.
			if (expr is VMQ)
			{
				VTI<VTf> items = new VTI<VTf>();
				items.Add(new VMz());
				writer.j(items);
			}

			string str = writer.o();
			return str;
		}

		/// <summary>
		/// Returns true only for exactly one item that is a Vdd, whose S() passes EEK.S against
		/// "JSON", and whose first w() entry is a VMz.
		/// </summary>
		public static bool S(VTI<VTf> items)
		{
			bool result = false;
			if (1 == items.I())
			{
				VTf vi = items.j(0);
				string vis = vi.S();

				if (vi is Vdd && EEK.S(vis, "JSON"))
				{
					Vdd valias = (Vdd)vi;
					VTI<VTM> vis2 = valias.w();
					if (0 < vis2.I())
					{
						if (vis2.j(0) is VMz)
						{
							result = true;
						}
					}
				}
			}

			bool n = result;
			return n;
		}

		private static VMV SimplifyQuery(VMV w)
		{
			VMV u;
			if (w is VMQ v)
			{
				// Clears U() on the same object only when e() is 0. Every other VMV is returned
				// untouched.
				if (v.U() != null && 0 == ((VMV)v).e())
				{
					v.U((VTM)null);
					u = v;
				}
				else
				{
					u = w;
				}
			}
			else
			{
				u = w;
			}

			return u;
		}
	}
}
