/*
 * Handles one query-response stream for a GjU consumer. The text is fed through a GjI parser set
 * up to report each element under rowtype, rowset, chunks and chunkHeaders as its own row. mO
 * sorts these rows by their repeat path and forwards them as columns, value rows, chunks or chunk
 * headers. C ends parsing and passes on any result URL the parser found.
 */
using System;

using owo220p;

namespace owo220a {
	class GjY : GL {

		private GjU handler;
		private VTd context;

		private GjI parser;
		private VCN pathMappings;

		private XEA<string> repeatPaths;
		private VCN extraMappings;

		public GjY(VTd context, GjU handler) {
			this.context = context;
			this.handler = handler;
			this.pathMappings = new VCN();
			this.repeatPaths = new XEA<string>();
			this.extraMappings = new VCN();

			// These paths make the parser report each array element separately, and mO matches on
			// the same strings. The qrmk value is mapped to the name chunkheader:qrmk.
			this.repeatPaths.Add("/json/data/rowtype");
			this.repeatPaths.Add("/json/data/rowset");
			this.repeatPaths.Add("/json/data/chunks");
			this.repeatPaths.Add("/json/data/chunkHeaders");
			this.pathMappings.t("/json/data/qrmk", "chunkheader:qrmk");

			this.parser = new GjI(this.context);
			this.parser.s(this);
			this.parser.D(this.repeatPaths);
			this.parser.j(true);
			this.parser.mX(this.pathMappings);
			this.parser.a(this.extraMappings);
		}


		public void r(string text) {
			((GC)parser).e(text);
		}

		public void v(char[] buffer, int offset, int length) {
			parser.j(buffer, offset, length);
		}

		public void C() {
			parser.t();

			// The result URL is forwarded only once parsing has finished and only if it is
			// non-empty. This is what keeps GjL polling.
			string url = parser.e();
			if (!IF.Uq(url)) {
				handler.EB(url);
			}
		}

		public void mO(VTd node) {
			VWX row = node.Em();
			string repeatPath = null;

			// The repeat path may be stored under its plain name or behind a rowset, chunks or
			// chunkheaders prefix; the first one found is used.
			if (row.HH("_repeatpath") != null) {
				repeatPath = row.HH("_repeatpath");
			} else if (row.HH("rowset._repeatpath") != null) {
				repeatPath = row.HH("rowset._repeatpath");
			} else if (row.HH("chunks._repeatpath") != null) {
				repeatPath = row.HH("chunks._repeatpath");
			} else if (row.HH("chunkheaders._repeatpath") != null) {
				repeatPath = row.HH("chunkheaders._repeatpath");
			}

			if (IF.Uj(repeatPath, "/json/data/rowtype")) {
				HandleRowType(row);

			} else if (IF.Uj(repeatPath, "/json/data/rowset")) {
				HandleRowSet(row);

			} else if (IF.Uj(repeatPath, "/json/data/chunks")) {
				HandleChunk(row);

			} else if (IF.Uj(repeatPath, "/json/data/chunkHeaders")) {
				HandleChunkHeaders(row);
			}
		}

		private void HandleRowType(VWX row) {
			((VWV) row).q(false);
			handler.El(Gom.v(row));
		}

		private void HandleRowSet(VWX row) {
			int count = row.HA("rowset");
			VCG values = new VCG();

			values.e(count);
			for (int i = 0; i < count; i++) {
				values.r(i, row.nP("rowset", i));
			}

			bool hasRowSet = false;
			string[] names = row.EJ();
			for (int i = 0; i < names.Length; i++) {
				if (names[i].Equals("rowset")) {
					hasRowSet = true;
					break;
				}
			}

			// Rows without a rowset field are not forwarded, even though their value list has
			// already been built.
			if (hasRowSet) {
				handler.Eu(values);
			}
		}

		private void HandleChunk(VWX row) {
			Goh chunk = Gom.y(row);
			if (chunk != null) {
				handler.EQ(chunk);
			}
		}

		private void HandleChunkHeaders(VWX row) {
			VBG<string, string> headers = new VBG<string, string>();
			string[] names = row.EJ();

			for (int i = 0; i < names.Length; i++) {
				string headerName = names[i];

				// Only header names matching the x-amz or x-ms prefixes that have non-empty values
				// are kept. ES is still called when none match.
				if (IF.q(headerName, "x-amz", true) || IF.q(headerName, "x-ms", true)) {
					string value = row.HH(headerName);
					if (!IF.Uq(value)) {
						headers.cu(headerName, value);
					}
				}
			}

			handler.ES(headers);
		}
	}
}
