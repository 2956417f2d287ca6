using System;
namespace CodeMessages
{
    ///
    /// <summary>
    /// Exception support for our math evaluator
    /// </summary>
    ///
    internal class ParseException:System.Exception
    {
        ///
        /// <summary>
        /// Index of last parsed character
        /// </summary>
        ///
        private int position;
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="pos">
        /// Index of the last character parsed
        /// </param>
        /// <param name="detail">
        /// Detail string
        /// </param>
        ///
        public ParseException(int pos,string detail):base(detail)
        {
            // Kept separately from the message so callers can point at the failing place in the
            // formula.
            position = pos;
        }
        ///
        ///<summary>
        /// Get the index value of the last parsed character
        ///</summary>
        ///
        /// <returns>
        /// int
        /// </returns>
        ///
        public int GetPosition()
        {
            return position;
        }

        ///
        ///<summary>
        /// Set the index value of the last parsed character
        ///</summary>
        ///
        /// <param name="pos">
        /// Index of the last parsed character
        /// </param>
        ///
        public void SetPosition(int pos)
        {
            position=pos;
        }
    }
}
