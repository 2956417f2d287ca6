/*
 * Collects per-message values for an envelope: source and target names, message id, a response
 * reference and a list of header entries addressed by index. Attachment, text part, service
 * header, attribute, count and flag calls are passed to the owner when it implements IEnvelopeSink
 * and are dropped otherwise. ResolveHeaders handles TransferredHeaders and Response requests
 * itself and hands the rest to the base class. Finish calls ResetState so the next message starts
 * from empty fields.
 */
namespace ConnectionProperties {
		internal sealed class ServiceMessageHandler : FeedWriterBase {

			/// <summary>
			/// Null unless the owner implements IEnvelopeSink. Every forwarding method checks it
			/// and does nothing when it is null.
			/// </summary>
			private IEnvelopeSink envelopeSink = null;
			private NodeList pendingItems = new NodeList();
			private string sourceName = null;
			private string targetName = null;
			private string messageId = null;
			private NodeList entries = new NodeList();
			/// <summary>
			/// -1 means no entry is selected. The entry setters ignore any index outside 0 to
			/// entries.Count - 1.
			/// </summary>
			private int entryIndex = -1;
			private string responseRef = null;
			private CertificateEntry certificate = null;
			private string response = null;
			private EnvelopeWriter envelopeWriter = null;

			public ServiceMessageHandler( object owner, object settings ) : base(owner, settings) {
				// Created once, with no owner and the shared settings object. ResetState does not
				// replace it.
				envelopeWriter = new EnvelopeWriter(null, settings);
				envelopeWriter.p(3);
				envelopeWriter.DT(true);
				if (owner is IEnvelopeSink) {
					envelopeSink = (IEnvelopeSink)owner;
				}
			}

			public void SetSourceName( string s ) {
				sourceName = s;
			}
			public void SetTargetName( string s ) {
				targetName = s;
			}
			public void SetMessageId( string s ) {
				messageId = s;
			}
			/// <summary>
			/// Sets the entry list to i items; added items are new empty entries.
			/// </summary>
			public void AddEntry( int i ) {
				while (entries.Count < i) {
					entries.Add(new HeaderEntry());
				}
				// Entries below i keep their values; only those at i and above are dropped.
				entries.Truncate(i);
			}
			public void SetEntryIndex( int i ) {
				entryIndex = i;
			}
			public void SetEntryLabel( string s ) {
				if (entryIndex < entries.Count && entryIndex >= 0) {
					((HeaderEntry)entries[entryIndex]).SetLabel(s);
				}
			}
			public void SetEntryText( string s ) {
				if (entryIndex < entries.Count && entryIndex >= 0) {
					((HeaderEntry)entries[entryIndex]).SetText(s);
				}
			}
			public void SetEntryValue( string s ) {
				if (entryIndex < entries.Count && entryIndex >= 0) {
					((HeaderEntry)entries[entryIndex]).SetValue(s);
				}
			}
			public void SetResponseRef( string s ) {
				responseRef = s;
			}

			public override void Finish() {
				ResetState();
			}

			/// <summary>
			/// A Response request takes two calls. One that fails the l() check stores request.i()
			/// and returns an empty string, and a later one that passes returns the stored value,
			/// which is null before any store or after ResetState.
			/// </summary>
			protected internal override string ResolveHeaders( ChannelRequest request ) {
				string result;
				if (request.u("TransferredHeaders") && request.l()) {
					result = YQ();
				}
				else if (request.u("Response")) {
					if (request.l()) {
						return response;
					}
					response = request.i();
					result = "";
				}
				else {
					result = base.ResolveHeaders(request);
				}
				return result;
			}

			public void SendAttachment( string name, string mime, byte[] data ) {
				if (envelopeSink != null) {
					envelopeSink.KY(name, mime, data);
				}
			}
			public void SendServiceHeader( string a, string b, string c, string d, string e, string f ) {
				if (envelopeSink != null) {
					envelopeSink.YL(a, b, c, d, e, f);
				}
			}
			public void SendTextPart( string name, string mime, string text ) {
				if (envelopeSink != null) {
					envelopeSink.Kx(name, mime, text);
				}
			}
			public override void WriteAttribute( int i, string name, string value ) {
				if (envelopeSink != null) {
					envelopeSink.KJ(i, name, value);
				}
			}
			public override void WriteCount( int i, string name ) {
				if (envelopeSink != null) {
					envelopeSink.gq(i, name);
				}
			}
			public override void WriteFlags( string name, bool[] flags ) {
				if (envelopeSink != null) {
					envelopeSink.gM(name, flags);
				}
			}

			/// <summary>
			/// Base state is reset first, then the per-message fields. pendingItems and entries get
			/// new lists, while envelopeSink and envelopeWriter are kept so the handler can serve
			/// further messages.
			/// </summary>
			protected internal override void ResetState() {
				base.ResetState();
				sourceName = null;
				targetName = null;
				pendingItems = new NodeList();
				messageId = null;
				entries = new NodeList();
				entryIndex = -1;
				responseRef = null;
				certificate = null;
				response = null;
			}

			/// <summary>
			/// One header entry whose label, text and value start as empty strings.
			/// </summary>
			private sealed class HeaderEntry {
				private string label = null;
				private string text = null;
				private string value = null;
				private NodeList children = new NodeList();

				public HeaderEntry() {
					label = "";
					text = "";
					value = "";
				}
				public void SetText( string s ) {
					text = s;
				}
				public void SetLabel( string s ) {
					label = s;
				}
				public void SetValue( string s ) {
					value = s;
				}
			}
		}
}
