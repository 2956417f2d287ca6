namespace QueryRewriting {
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// Finds medians by quick-select with a median-of-medians pivot; every comparison goes through
    /// the writer cursor held by the comparer and by this class.
    /// </summary>
    internal class MedianCalculator {
        private MedianCalculator.ValueComparer comparer;
        private IWriterCursor cursor;
        public MedianCalculator(IWriterCursor cursor) {
            comparer = new MedianCalculator.ValueComparer(cursor);
            this.cursor = cursor;
        }
        ///<summary>
        ///Computes the median by sorting the array.
        ///</summary>
        private IObjectHolder2 SortedMedian(ResultList<IObjectHolder2> array) {
            var count = array.GetCount();
            var sortArray = array.ToArray(typeof(IObjectHolder2));
            // Sorts a copy, so the order of the caller's list is left unchanged.
            Array.Sort<IObjectHolder2>(sortArray, comparer);

            // If there is an odd number of items in the list, the median is the array value in the middle.
            //  For example, if there are 11 items in the list, the median will be the 6th item.
            var median = sortArray[count / 2];

            // If there are an even number of items in the list, the median is the average of the two middle items.
            //  For example, if there are 12 items in the list, the median is the average of the 6th and 7th items.
            IObjectHolder2 result;
            if (count % 2 == 0) {
                // With an even count, count / 2 is the upper middle; this picks the lower one,
                // e.g. indexes 5 and 6 for 12 items.
                var second = sortArray[(count / 2) - 1];
                result = NodeBase.Divide(NodeBase.Add(second, median, cursor), 2);
            } else {
                result = median;
            }

            return result;
        }
        /**
         * Compute median in optimized way.
         */
        private IObjectHolder2 MedianOfMedians(ResultList<IObjectHolder2> array) {
            var count = array.GetCount();

            // Lists of fewer than nine values are sorted directly; this also ends the recursion
            // between this method and Median.
            if (count < chunkSize) {
                // Compute median directly.
                return SortedMedian(array);
            }

            // Divide the array into subarray with CHUNK elements.
            var chunked = Split(array, chunkSize);
            var listToSort = new ResultList<IObjectHolder2>();

            // Compute median of each chunk.
            foreach (var split in chunked) {
                // Each chunk holds at most nine values, so 20 values give chunks of 9, 9 and 2 and
                // three medians.
                listToSort.Add(SortedMedian(split));
            }

            // Compute median of the medians.
            return Median(listToSort);
        }
        ///<summary>
        ///Number of values per subchunk (tile, leaf).
        ///</summary>
        private static int chunkSize = 9;
        ///<summary>
        ///Divides the list into lists of 'parts' items.
        ///</summary>
        private ResultList<ResultList<IObjectHolder2>> Split(ResultList<IObjectHolder2> array, int parts) {
            var result = new ResultList<ResultList<IObjectHolder2>>();
            for(var i = 0 ; i < array.GetCount(); i += parts) {
                var chunk = new ResultList<IObjectHolder2>();

                for(var j = 0; j < parts; j++) {
                    var index = i + j;

                    // The last chunk may be short; indexes past the end are skipped, so no chunk
                    // is ever padded.
                    if (index >= array.GetCount()) continue;

                    chunk.Add(array.Get(index));
                }

                result.Add(chunk);
            }

            return result;
        }
        /// <summary>
        /// Computes quick-select algorithm to find the nth smallest object in the array.
        /// </summary>
        private IObjectHolder2 Select(ResultList<IObjectHolder2> array, int index) {
            // Only a single-item list ends the recursion here; an empty list is not handled by
            // this check.
            if(array.GetCount() == 1) return array.Get(0);

            //computes the median of medians
            var medOfMeds = MedianOfMedians(array);
            //Split the array into smaller, equal and greater arrays in one pass
            var smaller = new ResultList<IObjectHolder2>();
            var larger = new ResultList<IObjectHolder2>();
            var equal = new ResultList<IObjectHolder2>();
            foreach (var next in array) {
                // Splitting into three groups keeps duplicates of the pivot together, so runs of
                // equal values do not recurse without end.
                var cvm = next.CompareHeldObject(medOfMeds, cursor);

                if (cvm < 0) {
                    smaller.Add(next);
                } else if (cvm > 0) {
                    larger.Add(next);
                } else {
                    equal.Add(next);
                }
            }

            var countSmaller = smaller.GetCount();
            if (index < countSmaller) {
                return Select(smaller, index);
            }

            var countEqual = equal.GetCount();
            // Any item in the equal group serves, since all of them compare equal to the pivot.
            if (index < countSmaller + countEqual) {
                // The median of medians was equal to the item we were searching for and
                // the count of items equal to the median of medians was more than or equal to
                // the required index.
                return equal.Get(0);
            }

            // We need to search the larger half of the list. But we can discount the count of
            // smaller and equal items in the search index.
            return Select(larger, index - countSmaller - countEqual);
        }
        ///<summary>
        ///Converts the value to the numeric type of the column by adding a typed zero.
        ///</summary>
        private IObjectHolder2 Scale(IObjectHolder2 median, int col) {
            // Column type 7 takes a decimal zero and all other columns take a double zero, so the
            // sum comes out in that numeric type.
            return NodeBase.Add(new ValueNode2(col == 7 ? (object)0m : (object)0d), median, cursor);
        }
        private IObjectHolder2 Median(ResultList<IObjectHolder2> array) {
            var count = array.GetCount();
            // Index count / 2 is the middle item for an odd count and the upper middle for an even
            // count, e.g. index 2 of 5 or index 3 of 6.
            var elementFull = Select(array, count / 2);
            if (count % 2 == 0) {
                var element0 = Select(array, (count / 2) - 1);
                var element1 = NodeBase.Divide(NodeBase.Add(element0, elementFull, cursor), 2);
                return element1;
            }
            return elementFull;
        }
        /// <summary>
        /// Public entry point; it scales each middle value before averaging and scales the average
        /// again, so the result keeps the column's numeric type.
        /// </summary>
        public IObjectHolder2 ScaledMedian(ResultList<IObjectHolder2> array, int col) {
            var count = array.GetCount();
            // Each Select call rebuilds its partitions from the whole list, so an even count takes
            // two full selections.
            var medOfMeds = Select(array, count / 2);
            medOfMeds = Scale(medOfMeds, col);

            if (count % 2 == 0) {
                //Even number of numbers in list.
                var element_midm1 = Select(array, (count / 2) - 1);
                element_midm1 = Scale(element_midm1, col);

                var element = NodeBase.Divide(NodeBase.Add(element_midm1, medOfMeds, cursor), 2);
                element = Scale(element, col);
                return element;
            } else {
                //Odd number of numbers in list.
                return medOfMeds;
            }
        }
        /**
         * Compares values using the writer cursor.
         */
        public sealed class ValueComparer : IComparer<IObjectHolder2> {
            private readonly IWriterCursor cursor;

            public ValueComparer(IWriterCursor cursor) {
                this.cursor = cursor;
            }

            public int Compare(IObjectHolder2 left, IObjectHolder2 right) {
                int result = left.CompareHeldObject(right, cursor);

                return result;
            }
        }
    }
}
