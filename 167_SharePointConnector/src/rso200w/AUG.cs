using System;
using System.Collections.Generic;
using ClientData;

namespace rso200w
{
    /// <summary>
    ///  Реализует узел дерева выборки данных. Определяет базовый интерфейс взаимодействия между узлами
    /// </summary>
    internal abstract class AUG : AUq
    {
        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="next">Следующий узел в цепочке</param>
        /// <param name="exceptions">Коллекция исключений, полученных при работе</param>
        protected internal AUG(AUG next, System.Collections.Generic.IList<System.Exception> exceptions)
        {
            // next may be null to end the chain. exceptions may also be null, in which case
            // failures in Rn are dropped.
            this.d = next; this.y = exceptions;
        }

        /// <summary>
        ///  Функция обработки узла - выполняет обработку и передает данные следующему узлу
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="data">Данные запроса</param>
        public void O(ABM query, AUe data)
        {
            try
            {
                // The inner catch keeps one node's failure from stopping the chain, and the
                // finally runs the next node whether Rn succeeded or not.
                try
                {
                    this.Rn(query, data);
                }
                catch (System.Exception ex)
                {
                    if (this.y != null)
                    {
                        this.y.Add(ex);
                    }
                }
            }
            finally
            {
                if (this.d != null)
                {
                    // Each node calls the next, so call depth grows with chain length.
                    this.d.O(query, data);
                }
            }
        }

        /// <summary>
        ///  Функция обработки узла - проводит определенную обработку данных
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="data">Данные запроса</param>
        public abstract void Rn(ABM query, AUe data);

        /// <summary>
        ///  Следующий узел в цепочке
        /// </summary>
        protected internal readonly AUG d;

        /// <summary>
        ///  Коллекция исключений
        /// </summary>
        protected internal readonly System.Collections.Generic.IList<System.Exception> y;
    }
}
