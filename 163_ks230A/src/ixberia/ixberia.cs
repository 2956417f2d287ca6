/*
 * Holds protocol request data and converts frames between bytes and objects. RMB stores one
 * request: whichever G overload is called sets commandType and only that overload's fields, so
 * values from an earlier call stay in place. RMX decodes one frame from bytes or serializes one
 * back. The frame has a fixed 8-byte header with a 4-byte length, a 1-byte extended header length,
 * a 1-byte endpoint id and a 2-byte frame type. The header is followed by the extended header
 * bytes, optional configuration data and the body. RMX.c takes a complete frame from an LIO buffer
 * and passes it to the byte[] constructor.
 */
using System;

namespace ixberia {
	//============================================================================
	//  Protocol object - represents a user request and stores the required
	//  values depending on the command type.
	//============================================================================

	internal sealed class RMB {
		
		//
		// Command types
		//
		
		private const int	NONE							= 0;
		/// <summary>
		/// Each G overload stores one of these nonzero kinds, so commandType stays NONE only until
		/// the first G call.
		/// </summary>
		private const int	PARAMETERREMOTEBINDPARAM		= 1;
		private const int	PARAMETERREMOTCURSORFETCH		= 2;
		private const int	PARAMETERREMOTECURSOROPEN		= 3;
		private const int	PARAMETERREMOTECURSORPREPARE	= 4;
		private const int	PARAMETERREMOTCURSORDECLARE		= 5;
		
		//
		// Attributes
		//
		
		private RMF			stub;
		private Object		stubObject;
		
		private int			commandType		= NONE;
		private String		catalog			= null;
		private String		schema			= null;
		private String		query			= null;
		
		private int[]		paramTypes		= null;	// use for BINDPARAM
		
		private int			blockFetch		= 0;	// use for CURSORFETCH
		private int			fetchSize		= 0;	// use for CURSORFETCH
		
		private int			cursorId		= 0;	// use for CURSOROPEN
		private String		cursorQuery		= null;	// use for CURSOROPEN
		
		//
		// Constructors
		//
		
		internal RMB(RMF pStub) {
			stub		= pStub;
			// pStub must be non-null, because its egk value is read here.
			stubObject	= pStub.egk;
		}
		
		//
		// Functions
		//

		internal void G(String pCatalog, String pSchema, String pQuery, int[] pTypes) {
		
			// Fields set by a previous overload, such as blockFetch or cursorId, are not reset
			// here.
			this.commandType	= PARAMETERREMOTEBINDPARAM;
			this.catalog		= pCatalog;
			this.schema			= pSchema;
			this.query			= pQuery;
			this.paramTypes		= pTypes;
		}
		
		internal void G(String pCatalog, String pSchema, String pQuery, int pBlockFetch, int pFetchSize) {
			
			this.commandType	= PARAMETERREMOTCURSORFETCH;
			this.catalog		= pCatalog;
			this.schema			= pSchema;
			this.query			= pQuery;
			this.blockFetch		= pBlockFetch;
			this.fetchSize		= pFetchSize;
		}
		
		internal void G(int pCursorID, String pQuery) {
		
			this.commandType	= PARAMETERREMOTECURSOROPEN;
			this.cursorId		= pCursorID;
			this.cursorQuery	= pQuery;
		}
		
		internal void G(String pQuery) {
			
			this.commandType	= PARAMETERREMOTECURSORPREPARE;
			this.schema			= pQuery;
		}

		internal void G(String pCatalog, String pSchema, String pQuery) {
			
			this.commandType	= PARAMETERREMOTCURSORDECLARE;
			this.catalog		= pCatalog;
			this.schema			= pSchema;
			this.query			= pQuery;
		}
		/// <summary>
		/// Returns true only while no G overload has been called on this object.
		/// </summary>
		internal bool G() {
			bool isNone = this.commandType == NONE;
			return isNone;
		}
	}
	
	//============================================================================
	//  Frame Header class
	//============================================================================
	
	internal sealed class RMX {
		
		//
		//  Attributes
		//
		
		private int				frameLength;  // length of full frame			- 4 bytes
		/// <summary>
		/// Counted in 4-byte words and includes the 8 fixed header bytes, so 2 means there are no
		/// extra header bytes.
		/// </summary>
		private int				extHeaderLength;  // length of the extended header 	- 1 byte
		private int				endpointId = 0;  // the endpoint id				- 1 byte
		private int				frameType;  // frame type					- 2 bytes
		
		private byte[]			extHeader;  // byte array of extended header
		private RMZ			configData;  // configuration data object
		private byte[]			body;  // message body (payload) data
		
		private REH				rehValue;
		private REA				reaValue;
		private REj				rejValue;
		
		private int				extHeaderData = 0;  // extended header data
		
		//============================================================================
		//  Constructor
		//============================================================================
		
		public RMX() {
		}
		
