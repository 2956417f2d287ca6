/*
 * Reads a paged query response one JSON value at a time and keeps the paging fields (count,
 * offset, totalResults, hasMore) and the href of the link whose rel is "last". Each value is
 * matched against its full path. Every value is then passed to the base reader.
 */
using System;
namespace NetSuiteConnector {
	internal class PagedResultReader : JsonReaderBase {
		private bool lastLinkPending = false;
		public int count = 0;
		public int offset = 0;
		public int totalResults = 0;
		public string nextHref = null;
		public bool hasMore = false;
		public PagedResultReader(ConfigSource context) : base(context) {
		}
		public override void ReadJsonValue(string value) {
			string path = this.CurrentPath.ToString();
			// Any exception from parsing is dropped here, so the base reader still gets every
			// value.
			try {
				if (path.Equals("/json/count")) {
					count = StringUtil.ParseInt(value, count);
				} else {
					if (path.Equals("/json/offset")) {
						offset = StringUtil.ParseInt(value, offset);
					} else {
						if (path.Equals("/json/totalResults")) {
							totalResults = StringUtil.ParseInt(value, totalResults);
						} else {
							if (path.Equals("/json/hasMore")) {
								hasMore = StringUtil.ParseBool(value, hasMore);
							} else {
								if (path.Equals("/json/links/rel")) {
									string rel = "";
									rel = StringUtil.ValueOrDefault(value, rel);
									// The raw value still has its JSON quotes, so the match is
									// against "\"last\"". The flag carries over to the next
									// /json/links/href value and is cleared once that href is
									// stored, so only the href of the same link is captured.
									if (StringUtil.EqualsIgnoreCase(rel, "\"last\"")) {
										this.lastLinkPending = true;
									}
								} else {
									if (path.Equals("/json/links/href") && this.lastLinkPending) {
										nextHref = StringUtil.ValueOrDefault(value, nextHref);
										this.lastLinkPending = false;
									}
								}
							}
						}
					}
				}
			} catch (System.Exception) {
			}
			base.ReadJsonValue(value);
		}
	}
}
