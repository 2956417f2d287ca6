/*
 * Answers a statement with no U entries by evaluating each An field of its V list and sending a
 * single row of results.
 */
namespace ck150I
{
	using System;

	class Oud : Oug
	{
		public override void AB(Ouq a, OOn c, object[] d)
		{
			bool flag = c.x().U != null && c.x().U.Length != 0;
			if (!flag)
			{
				OuM[] columns = new OuM[c.x().V.b()];
				liK rows = new liK();
				liK values = new liK();
				int index = 0;
				lBi<fK> fields = c.x().V.p();
				try
				{
					while (fields.MoveNext())
					{
						fK field = fields.Current;
						flag = (field is An);
						if (flag)
						{
							Ouy expression = new Ouy((An)field);
							// Functions are looked up by upper-cased name; an unknown name throws
							// OlC code 16 and the row is not sent.
							Oup function = Ouy.v(field.J.ToUpper());
							flag = (function == null);
							if (flag)
							{
								throw new OlC(16, Olg.IH(field.J.ToUpper()));
							}
							OOy typeInfo = function.c();
							// Fields that are not An are skipped without advancing index, so the
							// array can end with null entries.
							columns[index++] = Onl.M(field.q, typeInfo.k, (int)typeInfo.cqr, typeInfo.o, typeInfo.cqs, false, false, false);
							values.Add(expression.H());
						}
					}
				}
				finally
				{
					if (fields != null)
					{
						((IDisposable)fields).Dispose();
					}
				}
				rows.Add(values);
				liK metadata = Onl.G(columns, null);
				Ouv resultSet = new Ouv(metadata, rows);
				// The one-row result is sent through D with done code 0.
				this.D(a, resultSet, 0, false);
			}
		}
	}
}
