/*
 * Builds an Atom feed: a FeedHolder root, an EntryList bound to its feed element, and two
 * XmlDocumentReader instances set to the Atom namespace. It also forwards parse events to an
 * optional IAtomEventSink. The sink is kept only when the sink argument implements that interface,
 * and each event override checks it for null before forwarding. Reset rebuilds all of this state,
 * so it can be called again to start a new feed.
 */
namespace NetSuiteConnector {
    internal sealed class AtomFeedWriter: SenderBase {
		private ObjectList items = new ObjectList();

		private FeedHolder feed = new FeedHolder();

		private EntryList entries = null;

		private AtomEntry currentEntry = new AtomEntry();

		private byte[] buffer = Buffers.D;

		protected internal XmlDocumentReader PrimaryWriter = null;

		protected internal XmlDocumentReader SecondaryWriter = null;

        private string language = "";

        private string namespaceUri = "";

        private string encoding = "";

        private string baseUri = "";

		private int maxEntries = -1;

		private IAtomEventSink eventSink = null;

		/// <summary>
		/// The readers must exist before Reset, which configures them. An EdiException thrown by
		/// Reset is swallowed, so construction still succeeds.
		/// </summary>
		public AtomFeedWriter(object sink, object context): base(sink, context) {
			bool isSink = sink is IAtomEventSink;

			if (isSink) {
				eventSink = (IAtomEventSink)sink;
			}

			Ho(0);
			PrimaryWriter = new XmlDocumentReader(this, context);
			SecondaryWriter = new XmlDocumentReader(this, context);

			d.C("UTF-8");

			try {
				this.Reset();
			} catch(EdiException) {
			}
		}

        public override void DisposeWriters(bool disposing) {
            bool hasWriter = PrimaryWriter != null;

            if (hasWriter) {
                PrimaryWriter.Dispose();
            }

            hasWriter = PrimaryWriter != null;

            if (hasWriter) {
                SecondaryWriter.Dispose();
            }

			base.DisposeWriters(disposing);
		}

        /// <summary>
        /// A fresh FeedHolder and an EntryList on its feed element mean that entries added later
        /// become children of that element. Both readers are cleared and given the Atom namespace
        /// URI, without a trailing slash.
        /// </summary>
        public override void Reset() {
			feed = new FeedHolder();
			entries = new EntryList(feed.GetFeedElement());
			currentEntry = new AtomEntry();
			buffer = Buffers.D;
			items.Clear();
			PrimaryWriter.kWP();
			PrimaryWriter.dm(true);
			SecondaryWriter.kWP();
			SecondaryWriter.dm(true);
			PrimaryWriter.Id("http://www.w3.org/2005/Atom");
			SecondaryWriter.Id("http://www.w3.org/2005/Atom");
		}

		public override void SetBaseUri(string uri) {
			baseUri = uri;
        }

		public override string GetBaseUri() {
			string result = this.baseUri;
			return result;
		}

		public override void SetEncoding(string name) {
			this.encoding = EdiText.C(name);
		}

		public override string GetEncoding() {
			string result = this.encoding;
			return result;
		}

		public void SetNamespace(string uri) {
			namespaceUri = uri;
        }

        public void SetLanguage(string value) {
            this.language = value;
		}

		/// <summary>
		///Reads or sets the max number of requested atom entries.
		///</summary>
		protected internal override string ResolveAttribute(SyncSource settings) {
			bool isMaxEntries = settings.d("MaxEntries");

			if (isMaxEntries) {
				bool isRead = settings.J();

				if (isRead) {
					return maxEntries + "";
				} else {
					maxEntries = settings.b();
				}
			} else {
				return base.ResolveAttribute(settings);
			}

			return "";
		}

		public override void OnElementStart(int index, string name) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.tR(index, name);
			}
		}

		public override void OnAttributeStart(string name, int index, string value, string type) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.mI(name, index, value);
			}
		}

		/// <summary>
		/// Unlike the other events, this one runs the base handler before forwarding.
		/// </summary>
		public override void OnElementName(int index, string name) {
			base.OnElementName(index, name);
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.tq(index, name);
			}
		}

		public override void OnElementEnd(int index) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.kkc(index);
			}
		}

		public override void OnBinaryValue(int index, long offset, byte[] data) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.LB(index, offset, E[index].p(offset), data);
			}
		}

		public override void OnLevelEnd(int level) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.kkq(level);
			}
        }

		public override void OnTextValue(int index, string text) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.tc(index, text);
			}
        }

		public override void OnNamespaceDeclared(string prefix, string uri) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.tg(prefix, uri);
			}
        }

		public override void OnBooleanList(string name, bool[] values) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.tt(name, values);
			}
        }

		public override void OnLinkDeclared(string rel, string href, string type, string title, string hreflang, bool inline) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.F(rel, href, type, title, hreflang, inline);
			}
        }

		public override void OnNumberValue(string name, int index, string value) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.mB(name, index, value);
			}
        }

		public override void OnDateValue(int index, string name, string value) {
			bool hasSink = eventSink != null;

			if (hasSink) {
				eventSink.mX(index, name, value);
			}
		}

        private static byte[] Utf8Bom = {239, 187, 191};
		private static string XmlnsPrefix = "xmlns";
	}
}
