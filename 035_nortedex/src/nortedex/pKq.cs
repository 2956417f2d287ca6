/*
 * Opens a pqa connection from the settings held in pKr and creates pKl commands bound to it. JE
 * builds the connection string with l(), opens the connection and sets state to 1. sG hands this
 * connection to each new pKl.
 */
using System;
using System.Data.Common;
using pKm=nortedex.pKm;
using pKr=nortedex.pKr;
using pKy=nortedex.pKy;
using pKx=nortedex.pKx;
using pqa=nortedex.pqa;
namespace nortedex
{
    internal class pKq : pKr
    {
        public override pKy sG()
        {
            pKy command = new pKl(this);
            return command;
        }

        protected String l()
        {
            String connectionString = this.JK();
            String userId = this.Jc();
            String password = this.JL();
            String provider = this.JW();
            String built = connectionString;
            string result;
            // Example: connection string Data Source=a.db, user u and password p give Data
            // Source=a.db;User ID=u;Password=p;. A provider x would add Provider="x"; at the
            // front, and an empty user id leaves out both user and password.
            if (!(String.IsNullOrEmpty(provider)))
            {
                built = "Provider=\"" + provider + "\";" + built;
            }

            if (!(String.IsNullOrEmpty(userId)))
            {
                built = String.Format("{0};User ID={1};Password={2};", built, userId, password);
            }
            result = built;
            return result;
        }

        public override void JE()
        {
            this.B = new pqa();
            this.B.ConnectionString = this.l();
            this.B.Open();
            this.sE(1);
        }
    }
}
