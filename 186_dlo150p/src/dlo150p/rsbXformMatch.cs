using System;
using System.Text.RegularExpressions;

namespace dlo150p 
{
	/// <summary>
	/// rsbXformMatch defines and stores state for an rsb:match and its rsb:else
	/// </summary>
	internal sealed class rsbXformMatch : rsbXformAct, rsbXformIfCase
	{
		private const int MATCH_EXACT = 0;
		private const int MATCH_GLOB = 1;
		private const int MATCH_REGEX = 2;

		rsbXformAct elseAct;  //the else for a match will be kept in here.
		rsbXformNode node;
		rsbXformAttrib patternAX;
		Regex patternRE;
		rsbXformAttrib valueAX;
		int matchType = MATCH_EXACT;
		String matchTypeStr = "exact";

		/// <summary>Creates the rsb:match from its node</summary>
		/// <param name="node">the node of the rsb:match</param>
		public rsbXformMatch(rsbXformNode node) 
		{
			this.node = node;
			elseAct = null;

			rsbXformIterator attrs = node.ClAttrs.iterator();
			while (attrs.hasNext())
			{
				rsbXformAttr x = (rsbXformAttr)attrs.next();
				String name = x.name();
				String value = x.value();

				if (rsbXformUtils.RScompare(name, "pattern")) {
					patternAX = new rsbXformAttrib(value,node);
				} else if (rsbXformUtils.RScompare(name, "type")) {
					matchTypeStr = value;
				} else if (rsbXformUtils.RScompare(name, "value")) {
					valueAX = new rsbXformAttrib(value,node);
				} else {
					throw new rsbXformException("rsb:match", "Unknown attribute " + name + ".", node);
				}
			}

			// Both value and pattern are required. The type defaults to "exact", and the names are
			// compared case-sensitively.
			if (valueAX == null || patternAX == null) {
				throw new rsbXformException("rsb:match", "The attribute 'value' & 'pattern' must be specified for a rsb:match.", node);
			}

			if (matchTypeStr.Equals("exact")) { //as first option, gets most likely usage speedup
				matchType = MATCH_EXACT;
			} else if (matchTypeStr.Equals("glob")) {
				matchType = MATCH_GLOB;
			} else if (matchTypeStr.Equals("regex")) {
				matchType = MATCH_REGEX;
			} else {
				throw new rsbXformException("rsb:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", node);
			}
		}

		/// <summary>see rsbXformAct</summary>
		/// <param name="sx">as per rsbXformAct</param>
		public void act(rsbXform sx) 
		{
			sx.sxCheckInterrupt();
			sx.sxSetLine(node.line);

			bool matched = false;

			String value = valueAX.get(sx);
			String pattern = patternAX.get(sx);

			switch (matchType) {
				case MATCH_EXACT:
					if (pattern.Equals(value)) {
						matched = true;
					}
					break;
				case MATCH_GLOB:
					if (rsbXformGlobMatcher.match(value, pattern)) {
						matched = true;
					}
					break;
				case MATCH_REGEX:
					// A static pattern is compiled once and reused. A dynamic pattern is
					// recompiled on every run, because its text can change.
					if (patternRE == null || patternAX.isDynamic()) {
						patternRE = new Regex(pattern);
					}

					// Match succeeds on any substring hit, not only a whole-string match; anchors
					// must be written into the pattern.
					Match match = patternRE.Match(value);
					if (match.Success) {
						matched = true;
					}
					break;
			}

			if (matched) {
				rsbXformIterator children = node.children().iterator();
				while (children.hasNext())
				{
					rsbXformNode child = (rsbXformNode)children.next();
					rsbXformAct xfa = (rsbXformAct)child.action;
					if (xfa != null)
						xfa.act(sx);
				}
			} else {
				if (elseAct != null)
					elseAct.act(sx);
			}
		}

		/// <summary>Takes an rsb:else child node as the else of this match</summary>
		/// <param name="child">the child node</param>
		public void attach(rsbXformNode child)
		{
			if (child.action is rsbXformElse)
			{
				// The else node is removed from the children, so its actions run only when the
				// match fails and never alongside the matched branch.
				node.removeChild(child);
				elseAct = (rsbXformElse)child.action;
			}
		}
	}    
}
