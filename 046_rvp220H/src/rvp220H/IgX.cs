/*
 * Holds the settings of a REST operation, which S fills from an item's attributes. Each setting is
 * filled only while it is still empty, so the first item that supplies a value wins and later
 * calls cannot overwrite it. Repeating attributes are read by index into lists and maps. The
 * accessors return the internal collections themselves, so callers share and can change them.
 */
namespace rvp220H
{
	/// <summary> Settings of a REST operation. </summary>
	internal class IgX : Sbv
	{
	/// <summary> Request source for processing. </summary>
	private string requestSource = "";
	/// <summary> Base path for relative paths. </summary>
	private string baseUrl = "";

	/// <summary> EntityBody for POST, PUT. </summary>
	private string postData = "";

	private bool useTransformSink = false;

	/// <summary>
	/// Maps an element path to an element name.
	/// </summary>
	private Cdl<string, string> elements = new Cdl<string, string>();
	private Cdl<string, string> aggregates = new Cdl<string, string>();
	/// <summary>
	/// Maps a name to a path, the reverse of elements and aggregates.
	/// </summary>
	private Cdl<string, string> delimited = new Cdl<string, string>();
	private eKe<string> subRepeatElements = new eKe<string>();
	private eKe<string> repeatElementXPaths = new eKe<string>();
	protected internal Iga gfm = Iga.Default;
	private string reserved = "";

	private Cdl<string, string> formedUrls = new Cdl<string, string>();

	public IgX()
	{
	}

	/// <summary> Request source for processing. </summary>
	public string T()
	{
		return requestSource;
	}

	public Cdl<string, string> W()
	{
		return elements;
	}

	public Cdl<string, string> r()
	{
		return this.aggregates;
	}

	public Cdl<string, string> y()
	{
		return delimited;
	}

	public eKe<string> K()
	{
		return subRepeatElements;
	}

	public eKe<string> I()
	{
		return repeatElementXPaths;
	}

	/// <summary> EntityBody for POST, PUT. </summary>
	public string m()
	{
		return postData;
	}

	public bool u()
	{
		return useTransformSink;
	}

	public Iga P()
	{
		return gfm;
	}

	public void P(Iga type)
	{
		gfm = type;
	}

	public void S(IlW item)
	{
		if (ShP.wL(requestSource) && !ShP.wL(item.jE("requesttype")))
		{
			requestSource = item.jE("requesttype");
		}
		if (ShP.wL(postData) && !ShP.wL(item.jE("postdata")))
		{
			postData = item.jE("postdata");
		}
		if (ShP.wL(baseUrl) && !ShP.wL(item.jE("baseurl")))
		{
			baseUrl = item.jE("baseurl");
		}
		// lJ is inherited from Sbv and is filled from "url" under the same empty-only rule.
		if (ShP.wL(lJ) && !ShP.wL(item.jE("url")))
		{
			lJ = item.jE("url");
		}
		if (!useTransformSink && !ShP.wL(item.jE("usetransformsink")))
		{
			// Once this becomes true it stays true, while a false value can still be replaced by a
			// later item.
			useTransformSink = ShP.yO(item.jE("usetransformsink"), false);
		}
		if (repeatElementXPaths.Gs() == 0)
		{
			for (int index = 0; index < item.jQ("repeatelementxpath"); index++)
			{
				repeatElementXPaths.Add(item.cw("repeatelementxpath", index));
			}
		}
		if (subRepeatElements.Gs() == 0)
		{
			for (int index = 0; index < item.jQ("subrepeatelement"); index++)
			{
				subRepeatElements.Add(item.cw("subrepeatelement", index));
			}
		}
		if (elements.r() == 0)
		{
			// The loop runs over the count of "elementname" and reads "elementpath" at the same
			// index, so paths and names are paired by position. For example, names ["id","title"]
			// with paths ["/a/id","/a/t"] give {"/a/id":"id","/a/t":"title"}.
			for (int index = 0; index < item.jQ("elementname"); index++)
			{
				elements.pZ(item.cw("elementpath", index), item.cw("elementname", index));
			}
		}
		if (this.aggregates.r() == 0)
		{
			// The count here comes from "aggregatepath", and each path is paired with the
			// "aggregatename" at the same index.
			for (int index = 0; index < item.jQ("aggregatepath"); index++)
			{
				this.aggregates.pZ(item.cw("aggregatepath", index), item.cw("aggregatename", index));
			}
		}
		if (delimited.r() == 0)
		{
			// The key is the name and the value the path, the opposite of the two maps above.
			for (int index = 0; index < item.jQ("delimitedpath"); index++)
			{
				delimited.pZ(item.cw("delimitedname", index), item.cw("delimitedpath", index));
			}
		}
	}
	}
}
