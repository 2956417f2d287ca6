/*
 * Base for database commands built over a pKm connection. It stores command text, command type,
 * timeout and a list of pKS parameter descriptions, and creates a fresh IDbCommand from the
 * connection's sA() for each run. k() runs a reader and returns either one pKn or a pKK of cursor
 * outputs, while h() runs without rows and returns the affected count. Subclasses supply Ar, which
 * adds one parameter, and mJ, which reads one back. After execution y() uses mJ to copy return and
 * output values into a pKT, and w() disposes the last command.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace nortedex
{
    internal abstract class pKy
    {
        /// <summary>
        /// Every run asks W for sA(). hasReturnValue starts true and decides whether a RETURN_VALUE
        /// parameter is bound for stored procedures and read back in y().
        /// </summary>
        protected internal pKm W;
        private prr parameters;
        private bool hasReturnValue;
        protected internal pKy(pKm connection)
        {
            this.W = connection;
            this.hasReturnValue = true;
        }

        private string commandText;
        public string Q()
        {
            String text = this.commandText;
            return text;
        }

        public void v(string text)
        {
            this.commandText = text;
        }

        private int commandType;
        public int y()
        {
            int type = this.commandType;
            return type;
        }

        public void y(int type)
        {
            this.commandType = type;
        }

        /// <summary>
        /// cee holds the command created by the latest k() or h(); w() disposes it and sets it to
        /// null.
        /// </summary>
        public IDbCommand cee = null;
        /// <summary>
        /// A timeout of -1 means unset, and k() and h() then use 30 seconds. returnValueType is the
        /// type code given to the RETURN_VALUE pKS.
        /// </summary>
        private int timeout = -1;
        private int returnValueType = 2;
        protected internal bool H = false;
        public void Q(int seconds)
        {
            this.timeout = seconds;
        }

        /// <summary>
        /// Virtual hook for the text placed in CommandText; the base returns commandText unchanged.
        /// </summary>
        protected virtual string a()
        {
            String text = this.commandText;
            return text;
        }

        /// <summary>
        /// When set, both k() and h() attach this transaction to the command they create.
        /// </summary>
        protected IDbTransaction cef = null;
        public void F(IDbTransaction transaction)
        {
            this.cef = transaction;
        }

        public pKT k()
        {
            System.Data.IDbConnection connection = this.W.sA();
            System.Data.IDbCommand command = connection.CreateCommand();
            if (this.cef != null)
            {
                command.Transaction = this.cef;
            }

            command.CommandText = this.a();
            // Stored type 101 maps to StoredProcedure and 5 to Text. Any other value is cast
            // straight to CommandType, so 4 becomes StoredProcedure and 1 becomes Text.
            if (this.commandType == 101)
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;
            }
            else if (this.commandType == 5)
            {
                command.CommandType = System.Data.CommandType.Text;
            }
            else
            {
                command.CommandType = (System.Data.CommandType)this.commandType;
            }

            command.CommandTimeout = (this.timeout == -1) ? 30 : this.timeout;
            this.cee = command;
            // Only stored procedures can get the extra RETURN_VALUE parameter; other commands bind
            // the listed parameters alone.
            if (command.CommandType == System.Data.CommandType.StoredProcedure)
            {
                this.BindParameters(command, this.hasReturnValue);
            }
            else
            {
                this.BindParameters(command, false);
            }

            System.Data.IDataReader reader = command.ExecuteReader();
            pKK cursors = new pKK();
            // After ExecuteReader, each output pKS with type code 13 is looked up by its w() name.
            // If the parameter value is an IDataReader, it is wrapped in a named pKn and added to
            // cursors; a missing parameter or non-reader value gives a pKn over null.
            if (command.CommandType == System.Data.CommandType.StoredProcedure)
            {
                for (int index = 0; index < this.d(); index++)
                {
                    pKS parameterInfo = this.M(index);
                    if (!(parameterInfo == null))
                    {
                        if (parameterInfo.l() == 2)
                        {
                            if (parameterInfo.h() == 13)
                            {
                                System.Data.Common.DbParameter parameter = (command.Parameters[parameterInfo.w()] as System.Data.Common.DbParameter);
                                System.Data.IDataReader cursorReader = (parameter == null) ? null : (parameter.Value as System.Data.IDataReader);
                                pKn cursor = new pKn(cursorReader);
                                cursor.b(parameterInfo.w());
                                cursors.v(cursor);
                            }
                        }
                    }
                }
            }

            pKT result;
            // When cursors.y() is false the cursor collection is returned and the main reader goes
            // unwrapped. Otherwise the caller gets a pKn over the main reader.
            if (!cursors.y())
            {
                result = cursors;
            }
            else
            {
                result = new pKn(reader);
            }

            return result;
        }

        private static string resultSetLabel = "(Result Set)";
        /// <summary>
        /// mJ reads from the given command's parameters, so pass the command that was executed.
        /// RETURN_VALUE goes to retvalue when hasReturnValue is set, then each output pKS is copied
        /// under its w() name. Type-13 outputs get the text (Result Set) instead of a value.
        /// </summary>
        public void y(System.Data.IDbCommand command, pKT target)
        {
            if (this.hasReturnValue)
            {
                target.l("retvalue", this.mJ(command, "RETURN_VALUE"));
            }

            for (int index = 0; index < this.d(); index++)
            {
                pKS parameterInfo = this.M(index);
                if (!(parameterInfo == null))
                {
                    if (parameterInfo.l() == 2)
                    {
                        object value = null;
                        if (parameterInfo.h() == 13)
                        {
                            value = pKy.resultSetLabel;
                        }
                        else
                        {
                            value = this.mJ(command, parameterInfo.w());
                        }

                        target.l(parameterInfo.w(), value);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike k(), this casts the stored type directly with no 101 or 5 translation, binds no
        /// RETURN_VALUE, and returns ExecuteNonQuery's count as is.
        /// </summary>
        public int h()
        {
            System.Data.IDbConnection connection = this.W.sA();
            System.Data.IDbCommand command = connection.CreateCommand();
            if (this.cef != null)
            {
                command.Transaction = this.cef;
            }

            command.CommandText = this.a();
            command.CommandType = (System.Data.CommandType)this.commandType;
            command.CommandTimeout = (this.timeout == -1) ? 30 : this.timeout;
            this.cee = command;
            this.BindParameters(command, false);
            int affected = command.ExecuteNonQuery();
            return affected;
        }

        /// <summary>
        /// S gives yyyy-MM-dd HH:mm:ss, F gives MM/dd/yyyy HH:mm:ss, i gives the date only and b
        /// the time only. Each is virtual, so a subclass may return other patterns.
        /// </summary>
        protected internal virtual string S()
        {
            String format = "yyyy-MM-dd HH:mm:ss";
            return format;
        }

        protected internal virtual string F()
        {
            String format = "MM/dd/yyyy HH:mm:ss";
            return format;
        }

        protected internal virtual string i()
        {
            String format = "yyyy-MM-dd";
            return format;
        }

        protected internal virtual string b()
        {
            String format = "HH:mm:ss";
            return format;
        }

        /// <summary>
        /// Empties the list but keeps the prr instance. With no list yet it does nothing.
        /// </summary>
        public void j()
        {
            if (!(this.parameters == null))
            {
                this.parameters.Clear();
            }
        }

        /// <summary>
        /// The count is 0 before the first P() call, because the list is only created there.
        /// </summary>
        public int d()
        {
            int count;
            if (this.parameters == null)
            {
                count = 0;
            }
            else
            {
                count = this.parameters.b();
            }

            return count;
        }

        public pKS M(int index)
        {
            pKS parameterInfo;
            if (this.parameters == null)
            {
                parameterInfo = null;
            }
            else
            {
                parameterInfo = (pKS)this.parameters.h(index);
            }

            return parameterInfo;
        }

        /// <summary>
        /// The list is created on first use, and BindParameters later walks it by index from 0.
        /// </summary>
        public void P(pKS parameterInfo)
        {
            if (this.parameters == null)
            {
                this.parameters = new prr();
            }

            this.parameters.Add(parameterInfo);
        }

        private void AddInputParameter(System.Data.IDbCommand command, pKS parameterInfo, int index)
        {
            this.Ar(command, parameterInfo, index);
        }

        private void AddOutputParameter(System.Data.IDbCommand command, pKS parameterInfo, int index)
        {
            this.Ar(command, parameterInfo, index);
        }

        protected abstract void Ar(System.Data.IDbCommand command, pKS parameterInfo, int index);
        protected abstract object mJ(System.Data.IDbCommand command, String name);
        /// <summary>
        /// If the command type has a public BindByName property, reflection sets it to true.
        /// Providers that bind by position by default then match parameters by name.
        /// </summary>
        private void BindParameters(System.Data.IDbCommand command, bool withReturnValue)
        {
            PropertyInfo bindByName = command.GetType().GetProperty("BindByName", BindingFlags.Public | BindingFlags.Instance);
            if (bindByName != null)
            {
                bindByName.SetValue(command, true, null);
            }

            // position counts only input (l() 1) and output (l() 2) entries and starts at 1;
            // entries with any other l() are skipped. The RETURN_VALUE entry gets index -1.
            int position = 0;
            if (withReturnValue)
            {
                this.Ar(command, new pKS(6, "RETURN_VALUE", null, this.returnValueType, -1), -1);
            }

            if (!(this.parameters == null))
            {
                for (int index = 0; index < this.parameters.b(); index++)
                {
                    pKS parameterInfo = (pKS)this.parameters.h(index);
                    if (parameterInfo.l() == 1)
                    {
                        this.AddInputParameter(command, parameterInfo, ++position);
                    }
                    else
                    {
                        if (parameterInfo.l() == 2)
                        {
                            this.AddOutputParameter(command, parameterInfo, ++position);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from Dispose is swallowed, and cee is cleared either way, so a later w()
        /// does nothing.
        /// </summary>
        public void w()
        {
            try
            {
                if (this.cee != null)
                {
                    this.cee.Dispose();
                }
            }
            catch (Exception)
            {
            }

            this.cee = null;
        }
    }
}
