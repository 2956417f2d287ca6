/*
 * Binds command parameters for pKy through DbCommand.Parameters, with each name prefixed by @. Ar
 * turns one pKS into a DbParameter made by ms, and mJ reads a value back by the same prefixed
 * name. An output value is found only if its name matches the one used when binding.
 */
using System;
using System.Data;
using System.Data.Common;

namespace nortedex
{
    internal class pKl : pKy
    {
        public pKl(pKm connection) : base(connection)
        {
        }

        protected override object mJ(System.Data.IDbCommand command, String name)
        {
            System.Data.Common.DbCommand dbCommand = command as System.Data.Common.DbCommand;
            object value;
            if (dbCommand != null)
            {
                value = dbCommand.Parameters["@" + name].Value;
            }
            else
            {
                value = null;
            }

            return value;
        }

        protected override void Ar(System.Data.IDbCommand command, pKS parameterInfo, int index)
        {
            System.Data.Common.DbCommand dbCommand = command as System.Data.Common.DbCommand;
            if (dbCommand != null)
            {
                System.Data.DbType dbType = System.Data.DbType.String;
                object value = null;
                // Type codes 1, 2, 3 and 7 pick String, Int32, Double and Binary, each with its
                // matching getter. Any other code keeps DbType.String and a null value, which
                // becomes DBNull below. Example: h() 2 with w() "id" gives parameter @id of type
                // Int32 holding u().
                switch (parameterInfo.h())
                {
                    case 1:
                        dbType = System.Data.DbType.String;
                        value = parameterInfo.t();
                        break;
                    case 2:
                        dbType = System.Data.DbType.Int32;
                        value = parameterInfo.u();
                        break;
                    case 3:
                        dbType = System.Data.DbType.Double;
                        value = parameterInfo.d();
                        break;
                    case 7:
                        dbType = System.Data.DbType.Binary;
                        value = parameterInfo.a();
                        break;
                }

                System.Data.Common.DbParameter parameter = this.ms("@" + parameterInfo.w(), dbType);
                // l() is cast straight to ParameterDirection, so 1 gives Input and 2 gives Output.
                // Only Input parameters receive the value; the others are left null and so get
                // DBNull.
                parameter.Direction = (System.Data.ParameterDirection)parameterInfo.l();
                if (parameter.Direction == System.Data.ParameterDirection.Input)
                {
                    parameter.Value = value;
                }

                if (parameter.Value == null)
                {
                    parameter.Value = System.DBNull.Value;
                }

                parameter.Size = -1;
                dbCommand.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Virtual, so an override can return a different DbParameter type. Here it is a pqz built
        /// from the prefixed name and the chosen DbType.
        /// </summary>
        protected virtual System.Data.Common.DbParameter ms(string name, System.Data.DbType dbType)
        {
            System.Data.Common.DbParameter parameter = new pqz(name, dbType);
            return parameter;
        }
    }
}