		public RMX(byte[] pBytes) {
			
			dMq buffer = new dMq(pBytes);
		
			frameLength		= buffer.r();
			extHeaderLength	= buffer.W() & 0xff;
			endpointId		= buffer.W() & 0xff;
			frameType		= buffer.K() & 0xffff;
			
			// A value below 2 could not even cover the fixed header, and a value whose byte size
			// exceeds the input cannot be satisfied.
			if(extHeaderLength < 2 || extHeaderLength * 4 > pBytes.Length) {
				throw new RIc(601, "Malformed frame; invalid extended header length.");
			}
			
			// The bytes beyond the fixed 8 are read, for example (3 * 4 - 8) = 4 bytes when
			// extHeaderLength is 3.
			extHeader		= buffer.Un(extHeaderLength * 4 - 8);
			
			// configData stays null when this value is zero or negative.
			int configSize = buffer.u();
			if(configSize > 0)
				configData	= RMX.CreateConfigurationData(buffer);
			
			// Whatever is left after the configuration data becomes the body.
			body		= buffer.Un(buffer.T - buffer.fvu);
		}
		
		//
		//  Public methods
		//
		
		//
		// get the packet type
		//
		
		public int n() {
			return frameType;
		}
		
		//
		// get the binary data inside this packet
		//
		
		public byte[] W() {
			return body;
		}
		
		//
		// get the configuration data object
		//
		
		public RMZ K() {
			return configData;
		}
		
		//
		// get the configuration data size
		//
		
		public long Q() {
			// Reports 0 instead of failing when the frame carried no configuration data.
			return configData == null ? 0 : configData.Xu();
		}
		
		//
		// Set Methods
		//
		
		public void i(int po) {
			endpointId = po;
		}
		
		public void p(RMZ pc) {
			configData = pc;
		}
		
		public void m(int pt) {
			frameType = pt;
		}
		
		public void S(byte[] pd) {
			body = pd;
		}
		
		public void v(REA pg) {
		
			reaValue = pg;
		}
		
		public void x(REH pc) {
		
			rehValue = pc;
		}
		
		public void d(REj po) {
		
			rejValue = po;
		}
		
		// extended header data
		public int r() {
			return extHeaderData;
		}
		
		public void a(int pm) {
			extHeaderData = pm;
		}
		
		//
		//  Serialization
		//
		
		public byte[] t() {
			
			dMq buffer = new dMq();
			
			buffer.Ra(0);
			
			// An extended header of 4 bytes gives (8 + 4) / 4 = 3. Integer division rounds down,
			// so a length that is not a multiple of 4 loses its remainder in this count.
			extHeaderLength = (8 + (extHeader == null ? 0 : extHeader.Length)) / 4;
			// The count is written as one byte, so it cannot exceed 255.
			if(extHeaderLength > 255) {
				throw new RIc(601, "Malformed frame; extended header is to large.");
			}
			
			buffer.RH(extHeaderLength);
			buffer.RH(endpointId);
			buffer.Rn(frameType & 0xffff);
			
			if(extHeader != null) {
				buffer.p(extHeader);
			}
			if(configData != null) {
				buffer.p(configData.Rwe());
			}
			if(body != null) {
				buffer.p(body);
			}
			
			// This runs only after every part has been appended, so buffer.T here covers the
			// header, extended header, configuration data and body.
			buffer.j(0, buffer.T);
			
			byte[] bytes = buffer.b();
			
			return bytes;
		}
		
		//
		//  Static Methods
		//

		//
		// Returns a new Packet object if a valid packet is found in the given
		// DataBuffer.
		//
		
		public static RMX c(LIO pLIO) {
			// The 8-byte minimum covers the fixed header. When the declared length has not fully
			// arrived yet, null is returned and pLIO is left untouched, so a later call can retry
			// once more bytes arrive.
			if(pLIO.Q() >= 8) {
				int length = LIR.E(pLIO.p(0, 4), 0, 4);
				// A length below 8 cannot hold even the header, so waiting for more data would
				// never produce a valid frame.
				if(length < 8) {
					throw new RIc(601, "Malformed frame; invalid frame length.");
				}
				if(pLIO.Q() >= length) {
					RMX packet = new RMX(pLIO.p(0, length));
					// Runs only after the frame bytes have been copied out and decoded.
					pLIO.H(0, length);
					return packet;
				}
			}
			return null;
		}
		
		//
		// create appropriate configuration data object
		//
		
		private static RMZ CreateConfigurationData(dMq pPacket) {
			
			RMZ generic = new RMZ();
			generic.RkI(pPacket);

			RMZ specific;

			// Types 16 to 24, 64, 65 and 68 get a specific subclass filled from the generic object
			// through Rkk. Any other type returns the generic object unchanged.
			long configType = generic.G().YW();

			if(configType == 16L) {
				specific = new REs();
			} else if(configType == 17L) {
				specific = new REG();
			} else if(configType == 18L) {
				specific = new REW();
			} else if(configType == 19L) {
				specific = new REI();
			} else if(configType == 20L) {
				specific = new REd();
			} else if(configType == 21L) {
				specific = new RER();
			} else if(configType == 22L) {
				specific = new REL();
			} else if(configType == 23L) {
				specific = new REY();
			} else if(configType == 24L) {
				specific = new REV();
			} else if(configType == 64L) {
				specific = new REc();
			} else if(configType == 65L) {
				specific = new REM();
			} else if(configType == 68L) {
				specific = new REE();
			} else {
				return generic;
			}

			specific.Rkk(generic);
			return specific;
		}
	}
}
