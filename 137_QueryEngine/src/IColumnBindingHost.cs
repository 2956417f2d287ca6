/*
 * Hands out a chunk reader by index and takes a release for that index.
 */
namespace QueryEngine {
	internal interface IColumnBindingHost {
		QueryEngine.ChunkReader GetChunk(int index);
		void ReleaseChunk(int index);
	}

}
