/*
 * Builds a lookup from each path in a table family to its entry, using tables gathered by a
 * FamilyQueryValidator. The root is stored under the empty path with the validator's root alias.
 * Each non-root family table is then processed in depth order. A table adds its own entry, plus
 * one unnest$N entry for each array-marked path prefix not seen before. The last such prefix
 * becomes the table's parent path.
 */
using System;
using ck230g;

namespace galdavo
{
	internal class FamilyPathMap
	{
		public readonly IOF<string, FamilyPathEntry> Entries;
		public readonly bOy<string> Paths;

		/// <summary>
		/// Validate must have run on the validator first, because GetFamilyTables only returns
		/// tables collected while validating.
		/// </summary>
		public FamilyPathMap(FamilyQueryValidator validator, dOn resolver, string separator)
		{
			Entries = new IOF<string, FamilyPathEntry>();
			Paths = new bOy<string>();
			Entries.d("", new FamilyPathEntry(validator.GetRootAlias(), "", "", false));
			bOy<blK> childTables = new bOy<blK>();
			dIq<blK> tableEnumerator = validator.GetFamilyTables().w();
			try
			{
				while (tableEnumerator.MoveNext())
				{
					blK table = tableEnumerator.Current;
					if (!validator.IsRootTable(table))
					{
						childTables.Add(table);
					}
				}
			}
			finally
			{
				if (tableEnumerator != null)
				{
					((IDisposable)tableEnumerator).Dispose();
				}
			}
			// Putting fewer path segments first, with ties broken by name, makes the unnest$N
			// numbers follow depth order.
			blK[] sortedTables = childTables.A();
			xF.xA(sortedTables, new TablePathDepthComparer(resolver));
			int unnestCount = 0;
			ddI pathBuilder = new ddI();
			foreach (blK table in sortedTables)
			{
				string tablePath = resolver.VH(table.A());
				bool isArray = resolver.Vk(table.A());
				string[] segments = resolver.VC(table.A());
				string parentPath = "";
				pathBuilder.o(0);
				// Segments come in type-and-name pairs. With {"t","x","a","y"}, the pair at index
				// 2 has type "a", so the prefix built from the first pair gets unnest$0 on first
				// sight and becomes the parent path.
				for (int index = 0; index < segments.Length; index += 2)
				{
					string segmentType = segments[index];
					string segmentName = segments[index + 1];
					if (segmentType.Equals("a"))
					{
						// The check keeps one entry for a prefix shared by several tables.
						// unnestCount only grows when an entry is added, so the numbers have no
						// gaps.
						if (!Entries.ContainsKey(pathBuilder.ToString()))
						{
							string unnestAlias = "unnest$" + unnestCount;
							unnestCount++;
							Entries.d(pathBuilder.ToString(), new FamilyPathEntry(unnestAlias, pathBuilder.ToString(), parentPath, false));
							Paths.Add(pathBuilder.ToString());
						}
						parentPath = pathBuilder.ToString();
					}
					if (pathBuilder.Q() > 0)
					{
						pathBuilder.sF(separator);
					}
					pathBuilder.sF(segmentName);
				}
				// A table with no "a" pairs keeps the empty parent path, which is the root's key.
				Entries.d(tablePath, new FamilyPathEntry(table.f(), tablePath, parentPath, isArray));
				Paths.Add(tablePath);
			}
		}

		public FamilyPathEntry GetEntry(string path)
		{
			return Entries.N(path);
		}

	}
}
