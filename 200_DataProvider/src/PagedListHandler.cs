/*
 * Base for GET list operations: Accept sets the path to "/", reads NextLink from rows@next and
 * takes the PageProvider from the context. SendRequest then lets the subclass configure the
 * request before operation settings are applied. Each tracked record increments Count and then
 * passes through ReadRecord, OnRecord and CompleteRecord in that order. By default, only
 * CompleteRecord does any work.
 */
namespace DataProvider {
	internal abstract class PagedListHandler : S3OperationBase, IIdentified, SLh, IEventSink {

		#region Members

		protected internal string		NextLink;
		protected internal IRowSource	Provider;

		protected internal int			Count = 0;

		#endregion

		protected PagedListHandler() {
		}

		#region Methods

		public abstract void ConfigureRequest();
		
		public virtual void Accept(RequestContext request) {
			Initialize2(request);
			SendRequest();
		}

		public virtual void Initialize2(RequestContext request) {
			Initialize(request);
			
			resourcePath = "/";
			httpVerb = "get";
			NextLink = base.settings.Lf("rows@next");
			Provider = (IRowSource)context.Lk("PageProvider");
		}
			
		public virtual void SendRequest() {
			ConfigureRequest();
			opSettings.TZ(operationName);
			opSettings.A(resourcePath);
			opSettings.U(httpVerb);
			ApplyOperationSettings(operationFactory, base.settings, this, opSettings);
		}

		public string GetIdentifier() {
			return null;
		}

		public virtual void Track(AttributeCollection2 record) {
			Count++;//remember this is first row or second row

			ReadRecord(record);
			OnRecord(record);
			CompleteRecord(record);
		}
			
		public virtual void OnRecord(AttributeCollection2 record) {

		}
		
		public virtual void ReadRecord(AttributeCollection2 record) {

		}
		
		public virtual void CompleteRecord(AttributeCollection2 record) {
			context.Oh();
		}

		#endregion
	}
}
