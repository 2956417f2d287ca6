/*
 * Wraps StringUtil file calls so failures are logged at level 2 through ReportError. Writing,
 * listing and directory creation swallow the exception and do nothing or return an empty array.
 * ReadFile logs and then rethrows as a ConnectorException. A null logger silences all reporting.
 */
using System;

namespace NetSuiteConnector
{
  internal class SafeFileOps
  {
    protected internal static void ReportError(ErrorLogger logger, int level, string message, params object[] args)
    {
      if(logger == null)
      {
        return;
      }

      logger.c(level, LogCategory.W, message, args);
    }

    public static void TryWriteFile(ErrorLogger logger, string content, string fileName)
    {
      try
      {
        StringUtil.V(content, fileName);
      }
      catch(Exception)
      {
        SafeFileOps.ReportError(logger, 2, "Encountered an error when attempting to write to file {0}.", fileName);
      }
    }

    public static string[] ListFiles(ErrorLogger logger, string folder, string pattern)
    {
      // Starts as an empty array, so a skipped or failing listing returns zero files, never null.
      string[] files = new string[0];

      try
      {
        if(! StringUtil.Ot(folder))
        {
          files = StringUtil.G(folder, pattern);
        }
      }
      catch(Exception)
      {
        SafeFileOps.ReportError(logger, 2, "Encountered an error when attempting to list files in {0}.", pattern);
      }

      return files;
    }

    public static void EnsureDirectory(ErrorLogger logger, bool enabled, string folder)
    {
      try
      {
        // No directory work happens when creation is disabled, when the folder fails the Ot check,
        // or when the hg check holds for it.
        bool skip = ! enabled || StringUtil.Ot(folder) || StringUtil.hg(folder);

        if(! skip)
        {
          StringUtil.hh(StringUtil.hl(folder));
        }
      }
      catch(Exception)
      {
        SafeFileOps.ReportError(logger, 2, "Encountered an error when attempting to create a directory at {0}.", folder);
      }
    }

    public static string ReadFile(ErrorLogger logger, string fileName)
    {
      try
      {
        return StringUtil.hU(fileName);
      }
      catch (Exception ex)
      {
        SafeFileOps.ReportError(logger, 2, "Encountered an error when attempting to read from file{0}.", fileName);

        throw new ConnectorException(StringUtil.kl(ex));
      }
    }
  }
}
