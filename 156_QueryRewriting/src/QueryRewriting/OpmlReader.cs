using System;

namespace QueryRewriting
{
	/// <summary>
	/// Reads OPML documents and reports head properties and outline items to a handler.
	/// </summary>
	internal sealed class OpmlReader : ClientBase
	{
		private DavXmlReader parser = null;

		private ITextTransformer handler = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpmlReader"/> class.
		/// </summary>
		/// <param name="param">The param parameter.</param>
		/// <param name="container1">The container1 parameter.</param>
		public OpmlReader(object param, object container1) : base(container1)
		{
			// A param that is not an ITextTransformer leaves the handler null, and parsed items
			// are then dropped without error.
			bool flag = (param is ITextTransformer);

			if (flag)
			{
				this.handler = (ITextTransformer)param;
			}

			parser = new DavXmlReader(null, container1);
		}

		/// <summary>
		/// Disposes all the resource using by the object.
		/// </summary>
		/// <param name="disposing">The disposing parameter.</param>
		public override void DisposeResources(bool disposing)
		{
			// The parser is disposed before the base class releases its own resources.
			if (parser != null)
			{
				parser.Dispose();
			}

			base.DisposeResources(disposing);
		}

		/// <summary>
		/// Loads from the specified file.
		/// </summary>
		/// <param name="file">The file parameter.</param>
		public void Load(string file)
		{
			InitializeParser();
			parser.qm(true);
			parser.Tb(file);
			this.ParseDocument();
		}

		/// <summary>
		/// Gets the value of the specified element.
		/// </summary>
		/// <param name="name">The name parameter.</param>
		/// <returns>The element value.</returns>
		public string ReadElement(string name)
		{
			string val = parser.Tm(name);
			return val;
		}

		/// <summary>
		/// Resets the parser.
		/// </summary>
		public void ResetCursor()
		{
			InitializeParser();
		}

		private void InitializeParser()
		{
			parser.dnv();
			parser.qm(true);
			parser.TZ(true);
		}

		private void ParseDocument()
		{
			// Navigation starts from the document root each time, so the root element must be
			// opml.
			parser.qR("/");

			if (this.IsElement("opml") == false)
			{
				throw new PgpException(800, "Missing OPML root element.");
			}

			if (parser.qh("head"))
			{
				parser.qR("head");

				// Each direct child of head is passed on as a name and text pair.
				ObjectList2 subSec = parser.YI();

				for (int i = 0; i < subSec.Count; i++)
				{
					XmlElement sec = (XmlElement)subSec[i];
					OnHeadProperty(sec.G(), sec.Cb());
				}

				parser.qR("..");
			}

			if (parser.qh("body"))
			{
				parser.qR("body");

				// Child selectors are 1-based; each step down into a child is followed by ".." to
				// return to the parent.
				for (int i = 1; i <= this.parser.YI().Count; i++)
				{
					parser.qR("[" + i + "]");

					if (this.IsElement("outline"))
					{
						ParseOutline(0);
					}

					parser.qR("..");
				}

				parser.qR("..");
			}
		}

		private void ParseOutline(int level)
		{
			HeaderWriter others = new HeaderWriter();

			string text = "";
			string type = "";
			string title = "";
			string url1 = "";
			string url2 = "";
			string url3 = "";
			string created = "";
			string description = "";

			// Known attributes fill their own fields; any other attribute name is added to a
			// comma-separated list, e.g. "a,b".
			for (int i = 0; i < this.parser.hyf.Count; i++)
			{
				XmlAttribute attr = (XmlAttribute)this.parser.hyf[i];

				if (attr.S().Equals("text"))
				{
					text = attr.Y();
					continue;
				}

				if (attr.S().Equals("type"))
				{
					type = attr.Y();
					continue;
				}

				if (attr.S().Equals("title"))
				{
					title = attr.Y();
					continue;
				}

				if (attr.S().Equals("url"))
				{
					url1 = attr.Y();
					continue;
				}

				if (attr.S().Equals("xmlUrl"))
				{
					url2 = attr.Y();
					continue;
				}

				if (attr.S().Equals("htmlUrl"))
				{
					url3 = attr.Y();
					continue;
				}

				if (attr.S().Equals("created"))
				{
					created = attr.Y();
					continue;
				}

				if (attr.S().Equals("description"))
				{
					description = attr.Y();
					continue;
				}

				if (others.R() > 0)
				{
					others.dCL(",");
				}

				others.dCL(attr.S());
			}

			// A parent is reported before its children, and children get level + 1, so output is
			// depth-first in document order.
			OnOutlineItem(level, text, type, title, url1, url2, url3, created, description, others.W());

			for (int j = 1; j <= parser.YI().Count; j++)
			{
				parser.qR("[" + j + "]");

				if (this.IsElement("outline"))
				{
					ParseOutline(level + 1);
				}

				parser.qR("..");
			}
		}

		private bool IsElement(string name)
		{
			bool val = parser.Yz().Equals(name);
			return val;
		}

		// Called for each property in the head section.
		protected internal void OnHeadProperty(string name, string value)
		{
			if (this.handler != null)
			{
				this.handler.TransformTextPair(name, value);
			}
		}

		// Called for each outline element.
		protected internal void OnOutlineItem(int level, string text, string type, string title, string url1, string url2, string url3, string created, string description, string others)
		{
			if (this.handler != null)
			{
				this.handler.TransformTextRecord(level, text, type, title, url1, url2, url3, created, description, others);
			}
		}
	}
}
