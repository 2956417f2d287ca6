/*
 * Frames DNS messages over a TCP connection. Each outgoing message gets a two-byte big-endian
 * length prefix. Incoming bytes are split into that prefix and the payload after it, and the
 * payload goes to the owning Tlq. Once the announced length has arrived, the connection is closed.
 * L and g share the length counters, and L clears them so each request starts a fresh reply count.
 */
using nsoftware.Sys.Internal;

namespace dgp220H {
	internal sealed class Tlh : XZ, Xu {
		private Tlq owner;
		private lKO connection;
		private int remaining;
		private int lengthBytesRead;
		public Tlh( Tlq client , lKO tcpConnection ) {
			owner=client;
			connection=tcpConnection;
			remaining=0;
			lengthBytesRead=0;
		}

		/// <summary>
		/// A 300-byte message is prefixed with 0x01 0x2C; a length above 65535 keeps only its low
		/// 16 bits.
		/// </summary>
		public void L( byte[] data ) {
			remaining=0;
			lengthBytesRead=0;
			TDc packet=new TDc();
			packet.Y( (byte)((data.Length >> 8) & 0xFF) );
			packet.Y( (byte)(data.Length & 0xFF) );
			packet.D( data );
			connection.SE( packet.Y() );
		}

		public void A( int code , string description ) {
		}

		public void s( string value , int code , string description ) {
		}

		public void s( string value ) {
		}

		public void F( byte[] data , string first , string second , string third , bool[] flags ) {
		}

		public void g( byte[] data , bool flag ) {
			int offset=0;
			// The prefix can be split across reads, so lengthBytesRead survives between calls;
			// bytes 0x01 then 0x2C are shifted by 8 and 0, giving remaining = 300.
			for ( ; (lengthBytesRead < 2) && (offset < data.Length) ; offset++ ) {
				lengthBytesRead++;
				remaining|=((0xFF & data[offset]) << 8 * (2 - lengthBytesRead));
			}
			if ( (lengthBytesRead == 2) && (offset < data.Length) ) {
				if ( offset > 0 ) {
					byte[] rest=new byte[data.Length - offset];
					TDu.Q( data , offset , rest , 0 , rest.Length );
					data=rest;
				}
				// Each chunk is passed on as it arrives, not gathered into one whole message
				// first.
				owner.Od( data , connection.EL() , connection.Ep() );
				remaining-=data.Length;
				if ( remaining <= 0 ) {
					try {
						// Errors while closing after the last byte are ignored.
						connection.v( false , false );
					}
					catch ( TNK ) {
					}
				}
			}
		}

		public void b( int code , string description ) {
		}

		public void k( int code , string description ) {
			owner.gA( code , description );
		}

		public void b() {
		}
	}
}
