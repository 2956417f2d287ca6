/*
 * Parses a JSON query response through an hXV parser and turns each completed repeated element
 * into hXq handler callbacks: column descriptions, data rows, chunk entries and chunk headers. The
 * constructor sets up the repeat paths and alias before any input. Callers feed text through e or
 * u and must then call S, which finishes parsing and passes on any result URL.
 */
namespace owo230N
{
	internal class hXC : wl
	{
		public hXC(rlK b, hXq h)
		{
			context = b;
			handler = h;
			aliases = new hhN();
			repeatPaths = new gCg<string>();
			extraSettings = new hhN();

			repeatPaths.Add("/json/data/rowtype");
			repeatPaths.Add("/json/data/rowset");
			repeatPaths.Add("/json/data/chunks");
			repeatPaths.Add("/json/data/chunkHeaders");

			aliases.l("/json/data/qrmk", "chunkheader:qrmk");

			parser = new hXV(context);
			parser.A(this);
			parser.oE(repeatPaths);
			parser.l(true);
			parser.ow(aliases);
			parser.x(extraSettings);
		}

		public void e(string b)
		{
			((NK)parser).S(b);
		}

		public void u(char[] b, int h, int i)
		{
			parser.c(b, h, i);
		}

		public void S()
		{
			parser.B();

			string resultUrl = parser.N();

			// Only a non-empty result URL is forwarded; otherwise the handler keeps whatever value
			// it had.
			if (!OK.ip(resultUrl))
			{
				handler.vI(resultUrl);
			}
		}

		/// <summary>
		/// Finds the repeat path by checking _repeatpath, then its rowset, chunks and chunkheaders
		/// prefixed forms, in that order, then dispatches on it; a row matching none of the four
		/// paths is dropped.
		/// </summary>
		public void ov(rlK b)
		{
			heX row = b.gI();

			string repeatPath = null;

			if (row.kL("_repeatpath") != null)
			{
				repeatPath = row.kL("_repeatpath");
			}
			else if (row.kL("rowset._repeatpath") != null)
			{
				repeatPath = row.kL("rowset._repeatpath");
			}
			else if (row.kL("chunks._repeatpath") != null)
			{
				repeatPath = row.kL("chunks._repeatpath");
			}
			else if (row.kL("chunkheaders._repeatpath") != null)
			{
				repeatPath = row.kL("chunkheaders._repeatpath");
			}

			if (OK.Ao(repeatPath, "/json/data/rowtype"))
			{
				HandleRowType(row);
			}
			else if (OK.Ao(repeatPath, "/json/data/rowset"))
			{
				HandleRowSet(row);
			}
			else if (OK.Ao(repeatPath, "/json/data/chunks"))
			{
				HandleChunk(row);
			}
			else if (OK.Ao(repeatPath, "/json/data/chunkHeaders"))
			{
				HandleChunkHeaders(row);
			}
		}

		private void HandleRowType(heX b)
		{
			((heU)(object)b).f(false);

			handler.vr(hXe.vY(b));
		}

		private void HandleRowSet(heX b)
		{
			// Copies the rowset values by position into a new hrp, but forwards it only if a field
			// named rowset is present.
			int count = b.kX("rowset");

			hrp row = new hrp();
			row.W(count);

			for (int index = 0; index < count; index++)
			{
				row.i(index, (object)b.qq("rowset", index));
			}

			bool hasRowSet = false;

			foreach (string name in b.gC())
			{
				if (name.Equals("rowset"))
				{
					hasRowSet = true;
					break;
				}
			}

			if (hasRowSet)
			{
				handler.va(row);
			}
		}

		private void HandleChunk(heX b)
		{
			hmK chunk = hXe.vs(b);

			if (chunk != null)
			{
				handler.vq(chunk);
			}
		}

		private void HandleChunkHeaders(heX b)
		{
			rVp<string, string> headers = new rVp<string, string>();

			foreach (string name in b.gC())
			{
				// Keeps only names that OK.KB matches against x-amz or x-ms and skips empty
				// values; the handler is called even when nothing is kept.
				if (OK.KB(name, "x-amz", true) || OK.KB(name, "x-ms", true))
				{
					string value = b.kL(name);

					if (!OK.ip(value))
					{
						headers.nk(name, value);
					}
				}
			}

			handler.vM(headers);
		}

		private hXq handler;

		private rlK context;

		private hXV parser;

		private hhN aliases;

		private gCg<string> repeatPaths;

		private hhN extraSettings;
	}
}
