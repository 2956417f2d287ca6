/*
 * Decodes and encodes a frame made of four parts, always in the order header, body, trailer,
 * footer. Serialize writes each part into one inner BerStream, sets its state length from Channel
 * and appends the result to the outer stream as a single segment. ReadChunk passes the buffer and
 * current offset from part to part and returns early while any part reports it is not yet
 * complete.
 */
using System;
using System.Security.AccessControl;
using System.Text.RegularExpressions;

namespace Ciphers {
	internal  sealed class ChainDecoder : FrameReader {

		internal  LookupTable HeaderReader = new LookupTable();
		internal  FileTimeStream BodyReader = new FileTimeStream();
		internal  StreamDecoder TrailerReader = new StreamDecoder();
		internal  CertificateStoreWriter FooterReader = new CertificateStoreWriter();
		public  ChainDecoder() {			Channel = 48;			FooterReader.Channel = 160;
		}
		public override void Serialize(BerStream b) {
			BerStream c = new BerStream();
			HeaderReader.Serialize(c);
			BodyReader.Serialize(c);
			TrailerReader.Serialize(c);
			FooterReader.Serialize(c);
			c.SetStateLength(Channel);
			b.WriteSegment(c.EncodeToSegment());
		}
		/// <summary>
		/// Each ReadFrame returns the advanced offset. Only after all four parts are complete are
		/// the remaining bytes handed to SkipBytes.
		/// </summary>
		protected internal override int ReadChunk(byte[] b, int c) {
			c = HeaderReader.ReadFrame(b, c);
			if (!HeaderReader.Completed) {
				return c;
			}
			c = BodyReader.ReadFrame(b, c);
			if (!((FrameReader)BodyReader).Completed) {
				return c;
			}
			c = TrailerReader.ReadFrame(b, c);
			if (!((FrameReader)TrailerReader).Completed) {
				return c;
			}
			c = FooterReader.ReadFrame(b, c);
			if (!FooterReader.Completed) {
				return c;
			}
			return SkipBytes(b, c);
		}
		[System.Security.SecuritySafeCritical]
		static ChainDecoder() {
			ResourceProvider.RegisterResourceResolver();
		}
		[System.Security.SecuritySafeCritical]
		internal static System.Security.AccessControl.AuthorizationRuleCollection FetchAccessRules<T0, T1>(T1 b, bool c, bool e, T0 h, char i, int p) where T0 : System.Type  where T1 : System.Security.AccessControl.CommonObjectSecurity {
			// Forwards to CommonObjectSecurity.GetAccessRules: c includes explicit rules, e
			// includes inherited rules, h is the identity type.
			return b.GetAccessRules(c, e, h);
		}
		[System.Security.SecuritySafeCritical]
		internal static System.Text.RegularExpressions.CaptureCollection GetCaptures<T0>(T0 b, char c, char e) where T0 : System.Text.RegularExpressions.Group {
			return b.Captures;
		}
		internal  sealed class Cursor {			internal  long Offset;
		}}}
