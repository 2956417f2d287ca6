using System;

namespace dlo150p
{
	/// <summary>
	/// SOAPResultWriter writes out the ResultSet in the "Top Down" SOAP/WSDL/XSD paradigm.
	/// </summary>
	internal sealed class Cyf : CoJ, Coa
	{
		#region "Fields"

		CodedException err;
		ObjectList columns = new ObjectList ();        //The list of rows
		Cue sb = new Cue ();               //Supports building strings simply

		Cfo dec = new Cfo();
		CyB attrs = new CyB();

		#endregion

		#region "Public Methods"

		public void Ri(ChJ res, Cat row)
		{
			Cat item = Cat.S(row, false);
			columns.Add (item);                                                    // record the item in the result set
		}

		/// <summary>
		/// Finalize the resultSet 
		/// </summary>
		public void jl(ChJ res)
		{
			write_resp_open(res);		// write the header, dependent on the operation

			if (err == null)
			{                         // write rows, if there is no exception
				string ns = Cya.c() + "Response";                  // write the resultset's XML Namespace
				write_ns(ns);

				int i = 0;

				while (i < columns.t())
				{			// write each row
					Cat r = (Cat)(columns.e(i));
					write_row(r);
					i++;
				}

				write_ns_close(ns);
			}
			else
			{                         // write exception
				write_error();
			}

			write_resp_close();
			write_content (res);                                                     // write the contents to the response.
		}

		/// <summary>
		/// Write out the SOAP Response to the client.
		/// </summary>
		private void write_content(ChJ res)
		{
			try
			{
				byte[] bs = CxS.t (sb.ToString ());

				Col os = res.R;

				if (os != null)
				{
					os.jE (bs);
					os.bN ();
				}
			}
			catch (Exception ex)
			{
				throw new CodedException ("rsb:soap_repsonse", "Unable to write SOAP to the response." +
					"The write failed because of the following error." + CxP.p (ex));
			}
		}

		/// <summary>
		/// Sets an SOAP Fault.
		/// </summary>
		public void RW(ChJ res, CodedException err)
		{
			this.err = err;
		}
	
		#endregion

		#region "Private Helpers"

		private void write_resp_open(ChJ res)
		{
			sb.Mj("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

			sb.Mj("<soap:Envelope xmlns:soap='").Mj("http://schemas.xmlsoap.org/soap/envelope/");

			sb.Mj("'>").Mj("<soap:Body>");
		}

		private void write_ns(string name)
		{
			sb.Mj('<').Mj(name).Mj("").Mj("http://www.melmetro.com/ns?RsbOps/v2/anonymous/").Mj("'>");
		}

		private void write_ns_close(string name)
		{
			sb.Mj("</").Mj(name).Mj(">");
		}

		private void write_resp_close()
		{
			sb.Mj("</soap:Body></soap:Envelope>");
		}


		/// <summary>
		/// Write a resultSet row to the response.
		/// </summary>
		private void write_row(Cat row)
		{
			sb.Mj("<Item>");

			ObjectList names = row.K("*");

			if (names.t() > 0)
			{
				names.Sort();
			}

			// Process each attribute in the resultSet.
			int i = 0;
			while (i < names.t())
			{
				sb.Mj("<Attr>").Mj("<Name");
				string name = (string)names.e(i);

				int ind = name.IndexOf(':');

				if (ind > 0)
				{
					string prefix = Cuo.t(name, 0, ind);
					string ns = row.jH(prefix);

					if (ns == null)
					{ns = "http://backend.userland.com/rss2";}

					sb.Mj("").Mj(prefix).Mj("='").Mj(ns).Mj("'");
				}

				sb.Mj(">").Mj(name).Mj("</Name>");

				int j = 1;
				while (j <= row.J(name))
				{

					string val = Cff.Y(row.p(name, j));

					sb.Mj("<Value>").Mj(val).Mj("</Value>");

					j++;
				}

				sb.Mj("</Attr>");
				i++;
			}

			sb.Mj("</Item>");
		}

		private void write_error()
		{
			string xx = err.ToString ();
			sb.Mj ("<soap:Fault>").Mj ("<faultcode>soap:Server</faultcode>").Mj ("").Mj (Cff.Y (xx)).Mj ("").Mj ("</soap:Fault>");
		}

		public void jd(ChJ con)
		{
		}

		#endregion
	}
}
