/*
 * Builds a reader over a server-side cursor. A CursorState prepared from the statement supplies
 * values for an OperationRequest, and a RemoteQuery supplies the column list. The response layout
 * puts the status fields first, then one data field per source item. Two FieldSource objects share
 * that layout, one for the first batch and one for later batches, and a CursorPager uses both
 * under the returned CursorStage.
 */
using Microsoft.ReportingServices.QueryDesigners;

namespace App.Records
{
	internal sealed class CursorCommand : StatementHandlerBase
	{
		protected internal CursorCommand(IConnectionContext other, Session srv, PlanNode selstmt, CommandParameters input) : base(other, srv, selstmt, input) { }

		protected internal override DataReader CreatePlan()
		{
			Materializer = new CursorState(Config, Settings);
			Materializer.tt(Source);
			Request = new OperationRequest(CollectionName, Source.V(), Settings.bug) { E = Materializer.tc(), Y = Materializer.tz(), t = -1 };
			Selector = new RemoteQuery(Session, Config.Pf());
			var columns = Selector.Wv(CollectionName, Source);
			var statusFields = FieldName.H("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
			var firstBatch = FieldName.N("cursor.firstBatch", "cursor.firstBatch");
			var nextBatch = FieldName.N("cursor.nextBatch", "cursor.nextBatch");
			var dataFields = new FieldName[Source.Mu().w()];
			for (var i = 0; i < Source.Mu().w(); i++)
			{
				var stage = Source.Mu().N(i);
				var field = FieldName.m(stage.j(), stage.A(), ",", Settings.x[0]);
				// Data positions are offset by the number of status fields, so every data field
				// comes after them in the shared layout.
				field.f = i + statusFields.Length;
				dataFields[i] = field;
			}
			var firstSource = new FieldSource(Settings, firstBatch, dataFields, statusFields);
			var nextSource = new FieldSource(Settings, nextBatch, dataFields, statusFields);
			// statusFields.Length - 1 is the position of the last status field in that layout.
			var pager = new CursorPager(Session, Request, firstSource, nextSource, statusFields.Length - 1);
			var result = new CursorStage(columns, pager, statusFields.Length, Config);
			return result;
		}
	}
}
