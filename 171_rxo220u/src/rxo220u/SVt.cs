/*
 * Request settings filled from an input row. They hold the request type, the URL, the post data,
 * the format Y (default Auto), a useTransformSink flag, and several path tables and lists read
 * from attributes with more than one value.
 */
namespace rxo220u
{
	internal class SVt : SB
	{
		private string requestType = "";
		private string baseUrl = "";
		private string postData = "";
		private bool useTransformSink = false;
		private clp<string, string> elementPaths = new clp<string, string>();
		private clp<string, string> aggregatePaths = new clp<string, string>();
		private clp<string, string> delimitedPaths = new clp<string, string>();
		private JQl<string> subRepeatElements = new JQl<string>();
		private JQl<string> repeatElementXPaths = new JQl<string>();
		protected internal SVI Y = SVI.Auto;
		private string name = "";
		private clp<string, string> extraValues = new clp<string, string>();
		public SVt()
		{
		}
		public string K()
		{
			return this.requestType;
		}
		public clp<string, string> U()
		{
			return elementPaths;
		}
		public clp<string, string> V()
		{
			return aggregatePaths;
		}
		public clp<string, string> f()
		{
			return delimitedPaths;
		}
		public JQl<string> G()
		{
			return subRepeatElements;
		}
		public JQl<string> S()
		{
			return repeatElementXPaths;
		}
		public string i()
		{
			return postData;
		}
		public bool p()
		{
			return useTransformSink;
		}
		public SVI j()
		{
			return this.Y;
		}
		public void m(SVI format)
		{
			this.Y = format;
		}
		/// <summary>
		/// Each setting is filled only while it is still empty, so a value set earlier, or a cached
		/// instance that is filled again, keeps its first non-empty values.
		/// </summary>
		public void n(cOA input)
		{
			if (pO.YF(this.requestType) && !pO.YF(input.MH("requesttype")))
			{
				this.requestType = input.MH("requesttype");
			}
			if (pO.YF(postData) && !pO.YF(input.MH("postdata")))
			{
				postData = input.MH("postdata");
			}
			if (pO.YF(baseUrl) && !pO.YF(input.MH("baseurl")))
			{
				baseUrl = input.MH("baseurl");
			}
			if (pO.YF(qW) && !pO.YF(input.MH("url")))
			{
				qW = input.MH("url");
			}
			// The flag is read only while it is false, so once it becomes true it stays true.
			if (!useTransformSink && !pO.YF(input.MH("usetransformsink")))
			{
				useTransformSink = pO.QH(input.MH("usetransformsink"), false);
			}
			if (repeatElementXPaths.oc() == 0)
			{
				for (int index = 0; index < input.My("repeatelementxpath"); index++)
				{
					repeatElementXPaths.Add(input.ND("repeatelementxpath", index));
				}
			}
			if (subRepeatElements.oc() == 0)
			{
				for (int index = 0; index < input.My("subrepeatelement"); index++)
				{
					subRepeatElements.Add(input.ND("subrepeatelement", index));
				}
			}
			if (elementPaths.w() == 0)
			{
				// The number of element names drives the loop. Each element path is the key, with
				// the name at the same index as its value. Two names with two paths give two
				// entries.
				for (int index = 0; index < input.My("elementname"); index++)
				{
					elementPaths.HJ(input.ND("elementpath", index), input.ND("elementname", index));
				}
			}
			if (aggregatePaths.w() == 0)
			{
				for (int index = 0; index < input.My("aggregatepath"); index++)
				{
					aggregatePaths.HJ(input.ND("aggregatepath", index), input.ND("aggregatename", index));
				}
			}
			if (delimitedPaths.w() == 0)
			{
				// The delimited table is keyed by name with the path as the value, the reverse of
				// the aggregate table.
				for (int index = 0; index < input.My("delimitedpath"); index++)
				{
					delimitedPaths.HJ(input.ND("delimitedname", index), input.ND("delimitedpath", index));
				}
			}
		}
	}
}
