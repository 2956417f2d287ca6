/*
 * Decompresses a stream laid out as LZ4 block sequences and hands decoded bytes to callers of WO
 * and Gd. s is a state machine running INIT, TOKEN, LITERAL, SEQ, BACKREF and back to INIT: it
 * reads a token, its literal bytes, then a match header and back-reference. It returns as soon as
 * CopyOut can give the caller bytes. Decoded bytes land in m_window first so matches can copy
 * earlier output; m_windowPos marks how far the caller has read and m_windowEnd how far decoding
 * has reached.
 */
using System;
using System.IO;

namespace fi240Q {
	partial class CCh: hFP {
		private hFP   m_input;
		private Gu state;
		private byte[] m_readBuffer;
		private byte[] m_window;
		private int    m_windowEnd;
		private int    m_windowPos;
		private bool    m_finished;
		private int    m_literalLength;
		private int    m_matchLength;
		private int    m_matchDistance;
		/// <summary>
		/// The _windowBytes already in _window count as both decoded and read, so they serve only
		/// as a back-reference source.
		/// </summary>
		public CCh(hFP inputStream,byte[] readTempBuf,byte[] _window,int _windowBytes) {
			this.m_input=inputStream;
			this.state=Gu.INIT;
			this.m_readBuffer=readTempBuf;
			this.m_window=_window;
			if(_windowBytes>0) {
				m_windowEnd+=_windowBytes;
				m_windowPos+=_windowBytes;
			}
		}
		public override int Gd() {
			return WO(m_readBuffer,0,1)==-1?-1:m_readBuffer[0]&0xff;
		}

		/// <summary>
		/// Once IsEnd has set m_finished, every call returns -1; a zero length returns 0 without
		/// advancing the decoder.
		/// </summary>
		public override int WO(byte[] b,int o,int l) {
			if(m_finished) {
				return -1;
			} else if(l==0) {
				return 0;
			} else {
				return s(b,o,l);
			}
		}
		public override void GE() {
			m_readBuffer=null;
			m_window=null;
			if(m_input!=null) {
				m_input.GE();
				m_input=null;
			}
		}

		private int s(byte[] b,int o,int l) {
			switch(state) {
				case Gu.INIT:
					ReadToken();
					state=Gu.TOKEN;
					return s(b,o,l);
				case Gu.TOKEN:
					ReadLiteralLength();
					state=Gu.LITERAL;
					return s(b,o,l);
				case Gu.LITERAL:
					FillLiteral(l);
					int n=CopyOut(b,o,l);
					if(n>0) {
						return n;
					} else {
						state=Gu.SEQ;
						return s(b,o,l);
					}
				case Gu.SEQ:
					if(IsEnd()) {
						return -1;
					} else {
						ReadMatchHeader();
						state=Gu.BACKREF;
						return s(b,o,l);
					}
				case Gu.BACKREF:
					FillMatch(l);
					n=CopyOut(b,o,l);
					if(n>0) {
						return n;
					} else {
						state=Gu.INIT;
						return s(b,o,l);
					}
				default:
					throw new System.IO.IOException("Detected invalid internal state "+state);
				}
		}

		private void ReadToken() {
			int token=m_input.Gd();
			if(token==-1) {
				throw new System.IO.IOException("Expecting more stream data while reading the token of the sequence of the block ");
			}

			// The high nibble is the literal length and the low nibble the match length; 15 in
			// either means extra length bytes follow. Example: token 0x3F gives 3 literal bytes
			// and a match length starting at 15.
			m_matchLength=(token&0x0F);
			m_literalLength=(token&0xF0)>>4;
		}

		private void ReadLiteralLength() {
			if(m_literalLength==15) {
				m_literalLength+=ReadExtraLength();
			}
		}

		private void ReadMatchHeader() {
			//distance
			m_matchDistance=(int)CCI.XK(m_input,2);
			if(m_matchLength==15) {
				m_matchLength+=ReadExtraLength();
			}
			// The 4 is added after any extension, so a low nibble of 2 yields a match of 6.
			m_matchLength+=4;
		}

