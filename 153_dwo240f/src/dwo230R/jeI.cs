/*
 * Request settings extending jO: request type, base URL, post data, the transform-sink flag, the
 * output format, and the path-to-name maps and path lists. jFp.Y reads them as follows: M gives
 * elements, C aggregates, J delimited, b repeat paths and v sub-repeat elements. L fills them from
 * an item's attributes without overwriting anything already set.
 */
using cwh230R;
using MelmeTro;
namespace dwo230R
{
	internal class jeI : jO
	{
		public jeI()
		{
		}

		private string requestType = "";
		private string baseUrl = "";
		private string postData = "";
		private bool useTransformSink = false;
		private Nmy<string, string> elements = new Nmy<string, string>();
		private Nmy<string, string> aggregates = new Nmy<string, string>();
		private Nmy<string, string> delimited = new Nmy<string, string>();
		private BmU<string> subRepeatElements = new BmU<string>();
		private BmU<string> repeatElementXPaths = new BmU<string>();
		/// <summary>
		/// Stays Raw until Y sets another format.
		/// </summary>
		protected internal jem I = jem.Raw;

		public string U()
		{
			string value = requestType;
			return value;
		}

		public Nmy<string, string> M()
		{
			Nmy<string, string> value = elements;
			return value;
		}

		public Nmy<string, string> C()
		{
			Nmy<string, string> value = aggregates;
			return value;
		}

		public Nmy<string, string> J()
		{
			Nmy<string, string> value = delimited;
			return value;
		}

		public BmU<string> v()
		{
			BmU<string> value = subRepeatElements;
			return value;
		}

		public BmU<string> b()
		{
			BmU<string> value = repeatElementXPaths;
			return value;
		}

		public string Q()
		{
			string value = postData;
			return value;
		}

		public bool W()
		{
			bool value = useTransformSink;
			return value;
		}

		public jem R()
		{
			jem value = I;
			return value;
		}

		public void Y(jem format)
		{
			I = format;
		}

		/// <summary>
		/// Each string is taken from the item only when the stored value is still empty and the
		/// attribute is non-empty, so the first item to supply a value wins. For example, a stored
		/// requesttype of 'GET' is kept even if a later item says 'POST'.
		/// </summary>
		public void L(MelmeTro.RSBItem item)
		{
			bool skip = !KK.aG(requestType) || KK.aG(item.GetAttr("requesttype"));
			if (!skip)
			{
				requestType = item.GetAttr("requesttype");
			}

			skip = !KK.aG(postData) || KK.aG(item.GetAttr("postdata"));
			if (!skip)
			{
				postData = item.GetAttr("postdata");
			}

			skip = !KK.aG(baseUrl) || KK.aG(item.GetAttr("baseurl"));
			if (!skip)
			{
				baseUrl = item.GetAttr("baseurl");
			}

			skip = !KK.aG(wC) || KK.aG(item.GetAttr("url"));
			if (!skip)
			{
				wC = item.GetAttr("url");
			}

			// This never changes the flag once it is true; later items are not consulted after
			// that.
			skip = useTransformSink || KK.aG(item.GetAttr("usetransformsink"));
			if (!skip)
			{
				useTransformSink = KK.Rk(item.GetAttr("usetransformsink"), false);
			}

			// Each list and map is filled only while it is empty, so entries from different items
			// are never merged.
			skip = !(repeatElementXPaths.hK() == 0);
			if (!skip)
			{
				for (int index = 0; index < item.GetAttrCount("repeatelementxpath"); index++)
				{
					repeatElementXPaths.Add(item.GetAttr("repeatelementxpath", index));
				}
			}

			skip = !(subRepeatElements.hK() == 0);
			if (!skip)
			{
				for (int index = 0; index < item.GetAttrCount("subrepeatelement"); index++)
				{
					subRepeatElements.Add(item.GetAttr("subrepeatelement", index));
				}
			}

			skip = !(this.elements.J() == 0);
			if (!skip)
			{
				// Element pairs are counted by 'elementname', whereas the aggregate and delimited
				// loops below count by their path attribute.
				for (int index = 0; index < item.GetAttrCount("elementname"); index++)
				{
					this.elements.rB(item.GetAttr("elementpath", index), item.GetAttr("elementname", index));
				}
			}

			skip = !(aggregates.J() == 0);
			if (!skip)
			{
				for (int index = 0; index < item.GetAttrCount("aggregatepath"); index++)
				{
					aggregates.rB(item.GetAttr("aggregatepath", index), item.GetAttr("aggregatename", index));
				}
			}

			skip = !(delimited.J() == 0);
			if (!skip)
			{
				// Like the element and aggregate maps, the delimited map is keyed by path.
				for (int index = 0; index < item.GetAttrCount("delimitedpath"); index++)
				{
					delimited.rB(item.GetAttr("delimitedpath", index), item.GetAttr("delimitedname", index));
				}
			}
		}
	}

}
