/*
 * Lists the entries that match a jsonpath and reports the jsonpath, name and type of each one.
 * With a handle, it searches that registered reader directly. Without one, it reuses the object
 * cached in op under "_json" when that object's mpd check accepts the uri or text. Otherwise it
 * registers a temporary reader from the uri or text and releases it in the outer finally block.
 */
using System;
using Microsoft.VisualBasic;
using ProviderMetadata;

namespace ProviderMetadata
{
	internal class DomSearchOperation : ActionBase
	{

		public string GetDescription()
		{
			string description = "";
			return description;
		}

		public void Execute(ActionContext op)
		{
			string sHandle = op.uO("handle");
			string jsonpath = op.uO("jsonpath");
            IndexedList<FileEntry> elements;
			if (StringUtil.Jf(jsonpath))
			{
				throw new ConnectorException("DOMSearch", "JSONPath required by DOMSearch");
			}
			if (!StringUtil.Jf(sHandle))
			{
				elements = ReaderRegistry.GetEntries(ReaderRegistry.GetHandle(op, sHandle), jsonpath);
				for (int i = 0; i < elements.P(); i++)
				{
					FileEntry entry = elements.S(i);
					if (entry != null)
					{
						op.HF("jsonpath", entry.GetDisplayName());
						op.HF("name", entry.GetName());
						op.HF("type", entry.GetFolder());
						op.gH();
					}
				}
			}
			else
			{
				sHandle = null;
				object objCache = op.uF("_json");
				Wqh obj = (Wqh)objCache;
				string uri = op.uO("uri");
				string text = op.uO("text");
				if (!StringUtil.Jf(uri))
				{
					// A reader is registered only when nothing is cached or mpd rejects this uri.
					// A non-null sHandle later marks the reader for release.
					if (obj == null || !obj.mpd(uri))
					{
						sHandle = ReaderRegistry.RegisterReader(op, 1, uri);
						obj = (Wqh)(ReaderRegistry.GetHandle(op, sHandle));
					}
				}
				else if (!StringUtil.Jf(text))
				{
					if (obj == null || !obj.mpd(text))
					{
						sHandle = ReaderRegistry.RegisterReader(op, 2, text);
						obj = (Wqh)(ReaderRegistry.GetHandle(op, sHandle));
					}
				}
				else if (obj == null)
				{
					throw new ConnectorException("DOMSearch", "Unable to find Json object, make sure the file has been loaded.");
				}
				try
				{
					string jsonDataLocation = null;
                    // Only a reused cached object is searched relative to the location its rY
                    // reports. A newly registered reader is searched from the jsonpath alone.
                    if (sHandle == null)
                        jsonDataLocation = obj.rY();
					else
						jsonDataLocation = null;
					elements = ReaderRegistry.GetEntries((xyv)obj, CombinePaths(jsonDataLocation, jsonpath));
					// The searched object sits under "_json" while entries are reported, and the
					// earlier cache value is restored in finally even when reporting throws.
					op.Hb("_json", obj);
					try
					{
						for (int i = 0; i < elements.P(); i++)
						{
							FileEntry entry = elements.S(i);
							if (entry != null)
							{
								// obj.Hc receives each entry's path before its fields are set, and
								// receives the saved location again afterwards and in finally
								// whenever a location was captured.
								obj.Hc(entry.GetDisplayName());
								op.HF("jsonpath", entry.GetDisplayName());
								op.HF("name", entry.GetName());
								op.HF("type", entry.GetFolder());
								op.gH();
                                if (jsonDataLocation != null)
                                {
                                    obj.Hc(jsonDataLocation);
                                }
							}
						}
					}
					finally
					{
                        if (jsonDataLocation != null)
                        {
                            obj.Hc(jsonDataLocation);
                        }
						op.Hb("_json", objCache);
					}
				}
				finally
				{
					if (sHandle != null)
					{
						ReaderRegistry.ReleaseHandle(sHandle);
					}
				}
			}
		}

        /// <summary>
        /// A side flagged by StringUtil.Jf yields the other side, and a q starting with "/"
        /// replaces p. Otherwise exactly one slash joins them, e.g. ("/json/data", "items") and
        /// ("/json/data/", "items") both give "/json/data/items".
        /// </summary>
        private string CombinePaths(string p, string q)
        {
            string result;
            if (StringUtil.Jf(p))
            {
                result = q;
            }
            else if (StringUtil.Jf(q))
            {
                result = p;
            }
            else if (q.StartsWith("/"))
            {
                result = q;
            }
            else if (!p.EndsWith("/"))
            {
                result = p + "/" + q;
            }
            else
            {
                result = p + q;
            }
            return result;
        }
	}
}
