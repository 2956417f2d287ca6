/*
 * Runs a request through DeleteOperation.ExecuteRequest after calling y and
 * SharePointAuthHelper.ConfigureConnection and passing "url" with dlh plus "_api" to dlg.bl;
 * GetSchema returns GetDefaultTarget.
 */
namespace SharePointConnector
{
	class DocumentLibraryCommand : DeleteOperation, ICommand
	{
		public void Process(IRequestContext context)
		{
			base.y(context);
			SharePointAuthHelper.ConfigureConnection((IDataContext)((FeedReaderBase)this).N, context, this?.dlg);
			this.dlg.bl("url", this?.dlh + "_api");
			base.ExecuteRequest(context);
		}

		string ICommand.GetSchema()
		{
			string target = this.GetDefaultTarget();
			return target;
		}
	}
}
