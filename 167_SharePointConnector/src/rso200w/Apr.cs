namespace rso200w
{
    /// <summary>
    ///  Базовый класс для запросов, которые создают или обновляют записи таблиц.
    ///  Хранит тип запроса и список столбцов, которые получают значения.
    /// </summary>
    public class Apr
    {
        
        /// <summary>
        ///  Конструктор.
        /// </summary>
        /// <param name="flags">Тип запроса.</param>
        public Apr(int flags)
            : this(flags, new ABy<ABj>())
        {
        }

        
        /// <summary>
        ///  Конструктор.
        /// </summary>
        /// <param name="flags">Тип запроса.</param>
        /// <param name="cols">Список столбцов/выражений, которые должны будут получать значения
        ///  выбранные для вставки/обновления записи.</param>
        public Apr(int flags, ABy<ABj> cols)
        {
            // The list is stored as given, not copied, so changes through Y() or by the caller
            // affect this query. The one-argument constructor supplies a new empty list, so Y() is
            // not null on that path.
            this.queryType = flags; this.columns = cols;
        }

        
        /// <summary>
        ///  Возвращает тип запроса.
        /// </summary>
        /// <returns>Тип запроса. Значение должно быть равно 1 или 2.</returns>
        public int e()
        {
            int result = this.queryType;
            return result;
        }

        
        /// <summary>
        ///  Возвращает список столбцов/выражений, которые должны будут получать значения
        ///  выбранные для вставки/обновления записи.
        /// </summary>
        /// <returns>Список столбцов.</returns>
        public ABy<ABj> Y()
        {
            ABy<ABj> result = this.columns;
            return result;
        }

        
        /// <summary>
        ///  Константа для описания вставки данных.
        /// </summary>
        public static readonly int A = 1;
        
        /// <summary>
        ///  Константа для описания обновления данных.
        /// </summary>
        public static readonly int brw = 2;
        /// <summary>
        /// Holds A (1) for inserts or brw (2) for updates.
        /// </summary>
        private readonly int queryType;
        private readonly ABy<ABj> columns;
    }
}
