/*
 * Prepares and runs an insert. After y it clears dlj, dll and TrailingSlash, configures the
 * connection, passes "url" with dlh plus "_api" to dlg.bl, binds an Insert statement and then
 * executes it.
 */
namespace SharePointConnector
{
	class InsertCommand : InsertOperation, ICommand
	{
		public void Process(IRequestContext context)
		{
			base.y(context);
			this.dlj = false;
			this.dll = false;
			this.TrailingSlash = false;
			SharePointAuthHelper.ConfigureConnection((IDataContext)((FeedReaderBase)this).N, context, this?.dlg);
			this.dlg.bl("url", this?.dlh + "_api");
			this.BindStatement(context, StatementKind.Insert);
			// This check follows binding and reads "other:baseType" from Batch. When Ko matches
			// that value against "1", a 500 FeedState is thrown and no request runs.
			bool check = !ODataHelper.Ko(this.Batch.jm("other:baseType"), "1");
			if(!check)
			{
				throw new FeedState("500", "INSERT is not supported for Document Library entities. Please use UploadDocument or CreateFolder Stored Procedure instead.");
			}
			base.ExecuteRequest(context);
		}

		string ICommand.GetSchema()
		{
			string target = this.GetInsertTarget();
			return target;
		}
	}
}
