/*
 * Reads a JSON schema and flattens the fields under its data array items into WkB columns. Y loads
 * the schema and can first walk down childPath to a nested array. ReadColumns then makes a
 * stack-driven depth-first pass over object properties, following "#/" references and skipping
 * hidden nodes. Each leaf's name joins its field names with "_", and its description comes from
 * the last label seen. The json cursor, text buffer and description are shared, so every helper
 * expects the cursor to sit on the node being examined.
 */
using System;

namespace alviNor
{
	class Wkg
	{
		//~ Instance fields ------------------------------------------------------

		private RCR<WkB> columns;

		private xe json;

		private Wee text;

		private string description;

		//~ Methods --------------------------------------------------------------

		public RCR<WkB> Y(string schema, string childPath)
		{
			json = new xe();
			json.M(true);
			json.s(schema);
			json.S();
			text = new Wee();
			columns = new RCR<WkB>();
			RCR<WkB> result;
			bool flag = json.j("/json/properties/data/items");
			if (!flag)
			{
				throw new CF("Could not find root 'data' array.");
			}

			flag = sR.TV(childPath);
			if (!flag)
			{
        // This runs only when sR.TV(childPath) is false. Otherwise columns are read straight from
        // data/items.
        MoveToChildTable(childPath);
			}

			ReadColumns(childPath);
			result = columns;

			return result;
		}

		private void MoveToChildTable(string childPath)
		{
			// Example: childPath "a/b" moves through properties/a, then properties/b, and finally
			// items. Any $ref chain is followed before each step.
			string[] segments = sR.wa(childPath, true, "/");
			for (int index = 0; index < segments.Length; ++index)
			{
				string segment = segments[index];

				bool flag;
        while (json.B("./$ref"))
        {
          flag = !this.IsHidden();
          if (!flag)
          {
            throw new CF("Found hidden element [" + segment + "] when locating child table");
          }

          json.W("./$ref");
          string reference = sR.mh(json.n(), true);
          string target = ResolveReference(reference);
          flag = json.j(target);
          if (!flag)
          {
            throw new CF("Could not resolve reference " + reference + "(" + target + ")");
          }
        }
				
        flag = !this.IsHidden();
        if (!flag)
        {
          throw new CF("Found hidden element [" + segment + "] when locating child table");
        }

        flag = json.j("./properties");
        if (!flag)
        {
          throw new CF("Could not find properties to resolve [" + segment + "], its parent may not be an object");
        }

        flag = json.j("./" + segment);
        if (!flag)
        {
          throw new CF("Could not find child table property [" + segment + "]");
        }
      }
			
      // The path must end on an array. Its items node is where ReadColumns starts.
      bool found = json.j("./items");
      if (!found)
      {
        throw new CF("Child table does not end on an array");
      }
		}

		private void ReadColumns(string childPath)
		{
			// indexStack, countStack and pathStack hold one entry per open object: the last
			// property index visited (-1 before the first), the property count, and the cursor
			// location of its properties node. The root entry has count 1 and a null path, so the
			// start node itself is examined exactly once. lengthStack keeps the name length from
			// before each field was added.
			ee indexStack = new ee();
			ee countStack = new ee();
			WeY<string> pathStack = new WeY<string>();
			indexStack.o(-1);
			countStack.o(1);
			pathStack.Y(null);
			Wee name = new Wee();
			ee lengthStack = new ee();
			tB jsonPath = new tB(new CN());
			bool flag = sR.TV(childPath);
			if (!flag)
			{
				jsonPath.h(childPath);
			}

			while (!indexStack.s())
			{
				int index = indexStack.a();
				int count = countStack.a();
				string path = pathStack.k();
				// An index of -1 means this frame has added nothing yet. Otherwise the previous
				// field's name part and jsonPath step are undone before moving on.
				bool isRoot = index == -1;
				flag = isRoot || (path == null);
				if (!flag)
				{
					jsonPath.s();
					name.L(lengthStack.u());
				}
				index++;
				flag = !(index == count);
				if (!flag)
				{
					indexStack.u();
					countStack.u();
					pathStack.I();
				}
				else
				{
					indexStack.k(index);
					flag = path == null;
					if (!flag)
					{
						// Deeper work has moved the cursor, so each field is reached again from
						// the saved properties location.
						flag = json.j(path);
						if (!flag)
						{
							throw new CF("Could not return to " + path + " to read fields");
						}
						string field = json.H(index);
						flag = json.j("./" + field);
						if (!flag)
						{
							string[] parts = new string[5];
							parts[0] = "Could not move to ";
							parts[1] = path;
							parts[2] = "/";
							parts[3] = field;
							parts[4] = " to read next field";
							throw new CF(string.Concat(parts));
						}
						lengthStack.o(name.Y());
						flag = name.Y() <= 0;
						if (!flag)
						{
							name.WF("_");
						}
						AppendColumnName(field, name);
						jsonPath.m(field);
					}
					flag = !this.ResolveReferences();
					if (!flag)
					{
						flag = json.j("./type");
						if (!flag)
						{
							throw new CF("Could not determine type at " + jsonPath.ToString());
						}
						string type = ReadText();
						json.W("..");
						// Arrays produce no column and are not descended into. Objects push a new
						// frame, and any other type becomes a column.
						flag = !("array".Equals(type));
						if (flag)
						{
							flag = !("object".Equals(type));
							if (!flag)
							{
								flag = json.j("./properties");
								if (!flag)
								{
									throw new CF("Object at " + jsonPath.ToString() + " has no properties mapping");
								}
								indexStack.o(-1);
								countStack.o(json.w());
								pathStack.Y(json.k());
							}
							else
							{
								string columnDescription = sR.RL(description, "Tenant-specific field. No description provided.");
								string columnType = MapType(type);
								columns.Add(new WkB(name.ToString(), jsonPath.ToString(), columnType, columnDescription));
							}
						}
						// Cleared so that a label read for this node does not carry over to the
						// next one.
						description = null;
					}
				}
			}
		}

