/*
 * Turns one aggregate criterion value, an XML document whose root tag must be Row, into one string
 * per child of Row plus a parallel list of attribute pairs. AddValue checks the root and calls
 * PrintAggregateRow once per child. PrintAggregateRow walks that child's subtree depth-first with
 * explicit stacks and writes it into a reused Wee buffer. Every AddValue call clears both lists
 * first, so the getters reflect only the latest value.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.ODBC.Workday
{
	class AggregateCriteriaXmlBuilder
	{
		private xxY prompt;
		private string lastPathElement;
		private int count;
		private RCR<string> resultValues;
		private RCR<string[]> resultQualifiers;

		public AggregateCriteriaXmlBuilder(xxY prompt)
		{
			this.prompt = prompt;
			this.resultValues = new RCR<string>();
			this.resultQualifiers = new RCR<string[]>();

			string xpath = this.prompt.KO("other:xpath");
			int lastIndex = xpath.LastIndexOf('/');
			// Example: "bsvc:A/bsvc:B" gives "bsvc:B", then "B" once the prefix is removed.
			this.lastPathElement = (lastIndex == -1) ? xpath : xpath.Substring(lastIndex + 1);
			lastPathElement = lastPathElement.Replace("bsvc:", "");
		}

		public RCR<string> GetResultValue()
		{
			var ret = this.resultValues;

			return ret;
		}

		public RCR<string[]> GetResultQualifiers()
		{
			var ret = this.resultQualifiers;

			return ret;
		}

		public void AddValue(string xml)
		{
			string xpath = this.prompt.KO("other:xpath");
			// A second value is accepted only when the xpath contains "[x]"; count is raised
			// before the XML is checked, so a value that fails still counts.
			if (count > 0 && !xpath.Contains("[x]"))
			{
				throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[] { this.prompt.C(), Rij.e(RNN.In) });
			}

			++count;

			var doc = new tBv();

			try
			{
				doc.NF(xml);
			}
			catch (Exception ex)
			{
				throw WiL.n("Aggregate value for column [{0}] is not valid XML: {1}", new string[] { this.prompt.C(), sR.lY(ex) });
			}

			Wee root = new Wee();
			this.resultValues.Clear();
			this.resultQualifiers.Clear();

			doc.w("/");

			var rootTag = doc.P();
			if (!sR.Rj(rootTag, "Row"))
			{
				throw WiL.n("Column [{0}] is a collection aggregate, expected root element {1} but found {2}", new string[] { this.prompt.C(), "Row", rootTag });
			}

			int childCount = doc.s();

			// Rows are addressed 1-based. resultValues and resultQualifiers gain one entry per row
			// in the same order, and OutputCriteria relies on that by reading index i from both
			// lists.
			for (int i = 1; i <= childCount; i++)
			{
				doc.w("[" + i + "]");
				root.L(0);

				PrintAggregateRow(root, doc);
				this.resultValues.Add(root.ToString());
			}
		}

		private void PrintAggregateRow(Wee sb, tBv doc)
		{
			var tag = doc.P();

			if (!sR.Rj(tag, this.lastPathElement))
			{
				throw WiL.n("Column [{0}] is an aggregate, expected container element {0} but found {1}", new string[] { this.lastPathElement, tag });
			}

			var attrCount = doc.a();
			// With two attributes the array has four slots, and OutputCriteria reads them back two
			// at a time.
			var attrs = new string[attrCount * 2];

			for (int i = 0; i < attrCount; i++)
			{
				attrs[i * 2] = doc.V(i);
				attrs[i * 2 + 1] = sR.Tq(doc.G(i));
			}

			this.resultQualifiers.Add(attrs);

			Stack<int> levelIndices = new Stack<int>();
			Stack<int> levelChildCounts = new Stack<int>();
			Stack<string> levelTags = new Stack<string>();

			levelIndices.Push(1);
			levelChildCounts.Push(doc.s());
			levelTags.Push(doc.P());

			// levelIndices holds the next child to visit at each level. The sibling index is
			// pushed before the child's start index, so the child's subtree finishes first. Each
			// doc.w("[n]") is matched by one doc.w(".."), and the last one matches the "[i]"
			// issued by AddValue.
			while (levelIndices.Count > 0)
			{
				var currentLevel = levelIndices.Pop();
				var childCount = levelChildCounts.Peek();

				if (currentLevel > childCount)
				{
					doc.w("..");
					levelChildCounts.Pop();

					if (levelChildCounts.Count > 0)
					{
						// NOTE: We don't add tag for root as it is combined with attributes
						sb.WF(AraC.B(">=")).WF(levelTags.Pop()).WF(">");
					}
				}
				else
				{
					levelIndices.Push(currentLevel + 1);

					doc.w("[" + currentLevel + "]");

					levelTags.Push(doc.P());
					PrintAggregateRowItem(sb, doc);

					var text = doc.f();
					if (!sR.TV(text))
					{
						sR.w(text, false, false, sb);
					}

					levelIndices.Push(1);
					levelChildCounts.Push(doc.s());
				}
			}
		}

		private void PrintAggregateRowItem(Wee sb, tBv doc)
		{
			sb.WF(AraC.B("\x0015")).WF(doc.P());

			var attrCount = doc.a();

			for (int i = 0; i < attrCount; i++)
			{
				sb.WF(AraC.B("\x0015")).WF(doc.V(i)).WF("=\"");
				sR.w(doc.G(i), false, false, sb);
				sb.WF("\"");
			}

			sb.WF(">");
		}
	}
}
