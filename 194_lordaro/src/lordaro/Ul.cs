/*
 * An empty abstract parameter collection base that adds only a protected constructor.
 */
namespace lordaro {
    public abstract class Ul : System.Data.Common.DbParameterCollection {
        #region Constructors

        protected Ul() {
        }

        #endregion Constructors
    }
}
