/*
 * Receives a Begin call, indexed data chunks flagged when last, and indexed failures.
 */
using System;

namespace QueryRewriting {
	internal interface IChunkWriter
	{
		void Begin();

		void Write(int index, byte[] data, bool last);

		void Fail(int index, Exception error);
	}
}
