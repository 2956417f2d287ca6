/*
 * Drives a buffered worker kept in the state store under "mti" across calls. The first call builds
 * it with a timeout and buffer size from connection settings and runs it. Later calls start a new
 * dni when rows@next holds a LastEvaluatedKey, and otherwise keep running the worker. Run steps at
 * most 2000 times per call.
 */
using System;

namespace dds200F {
	class DynamoPagedRun : pt {
		public void ab(joK context) {
			KAp stateStore = (KAp)context.Ci("statestore");
			rA connection = (rA)context.Ci("connection");
			Kdt threads = (Kdt)stateStore.wz("mti");
			if (threads == null) {
				// BufferSize falls back to ThreadCount, and that falls back to 2000.
				int bufferSize = connection.Ei("BufferSize", connection.Ei("ThreadCount", 2000));
				threads = new Kdt();
				dni run = new dni();
				threads.m = context.uh(run, context.Va());
				threads.m.SN(connection.Ei("timeout", 60));
				threads.m.SX(bufferSize);
				stateStore.lM("mti", threads);
				Run(threads.m, context);
			} else {
				if (!nb.bF(context.Cj("rows@next")) && context.Cj("rows@next").Contains("LastEvaluatedKey")) {
					context.wP(new dni(), context.Va());
				} else {
					Run(threads.m, context);
				}
			}
		}
		public static void Run(jry threads, joK context) {
			int i = 0;
			while (threads.Vj() && i < 2000) {
				i++;
				threads.SV(context);
			}
			KAp stateStore = (KAp)context.Ci("statestore");
			DynamoScanMarker scan = (DynamoScanMarker)stateStore.wz("isscan");
			// A scan that hit the cap gets a new GUID page token; query loops run until the worker
			// is done.
			if (scan != null && i == 2000) {
				KfK pageProvider = (KfK)context.Ci("pageprovider");
				pageProvider.wd(System.Guid.NewGuid().ToString());
			} else {
				if (stateStore.wz("isquery") != null) {
					while (threads.Vj()) {
						i++;
						threads.SV(context);
					}
				}
			}
		}

		public string aP() {
			string a = "";
			return a;
		}
	}
}
