/*
 * Visits query conditions and collects, for each target field, the literal values of comparisons
 * with operator WNz.mdC made on columns that pass st(). aZ then turns each field's values into one
 * WNz.mej condition and chains them with WeL.mcF.
 */
namespace rcp220p 
{
	internal sealed class FNb : WgP
	{
		private readonly WaS[] columns;

		private readonly TRK<string, Wjh<Wcj>> filters = new TRK<string, Wjh<Wcj>>();

		public FNb(WaS[] columnInfo)
		{
			columns = columnInfo;
		}

		public void pw(WKX table)
		{
		}

		public void pw(WgX query)
		{
		}

		public void pw(WmN expression)
		{
		}

		public void pw(Wmc condition)
		{
			if (!(condition is WmL))
			{
				return;
			}

			WmL comparison = (WmL) condition;
			if (comparison.Ia() != WNz.mdC)
			{
				return;
			}
			if (!comparison.IV().IY())
			{
				return;
			}

			WcN literal = (WcN) comparison.IV();
			WeP field   = (WeP) comparison.IS();
			WaS[] list  = columns;

			for (int index = 0; index < list.Length; index++)
			{
				WaS column = list[index];
				// Every st() column whose name matches the field adds the value, so one comparison
				// can feed several targets.
				if (!column.st() || !Pg.Om(column.x(), field.v()))
				{
					continue;
				}

				string targetName = column.pO(FjR.h);
				if (targetName == null)
				{
					continue;
				}

				int type    = int.Parse(column.pO(FjR.o));
				Wcj value   = literal.IM();
				// For type codes 12 and 15 a literal of another kind is rebuilt as a Wcg.mcd value
				// from its e("") form.
				if ((type == 12 || type == 15) && value.G() != Wcg.mcd)
				{
					value = new Wcj(Wcg.mcd, literal.IM().e(""));
				}

				// Repeated comparisons on the same target append, so two of them give one list of
				// two values.
				if (filters.ContainsKey(targetName))
				{
					filters.r(targetName).Add(value);
				}
				else
				{
					Wjh<Wcj> values = new Wjh<Wcj>();
					values.Add(value);
					filters.N(targetName, values);
				}
			}
		}

		public Wmc aZ()
		{
			TXU keys = filters.tI();
			Wmc result = null;
			while (keys.ha())
			{
				string name    = (string) keys.hh();
				Wmc condition = new WmL(new WeP(name), WNz.mej, ToList(filters.r(name)));
				if (result == null)
				{
					result = condition;
				}
				else if (result != null)
				{
					result = new WmS(result, WeL.mcF, condition);
				}
			}

			// With nothing collected the result is null, so the caller adds no filter.
			if (filters.tp() == 0)
			{
				return null;
			}

			Wmc combined = result;
			return combined;
		}

		private static Wed ToList(Wjh<Wcj> values)
		{
			Wmj[] items = new Wmj[values.qB()];
			for (int index = 0; index < items.Length; index++)
			{
				items[index] = new WcN(values.gt(index));
			}

			Wed list = new Wed(items);
			return list;
		}
	}
}
