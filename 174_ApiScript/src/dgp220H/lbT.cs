/*
 * Builds and runs the requests for select, single and bulk insert, delete, single and bulk update,
 * and plain command statements, and adds a mapper that swaps column references for their stored
 * path. Each HO follows the same order: create the writer x for its kind, call WM on the
 * statement, copy cy() and cW() into an lhw request with L set to -1, and read the reply through a
 * cursor over chosen reply fields. Most then close the cursor with ct() and wrap rows in an lhP
 * result. Settings such as SlaveOk, PeriodsSeparator, GenerateId, UpdateScheme and ServerVersion
 * are read through this.l.
 */
using System;

namespace dgp220H
{
    /// <summary>
    /// Rewrites a node only when bhh is XNi.b and the node is an XhX. If the metadata has an
    /// "other:bsonpath" entry for it, it returns a new reference to that path, keeping the
    /// qualifier and B() and attaching the column info. Otherwise the node comes back unchanged,
    /// and a jq lookup failure counts as an unknown column.
    /// </summary>
    internal sealed class BsonPathColumnMapper : vy
    {
		private readonly OO metadata;

		public BsonPathColumnMapper(OO tableMetadata)
        {
			metadata = tableMetadata;
		}

		protected override Xqj su(Xqj column)
		{
			if (bhh == XNi.b)
			{
				if (column is XhX)
				{
					XFN columnInfo = null;
					try
					{
						columnInfo = metadata.o(column.K());
					}
					catch (jq ex)
					{ /* Do nothing. */ }

					if (null == columnInfo)
					{
						return (column);
					}

					if (columnInfo.gH("other:bsonpath") != null)
					{
						Xqj mapped = new XhX(column.kM(), columnInfo.gH("other:bsonpath"), column.B());
						mapped.L(new Xqy(columnInfo));

						return mapped;
					}
				}

				return (column);

			}

            return (column);
		}
	}

    internal sealed class MongoSelectOperation : lby
    {
		public MongoSelectOperation(ba properties, lmK session, XbD statement, Xcv parameters) : base(properties, session, statement, parameters)
        {
        }

		/// <summary>
		/// These reply fields are read with every batch, ahead of the document columns.
		/// </summary>
		private static lqO[] ReplyPaths = lqO.h("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
		private static lqO FirstBatchPath = lqO.I("cursor.firstBatch", "cursor.firstBatch");
		private static lqO NextBatchPath = lqO.I("cursor.nextBatch", "cursor.nextBatch");

		protected internal override vh HO()
		{
			aKj errors = new aKj();
            x = new lvy(E, this.l, errors);

			this.a = new lhw(dla, lND.E, this.l.SlaveOk);
			this.a.L = -1;

			lgj resultTable = null;
			bool usesCursor = false;
			// Servers at or above lbe.E are read from cursor.firstBatch; older ones from the
			// ".result" table.
			if (this.l.ServerVersion.v(lbe.E) >= 0)
			{
				resultTable = lgj.T(new XgD(lND.E + ".cursor.firstBatch"));
				usesCursor = true;
			}
			else
			{
				resultTable = lgj.T(new XgD(lND.E + ".result"));
			}

			Xgb projection = new Xgb((qa)null);
			Xqe<Xqj> columns = new Xqe<Xqj>();
			// Columns where kk() is true are projected by B(). Others get a path built from B()
			// and K(), split on "," and the first separator character, then joined with "_".
			foreach (Xqj column in G.bd())
			{
				Xqj projected = null;
				if (column.kk())
				{
					projected = new XhX(column.B());
				}
				else
				{
					lqO path = lqO.Y(column.B(), column.K(), ",", this.l.PeriodsSeparator[0]);
					projected = new XhX(lqO.Q(path, "_"));
				}
				columns.Add(projected);
			}
			projection.gs(columns);
			projection.gN(G.bl());
			lgw layout = lgw.T(projection);
            
			V = new lhb(this.l, resultTable.A, layout.K, layout.Y);
			
			x.WM(G);
			this.a.e = x.cy();
			this.a.X = x.cW();
			// Writer errors are collected and only raised after the request has been filled in.
			if (errors.Wt() > 0)
			{
				throw lNg.X(null, "Failed to write bson, {0}", errors.ToString());
			}
			
			XFN[] resultColumns = new lbb(base.U, E, this.dla).At(this.dla, G);
			// When the statement's X() is 0, only the column descriptions are returned and no
			// reader is built.
			if (0 == (((Xgv)(G)).X()))
			{
				return new lhe(resultColumns);
			}
			// Each column position is shifted past the reply fields: with n reply paths, column i
			// lands in slot i + n.
			for (int i = 0; usesCursor && i < layout.K.Length; i++)
			{
				layout.K[i].S = i + ReplyPaths.Length;
			}
			lhv firstBatchReader = new lhb(this.l, FirstBatchPath, layout.K, ReplyPaths);
			lhv nextBatchReader = new lhb(this.l, NextBatchPath, layout.K, ReplyPaths);

			lmX reader = null;
			if (usesCursor)
			{
				// The last argument is the index of the last reply path.
				reader = new lmy(base.U, this.a, G.bl().Y(), firstBatchReader, nextBatchReader, ReplyPaths.Length - 1);
			}
			else
			{
				reader = new lhj(base.U, this.a, V);
			}

			// If the reader's cr() is 0, lqh.h matches the statement against lqh.H, and kW().X()
			// is 0, one empty row is returned instead of an empty set.
			if ((reader.cr() == 0) && (lqh.h(((Xgv)(G)), lqh.H)) && (((Xgv)(G)).kW().X() == 0))
			{
				lhK singleRow = new lhK(resultColumns);
				singleRow.V.Add(Xvh.w());

				return new lhP(singleRow);

			}
			if (usesCursor)
			{
				return new lhX(resultColumns, ((lmy)(reader)), ReplyPaths.Length, this.l);
			}
			return new lqZ(resultColumns, reader, this.l);

		}
	}

