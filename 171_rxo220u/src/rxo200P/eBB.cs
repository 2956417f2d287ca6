/*
 * Keeps, for each eWA.bM key, a list of eWT values in which no two are equal by Equals. X adds to
 * a key's list, e drops the key, p collects the keys whose values answer true to B(row, column,
 * sheet), and k returns the table itself.
 */
using System.Collections;
using System.Collections.Generic;

namespace rxo200P
{
	internal sealed class eBB
	{
		private Hashtable dependents = new Hashtable();

		public eBB()
		{
		}

		public void e(eWA.bM name)
		{
			dependents.Remove(name);
		}

		public void X(eWA.bM name, eWT dependency)
		{
			// A null name is ignored rather than stored.
			if (name == null)
				return;

			List<eWT> list;
			if (dependents.ContainsKey(name))
				list = (List<eWT>)eAR.s(dependents, name);
			else
			{
				list = new List<eWT>();
				eAR.t(dependents, name, list);
			}

			for (int i = 0; i < list.Count; i++)
			{
				eWT existing = list[i];
				if (existing.Equals(dependency))
					return;
			}

			list.Add(dependency);
		}

		/// <summary>
		/// Returns the names whose dependencies match the given row/column/sheet.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <param name="sheet"></param>
		/// <returns></returns>
		public List<eWA.bM> p(int row, int column, int sheet)
		{
			List<eWA.bM> result;
			// An empty table gives null, not an empty list; otherwise a list comes back even when
			// nothing matches.
			if (eAR.l(dependents) == 0)
				return null;

			result = new List<eWA.bM>();
			IEnumerator names = eAR.p(dependents);
			while (names.MoveNext())
			{
				eWA.bM name = (eWA.bM)names.Current;
				List<eWT> list = (List<eWT>)eAR.s(dependents, name);
				foreach (eWT dependency in list)
				{
					// A name is added once per matching value, so it can appear more than once.
					if (dependency.B(row, column, sheet))
						result.Add(name);
				}
			}

			return result;
		}

		public Hashtable k()
		{
			return this.dependents;
		}
	}
}
