using System;
using System.Data.Common;

	/////////////////////////
	//Tables - Lists the tables
	/////////////////////////

namespace cos160A {
	/// <summary>
	/// Lists the entity sets and singletons as rows with name, href and kind.
	/// </summary>
	internal class MGE : MGO /* ListAction */, Ca, Qz {
		protected internal bool b_usebundle = false;
		protected internal Myp relsBundle = new Myp();
		  /// <summary>
		  /// Tables method.
		  /// </summary>
		  /// <remarks>
		  /// Retrieves a list of the entity sets and singletons of the service.
		  /// </remarks>
		  /// <param name="cmd">The object defining the Tables method.</param>
		  public void SW(MKX cmd) {
			    Q(cmd);
			    ListTables(cmd);
		  }

		  public void ListTables(MKX cmd) {
			    // Collect the entities using callbacks from the data source.
			    Ca s_l_command = new MXi();

			    // With b_usebundle set, the rows come from a different listing, whose kind field
			    // is "entitykind" and whose href is built from the service URL.
			    if (b_usebundle) {
				    s_l_command = new MXR();
			    }

			    cmd.KC(s_l_command, this.H, this);

			    // Then, write its contents.
			    string s_url = this.H.GetAttr("url");
			    if (!s_url.EndsWith("/"))
				    s_url += "/";

			    for (int i = 0 ; i < relsBundle.WA() ; ++i) {
				    MTl entity = (MTl) relsBundle.G(i);

				    var s_rel_type = b_usebundle ? entity.GetAttr("entitykind") : entity.GetAttr("kind");

				    // Only EntitySet and Singleton kinds are written. Rows with an empty kind or
				    // any other kind are skipped.
				    if (MEO.Ms(s_rel_type) || !s_rel_type.Equals("EntitySet") && !s_rel_type.Equals("Singleton"))
					    continue;

				    if (b_usebundle) {
						WriteRow(entity.GetAttr("entityset"), s_url + entity.GetAttr("entityset"), s_rel_type);
				    }
				    else {
						WriteRow(entity.GetAttr("name"), entity.GetAttr("href"), s_rel_type);
				    }
			    }
		  }

		  public string VX() {
				var sb = new MUM();
				sb.hC("<rsb:info                     desc='Lists the entities in OData.'>");
				sb.hC("<input name='*'               desc='There may be several inputs.' />");
				sb.hC("<output name='name'     desc='The name of the item.' />");
				sb.hC("<output name='href'     desc='The URL to the item.' />");
				sb.hC("<output name='kind'     desc='The kind of item.' />");
				sb.hC("</rsb:info>");

				var results = sb.ToString();
			 	return results;
		  }

		  private void WriteRow(string s_name, string s_href, string s_kind)
		  {
				cfi.ot("name", s_name);
				cfi.ot("href", s_href);
				cfi.ot("kind", s_kind);

				// WN commits the row, so all three fields have to be set before it is called.
				cfi.WN();
		  }

        /// <summary>
        /// Callback method that collects the rows returned by the listing command.
        /// </summary>
        /// <param name="row">The current row received from the feed</param>
        public void SN(MTl row) {
				relsBundle.Add(row);
		  }

	}

	internal class MGs : iK /* Provider */ {
		public override MNN<string> VB()
		{
            return catalog.VB();
		}

		public override string Xh(string table, Qb driver)
		{
    		return catalog.Xh(table, driver);
		}

		private MGd catalog = new MGd();
	}
}