	// A 'sub-operation' implementation for a CD SQL INSERT command.
    internal sealed class MongoInsertOperation : lby
    {
		/// <summary>
		/// Instance field, so rows build up across repeated HO calls on the same object.
		/// </summary>
		private readonly lhK insertedRows = new lhK(new XFN[] { new XFN(0, new XFN("_id", 16, 2000)) });

		private static XFN IdColumn = null;
		private static Xqy IdColumnReference = null;
		/// <summary>
		/// Tags the shared _id descriptor with the strings SystemDataType, __SOURCE_BSON_TYPE_NAME
		/// and bson:ObjectId. The generated _id column points to this descriptor.
		/// </summary>
		static MongoInsertOperation()
		{
			Xma<string> attributes = new Xma<string>();
			attributes.Add("SystemDataType");
			attributes.Add("bson:ObjectId");
			attributes.Add("__SOURCE_BSON_TYPE_NAME");
			attributes.Add("bson:ObjectId");

			IdColumn = new XFN(0, null, null, null, "_id", 16, 0, 2000, 0, 0, false, false, false, false, false, false, false, null, null, attributes);
			IdColumnReference = new Xqy(IdColumn);
		}

		public MongoInsertOperation(ba properties, lmK session, XbD statement, Xcv parameters) : base(properties, session, statement, parameters)
		{
		}

