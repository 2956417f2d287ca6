/*
 * Walks a fixed list of documents by index. position starts at -1 and Next advances before
 * reading, so each Next call must follow a true HasNext.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class ResultCursor2
	{
		private readonly ChunkList<BsonNode> documents;

		private int position = -1;

		public ResultCursor2(ChunkList<BsonNode> documents)
		{
			this.documents = documents;
		}

		public bool HasNext()
		{
			return null != this.documents && 0 != this.documents.Count() && this.position + 1 < this.documents.Count();
		}

		public BsonNode Next()
		{
			return this.documents.Get(++this.position);
		}
	}
}
