namespace frp200W
{
	/// <summary>
	/// Joins queued statements with semicolons until the length limit is reached. Statements that
	/// do not fit stay queued.
	/// </summary>
	internal sealed class Jbd : JlP
	{
		protected internal Jbd(JJf statements, string query, JxR connection) : base(connection, (string)null, query)
		{
			base.V(this.BuildBatch(statements, connection));
		}

		private string BuildBatch(JJf statements, JxR connection)
		{
			PHR builder = new PHR();
			bool hasPrevious = false;
			int lastLength = 0;
			int maxLength = connection.bb();
			int iteration = 0;
			JbW limiter = new JbW(maxLength, connection.bI());
			while (statements.F() > 0)
			{
				maxLength = limiter.n(builder, iteration++);
				// Reads the next statement without removing it. It is removed through p() only
				// after it fits, or when it is the first one.
				string statement = statements.m();
				if (hasPrevious)
				{
					builder.vR(";");
				}
				builder.vR(statement);
				// On overflow the text goes back to the last length, which also drops the
				// separator added for this statement.
				if (builder.F() > maxLength && hasPrevious)
				{
					builder.t(lastLength);
					break;
				}
				hasPrevious = true;
				statements.p();
				lastLength = builder.F();
			}
			return builder.ToString();
		}

		protected internal override Jcx Uf()
		{
			Jcx result = null;
			return result;
		}

		protected internal override Jcx yU(JcE kind, bool flag, Jcx previous)
		{
			return new JcW(JcE.c, flag, base.Q(), base.u(), this, "");
		}
	}
}
