/*
 * Base for paged GET queries. Initialize5 reads NextLink from rows@next and sets PageSize and
 * RowLimit from the PageSize setting, with 500 as the fallback argument. It enables HasMore only
 * for a PagedRowProvider when UseCursorPaging agrees. ResolveCursor works out the cursor,
 * dispatches the result setter with the page size and cursor, calls ConfigureRequest and copies
 * each result field's aggregate and delimited paths into the operation settings. SendRequest
 * applies operation settings only while IsFirstPage holds.
 */
using System;

namespace DataProvider {
	internal abstract class PagedQueryHandler : S3OperationBase, IIdentified, IEventSink, SLh {

		#region Members

		protected internal string		NextLink;
		protected internal IRowSource	Provider;
		protected internal int			PageSize,
										RowLimit;
		protected internal string		Cursor;

		#endregion

		protected PagedQueryHandler() {
		}

		#region Methods

		public abstract void ConfigureRequest();
		
		public virtual void Accept(RequestContext request) {
			Initialize5(request);
			SendRequest();
		}
		
		public virtual void Initialize5(RequestContext request) {
			Initialize(request);
			resourcePath = "/";
			httpVerb = "get";
			NextLink = base.settings.Lf("rows@next");
			Provider = (IRowSource)request.Lk("PageProvider");

			PageSize = RowLimit = StringUtil.tk(base.settings.Lf("PageSize"), 500);
			HasMore = Provider is PagedRowProvider && UseCursorPaging();
		}
			
		public virtual void SendRequest() {
			ResolveCursor();
			if(IsFirstPage) {
				ApplyOperationSettings(operationFactory, base.settings, this, opSettings);
			}
		}

		protected internal virtual void ResolveCursor() {
			if(HasMore) {		//for readbatch
				// In cursor mode the provider gets RowLimit rows at the offset taken from Cursor.
				// IsFirstPage is then cleared, so SendRequest skips applying settings and the rest
				// of this method is bypassed.
				if(StringUtil.vO(NextLink)) {
					((PagedRowProvider)Provider).SetPageSize(RowLimit);
					((PagedRowProvider)Provider).SetRowOffset(StringUtil.tk(Cursor, 0));
					Provider.SetCommandText("foo");
					IsFirstPage = false;
					return;
				}
				int[] lq	= {
					0
				};
				Cursor		= StringUtil.vx(PagedRowProvider.ParsePageHeader(NextLink, lq));
			} else {
				Cursor		= StringUtil.tQ(NextLink, StringUtil.tQ(Cursor, "0"));
			}
			if(resultSetter != null) {
				resultSetter.SetPageSize(PageSize);
				resultSetter.SetResourcePath(Cursor);
				resultSetter.Dispatch();
			}
			ConfigureRequest();

			String prefix	= StringUtil.vO(resourcePath) ? "" : resourcePath;

			for(int index = 0; index < resultInfo.U(); index++) {
				ConnectionSettings5 field	= resultInfo.GetRow(index);

				if(!StringUtil.vO(field.ResolveName("other:aggregate"))) {
					// The aggregate path is prefixed with the resource path: with resourcePath "/"
					// and an aggregate of "items" the path is "/items". The delimited path is used
					// as it stands.
					String path	= prefix + field.ResolveName("other:aggregate");
					opSettings.p(field.GetPassword(), path);
				}
				String delimited	= field.ResolveName("other:delimitedxpath");
				if(!StringUtil.vO(delimited)) {
					opSettings.C(field.GetPassword(), delimited);
				}

				ApplyField(field);
			}

			if(resultSetter != null) {
				ConnectionStringEnumerator keys	= resultSetter.GetFields().Y();
				while(keys.ie()) {
					FilterCondition condition	= resultSetter.GetFields().j((string)keys.ib());
					// Filters on fields flagged other:mirror are copied into the settings, keyed
					// by the field's lower-cased GetPassword value, with the filter's display
					// value.
					if(condition.GetField() != null && StringUtil.tX(condition.GetField().ResolveName("other:mirror"), false)) {
						base.settings.XP(condition.GetField().GetPassword().ToLower(), condition.GetDisplayValue());
					}
				}
			}

			base.settings.XP("usetransformsink", "true");
			base.settings.XP("transform:tableName", tableName);
			opSettings.TZ(operationName);
			opSettings.A(resourcePath);
			opSettings.U(httpVerb);

		}
		
		public virtual void ApplyField(ConnectionSettings5 field) {
		}
		
		public virtual bool UseCursorPaging() {
			bool useCursor = true;

			return useCursor;
		}

		///<summary>store the rows in temp table</summary> 
		public virtual void OnBeginPage() {
		}

		public virtual void OnRowRead(AttributeCollection2 record) {
		}

		public virtual void OnRowComplete(AttributeCollection2 record) {
		}

		public virtual void FinishRecord(AttributeCollection2 record) {
			base.context.Oh();
		}

		public virtual void Track(AttributeCollection2 record) {
			// Cache comes from the first record only, and later records reuse it. The hooks run as
			// OnRowComplete, then OnRowRead, then FinishRecord.
			RecordCount++;
			if(Cache == null) {
				Cache = (CookieJar)record.OM();
			}
			OnRowComplete(record);
			OnRowRead(record);
			FinishRecord(record);
		}

		public string GetIdentifier() {
			return null;
		}

		#endregion

		#region Members

		//to hold the meta of temp table
		protected internal CookieJar	Cache = null;
		//to hold the data that are to be sent to temp-table in db
		protected internal CookieJar	Buffer = new CookieJar();
		protected internal int RecordCount      = 0;
		protected internal bool HasMore  = false;
		//used internally to decide whether reading source will be continue 
		protected internal bool IsFirstPage = true;

		#endregion
	}
}
