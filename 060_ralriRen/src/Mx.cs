/*
 * Sits between node input and Mn. r keeps a stack of Mk elements mirroring the open elements, runs
 * the configured Mw filters on each start element, and forwards each node to u unless filtering
 * excludes it. End elements are forwarded before they are popped, so u still sees the closing
 * element on the stack. The stack backs the lookups H, J, c, v, k and U that Mn relies on, and J,
 * c and v return their results through the shared A buffer.
 */
namespace ralriRen
{
	internal class Mx : MP
	{
		/// <summary>
		/// 0 excludes nodes outside a matched subtree, 1 excludes nodes inside one, and other
		/// values exclude nothing.
		/// </summary>
		private int filterMode;
		private Vl elementStack = new Vl();
		private Vl filters = new Vl();
		/// <summary>
		/// Set from the matching filter's k() when a filter matches, and cleared when an element
		/// whose q() holds is closed; non-empty means r is inside a matched subtree.
		/// </summary>
		private Hu activeFilter = new Hu();

		public Mx(object source, object target) : base(source, target)
		{
			// JS exceptions from mG are swallowed, so construction continues with whatever state
			// mG left.
			try
			{
				mG();
			}
			catch (JS)
			{
			}
		}

		/// <summary>
		/// Replaces all filters with one Mw per comma-separated part.
		/// </summary>
		public void R(string expressions)
		{
			HT parts = new HT();
			L(expressions, ",", parts);
			filters.Clear();
			for (int i = 0; i < parts.d(); i = i + 1)
			{
				Mw filter = new Mw();
				filter.i(parts.v(i));
				filters.Add(filter);
			}
		}

		public void P(int mode)
		{
			filterMode = mode;
		}

		public int H()
		{
			int depth = elementStack.v();
			return depth;
		}

		public string J(string name)
		{
			((MA)this).A.e();
			if (elementStack.v() > 0)
			{
				Mk current = k();
				current.s(name, ((MA)this).A);
			}
			string result = ((MA)this).A.d();
			return result;
		}

		/// <summary>
		/// Searches from the innermost element outward, or from its parent when includeCurrent is
		/// false, and returns the first value n finds. With no match it returns the contents of A
		/// after e().
		/// </summary>
		public string c(string prefix, bool includeCurrent)
		{
			((MA)this).A.e();
			for (int i = (includeCurrent ? elementStack.v() - 1 : elementStack.v() - 2); i >= 0; i = i - 1)
			{
				Mk element = (Mk)elementStack.J(i);
				if (element.n(prefix, ((MA)this).A))
				{
					string found = ((MA)this).A.d();
					return found;
				}
			}
			string result = ((MA)this).A.d();
			return result;
		}

		/// <summary>
		/// Works like c but starts at startIndex, which must lie within the stack.
		/// </summary>
		public string v(string prefix, int startIndex)
		{
			((MA)this).A.e();
			for (int i = startIndex; i >= 0; i = i - 1)
			{
				Mk element = (Mk)elementStack.J(i);
				if (element.n(prefix, ((MA)this).A))
				{
					string found = ((MA)this).A.d();
					return found;
				}
			}
			string result = ((MA)this).A.d();
			return result;
		}

		public void k(HT names)
		{
			// Starts at the parent, so the current element's own names are not collected.
			for (int i = elementStack.v() - 2; i >= 0; i = i - 1)
			{
				Mk element = (Mk)elementStack.J(i);
				element.M(names, true);
			}
		}

		public Mk k()
		{
			Mk current;
			if (elementStack.v() == 0)
			{
				current = null;
			}
			else
			{
				current = (Mk)elementStack.x();
			}
			return current;
		}

		public Mk U(int index)
		{
			Mk element;
			if (elementStack.v() == 0)
			{
				element = null;
			}
			else
			{
				element = (Mk)elementStack.J(index);
			}
			return element;
		}

		public override void mG()
		{
			base.mG();
			filterMode = 0;
		}

		/// <summary>
		/// Builds prefix:local names, or just the local name when the prefix is empty, with values
		/// at matching indexes.
		/// </summary>
		private void ReadAttributes(HT names, HT values)
		{
			int count = aow.v();
			for (int i = 0; i < count; i = i + 1)
			{
				Hu name = new Hu();
				oM attribute = (oM)aow.J(i);
				string prefix = attribute.q();
				string localName = attribute.T();
				string value = attribute.R();
				name.M(prefix);
				if (name.n() > 0)
				{
					name.g(":");
				}
				name.g(localName);
				names.y(name.d());
				values.y(value);
			}
		}

		private void InitElement(Mk element, string elementName)
		{
			HT names = new HT();
			HT values = new HT();
			element.H(elementName);
			ReadAttributes(names, values);
			for (int i = 0; i < names.d(); i = i + 1)
			{
				string name = names.v(i);
				string value = values.v(i);
				// Names that pass P(name, "") are stored with w; all others are stored with A.
				if (P(name, ""))
				{
					element.w(name, value);
				}
				else
				{
					element.A(name, value);
				}
			}
		}

		/// <summary>
		/// Every filter sees each start element with its parent, which is null at the root, before
		/// any matching. While a match is active no new match is made; otherwise the first filter
		/// whose J accepts the element sets activeFilter.
		/// </summary>
		private bool ApplyFilters(Mk element)
		{
			bool matched;
			for (int i = 0; i < filters.v(); i = i + 1)
			{
				Mk parent = (elementStack.v() < 2 ? null : (Mk)elementStack.J(elementStack.v() - 2));
				Mw filter = (Mw)filters.J(i);
				filter.g(parent, element);
			}
			if (activeFilter.n() > 0)
			{
				matched = false;
			}
			else
			{
				int index = 0;
				while (index < filters.v())
				{
					Mw candidate = (Mw)filters.J(index);
					if (candidate.J(element))
					{
						activeFilter.M(candidate.k());
						matched = true;
						return matched;
					}
					else
					{
						index++;
					}
				}
				matched = false;
			}
			return matched;
		}

		private bool IsExcluded()
		{
			bool excluded;
			if (filters.v() > 0)
			{
				switch (filterMode)
				{
					case 0:
					{
						// In mode 0, everything outside an active match is excluded.
						excluded = activeFilter.n() == 0;
						break;
					}
					case 1:
					{
						excluded = activeFilter.n() > 0;
						break;
					}
					default:
					{
						excluded = false;
						break;
					}
				}
			}
			else
			{
				excluded = false;
			}
			return excluded;
		}

		protected override internal void r(int nodeType, string text, string kind, string name, string closingName)
		{
			// Start elements are pushed before filtering so that ApplyFilters finds the parent
			// second from the top. An excluded start element is still pushed, which keeps the
			// depths right.
			if (nodeType == 1)
			{
				Mk element = new Mk();
				elementStack.Add(element);
				Mk current = k();
				InitElement(current, name);
				if (ApplyFilters(current))
				{
					current.B(true);
				}
				if (!IsExcluded())
				{
					u(nodeType, text, kind, name, closingName);
					return;
				}
			}
			else if (nodeType != 2)
			{
				if (!IsExcluded())
				{
					u(nodeType, text, kind, name, closingName);
				}
			}
			else
			{
				if (!IsExcluded())
				{
					u(nodeType, text, kind, name, closingName);
				}
				Mk closing = k();
				if (closing.q())
				{
					activeFilter.e();
				}
				// The pop happens only after u has handled the end tag and activeFilter has been
				// cleared, so the end tag is filtered while the match is still active.
				elementStack.n(elementStack.v() - 1);
			}
		}
	}
}
