namespace SalesforceConnector
{
	/// <summary>
	/// Append rows to Salesforce tables.
	/// </summary>
	internal class CreateOperation : SoapRequestBase, IOperation
	{
		/// <summary>
		/// The target where this request is executed.
		/// </summary>
		/// <returns>The target.</returns>
		public string GetPath()
		{
			string target = null;
			return target;
		}
		/// <summary>
		/// Add an object.
		/// </summary>
        /// <param name="request">The initialized state of the query.</param>
        public void Execute(IStatementContext request)
		{
			bool objectNameAttributeIsNotMissing = !DataUtils.IsNullOrEmpty(request.GetValue("objectname"));
			if (objectNameAttributeIsNotMissing == false)
			{
				throw ErrorMessages.CreateException("QueryException","The 'objectname' input attribute must be specified.");
			}
			Context = request;
			this.WriteRequest(request, new SoapServiceClient(Context), "add", request.GetValue("objectname"));
		}
	}
}
