/*
 * Collects request settings from items: w copies request type, post data, base URL, url, a
 * transform-sink flag, two repeat element lists and three path-to-name maps from item attributes,
 * and the getters return them. Each guard lets an attribute fill a setting only while the setting
 * still passes the LA.Gh test or its Lq or o is 0, so once taken from one item, later items leave
 * it alone.
 */
using MelmeTro;

namespace dwo240f
{
    internal class JYY : VJ
    {
        private string requestType = "";
        private string baseUrl = "";
        private string postData = "";
        private bool useTransformSink = false;
        private DPL<string, string> elementNames = new DPL<string, string>();
        private DPL<string, string> aggregateNames = new DPL<string, string>();
        private DPL<string, string> delimitedPaths = new DPL<string, string>();
        private gEA<string> subRepeatElements = new gEA<string>();
        private gEA<string> repeatElementXPaths = new gEA<string>();
        /// <summary>
        /// Starts as JYX.dJB and is replaced through n(JYX).
        /// </summary>
        protected internal dwo240f.JYX din = dwo240f.JYX.dJB;
        private string reserved = "";
        private DPL<string, string> reservedMap = new DPL<string, string>();

        public JYY()
        {
        }

        public string o()
        {
            string value = requestType;
            return value;
        }

        public DPL<string, string> p()
        {
            DPL<string, string> value = elementNames;
            return value;
        }

        public DPL<string, string> n()
        {
            DPL<string, string> value = aggregateNames;
            return value;
        }

        public DPL<string, string> H()
        {
            DPL<string, string> value = delimitedPaths;
            return value;
        }

        public gEA<string> l()
        {
            gEA<string> value = subRepeatElements;
            return value;
        }

        public gEA<string> t()
        {
            gEA<string> value = repeatElementXPaths;
            return value;
        }

        public string j()
        {
            string value = postData;
            return value;
        }

        public bool y()
        {
            bool value = useTransformSink;
            return value;
        }

        public dwo240f.JYX d()
        {
            dwo240f.JYX value = din;
            return value;
        }

        public void n(dwo240f.JYX f)
        {
            din = f;
        }

        public void w(MelmeTro.RSBItem item)
        {
            int i;
            if (dwo240f.LA.Gh(requestType) && !dwo240f.LA.Gh(item.GetAttr("requesttype")))
            {
                requestType = item.GetAttr("requesttype");
            }
            if (dwo240f.LA.Gh(postData) && !dwo240f.LA.Gh(item.GetAttr("postdata")))
            {
                postData = item.GetAttr("postdata");
            }
            if (dwo240f.LA.Gh(baseUrl) && !dwo240f.LA.Gh(item.GetAttr("baseurl")))
            {
                baseUrl = item.GetAttr("baseurl");
            }
            // LM comes from VJ and follows the same fill-once rule, taken from the url attribute.
            if (dwo240f.LA.Gh(this.LM) && !dwo240f.LA.Gh(item.GetAttr("url")))
            {
                this.LM = item.GetAttr("url");
            }
            // Read only while the flag is false: a later item can still turn false into true, but
            // once true it stays true.
            if (!useTransformSink && !dwo240f.LA.Gh(item.GetAttr("usetransformsink")))
            {
                useTransformSink = dwo240f.LA.LS(item.GetAttr("usetransformsink"), false);
            }
            if ((repeatElementXPaths.Lq() == (0)))
            {
                // Copies all values of the multi-valued repeatelementxpath attribute in index
                // order.
                for (i = (0); (i < item.GetAttrCount("repeatelementxpath")); i++)
                {
                    repeatElementXPaths.Add(item.GetAttr("repeatelementxpath", i));
                }
            }
            if ((subRepeatElements.Lq() == (0)))
            {
                for (i = (0); (i < item.GetAttrCount("subrepeatelement")); i++)
                {
                    subRepeatElements.Add(item.GetAttr("subrepeatelement", i));
                }
            }
            if ((elementNames.o() == (0)))
            {
                // The loop count comes from elementname, while the key is read at the same index
                // from elementpath, so pairs line up by index, e.g. elementpath[1] maps to
                // elementname[1].
                for (i = (0); (i < item.GetAttrCount("elementname")); i++)
                {
                    elementNames.e(item.GetAttr("elementpath", i), item.GetAttr("elementname", i));
                }
            }
            if ((aggregateNames.o() == (0)))
            {
                // Here the count comes from aggregatepath, the key side, and aggregatename
                // supplies the value at the same index.
                for (i = (0); (i < item.GetAttrCount("aggregatepath")); i++)
                {
                    aggregateNames.e(item.GetAttr("aggregatepath", i), item.GetAttr("aggregatename", i));
                }
            }
            if ((delimitedPaths.o() == (0)))
            {
                for (i = (0); (i < item.GetAttrCount("delimitedpath")); i++)
                {
                    // Keyed by path and mapped to name, like the element-name map.
                    delimitedPaths.e(item.GetAttr("delimitedpath", i), item.GetAttr("delimitedname", i));
                }
            }
        }
    }
}
