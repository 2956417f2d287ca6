/*
 * File-backed view provider: names and definitions are read from the file at location with CDE,
 * and the whole file is rewritten with CDQ on every create, alter or drop. One instance is kept
 * per connection cache under JSONViewsInstance. After each successful write the loaded arrays and
 * the column cache are cleared, so the next qD call reads the file again.
 */
namespace ljo230d
{
	internal sealed class CCl : CCF, Hv
	{
		private string location;

		private bool enabled;

		public static CCl e(oC connection, string location)
		{
			CSH cache = connection.Ky();
			// Once an instance is cached it is returned whatever location is passed now, so the
			// first caller's location wins.
			CCl instance = (CCl)cache.qn("JSONViewsInstance");
			bool cached = instance != null;
			CCl result;
			if (cached)
			{
				result = instance;
			}
			else
			{
				instance = new CCl(connection, location);
				cache.En("JSONViewsInstance", instance);
				result = instance;
			}
			return result;
		}

		public CCl(oC connection, string location) : base(connection)
		{
			this.location = location;
			// Whether the provider is enabled is fixed here from vE.oY(location) and is not
			// checked again later.
			bool exists = vE.oY(location);
			if (exists)
			{
				this.enabled = true;
			}
			else
			{
				this.enabled = false;
			}
		}

		public override bool qn()
		{
			return this.enabled;
		}

		protected internal override void qD()
		{
			bool notLoaded = this.O == null;
			if (notLoaded)
			{
				bool exists = vE.oY(this.location);
				if (exists)
				{
					CDE reader = new CDE(this.location, this.bux.En());
					reader.P();
					Car<string> names = new Car<string>();
					Car<string> definitions = new Car<string>();
					while (reader.K())
					{
						names.Add(reader.e());
						definitions.Add(reader.r());
					}
					this.O = (string[])names.g(typeof(string));
					this.s = (string[])definitions.g(typeof(string));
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
			// qD loads the current list so FindView can locate the name. Create needs the name
			// absent, and alter and drop need it present; otherwise the call throws and nothing is
			// written.
			this.qD();
			int index = this.FindView(name);
			bool isCreate = action == CCF.v;
			if (isCreate)
			{
				bool exists = index != -1;
				if (exists)
				{
					throw CNC.P("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", new object[]
					{
						name
					});
				}
			}
			else
			{
				bool isAlter = action == CCF.G;
				if (isAlter)
				{
					bool missing = index == -1;
					if (missing)
					{
						throw CNC.P("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", new object[]
						{
							name
						});
					}
				}
				else
				{
					bool isDrop = action == CCF.buv;
					if (isDrop)
					{
						bool missing = index == -1;
						if (missing)
						{
							throw CNC.P("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", new object[]
							{
								name
							});
						}
					}
				}
			}
			CDQ writer = null;
			try
			{
				string queryText = null;
				bool hasDefinition = definition != null;
				if (hasDefinition)
				{
					// The new definition is turned back into text by the CQl formatter. Drop
					// passes null, so no text is produced.
					CQl formatter = CQl.x();
					queryText = formatter.hk(definition);
				}
				writer = new CDQ(this.location, this.bux.En());
				writer.P();
				// Every view is copied in order except the target: alter writes it with the new
				// text and drop skips it. For create the index is -1, so all views are copied and
				// the new one is appended at the end.
				for (int i = 0; i < this.O.Length; i++)
				{
					bool isTarget = index == i;
					if (isTarget)
					{
						bool replace = action == CCF.G;
						if (replace)
						{
							writer.B(this.O[i], queryText);
						}
						else
						{
							bool skip = action == CCF.buv;
							if (skip)
							{
								continue;
							}
						}
					}
					else
					{
						writer.B(this.O[i], this.s[i]);
					}
				}
				bool append = action == CCF.v;
				if (append)
				{
					writer.B(name, queryText);
				}
			}
			finally
			{
				bool hasWriter = writer != null;
				if (hasWriter)
				{
					writer.K();
				}
			}
			// Reached only if writing did not throw. Clearing O, s and buw forces a reload from
			// the rewritten file.
			this.Reset();
			return true;
		}

		private int FindView(string name)
		{
			// Returns the first index whose name matches through vE.pb, or -1 when nothing is
			// loaded or no name matches.
			bool loaded = this.O != null;
			if (loaded)
			{
				for (int i = 0; i < this.O.Length; i++)
				{
					bool matches = vE.pb(name, this.O[i]);
					if (matches)
					{
						return i;
					}
				}
			}
			return -1;
		}

		private void Reset()
		{
			this.O = null;
			this.s = null;
			this.buw = null;
		}
	}
}
