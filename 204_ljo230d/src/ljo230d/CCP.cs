/*
 * Views come from an external object called by method name through Fo: listViews gives the names,
 * and getView is called once per name for its definition text. This provider is read-only, since
 * Cp always returns false.
 */
using System;
using System.Collections.Generic;

namespace ljo230d
{
	internal sealed class CCP : CCF
	{
		private Fo invoker;

		private object provider;

		public CCP(oC connection, object provider) : base(connection)
		{
			this.provider = provider;
			bool hasProvider = this.provider != null;
			if (hasProvider)
			{
				this.l = true;
			}
		}

		protected internal override void qD()
		{
			// Loading happens once. A listViews result that is not a List<string> leaves both
			// arrays empty, and a null definition is stored as an empty string.
			bool loaded = this.O != null;
			if (!loaded)
			{
				this.invoker = new Fo(this.provider, 2);
				this.invoker.P(0, "listViews", new Type[0]);
				this.invoker.P(1, "getView", new Type[]
				{
					typeof(string)
				});
				object listed = this.invoker.P(0, new object[0]);
				bool isList = listed is List<string>;
				if (isList)
				{
					List<string> names = (List<string>)listed;
					this.O = names.ToArray();
					this.s = new string[this.O.Length];
					for (int i = 0; i < this.O.Length; i++)
					{
						object definition = this.invoker.P(1, new object[]
						{
							this.O[i]
						});
						bool missing = definition == null;
						if (missing)
						{
							this.s[i] = "";
						}
						else
						{
							this.s[i] = (string)definition;
						}
					}
				}
				else
				{
					this.O = new string[0];
					this.s = new string[0];
				}
			}
		}

		protected internal override bool Cp(int action, string name, CoN definition)
		{
			return false;
		}
	}
}
