/*
 * Groups the columns that ON criteria declare equal: for each column reference it reads the
 * criteria from source in mode R1, puts every criteria key in a set, and equates the key with each
 * column an Equal predicate under it names. Sets with one member are then dropped, the groups are
 * written to the tracer at Debug level, and the remaining sets are kept for GetEquivalences.
 */
using System;

namespace Compression
{
	internal class PredicatePropagator : ItemList<PcA>
	{
		private EquivalenceSets equivalences;

		public PredicatePropagator(ItemList<ColumnRef> references, Pcc source, Pcq context, ExecutionTracer tracer)
		{
			Propagate(references, source, context, tracer);
		}

		private EquivalenceSets CollectEquivalences(ColumnRef reference, Pcc source, Pcq context, EquivalenceSets sets)
		{
			// When tt() holds, the reference from P() is handled first, and the lookup below then
			// uses v().s().
			if (reference.tt())
			{
				reference = reference.P();
				sets = CollectEquivalences(reference, source, context, sets);
				reference = reference.v().s();
			}
			PcA criteria = source.j(reference, -1, Pcg.R1, context);
			if (criteria == null)
			{
				return sets;
			}
			foreach (PAX key in criteria.Keys)
			{
				if (sets == null)
				{
					sets = new EquivalenceSets();
				}
				// Gives each key a set even without equal partners; such one-member sets are
				// dropped later by RemoveSingletons.
				sets.Equate(key, key);
				Disjunction disjunction = criteria.JJ(key);
				foreach (PAP item in disjunction.i())
				{
					foreach (PAH item2 in item.i())
					{
						PAX column = item2.h();
						// Skips columns where i() holds, operators other than Equal, and the key
						// itself (k returns 0).
						if (column.i() || !BinaryOperator.Equal.Equals(item2.j()) || key.k(column) == 0)
						{
							continue;
						}
						sets.Equate(column, key);
					}
				}
			}
			return sets;
		}

		private void Propagate(ItemList<ColumnRef> references, Pcc source, Pcq context, ExecutionTracer tracer)
		{
			// When LogProvider.cxa is set no sets are built and GetEquivalences returns null.
			if (LogProvider.cxa)
			{
				return;
			}
			EquivalenceSets sets = null;
			foreach (ColumnRef item in references.i())
			{
				sets = CollectEquivalences(item, source, context, sets);
			}
			if (sets != null)
			{
				sets.RemoveSingletons();
				if (!(tracer is TraceSink) && sets.bC() > 0)
				{
					TextBuilder3 text = new TextBuilder3("ON criteria propagation (equal source columns)");
					foreach (System.Collections.Generic.HashSet<PAX> item2 in sets.i())
					{
						TextBuilder3 line = new TextBuilder3();
						bool flag = false;
						foreach (PAX item3 in item2)
						{
							if (flag)
							{
								line.dt(" == ");
							}
							// Each set prints as one line such as A.x == B.y, from B() and the
							// condition's gH().
							line.dt(item3.B()).dt(".").dt(item3.j().gH());
							flag = true;
						}
						text.dt("\n").dt(line);
					}
					tracer.UK(text.ToString(), LogLevel.Debug);
				}
			}
			equivalences = (sets == null || sets.bC() == 0) ? null : sets;
		}

		public EquivalenceSets GetEquivalences()
		{
			return equivalences;
		}
	}
}
