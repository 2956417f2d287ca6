/*
 * Declares tracking queries with or without rows, a reset, and per-page size, error and rows by
 * page index.
 */
using System;

namespace QueryEngine {
internal interface IPageTracker {
void Track(CacheQuery query);

void TrackWithRows(CacheQuery query, ResultList<QueryParameter> rows);

void Reset();

int[] GetPageIndexes();

int GetPageSize(int page);

Exception GetPageError(int page);

ResultList<QueryParameter> GetPageRows(int page);

int GetPageCount();
}
}
