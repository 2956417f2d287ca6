/*
 * Tracks the open elements as parse events reach tr and chooses which events go on to tj, based on
 * a comma-separated list of Wmm filters and a filter mode. A start event pushes a WmX built from
 * the element's name and attributes, and the matching end event pops it. The lookup methods can
 * then search from the innermost element outward. A filter match records a path in matchedPath,
 * which stays set until the flagged element closes.
 */
using System;
using EvdeFen.AmazonDynamoDB;

namespace dds240O {
	internal class Wkg : WkL {
		private int filterMode;
		private dRs openElements = new dRs();
		private dRs filters = new dRs();
		private WLk matchedPath = new WLk();

		public Wkg(object owner, object context) : base(owner, context) {
			try {
				ppG();
			} catch (WIk) {
			}
		}

		/// <summary>
		/// Replaces all earlier filters; each comma-separated part becomes one Wmm.
		/// </summary>
		public void R(string filterList) {
			IIk parts = new IIk();
			d(filterList, ",", parts);
			filters.Clear();
			for (int i = 0; i < parts.x(); i++) {
				Wmm filter = new Wmm();
				filter.n(parts.Y(i));
				filters.Add(filter);
			}
		}

		public void E(int mode) {
			filterMode = mode;
		}

		public int P() {
			return openElements.Count;
		}

		public string g(string name) {
			M.h();
			if (openElements.Count > 0) {
				Q().R(name, M);
			}
			return M.R();
		}

		public string R(string name, bool includeCurrent) {
			M.h();
			// When includeCurrent is false the innermost element is skipped, so with three open
			// elements the search starts at index 1; with no open elements the result is empty.
			int start = includeCurrent ? openElements.Count - 1 : openElements.Count - 2;
			for (int i = start; i >= 0; i--) {
				WmX element = (WmX)openElements[i];
				if (element.Q(name, M)) {
					return M.R();
				}
			}
			return M.R();
		}

		public string E(string name, int startIndex) {
			M.h();
			for (int i = startIndex; i >= 0; i--) {
				WmX element = (WmX)openElements[i];
				if (element.Q(name, M)) {
					return M.R();
				}
			}
			return M.R();
		}

		/// <summary>
		/// Visits the ancestors from the parent outward and leaves out the innermost element.
		/// </summary>
		public void P(IIk target) {
			for (int i = openElements.Count - 2; i >= 0; i--) {
				WmX element = (WmX)openElements[i];
				element.g(target, true);
			}
		}

		public WmX Q() {
			if (openElements.Count == 0) {
				return null;
			}
			return (WmX)IIy.v(openElements);
		}

		public WmX B(int index) {
			if (openElements.Count == 0) {
				return null;
			}
			return (WmX)openElements[index];
		}

		public override void ppG() {
			base.ppG();
			filterMode = 0;
		}

		private void CollectAttributes(IIk names, IIk values) {
			int count = X.Count;
			for (int i = 0; i < count; i++) {
				WLk qualifiedName = new WLk();
				WtU attribute = (WtU)X[i];
				string prefix = attribute.P();
				string localName = attribute.F();
				string value = attribute.C();
				// Builds "prefix:local", or only the local name when the prefix is empty.
				qualifiedName.J(prefix);
				if (qualifiedName.l() > 0) {
					qualifiedName.T(":");
				}
				qualifiedName.T(localName);
				names.v(qualifiedName.R());
				values.v(value);
			}
		}

		private void InitElement(WmX element, string name) {
			IIk names = new IIk();
			IIk values = new IIk();
			element.s(name);
			CollectAttributes(names, values);
			for (int i = 0; i < names.x(); i++) {
				string attributeName = names.Y(i);
				string attributeValue = values.Y(i);
				if (F(attributeName, "xmlns")) {
					element.a(attributeName, attributeValue);
				}
				else {
					element.P(attributeName, attributeValue);
				}
			}
		}

		private bool Matches(WmX element) {
			for (int i = 0; i < filters.Count; i++) {
				WmX parent = openElements.Count < 2 ? null : (WmX)openElements[openElements.Count - 2];
				Wmm filter = (Wmm)filters[i];
				filter.x(parent, element);
			}
			// Every filter sees the element first, but while a match is active no new one is
			// recorded, so an inner match cannot replace the outer path.
			if (matchedPath.l() > 0) {
				return false;
			}
			for (int i = 0; i < filters.Count; i++) {
				Wmm filter = (Wmm)filters[i];
				if (filter.i(element)) {
					matchedPath.J(filter.i());
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With no filters nothing is suppressed; mode 2 passes everything, mode 1 drops events
		/// inside a match and mode 0 drops events outside one.
		/// </summary>
		private bool IsSuppressed() {
			if (filters.Count > 0) {
				switch (filterMode) {
					case 2:
						return false;
					case 1:
						return matchedPath.l() > 0;
					case 0:
						return matchedPath.l() == 0;
				}
			}
			return false;
		}

		protected internal override void tr(int kind, string namespaceUri, string prefix, string name, string text) {
			if (kind == 1) {
				openElements.Add(new WmX());
				WmX element = Q();
				InitElement(element, name);
				// Matching runs before the suppression check, so the start event of a matched
				// element is judged with its match already recorded.
				if (Matches(element)) {
					element.Q(true);
				}
				if (!IsSuppressed()) {
					tj(kind, namespaceUri, prefix, name, text);
				}
			}
			else if (kind == 2) {
				// The end event is forwarded before the match is cleared and the element is
				// popped, so it is judged while the match is still recorded.
				if (!IsSuppressed()) {
					tj(kind, namespaceUri, prefix, name, text);
				}
				WmX element = Q();
				if (element.T()) {
					matchedPath.h();
				}
				openElements.RemoveAt(openElements.Count - 1);
			}
			else {
				if (!IsSuppressed()) {
					tj(kind, namespaceUri, prefix, name, text);
				}
			}
		}
	}
}
