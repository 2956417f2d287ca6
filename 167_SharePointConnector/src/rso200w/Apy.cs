using System;
using System.Globalization;
using Web;

namespace rso200w
{
    /// <summary>
    ///  Вырожение, представляющее параметр. Содержит имя параметра и его значение.
    /// </summary>
    public sealed class Apy : ABh
    {
        /// <summary>
        /// Null means no value is bound. Readers then get the NULL preset, null, or -99.
        /// </summary>
        private Apv value;
        private readonly string name;

        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="type">Тип</param>
        /// <param name="value">Значение</param>
        public Apy(Aps type, string value)
            : this((string)null, new Apv(type, value))
        {
        }

        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="type">Тип</param>
        /// <param name="value">Значение</param>
        /// <param name="locale">Локализация</param>
        public Apy(Aps type, string value, System.Globalization.CultureInfo locale)
            : this((string)null, new Apv(type, value, locale))
        {
        }

        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="name">Имя параметра</param>
        public Apy(string name)
            : this(name, (Apv)null)
        {
        }

        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="value">Значение</param>
        public Apy(Apv value)
            : this((string)null, value)
        {
        }

        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="name">Имя параметра</param>
        /// <param name="value">Значение</param>
        public Apy(string name, Apv value)
        {
            this.value = value; this.name = name;
        }

        /// <summary>
        ///  Функция обработки значения параметра
        /// </summary>
        /// <returns>Значение параметра</returns>
        public override Apv cD()
        {
            Apv result;
            if (this.value == null)
            {
                // An unbound parameter evaluates as the shared NULL preset, never as null.
                result = Apv.C();
            }
            else
            {
                result = this.value;
            }

            return result;
        }

        /// <summary>
        ///  Функция определяет, является ли параметр константой
        /// </summary>
        /// <returns>Значение параметра задано</returns>
        public override bool ct()
        {
            // Only a bound value makes the parameter constant; a name alone does not.
            bool result = !(this.value == null);
            return result;
        }

        /// <summary>
        ///  Функция определяет, задано ли имя параметра
        /// </summary>
        /// <returns>Имя параметра задано</returns>
        public bool i()
        {
            // A null name and an empty name both count as unnamed.
            bool result = this.name != null && !this.name.Equals("");
            return result;
        }

        /// <summary>
        ///  Функция возвращает имя параметра
        /// </summary>
        /// <returns>Имя</returns>
        public string C()
        {
            string result = this.name;
            return result;
        }

        /// <summary>
        ///  Функция возвращает значение параметра
        /// </summary>
        /// <returns>Значение</returns>
        public object J()
        {
            object result;
            if (this.value != null)
            {
                // Returns the raw object, not formatted text.
                result = this.value.O();
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        ///  Функция возвращает значение параметра в виде строки
        /// </summary>
        /// <returns>Значение</returns>
        public string Y()
        {
            string result;
            if (this.value != null)
            {
                // The placeholder is null, so a null raw value also yields null.
                result = this.value.N(null);
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        ///  Функция возвращает тип параметра
        /// </summary>
        /// <returns>Тип</returns>
        public int G()
        {
            int result;
            if (this.value != null)
            {
                result = this.value.w();
            }
            else
            {
                // -99 marks an unbound parameter. It is not one of the codes the Apv string
                // constructor assigns.
                result = -99;
            }

            return result;
        }

        /// <summary>
        ///  Метод, представлюящий выражение в виде строки
        /// </summary>
        /// <param name="context">Контекст</param>
        /// <returns>Строковое представление</returns>
        public string i(ABd context)
        {
            // "@{0}" is the fallback pattern passed to BW.Fe along with context.v(); the name
            // fills {0}.
            string format = BW.Fe(context.v(), "@{0}");
            string displayName = "";
            // An unnamed parameter fills the placeholder with an empty string.
            if (this.name != null && this.name.Length > 0)
            {
                displayName = iXd.N(this.name, 1);
            }

            string[] arguments = new string[1];
            arguments[0] = displayName;
            string result = BW.CB(format, arguments);
            return result;
        }

        /// <summary>
        ///  Функция устанавливет значение для параметра
        /// </summary>
        /// <param name="value">Значение</param>
        public void C(Apv value)
        {
            this.value = value;
        }

        /// <summary>
        ///  Функция создает копию данного выражения
        /// </summary>
        /// <returns>Копия выражения</returns>
        public override object cl()
        {
            // The name is readonly, so it goes through the constructor; VF copies the value.
            Apy copy = new Apy(this.name, (Apv)null);
            copy.VF(this);
            object result = copy;
            return result;
        }

        protected override void VF(ABh source)
        {
            Apy other = (Apy)source;
            // The value is cloned, so rebinding or changing the copy leaves this parameter
            // unchanged.
            this.value = other.value == null ? null : (Apv)other.value.cl();
        }

        /// <summary>
        ///  Значение "NULL"
        /// </summary>
        private static readonly Apy NullParameter = new Apy(Apv.C());
    }
}
