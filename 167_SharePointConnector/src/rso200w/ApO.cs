/*
 * A column named "*", built with or without a table. Equals(string) is true only for the exact
 * text "*", and false whenever BW.wy(name) holds. ct() is always false. cl() copies with the same
 * bqp table and then VF.
 */
using System;

namespace rso200w
{
    /// <summary>
    ///  Специальный класс. Определяет столбец, обозначающий все столбцы таблицы. Необходим при разборе запроса для преобразования имен столбцов.
    /// </summary>
    internal sealed class ApO : AMy, AGs
    {
        public ApO()
            : base("*")
        {
        }

        public ApO(Apq table)
            : base(table, "*")
        {
        }

        public override bool Equals(string name)
        {
            bool result;
            if (!BW.wy(name))
            {
                result = name.Equals("*");
            }
            else
            {
                result = false;
            }

            return result;
        }

        public override bool ct()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Returns the shared preset from Apv.C(), not a new instance.
        /// </summary>
        public override Apv cD()
        {
            Apv result = Apv.C();
            return result;
        }

        public override object cl()
        {
            ApO copy = new ApO(this.bqp);
            copy.VF(this);
            object result = copy;
            return result;
        }
    }
}
