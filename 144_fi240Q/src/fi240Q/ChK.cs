/*
 * Yields Arrow record batches for a result split across download links. The first call to it
 * fetches link 0 synchronously through M, decompressing when compressed is set, and queues the
 * other links for background download through Chd and hx. Each call drains the current reader
 * base.n, then swaps in the next downloaded buffer. Null means every link is used up, and iY stops
 * pending downloads.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using FS.Util.Buffer;
using EvdeFen.ADO.NET.Cli.Driver.Data.Types;
using EvdeFen.ODBC.ApacheHive.TSRPC;
namespace fi240Q {
	internal sealed partial class ChK : ChC {
		public ChK(Chh owner, sV connection, OGI<TSparkArrowResultLink> links, hs downloader, bool compressed) : base(connection) {
			w = owner;
			this.x = links;
			E = -1;
			M = downloader;
			n = compressed;
		}

		public override ChG it() {
			if (base.n != null && base.n.Kq()) {
				heI batch = ReadNextBatch(base.n);
				if (batch != null) {
					G = new ChG(batch);
					return G;
				}
			}
			// E is -1 until the first link is fetched, then counts the links consumed.
			if (E == -1) {
				E++;
				TSparkArrowResultLink firstLink = this.x.US(E);
				M.jY(firstLink.iU());
				Cht response = new Cht(M);
				Odh request = new Odh((RI)w.C, (OFV)response);
				request.Uc();
				byte[] data = response.s();
				w.y(2, "ArrowLink", "Arrow data is downloaded, index: -1");
				if (n) {
					// The link does not carry the decompressed size, so the overload without a
					// size is used.
					byte[] decompressed = T(data);
					base.n = new hAA(decompressed, 0, decompressed.Length);
				}
				else {
					base.n = new hAA(data, 0, data.Length);
				}
				if (this.x.fU() > 1) {
					// Descriptor i stands for link i + 1, since link 0 was already fetched here.
					hh[] pending = new hh[this.x.fU() - 1];
					for (int index = 0; index < pending.Length; index++) {
						TSparkArrowResultLink link = this.x.US(index + 1);
						long rowCount = link.it();
						string url = link.iU();
						long byteCount = link.ib();
						long expiry = link.@if();
						pending[index] = new hh(index, (int)rowCount, (int)byteCount, url, expiry);
					}
					I = new Chd(w, pending);
					this.N = new hx(I, this.Q);
					this.N.v(pending);
				}
				// Recursion reads from the new buffer; a buffer holding no batch simply moves on
				// to the next link.
				return it();
			}
			E++;
			if (I != null) {
				byte[] downloaded = WaitForNextDownload();
				if (downloaded != null) {
					if (n) {
						TSparkArrowResultLink link = this.x.US(E);
						byte[] decompressed = T(downloaded);
						base.n = new hAA(decompressed, 0, decompressed.Length);
					}
					else {
						base.n = new hAA(downloaded, 0, downloaded.Length);
					}
					return it();
				}
			}
			return null;
		}

		private byte[] WaitForNextDownload() {
			bool[] finished = new bool[1];
			while (true) {
				byte[] data = I.B(finished);
				if (data != null) {
					return data;
				}
				if (finished[0]) {
					return null;
				}
				this.N.D();
			}
		}

		public override void iY() {
			if (this.N != null) {
				this.N.I();
			}
		}

		private heI ReadNextBatch(hAA reader) {
			heC message = reader.KJ();
			heh header = null;
			if (message != null) {
				header = message.n();
				// A kind 1 header is decoded once by reader.L and cached in o for every later
				// buffer; only a kind 3 message after it yields a batch.
				if (header != null && header.j() == 1) {
					if (o == null) {
						o = reader.L(header);
					}
					message = reader.KJ();
				}
			}
			if (message != null) {
				header = message.n();
				if (header != null && header.j() == 3) {
					return reader.v(header, message.B(), message.F(), o);
				}
			}
			return null;
		}
	}
}
