/*
 * Collects parameter sets for one batch of statements, copying each set as it is added, and keeps
 * one update count and one error per result passed to AddResult. Subclasses decide through
 * IsCompatible which statements fit, react to each addition in OnAdd, and carry out the batch in
 * OnExecute.
 */
using System;

namespace fpp240k
{
    internal abstract class StatementBatch
    {
        private string id;
        private LpZ<eHH> parameterSets;
        private LpZ<int> updateCounts;
        private LpZ<Exception> errors;
        private NGy owner;

        /// <summary>
        /// Static counter that gives batches the string ids 1, 2, 3 and so on in creation order.
        /// </summary>
        private static int nextId = 1;

        protected internal abstract bool IsCompatible(eKJ statement);

        protected internal abstract void OnAdd(LAw command, eHH parameters, bool flag);

        protected internal abstract void OnExecute(NBq connection);

        protected internal StatementBatch(NGy owner)
        {
            this.owner = owner;
            parameterSets = new LpZ<eHH>();
            updateCounts = new LpZ<int>();
            errors = new LpZ<Exception>();
            id = Convert.ToString(nextId++);
        }

        /// <summary>
        /// The count and error lists grow together, so index i refers to the same result in both.
        /// </summary>
        protected internal void AddResult(int updateCount, Exception error)
        {
            updateCounts.Add(updateCount);
            errors.Add(error);
        }

        /// <summary>
        /// OnAdd runs before the copy is made. Each parameter is replaced by its R() result in a
        /// new eHH, and a null set is stored as null so indexes stay aligned with the added
        /// entries.
        /// </summary>
        public void Add(LAw command, eHH parameters)
        {
            OnAdd(command, parameters, false);
            eHH copy = null;
            if (parameters != null)
            {
                copy = new eHH();
                LGH<eHN> enumerator = parameters.T();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        eHN parameter = enumerator.Current;
                        copy.Add((eHN)parameter.R());
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            parameterSets.Add(copy);
        }

        public bool CanAdd(eKJ statement)
        {
            bool result = IsCompatible(statement);
            return result;
        }

        public eHH GetParameters(int index)
        {
            eHH result = parameterSets.ck(index);
            return result;
        }

        public int GetCount()
        {
            int count = parameterSets.Pc();
            return count;
        }

        /// <summary>
        /// An index with no recorded result yet gives 0 instead of failing.
        /// </summary>
        public virtual int GetUpdateCount(int index)
        {
            int count = updateCounts.Pc() > index ? updateCounts.ck(index) : 0;
            return count;
        }

        public virtual Exception GetError(int index)
        {
            Exception error = errors.ck(index);
            return error;
        }

        public void Execute(NBq connection)
        {
            OnExecute(connection);
        }

        protected internal NGy GetOwner()
        {
            NGy result = owner;
            return result;
        }
    }
}
