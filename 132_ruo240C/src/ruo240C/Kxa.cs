/*
 * Builds the parameter declaration text, such as "@a INT, @b BIGINT", which G fills and b returns.
 * Unless the options' uS equals EXPLICIT, each parameter's type code maps straight to a type name.
 * With EXPLICIT, a type-13 parameter takes the type of the column whose Ng() entry carries its
 * name. Each call to G appends to the same builder.
 */
namespace ruo240C
{
	internal sealed class Kxa
	{
		public Kxa(GKt kK, il data, KxE dR, vdW stmt)
		{
			this.parameters = kK;
			this.options = dR;
			this.statement = stmt;
			this.data = data;
		}

		public void G()
		{
			bool flag = !UK.Xd("EXPLICIT", this.options.uS);
			if (flag)
			{
				this.AppendDeclarations(this.declaration);
			}
			else
			{
				this.AppendResolvedDeclarations(this.declaration);
			}
		}

		public string b()
		{
			return this.declaration.ToString();
		}

		private void AppendDeclarations(KOO cbP)
		{
			this.types = new RHU[this.parameters.H()];
			for (int i = 0; i < this.parameters.H(); i++)
			{
				// A separator is added only once the builder holds text, so the first parameter
				// gets none.
				if (cbP.I() > 0)
				{
					cbP.iJ(", ");
				}
				cbP.iJ("@").iJ(this.parameters.x(i).y());
				cbP.iJ(" ").iJ(Kxm.O(this.parameters.x(i).f()));
				this.types[i] = Kxm.x(this.parameters.x(i).f());
			}
		}

		private void AppendResolvedDeclarations(KOO cbP)
		{
			cy columnTypes = null;
			for (int i = 0; i < this.parameters.H(); i++)
			{
				if (cbP.I() > 0)
				{
					cbP.iJ(", ");
				}
				cbP.iJ("@").iJ(this.parameters.x(i).y());
				GKN parameter = this.parameters.x(i);
				int type = this.parameters.x(i).f();
				// Type 13 is resolved from the statement, while other codes map directly.
				if (type != 13)
				{
					cbP.iJ(" ").iJ(Kxm.O(type));
				}
				else
				{
					// The column types are fetched at most once per call, and only when a type-13
					// parameter appears.
					if (columnTypes == null)
					{
						columnTypes = BH.C(this.data, this.statement.NY());
					}
					GGH column = null;
					using (vst<vdd> vst = this.statement.Ng().f())
					{
						while (vst.MoveNext())
						{
							vdd current = vst.get_Current();
							// A name matches with or without a leading @, as compared by UK.Xd.
							// The first matching entry wins.
							bool matches = (current.No() && (UK.Xd(((GHm)current.Ne()).p(), parameter.y()) || UK.Xd(((GHm)current.Ne()).p(), "@" + parameter.y())));
							if (matches)
							{
								column = columnTypes.f(current.I());
								break;
							}
						}
					}
					// If no entry matches, the type stays 13, and Kxm.O gives its default of
					// NVARCHAR(max).
					if (column != null)
					{
						type = column.A();
					}
					cbP.iJ(" ").iJ(Kxm.O(type));
				}
			}
		}

		private GKt parameters;

		private KxE options;

		private il data;

		private vdW statement;

		private KOO declaration = new KOO();

		private RHU[] types;
	}
}
