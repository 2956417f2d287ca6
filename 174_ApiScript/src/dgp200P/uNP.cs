/*
 * Builds the result for a statement cast to lIQ. It creates the writer and request, picks a schema
 * reader and a row reader, and reads the fields. Unless query.a() is 0, it then writes the
 * statement into the request and wraps a row source in urX. alternateMode switches the schema
 * reader to uud and the row source to uSo; readerOption reaches only the uro row source.
 */
using System;

namespace dgp200P
{
	internal sealed class uNP : uNM
	{
		private readonly bool readerOption;
		private readonly bool alternateMode;

		public uNP(IE e, uha f, lNM g, lXQ h) : this(e, f, g, h, false, false)
        {
        }

		public uNP(IE e, uha f, lNM g, lXQ h, bool alternate) : this(e, f, g, h, false, alternate)
		{
		}
		
		public uNP(IE e, uha f, lNM g, lXQ h, bool option, bool alternate) : base(e, f, g, h)
		{
			this.readerOption = option;
			this.alternateMode = alternate;
		}
		
		protected internal override Io ES() 
		{
			lIQ query = (lIQ) Statement;
			YaP errors = new YaP();
			QueryWriter = new uuJ(Connection, Settings, errors);
			Request = new urv(DatabaseName, Table.v(), Settings.slaveok, Settings.noCursorTimeout);

			// A value of -1 from a() or q() leaves the matching request value as urv set it.
			if (query.a() != -1)
			{
				Request.U = query.a();
			}

			if (query.q() != -1)
			{
				Request.o = query.q();
			}
			
			if (this.alternateMode)
			{
				SchemaReader = new uud(Connection, Client, Connection.hr());
			}
			else
			{
				SchemaReader = new uuv(Connection, Client, Connection.hr());
			}
			
			// uIB or urc is used when uru.B matches the query against uru.F or uru.o rejects it.
			// Otherwise urP gets paths built with the first character of the periods separator.
			if (uru.B(query, uru.F) || !uru.o(query))
			{
				uIr projection = uIr.u(query, Settings);
				if (1 == query.UK().G())
				{
					RowReader = new uIB(Settings);
				}
				else
				{
					RowReader = new urc(Settings, projection.W);
				}
			}
			else
			{
				RowReader = new urP(Settings, urI.s(query.UK(), Settings.periodsseparator[0]));
			}
			
			laK[] fields = SchemaReader.cJ(DatabaseName, Statement);

			Io resultset;
			if (query.a() == 0)
			{
				resultset = new urW(fields);
			}
			else
			{
				QueryWriter.Ah(Statement);

				Request.W = QueryWriter.AV();
				Request.e = QueryWriter.AK();
			
				if (errors.B() > 0)
				{
					throw uNS.u(null, "Failed to write bson, {0}", errors.ToString());
				}

				Io r = null;
				if (this.alternateMode)
				{
					r = new urX(fields, new uSo(Client, Request, RowReader), Converter, Settings);
				}
				else
				{
					r = new urX(fields, new uro(Client, Request, RowReader, this.readerOption), Converter, Settings);
				}

				resultset = r;
			}
			
			return resultset;
		}
	}
}
