using System;
namespace fi200n
{
	/// <summary>
	/// Naming maps. K maps a table to its result-set view name, r maps a lower-case view name to
	/// the base table, and P maps a lower-case server label to the driver label.
	/// </summary>
	internal class WLW
	{
		internal iVb<string, string> K = null;
		internal iVb<string, string> r = null;
		internal iVb<string, string> P = null;
		internal iVb<string, string> W = null;
		public WLW()
		{
			this.K = new iVb<string, string>();
			this.r = new iVb<string, string>();
			this.P = new iVb<string, string>();
			this.W = new iVb<string, string>();
		}
		/// <summary>
		/// Generate a result set table name
		/// </summary>
		/// <param name="table">Table Name to Make Table Name</param>
		/// <returns>Result set view name</returns>
		public string E(Vbc table)
		{
			string text = this.K.F(table.y());
			// Names are cached, so each table gets its view name only once.
			if (Ec.Fr(text))
			{
				try
				{
					if (table.Pf())
					{
						if (table.y().ToLower().Equals(table.G().ToLower()))
						{
							text = "T_" + table.G();
							int num = 1;
							// A numeric suffix is added until the name is free, so a second clash
							// gives "T1_x" and then "T2_x". Names are compared in lower case.
							while (this.r.ContainsKey(text.ToLower()))
							{
								text = string.Concat(new object[]
								{
									"T",
									num,
									"_",
									table.G()
								});
								num++;
							}
						}
						else
						{
							text = "T_" + table.G();
						}
					}
					else
					{
						text = "T_" + table.y();
						int num = 1;
						while (this.r.ContainsKey(text.ToLower()))
						{
							text = string.Concat(new object[]
							{
								"T",
								num,
								"_",
								table.G()
							});
							num++;
						}
					}
				}
				catch (Exception)
				{
					// If naming fails, the simple "T_" name is used without checking for clashes.
					text = "T_" + table.y();
				}
				this.K.b(table.y(), text);
				this.r.b(text.ToLower(), table.G());
			}
			string result = text;
			return result;
		}
		/// <summary>
		/// Get the name of the original table from the result set's view table name
		/// </summary>
		/// <param name="viewName">Result set view name</param>
		/// <returns>Returns the original table name from the result set view table.</returns>
		public string F(string viewName)
		{
			string text = this.r.F(viewName.ToLower());
			string result;
			// An unknown view name is returned unchanged.
			if (!Ec.Fr(text))
			{
				result = text;
			}
			else
			{
				result = viewName;
			}
			return result;
		}
		/// <summary>
		/// Save Information about Server's Label Names
		/// </summary>
		/// <param name="serverLabel">Label name received from server</param>
		/// <param name="label">Label name actually used in driver for connector</param>
		public void x(string serverLabel, string label)
		{
			this.P.b(serverLabel.ToLower(), label);
		}
		/// <summary>
		/// Get Label name from server-received information
		/// </summary>
		/// <param name="serverLabel">Label name received from server</param>
		/// <returns>Label names that are actually used in drivers for connectors</returns>
		public string H(string serverLabel)
		{
			string text = this.P.F(serverLabel.ToLower());
			string result;
			if (!Ec.Fr(text))
			{
				result = text;
			}
			else
			{
				// An unmapped server label is returned as it is, keeping its original case.
				result = serverLabel;
			}
			return result;
		}
	}

}
