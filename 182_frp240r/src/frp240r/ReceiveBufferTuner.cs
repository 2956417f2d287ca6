/*
 * Computes a receive buffer limit that adapts to the measured time per received byte, or returns a
 * fixed pool size when one is configured. Callers feed payload sizes through x, restart timing
 * with a(), ask a(long,long) for the next limit, and report sent sizes through B. The running
 * average from B bounds that limit. With a positive pool every method returns at once.
 */
using System;
using frp240r;
namespace frp240r {
	sealed class ReceiveBufferTuner {
		// Fields
		long startTicks;
		double delta;
		int probeNumber;
		int poolSize;
		long receivedBytes = 1;
		double[] timePerByte = new double[2];
		long totalSize = 0;
		int sendCount = 1;
		long averageSize = 0;
		private static bool trace = false;

		// Constructors
		public ReceiveBufferTuner(int c) {
			// The argument is in mebibytes, so 2 gives 2097152; zero or less leaves the tuner
			// adaptive.
			poolSize = c * 1024 * 1024;
		}

		// Methods
		public void x(long cntBytesParam) {
			if (poolSize > 0) {
				return;
			}
			receivedBytes += cntBytesParam;
		}

		public void a() {
			if (poolSize > 0) {
				return;
			}
			startTicks = System.DateTime.Now.Ticks;
		}

		public long a(long sizeParam, long c) {
			if (poolSize > 0) {
				if (trace) {
					System.Console.Out.WriteLine(string.Format("Buffers pool %d", c));
				}
				return poolSize;
			}
			System.DateTime dateCur = System.DateTime.Now;
			double cReceiveTimeDelta = dateCur.Ticks - startTicks;
			double cTimeDelta = timePerByte[1] - timePerByte[0];
			timePerByte[0] = timePerByte[1];
			// receivedBytes starts at 1 and is reset to 1, so this division never divides by zero.
			timePerByte[1] = cReceiveTimeDelta / receivedBytes;
			receivedBytes = 1;

			//first receive execution
			if (this.delta > -1e-07 && this.delta < 1e-07) {
				this.delta = 73142;  /* hard coded initial delta */
				sizeParam += (long)this.delta;
				if (trace) {
					Console.Out.WriteLine(string.Format("(*probe %d) Delta: %f, New size: %d", probeNumber++, this.delta, sizeParam));
				}
				return sizeParam;
			}
			// speedCur uses the difference of the two per-byte times from before this call's
			// update, while speedPrev uses the difference after it.
			double speedCur = cTimeDelta / this.delta;

			cTimeDelta = timePerByte[1] - timePerByte[0];
			double speedPrev;
			if (cTimeDelta >= -1e-07 && cTimeDelta <= 1e-07) {
				speedPrev = 0.001 * this.delta;
			} else {
				speedPrev = this.delta / cTimeDelta;
				if (speedPrev < 0.0) {
					speedPrev = -speedPrev;
				}
			}
			double speedZero = 0.0001 * this.delta;
			double Delta0 = -speedPrev * speedCur + speedZero;
			long newSize = sizeParam + (long)Delta0;
			// With no recorded sends both bounds become 51200, so the result stays pinned at 51200
			// until B reports sizes.
			long upperLimit = this.averageSize * 10000;
			if (upperLimit == 0) {
				upperLimit = 51200;
			}
			long minSize = this.averageSize;
			if (minSize == 0) {
				minSize = 51200;			
			}
			bool restricted = false;

			if (trace) {
				Console.Out.WriteLine(string.Format("Calc Delta: %f; Upper limit: %d", Delta0, upperLimit));
			}

			if (newSize > upperLimit) {
				newSize = upperLimit;
				Delta0 = newSize - sizeParam;
				restricted = true;
			} else if (newSize < minSize) {
				newSize = minSize;
				Delta0 = newSize - sizeParam;
				restricted = true;
			}

			sizeParam = newSize;
			this.delta = Delta0;
			if (trace) {
				Console.Out.WriteLine(string.Format("(probe %d, %s) Delta: %f; Buffers pool %d; New size: %d;", probeNumber++,
					restricted ? "restricted" : "", this.delta, c, sizeParam));
			}

			return sizeParam;
		}

		public void B(int n, bool m) {
			if (poolSize > 0) {
				return;
			}
			if (m) {
				this.totalSize = 0;
				this.sendCount = 1;
			} else {
				this.totalSize += n; //size
				this.sendCount = this.sendCount + 1; //times
				// sendCount starts at 1, so a single send of 1000 bytes gives 1000 / 2 = 500 as
				// the average.
				averageSize = this.totalSize / this.sendCount;
			}
		}
	}
} // namespace
