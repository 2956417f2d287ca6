/*
 * Presents a list of RawResultSet objects as one reader; current is the active set and index its
 * position in resultSets. Reading and metadata calls go to current and wrap any exception as
 * ConnectorException2 with "MultipleResultSet". NextResultSet drops the finished entry from the
 * list, closes the old current and moves to the next one. With no current, GetCount gives 0 and
 * GetRowsAffected gives -1.
 */
using System;



namespace NetSuiteConnector

{

    class ResultSetChain : RawResultSet, IResultSetReader

    {

        private int index;



        private RawResultSet current;



        private ItemList<RawResultSet> resultSets;



        /// <summary>
        /// Example with two sets at index 0: slot 0 is set to null, index becomes 1 and the second
        /// set becomes current, so the result is true. The next call nulls slot 1, index becomes 2
        /// and the result is false while current stays the second set. A missing list or a negative
        /// index also gives false.
        /// </summary>
        public bool NextResultSet()

        {

            bool result;

            if (this.resultSets != null && this.index >= 0)

            {

                this.resultSets.s(this.index, null);

                this.index++;

                if (this.index < this.resultSets.cc())

                {

                    if (this.current != null)

                    {

                        this.current.CloseReader();

                    }

                    this.current = this.resultSets.qP(this.index);

                    result = true;

                }

                else

                {

                    result = false;

                }

            }

            else

            {

                result = false;

            }

            return result;

        }



        /// <summary>
        /// Only an OutputParameterSource as current counts as an empty result.
        /// </summary>
        public bool IsEmptyResult()

        {

            bool result;

            if (this.current != null)

            {

                if (this.current is OutputParameterSource)

                {

                    result = true;

                    return result;

                }

            }

            result = false;

            return result;

        }



        public bool Read()

        {

            bool result;

            try

            {

                if (this.current != null)

                {

                    result = this.current.Read();

                }

                else

                {

                    result = false;

                }

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("MultipleResultSet", ErrorMessages.K(ex), ex);

            }

            return result;

        }



        public bool ReadNext()

        {

            bool result;

            try

            {

                if (this.current != null)

                {

                    result = this.current.ReadNext();

                }

                else

                {

                    result = false;

                }

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("MultipleResultSet", ErrorMessages.K(ex), ex);

            }

            return result;

        }



        public bool Advance(int count)

        {

            bool result;

            try

            {

                if (this.current != null)

                {

                    result = this.current.Advance(count);

                }

                else

                {

                    result = false;

                }

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("MultipleResultSet", ErrorMessages.K(ex), ex);

            }

            return result;

        }



        public void CloseReader()

        {

            try

            {

                if (this.current != null)

                {

                    this.current.CloseReader();

                }

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("MultipleResultSet", ErrorMessages.K(ex), ex);

            }

        }



        public ColumnDefinition2[] GetColumns()

        {

            ColumnDefinition2[] result;

            try

            {

                if (this.current != null)

                {

                    result = this.current.GetColumns();

                }

                else

                {

                    result = null;

                }

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("MultipleResultSet", ErrorMessages.K(ex), ex);

            }

            return result;

        }



        /// <summary>
        /// There is no null check: with no current set, the NullReferenceException is caught and
        /// rethrown as ConnectorException2.
        /// </summary>
        public object GetValue(int column)

        {

            object result;

            try

            {

                result = this.current.GetValue(column);

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("MultipleResultSet", ErrorMessages.K(ex), ex);

            }

            return result;

        }



        public object GetValueAt(int column, int type)

        {

            object result;

            try

            {

                result = this.current.GetValueAt(column, type);

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("MultipleResultSet", ErrorMessages.K(ex), ex);

            }

            return result;

        }



        public int GetCount()

        {

            int result;

            if (this.current != null)

            {

                result = this.current.GetCount();

            }

            else

            {

                result = 0;

            }

            return result;

        }



        public int GetRowsAffected()

        {

            int result;

            if (this.current != null)

            {

                result = this.current.GetRowsAffected();

            }

            else

            {

                result = -1;

            }

            return result;

        }



        /// <summary>
        /// Not wrapped: any exception here, including one from a null current, reaches the caller
        /// unchanged.
        /// </summary>
        public void SetContext(LogContext context)

        {

            this.current.SetContext(context);

        }

    }

}