		/// <summary>
		/// A label is read before each hop, so a label on the target replaces one found beside the
		/// $ref. The method returns false as soon as any node on the chain is hidden.
		/// </summary>
		private bool ResolveReferences()
		{
			bool result;
			bool flag;
			while (json.B("./$ref"))
			{
				flag = !this.IsHidden();
				if (!flag)
				{
					result = false;
					return result;
				}
				ReadLabel();
				json.W("./$ref");
				string reference = ReadText();
				string target = ResolveReference(reference);
				flag = json.j(target);
				if (!flag)
				{
					string[] parts = new string[5];
					parts[0] = "Could not resolve reference ";
					parts[1] = reference;
					parts[2] = "(";
					parts[3] = target;
					parts[4] = ")";
					throw new CF(string.Concat(parts));
				}
			}

			flag = !this.IsHidden();
			if (!flag)
			{
				result = false;
			}
			else
			{
				ReadLabel();
				result = true;
			}

			return result;
		}

		private string ReadText()
		{
			text.L(0);
			sR.wn(json.n(), true, text);
			string result = text.ToString();
			return result;
		}

		private string ResolveReference(string reference)
		{
			string result;
			// Only references starting with "#/" are accepted. They are rewritten under /json/
			// using WeA.k(reference, 2), and any other form throws.
			bool flag = !reference.StartsWith("#/");
			if (!flag)
			{
				result = "/json/" + WeA.k(reference, 2);
			}
			else
			{
				throw new CF("Reference path is not supported: " + reference);
			}

			return result;
		}

		/// <summary>
		/// The cursor ends on the node it started from.
		/// </summary>
		private bool IsHidden()
		{
			bool hidden = false;
			bool result;
			bool flag = !json.j("./hidden");
			if (!flag)
			{
				hidden = "true".Equals(json.n());
				json.W("..");
			}

			result = hidden;
			return result;
		}

		private void ReadLabel()
		{
			bool flag = !json.j("./label");
			if (!flag)
			{
				description = ReadText();
				json.W("..");
			}
		}

		/// <summary>
		/// Example: "number" gives "double", "null" gives "string", and "boolean" passes through
		/// unchanged.
		/// </summary>
		private string MapType(string type)
		{
			string result;
			bool flag = !sR.Rj(type, "number");
			if (!flag)
			{
				result = "double";
			}
			else
			{
				flag = !sR.Rj(type, "null");
				if (!flag)
				{
					result = "string";
				}
				else
				{
					result = type;
				}
			}

			return result;
		}

		/// <summary>
		/// Underscores are dropped, and only the first kept character goes through sR.Ru. For
		/// example, "first_name" appends "firstname" with its 'f' passed through sR.Ru.
		/// </summary>
		private void AppendColumnName(string field, Wee target)
		{
			bool first = true;
			for (int index = 0; index < field.Length; index++)
			{
				char c = field[index];
				if (c == '_')
				{
					continue;
				}
				if (first)
				{
					c = sR.Ru(c);
					first = false;
				}
				target.WF(c);
			}
		}
	}
}
