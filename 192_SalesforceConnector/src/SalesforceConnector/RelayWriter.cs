using System;

using System.Runtime;



namespace SalesforceConnector {
	/// <summary>
	/// Forwards each write call unchanged to G; only EndSegment and Reset do extra work.
	/// </summary>
	internal sealed class RelayWriter: RelayBase, IWriteTarget {
		public void SetBufferingEnabled(bool a) {
			G.SetBufferingEnabled(a);
		}

		public void SetCompressionEnabled(bool a) {
			G.SetCompressionEnabled(a);
		}

		/// <summary>
		/// Resets the inherited state first, then G.
		/// </summary>
		public override void Reset() {
			base.Reset();
		    G.Reset();
		}

		public void EndSegment(RelayOptions a) {
			// A nonzero kyw is passed to kyv, V and G.SetOffset before the segment ends. With kyw
			// at 0, only G.EndSegment runs.
			bool b = kyw == 0;
			if (b == false) {
				kyv.i(kyw);
				V.e(kyw);
				G.SetOffset(kyw);
				G.t();
				// Clearing kyw stops a later EndSegment from passing the same value again, unless
				// kyw is set anew.
				kyw = 0;
			}
			G.EndSegment(a);
		}

        public void WriteBytes(byte[] a, int b, int c) {
            G.WriteBytes(a, b, c);
        }

        public void WriteLength(int a) {
            G.WriteLength(a);
        }

        public void SetLevel(int a) {
            G.SetLevel(a);
        }

        public void Finish() {
            G.Finish();
        }

        public void Flush() {
            G.Flush();
        }

        public void WriteText(String a) {
            G.WriteText(a);
        }
        
        public void SetOffset(long a) {
            G.SetOffset(a);
        }
	}
}
