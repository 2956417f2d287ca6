/*
 * Forwards each text operation to the handler held in state.Target and does nothing when no target
 * is set, so callers need not check for one. The static constructor runs once before the type is
 * first used. It registers the resource resolver, then sets the static flags and builds the shared
 * connection pattern. ReadInto is the one forwarder that moves data back from the target into the
 * caller's buffer.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using nsoftware.Sys.Internal.Public;
using Codec;
using MelmeTro.core.j2cs;

namespace Codec {
	internal sealed partial class ConfigSettingReader : SettingHandler {

		/// <summary>
		/// Registering the resolver comes first, before the decoded pattern text is built.
		/// </summary>
		static ConfigSettingReader() {
			PacketCodec.RegisterResourceResolver();
			initialized = true;
			disabled = false;
			connection = new RegexPattern(ErrorFormatter.Decode(2, 1143080572, null, 4));
		}

		public void WriteText(string b) {
			if (this.state.Target != null) {
				this.state.Target.WriteText(b);
			}
		}

		public void WritePair(string b, string c) {
			if (this.state.Target != null) {
				this.state.Target.WritePair(b, c);
			}
		}

		public void WriteEncoded(string b) {
			if (this.state.Target != null) {
				this.state.Target.WriteEncoded(b);
			}
		}

		public void RemoveText(string b) {
			if (this.state.Target != null) {
				this.state.Target.RemoveText(b);
			}
		}

		/// <summary>
		/// The buffer's text goes to the target in a one-element array so the target can replace
		/// it. The buffer is then cleared and refilled with whatever the array holds. With no
		/// target, the buffer is left untouched.
		/// </summary>
		public void ReadInto(string b, ByteBuffer c) {
			if (this.state.Target != null) {
				string[] strArray = new string[] { DecodeException.GetText(c, 'ͱ', '̭') };
				this.state.Target.ReadInto(b, strArray);
				c.SetLength(0);
				c.Append(strArray[0]);
			}
		}

		public void WriteWithOptions(string b, string c, string e, bool h) {
			if (this.state.Target != null) {
				this.state.Target.WriteWithOptions(b, c, e, h);
			}
		}

		public void AppendWithOptions(string b, string c, string e, bool h) {
			if (this.state.Target != null) {
				this.state.Target.AppendWithOptions(b, c, e, h);
			}
		}

		public void ReadText(string b) {
			if (this.state.Target != null) {
				this.state.Target.ReadText(b);
			}
		}

		public void ClearText(string b) {
			if (this.state.Target != null) {
				this.state.Target.ClearText(b);
			}
		}

		public void ReplaceText(string b, string c) {
			if (this.state.Target != null) {
				this.state.Target.ReplaceText(b, c);
			}
		}

		public void ReadLine(string b) {
			if (this.state.Target != null) {
				this.state.Target.ReadLine(b);
			}
		}

		/// <summary>
		/// Unlike the other forwarders, this overrides a member of SettingHandler.
		/// </summary>
		public override void WriteAt(int b, string c) {
			if (this.state.Target != null) {
				this.state.Target.WriteAt(b, c);
			}
		}

	}

}
