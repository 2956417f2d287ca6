namespace dto200R
{
    /// <summary>
    /// Ancestor of all scalar functions.
    /// </summary>
    internal abstract class AJT
    {
        /// <summary>
        /// The implementation doing the work.
        /// </summary>
        /// <param name="parameters">The arguments of the function.</param>
        public abstract string TQ(string[] parameters);

        /// <summary>
        /// Executes the the scalar function.
        /// </summary>
        /// <param name="fields">Fields that denote the schema of the args.</param>
        /// <param name="args">The arguments to pass to the scalar.</param>
        /// <returns>The result of the scalar.</returns>
        public string Yk(string[] fields, string[] args)
        {
            // Schema fields come first and arguments after them, so TQ sees one flat list in that
            // order.
            Acm<string> array = new Acm<string>();
            if (fields != null && fields.Length > 0)
            {
                foreach (string f in fields)
                {
                    array.Add(f);
                }
            }

            // args is read without a null check, so a null args array throws here, while a null
            // fields array is allowed.
            if (args.Length > 0)
            {
                foreach (string a in args)
                {
                    array.Add(a);
                }
            }

            string[] fullArgs = new string[0];
            // Replaces the empty starting array; TQ always receives a non-null array, possibly of
            // length zero.
            fullArgs = (string[])array.a(typeof(string));
            string obj = this.TQ(fullArgs);
            return obj;
        }
    }
}