		protected internal override vh HO()
		{
			bool hasId = false;
			Xqj idColumn = null;
			foreach (Xqj column in G.bd())
			{
				if (yh.oC("_id", column.K()))
				{
					hasId = true;
					idColumn = column;
					break;
				}
			}

			// The generated id is added to the statement before it is written, so the request and
			// the returned row carry the same value.
			if ((!hasId) && this.l.GenerateId)
			{
				string id = lqh.a();
				idColumn = new XhX("_id", new Xsj(new XsT(Xsw.ab, id)));
				idColumn.L(IdColumnReference);

				G.bd().Add(idColumn);
			}

			aKj errors = new aKj();
			x = new lvr(E, this.l, new aFr[0], errors);
			
			x.WM(G);
			
			lhw request = new lhw(dla, lND.E, this.l.SlaveOk);
			
			request.L = -1;
			request.e = x.cy();
			request.X = x.cW();
			if (errors.Wt() > 0)
			{
				throw lNg.X(null, "Failed to write bson, {0}", errors.ToString());
			}
			
			aFr row = Xvh.w();
			if (null != idColumn)
			{
				// Without an _id column, the returned row has no _id field.
				row.AO("_id", (idColumn.kN().kE().v("")));
			}
			insertedRows.V.Add(row);

			// Reply positions 0 to 4 hold ok, n, and the index, code and message of the first
			// write error.
			lhv reader = new lhm(this.l, lqO.I("ok,n,writeErrors.0.index,writeErrors.0.code,writeErrors.0.errmsg", "ok,n,writeErrors.0.index,writeErrors.0.code,writeErrors.0.errmsg"));

			lhj cursor = new lhj(base.U, request, reader);
			cursor.cH();

			string errorIndex = (null != cursor.Wb(2) ? Convert.ToString(cursor.Wb(2)) : null);
			string errorCode = Convert.ToString(cursor.Wb(3));
			string errorMessage = Convert.ToString(cursor.Wb(4));
			cursor.ct();

			// A null index means no write error. The cursor is already closed before the exception
			// is thrown.
			if (!yh.bD(errorIndex))
			{
				string error_message_formatted_string = "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".";
				throw lNg.X(null, error_message_formatted_string, errorIndex, errorCode, errorMessage);
			}

			// Only a gZ receives the inserted rows as its result info.
			if ((E is gZ))
			{
				XaT resultInfo = ((gZ)(E)).Ox();
				resultInfo.v(this.S, resultInfo.n(), insertedRows.V, insertedRows.V.bc());
			}

			return new lhP(insertedRows);
		}
	}

	// A 'sub-operation' implementation for a bulk INSERT command.
    internal sealed class MongoBulkInsertOperation : lby
    {
		private readonly lhK emptyResult = new lhK(new XFN[] {});
		private readonly Dc resultInfo;

		public MongoBulkInsertOperation(ba properties, lmK session, XbD statement) : base(properties, session, statement, new Xcv())
		{
			// The constructor casts E to gZ, so any other type fails here.
			resultInfo = ((gZ)(E)).Od();
		}	

		protected internal override vh HO()
		{
			resultInfo.PP("LastResultInfo");
			XhT statement = (XhT)(G);
			string tableName = ((XbD)(statement.j())).B();
			// The rows to insert come from the result info stored under the statement's table
			// name.
			aFr[] rows = resultInfo.R(tableName);

			x = new lvq(E, this.l, rows);
			x.WM(G);
			
			lhw request = new lhw(dla, lND.E, this.l.SlaveOk);
			
			request.L = -1;
			request.e = x.cy();
			request.X = x.cW();

			// Write errors are read by parsing a fixed select over $cmd.writeErrors and reusing
			// its layout.
			string sql = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
			lgw layout = lgw.T(XgT.w(sql).I());
			lgj errorTable = lgj.T(new XgD("$cmd.writeErrors"));
			lhv reader = new lhb(this.l, errorTable.A, layout.K, layout.Y);

			lhj cursor = new lhj(base.U, request, reader);
			Xma<aFr> errors = new Xma<aFr>();

			lqr.B(base.U, cursor, errors);
			cursor.ct();
			// Runs after the cursor is closed, merging the source rows and the collected errors
			// back into the result info.
			lqr.p(resultInfo, rows, errors);

			vh result = new lhP(this.emptyResult);

			return result;
		}
    }

    internal sealed class MongoDeleteOperation : lby
    {
		private readonly lhK affectedRows = new lhK(new XFN[] {  });

		public MongoDeleteOperation(ba properties, lmK session, XbD statement, Xcv parameters) : base(properties, session, statement, parameters)
        {
        }
		protected internal override vh HO()
		{
			x = new lvm(E, this.l, new aFr[] {  });
			
			x.WM(G);
			lhw request = new lhw(dla, lND.E, this.l.SlaveOk);
			request.L = -1;
			request.e = x.cy();
			request.X = x.cW();

			lhv reader = new lhm(this.l, lqO.I("ok,n", "ok,n"));

			lhj cursor = new lhj(base.U, request, reader);
			// The reply's n becomes that many empty rows, so the affected count is the size of the
			// row set.
			if (cursor.cH())
			{
				int count = (int)(cursor.Wb(1));
				while ((count > 0))
				{
					affectedRows.V.Add(Xvh.w());
					count--;
				}
			}
			cursor.ct();

			vh result = new lhP(this.affectedRows);

			return result;
		}
	}

