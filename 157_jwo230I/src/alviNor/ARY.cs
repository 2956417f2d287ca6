using System;
using System.Net.Sockets;
using System.Resources;
using System.Security.Principal;

namespace alviNor
{
	//
	// A structure to hold prompts.
	//
	internal sealed class ARY
	{
		//
		// Member variables.
		//
		private iF table;
		//
		// Key = prompt name and Value = prompt value.
		//
		private xjF<String, String> values = new xjF<String, String>();
		//
		// Prompt names and values, in the order they were set.
		//
		private RCR<String> prompts = new RCR<String>();
		
		public ARY(iF definition)
		{
			table = definition;
		}

		//
		// Check if a column, given by a name, is a prompt.
		//
		public bool e(String name)
		{
			bool result = table.w(name) && !sR.TV(table.AF(name, "other:PromptName"));
			return result;
		}
		//
		// Check if a multipleid prompt, given by a name.
		//
		public bool R(String name)
		{
			bool result = table.w(name) && sR.Rj(table.AF(name, "other:PromptType"), "multipleid");
			return result;
		}

		//
		// Add prompts to the prompt request.
		// Will throw an exception for any prompt that is required, but not set.
		//
		public void C(Wee query)
		{
			String filterAlias = null;

			// A required prompt is checked on every column, so one missing value fails the whole
			// request before anything is written to the query.
			for (int index = 0; index < table.P(); index++)
			{
				// Only the first non-null filter alias is kept; later columns cannot replace it.
				if (filterAlias == null)
				{
					filterAlias = table.AF(index, "other:FilterAlias");
				}
				bool optional = sR.RY(table.AF(index, "other:PromptOptional"), true);
				if (!optional)
				{
					String name = table.L(index);
					if (!values.ContainsKey(name))
					{
						throw WiL.n("Prompt [{0}] is required, but no valid value was found in the query.", name);
					}
				}
			}

			// With no filter alias and no values, nothing is written, not even the parentheses.
			if (!(filterAlias != null || values.V() != 0))
			{
				return;
			}

			int count = 0;

			query.WF("(");

			if (filterAlias != null)
			{
				count++;
				query.WF("dataSourceFilter=").WF(filterAlias);
			}

			// The second argument is passed as true, so names are taken in the order this call
			// defines rather than the order values were set.
			String[] names = sR.n<String, String>(values, true);

			for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
			{
				String name = names[nameIndex];
				// The count includes the filter alias, so the first prompt after a
				// dataSourceFilter entry is still preceded by a comma.
				if (count > 0)
				{
					query.WF(",");
				}
				count++;

				String value = values.Y(name);
				// The request uses the prompt name from the column definition, not the column name
				// that values is keyed by.
				String promptName = table.AF(name, "other:PromptName");
				query.WF(promptName).WF("=").WF(value);
			}

			if (count > 0)
			{
				query.WF(")");
			}
		}

		public void e(String name, String value)
		{
			// The name is passed through table.o before the duplicate check, so two spellings that
			// it maps to the same column count as one prompt.
			name = table.o(name);
			if (values.ContainsKey(name))
			{
				throw WiL.n("Prompt [{0}] has already been given a value in this query.", name);
			}
			String promptType = table.AF(name, "other:PromptType");
			// An empty value is dropped before anything is recorded, so it does not count as
			// setting the prompt, and a required prompt given only an empty value still fails in
			// C.
			if (sR.TV(value))
			{
				// Just skip if no values...
				return;
			}

			// prompts holds name and value as pairs, so its length is always even.
			prompts.Add(name);
			//
			// ID prompts keep the value as given.
			//
			if (sR.Rj(promptType, "singleid") || sR.Rj(promptType, "multipleid"))
			{
				prompts.Add(value);
			}
			else
			{
				// The shown value and the value sent are built separately: f gives the entry kept
				// in prompts, n gives the one stored for the request.
				String formatted = AYz.f(value, table.u(name));
				prompts.Add(formatted);
				value = AYz.n(value, table.u(name));
			}
			values.j(name, value);
		}

		//
		// Sets a multipleid prompt from a list of ID values.
		//
		public void D(String name, RkA list)
		{
			name = table.o(name);
			//
			// No point evaluating setting the prompt again if it has been set already.
			//
			if (values.ContainsKey(name))
			{
				throw WiL.n("Prompt [{0}] has already been given a value in this query.", name);
			}
			String promptType = table.AF(name, "other:PromptType");
			if (!(sR.Rj(promptType, "multipleid")))
			{
				throw WiL.n("Prompt [{0}] does not support the {1} operator.", name, "IN");
			}
			int count = 0;

			Wee ids = new Wee();
			
			// Null items, items whose value kind is xYu.WAx, and empty IDs are skipped without
			// error; only a comma inside an ID throws.
			RLN[] items = list.P();
			for (int index = 0; index < items.Length; index++)
			{
				RLN item = items[index];

				xYs itemValue = item.cO();

				if (itemValue == null || itemValue.C() == xYu.WAx)
				{
					continue;
				}
				String id = itemValue.R("");
				if (sR.TV(id))
				{
					//
					// No valid value found. Do nothing.
					//
					continue;
				}
				//
				// If contains a comma, this is NOT an ID! Do not add to the list.
				//
				if (id.Contains(","))
				{
					throw WiL.n("Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", name, id);
				}

				// Only the first valid ID goes into prompts, so the pair list shows one ID even
				// when several are sent.
				if (count == 0)
				{
					this.prompts.Add(name);
					this.prompts.Add(id);
				}
				else
				{
					ids.WF(",");
				}
				ids.WF(id);
				count++;
			}

			// A list made only of skipped items throws here rather than leaving the prompt unset.
			if (!(count > 0))
			{
				throw WiL.n("Could not find any valid ID values in prompt [{0}] list.", name);
			}

			String promptValue;
			//
			// For list, escape in ()
			//
			if (!(count == 1))
			{
				promptValue = "(" + ids.ToString() + ")";
			}
			else
			{
				promptValue = ids.ToString();
			}
			values.j(name, promptValue);
		}

		public RCR<String> FJ()
		{
			return this.prompts;
		}
	}
}
