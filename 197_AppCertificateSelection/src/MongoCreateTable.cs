/*
 * Runs an InsertCommand that sends the '_query' entry's MONGODB_CREATE_TABLE value as documents
 * into the collection named by MONGODB_CREATE_TABLENAME, and collects the returned records in
 * results.
 */
namespace App.CertificateSelection
{
	internal class MongoCreateTable : MongoOperationBase, ServiceOperation, IOperationHandler
	{
		public string GetDescriptor()
		{
			string result = "";

			return result;
		}

		public void Execute(ExecutionContext dataContext)
		{
			// Must come first: it fills connectionParams, which is null until then.
			Initialize(dataContext);
			ILanguageService languageService = (ILanguageService)dataContext.Ow("language.service");

			OperationParams queryS = languageService.OT("_query");

			// Cleared so records from an earlier Execute on this instance are not mixed in.
			results.Clear();

			string InsertValue = queryS.gc("MONGODB_CREATE_TABLE");

			string tablename = queryS.gc("MONGODB_CREATE_TABLENAME");

			connectionParams.Nr("collection", tablename);
			connectionParams.Nr("documents#", InsertValue);

			dataContext.Tr(new InsertCommand(), connectionParams, this);
		}

		public void Accept(OperationParams stmt)
		{
			RecordEntry tableStm = ((IRecordWrapper)stmt).U();

			results.Add(tableStm);

		}
	}
}
