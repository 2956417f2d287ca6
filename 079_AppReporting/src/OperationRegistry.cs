/*
 * Holds static registry state. A type table is seeded in the static constructor with
 * GetFeedOperation under one upper-case key, and Config is seeded with CanProcessQuery=false. The
 * flags and the Names and Aliases arrays keep their default values, and FallbackTypes stays null.
 */
using System;

namespace App.Reporting {
  internal class OperationRegistry {
    public static bool IsLoaded = false;
    public static bool IsEnabled = false;

    public static qFZ<string, Type> OperationTypes = new qFZ<string, Type>();
    public static qFZ<string, Type> FallbackTypes = null;

    public static NV Config = new NV();

    public static string[] Names = null;

    public static string[] Aliases = null;

    static OperationRegistry() {
      Config.S("CanProcessQuery=false");

      OperationTypes.T("MELMETRO.RSSPROVIDEROPS.GETFEED", typeof(GetFeedOperation));
    } // OperationRegistry
  } // OperationRegistry
} // ns
