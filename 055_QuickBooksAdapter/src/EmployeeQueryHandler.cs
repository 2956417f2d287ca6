using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// QuickBooks Employee Search
	/// </summary>
	class EmployeeQueryHandler : EmployeeMapper, IRequestHandler
	{
		#region IRequestHandler Members
	
		/// <summary>
		/// Runs the employee search described by the input: either a single employee
		/// fetched by full name, or a list query whose results are output one by one.
		/// </summary>
		public void Handle(RequestContext input)
		{
			EmployeeRecord qb=new EmployeeRecord();
			qb.SetConfig("WarningCodes=500");
					
			//-PROCESS VARIABLES-
			string matchType = StringHelper2.DefaultIfEmpty(input.GetValue("namematchtype"), "");
			string includeRetElement = input.GetValue("includeretelements");

			StringSet<string> retElements=new StringSet<string>();
			BaseRequestBuilder.SplitElements(includeRetElement, retElements);
							
			//-OPERATION-
			if (matchType.Equals("EXACT"))
			{
				//-Retrieve a specific record-
				string name = input.GetValue("name");
				if (StringHelper2.IsEmpty(name))
					throw QueryErrorFactory.CreateBadRequest("500", "Please enter the {0} fullname to search for in QuickBooks.", new object[] {"Employee"});
						
				try
				{
					//Build the request
					PrepareGetRequest(input, qb);
					qb.SetName(name);
				}
				finally
				{
					LogRequest(input, "Employee Get Request:", qb.GetRequestXml());
				}
						
				//Get a response from QB and process it
				this.ReadEmployeeFields(input, qb, retElements);
			}
			else
			{
				//-Retrieve a collection of records-
				QueryBatch response=new QueryBatch();
				response.SetConfig("WarningCodes=500");
				response.SetQueryType(2);  //EmployeeQuery

				string startDate = ToQueryDate(input, input.GetValue("startdate"));
				string endDate = ToQueryDate(input, input.GetValue("enddate"));
				if (!StringHelper2.IsEmpty(input.GetValue("startmodifieddate")))
				{
					startDate = ToQueryDate(input, input.GetValue("startmodifieddate"));
				}
				if (!StringHelper2.IsEmpty(input.GetValue("endmodifieddate")))
				{
					endDate = ToQueryDate(input, input.GetValue("endmodifieddate"));
				}
				string maxreturned = input.GetValue("maxresults");

				if (!StringHelper2.IsEmpty(includeRetElement))
				{
					response.SetConfig("IncludeRetElements=" + includeRetElement);
				}
				this.ApplyDateRange(input, response, startDate, endDate, maxreturned);
				
				//Implementing MaxResults
				int cutoffPoint=0;
				int resultsOutputted=0;
				if (StringHelper2.IsEmpty(maxreturned)==false)
				{
					cutoffPoint=(int) BoolFormatter.ToNumber(maxreturned);
				}

				//Filter methods
				ApplyListFilters(input, response);
				ApplyFilters(input, response);
				response.ApplyPendingFilters();

				//AddSortingInformation
				AddSorting(response);

				// general request component information
				DescribeRequest(input, input.GetValue("entityname") + "Query", null);

				//Send the requests to QB and process each response
				for (int i = 0; i < response.ResponseCount(); i++)
				{
					if (cutoffPoint > 0 && resultsOutputted >= cutoffPoint)
						break;

					qb=new EmployeeRecord();
					qb.SetConfig("EnforceMaxLength=False");
					qb.LoadResponse(response.GetResponse(i));
					input.StartRow(null);
					resultsOutputted++;
					this.ReadEmployeeFields(input, qb, retElements);
				}
			}
		}
				
		/// <summary>
		/// Identifies the query grouping.
		/// </summary>
		/// <returns>A short string indicating the grouping of this
		/// transformation; this one always returns the empty string.
		/// </returns>
		public string GetKind()
		{
			string grouping = "";
			return grouping;
		}

		#endregion
	}
}
