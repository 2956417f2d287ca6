/*
 * Adds position queries to a row-limited cursor by forwarding the IPositionCursor calls to the
 * wrapped cursor. Those forwarded calls, SetPosition included, bypass the row limit; only the base
 * class's MoveNext, MovePrevious and SkipTo enforce it.
 */
namespace Archiving {
    internal sealed class LimitedPositionCursor : LimitedCursor, IPositionCursor {
        /// <summary>
        /// The cast requires the position cursor to also be a CacheReader; otherwise it throws
        /// InvalidCastException.
        /// </summary>
        public LimitedPositionCursor(IPositionCursor a, int c) : base((CacheReader)a, c) {
            positionCursor = a;
        }

        public bool HasPosition(int a) {
            return positionCursor.HasPosition(a);
        }

        public int GetPosition() {
            return positionCursor.GetPosition();
        }

        public void SetPosition(int a) {
            positionCursor.SetPosition(a);
        }

        public int GetSize() {
            return positionCursor.GetSize();
        }

        public bool HasNextRow() {
            return positionCursor.HasNextRow();
        }

        public bool HasPreviousRow() {
            return positionCursor.HasPreviousRow();
        }

        /// <summary>
        /// Reports bounded regardless of what the wrapped cursor says.
        /// </summary>
        public bool IsBounded() {
            return true;
        }

        private IPositionCursor positionCursor = null;
    }
}
