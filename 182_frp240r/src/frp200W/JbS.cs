namespace frp200W
{
	/// <summary>
	/// Builds an INSERT with as many rows as fit under the connection's length limit, taking them
	/// off the front of the list.
	/// </summary>
	internal sealed class JbS : Jba
	{
		private int insertedCount;

		protected internal JbS(UbV table, string query, Uxx<Uxx<object>> rows, JxR connection) : base(table, query, rows, connection)
		{
		}

		protected internal override string RN()
		{
			string result = "INSERT INTO ";
			return result;
		}

		protected internal override string RA()
		{
			string result = " VALUES ";
			return result;
		}

		protected internal override PHR iA(Uxx<Uxx<object>> rows, string tableName, UoP<Uoo> columns, JxR connection)
		{
			PHR builder = base.iA(rows, tableName, columns, connection);
			bool hasPrevious = false;
			int lastLength = 0;
			int maxLength = connection.bb();
			int iteration = 0;
			JbW limiter = new JbW(maxLength, connection.bI());
			// The loop appends one row and then checks the length. If the row pushes the text over
			// the limit, it truncates back to the last good length and leaves that row in the
			// list. A single row that is already too long on the first pass is kept.
			while (rows.dv() > 0)
			{
				maxLength = limiter.n(builder, iteration++);
				Uxx<object> row = rows.lW(0);
				if (hasPrevious)
				{
					builder.vR(", (");
				}
				else
				{
					builder.vR("(");
				}
				// Values are quoted with single quotes, and embedded quotes are doubled.
				JJQ.n(connection, builder, row, "'", "''", ',');
				builder.vR(")");
				hasPrevious = true;
				if (builder.F() > maxLength && lastLength > 0)
				{
					builder.t(lastLength);
					break;
				}
				// Counted only after the row fits, so RR matches the rows actually written.
				this.insertedCount++;
				rows.RemoveAt(0);
				lastLength = builder.F();
			}
			return builder;
		}

		protected internal override Jcx yU(JcE kind, bool flag, Jcx previous)
		{
			return new JcW(JcE.c, flag, base.Q(), base.u(), this, "");
		}

		public override int RR()
		{
			int result = this.insertedCount;
			return result;
		}
	}
}
