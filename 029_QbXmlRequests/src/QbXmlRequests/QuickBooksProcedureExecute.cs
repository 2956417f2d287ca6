/*
 * Runs a named QuickBooks operation and pushes its returned rows as output. Execute copies the
 * caller's inputs into a new Message and applies the connection and version settings.
 * RunWithTitles runs the operation found in KeyCache under operationname, with this object
 * collecting rows into Records. PushRows then writes the rows out, optionally leaving out
 * TitleData rows. FieldDescriptor is a plain holder whose type fields default to 'string' and
 * whose order defaults to 0.
 */
using System;
using rsb;

namespace QbXmlRequests {
    internal sealed class FieldDescriptor {
        public string Name = "";
        public string Value = "";
        public string TypeName = "string";
        public string ValueType = "string";
        public int Order = 0;
	}
	//The procedure class for procedureexecute.
    internal class ExecuteAndPushOperation : QbRequestBuilder, IRequestProcessor, IResponseSink {
		public void Execute(RequestContext context) {
			Context = context;
			Message = context.MB();

			//Transfer the parameters from the query to the dataconstraints parameters.
			FlagHelper.Dg(context.MO(), Message, false);
            ConnectionSettingsBuilder.ApplyConnectionParameters(context, Message);
			ConnectionSettingsBuilder.ApplyQbxmlVersion(context, Message);

            RunWithTitles(context);
		}

        public void RunWithTitles(RequestContext context) {
			string operationName = context.TF("operationname");
			Records.Clear();
			((RequestProcessor)(object)context).Iu(QbRequestBuilder.KeyCache.G(operationName), Message, (IResponseSink)(object)this);

			bool pushTitles = true;
			// Title rows are pushed by default. A non-empty pushtitlecolumns setting overrides
			// that default.
			bool noSetting = FlagHelper.rW(Message.TK("pushtitlecolumns"));
			if (!noSetting) {
				pushTitles = FlagHelper.Z(Message.TK("pushtitlecolumns"), true);
			}
			this.PushRows(pushTitles);
		}

		public void PushRows(bool pushTitles) {
			int index = 0;
			while (index < Records.L()) {
				ResponseRow row = (ResponseRow) Records.A(index);
				string rowType = row.p("rowtype");
				bool isTitle = rowType.Equals("TitleData");
				if (!isTitle || pushTitles) {
					// The id is the row's 1-based position in Records, not a count of pushed rows.
					// If the first row is a skipped title, the first id pushed is '2'.
					Context.EJ("id", (index + 1).ToString());
					Context.EJ("rowtype", rowType);
					for (int column = 0; column < row.m("column_value"); column++) {
						// Column outputs are numbered from ColumnValue1 and read column_value at
						// the same 1-based index.
						Context.EJ("ColumnValue" + (column + 1), row.i("column_value", column + 1));
					}
					Context.MK();
				}
				index++;
			}
		}

		public string BuildDescriptor() {
			InfoBuilder info = new InfoBuilder();
			info.MP("<rsb:info                     desc='Executes a stored procedure.'>");
			info.MP("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			info.MP("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.MP("<output name='id'             desc='Id of the returned entity.' />");
			info.MP("<output name='*'              desc='Entities may be returned with many values.' />");
			info.MP("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void CollectResult(ResponseData data) {
			ResponseRow row = ((ResponseAccessor)(object)data).y();
			Records.Add(row);
		}
	}
}
