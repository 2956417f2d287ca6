/*
 * Registers the email provider's workspace configuration, its pseudocolumn list, the mapping from
 * upper-case dotted names to table procedure types and a COUNT scalar function, all inside the
 * static constructor of EmailAdoOps. The runtime runs that constructor once, before any static
 * member of the class is first used. ScalarCount is the function object added to the shared scalar
 * mapping list, and it takes its answer from the current row's count value rather than counting
 * rows itself.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Windows.Forms;
using CPL = EvdeFen.Remoting.Rsb;
using MW = MelmeTro.modWork;
using PD = MelmeTro.modPublic;
using Str = MelmeTro.modString;
using rsbWD = EvdeFen.Remoting.Rsb.modProxyDataSet;
using WS = MelmeTro.modWorkspaceOps;
using AS = MelmeTro.modAddressSpace;
using CD = EvdeFen.Remoting.Rsb.modDataConversion;
using IO = System.IO;

namespace EvdeFen.ODBC.Email.Remoting.EmailadoOps 
{
  internal class EmailAdoOps 
  {
    /// <summary>
    /// Set to false here and not changed anywhere in this class.
    /// </summary>
    public static bool s_inited = false;
    public static bool BypassDataLimitChecks = false;
    public static string[] S_Count = {"COUNT"};
    public static string[] S_CoreInputColumns = null;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each dotted name can be registered only once.
    /// </summary>
    public static Dictionary<string, Type> S_Mappings = new Dictionary<string, Type>();

    public static Dictionary<string, Type> VirtualTables = null;
    public static CPL.PropertyList vOps = new CPL.PropertyList();

    static EmailAdoOps() 
    {

      CPL.ConfigRegistry.register(new RSBWorkspaceConfig());

      // All pseudocolumns go into a single comma-separated entry; MessageEntities reads several of
      // these names, such as IsHTML, ShowLabels, Overwrite and DownloadAttachments, from its input
      // tuple.
      vOps.add("Pseudocolumns=MaxItems,ItemsPerPage,SearchCriteria,IsHTML,Importance,Priority,Sensitivity,DeliveryNotification,ReadReceipt,ShowLabels,ShowThreadId,ShowMsgId,UIDMode,HasAttachments,DownloadAttachments,AttachmentFolder,EMLFolder,Overwrite");

      // Configuration Settings are taken care of in RSBWorkspaceConfig


      S_Mappings.Add("MELMETRO.EMAILADOOPS.EMAILADOCORE", typeof(EmailAdoCore));
      S_Mappings.Add("MELMETRO.EMAILADOOPS.MAILBOXES", typeof(Mailboxes));
      S_Mappings.Add("MELMETRO.EMAILADOOPS.MAILMESSAGES", typeof(MessageEntities));
      S_Mappings.Add("MELMETRO.EMAILADOOPS.SYSTABLECOLUMNS", typeof(SystemColumns));
      S_Mappings.Add("MELMETRO.EMAILADOOPS.SYSTABLES", typeof(SystemTables));

      // Scalar functions
      CD.mapAny2JavaScript.mappings.Add(new ScalarCount("COUNT", "int", 1, 1));
    } // static EmailAdoOps

  } // EmailAdoOps

  internal sealed class ScalarCount : CD.Scalar 
  {
    public ScalarCount(string prmFunctionName, string prmDataTypeName, int prmMinimumNumberOfParameters, int prmMaximumNumberOfParameters) 
      : base(prmFunctionName, prmDataTypeName, prmMinimumNumberOfParameters, prmMaximumNumberOfParameters) 
    {
    }

    /// <summary>
    /// The result depends only on the row's "count" value: a null or empty value becomes "0", and
    /// anything else is returned as it stands.
    /// </summary>
    public override string evaluate(CPL.Tuple prmCurrentRow, CD.Expression prmRemainingExpression, string[] prmParameters, string[] prmParameterTiers) 
    {
      string count;
      if (MW.isNull(prmCurrentRow.GetValueString("count"))) 
      {
        count = "0";
      } else {
        count = prmCurrentRow.GetValueString("count");
      }
      return count;
    }

    /// <summary>
    /// Always returns true, as does needsEntireWhere below.
    /// </summary>
    public override bool needsEntireSelect() 
    {
      bool rVal = true;
      return rVal;
    }

    public override bool needsEntireWhere() 
    {
      bool rVal = true;
      return rVal;
    }
  } // class ScalarCount
} // namespace