		/// <summary>
		/// Adds bytes until one is not 255: 255, 255, 10 add 520, turning a nibble of 15 into 535.
		/// A -1 mid-length is treated as truncation.
		/// </summary>
		private int ReadExtraLength() {
			int res=0;
			while(true) {
				int b=m_input.Gd();
				if(b==-1) {
					throw new System.IO.IOException("Expecting more stream data while reading length");
				}
				res+=b;
				if(b!=255) {
					break;
				}
			}
			return res;
		}

		private int CopyOut(byte[] b,int o,int l) {
			int n=Math.Min(l,(m_windowEnd-m_windowPos));
			if(n>0) {
				htM.F(m_window,m_windowPos,b,o,n);
				m_windowPos+=n;
				// Both indices drop by 65536 together in ShiftWindow, so the count of decoded but
				// unread bytes is unchanged.
				if(m_windowPos>131072) {
					ShiftWindow();
				}
			}
			return n;
		}

		/// <summary>
		/// Reads only the shortfall. Asking for 100 with 30 unread and 50 literal bytes left reads
		/// min(70, 50, free space) = 50 through CCI.D, and a short result is treated as truncation.
		/// </summary>
		private void FillLiteral(int requestNumber) {
			int substreamSize=m_windowEnd-m_windowPos;
			if(requestNumber>substreamSize) {
				int n=Math.Min(Math.Min(requestNumber-substreamSize,m_literalLength),m_window.Length-m_windowEnd);
				if(n>0) {
					int re=CCI.D(m_input,m_window,m_windowEnd,n);
					if(n!=re) {
						throw new System.IO.IOException("Expecting more stream data while reading the literal of the sequence of the block");
					}
					m_windowEnd+=re;
					m_literalLength-=re;
				}
			}
		}

		private void FillMatch(int requestNumber) {
			int substreamSize=m_windowEnd-m_windowPos;
			if(requestNumber>substreamSize) {
				int n=Math.Min(Math.Min(requestNumber-substreamSize,m_matchLength),m_window.Length-m_windowEnd);
				if(n>0) {
					byte[] wb=m_window;
					int l=m_matchLength;
					int d=m_matchDistance;
					int op=m_windowEnd;
					// A distance above m_windowEnd would reach before the window start and is
					// rejected.
					if(d<0 || d>op) {
						throw new System.IO.IOException("Invalid match distance "+d+" while reading the sequence of the block");
					}
					int np=op+n;
					// Distance 1 repeats the previous byte, and 0 drops the rest of the match. A
					// distance above n copies once, since source and target don't overlap.
					// Otherwise the copy goes in d-sized chunks so just-written bytes repeat: d =
					// 3, n = 8 gives two chunks of 3 and a remainder of 2.
					if(d==1) {
						CCI.I(wb,op,np,wb[op-1]);
						op=np;
						l-=n;
					} else if(d==0) {
						l=0;
					} else if(d>n) {
						htM.F(wb,op-d,wb,op,n);
						op+=n;
						l-=n;
					} else {
						for(int i=0, j=n/d; i<j; i++) {
							htM.F(wb,op-d,wb,op,d);
							op+=d;
							l-=d;
						}
						int r=n-d*(n/d);
						if(r>0) {
							htM.F(wb,op-d,wb,op,r);
							op+=r;
							l-=r;
						}
					}
					m_windowEnd=op;
					m_matchLength=l;
				}
			}
		}

		private void ShiftWindow() {
			htM.F(m_window,65536,m_window,0,131072);
			m_windowEnd-=65536;
			m_windowPos-=65536;
		}

		/// <summary>
		/// The stream can only end between sequences, once the match is spent and m_input.GW()
		/// gives 0.
		/// </summary>
		private bool IsEnd() {
			if(m_matchLength==0) {
				if(m_input.GW()==0) {
					m_finished=true;
					return true;
				}
			}
			return false;
		}

	}
}
