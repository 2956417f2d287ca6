/*
 * Maps per-document write errors onto result records. Each error is a YQB whose uII.a field holds
 * the zero-based document index as text. o fills the error list from a reader; H, e and f then
 * scan that list for every document and use the first error whose index matches. H appends info
 * objects, e appends table rows, and f fills count and exception arrays.
 */
using System;
using cx6k;
using dgF023;
using dC56;
using AHA;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using dgp200P;

namespace dgp200P
{
  internal sealed class uTP
  {
    /// <summary>
    /// Only static members are used; the private constructor keeps the class from being
    /// instantiated.
    /// </summary>
    private uTP()
    {
    }

    /// <summary>
    /// Registers a LastResultInfo result with a single _id column when it is missing, then adds one
    /// info object per document. A matched error gives Success false, AffectedRows 0 and the
    /// error's code and description; no match gives Success true and AffectedRows 1. The document's
    /// own _id is copied in both cases.
    /// </summary>
    public static void H(Wo results, YQB[] documents, lST<YQB> errors)
    {
      bool condition = results.u("LastResultInfo");
      if (!condition)
      {
        laK idColumn = new laK("_id", 16, 2000);
        results.t(new laK[]
        {
          idColumn
        });
      }
      for (int index = 0; index < documents.Length; index++)
      {
        YQB error = null;
        using (YaQ<YQB> iterator = errors.i())
        {
          while (iterator.MoveNext())
          {
            YQB candidate = iterator.Current;
            string errorIndex = candidate.wr(uII.a);
            // The format-and-replace just yields the index as text, so index 2 gives "2" for
            // comparison with the error's index field. The scan runs over all errors for every
            // document.
            condition = !NJ.wP("{0}".Replace("{0}", string.Empty + index), errorIndex);
            if (!condition)
            {
              error = candidate;
              break;
            }
          }
        }
        YQB info = lud.M();
        condition = error != null;
        if (condition)
        {
          info.rP("Success", "false");
          info.rP("AffectedRows", "0");
          info.rP("ErrorStatusCode", error.wr(uII.v));
          info.rP("ErrorDescription", error.wr(uII.P));
        }
        else
        {
          info.rP("Success", "true");
          info.rP("AffectedRows", "1");
        }
        info.rP("_id", documents[index].wr("_id"));
        results.a("LastResultInfo", info);
      }
    }

    /// <summary>
    /// Uses the same matching as H, but the result is a five-column table and each row is appended
    /// through results.i. Values are added in column order: _id, Success, AffectedRows,
    /// ErrorStatusCode, ErrorDescription. Successful rows put null in the two error columns, and
    /// reordering either list would misalign the rows.
    /// </summary>
    public static void e(Wo results, YQB[] documents, lST<YQB> errors)
    {
      lId table = new lId("LastResultInfo");
      bool condition = results.u("LastResultInfo");
      if (!condition)
      {
        laK idColumn = new laK("_id", 16, 2000);
        laK successColumn = new laK("Success", 16, 2000);
        laK affectedColumn = new laK("AffectedRows", 11, 4);
        laK codeColumn = new laK("ErrorStatusCode", 16, 2000);
        laK descriptionColumn = new laK("ErrorDescription", 16, 2000);
        results.f("LastResultInfo", new laK[]
        {
          idColumn,
          successColumn,
          affectedColumn,
          codeColumn,
          descriptionColumn
        });
      }
      for (int index = 0; index < documents.Length; index++)
      {
        YQB error = null;
        using (YaQ<YQB> iterator = errors.i())
        {
          while (iterator.MoveNext())
          {
            YQB candidate = iterator.Current;
            string errorIndex = candidate.wr(uII.a);
            condition = !NJ.wP("{0}".Replace("{0}", string.Empty + index), errorIndex);
            if (!condition)
            {
              error = candidate;
              break;
            }
          }
        }
        Yal row = new Yal();
        row.Add(documents[index].wr("_id"));
        condition = error != null;
        if (condition)
        {
          row.Add("false");
          row.Add("0");
          row.Add(error.wr(uII.v));
          row.Add(error.wr(uII.P));
        }
        else
        {
          row.Add("true");
          row.Add("1");
          row.Add(null);
          row.Add(null);
        }
        results.i(table, row);
      }
    }

    /// <summary>
    /// For each slot in counts, a matched error becomes an exception stored in failures at the same
    /// position, while success sets the count to 1. Failures must therefore be at least as long as
    /// counts. A null error list marks every slot as successful.
    /// </summary>
    public static void f(int[] counts, System.Exception[] failures, lST<YQB> errors)
    {
      for (int index = 0; index < counts.Length; index++)
      {
        YQB error = null;
        bool condition = errors != null;
        if (condition)
        {
          using (YaQ<YQB> iterator = errors.i())
          {
            while (iterator.MoveNext())
            {
              YQB candidate = iterator.Current;
              string errorIndex = candidate.wr(uII.a);
              condition = !NJ.wP("{0}".Replace("{0}", string.Empty + index), errorIndex);
              if (!condition)
              {
                error = candidate;
                break;
              }
            }
          }
        }
        condition = error != null;
        if (condition)
        {
          System.Exception[] target = failures;
          int position = index;
          string message = "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".";
          object[] arguments = new object[3];
          arguments[0] = error.wr(uII.a);
          arguments[1] = error.wr(uII.v);
          arguments[2] = error.wr(uII.P);
          target[position] = uNS.u(null, message, arguments);
        }
        else
        {
          counts[index] = 1;
        }
      }
    }

    /// <summary>
    /// Reads every remaining row of the reader, taking columns 0, 1 and 2 as index, code and
    /// message. Each row is logged and appended to errors as text, which is the form H, e and f
    /// compare against.
    /// </summary>
    public static void o(uhQ logger, uro reader, lST<YQB> errors)
    {
      while (reader.AX())
      {
        object[] arguments = new object[3];
        arguments[0] = reader.Ar(0);
        arguments[1] = reader.Ar(1);
        arguments[2] = reader.Ar(2);
        logger.cr(uNS.D("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", arguments), 0);
        YQB error = lud.M();
        error.rP(uII.a, string.Empty + reader.Ar(0));
        error.rP(uII.v, string.Empty + reader.Ar(1));
        error.rP(uII.P, string.Empty + reader.Ar(2));
        errors.Add(error);
      }
    }
  }
}
