/*
 * Holds connection settings and the open IDbConnection for subclasses such as pKq. Provider,
 * connection string, user id and password are plain get/set pairs that a subclass reads when it
 * builds its connection. B is the open connection that sA() hands out. state is 0 after
 * construction and after Jz.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Reflection.Emit;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Timers;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Data.SqlTypes;
namespace nortedex
{
    internal abstract class pKr : pKm
    {
        private String provider;
        public String JW()
        {
            string value;
            value = this.provider;
            return value;
        }

        public void sc(string value)
        {
            this.provider = value;
        }

        private string connectionString;
        public string JK()
        {
            string value;
            value = this.connectionString;
            return value;
        }

        public void sL(string value)
        {
            this.connectionString = value;
        }

        private string userId;
        public string Jc()
        {
            string value;
            value = this.userId;
            return value;
        }

        public void sN(string value)
        {
            this.userId = value;
        }

        private string password;
        public string JL()
        {
            string value;
            value = this.password;
            return value;
        }

        public void sD(string value)
        {
            this.password = value;
        }

        /// <summary>
        /// The constructor and Jz set state to 0. pKq.JE sets it to 1 only after Open returns, so a
        /// failed Open leaves it unchanged.
        /// </summary>
        private int state;
        public int JN()
        {
            int value;
            value = this.state;
            return value;
        }

        public void sE(int value)
        {
            this.state = value;
        }

        /// <summary>
        /// While no connection is held this returns null instead of throwing.
        /// </summary>
        public String JD()
        {
            String database;
            if (B != null)
            {
                database = B.Database;
            }
            else
            {
                database = null;
            }

            String result;
            result = database;
            return result;
        }

        /// <summary>
        /// Does nothing in the base class. A subclass that opens a connection overrides it, as pKq
        /// does.
        /// </summary>
        public virtual void JE()
        {
        }

        protected System.Data.IDbConnection B = null;
        /// <summary>
        /// B is closed and dropped only when one is held, so a second call just resets state to 0.
        /// </summary>
        public void Jz()
        {
            if (B != null)
            {
                B.Close();
                B = null;
            }

            this.state = 0;
        }

        public System.Data.IDbConnection sA()
        {
            IDbConnection connection;
            connection = B;
            return connection;
        }

        public abstract pKy sG();
        public pKr()
        {
            this.state = 0;
        }
    }
}
