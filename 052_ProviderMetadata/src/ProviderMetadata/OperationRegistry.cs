/*
 * Holds static lookup tables filled once by the static constructor. OperationTypes maps upper-case
 * operation keys to the types registered for them, and OperationOptions collects option values
 * under numeric jxD keys. BuildPipeline assembles a new chain of settings-bound layers for a
 * connection, and mode selects between two shapes.
 */
using System;
using ProviderMetadata;



namespace ProviderMetadata {
internal class OperationRegistry
{
    public static KeyedMap<string, System.Type> OperationTypes;
    public static KeyedMap<string, System.Type> AlternateTypes;
    public static jxG OperationOptions;
    /// <summary>
    /// Runs before any member is first used, so the options and the jGA.w call are in place before
    /// BuildPipeline or any lookup. AlternateTypes starts null and receives nothing here.
    /// </summary>
    static OperationRegistry()
    {
        OperationTypes = new KeyedMap<string, System.Type>();
        AlternateTypes = null;

      OperationOptions = new jxG();
      jGA.w(10, true);
      OperationOptions.a((jxD)161, "*");
      OperationOptions.a((jxD)169, "Token");
      OperationOptions.a((jxD)110, true);
      OperationOptions.a((jxD)71, okt.erj);
      OperationOptions.a((jxD)58, true);
      OperationOptions.a((jxD)65, new string[] { "Location" });
      OperationOptions.a((jxD)55, true);
      OperationOptions.a((jxD)30, new string[] { "JSONPath=other:xpath" });
      OperationOptions.a((jxD)137, true);
      OperationTypes.rZ("MELMETRO.JSONPROVIDEROPS.TESTCONNECTION", typeof(TestConnectionOperation));
      OperationTypes.rZ("MELMETRO.JSONPROVIDEROPS.DISCONNECT", typeof(SilentJsonProcedure));
      OperationTypes.rZ("MELMETRO.JSONPROVIDEROPS.SYSTABLES", typeof(SysTablesOperation));
      OperationTypes.rZ("MELMETRO.JSONPROVIDEROPS.SYSTABLECOLUMNS", typeof(JsonSysColumnsCommand));
      OperationTypes.rZ("MELMETRO.JSONPROVIDEROPS.GET", typeof(JsonTableReader));
      OperationTypes.rZ("MELMETRO.JSONPROVIDEROPS.CREATESCHEMA", typeof(JsonSchemaCreator));
      OperationTypes.rZ("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(qAu));
      OperationTypes.rZ("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(qAo));
      OperationTypes.rZ("MELMETRO.UTILADOOPS.PUSHPAGETOKEN", typeof(PushPageTokenAction));
      OperationTypes.rZ("MELMETRO.UTILADOOPS.SLEEP", typeof(SleepAction));
      OperationTypes.rZ("MELMETRO.UTILADOOPS.REFRESHOAUTH", typeof(CloseConnectionAction));
      OperationTypes.rZ("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(qFc));
    }
    /// <summary>
    /// Every layer receives the same settings and wraps the next one, with opu innermost and given
    /// null. Mode jxL.D adds a jtr layer between oyy and ojG, and both shapes end inside an ooS
    /// that also holds a new qzx.
    /// </summary>
    public static xhy BuildPipeline(ConnectionSettings settings, jxL mode)
    {
      if (mode == jxL.D)
      {
        oyy v_1 = new oyy(settings, new jtr(settings, new ojG(settings, new oAD(settings, new opu(settings, null)))));
        ooS v_2 = new ooS(settings, v_1, new qzx());
        return v_2;
      }
      else
      {
        oyy v_3 = new oyy(settings, new ojG(settings, new oAD(settings, new opu(settings, null))));
        ooS v_4 = new ooS(settings, v_3, new qzx());
        return v_4;
      }
    }
}
}
