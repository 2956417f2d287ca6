namespace owo220a
{
    /* GoU describes the query behind a cursor. */
    internal class GoU
    {
        public string W; // The cursor property 'name'.
        public string y; // The cursor property 'database'.
        public string O; // The cursor property 'schema'.
        /// <summary>
        /// s is not set by the constructor and stays null until it is assigned.
        /// </summary>
        public GoL s; // The query to execute when the cursor is opened.

        public GoU(string name, string database, string schema)
        {
            this.W = name;
            this.y = database;
            this.O = schema;
        }
    }
}
