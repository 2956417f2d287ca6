using System;
using System.Collections.Generic;

namespace dlo150p
{
	/// <summary>
	/// Gives access to the values of the execution context. Only the output
	/// format setting can be changed through this object.
	/// </summary>
	internal sealed class CJn : Cak
	{
        /// <summary>
        /// Script object named "_context"; only "settings:outputformat" can be assigned.
        /// </summary>
        public string C = "*";
        private ChJ thread = null;

		public CJn(ChJ uriThread)
			: base()
		{
			thread = uriThread;
            M = "_context";
		}

		public override Cat Rf(string encode, bool isNamed)
		{
			CJn dyContext = new CJn(thread);
			dyContext.C = encode;
			Cat result = dyContext; ;

			return result;
		}

		/// <summary>
		/// Returns the values of the named item of the execution context as key=value pairs.
		/// </summary>
		/// <param name="Value">The item name.</param>
		/// <returns>The values of the item.</returns>
		public override string Ol(string Value, bool isNamed)
		{
			// The exact name "_context" returns the marker "CONTEXT" instead of a lookup.
			if (Value.Equals("_context"))
				return "CONTEXT";
			else
			{
				Cat cat = thread.Vg(Value);
				string returnString = "";

				if (cat != null)
				{
					// Keys are sorted so the output is stable, for example "a=1,b=2".
					ObjectList order = cat.K("*");
					order.Sort();
					for (int i = 0; i < order.t(); ++i)
					{
						if (i != 0)
						{
							returnString += ",";
						}

						string key = (string)order.e(i);

						int valueCount = cat.J(key);

						if (valueCount <= 1)
						{
							string tmp = cat.m(key);

							if (tmp == null)
								tmp = "";
							returnString += key + "=" + tmp;
						}
						else
						{
							// Multi-valued keys are written with one-based positions, so two
							// values give "k#1=x,k#2=y".
							for (int j = 1; j <= valueCount; ++j)
							{
								if (j != 1)
								{
									returnString += ",";
								}

								string tmp = cat.p(key, j);

								if (tmp == null)
									tmp = "";
								returnString += key + "#" + j + "=" + tmp;
							}
						}
					}
				}
				return returnString;
			}
		}

		/// <summary>
		/// Lists all the properties of the current context.
		/// </summary>
		/// <returns>List of properties of the current context.</returns>
		public override ObjectList OO(string pattern, bool nested)
		{
			if (pattern == null)
				pattern = "*";
			ObjectList toReturn = new ObjectList();

			ListEnumerator enumObject = thread.K().A();
            while (enumObject.jW())
            {
                string attribute = (string)enumObject.ji();
                if (Cre.c(attribute, pattern) && Cre.c(attribute, this.C))
                {
					toReturn.Add(attribute);
                }
			}
			
			toReturn.Sort();
			return toReturn;
		}

		public override void Ob(string Value, string value)
		{
			// "settings:" may appear anywhere in the name, but the text after its length is taken
			// from the start of the name.
			int i = Value.IndexOf("settings:");

			if (i == -1)
				throw new CodedException("rsb:context", "You can only change the settings using the context object.");

			string attribute = Cuo.c(Value, "settings:".Length);
			attribute = attribute.ToLower();

			if (attribute.Equals("outputformat"))
			{
				thread.bxw.W = value;
			}
			else
				throw new CodedException("rsb:context", "Invalid setting " + Value);
		}
	}
}
