/*
 * Copies pseudo column values from the parsed query's _query item into request inputs; each name
 * in columns chooses which value is read and under which input name it is stored.
 */
using System;

using MelmeTro;

namespace App.Models
{
	internal class PseudoColumnMapper
	{
		
		public static void ApplyPseudoColumns(IOutputContext context, UER input, string[] columns)
		{
			// The _query item is fetched once and serves every column in the loop.
			var languageService = (UnU)context.Eh("language.service");
			var query = languageService.hI("_query");
			var index = 0;
			
			while (index < columns.Length)
			{
				var column = columns[index];
				
				// MaxResults comes from limit, and Start from offset stored as start; names
				// without a special case are copied under their own name.
				var check = !StringSplitter.B(column, "MaxResults");
				
				if (!check)
				{
					check = ValidationHelper.dn(query.EG("limit"));
					
					if (!check)
					{
						input.nh("MaxResults", query.EG("limit"));
					}
				}
				else
				{
					check = !StringSplitter.B(column, "Start");
					
					if (!check)
					{
						check = ValidationHelper.dn(query.EG("offset"));
						
						if (!check)
						{
							input.nh("start", query.EG("offset"));
						}
					}
					else
					{
						check = !StringSplitter.B(column, "OrderBy");
						
						if (!check)
						{
							check = ValidationHelper.dn(query.EG("OrderBy"));
							
							if (!check)
							{
								var orderBy = query.EG("OrderBy");
								// Only the first comma-separated term is used: "Name DESC, Age"
								// sets orderby to name and reverse to TRUE.
								check = orderBy.Contains(",");
								string firstOrder;
								
								if (!check)
								{
									firstOrder = orderBy;
								}
								else
								{
									firstOrder = StringSplitter.e(orderBy, 0, orderBy.IndexOf(","));
								}
								
								// A term with no direction such as "name" leaves parts with one
								// element, and is then treated as ascending.
								var parts = ValidationHelper.NG(firstOrder, " ");
								var orderColumn = parts[0];
								input.nh("orderby", orderColumn.ToLower());
								var direction = parts.Length > 1 ? parts[1] : "";
								
								// Any other direction text, including none, sets reverse to FALSE.
								if (StringSplitter.B(direction, "desc"))
								{
									input.nh("reverse", "TRUE");
								}
								else
								{
									input.nh("reverse", "FALSE");
								}
							}
						}
						else
						{
							var value = query.EG(column);
							check = ValidationHelper.dn(value);
							
							if (!check)
							{
								input.nh(column, value);
							}
						}
					}
				}
				
				index++;
			}
		}
	}
}