	// A 'sub-operation' implementation for an UPDATE command.
    internal sealed class MongoUpdateOperation : lby
    {
		private readonly lhK affectedRows = new lhK(new XFN[] {  });

		public MongoUpdateOperation(ba properties, lmK session, XbD statement, Xcv parameters) : base(properties, session, statement, parameters)
        {
        }
		protected internal override vh HO()
		{
			// lNc.E is the value settings give for updatescheme "Merge". That scheme uses lvb and
			// reads lastErrorObject.n; the other uses lvN and reads n.
			if (this.l.UpdateScheme == lNc.E)
			{
				x = new lvb(E, this.l);
			}
			else
			{
				x = new lvN(E, this.l, new aFr[] {  });
			}
			
			x.WM(G);
			lhw request = new lhw(dla, lND.E, this.l.SlaveOk);

			request.L = -1;
			request.e = x.cy();
			request.X = x.cW();

			lhv reader = null;
			if (this.l.UpdateScheme == lNc.E)
			{
				reader = new lhm(this.l, lqO.I("ok,lastErrorObject.n", "ok,lastErrorObject.n"));
			}
			else
			{
				reader = new lhm(this.l, lqO.I("ok,n", "ok,n"));
			}

			lhj cursor = new lhj(base.U, request, reader);
			cursor.cH();

			int ok = 0;
			// ok may arrive as int or double, and any nonzero double counts as 1. For example, ok
			// 1.0 and n 3 give three rows, while ok 0 gives none.
			if (cursor.Wb(0) is int)
			{
				ok = ((int)(cursor.Wb(0)));
			}
			else
			{
				double okValue = ((double)(cursor.Wb(0)));
				if (okValue == 0)
				{
					ok = 0;
				}
				else
				{
					ok = 1;
				}
			}
			int count = ((int)(cursor.Wb(1)));

			if (1 == ok)
			{
				for (int i = 0; i < count; i++)
				{
					affectedRows.V.Add(Xvh.w());
				}
			}

			cursor.ct();

			vh result = new lhP(this.affectedRows);

			return result;
		}
	}

	// A 'sub-operation' implementation for a bulk UPDATE command.
    internal sealed class MongoBulkUpdateOperation : lby
    {
		private readonly Dc resultInfo;
		private readonly lhK emptyResult = new lhK(new XFN[] {});

		public MongoBulkUpdateOperation(ba properties, lmK session, XbD statement) : base(properties, session, statement, new Xcv())
		{
			resultInfo = ((gZ)(E)).Od();
		}
		protected internal override vh HO()
		{
            resultInfo.PP("LastResultInfo");

			XgP statement = (XgP)(G);
			aFr[] rows = resultInfo.R(((XbD)(statement.T())).B());

			x = new lvN(E, this.l, rows);
			x.WM(G);

			lhw request = new lhw(dla, lND.E, this.l.SlaveOk);
			request.L = -1;
			request.e = x.cy();
			request.X = x.cW();
			lhv reader = new lhm(this.l, lqO.I("ok,n", "ok,n"));

			lhj cursor = new lhj(base.U, request, reader);
			cursor.cH();
			cursor.ct();

			// Unlike bulk insert, no errors are collected, so an empty error list is merged.
			lqr.p(resultInfo, rows, new Xma<aFr>());
			vh result = new lhP(this.emptyResult);

			return result;
		}
	}

   	/// <summary>
   	/// Sends the command and discards the reply, so the result is always empty.
   	/// </summary>
   	internal sealed class MongoCommandOperation : lby
	{
		private readonly lhK emptyResult = new lhK(new XFN[] {  });

		public MongoCommandOperation(ba properties, lmK session, XbD statement) : base(properties, session, statement, new Xcv())
        {
        }
		protected internal override vh HO()
		{
			x = new lvh(E, this.l);
			x.WM(G);

			lhw request = new lhw(dla, lND.E, this.l.SlaveOk);

			request.L = -1;
			request.e = x.cy();
			request.X = x.cW();

			lhv reader = new lhm(this.l, lqO.I("ok,n", "ok,n"));

			lhj cursor = new lhj(base.U, request, reader);
			cursor.cH();

			cursor.ct();

			vh result = new lhP(this.emptyResult);

			return result;
		}
	}
}
