/*
 * Gathers interning statistics for AttributeResolver: three counters fed by RecordItem,
 * RecordReuse and RecordEmpty, and, when diagnostics are on, per-attribute tallies of how often
 * each name appears and with how many distinct values. Intern is the input path. ReportTotals
 * hands the counters to a profiler, and WriteMetrics prints them to the console along with two
 * tables ordered by reuse factor.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	sealed class ExtraInfoBuilder
	{
		readonly bool enableDiagnostics;
		readonly HashSet<string> schemaTimestamps;
		readonly IMetricsSink profiler;

		/// <summary>
		/// newPoolCount is raised by RecordReuse and reuseCount by RecordItem; WriteMetrics reports
		/// newPoolCount as pool hits.
		/// </summary>
		int reuseCount = 0, newPoolCount = 0, itemsIgnoredCount = 0;

		/// <summary>
		/// Each slot holds an attribute name seen while interning
		/// </summary>
		readonly ValueList<string> attributeNames = new ValueList<string>();

		/// <summary>
		/// For each slot, the distinct values seen for attributeNames[i]
		/// </summary>
		readonly ValueList<HashSet<string>> appearances = new ValueList<HashSet<string>>();
		/// <summary>
		/// Total appearances per slot, counting repeated values, kept parallel to attributeNames
		/// and appearances.
		/// </summary>
		readonly ValueList<int> appearanceCount = new ValueList<int>();
		/// <summary>
		/// Maps an attribute name to its slot in attributeNames, appearances and appearanceCount
		/// </summary>
		readonly LookupTable<string, int?> attributeSlots = new LookupTable<string, int?>();

		public ExtraInfoBuilder(bool enableDiagnostics, HashSet<string> schemaTimestamps, IMetricsSink profiler)
		{
			this.enableDiagnostics = enableDiagnostics;
			this.schemaTimestamps = schemaTimestamps;
			this.profiler = profiler;
		}

		public void RecordItem()
		{
			this.reuseCount++;
		}

		public void RecordReuse()
		{
			this.newPoolCount++;
		}

		public void RecordEmpty()
		{
			this.itemsIgnoredCount++;
		}

		public void Intern(ValueList<string> list)
		{
			// The profiler sees every attribute name even with diagnostics off; the slot tallies
			// need enableDiagnostics.
			bool enableDiagnostics = list != null && (this.profiler != null || this.enableDiagnostics);
			if (!enableDiagnostics) return;
			int count = list.GetCount();
			// The list alternates name and value; stepping by two while i + 1 < count ignores an
			// unpaired trailing name.
			for (int i = 0; i + 1 < count; i += 2)
			{
				string key = list.Get(i);
				if (this.profiler != null) this.profiler.OnAttribute(key);
				if (!this.enableDiagnostics) continue;
				string value = list.Get(i + 1);
				int? x = this.attributeSlots.Get(key);
				// A new name gets the next slot index, and all three parallel lists grow together
				// so that index stays valid in each. Example: pairs (a, 1), (a, 1), (a, 2) leave
				// slot a with 2 distinct values and 3 appearances.
				if (x == null)
				{
					x = this.attributeNames.GetCount();
					this.attributeNames.Add(key);
					this.appearances.Add(new HashSet<string>());
					this.appearanceCount.Add(0);
					this.attributeSlots.Put(key, x);
				}
				int matrixSlot = x.Value;
				this.appearances.Get(matrixSlot).Add(value);
				int currentCount = this.appearanceCount.Get(matrixSlot);
				this.appearanceCount.Set(matrixSlot, currentCount + 1);
			}
		}

		public void ReportTotals(int count)
		{
			if (this.profiler == null) return;
			this.profiler.OnInterning(this.newPoolCount, count, this.itemsIgnoredCount);
		}

		public void WriteMetrics(int interned)
		{
			int total = this.reuseCount + this.newPoolCount + this.itemsIgnoredCount;
			Console.Out.WriteLine("[ExtraInfoBuilder Metrics]");
			WriteMetric("Items processed", total + "");
			WriteMetric("Interned lists reused (pool hits)", this.newPoolCount + "");
			WriteMetric("Interned lists created (pool size)", interned + "");
			WriteMetric("Items with nothing interned", this.itemsIgnoredCount + "");
			// The rate is hits over hits plus RecordItem calls; the guard avoids dividing by zero
			// when neither has been recorded.
			if (this.reuseCount + this.newPoolCount > 0)
			{
				double percentage = (double)this.newPoolCount / (this.reuseCount + this.newPoolCount) * 100;
				WriteMetric("Interned reuse rate", FormatDecimal(percentage) + "%");
			}
			if (this.enableDiagnostics)
			{
				int[] order = this.GetOrder();
				this.WriteTable(order, true,  "  Interned attributes (most reused first):");
				this.WriteTable(order, false, "  Not interned attributes - interning candidates (most reused first):");
			}
		}

		/// <summary>
		/// Selection sort: each pass picks the best remaining slot by RanksBefore, so ordering
		/// costs quadratic time in the number of attributes.
		/// </summary>
		int[] GetOrder()
		{
			int count = this.attributeNames.GetCount();
			var outputCmds = new int[count];
			var alreadyOutput = new bool[count];
			for (int i = 0; i < count; i++)
			{
				int best = -1;
				for (int j = 0; j < count; j++)
				{
					if (alreadyOutput[j]) continue;
					if (best < 0 || this.RanksBefore(j, best)) best = j;
				}
				alreadyOutput[best] = true;
				outputCmds[i] = best;
			}
			return outputCmds;
		}

		void WriteTable(int[] outputCmds, bool interned, string title)
		{
			int count = 0;

			foreach (int i in outputCmds)
			{
				string s = this.attributeNames.Get(i);
				// Rows are split by whether the normalised name is a schema entry. The header is
				// printed only before the first matching row, so an empty table prints nothing.
				if (this.schemaTimestamps.Contains(StringUtil.Normalize(s)) != interned) continue;
				if (count == 0)
				{
					Console.Out.WriteLine(title);
					Console.Out.WriteLine("    " + PadLabel("Attribute") + StringUtil.PadLeft("Distinct", 14, false) + StringUtil.PadLeft("Appearances", 14, false) + StringUtil.PadLeft("Reuse factor", 14, false));
				}
				count++;

				int distinctCount = this.appearances.Get(i).Count;
				int appearances = this.appearanceCount.Get(i);
				double ratio = distinctCount > 0 ? (double)appearances / distinctCount : 0;

				Console.Out.WriteLine("    " +
					PadLabel(s)                                 + StringUtil.PadLeft("" + distinctCount, 14, false) +
					StringUtil.PadLeft("" + appearances, 14, false) +
					StringUtil.PadLeft(FormatDecimal(ratio), 14, false));
			}
		}

		/// <summary>
		/// Format a double to 2 d.p.
		/// </summary>
		static string FormatDecimal(double value)
		{
			// Rounds to hundredths and rebuilds the text: 3.14159 scales to 314, giving "3.14";
			// 2.05 gives frac 5, which is padded to "2.05".
			long scaled = (long)Math.Round(value * 100);
			long frac = scaled % 100;
			return (scaled / 100) + "." +
				   (frac < 10 ? "0" : "") + frac;
		}

		static void WriteMetric(string label, string value)
		{
			Console.Out.WriteLine("  " + PadLabel(label) + StringUtil.PadLeft(value, 14, false));
		}

		static string PadLabel(string value)
		{
			var sb = new TextBuilder(value);
			// Labels shorter than 40 characters are padded; longer ones are kept whole.
			while (sb.GetLength() < 40)
			    sb.Append(' ');
			return sb.ToString();
		}

		/// <summary>
		/// Used to order the output table: true if attribute i has a higher reuse factor
		/// (appearances per distinct value) than attribute j; equal factors are ordered by appearances.
		/// </summary>
		bool RanksBefore(int i, int j)
		{
			int iRows = this.appearances.Get(i).Count;
			int jRows = this.appearances.Get(j).Count;
			int iCols = this.appearanceCount.Get(i);
			int jCols = this.appearanceCount.Get(j);
			// Cross multiply both sides to avoid dividing
			long leftSide  = (long)iCols * jRows;
			long rightSide = (long)jCols * iRows;
			// Equal reuse factors - lastly compare the times it appears
			return leftSide != rightSide ? leftSide > rightSide : iCols > jCols;
		}
	}
}
