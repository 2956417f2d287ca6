/*
 * Evaluates a statement on the server and returns its value as a single-row result.
 * EvalResponseReader builds the request, reads the reply once, checks its ok field and caches the
 * retval node as a one-item list. An AggregateProjector given that reader supplies the columns,
 * and CreatePlan copies each column's value from the first cached node into one row keyed by
 * column name.
 */
using Microsoft.ReportingServices.QueryDesigners;

namespace App.Records
{
	internal sealed class EvalCommand : StatementHandlerBase
	{
		protected internal EvalCommand(IConnectionContext other, Session srv, PlanNode selstmt, CommandParameters input) : base(other, srv, selstmt, input) { }

		protected internal override DataReader CreatePlan()
		{
			Materializer = new EvalState(Config, Settings);
			Materializer.tt(Source);
			var reader = new EvalResponseReader(Session, Materializer, CollectionName);
			IRemoteCall call = new AggregateProjector(Session, Config.Pf());
			call.C(reader);
			var columns = call.Wk(CollectionName, "EVAL");
			var row = ValueBagFactory.K();
			// Only the first cached node is read, so every column's value comes from the same
			// retval.
			var response = reader.ReadResponse().Mh(0);
			var values = new object[columns.Length];
			for (var i = 0; i < columns.Length; i++)
			{
				var column = columns[i];
				var field = FieldName.m(column.o(), column.o(), ",", Settings.x[0]);
				field.f = i;
				ResponseFields.K(values, response, field, Settings.l, Settings.p);
				var key = DataHelper.du(column.o());
				// values[i] is cast to string here, so the value stored there must be a string or
				// null.
				row.WJ(key, (string)values[i]);
			}
			var resultSet = new ResultSet2(columns);
			resultSet.y.Add(row);
			var result = new ResultStage(resultSet);
			return result;
		}

		internal sealed class EvalResponseReader : IResponseSink
		{
			public EvalResponseReader(Session other, IScanState generator, string schemaName)
			{
				session = other;
				channel = other.V();
				state = generator;
				collectionName = schemaName;
			}

			public ItemList<MarkupNode> ReadResponse()
			{
				ItemList<MarkupNode> result;
				// The reply is fetched only on the first call, and every later call returns the
				// same cached list.
				if (cached != null)
				{
					result = cached;
				}
				else
				{
					var handle = session.y();
					var header = MessageHeader.F(1);
					channel.g(handle, header);
					var bytes = CollectionInfo.b(handle, collectionName, CollectionInfo.Y, state.tc(), state.tz(), 0, -1, false);
					session.r(bytes);
					var message = MessageReader.Q(header, handle);
					var root = new MessageBody((BsonEventHandler)null);
					MessageCodec.l(header, root, buffer);
					if (message.F()) { MessageCodec.y(root); }
					channel.e(message.w().r());
					var top = root.B().Mh(0);
					var okField = ResponseFields.Q(top, FieldName.N("ok", "ok"));
					// An ok value that parses to zero throws the errmsg text as a
					// DataAccessException, and double.Parse throws if ok is missing or not
					// numeric.
					if (double.Parse(okField.A) == 0.0)
					{
						var errorField = ResponseFields.Q(top, FieldName.N("errmsg", "errmsg"));
						throw new DataAccessException("EvalSimpleRS", errorField.A);
					}
					var retval = ResponseFields.Q(top, FieldName.N("retval", "retval"));
					// A retval that already has kind pe.QP has its B cleared, and any other retval
					// is wrapped in a new pe.QP node, so the cached item always has that kind.
					if (retval.I == pe.QP) { retval.B = null; }
					else
					{
						var wrapper = new MarkupNode { I = pe.QP };
						wrapper.r.Add(retval);
						retval = wrapper;
					}
					cached = new ItemList<MarkupNode>();
					cached.Add(retval);
					result = cached;
				}
				return result;
			}

			private readonly Session session;
			private readonly ResponseChannel channel;
			private readonly IScanState state;
			private readonly string collectionName;
			private ItemList<MarkupNode> cached;
			/// <summary>
			/// This fixed 4096-byte buffer is reused by MessageCodec.l whenever a reply is read.
			/// </summary>
			private readonly byte[] buffer = new byte[4096];
		}
	}
}
