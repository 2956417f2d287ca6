/*
 * Orders column rows: the ID key column first, then the integer index column when the constructor
 * flag is set, then the last-updated column, then required prompts, optional prompts and all
 * remaining columns. Ties are broken by column name, compared in lower case.
 */
using System;
using System.Collections;


namespace alviNor
{
	sealed class AYj : IComparer
	{
		private bool includesIntegerIndexColumn;

		public AYj(bool hasWorkdayIDIndex)
		{
			includesIntegerIndexColumn = hasWorkdayIDIndex;
		}

		public int Compare(object o1, object o2)
		{			
			WFQ season1 = (WFQ) o1;
			WFQ season2 = (WFQ) o2;

			int o1Priority = getPriority(season1);
			int o2Priority = getPriority(season2);
			int result;

			if (o1Priority == o2Priority) 
			{
		        //alphabetical order
				try
				{
					string columnWoRKDAY1 = season1.Wy("ColumnName");
					string columnWoRKDAY2 = season2.Wy("ColumnName");
					result = sR.mi(columnWoRKDAY1.ToLower(), columnWoRKDAY2.ToLower());
				} 
				catch (Mu) 
				{
					// A failing lookup makes the pair compare equal rather than aborting the sort.
					result = 0;
				}
			} 
			else
			{
				//whichever is less
				result = o1Priority - o2Priority;
			}
			return result;
		}

		private int getPriority(WFQ schemaQueryResponse)
		{
			bool isPrompt;
			bool prompOptional;
			string ColumnWorkday;
			int priority;

			try
			{ 
				isPrompt = !sR.TV(schemaQueryResponse.Wy("other:PromptName"));
				prompOptional = sR.RY(schemaQueryResponse.Wy("other:PromptOptional"), true);	
			
				ColumnWorkday = schemaQueryResponse.Wy("ColumnName");
				//Priorities
				if (sR.Rj(ColumnWorkday, "workdayID")) //String-based identifier acts as primary key
				{
					priority = 0;
				} 														
				else if (includesIntegerIndexColumn && sR.Rj(ColumnWorkday, "workdayIDIndex"))
				{
					priority = 1;
				}
				else if (sR.Rj(ColumnWorkday, "lastFunctionallyUpdated")) //Date last updated
				{
					priority = 2;
				}
				else if (isPrompt)
				{
					priority = ((prompOptional) ? (/*optional*/4) : (/*required*/ 3));
				} 
				else
				{
					//any other real attribute
					priority = 5;	
				}	
			}
			catch (Mu)
			{
				// Unknown Value
				priority = 99;
			}
			return priority;
		}
	}
}
