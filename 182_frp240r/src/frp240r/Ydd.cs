namespace frp240r {
	class Ydd {
		// Fields
		int limit;
		int shrunkLimit;
		string charsetName;
		static int[] checkCounts = new int[] { 100, 500, 1000 };

		// Constructors
		public Ydd(int limit, string charsetName) {
			this.limit = limit;
			this.shrunkLimit = limit;
			this.charsetName = charsetName;
		}

		// Methods
		public int h(OKc sqlQuery, int queryCount) {
			int limit = this.limit;
			bool calc = false;
			for (int i = 0; i < checkCounts.Length; i++) {
				int n = checkCounts[i];
				if (queryCount == n) {
					calc = true;
					break;
				}
			}
			// Outside the check counts the configured limit is returned up to the 100th item, and
			// the last computed one after it.
			if (!calc) return queryCount > checkCounts[0] ? shrunkLimit : limit; // Default limit for query
			// Only at the 100th, 500th and 1000th appended item is the limit recomputed. It is
			// shrunk by the share of bytes over characters: 1000 chars encoding to 1200 bytes
			// gives delta 0.2, so a limit of 10000 becomes 8000.
			byte[] sqlBytes = System.Text.Encoding.GetEncoding(charsetName).GetBytes(sqlQuery.ToString());
			float delta = (float)(sqlBytes.Length - sqlQuery.O()) / (float)sqlQuery.O();
			if (delta > 0) {
				limit = (int)(limit - limit * delta);
			}
			shrunkLimit = limit;
			return limit;
		}

	};
} // namespace
