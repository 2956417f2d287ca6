/*
 * Handles statements that act on session state in an OOz context rather than running a command. An
 * OOh declares a typed variable, an OOj sets either a variable or an option depending on J(), and
 * an OOW selects values. Any other statement type throws OlC code 16. Selected names are resolved
 * by prefix: "@@" is read from Q, "@" from B, and any other name from U.
 */
namespace ck150I
{
	using System;

	sealed class Ouz : Oug
	{
		private OOz context;

		public Ouz(OOz a)
		{
			this.context = a;
		}

		public override void AB(Ouq a, OOn c, object[] d)
		{
			fy statement = c.x();
			bool flag = statement is OOh;
			if (flag)
			{
				this.DeclareVariable(a, (OOh)statement);
			}
			else
			{
				flag = (statement is OOj);
				if (flag)
				{
					OOj setStatement = (OOj)statement;
					flag = setStatement.J();
					if (flag)
					{
						this.SetVariable(a, setStatement);
					}
					else
					{
						this.SetOption(a, setStatement);
					}
				}
				else
				{
					flag = (statement is OOW);
					if (flag)
					{
						this.SelectValues(a, (OOW)statement);
					}
					else
					{
						throw new OlC(16, Olg.Y(c.c()));
					}
				}
			}
		}

		private void DeclareVariable(Ouq a, OOh c)
		{
			OOy typeInfo = OOy.W(c.J);
			this.context.B.J(c.n, typeInfo);
		}

		private void SetOption(Ouq a, OOj c)
		{
			// The option's P and v go to context.U, and its short result is sent back in a packet
			// built with context.d.
			short num = this.context.U.W(c.P, c.v);
			OOg packet = new OOg();
			Ole.w(packet, this.context.d, 0, num, 0L);
			a.Ad(4, packet.n(), 3);
		}

		private void SetVariable(Ouq a, OOj c)
		{
			Ouy expression = new Ouy((An)c.cql);
			// The OOj's cql must be an An; its evaluated value is stored under the name s.
			object value = expression.H();
			this.context.B.D(c.s, value);
		}

		private void SelectValues(Ouq a, OOW c)
		{
			// Nothing is sent when F is false.
			bool flag = c.F;
			if (flag)
			{
				OuM[] columns = new OuM[((fy)c).V.b()];
				liK rows = new liK();
				liK values = new liK();
				int index = 0;
				lBi<fK> fields = ((fy)c).V.p();
				try
				{
					while (fields.MoveNext())
					{
						fK field = fields.Current;
						Ouu source = this.FindValue(field.J);
						flag = (source != null);
						if (flag)
						{
							OOy typeInfo = source.W();
							columns[index++] = Onl.M(field.q, typeInfo.k, (int)typeInfo.cqr, typeInfo.o, typeInfo.cqs, false, false, false);
							values.Add(source.R());
						}
						else
						{
							// A name that cannot be resolved stops the select with OlC code 16.
							throw new OlC(16, Olg.M(field.J));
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
				liK metadata = Onl.G(columns, c);
				Ouv resultSet = new Ouv(metadata, rows);
				this.D(a, resultSet, 193, false);
			}
		}

		private Ouu FindValue(string a)
		{
			bool flag = a == null;
			Ouu result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// The "@@" check must come first, because every such name also starts with "@".
				flag = a.StartsWith("@@");
				if (flag)
				{
					result = this.context.Q.t(a);
				}
				else
				{
					flag = a.StartsWith("@");
					if (flag)
					{
						result = this.context.B.t(a);
					}
					else
					{
						result = this.context.U.M(a);
					}
				}
			}
			return result;
		}
	}
}
