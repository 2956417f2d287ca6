/*
 * Provides the pieces the DynamoDB adapter uses to run and describe tables. oYF is a static
 * registry that maps operation names to types, holds the CreateProcedure properties and builds the
 * wrapped operation chain for a provider operation. oYt splits a nested table name into an SQL
 * form and a DynamoDB form. oYI runs either a select or an update: select rows are read into oIw
 * jobs, which oYZ runs on a thread pool and then feeds back one row at a time into oYI.Yk. oYa
 * posts a DescribeTable body and reads the attributes, key schema, secondary indexes and item
 * count from the flattened response row. oYe, with oYV's type tracking, turns the parsed paths and
 * types into schema rows and data rows on the output.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using EvdeFen.Raldebex.AmazonDynamoDB;

namespace lanmeTia {
  /// <summary>
  /// DynamoDBアダプタ用のオペレーションを提供するクラスを取得する静的メソッドを定義するクラスです。
  /// </summary>
  internal class oYF {

    /// <summary>
    /// Operation名とその実装クラスを保持するテーブルです。
    /// <para>キー・・・Operation名（大文字化されている）</para>
    /// <para>値・・・Operation名で指定されるOperation実装クラスの型情報</para>
    /// </summary>
    public static MFk<String, System.Type> G = new MFk<String, System.Type>();

    /// <summary>
    /// プロバイダのオペレーション名とアダプタのオペレーションを紐づけるハッシュテーブルです。
    /// <para>キー・・・プロバイダのオペレーション名</para>
    /// <para>値・・・アダプタのオペレーションの型情報</para>
    /// </summary>
    public static MFk<String, System.Type> n = null;

    /// <summary>
    /// CreateProcedure用に使用する特性値等を保持するハッシュテーブルです。
    /// <para>キー・・・プロバイダ用の名前（大文字化されている）</para>
    /// <para>値・・・特性情報を元に生成されるQueryPropertyのインスタンス</para>
    /// </summary>
    public static MkS d;

    /// <summary>
    /// The static constructor runs once, before oYF is first used. G receives upper-case operation
    /// names mapped to their types, and d receives the CreateProcedure property values keyed by kFL
    /// constants.
    /// </summary>
    static oYF() {

      /* 初期化 Operation名とその実装クラスを保持するテーブルを取得する */

      /* Operation名とその実装クラスを設定 */

      /* Schema */
      G.VP("COREOPS.CREATESCHEMA", typeof(kkY));

      /* Other */
      G.VP("MELMETRO.DYNAMODBADOOPS.PROVIDEROPERATIONCALLER", typeof(oYD));


      /* 初期化 CreateProcedure用に使用する特性値等を保持するハッシュテーブルを取得する */

      d = new MkS();

      /* レポートスキーマモード(CreateSchemaCollection) */
      d.D(kFL.t, true);

      /* スキーマモード(CreateSchemaCollection) */
      d.D(kFL.M, true);

      /* サンプルスキーマモード(CreateSchemaCollection) */
      d.D(kFL.k, true);

      /* 戻り値の行数モード */
      d.D(kFL.v, kCJ.dxx);

      /* テーブル種類(CreateSchemaCollection) */
      d.D(kFL.f, kYa.egl);

      /* インデックス名(CreateIndex) */
      d.D(kFL.q, new String[] { "SecondaryIndexName" });

      /* クエリ実行のマルチスレッド機能を使うか */
      d.D(kFL.T, true);

      /* ストアドプロシージャの説明用のXML Schemaのパス(CreateSchemaCollection) */
      d.D(kFL.b, new String[] { "CreateSchema.RSB" });

      /* コンバーターのタイプ(CreateSchemaCollection) */
      d.D(kFL.I, typeof(oIq));

      /* 変換プロパティ(CreateSchemaCollection) */
      d.D(kFL.h, new String[] { "DynamoDBType=dyndb_type" });

      /* キーを小文字として扱いたい場合(CreateSchemaCollection) */
      d.D(kFL.r, false);

      /* コンバーターのドキュメント列名のデフォルト */
      d.D(kFL.V, new String[] { "DOCUMENT" });
    }

    ///==========================================================================================
    ///
    /// Operation取得関連
    ///
    ///==========================================================================================

    /// <summary>
    /// オペレーションを提供するクラスを取得します。
    /// </summary>
    /// <param name="providerop">プロバイダのオペレーション</param>
    /// <param name="ops">DynamoDBADOの各オペレーションを実行する際に必要となる情報</param>
    /// <returns>DynamoDBADO上で実行するオペレーションクラス</returns>
    public static JrX O(JYF providerop, MkM ops) {

      // Each new operation takes the previously built one as its inner operation. kFk is innermost
      // and gets null as its inner. kkH, built with a new opl, is outermost in both branches.
      JrX resultclazz;

      /* Each文によるデータ取得の場合 */
      if (ops == MkM.X) {

        /* Execute Select */
        JrX executeselect = new kFk(providerop, null);
        // In the Each (MkM.X) mode the chain is kFk, then kpZ, then MYk, then kSl. That is two
        // layers more than the other branch before kkH wraps it.
        JrX executeselectprint = new kpZ(providerop, executeselect);
        JrX executeselectf = new MYk(providerop, executeselectprint);
        JrX executeselecteach = new kSl(providerop, executeselectf);

        /* Each文を利用する場合はスレッドを利用 */
        JrX imp = new kkH(providerop, executeselecteach, new opl());
        resultclazz = imp;
      } else {

        /* Execute Select */
        JrX executeselect = new kFk(providerop, null);
        JrX executeselectprint = new kpZ(providerop, executeselect);
        JrX imp = new kkH(providerop, executeselectprint, new opl());
        resultclazz = imp;
      }

      return resultclazz;
    }

    ///==========================================================================================
    ///
    /// Subオペレーション取得関連
    ///
    ///==========================================================================================

    /// <summary>
    /// オブジェクト解析サブオペレーションを取得します。
    /// </summary>
    /// <returns>オブジェクト解析サブオペレーション</returns>
    public static oYl S() {
      // A new oIX is created on every call, so callers never share one sub-operation instance.
      oYl clazz = new oIX();
      return clazz;
    }
  }

  /// <summary>
  /// DynamoDBのテーブル名を解析するクラスです。
  /// </summary>
  internal class oYt {

    /// <summary>
    /// 区切り文字
    /// </summary>
    private char delimiter;

    /// <summary>
    /// スキーマパーサ
    /// </summary>
    private kFe schemaParser;

    /// <summary>
    /// DynamoDBのテーブル名
    /// </summary>
    private String dynamoDbTableName = null;

    /// <summary>
    /// SQLのテーブル名
    /// </summary>
    private String sqlTableName = null;

    /// <summary>
    /// 処理対象のテーブル名
    /// </summary>
    private String targetTableName;

    /// <summary>
    /// 表示テーブル名
    /// </summary>
    private String displayTableName;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public oYt(JHY conn) {

      /* 区切り文字を取得 */
      delimiter = oIl.t(conn);

      /* Metadataのスキーマパーサの作成 */
      schemaParser = conn.N(conn.no(), conn.nb(), null);

    }

    /// <summary>
    /// 区切り文字を指定するコンストラクタ
    /// </summary>
    /// <param name="s">スキーマパーサ</param>
    /// <param name="delim">区切り文字</param>
    public oYt(kFe s, char delim) {
      // This constructor skips the connection lookups. The caller must supply a parser and a
      // delimiter that match how the names passed to G(String) are separated.
      schemaParser = s;
      delimiter = delim;
    }

    /// <summary>
    /// 表示テーブル名を取得します。
    /// </summary>
    /// <returns>表示テーブル名</returns>
    public String G() {
      // G(), t() and I() return null until G(String) has run through the nesting loop. The early
      // return for an unnested schema leaves t() and I() as they were before.
      return displayTableName;
    }

    /// <summary>
    /// DynamoDBのテーブル名を取得します。
    /// </summary>
    /// <returns>DynamoDBのテーブル名</returns>
    public String t() {
      return dynamoDbTableName;
    }

    /// <summary>
    /// テーブル名（ドットで区切られていないSQLの状態のまま）を取得します。
    /// </summary>
    /// <returns>テーブル名（ドットで区切られていないSQLの状態のまま）</returns>
    public String I() {
      return sqlTableName;
    }

    /// <summary>
    /// 処理対象のテーブル名を取得します。
    /// </summary>
    /// <returns>処理対象のテーブル名</returns>
    public String N() {
      return targetTableName;
    }

    /// <summary>
    /// テーブル名を設定したロジックを実行します。
    /// </summary>
    /// <param name="table">テーブル名</param>
    public oYt G(String table) {
      // targetTableName is set first, so N() reports the input even when this method later throws
      // or returns early.
      targetTableName = table;

      oqF tableNameBuffer = new oqF();
      oqF dynamoDbTableNameBuffer = new oqF();

      /* SQLのスキーマを作成する際はドットで区切る */
      String[] tableArray = JUa.Bt(table, delimiter);

      /* いったん入れ子なしでのスキーマファイルが存在するかを確認する */
      MMS addscheme = null;
      // Any exception from the unnested lookup is swallowed, so a missing schema falls through to
      // the nested handling below.
      try {
        addscheme = schemaParser.O(table);
      } catch (System.Exception) {
      }

      /* 入れ子なしでのスキーマファイルが存在する場合 */
      if (addscheme != null) {

        // When a schema exists for the whole name, only the display name is set. No SQL or
        // DynamoDB name is built.
        displayTableName = addscheme.Jn("other:tableApiName");

        return this;
      }

      // A name that did not split into at least two parts has no nesting to parse. Without an
      // unnested schema it is rejected.
      if (tableArray.Length == 1) {
        throw new JDI(STR.xm, "Invalid table name : " + table);
      }
      // The first segment names the base schema and supplies the display name. The loop starts at
      // index 1, so the base segment itself goes into neither buffer.
      displayTableName = schemaParser.O(tableArray[0]).Jn("other:tableApiName");

      /* 最初はドットは含まない */
      bool dotPutting = true;
      // dotPutting stays true until the first "[x]" segment. needKeyIndex becomes true at the
      // first bracketed segment that JUa.Jr accepts and that is not "[0]". From then on, every
      // later plain segment is also written to the DynamoDB buffer.
      bool needKeyIndex = false;

      /* 
       * SQLのテーブル名、DynamoDBのテーブル名を作成 
       * SQL：Person.Address.street
       * DynamoDB：Person.[x].street
       * */
      for (int i = 1; i < tableArray.Length; i++) {
        // Worked example for tableArray {"T","a","[2]","b"}. At i=1, "a" is plain: it is written
        // quoted to the SQL buffer but not to the DynamoDB buffer, because needKeyIndex is false
        // and it is not the last segment. At i=2, "[2]" takes the bracketed branch, sets
        // needKeyIndex and passes "a" then "[2]" to the DynamoDB buffer. At i=3, "b" is last, so
        // it gets no trailing separator.
        String item = tableArray[i];

        /* 
         * key配列の番号を含んでいる場合
         * SQLのテーブル名にはなるべくキーは隠蔽して、
         * DynamoDBのテーブル名には[x]を含むようにする。
         * 但し、item.0というケースもあるので、私かに[0]で検索しておく
         **/
        bool isKeyIndex = item.Equals("[x]");
        // Only the last segment gets no separator. objectDotAdd uses the configured delimiter for
        // the DynamoDB name, while userDotAdd uses a literal "." for the SQL name.
        String objectDotAdd = i == tableArray.Length - 1 ? "" : delimiter + "";
        String userDotAdd = i == tableArray.Length - 1 ? "" : ".";

        if (isKeyIndex) {
          if (dotPutting) {
            // This runs only for the first "[x]", because dotPutting becomes false here. After
            // that, no segment writes to tableNameBuffer.
            tableNameBuffer.l(tableNameBuffer.K() - 1);
            dotPutting = false;
          }
          // For "[x]", the preceding segment is written to the DynamoDB buffer, not the "[x]" text
          // itself.
          dynamoDbTableNameBuffer.Ps(tableArray[i - 1]).Ps(objectDotAdd);

          continue;
        }

        /* テーブル名が数字で取得されている場合 */
        bool isNumericName =
             item.StartsWith("[")
             && item.EndsWith("]")
             && JUa.Jr(oqn.I(item, 1, item.Length - 1));
        if (isNumericName) {

          /* なるべくテーブル名に数字はいれないで、最後に(フラットのテーブルにクエリを投げる時用)
           * key.0 というケースもあるので[x]という状態は必ず含ませておく */
          if (dotPutting) {
            tableNameBuffer.l(tableNameBuffer.K() - 1);
            tableNameBuffer.Ps(item).Ps(userDotAdd);
          }
          // "[0]" does not set needKeyIndex. Only the first qualifying bracketed segment is
          // written to the DynamoDB buffer; later ones are blocked by the needKeyIndex test.
          if (!needKeyIndex && !item.Equals("[0]")) {
            needKeyIndex = true;
            dynamoDbTableNameBuffer.Ps(tableArray[i - 1]).Ps(item).Ps(objectDotAdd);
          }
          continue;
        }

        /* Actual tableName */
        if (dotPutting) {
          // Plain segments go into the SQL name wrapped in double quotes, for example a becomes
          // "a".
          tableNameBuffer.Ps("\"").Ps(item).Ps("\"").Ps(userDotAdd);
        }

        // A plain segment reaches the DynamoDB name only after a key index has been seen, or when
        // it is the last segment.
        if (needKeyIndex || i == tableArray.Length - 1) {
          dynamoDbTableNameBuffer.Ps(item).Ps(objectDotAdd);
        }

      }

      // When a buffer's K() is zero, the name is stored as null rather than as an empty string.
      sqlTableName = tableNameBuffer.K() == 0 ? null : tableNameBuffer.ToString();
      dynamoDbTableName = dynamoDbTableNameBuffer.K() == 0 ? null : dynamoDbTableNameBuffer.ToString();

      return this;
    }

  }

  /// <summary>
  /// DynamoDBアダプタでクエリ及び更新処理を実行するクラスです。
  /// </summary>
  internal class oYI : oYX, oYY {

    /// <summary>
    /// クエリオペレーションの実行情報保持インスタンス
    /// </summary>
    private JHY conn;

    /// <summary>
    /// 行
    /// </summary>
    private owX output;

    /// <summary>
    /// クエリとして実行するかどうか
    /// </summary>
    private bool isQuery;

    /// <summary>
    /// 型情報
    /// </summary>
    private kJn metadata;

    /// <summary>
    /// The connection and output are stored first, because ExecuteUpdate, ExecuteQuery, CreateJob
    /// and Yk all read these fields.
    /// </summary>
    public void LP(JHY connection, kaH table, oYn op) {

      conn = connection;
      output = op.v();

      /* 改めて型情報を取得する */
      metadata = Jbe.A(connection, table.S().dP());

      int index = 0;

      // Only columns for which wU(index) is true enter lowerColumnNames, keyed by the lower-cased
      // name with an empty value. CreateJob passes this map to oIJ jobs.
      while (index < metadata.N()) {
        if (metadata.wU(index)) {

          /* DynamoDBさまが小文字スタートの名前じゃないと検索できないため。 */
          lowerColumnNames.l(metadata.f(index).ToLower(), "");
        }
        index++;
      }

      /* クエリとして実行するかを判定する */
      isQuery = Jbe.Us(table.S());

      /* パラメータからマルチスレッド数を取得 */
      int maxthreadcount = JUa.nB(connection.nQ("MaxThreads"), 5);
      // The executor is created before the branch, with 5 as the fallback argument for MaxThreads.
      // Only the query path submits work to it.
      executor = new oYZ(this, maxthreadcount);

      if (isQuery) {
        ExecuteQuery(table, connection);
        return;
      }
      ExecuteUpdate(table);
    }

    /// <summary>
    /// 更新処理を実行します。
    /// </summary>
    /// <param name="table">テーブル情報</param>
    private void ExecuteUpdate(kaH table) {
      try {
        JrD command = conn.km(table.S());
        try {

          // When dM has variables, each one becomes an Mkb whose name drops its first character
          // through Substring(1). Otherwise sJ is used without parameters.
          bool hasvars = table.S().dM().t() > 0;
          if (hasvars) {

            Mke cols = new Mke(table.S().dM().t());

            using (kII<kHb> varcols = table.S().dM().K()) {
              while (varcols.MoveNext()) {
                kHb column = varcols.get_Current();
                // An empty variable name would make Substring(1) throw; the outer catch then wraps
                // that exception in a JDI.
                cols.Add(new Mkb(column.v().Substring(1), column.B(), column.t()));
              }
            }

            command.uo(null, table, cols);

          } else {
            command.sJ(null, table);
          }
          // TJ runs after the parameters are set. Afterwards a non-null gL(0) is treated as an
          // error response and raised as a JDI.
          command.TJ();

          /* 更新対象がない場合エラーレスポンスが返ってくる */
          if (command.gL(0) != null) {
            throw new JDI(STR.xm, JUa.on(command.gL(0)));
          }

          // On success, one row is written with "@affectedrows" set to "1", whatever the command
          // touched.
          output.Yw().nb("@affectedrows", "1");
          output.Yk();

        } finally {
          // Tb sits in finally, so it runs after success and after any exception thrown inside the
          // inner try.
          command.Tb();
        }
      } catch (JDI re) {
        // A JDI is rethrown unchanged so its message is not wrapped twice. Any other exception is
        // wrapped with STR.xm.
        throw re;
      } catch (System.Exception e) {
        throw new JDI(STR.xm, JUa.on(e));
      }
    }

    /// <summary>
    /// クエリ結果を行に登録する
    /// </summary>
    /// <param name="table">テーブル情報</param>
    /// <param name="connection">クエリオペレーションの実行情報</param>
    private void ExecuteQuery(kaH table, JHY connection) {

      // When JUa.kC accepts selectsql, no query runs and resultSet stays null. The column state is
      // still prepared, but no rows are produced.
      String selectsql = Jbe.Ue(table.S());

      /* Execute import and convert XML to JSON string. */
      Jen resultSet;
      try {
        resultSet = JUa.kC(selectsql) ? null : connection.QQ().hX(new kHl(selectsql));
      } catch (System.Exception e) {
        // Failure to run the select surfaces as a JUM, not a JDI.
        throw new JUM(JUa.on(e));
      }

      /* State */
      JeD columnState = new JeD(resultSet, table, connection, metadata, true);

      // 列情報の確認
      for (int i = 0; i < columnState.F.Length; i++) {
        // Slots of columnState.F that are null get a new Mkw built from the matching r entry. This
        // lets ReadRow call N() on every slot.
        bool isExists = columnState.F[i] != null;

        // 存在しなければ列情報を作成する
        if (!isExists) {
          Mkw column = new Mkw(columnState.r[i], (String)null);
          columnState.F[i] = column;
        }
      }

      if (resultSet != null) {

        int maxthreadcount = JUa.nB(connection.nQ("MaxThreads"), 5);
        // The thread count is clamped here, so zero or a negative setting still gives batches of
        // at least one job.
        if (maxthreadcount < 1) {
          maxthreadcount = 1;
        }
        kFI<oIw> vars = new kFI<oIw>();

        // One job collects rows until the row count equals hM() or its wFu() reports oII.X. The
        // job is then closed into vars and replaced with a fresh one.
        oIw imp = CreateJob(columnState);

        int rowcount = 0;
        while (resultSet.ha()) {

          rowcount++;
          ReadRow(resultSet, columnState, imp);
          if (rowcount == resultSet.hM() || imp.wFu() == oII.X) {

            vars.Add(imp);
            imp = CreateJob(columnState);
          }
          // Closed jobs are submitted when the count reaches hM() or vars holds maxthreadcount
          // jobs; with the default of 5, jobs go out five at a time. executor.l waits until its
          // batch is registered, so batches run one after another, and vars is cleared for reuse.
          if (rowcount == resultSet.hM() || vars.dV() == maxthreadcount) {

            executor.l(vars);
            vars.Clear();
          }
        }
      }
    }

    /// <summary>
    /// 実行結果から1行分のデータを取得する
    /// </summary>
    private void ReadRow(Jen reader, JeD state, oIw job) {

      // Each row becomes one oqM keyed by the column names from state.F.
      oqM newRow = new oqM();

      for (int i = 0; i < state.F.Length; i++) {

        /* カラム名 */
        String key = state.F[i].N();
        String sandan = null;
        bool succeedSandan = false;

        /* カラムが文字列で来る場合(仮想テーブル等) */
        Exception e = null;
        try {
          // When reader.hV(i) is true, hT(i) supplies the value as text. Otherwise, or if that
          // call throws, the byte path below is tried.
          if (reader.hV(i)) {
            sandan = reader.hT(i);
            succeedSandan = true;
          }
        } catch (System.Exception system_Exception) {
          e = system_Exception;
        }
        if (!succeedSandan) {
          try {
            // A new 400000-byte buffer is allocated for each column of each row that reaches this
            // path. A read returning zero or fewer bytes leaves the column unset.
            int maxBytes = 400000; /* Oracleの行の最大Byte数 */
            byte[] buffer = new byte[maxBytes];
            int readBytes = reader.ue(i, buffer, 0, maxBytes);
            if (readBytes > 0) {
              sandan = JUa.TR(buffer, 0, readBytes);
              succeedSandan = true;
            }
          } catch (System.Exception system_Exception1) {
            e = system_Exception1;
          }
        }

        // A column whose reads both fail or return nothing is left out of newRow rather than
        // stored as null.
        if (succeedSandan) {
          newRow.l(key, sandan);
        }

      }

      // The row goes only into the job. Output rows are written later, when oYZ registers the
      // job's results through Yk.
      job.YQ(newRow);

    }

    /// <summary>
    /// 行データを処理するジョブを作成する
    /// </summary>
    private oIw CreateJob(JeD state) {
      oIw clazz;
      // oIl.Fc(conn) picks the job type. Only oIJ receives lowerColumnNames.
      if (oIl.Fc(conn)) {
        clazz = new oIk(output, state);
      } else {
        clazz = new oIJ(output, lowerColumnNames, state);
      }
      return clazz;
    }

    /// <summary>
    /// 独自の行を登録する
    /// </summary>
    /// <param name="row">行データ</param>
    public void Yk(oqM row) {

      // oYZ.RegisterRows calls this once per result item. In query mode, the values are ordered by
      // the column list from conn.QQ().S().U(), so each row matches the declared column order.
      if (isQuery) {
        try {
          ooa values = new ooa();
          /* カラム名のリストを取得（順番を取得） */
          using (oqq<Mkw> columns = conn.QQ().S().U()) {
            while (columns.MoveNext()) {
              Mkw k = columns.get_Current();
              values.Add(row.W(k.N()));
            }
          }

          /* 行を登録する */
          conn.QQ().K().W(values);
        } catch (System.Exception e) {
          // Any failure while building or registering the row is reported with code "500".
          throw new JDI("500", JUa.on(e));
        }

      } else {
        // In update mode, Success is concatenated with "" so a null becomes an empty string, and
        // it is then checked by JUa.nt with true as the second argument. AffectedRows is copied to
        // the output as text.
        if (JUa.nt(row.W("Success") + "", true)) {
          output.ga("@affectedrows", row.W("AffectedRows") + "");
          output.Yk();
        } else {
          // A failed update row raises a "500" error carrying the row's ErrorMessage text.
          throw new JDI("500", row.W("ErrorMessage") + "");
        }
      }

    }

    /// <summary>
    /// クエリ実行のマルチスレッド処理
    /// </summary>
    private oYZ executor = null;


    /// <summary>
    /// SQL判定用の大文字小文字その他を吸収する
    /// </summary>
    private oqM lowerColumnNames = new oqM();

  }

  /// <summary>
  /// コードベースごとの型情報を判定するクラスです。
  /// </summary>
  internal class oYV {

    /// <summary> 型情報を判定するクラス </summary>
    private readonly Jna typeDetector;
    /// <summary>
    /// dynamoTypes maps each column name to its integer DynamoDB type code. The code is read back
    /// with (int) casts in l(String) and U(String).
    /// </summary>
    private readonly oqM dynamoTypes;

    public oYV(JHY connection) {

      dynamoTypes = new oqM();

      // The ignoretypes setting is passed to JnH.W. When JUa.nq matches TypeDetectionScheme
      // against "None", disredjd.l() is also called before Jna is built.
      String ignoretest = connection.nQ("ignoretypes");
      JnH disredjd = new JnH();
      disredjd.W(ignoretest);

      if (JUa.nq(connection.nQ("TypeDetectionScheme"), "None")) {
        disredjd.l();
      }

      typeDetector = new Jna(disredjd);
    }

    /// <summary>
    /// コードベースのキー文字列リストを戻す
    /// </summary>
    /// <returns></returns>
    public kFI<String> U() {
      return typeDetector.l();
    }
    /// <summary>
    /// コードベースごとの型判定に、型情報を追加する
    /// </summary>
    public void l(String column, String dbJavaName, int dynamoType) {

      // The first registration of a column records its type code and adds the column to the list
      // U() returns. Later calls keep the first code but still pass dbJavaName to K.
      if (!dynamoTypes.ContainsKey(column)) {
        dynamoTypes.l(column, dynamoType);

        typeDetector.l().Add(column);
      }

      typeDetector.K(column, dbJavaName);

    }
    /// <summary>
    /// コードベースごとの型情報を取得する
    /// </summary>
    public String l(String column) {
      // Worked cases: "unknown" first becomes "string". A type-2 column detected as "int" returns
      // "string", and "string" is written back through K. A column registered with -1, as oYe.m
      // does, returns "int" unchanged. A type-2 column detected as "date" keeps "date".
      String expectedJType = typeDetector.Ta(column);
      if (expectedJType.Equals("unknown")) {
        expectedJType = "string";
      }

      // 日付・時刻型変換機能を使用しない もしくはタイプが日付、時刻、日付と時刻の場合は解析された型情報を返す。
      if ((int)dynamoTypes.W(column) != 2 || expectedJType.Equals("date") || expectedJType.Equals("time") || expectedJType.Equals("datetime")) {
        return expectedJType;
      }

      expectedJType = "string";

      typeDetector.K(column, expectedJType);

      return expectedJType;
    }
    /// <summary>
    /// コードベースごとの型判定に、型情報を追加する
    /// </summary>
    public void U(String column, String dbJavaName, int dynamoType) {
      // Unlike l(column, ...), this overload overwrites the type code on every call and does not
      // add the column to the list U() returns.
      typeDetector.U(column, dbJavaName);
      dynamoTypes.l(column, dynamoType);
    }
    /// <summary>
    /// Dynamoの型情報を取得する
    /// </summary>
    public String U(String column) {
      // The stored type code is turned into its text form by oIo.K.
      return oIo.K((int)dynamoTypes.W(column));
    }
  }

  /// <summary>
  /// DynamoDBのDescribeTableの結果を解析するクラスです。
  /// </summary>
  internal class oYa : JlU {

    /// <summary>
    /// フィールドを格納したハッシュテーブル
    /// </summary>
    /// <returns>ハッシュテーブル</returns>
    public MFk<String, ooH<String>> S() {
      // S() and K() return the tables themselves, so callers see and share what Ts fills in.
      return fields;
    }

    /// <summary>
    /// KeySchemaを格納したハッシュテーブル
    /// </summary>
    /// <returns>ハッシュテーブル</returns>
    public MFk<String, String> K() {
      return keySchema;
    }
    /// <summary>
    /// レコード件数を戻す
    /// </summary>
    public int t() {
      return this.itemCount;
    }

    /// <summary>
    /// デシリアライズ処理を開始します。
    /// </summary>
    public void W(oYn op, string tableName) {

      /* Jsonを作る */
      JgX postBody = new JgX();

      /* Jsonに情報を詰める */
      postBody.S("/json/TableName", tableName, Jla<Jlb>.Y);

      // The request settings come from op.R(). oIl.W receives "post", the body and
      // "DescribeTable". caller.K sends the same postBody.ToString(), so the signed text and the
      // sent text are built from one object.
      Jlw request = oIl.S(op.R());

      /* Proxey経由の設定と認証つきProxeyの設定 */
      request.NL(oIl.K(op.R()));

      /* HmacSHA256でシグニチャーを作成する */
      oIl.W(request, op.R(), "post", postBody.ToString(), "DescribeTable");

      /* DescribeTable用のデシリアライザーを用意します。 */
      JgM deserializer = new JgM(op.v());

      // The deserializer is rooted at "/json/Table", and this instance is passed to it through q.
      deserializer.S("/json/Table");

      deserializer.q(this);

      /* デシリアライズ処理を開始します。 */
      oYS caller = new oYS(request, deserializer);
      // The body is passed first, then S("POST") is called on the caller.
      caller.K(postBody.ToString());
      caller.S("POST");
    }

    /// <summary>
    /// Tableオブジェクトを解析
    /// </summary>
    /// <param name="row"></param>
    public void Ts(owX row) {

      // The response arrives as one flattened row with names such as
      // "AttributeDefinitions.0.AttributeName". Reading stops at the first number whose name
      // JUa.kC accepts, so a gap in the numbering ends the list.
      okI mrecord = row.Yw();

      /* 順番に取得する */
      int attrnumber = 0;
      for (; ; ) {
        String attrnameColName = "AttributeDefinitions." + attrnumber + ".AttributeName";
        String attrtypeColName = "AttributeDefinitions." + attrnumber + ".AttributeType";

        String attrName = mrecord.iQ(attrnameColName);
        /* 項目がなくなったら抜ける */
        if (JUa.kC(attrName)) {
          break;
        }

        /* 属性の型を登録する */
        ooH<String> valueArray = new ooH<String>();
        // Slot 0 of each field's array holds the attribute type. U later puts index names into
        // slot 1.
        valueArray.Add(mrecord.iQ(attrtypeColName));
        fields.VP(attrName, valueArray);

        attrnumber++;
      }


      /* KeySchemaを取得する */
      I(mrecord);

      /* Global、Localの順にインデックス情報を取得する */
      U(mrecord, "Global");
      // Global indexes are read before Local ones, so their names come first. For example, an
      // attribute in global index "g1" and local index "l1" ends up with "g1,l1" in slot 1.
      U(mrecord, "Local");

      /* レコード件数 */
      this.itemCount = JUa.nB(mrecord.iQ("ItemCount"), 0);
    }

    /// <summary>
    /// インデックス情報を取得する
    /// </summary>
    /// <param name="record"></param>
    /// <param name="type"></param>
    private void U(okI record, string type) {
      int indexnumber = 0;
      for (; ; ) {
        // Index entries are read as "GlobalSecondaryIndexes.0.IndexName", and their key attributes
        // as "...KeySchema.0.AttributeName", until a blank name is found.
        String indexNameCol = type + "SecondaryIndexes." + indexnumber + ".IndexName";

        String indexNameVa = record.iQ(indexNameCol);
        /* 項目がなくなったら抜ける */
        if (JUa.kC(indexNameVa)) {
          break;
        }

        int attrnumber = 0;
        for (; ; ) {
          String attrnameIndex = type + "SecondaryIndexes." + indexnumber + ".KeySchema." + attrnumber + ".AttributeName";

          /* 項目がなくなったら抜ける */
          String attrNameVa = record.iQ(attrnameIndex);
          if (JUa.kC(attrNameVa)) {
            break;
          }

          /* Attribute Nameが登録されていた時のみ代入する */
          if (fields.ContainsKey(attrNameVa)) {

            // Index key attributes missing from AttributeDefinitions are skipped.
            ooH<String> item = fields.aT(attrNameVa);

            /* 配列の要素が２以上の場合はindexを追記する */
            if (item.G() > 1) {
              // When item.G() exceeds one, a name is already in slot 1, so the new index name is
              // joined with a comma. Otherwise B(1, ...) fills slot 1.
              item[1] = item[1] + "," + indexNameVa;
            } else {
              item.B(1, indexNameVa);
            }

          }

          attrnumber++;
        }
        indexnumber++;
      }

    }

    /// <summary>
    /// KeySchemaを取得する
    /// </summary>
    private void I(okI report) {
      int attrnumber = 0;
      for (; ; ) {
        String attrnameColName = "KeySchema." + attrnumber + ".AttributeName";
        String attrName = report.iQ(attrnameColName);
        /* 項目がなくなったら抜ける */
        if (JUa.kC(attrName)) {
          break;
        }

        // Only presence in keySchema matters; every value is an empty string.
        keySchema.VP(report.iQ(attrnameColName), "");

        attrnumber++;
      }
    }

    /// <summary>
    /// Fields
    /// </summary>
    private MFk<String, ooH<String>> fields = new MFk<String, ooH<String>>();

    /// <summary>
    /// KeySchemaの属性名
    /// </summary>
    private MFk<String, String> keySchema = new MFk<String, String>();

    /// <summary>
    /// Count
    /// </summary>
    private int itemCount = 0;

  }

  /// <summary>
  /// クエリの解析結果を処理する
  /// </summary>
  internal class oYe : oYH, oYb {

    /// <summary>
    /// コードベースの型判定
    /// </summary>
    private readonly oYV typeInfo;

    /// <summary>
    /// テーブル名
    /// </summary>
    private readonly String tableName;

    /// <summary>
    /// 行
    /// </summary>
    private readonly owX output;

    /// <summary>
    /// レスポンススキーマかどうか
    /// </summary>
    private readonly bool isSchemaReport;

    /// <summary>
    /// 区切り文字
    /// </summary>
    private readonly char delimiter;

    /// <summary>
    /// UseSimpleNames
    /// </summary>
    private readonly bool useSimpleNames;

    /// <summary>
    /// 型情報
    /// </summary>
    public oYV G() {
      // Returns the shared oYV, so outside registrations affect the types written by B.
      return typeInfo;
    }

    /// <summary>
    /// MapPath
    /// </summary>
    private MFk<String, String> keyColumns = new MFk<String, String>();
    /// <summary>
    /// xmlPath gets the delimiter plus the tag, and apiPath the delimiter plus the quoted tag.
    /// signedPath stays empty until the first index above zero. indexes gets -1 for each tag, so -1
    /// marks a tag level in that stack.
    /// </summary>
    private readonly oqF apiPath = new oqF();
    private readonly oqF xmlPath = new oqF();
    private readonly oqF signedPath = new oqF();
    private readonly ooH<String> segments = new ooH<String>();
    private readonly ooH<int> indexes = new ooH<int>();
    /* XPathからSQLのテーブル名を取得するためのテーブル */
    private oqM columnInfos = new oqM();
    /// <summary>
    /// pathToColumnName maps a path to its output column name. AddDataRows uses it to rename the
    /// keys of data rows.
    /// </summary>
    private oqM pathToColumnName = new oqM();
    /* スキーマ情報の行を保持 */
    private kFI<oIS> rows = new kFI<oIS>();
    /// <summary>
    /// schemaColumns keeps each column path once, in first-seen order, and is handed to oIl.l by B.
    /// </summary>
    private kFI<String> schemaColumns = new kFI<String>();
    /* Schemaを作成した列名を保持 */
    private MFk<String, String> addedColumns = new MFk<String, String>();

    /* 存在する列名(underscore -> xml) */
    private oqM existingNames = new oqM();


    /// <summary>
    /// The "connection" value of the row is cast to JHY. A value of any other type makes the cast
    /// throw.
    /// </summary>
    public oYe(owX row, String table, bool schemareport) {
      JHY c = (JHY)row.ik("connection");
      typeInfo = new oYV(c);

      useSimpleNames = c.kb("UseSimpleNames", false);

      tableName = table;
      this.output = row;
      delimiter = oIl.t(c);
      isSchemaReport = schemareport;
    }

    /// <summary>
    /// ネストされているSQLのテーブル名を保持します。
    /// </summary>
    public void U(MFk<String, String> g) {
      // Replaces the whole key map. A null map only turns off the IsKey marks in AddColumnRow.
      keyColumns = g;
    }

    /// <summary>
    /// XPathからSQLのテーブル名を取得するためのテーブルを作成する
    /// </summary>
    /// <param name="fields">フィールド</param>
    public void K(MFk<String, ooH<String>> fields) {

      // Slot 0 is the DynamoDB type name, converted by oIo.W for the detector and by oIo.x for the
      // type code. Slot 1, when present and not blank per JUa.kC, becomes "other:index".
      ooZ iter = fields.t();
      while (iter.YY()) {
        String key = (String)iter.YP();
        ooH<String> attr = fields.aT(key);

        String dbjavaname = attr.Pe(0);
        String javatype = oIo.W(dbjavaname);

        oqM fieldInfo = new oqM();
        fieldInfo.l("other:apiname", "\"" + key + "\"");

        fieldInfo.l("other:relativepath", key);
        fieldInfo.l("other:fullpath", key);

        /* 配列の要素を１つ以上を持つ場合は、index付きとする */
        if (attr.G() > 1 && !JUa.kC(attr.Pe(1))) {
          fieldInfo.l("other:index", attr.Pe(1));
        }

        columnInfos.l(key, fieldInfo);

        pathToColumnName.l(key, key);

        typeInfo.l(key, javatype, oIo.x(dbjavaname));
      }
    }

    /// <summary>
    /// DescribeTable参照時に、列（コードベースとしての型）を追加する
    /// </summary>
    public void m(kJn s) {

      // In schema report mode, only key marks and types are registered here and the path tables
      // are left alone. The code -1 means l(String) does not force these columns to "string".
      Mkw[] fieldArray = s.R();

      Mkw field;
      oqM tableInfo;
      for (int i = 0; i < fieldArray.Length; i++) {

        field = fieldArray[i];
        if (!isSchemaReport) {

          /* 列名、型を作成 */
          tableInfo = new oqM();
          tableInfo.l("other:apiname", field.Jn("other:apiname"));
          tableInfo.l("other:relativepath", field.Jn("other:relativepath"));
          tableInfo.l("other:fullpath", field.Jn("other:fullpath"));

          /* XPath:SQL名の登録 */
          columnInfos.l(field.N(), tableInfo);
          /* XPath:XPathの登録 */
          pathToColumnName.l(field.Jn("other:fullpath"), field.N());

        }

        if (field.PP()) {

          /* 型 KeySchemaだった場合のみKeyをセットする */
          keyColumns.VP(field.N(), "");
        }

        /* 型情報をセットする */
        typeInfo.l(field.N(), kDk.l(field.S()), -1);

      }

    }

    /// <summary>
    /// アンダースコア置換後のカラム名の重複チェック用のテーブルに格納します。
    /// </summary>
    /// <param name="s">存在する値</param>
    public void R(kIt<kIH> s) {

      using (kII<kIH> iter = s.K()) {

        while (iter.MoveNext()) {

          kIH kq = iter.get_Current();
          // A kHZ element clears existingNames and stops the loop, so B adds no leftover columns.
          // Other names are stored lower-cased, matching B's lower-case removal.
          if (kq is kHZ) {
            existingNames.Clear();
            break;
          }
          String name = kq.B();
          existingNames.l(name.ToLower(), "");
        }
      }
    }

    /// <summary>
    /// スキーマの行を作成する
    /// </summary>
    public void B() {

      /* 先にツリーから作成したSchemaを作成する */
      oqM mapdDataRead = oIl.l(schemaColumns);

      /* 
       * jsonに存在しない名前を探すための残しておく
       * JsonからのSchema作成では型は判別しないため
       */
      oqM remainingTags = (oqM)existingNames.Clone();

      // Columns known to the type detector are written first, and each one is removed from
      // remainingTags. Only names never seen by the detector remain afterwards.
      using (oqq<String> iterator = typeInfo.U().U()) {
        while (iterator.MoveNext()) {
          String addedName = iterator.get_Current();
          AddColumnRow(addedName, mapdDataRead);

          /* 存在する名前を取り出す */
          remainingTags.Remove(addedName.ToLower());
        }
      }

      /* Jsonスキーマ作成時には現れない列の分を作成 */
      ooZ remain = remainingTags.l();
      while (remain.YY()) {

        String remainTableName = (String)remain.YP();

        // Leftover names are registered as "string" with code 2, then given path info keyed by the
        // name itself.
        typeInfo.l(remainTableName, "string", 2);

        oqM columnInfo = new oqM();
        columnInfo.l("other:apiname", "\"" + remainTableName + "\"");
        columnInfo.l("other:relativepath", remainTableName);
        columnInfo.l("other:fullpath", remainTableName);

        /* XPath:SQL名の登録 */
        columnInfos.l(remainTableName, columnInfo);

        AddColumnRow(remainTableName, mapdDataRead);
      }

      // The pseudo column follows the real columns. Data rows come last, because AddDataRows
      // renames keys through pathToColumnName, which AddColumnRow fills.
      AddPseudoColumnRow();

      AddDataRows();

    }
    /// <summary>
    /// 行を追加する
    /// </summary>
    private void AddColumnRow(String name, oqM mappedNames) {

      /* writeadd */
      String systemDataType = typeInfo.l(name);

      // Outside schema report mode, columnInfo is read below, so the name must already be in
      // columnInfos through K, m, LZ or the leftover loop in B.
      oqM columnInfo = (oqM)columnInfos.W(name);

      /* Metadata編集準備 */
      this.output.ga("@isschema", "true");
      this.output.ga("TableName", tableName);
      // The column name comes from the oIl.l mapping first, then from JUa.kt when UseSimpleNames
      // is set, and otherwise is the raw name.
      if (mappedNames.ContainsKey(name)) {
        this.output.ga("ColumnName", (String)mappedNames.W(name));
        if (isSchemaReport) {
          pathToColumnName.l(name, (String)mappedNames.W(name));
        } else {
          pathToColumnName.l(columnInfo.W("other:fullpath"), (String)mappedNames.W(name));
        }
      } else {
        if (useSimpleNames) {
          String keyname = JUa.kt(name);
          this.output.ga("ColumnName", keyname);

          if (isSchemaReport) {
            pathToColumnName.l(name, keyname);
          } else {
            pathToColumnName.l(columnInfo.W("other:fullpath"), keyname);
          }
        } else {
          // This branch does not update pathToColumnName, so data rows keep any mapping set
          // earlier for this path.
          this.output.ga("ColumnName", name);
        }
      }
      this.output.ga("SystemDataType", systemDataType);
      this.output.ga("Description", "Dynamic Column.");

      if (keyColumns != null && keyColumns.ContainsKey(name)) {
        this.output.ga("IsKey", "true");
      }
      // Date, time and datetime columns, and every column in schema report mode, are marked not
      // filterable. Other columns get the comparison operator list.
      if (JUa.nq(systemDataType, "datetime") || JUa.nq(systemDataType, "date") || JUa.nq(systemDataType, "time") || isSchemaReport) {
        this.output.ga("other:filterable", "false");
      } else {
        this.output.ga("other:supportedoperators", "=,!=,>,<,>=,<=");
        this.output.ga("other:filterable", "true");
      }
      if (!isSchemaReport) {
        this.output.ga("other:apiname", (String)columnInfo.W("other:apiname"));
        this.output.ga("other:relativepath", (String)columnInfo.W("other:relativepath"));
        this.output.ga("other:fullpath", (String)columnInfo.W("other:fullpath"));
        this.output.ga("other:index", (String)columnInfo.W("other:index"));/* indexを設定 */
      }

      // A null DynamoDB type text is written as an empty string.
      this.output.ga("other:dynamodatatype", typeInfo.U(name) ?? "");

      this.output.Yk();
    }

    /// <summary>
    /// レコード取得後疑似項目を行追加する
    /// </summary>
    private void AddPseudoColumnRow() {

      // The pseudo column is added only when PseudoColumns matches "*=*" per JUa.nq.
      bool newAttrflag = JUa.nq(this.output.MY("PseudoColumns"), "*=*");
      /* 疑似項目の要求がなければ終わる */
      if (!newAttrflag) {
        return;
      }

      this.output.ga("ColumnName", "SecondaryIndexName");

      this.output.ga("SystemDataType", "string");
      // Description is set with gP here, while the other fields use ga.
      this.output.gP("Description", "A column for specifying which index to use when selecting data.");

      this.output.ga("IsReadOnly", "true");

      this.output.ga("IsPseudoColumn", "true");

      this.output.Yk();

    }

    /// <summary>
    /// 行を追加する
    /// </summary>
    private void AddDataRows() {

      using (oqq<oIS> iterator = this.rows.U()) {
        while (iterator.MoveNext()) {
          oIS row = iterator.get_Current();
          // iJ(true) is called on the record before each data row's fields are set.
          this.output.Yw().iJ(true);

          for (int i = 0; i < row.W().dV(); i++) {
            String columnName = row.W().bg(i);
            // A column name with no entry in pathToColumnName passes through unchanged.
            if (pathToColumnName.ContainsKey(columnName)) {
              columnName = (String)pathToColumnName.W(columnName);
            }
            this.output.ga(columnName, row.I().bg(i));
          }

          this.output.Yk();
        }
      }

    }

    /// <summary>
    /// コードを解析しつつ、SQLのテーブル名を生成する
    /// </summary>
    /// <param name="tagName">タグ名</param>
    public void YL(String tagName) {
      // YL and YT must be paired like open and close tags, because YT removes exactly what YL
      // added.
      xmlPath.Ps(delimiter).Ps(tagName);
      apiPath.Ps(delimiter).Ps(Quote(tagName));

      // A tag is added to signedPath only after it has started.
      if (signedPath.K() > 0) {
        /** セグメントを追加する */
        signedPath.Ps(delimiter).Ps(tagName);
      }
      /** セグメントを追加する */
      segments.Add(tagName);
      indexes.Add(-1);
    }

    /// <summary>
    /// タグ名中にインデックスを追加する
    /// </summary>
    /// <param name="index">インデックスをつけます</param>
    public void Ye(int index) {

      // The index is pushed even when signedPath is not started, so YV can pop it later.
      indexes.Add(index);

      /* xmlPathのsegmentをセットする */
      xmlPath.Ps(delimiter).Ps((Object)index);
      apiPath.Ps("[").Ps((Object)index).Ps("]");

      /* 記号付きのセグメントをセットする */
      if (signedPath.K() == 0) {
        /* Listの場合はセグメント部分に記号なしのセグメントしか無いため */
        if (index > 0) {

          /** セグメントを追加する */
          signedPath.Ps(delimiter).Ps(segments.Pe(segments.G() - 1));

          /* 記号付きセグメントは後ろから取る */
          oqF segmentsignalforAdd = new oqF();

          // The loop walks indexes from the end back to the nearest -1. For a stack ending -1, 0,
          // 2, it visits 2 and then 0, so nested list positions are all kept.
          for (int i = indexes.G() - 1; i >= 0; i--) {
            if (indexes.Pe(i) == -1) {
              break;
            }
            segmentsignalforAdd.nM(0, "]").nM(0, indexes.Pe(i) + "").nM(0, "[");
          }

          signedPath.Ps(segmentsignalforAdd);
        }
      } else {
        // Once signedPath has started, every index is added to it, including 0.
        signedPath.Ps("[").Ps((Object)index).Ps("]");
      }
    }

    /// <summary>
    /// 品名中に付けたインデックスをXPath用から削除し、記号付きData定義用を要素分減らします
    /// </summary>
    /// <param name="index">セグメントから削除するインデックス</param>
    public void YV(int index) {

      /* 前のインデックスをListから削除する */
      indexes.Pg(indexes.G() - 1);

      // For index 12, Ye added three characters (the delimiter and "12") to xmlPath and four
      // ("[12]") to apiPath. Here 1+2 and 2+2 are removed.
      xmlPath.l(xmlPath.K() - 1 - string.Concat(index + "").Length);
      /* パスは[x]で１つ分長いので、プラスする */
      apiPath.l(apiPath.K() - 2 - string.Concat(index + "").Length);

      if (signedPath.K() > 0) {
        signedPath.l(signedPath.K() - 2 - string.Concat(index + "").Length);
      }
    }

    /// <summary>
    /// タグ名中に付けたインデックスをXPath用から削除し、記号付きData定義用を要素分減らします
    /// </summary>
    /// <param name="tagName">セグメントから削除するタグ名</param>
    public void YT(String tagName) {

      /* 前のインデックスをListから削除する */
      indexes.Pg(indexes.G() - 1);

      // For tag "name", YL added 5 characters to xmlPath and 7 to apiPath, counting the delimiter
      // and two quotes. These are the 1+4 and 3+4 removed here.
      xmlPath.l(xmlPath.K() - 1 - tagName.Length); // ".x" 分を削除
      apiPath.l(apiPath.K() - 3 - tagName.Length);

      if (signedPath.K() > 0) {
        signedPath.l(signedPath.K() - 1 - tagName.Length); // ".x" 分を削除
      }

      /* タグを削除する */
      segments.Pg(segments.G() - 1);

    }

    /// <summary>
    /// 列の解析を検知する
    /// </summary>
    public void LZ(string path, string dbType, int dynamoType) {

      /* 列のパスを取得する */
      string columnPath = oqn.t(xmlPath, 1);
      // addedColumns removes duplicate raw paths. With UseSimpleNames, the JUa.kt form is stored
      // in schemaColumns, but duplicates are still checked on the raw path.
      if (!addedColumns.ContainsKey(columnPath)) {

        if (useSimpleNames) {
          schemaColumns.Add(JUa.kt(columnPath));
        } else {
          schemaColumns.Add(columnPath);
        }
        addedColumns.VP(columnPath, "");
      }

      // In schema report mode, the type is keyed by the path argument and the path tables are not
      // touched.
      if (isSchemaReport) {
        typeInfo.U(path, dbType, dynamoType);
        return;
      }

      pathToColumnName.l(path, columnPath);
      // The first column info for a path is kept. relativepath is the last tag when signedPath has
      // not started.
      if (!columnInfos.ContainsKey(columnPath)) {
        oqM columnInfo = new oqM();
        columnInfo.l("other:apiname", oqn.t(apiPath, 1));
        columnInfo.l("other:relativepath", (signedPath.K() == 0 ? segments.Pe(segments.G() - 1) : oqn.t(signedPath, 1)));
        columnInfo.l("other:fullpath", path);

        /* XPath:SQL名の登録 */
        columnInfos.l(columnPath, columnInfo);

      }
      typeInfo.U(columnPath, dbType, dynamoType);

    }

    /// <summary>
    /// elementをダブルクォートでくくる。
    /// </summary>
    private String Quote(String s) {
      String ret = ("\"" + s + "\"");
      return ret;
    }

    /// <summary>
    /// AdapterRowImpにスキーマ情報を送信
    /// </summary>
    public void Yg(oIS row) {
      // The result of row.R() is stored, not the row itself. These rows are written out by
      // AddDataRows during B.
      this.rows.Add(row.R());
    }

  }

  /// <summary>
  /// クエリ実行のマルチスレッド処理を行う実装クラスです。
  /// </summary>
  internal class oYZ : Jlo {

    /// <summary>
    /// Core
    /// </summary>
    private readonly oYY core;

    /// <summary>
    /// ページネーションのスレッドリスト
    /// </summary>
    private readonly ktq threads;

    /// <summary>
    /// バッファ
    /// </summary>
    private readonly oqM buffer = new oqM();

    /// <summary>
    /// スレッドで発生した例外
    /// </summary>
    private volatile Exception failure = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="owner">クエリ解析情報を実行するOperation</param>
    /// <param name="threadCount">マルチスレッド数</param>
    public oYZ(oYY owner, int threadCount) {
      // The pool gets this instance, so its callbacks sh and uu fill buffer and failure.
      this.core = owner;
      threads = new ktq(this, threadCount);
    }

    /// <summary>
    /// クエリを実行し解析します。
    /// </summary>
    /// <param name="jobs">スレッドに引き渡すジョブのリスト</param>
    public void l(kFI<oIw> jobs) {

      JgX req = new JgX();
      req.N(false);

      /* ページネーションしつづける */
      int cnt = 0;

      /* ページに送信しながらべつでリクエスト準備をはじめます */
      using (oqq<oIw> ilist = jobs.U()) {
        while (ilist.MoveNext()) {
          oIw job = ilist.get_Current();
          // Jobs are numbered from "1" afresh on each call, in submission order.
          cnt++;
          job.Yn("" + cnt);

          threads.I(job);
        }
      }

      // Polls every 100 ms until one buffered result exists per submitted job. A job that fails
      // never adds to the buffer, so uu records its exception, which ends the loop and is thrown.
      do {
        try {
          System.Threading.Thread.Sleep(100);
        } catch (Exception) {
          /* 無視 */
        }
      } while (buffer.E() < cnt && failure == null);

      // The volatile field is read once into a local, so the check and the message use the same
      // exception.
      Exception error = failure;
      if (error != null) {
        // The buffer is cleared before throwing, so results of a failed batch do not reach the
        // next call.
        buffer.Clear();
        throw new JDI(STR.xm, JUa.on(error));
      }

      /* 終わったらセット */
      RegisterRows();
    }

    /// <summary>
    /// 取得した行を登録する。
    /// </summary>
    private void RegisterRows() {
      /* パースしたレスポンス情報分反復 */
      string[] keys = JUa.Jo(buffer);
      // The outer keys come from JUa.Jo(buffer), and each value is a map of rows. Each inner row
      // is passed to core.Yk, which for oYI writes one output row.
      for (int i = 0; i < keys.Length; i++) {
        String size = keys[i];
        oqM scannedItemsMap = (oqM)buffer.W(size);
        String[] itemPK = JUa.Jo(scannedItemsMap);
        for (int j = 0; j < itemPK.Length; j++) {
          String itemk = itemPK[j];
          oqM itemSet = (oqM)scannedItemsMap.W(itemk);

          /* １件分の行を登録する */
          core.Yk(itemSet);
        }
      }

      /* べつの処理も実行してしまうのでクリアする */
      buffer.Clear();
    }

    /// <summary>
    /// スレッド処理のコールバック（処理なし）
    /// </summary>
    public void VY(kXl pool) {
    }

    /// <summary>
    /// 全スレッド処理が完了した時に呼び出される
    /// </summary>
    public void VZ(kXl pool) {
    }

    /// <summary>
    /// スレッド起動時に呼び出される
    /// </summary>
    public void TF(kXl pool) {
    }

    /// <summary>
    /// スレッド完了時に呼び出される。
    /// </summary>
    public void sQ(kXl pool, Jlq job) {
    }

    /// <summary>
    /// ブロック単位の処理が完了した時に呼び出される。
    /// </summary>
    public void sh(kXl pool, Jlq job) {
      /* 成功 */
      buffer.l(job.Vu(), ((oIw)job).wFw());
    }

    /// <summary>
    /// スレッドで例外が発生した時に呼び出される。
    /// </summary>
    public void uu(kXl pool, Jlq job, Exception e) {
      // When several jobs fail, the exception recorded last is the one l reads on its next poll.
      failure = e;
    }
  }
}
