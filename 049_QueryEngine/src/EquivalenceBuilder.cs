/*
 * Builds column equivalence groups from the query fields' conditions. Each field's conditions are
 * prepared into a table of sort keys, every key is registered, and each Equal atom that points at
 * a different key links the two. Groups of one key are then dropped, the groups are printed when
 * tracing is on, and the result is kept for GetEquivalences.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class EquivalenceBuilder : TypedList<OrderedTable>
	{
		public EquivalenceBuilder(TypedList<QueryField> fields, SegmentMap segments, Assumption assumption)
		{
			this.Build(fields, segments, assumption);
		}

		private void Build(TypedList<QueryField> fields, SegmentMap segments, Assumption assumption)
		{
			if (ExecModel.Verbose)
			{
				// With ExecModel.Verbose set, nothing is built and GetEquivalences returns null.
				return;
			}
			ColumnEquivalences equivalences = null;
			using (Cursor2<QueryField> cursor = fields.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					QueryField field = cursor.Current;
					OrderedTable table = segments.Prepare(field, -1, MergeMode.Intersect, assumption);
					if (table == null)
					{
						continue;
					}
					using (SortedDictionary<SortKey, Disjunction>.KeyCollection.Enumerator enumerator = table.Keys.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							SortKey current = enumerator.Current;
							if (equivalences == null)
							{
								equivalences = new ColumnEquivalences();
							}
							// Registering each key alone first gives a key with no equality
							// partner its own group, which RemoveTrivialSets later drops.
							equivalences.AddEquivalence(current, current);
							Disjunction disjunction = table.GetValue(current);
							using (Cursor2<Conjunction> cursor2 = ((TypedList<Conjunction>)disjunction).CreateEnumerator())
							{
								while (cursor2.MoveNext())
								{
									Conjunction conjunction = cursor2.Current;
									using (Cursor2<Atom> cursor3 = conjunction.CreateEnumerator())
									{
										while (cursor3.MoveNext())
										{
											Atom atom = cursor3.Current;
											SortKey scope = atom.GetScope();
											if (scope.HasNoData())
											{
												continue;
											}
											// An atom whose scope compares equal to the key adds
											// nothing, so only equalities between two different
											// keys link groups. For example, key a with an Equal
											// atom scoped to b puts a and b in one group.
											if (atom.GetKind().Equals(AtomKind.Equal) && current.CompareTo(scope) != 0)
											{
												equivalences.AddEquivalence(scope, current);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (equivalences != null)
			{
				equivalences.RemoveTrivialSets();
				if (ExecModel.TraceEnabled)
				{
					if (equivalences.CountItems() > 0)
					{
						Console.Out.WriteLine("ON criteria propagation (equal source columns) -->>");
					}
					using (Cursor2<HashSet<SortKey>> cursor = equivalences.CreateEnumerator())
					{
						while (cursor.MoveNext())
						{
							HashSet<SortKey> current3 = cursor.Current;
							TextBuilder builder = new TextBuilder();
							using (HashSet<SortKey>.Enumerator enumerator2 = current3.GetEnumerator())
							{
								while (enumerator2.MoveNext())
								{
									SortKey key = enumerator2.Current;
									builder.NV(key.GetLabel()).NV(".").NV(key.X().cD()).NV(" : ");
								}
							}
							Console.Out.WriteLine(builder);
						}
					}
				}
			}
			// An empty group list is reported as null, the same as when nothing was built.
			this.result = ((equivalences == null || equivalences.CountItems() == 0) ? null : equivalences);
		}

		public ColumnEquivalences GetEquivalences()
		{
			return this.result;
		}

		private ColumnEquivalences result;
	}
}
