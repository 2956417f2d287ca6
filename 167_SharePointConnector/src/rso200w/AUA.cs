using Web;
using ClientData;
using rso200w;
using System.Security;
using System.Security.Cryptography;

namespace rso200w
{
   /// <summary>
   ///  Контейнер с информацией о полученной записи
   /// </summary>
    public sealed class AUA
    {
        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="rec">Описание записи</param>
        /// <param name="value">Значение</param>
        public AUA(AUi rec, ABh value)
        {
            // Both fields are readonly, so the record and value stay paired for the life of the
            // object.
            this.record = rec; this.value = value;
        }

        /// <summary>
        ///  Функция возвращает описание записи
        /// </summary>
        /// <returns>Описатель</returns>
        public AUi e()
        {
            AUi result = this.record;
            return result;
        }

        /// <summary>
        ///  Функция возвращает выражения записи
        /// </summary>
        /// <returns>Выражение</returns>
        public ABh X()
        {
            ABh result = this.value;
            return result;
        }

        /// <summary>
        ///  Описание записи
        /// </summary>
        private readonly AUi record;

        /// <summary>
        ///  Значение записи
        /// </summary>
        private readonly ABh value;
    }
}
