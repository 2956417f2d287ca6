/*
 * Read-only pagination settings with getters. Page size, page number, row offset and the row-limit
 * flag throw unless the pagination type is TypeNone, while the type, total pages and forward-only
 * flag can always be read.
 */
namespace DataProvider {
	internal class PaginationInfo {
		public static int TypeNone = 0;
		public static int TypeRowBased = 1;
		private readonly int pageSize;
		private readonly int pageNumber;
		private readonly int totalPages;
		private readonly int paginationType;
		private readonly int rowOffset;
		private readonly bool hasRowLimit;
		private readonly bool forwardOnly;
		public int GetPageSize() {
			// With TypeRowBased (1) or any other non-zero type this throws instead of returning;
			// the same guard protects the other three gated getters.
			if (paginationType != TypeNone) {
				throw new System.Exception("Feature not implemented for this pagination type!");
			}
			return pageSize;
		}
		public int GetPageNumber() {
			if (paginationType != TypeNone) {
				throw new System.Exception("Feature not implemented for this pagination type!");
			}
			return pageNumber;
		}
		public int GetRowOffset() {
			if (paginationType != TypeNone) {
				throw new System.Exception("Feature not implemented for this pagination type!");
			}
			return rowOffset;
		}
		public bool IsForwardOnly() {
			return forwardOnly;
		}
		public int GetPaginationType() {
			return paginationType;
		}
		public bool HasRowLimit() {
			if (paginationType != TypeNone) {
				throw new System.Exception("Feature not implemented for this pagination type!");
			}
			return hasRowLimit;
		}
		public int GetTotalPages() {
			return totalPages;
		}
	}
}
