/*
 * Static helpers for reading a dialect setting from a connection's sys_sqlinfo table, a fixed
 * table of flag arrays, and lenient text-to-bool parsing.
 */
using System;
using System.Data.Common;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

using EvdeFen.EntityFrameworkCore.JSON;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Annotations
{
  internal class DatabaseHelper
  {
    public static String GetDialect ( DbConnection k  )
    {
        String buf = null;

        try
        {
            using (DbCommand cmd = k.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'";
                using (DbDataReader dr = cmd.ExecuteReader())
                {
                    if ( dr.Read() )
                    {
                        // Only the second column of the first row is read; no row, any exception
                        // or a null result all end as an empty string.
                        buf = dr.GetString(1);
                    }
                }
            }
        }
        catch (Exception)
        {
            buf = null;
        }
        if ( buf == null )
        {
            buf = "";
        }
        return buf;
    }

    /// <summary>
    /// Index n holds n true values, from an empty array at 0 to two entries at 2.
    /// </summary>
    public static readonly bool[][] FlagSets = new bool[3][] {
        new bool [] {},
        new bool [] {true},
        new bool [] {true, true}
    };


    public static bool ParseBool(string x, bool y)
    {
        if (string.IsNullOrEmpty(x))
        {
            return y;
        }

        // After trimming and lowercasing, "1", "y", "yes", "t", "true", "on" and "-1" are true, so
        // " Yes " is true and "no" is false; only null or empty returns y.
        x = x.Trim().ToLower();
        if ((((x.Equals("1") || x.Equals("y")) || (x.Equals("yes") || x.Equals("t"))) || (x.Equals("true") || x.Equals("on"))) || x.Equals("-1"))
        {
            return true;
        }
        return false;
    }
  }
}
