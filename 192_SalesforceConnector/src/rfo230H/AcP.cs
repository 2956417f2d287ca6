namespace rfo230H
{
	using System;

	/// <summary>
	/// Table-valued cross apply implementation. It rewrites the function call
	/// into a query and reads its columns and records.
	/// </summary>
	/// <seealso cref="rfo230H.Acc" />
	internal class AcP : Acc
	{
		/// <summary>
		/// The internal provider name.
		/// </summary>
		public static string b = "CA_TABLEVALUE";

		/// <summary>The error for more than one cross apply function</summary>
		public static string J = "Cross apply function error";

		/// <summary>
		/// The transfomed query.
		/// </summary>
		private string transformedQuery = null;

		/// <summary>
		/// The records.
		/// </summary>
		private tE dataAccess;

		/// <summary>
		/// The schema.
		/// </summary>
		private ARQ schema = null;

		/// <summary>
		/// The number of parameters.
		/// </summary>
		private int parameterCount = 0;

		/// <summary>
		/// The number of columns.
		/// </summary>
		private int columnCount = 0;

		/// <summary>
		/// The operation session.
		/// </summary>
		private PE session;

		/// <summary>
		/// The connection.
		/// </summary>
		private AQu connection;

		/// <summary>
		/// Initializes a new <see cref="AcP"/> instance.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="model">The model.</param>
		/// <param name="conn">The conn.</param>
		public AcP(string format, Asf model, AQu conn)
			: base(format, model)
		{
			// The data access layer is built on the connection's session with a component set that
			// disables caching, mapping and filters.
			session = conn.yE();
			connection = conn;
			dataAccess = new IRx(this.session, new Acn());
		}

		/// <summary>
		/// Gets the specified index as IRourceNode.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>
		/// The node.
		/// </returns>
		private Asc GetArgument(int index)
		{
			// An index past the last argument or a non-constant argument raises the same cross
			// apply error.
			if (this.Kw() <= index)
			{
				throw new System.Exception(J);
			}

			Asf result = (Asf)this.lZ(index);
			if (!result.rU())
			{
				throw new System.Exception(J);
			}

			return (Asc)result;
		}

		/// <summary>
		/// Gets the ds iterator.
		/// </summary>
		/// <returns>The ds iterator.</returns>
		private Pg CreateIterator()
		{
			AMH model = this.M((AsZ)null);

			Asc[] paramArray = new Asc[this.parameterCount];
			for (int i = 0; i < this.parameterCount; i++)
			{
				// Parameter values follow the column texts and both counts, so value i sits at i +
				// columnCount + 2.
				int index = i + this.columnCount + 2;
				paramArray[i] = model.lZ(index);
			}

			Ifs parse = Ifs.u(this.transformedQuery);

			// SET PARAMETERS
			if (paramArray != null)
			{
				// PARSE QUERY STATEMENT
				IWI wi = parse.Y().Kc().z();
				IQB<IQE> list = wi.L().x();
				// The parsed list is cleared and then rebuilt from the argument values, one entry
				// per parameter, in argument order.
				list.Clear();

				for (int i = 0; i < paramArray.Length; i++)
				{
					Asc iSet = paramArray[i];
					object val = iSet.rf();
					IQJ func = new IQJ(new IkM(new Iks(iSet.rH(), val, null)));
					list.Add(func);
				}
			}

			string[] names = InE.A;
			InE condition = InE.a(names);
			Ifs.Y(parse, (Po)this.session, condition);

			Pg xf = this.dataAccess.sJ(new ARL(parse, 1));
			return xf;
		}

		/// <summary>
		/// Initializes the specified request.
		/// </summary>
		/// <param name="request">The request.</param>
		protected override void rs(AQu request)
		{
			// The argument layout is: column count, that many column texts, parameter count, that
			// many parameter values, then the trailing query text; each count moves the running
			// offset past its block.
			this.schema = request.yZ();
			int before = 0;
			Asc nb = this.GetArgument(before);
			this.columnCount = (int)nb.rf();

			// For example, with 2 columns the parameter count sits at 0 + 1 + 2 = 3, and with 1
			// parameter the trailing text sits at 3 + 1 + 1 = 5.
			before = before + 1 + this.columnCount;
			Asc frame = this.GetArgument(before);
			this.parameterCount = (int)frame.rf();

			before = before + 1 + this.parameterCount;
			Asc data = this.GetArgument(before);
			string ofs = (string)data.rf();

			xxg sb = new xxg("SELECT ");
			for (int i = 0; i < this.columnCount; i++)
			{
				if (i > 0)
				{
					sb.im(",");
				}

				// Column texts start at argument 1, right after the column count, and are joined
				// with commas into the select list.
				Asc col = this.GetArgument(i + 1);
				string colVal = (string)col.rf();
				sb.im(colVal);
			}

			sb.im(" FROM ").im("#dummy");

			// The trailing text is appended with no separator, so it must carry its own leading
			// space or keyword.
			sb.im(ofs);
			this.transformedQuery = sb.ToString();
		}

		/// <summary>
		/// Gets the columns.
		/// </summary>
		/// <returns>The columns.</returns>
		protected override IZf[] oi()
		{
			Pg it = this.CreateIterator();
			IWI wi = it.fQ().M().Y().Kc().z();

			string actualFrom = wi.t();

			// Mode 2 is used here to read metadata only; the reader is closed in the finally block
			// on every path.
			sR rs = this.dataAccess.Nb(it, this.schema, 2);
			if (rs == null)
			{
				// A null reader or missing metadata yields an empty column list rather than an
				// error.
				return new IZf[0];
			}

			try
			{
				// GET NATIVE META DATA
				IZf[] meta = rs.AK();
				if (meta == null)
				{
					return new IZf[0];
				}

				IZf[] retval = new IZf[meta.Length];
				for (int i = 0; i < meta.Length; i++)
				{
					IZf x = meta[i];
					// Each column is rebuilt with the actual FROM source as both its table names,
					// keeping the native type information.
					IZf y = ARt.X(x.x(), actualFrom, actualFrom, x.p(), x.bT(), x);
					retval[i] = y;
				}

				return retval;
			}
			finally
			{
				rs.AX();
			}
		}

		/// <summary>
		/// Prepares the model.
		/// </summary>
		/// <param name="globalParams">The operation params.</param>
		/// <returns>
		/// The exit status.
		/// </returns>
		protected override sR rm(AsZ globalParams)
		{
			Pg it = this.CreateIterator();
			// Mode 0 opens the reader for rows; the caller owns it and must close it.
			sR reader = this.dataAccess.Nb(it, this.schema, 0);
			return reader;
		}

		/// <summary>
		/// Gets value of column at position.
		/// </summary>
		/// <param name="reader">The data reader.</param>
		/// <param name="i">The index.</param>
		/// <returns>The complex dom.</returns>
		protected override Asc Pc(sR reader, int i)
		{
			// The column type comes from the reader metadata, so the value is read and wrapped
			// with that same type.
			int type = reader.AK()[i].F();
			object val = reader.sy(i, type);
			Asc model = new Asn(val, type, this.connection.wg());
			return model;
		}
	}
}
