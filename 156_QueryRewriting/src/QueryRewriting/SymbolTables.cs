/*
 * Declares a holder class of 265 static string-to-int dictionary fields and a set of interfaces
 * that fix the method signatures other types in the program implement; nothing here has a method
 * body, so all behaviour lives in the implementing classes. The interfaces link through shared
 * types: SelectQuery, Expression and Expression2 run through the query-side contracts,
 * IQuerySource and ISchemaReader expose the same metadata arrays, and three writer interfaces
 * extend IStreamWriter2. The only state is the static fields of SymbolTables, which any code in
 * the assembly can read and assign directly. Adding a member without a body to any interface
 * forces every implementing class to add it before the program compiles again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace QueryRewriting
{
	/// <summary>
	/// Holds state only through static fields, so every instance, if one is ever created through
	/// the implicit constructor, sees the same dictionaries, and sealed keeps subclasses from
	/// adding members around them. The names are numbered with three zero-padded digits, so an
	/// ordinal sort of the names matches declaration order: FieldMap009 sorts before FieldMap010,
	/// where unpadded names would put FieldMap10 before FieldMap9.
	/// </summary>
	internal sealed class SymbolTables
	{
		/// <summary>
		/// None of these fields has an initializer, so each holds null until some code assigns it,
		/// and an indexer or TryGetValue call on an unassigned field throws NullReferenceException.
		/// The fields are not readonly, so code can swap a whole dictionary as well as change its
		/// entries. On an assigned dictionary the indexer throws KeyNotFoundException for a missing
		/// key while TryGetValue returns false, and a null key throws ArgumentNullException.
		/// Dictionary allows reads from several threads only while no thread writes, so threads
		/// that update a map need coordination outside this class.
		/// </summary>
		internal static Dictionary<string, int> FieldMap001;
		internal static Dictionary<string, int> FieldMap002;
		internal static Dictionary<string, int> FieldMap003;
		internal static Dictionary<string, int> FieldMap004;
		internal static Dictionary<string, int> FieldMap005;
		internal static Dictionary<string, int> FieldMap006;
		internal static Dictionary<string, int> FieldMap007;
		internal static Dictionary<string, int> FieldMap008;
		internal static Dictionary<string, int> FieldMap009;
		internal static Dictionary<string, int> FieldMap010;
		internal static Dictionary<string, int> FieldMap011;
		internal static Dictionary<string, int> FieldMap012;
		internal static Dictionary<string, int> FieldMap013;
		internal static Dictionary<string, int> FieldMap014;
		internal static Dictionary<string, int> FieldMap015;
		internal static Dictionary<string, int> FieldMap016;
		internal static Dictionary<string, int> FieldMap017;
		internal static Dictionary<string, int> FieldMap018;
		internal static Dictionary<string, int> FieldMap019;
		internal static Dictionary<string, int> FieldMap020;
		internal static Dictionary<string, int> FieldMap021;
		internal static Dictionary<string, int> FieldMap022;
		internal static Dictionary<string, int> FieldMap023;
		internal static Dictionary<string, int> FieldMap024;
		internal static Dictionary<string, int> FieldMap025;
		internal static Dictionary<string, int> FieldMap026;
		internal static Dictionary<string, int> FieldMap027;
		internal static Dictionary<string, int> FieldMap028;
		internal static Dictionary<string, int> FieldMap029;
		internal static Dictionary<string, int> FieldMap030;
		internal static Dictionary<string, int> FieldMap031;
		internal static Dictionary<string, int> FieldMap032;
		internal static Dictionary<string, int> FieldMap033;
		internal static Dictionary<string, int> FieldMap034;
		internal static Dictionary<string, int> FieldMap035;
		internal static Dictionary<string, int> FieldMap036;
		internal static Dictionary<string, int> FieldMap037;
		internal static Dictionary<string, int> FieldMap038;
		internal static Dictionary<string, int> FieldMap039;
		internal static Dictionary<string, int> FieldMap040;
		internal static Dictionary<string, int> FieldMap041;
		internal static Dictionary<string, int> FieldMap042;
		internal static Dictionary<string, int> FieldMap043;
		internal static Dictionary<string, int> FieldMap044;
		internal static Dictionary<string, int> FieldMap045;
		internal static Dictionary<string, int> FieldMap046;
		internal static Dictionary<string, int> FieldMap047;
		internal static Dictionary<string, int> FieldMap048;
		internal static Dictionary<string, int> FieldMap049;
		internal static Dictionary<string, int> FieldMap050;
		internal static Dictionary<string, int> FieldMap051;
		internal static Dictionary<string, int> FieldMap052;
		internal static Dictionary<string, int> FieldMap053;
		internal static Dictionary<string, int> FieldMap054;
		internal static Dictionary<string, int> FieldMap055;
		internal static Dictionary<string, int> FieldMap056;
		internal static Dictionary<string, int> FieldMap057;
		internal static Dictionary<string, int> FieldMap058;
		internal static Dictionary<string, int> FieldMap059;
		internal static Dictionary<string, int> FieldMap060;
		internal static Dictionary<string, int> FieldMap061;
		internal static Dictionary<string, int> FieldMap062;
		internal static Dictionary<string, int> FieldMap063;
		internal static Dictionary<string, int> FieldMap064;
		internal static Dictionary<string, int> FieldMap065;
		internal static Dictionary<string, int> FieldMap066;
		internal static Dictionary<string, int> FieldMap067;
		internal static Dictionary<string, int> FieldMap068;
		internal static Dictionary<string, int> FieldMap069;
		internal static Dictionary<string, int> FieldMap070;
		internal static Dictionary<string, int> FieldMap071;
		internal static Dictionary<string, int> FieldMap072;
		internal static Dictionary<string, int> FieldMap073;
		internal static Dictionary<string, int> FieldMap074;
		internal static Dictionary<string, int> FieldMap075;
		internal static Dictionary<string, int> FieldMap076;
		internal static Dictionary<string, int> FieldMap077;
		internal static Dictionary<string, int> FieldMap078;
		internal static Dictionary<string, int> FieldMap079;
		internal static Dictionary<string, int> FieldMap080;
		internal static Dictionary<string, int> FieldMap081;
		internal static Dictionary<string, int> FieldMap082;
		internal static Dictionary<string, int> FieldMap083;
		internal static Dictionary<string, int> FieldMap084;
		internal static Dictionary<string, int> FieldMap085;
		internal static Dictionary<string, int> FieldMap086;
		internal static Dictionary<string, int> FieldMap087;
		internal static Dictionary<string, int> FieldMap088;
		internal static Dictionary<string, int> FieldMap089;
		internal static Dictionary<string, int> FieldMap090;
		internal static Dictionary<string, int> FieldMap091;
		internal static Dictionary<string, int> FieldMap092;
		internal static Dictionary<string, int> FieldMap093;
		internal static Dictionary<string, int> FieldMap094;
		internal static Dictionary<string, int> FieldMap095;
		internal static Dictionary<string, int> FieldMap096;
		internal static Dictionary<string, int> FieldMap097;
		internal static Dictionary<string, int> FieldMap098;
		internal static Dictionary<string, int> FieldMap099;
		internal static Dictionary<string, int> FieldMap100;
		internal static Dictionary<string, int> FieldMap101;
		internal static Dictionary<string, int> FieldMap102;
		internal static Dictionary<string, int> FieldMap103;
		internal static Dictionary<string, int> FieldMap104;
		internal static Dictionary<string, int> FieldMap105;
		internal static Dictionary<string, int> FieldMap106;
		internal static Dictionary<string, int> FieldMap107;
		internal static Dictionary<string, int> FieldMap108;
		internal static Dictionary<string, int> FieldMap109;
		internal static Dictionary<string, int> FieldMap110;
		internal static Dictionary<string, int> FieldMap111;
		internal static Dictionary<string, int> FieldMap112;
		internal static Dictionary<string, int> FieldMap113;
		internal static Dictionary<string, int> FieldMap114;
		internal static Dictionary<string, int> FieldMap115;
		internal static Dictionary<string, int> FieldMap116;
		internal static Dictionary<string, int> FieldMap117;
		internal static Dictionary<string, int> FieldMap118;
		internal static Dictionary<string, int> FieldMap119;
		internal static Dictionary<string, int> FieldMap120;
		internal static Dictionary<string, int> FieldMap121;
		internal static Dictionary<string, int> FieldMap122;
		internal static Dictionary<string, int> FieldMap123;
		internal static Dictionary<string, int> FieldMap124;
		internal static Dictionary<string, int> FieldMap125;
		internal static Dictionary<string, int> FieldMap126;
		internal static Dictionary<string, int> FieldMap127;
		internal static Dictionary<string, int> FieldMap128;
		internal static Dictionary<string, int> FieldMap129;
		internal static Dictionary<string, int> FieldMap130;
		internal static Dictionary<string, int> FieldMap131;
		internal static Dictionary<string, int> FieldMap132;
		internal static Dictionary<string, int> FieldMap133;
		internal static Dictionary<string, int> FieldMap134;
		internal static Dictionary<string, int> FieldMap135;
		internal static Dictionary<string, int> FieldMap136;
		internal static Dictionary<string, int> FieldMap137;
		internal static Dictionary<string, int> FieldMap138;
		internal static Dictionary<string, int> FieldMap139;
		internal static Dictionary<string, int> FieldMap140;
		internal static Dictionary<string, int> FieldMap141;
		internal static Dictionary<string, int> FieldMap142;
		internal static Dictionary<string, int> FieldMap143;
		internal static Dictionary<string, int> FieldMap144;
		internal static Dictionary<string, int> FieldMap145;
		internal static Dictionary<string, int> FieldMap146;
		internal static Dictionary<string, int> FieldMap147;
		internal static Dictionary<string, int> FieldMap148;
		internal static Dictionary<string, int> FieldMap149;
		internal static Dictionary<string, int> FieldMap150;
		internal static Dictionary<string, int> FieldMap151;
		internal static Dictionary<string, int> FieldMap152;
		internal static Dictionary<string, int> FieldMap153;
		internal static Dictionary<string, int> FieldMap154;
		internal static Dictionary<string, int> FieldMap155;
		internal static Dictionary<string, int> FieldMap156;
		internal static Dictionary<string, int> FieldMap157;
		internal static Dictionary<string, int> FieldMap158;
		internal static Dictionary<string, int> FieldMap159;
		internal static Dictionary<string, int> FieldMap160;
		internal static Dictionary<string, int> FieldMap161;
		internal static Dictionary<string, int> FieldMap162;
		internal static Dictionary<string, int> FieldMap163;
		internal static Dictionary<string, int> FieldMap164;
		internal static Dictionary<string, int> FieldMap165;
		internal static Dictionary<string, int> FieldMap166;
		internal static Dictionary<string, int> FieldMap167;
		internal static Dictionary<string, int> FieldMap168;
		internal static Dictionary<string, int> FieldMap169;
		internal static Dictionary<string, int> FieldMap170;
		internal static Dictionary<string, int> FieldMap171;
		internal static Dictionary<string, int> FieldMap172;
		internal static Dictionary<string, int> FieldMap173;
		internal static Dictionary<string, int> FieldMap174;
		internal static Dictionary<string, int> FieldMap175;
		internal static Dictionary<string, int> FieldMap176;
		internal static Dictionary<string, int> FieldMap177;
		internal static Dictionary<string, int> FieldMap178;
		internal static Dictionary<string, int> FieldMap179;
		internal static Dictionary<string, int> FieldMap180;
		internal static Dictionary<string, int> FieldMap181;
		internal static Dictionary<string, int> FieldMap182;
		internal static Dictionary<string, int> FieldMap183;
		internal static Dictionary<string, int> FieldMap184;
		internal static Dictionary<string, int> FieldMap185;
		internal static Dictionary<string, int> FieldMap186;
		internal static Dictionary<string, int> FieldMap187;
		internal static Dictionary<string, int> FieldMap188;
		internal static Dictionary<string, int> FieldMap189;
		internal static Dictionary<string, int> FieldMap190;
		internal static Dictionary<string, int> FieldMap191;
		internal static Dictionary<string, int> FieldMap192;
		internal static Dictionary<string, int> FieldMap193;
		internal static Dictionary<string, int> FieldMap194;
		internal static Dictionary<string, int> FieldMap195;
		internal static Dictionary<string, int> FieldMap196;
		internal static Dictionary<string, int> FieldMap197;
		internal static Dictionary<string, int> FieldMap198;
		internal static Dictionary<string, int> FieldMap199;
		internal static Dictionary<string, int> FieldMap200;
		internal static Dictionary<string, int> FieldMap201;
		internal static Dictionary<string, int> FieldMap202;
		internal static Dictionary<string, int> FieldMap203;
		internal static Dictionary<string, int> FieldMap204;
		internal static Dictionary<string, int> FieldMap205;
		internal static Dictionary<string, int> FieldMap206;
		internal static Dictionary<string, int> FieldMap207;
		internal static Dictionary<string, int> FieldMap208;
		internal static Dictionary<string, int> FieldMap209;
		internal static Dictionary<string, int> FieldMap210;
		internal static Dictionary<string, int> FieldMap211;
		internal static Dictionary<string, int> FieldMap212;
		internal static Dictionary<string, int> FieldMap213;
		internal static Dictionary<string, int> FieldMap214;
		internal static Dictionary<string, int> FieldMap215;
		internal static Dictionary<string, int> FieldMap216;
		internal static Dictionary<string, int> FieldMap217;
		internal static Dictionary<string, int> FieldMap218;
		internal static Dictionary<string, int> FieldMap219;
		internal static Dictionary<string, int> FieldMap220;
		internal static Dictionary<string, int> FieldMap221;
		internal static Dictionary<string, int> FieldMap222;
		internal static Dictionary<string, int> FieldMap223;
		internal static Dictionary<string, int> FieldMap224;
		internal static Dictionary<string, int> FieldMap225;
		internal static Dictionary<string, int> FieldMap226;
		internal static Dictionary<string, int> FieldMap227;
		internal static Dictionary<string, int> FieldMap228;
		internal static Dictionary<string, int> FieldMap229;
		internal static Dictionary<string, int> FieldMap230;
		internal static Dictionary<string, int> FieldMap231;
		internal static Dictionary<string, int> FieldMap232;
		internal static Dictionary<string, int> FieldMap233;
		internal static Dictionary<string, int> FieldMap234;
		internal static Dictionary<string, int> FieldMap235;
		internal static Dictionary<string, int> FieldMap236;
		internal static Dictionary<string, int> FieldMap237;
		internal static Dictionary<string, int> FieldMap238;
		internal static Dictionary<string, int> FieldMap239;
		internal static Dictionary<string, int> FieldMap240;
		internal static Dictionary<string, int> FieldMap241;
		internal static Dictionary<string, int> FieldMap242;
		internal static Dictionary<string, int> FieldMap243;
		internal static Dictionary<string, int> FieldMap244;
		internal static Dictionary<string, int> FieldMap245;
		internal static Dictionary<string, int> FieldMap246;
		internal static Dictionary<string, int> FieldMap247;
		internal static Dictionary<string, int> FieldMap248;
		internal static Dictionary<string, int> FieldMap249;
		internal static Dictionary<string, int> FieldMap250;
		internal static Dictionary<string, int> FieldMap251;
		internal static Dictionary<string, int> FieldMap252;
		internal static Dictionary<string, int> FieldMap253;
		internal static Dictionary<string, int> FieldMap254;
		internal static Dictionary<string, int> FieldMap255;
		internal static Dictionary<string, int> FieldMap256;
		internal static Dictionary<string, int> FieldMap257;
		internal static Dictionary<string, int> FieldMap258;
		internal static Dictionary<string, int> FieldMap259;
		internal static Dictionary<string, int> FieldMap260;
		internal static Dictionary<string, int> FieldMap261;
		internal static Dictionary<string, int> FieldMap262;
		internal static Dictionary<string, int> FieldMap263;
		internal static Dictionary<string, int> FieldMap264;
		internal static Dictionary<string, int> FieldMap265;
	}

	/// <summary>
	/// The signature offers no separate success flag or out parameter, so the returned string is
	/// the only way an implementation can signal that a key has no match.
	/// </summary>
	internal interface ITextLookup
	{
		string Lookup(string key);
	}

	/// <summary>
	/// Both members return void, so a failed Submit or Reset can only surface as an exception or
	/// through other members of the implementing class.
	/// </summary>
	internal interface ICommandSink
	{
		void Submit(string command);

		void Reset();
	}

	/// <summary>
	/// Takes one ResultRow per call and is separate from IVisitor, which has no ResultRow method,
	/// so a type that walks both query trees and result rows must implement both interfaces.
	/// </summary>
	internal interface IReportVisitor
	{
		void Visit(ResultRow row);
	}

	/// <summary>
	/// Arrays are mutable, so whether a caller may change the returned include and exclude lists
	/// without affecting later calls depends on whether the implementation returns fresh arrays.
	/// </summary>
	internal interface IPathProvider
	{
		string[] GetIncludePaths();

		string[] GetExcludePaths();
	}

	internal interface IRecordHandler
	{
		void Handle(RecordData record);
	}

	/// <summary>
	/// Public, so C# requires ConditionOperator to be public as well; making it internal stops the
	/// build. The result is typed object, so callers cast it to the type they expect.
	/// </summary>
	public interface IValueEvaluator
	{
		object Evaluate(object left, object right, ConditionOperator op);
	}

	/// <summary>
	/// No member returns a value, so a writer reports problems only by throwing. OpenSection and
	/// CloseSection both take the section name, which the caller supplies again at close.
	/// </summary>
	internal interface IFileWriter
	{
		void WriteHeader(string text);

		void WriteFooter(string text);

		/// <summary>
		/// Name, value and type are three adjacent strings, so swapping value and type still
		/// compiles; named arguments at call sites guard against that.
		/// </summary>
		void WriteEntry(string name, string value, string type, bool quoted);

		void OpenSection(string name);

		void WriteIndexed(int index, string text);

		void WriteList(string name, string[] values);

		void CloseSection(string name);

		void WriteLine(string text);

		void WriteTitle(string title);

		void WritePair(string key, string value);

		/// <summary>
		/// Has exactly the same parameter list as WriteEntry, so moving a call between the two
		/// changes only which method name is used.
		/// </summary>
		void WriteOptionalEntry(string name, string value, string type, bool quoted);

		void WriteKeyed(string key, string value);
	}

	/// <summary>
	/// Begin and Current both return IKeyProvider2, a type distinct from the IKeyProvider interface
	/// declared in this file, so results from here can't be passed where IKeyProvider is required.
	/// </summary>
	internal interface ITokenSource
	{
		bool Accepts(IConnectionHost host);

		IKeyProvider2 Begin();

		IKeyProvider2 Current();
	}

	/// <summary>
	/// SetNumber stores an int but the only reader is ReadValue, which returns a string, so a
	/// number written here comes back as text in whatever form the implementation keeps it.
	/// </summary>
	internal interface IStringReader
	{
		string ReadValue(string name);

		void SetValue(string name, string value);

		void SetNumber(string name, int value);

		void Remove(string name);

		bool Contains(string name);
	}

	internal interface INameHolder
	{
		void SetName(string name);
	}

	/// <summary>
	/// Public, so AliasedColumn, SelectQuery and IExpression must all be public too. Process takes
	/// the same column and flag pair as BuildQuery plus the query it applies to, and returns a bool
	/// instead of an expression.
	/// </summary>
	public interface IQueryBuilder
	{
		IExpression BuildQuery(AliasedColumn column, bool flag);

		IExpression BuildParameter(string name, int index, string type);

		void Append(IExpression expression);

		bool Process(SelectQuery query, AliasedColumn column, bool flag);
	}

	/// <summary>
	/// Public, so ColumnInfo2 and SqlValue must stay public for this declaration to compile.
	/// </summary>
	public interface IResultInfo
	{
		ColumnInfo2 GetRowInfo();

		SqlValue GetColumnInfo();
	}

	/// <summary>
	/// Public, so ProviderContext and IResultInfo must be public as well. Invoke and CountArgs both
	/// take the argument array, and Simplify maps an array of IResultInfo to a single IResultInfo.
	/// </summary>
	public interface IExpression
	{
		object Invoke(ProviderContext context, object[] args);

		IResultInfo Simplify(IResultInfo[] inputs);

		string GetText();

		int CountArgs(object[] args);

		int GetPosition();

		int GetLength();

		bool IsConstant();

		bool IsNullable();

		bool IsAggregate();
	}

	/// <summary>
	/// The constraint lets an implementation call Accept on the target without a cast, and when
	/// TTarget is a struct the constrained call avoids boxing it.
	/// </summary>
	internal interface IValidator<TTarget> where TTarget : IVisitorTarget
	{
		int Validate2222(TTarget target);
	}

	/// <summary>
	/// Base of IExtendedWriter, IExtendedStreamWriter and IRecordStreamWriter, so a class
	/// implementing any of them must also provide Open and WriteBlock.
	/// </summary>
	internal interface IStreamWriter2
	{
		void Open(string name);

		/// <summary>
		/// The flags array has no length fixed by the signature, so how many entries it needs is
		/// agreed between caller and implementation.
		/// </summary>
		void WriteBlock(byte[] data, string name, string type, string encoding, bool[] flags);
	}

	/// <summary>
	/// IRecordStreamWriter and IBatchWriter also declare a parameterless Flush, so a class
	/// implementing several of these can satisfy all with one public Flush or give each its own
	/// explicit implementation.
	/// </summary>
	internal interface IFlushable
	{
		void Flush();
	}

	/// <summary>
	/// Both members take the same string name, one yielding a System.Type and the other an object
	/// value.
	/// </summary>
	internal interface ITypeResolver
	{
		Type ResolveType(string name);

		object ResolveValue(string name);
	}

	/// <summary>
	/// This is not IEqualityComparer&lt;SelectQuery&gt;, so Dictionary, HashSet and LINQ methods
	/// won't use it for key comparison unless it is wrapped in one.
	/// </summary>
	internal interface IEqualityChecker
	{
		bool AreEqual(SelectQuery first, SelectQuery second);
	}

	/// <summary>
	/// Failures are exposed through GetError as a returned Exception, so callers can inspect a
	/// stored error through the interface.
	/// </summary>
	internal interface IStatement
	{
		void Execute();

		bool HasRows();

		string GetSql();

		/// <summary>
		/// GetParameters and GetResults share the return type ResultList&lt;ResultRow&gt;, so the
		/// compiler won't catch a call to the wrong one.
		/// </summary>
		ResultList<ResultRow> GetParameters();

		ResultList<ResultRow> GetResults();

		ColumnList2 GetReader();

		Exception GetError();
	}

	internal interface IStatementFactory
	{
		/// <summary>
		/// The state argument is typed object, so any value, including a boxed struct, compiles
		/// here; only the implementation decides what it accepts.
		/// </summary>
		IStatement Create(ProviderBase2 provider, Connection connection, RequestContext context, PropertySet properties, CacheRequest request, ConnectionSource source, object state, int timeout);
	}

	/// <summary>
	/// Extends IStatement, so an implementation supplies all seven IStatement members plus Prepare.
	/// </summary>
	internal interface IPreparedStatement : IStatement
	{
		IRecordSource Prepare();
	}

	internal interface ITextTransform
	{
		string Transform(string text);
	}

	/// <summary>
	/// Takes the IDataSource metadata interface declared later in this file as its data argument.
	/// </summary>
	internal interface IOperationRunner
	{
		void Run(QueryNode node, IDataSource source, QueryScope scope);
	}

	internal interface INodeComparer
	{
		bool Compare(Expression first, Expression second);

		Expression Merge(Expression first, Expression second);
	}

	/// <summary>
	/// Adds members on top of IStreamWriter2, so implementers provide both Open and WriteBlock as
	/// well as the twelve members here.
	/// </summary>
	internal interface IExtendedWriter : IStreamWriter2
	{
		void WriteNumbered(int number, string text);

		/// <summary>
		/// IRecordStreamWriter declares WriteTriple with the order int, string, string; in a class
		/// implementing both they are overloads chosen by argument types, so WriteTriple("a", 1,
		/// "b") binds here and WriteTriple(1, "a", "b") binds to the other.
		/// </summary>
		void WriteTriple(string name, int index, string value);

		void WriteRow(int index, string text);

		void WriteCount(int count);

		/// <summary>
		/// WriteRow and WriteField share the parameter list int, string, so only the method name
		/// selects between them.
		/// </summary>
		void WriteField(int index, string text);

		void WriteNamed(string name, string value);

		void WriteCombined(int index, string name, string value);

		/// <summary>
		/// Same parameter list as IRecordStreamWriter.WriteFlagList.
		/// </summary>
		void WriteFlags(string name, bool[] flags);

		/// <summary>
		/// Five adjacent strings compile in any order, so reordering arguments is not caught;
		/// IRecordStreamWriter.WriteFullRecord has the same shape.
		/// </summary>
		void WriteRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteSegment(string name, int index, string value);

		/// <summary>
		/// The parameter is int, so the compiler accepts values outside 0 to 255, such as 300; any
		/// narrowing is up to the implementation.
		/// </summary>
		void WriteByte(int value);

		/// <summary>
		/// The offset is long while the length is int, so a chunk can start past 2,147,483,647
		/// bytes but no single chunk can be longer than that. IExtendedStreamWriter.WriteLargeChunk
		/// has the same parameter list.
		/// </summary>
		void WriteChunk(int index, long offset, int length, byte[] data);
	}

	internal interface IRowFactory
	{
		SqlValue CreateRow(Expression expression);
	}

	/// <summary>
	/// Public and returns object, so a value-type result arrives boxed and callers cast it.
	/// </summary>
	public interface IResultHolder
	{
		object GetResult();
	}

	/// <summary>
	/// Internal while IVisitor is public, which C# allows because an internal interface may use a
	/// more accessible type.
	/// </summary>
	internal interface IVisitorTarget
	{
		void Accept(IVisitor visitor);
	}

	/// <summary>
	/// Public, so SelectQuery, QueryNode, Expression2, PredicateNode and NamedSource must be
	/// public. With IVisitorTarget it supports double dispatch: a target receives the visitor in
	/// Accept and calls the matching Visit method.
	/// </summary>
	public interface IVisitor
	{
		void VisitQuery(SelectQuery query);

		void VisitOperation(QueryNode node);

		void VisitNode(Expression2 expression);

		void VisitClause(PredicateNode predicate);

		void VisitLiteral(NamedSource source);
	}

	internal interface IIndexWriter
	{
		void WriteIndex(string name, int index);
	}

	internal interface IPlanBuilder
	{
		ResultTable BuildPlan(SelectQuery query);
	}

	internal interface ICursor
	{
		void Seek(ICommandText command);

		void Close();
	}

	internal interface IColumnProvider
	{
		ColumnInfo2[] GetColumns();
	}

	/// <summary>
	/// Two int bounds with no flag, so whether the end is inclusive is a convention between caller
	/// and implementation.
	/// </summary>
	internal interface IRangeWriter
	{
		void WriteRange(int start, int end);
	}

	internal interface IPageWriter
	{
		void SetAutoCommit(bool enabled);

		void Commit();

		ResultList<ResultRow> GetPages();
	}

	/// <summary>
	/// Another IStreamWriter2 extension; WriteStringEntry and WriteEntryText have identical
	/// parameter lists, so only the method name decides which runs.
	/// </summary>
	internal interface IExtendedStreamWriter : IStreamWriter2
	{
		void WriteNamedEntry(string name, int index, string value);

		void WriteStringEntry(int index, string text);

		void WriteEntryText(int index, string text);

		void WriteIdentifier(int id);

		/// <summary>
		/// Same parameter list as IExtendedWriter.WriteChunk.
		/// </summary>
		void WriteLargeChunk(int index, long offset, int length, byte[] data);

		void WriteMarker(int marker);
	}

	/// <summary>
	/// Public and uses only built-in types, so it places no accessibility demand on other
	/// declarations.
	/// </summary>
	public interface IReadCursor
	{
		bool MoveNext();

		int GetCount();

		char GetChar();

		void Skip(int count);
	}

	/// <summary>
	/// An implementing class also inherits the static object.Equals(object, object); calls with
	/// Expression2-typed arguments bind to this method because its parameter types are more
	/// specific, while object-typed arguments bind to the static one.
	/// </summary>
	internal interface IOperandComparer
	{
		bool Equals(Expression2 first, Expression2 second);
	}

	internal interface IKeyProvider
	{
		ResultList<string> GetKeys();

		string GetKey(string name);
	}

	/// <summary>
	/// InvokeFirst and InvokeSecond have identical parameter lists, so swapping one for the other
	/// is not caught by the compiler.
	/// </summary>
	internal interface IFunctionInvoker
	{
		object InvokeFirst(string catalog, string schema, string name, string argument);

		object InvokeSecond(string catalog, string schema, string name, string argument);
	}

	/// <summary>
	/// Each setter takes the same key arguments as its getter plus an array of the getter's return
	/// type, for all eleven pairs, so an implementation can store a value under exactly the key
	/// later used to read it.
	/// </summary>
	internal interface ISchemaReader
	{
		CatalogInfo[] GetSchemas();

		SessionInfo[] GetTables(string catalog);

		TableInfo[] GetViews(string catalog, string schema, string name, string[] types);

		/// <summary>
		/// GetIndexes and GetKeysInfo both return ProcedureInfo[], so passing one's result to the
		/// other's setter compiles.
		/// </summary>
		ProcedureInfo[] GetIndexes(string catalog, string schema, string name);

		ProcedureInfo[] GetKeysInfo(string catalog, string schema, string name);

		ColumnInfo2[] GetProcedures(string catalog, string schema, string name);

		/// <summary>
		/// GetColumnsInfo and GetParametersInfo both return ProcedureParameterInfo[], so they can
		/// be mixed up without a compile error.
		/// </summary>
		ProcedureParameterInfo[] GetColumnsInfo(string catalog, string schema, string name);

		ProcedureParameterInfo[] GetParametersInfo(string catalog, string schema, string name);

		ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string name);

		ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string name);

		ConnectionOptions2[] GetRestrictions(string catalog, string schema, string name, int kind);

		void SetSchemas(CatalogInfo[] schemas);

		void SetTables(string catalog, SessionInfo[] tables);

		void SetViews(string catalog, string schema, string name, string[] types, TableInfo[] views);

		void SetIndexes(string catalog, string schema, string name, ProcedureInfo[] indexes);

		void SetKeysInfo(string catalog, string schema, string name, ProcedureInfo[] keys);

		void SetProcedures(string catalog, string schema, string name, ColumnInfo2[] procedures);

		void SetColumnsInfo(string catalog, string schema, string name, ProcedureParameterInfo[] columns);

		void SetParametersInfo(string catalog, string schema, string name, ProcedureParameterInfo[] parameters);

		void SetForeignKeys(string catalog, string schema, string name, ExtendedConnectionOptions[] foreignKeys);

		void SetTriggers(string catalog, string schema, string name, ConnectionDescriptor2[] triggers);

		void SetRestrictions(string catalog, string schema, string name, int kind, ConnectionOptions2[] restrictions);
	}

	/// <summary>
	/// Stores as object, so setting an int or other struct boxes it and reading it back needs an
	/// unboxing cast to the exact type.
	/// </summary>
	internal interface IObjectHolder
	{
		object GetObject();

		void SetObject(object value);
	}

	internal interface IEventSink2
	{
		void OnEvent(RequestBuilder builder, ResultSource source);
	}

	internal interface IDepthSetter
	{
		void SetDepth(int depth);
	}

	internal interface IStatementBuilder
	{
		ValidationResult BuildStatement(ConnectionDescriptor descriptor, object value, ValueConverter2 converter);
	}

	/// <summary>
	/// Flags and numbers have typed readers with a fallback argument, but SetConfig is the only
	/// writer and takes a string, so they can only be stored as text through this interface.
	/// </summary>
	internal interface IConfigStore
	{
		string GetConfig(string name);

		bool GetFlag(string name, bool defaultValue);

		int GetNumber(string name, int defaultValue);

		void SetConfig(string name, string value);

		IConnectionHost GetSettings();
	}

	/// <summary>
	/// GetSettings has the same signature as IConfigStore.GetSettings, so a class implementing both
	/// shares one method unless it uses explicit implementations.
	/// </summary>
	internal interface ISessionHandler
	{
		void Reset();

		IConnectionHost GetSettings();

		object Handle(OptionKey key);
	}

	internal interface IBlockWriter
	{
		void WriteBlockEntry(string name, byte[] data, string type, string encoding, string label, bool[] flags);

		void WritePairEntry(string key, string value);

		/// <summary>
		/// Takes four arrays whose lengths the signature doesn't tie together, so matching their
		/// sizes is left to caller and implementation.
		/// </summary>
		void WriteTable(string name, string schema, string type, int[] sizes, string[] columns, string[] types, string[] values);
	}

	internal interface ISourceProvider
	{
		IQueryExecutor GetSource(Expression expression);
	}

	/// <summary>
	/// Store takes only the connection, so any key under which Find later returns it has to come
	/// from the connection itself inside the implementation.
	/// </summary>
	internal interface IItemStore2
	{
		ProviderConnection Find(string key);

		void Store(ProviderConnection connection);
	}

	/// <summary>
	/// IQuerySource.GetItemOptions returns the IItemCollection that Execute, IPlanner.Plan and
	/// IScopeProvider take, which links these contracts.
	/// </summary>
	internal interface IQueryExecutor
	{
		object Execute(ContextBase context, IItemCollection items);

		TypeDescriptor GetResultSet(ContextBase context);

		IExpression GetExpression(ContextBase context);

		bool IsReady();
	}

	internal interface ITextJoiner
	{
		string Join(string first, string second);
	}

	/// <summary>
	/// Differs from IVisitorTarget: Accept here takes a VisitorContext, not an IVisitor.
	/// </summary>
	internal interface IVisitorAcceptor
	{
		void Accept(VisitorContext context);
	}

	/// <summary>
	/// IDatabaseSession.GetSession hands out instances of this interface, and the DbTransaction
	/// from IDatabaseSession.BeginTransaction is the type BindTransaction accepts.
	/// </summary>
	internal interface IDbSession
	{
		void BindTransaction(DbTransaction transaction);

		void Attach(SelectQuery query);

		void AttachAll(ColumnInfo2[] columns);

		string GetName();

		/// <summary>
		/// The caller supplies the DataTable, so it creates the table and keeps ownership of it.
		/// </summary>
		void FillTable(DataTable table);

		void Refresh();
	}

	/// <summary>
	/// All three members take the same query and rule kind; Match returns a query while the other
	/// two return only a bool.
	/// </summary>
	internal interface IRecordMatcher
	{
		SelectQuery Match(SelectQuery query, RuleKind2 kind);

		bool IsMatch(SelectQuery query, RuleKind2 kind);

		bool IsPartialMatch(SelectQuery query, RuleKind2 kind);
	}

	internal interface IRecordWriter
	{
		void WriteRecord(DataRow3 row, SelectQuery query, Expression2 expression, ColumnInfo2 column);

		void WriteRecordFlags(DataRow3 row, SelectQuery query, Expression2 expression, LogException error, bool[] flags);
	}

	/// <summary>
	/// Takes the non-generic IDictionary, so keys and values are object-typed and value types in it
	/// are boxed.
	/// </summary>
	internal interface IConnectionFactory
	{
		OAuthManager.IValueSource Create(IDictionary settings);
	}

	/// <summary>
	/// GetServerName and GetDatabaseName match IDatabaseSession's members of the same signature.
	/// LoadParameters and LoadForeignKeys both return TableInfo[].
	/// </summary>
	internal interface IDataSource
	{
		ColumnInfo2[] LoadColumns(string catalog, string schema, string name);

		TableInfo[] LoadParameters(string catalog, string schema, string name);

		TableInfo[] LoadForeignKeys(string catalog, string schema, string name);

		ProcedureParameterInfo[] LoadTriggers(string catalog, string schema, string name);

		string GetServerName();

		string GetDatabaseName();
	}

	internal interface IRowCounter
	{
		int CountRows(IConnectionHost host, ConnectionSource source);

		int CountRowsWhere(IConnectionHost host, ConnectionSource source, ResultList<ResultRow> rows);
	}

	internal interface IJoinBuilder
	{
		StreamAdapter BuildJoin(Connection connection, ColumnInfo2 column, ResultRow row);
	}

	/// <summary>
	/// Public, so IKeyStoreSource, ConnectionSource, CacheRequest and IConnectionHost must be
	/// public too.
	/// </summary>
	public interface IQueryContext
	{
		IKeyStoreSource GetItem2(ConnectionSource source);

		IKeyStoreSource GetItemByRef(CacheRequest request);

		IKeyStoreSource FindItem(ConnectionSource source);

		IConnectionHost GetCurrentState();

		void SetCurrentState(IConnectionHost state);
	}

	internal interface IPlanner
	{
		SegmentBuffer Plan(IItemCollection items, SelectQuery query, CacheOptions options);
	}

	/// <summary>
	/// Inherits IQuerySource's 27 members and adds 8, so an implementation provides 35. Clone is
	/// inherited with return type IQuerySource, so a cloned session needs a cast to reach the
	/// members declared here.
	/// </summary>
	internal interface IDatabaseSession : IQuerySource
	{
		PropertySet GetProfile();

		ConnectionSettings6 GetConnection();

		string GetDatabaseName();

		string GetServerName();

		IDbSession GetSession(int index, int mode);

		void SetContext(object context);

		void SetTimeout(int timeout);

		/// <summary>
		/// Returns a DbTransaction, unlike the void Begin inherited from IQuerySource; the two are
		/// separate members.
		/// </summary>
		DbTransaction BeginTransaction();
	}

	/// <summary>
	/// Status is read as an int but set as a name and value pair of strings.
	/// </summary>
	internal interface IBatchWriter
	{
		void WriteBatch(CacheRequest request, ICommandText command);

		void WriteBatchWithOptions(CacheRequest request, ICommandText command, BindParameterList parameters);

		void Flush();

		/// <summary>
		/// GetCounts returns all counts in one array, while GetCount and GetError take an index
		/// into the results.
		/// </summary>
		int[] GetCounts();

		int GetCount(int index);

		Exception GetError(int index);

		int GetStatus();

		void SetStatus(string name, string value);
	}

	internal interface IValueConverter
	{
		object Convert(object value, CacheOptions options);
	}

	/// <summary>
	/// Its getters mirror ISchemaReader but differ in places: GetProcedures takes a fourth type
	/// argument, and GetKeys, GetColumns and GetParameters have different names from their
	/// ISchemaReader counterparts, so a class implementing both needs separate methods there.
	/// </summary>
	internal interface IQuerySource
	{
		/// <summary>
		/// The clone is typed IQuerySource, so code holding a derived interface must cast the
		/// result back.
		/// </summary>
		IQuerySource Clone();

		int GetVersion();

		bool IsOpen();

		CatalogInfo[] GetSchemas();

		SessionInfo[] GetTables(string catalog);

		TableInfo[] GetViews(string catalog, string schema, string name, string[] types);

		ColumnInfo2[] GetProcedures(string catalog, string schema, string name, string type);

		ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string name);

		ConnectionOptions2[] GetRestrictions(string catalog, string schema, string name, int kind);

		ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string name);

		ProcedureInfo[] GetIndexes(string catalog, string schema, string name);

		ProcedureParameterInfo[] GetColumns(string catalog, string schema, string name);

		ProcedureInfo[] GetKeys(string catalog, string schema, string name);

		ProcedureParameterInfo[] GetParameters(string catalog, string schema, string name);

		CacheRequest GetItem(ConnectionSource source);

		ResultMetadata GetItemInfo(CacheRequest request);

		IItemCollection GetItemOptions(CacheRequest request, BindParameterList parameters, int mode);

		void Open();

		void Close();

		void Begin();

		void Commit();

		void SetReadOnly(bool readOnly);

		void Rollback();

		void Lock();

		void Unlock();

		void SetLevel(int level);

		void SetItem(CacheRequest request);
	}

	internal interface IColumnDefinition
	{
		string GetName();

		ColumnMapRewriter.ValueKind GetDataType();

		ColumnInfo2 GetDefault();

		ResultList<string> GetNames();

		void SetName(string name);

		void SetDataType(ColumnMapRewriter.ValueKind dataType);

		void SetDefault(ColumnInfo2 column);

		void SetNames(ResultList<string> names);
	}

	/// <summary>
	/// Public and uses only built-in types. Format and FormatWithOptions share value, precision and
	/// scale; the second adds the strict flag.
	/// </summary>
	public interface IFormatter
	{
		object Format(object value, int precision, int scale);

		object FormatWithOptions(object value, int precision, int scale, bool strict);

		string ToText(object value);

		string FormatAs(object value, string format);
	}

	internal interface IFilterState
	{
		void SetActive(bool active);

		bool IsActive();

		bool IsEmpty();

		string Describe(string name);

		ColumnDefinition Evaluate(Expression2 expression);

		bool Matches(TableReference table);
	}

	internal interface ICounter
	{
		bool IsAbove(int value);

		int GetValue();

		void SetValue(int value);

		int GetMax();

		bool IsFull();

		bool IsEmpty2();

		bool IsReset();
	}

	internal interface IMessageSink
	{
		void Receive(object message);

		void Post(TextValue text);
	}

	/// <summary>
	/// Returns int, so an implementation counting upward reaches 2,147,483,647; in unchecked C#
	/// arithmetic adding one more wraps to -2,147,483,648.
	/// </summary>
	internal interface IIdentifierSource
	{
		int NextId();
	}

	internal interface IScopeProvider
	{
		bool IsOpen();

		object Resolve(IItemCollection items, int index);

		string GetName(IItemCollection items);

		ColumnInfo2 GetCurrent();
	}

	internal interface IAccessChecker
	{
		bool CanAccess(FileHandle file, string path);
	}

	/// <summary>
	/// WriteBytes and WriteRaw take the same single byte array, so only the method name chooses
	/// between them.
	/// </summary>
	internal interface IBinaryWriter
	{
		void WriteBytes(byte[] data);

		void WriteRaw(byte[] data);

		void WriteTagged(int tag, string text);
	}

	internal interface IBinaryStream
	{
		bool IsEnd();

		/// <summary>
		/// Read, Write and WriteAt take buffer, offset and count in the order System.IO.Stream
		/// uses; WriteAt adds an int position.
		/// </summary>
		int Read(byte[] buffer, int offset, int count);

		void Write(byte[] buffer, int offset, int count);

		void WriteAt(byte[] buffer, int offset, int count, int position);

		object ReadObject();

		object ReadValue();

		Hashtable GetTable();

		void WriteItem(IBlockProcessor processor);

		void WriteName(string name);

		void WriteKey(string key);

		void WriteFlag(bool flag);

		void WriteValue(Certificate certificate);

		void WriteObject(object value);

		void WriteNumber(int number);

		void WriteEntry(SessionCache cache);

		void SetFlag(bool flag);

		void SetOption(bool option);

		void SetName(string name);

		void SetValue(object value);

		void Reset();

		void SetEnabled(bool enabled);
	}

	internal interface IStatusWriter
	{
		void WriteStatus(int code, string message);
	}

	/// <summary>
	/// Extends IDisposable, so an implementation must provide Dispose and can be used in a using
	/// statement.
	/// </summary>
	internal interface CertificateStoreBase2 : IDisposable
	{
		/// <summary>
		/// Takes thirteen parameters, the same as WriteEntryInfo plus a trailing comment string.
		/// Password, subject, issuer, friendlyName and comment are all strings, so misordering them
		/// still compiles; named arguments avoid that.
		/// </summary>
		void WriteArchiveEntry(string name, int format, int flags, int keyLength, Certificate certificate, EncryptionAlgorithm algorithm, ObjectList2 objects, string password, int iterations, string subject, string issuer, string friendlyName, string comment);

		void AddItem(CertificateManager manager);

		void RemoveItem(string name);

		EncryptionAlgorithm GetItem(string name);

		EncryptionAlgorithm CreateItem(string name, byte[] data);

		EncryptionAlgorithm CreateNamedItem(string name, string value);

		byte[] ReadItem(string name);

		Certificate[] ReadItems(string name);

		/// <summary>
		/// nint is native-sized: 64 bits in a 64-bit process but only up to 2,147,483,647 in a
		/// 32-bit one, so sizes from 2,147,483,648 bytes upward can't be represented there. Seek
		/// uses the same type.
		/// </summary>
		nint GetSize();

		int GetCount();

		string GetPath(string name);

		bool Exists(string name);

		string GetHash(string name);

		AsymmetricKeyHandle GetInfo(string name);

		string Encode(string name, byte[] data);

		CertificateHandle Decode(string name, byte[] data);

		void WriteRaw(byte[] data, string name, string type, int flags);

		void WriteEntryInfo(string name, int format, int flags, int keyLength, Certificate certificate, EncryptionAlgorithm algorithm, ObjectList2 objects, string password, int iterations, string subject, string issuer, string friendlyName);

		void WriteChunk(int index, byte[] data, string name);

		void Finish();

		void Seek(nint position);

		/// <summary>
		/// The algorithm is passed as an int and the format as a string; valid values are fixed by
		/// the implementation, not by this signature.
		/// </summary>
		string Compute(byte[] data, int offset, int count, int algorithm, string format);

		Hashtable GetTable();
	}

	internal interface IRequestHandler
	{
		void Handle(RequestContext context);
	}

	/// <summary>
	/// OnStart takes the same RequestContext that IRequestHandler.Handle and
	/// IStatementFactory.Create receive.
	/// </summary>
	internal interface IEventHandler
	{
		void OnStart(RequestContext context);

		void OnComplete(ResultList<ResultRow> rows);
	}

	/// <summary>
	/// Third extension of IStreamWriter2. WriteIdentified, WriteAlt and WriteBackup share the
	/// parameter list int, string, so only the method name selects among them.
	/// </summary>
	internal interface IRecordStreamWriter : IStreamWriter2
	{
		void WriteIdentified(int id, string text);

		void WriteTripleEntry(string name, int index, string value);

		/// <summary>
		/// The first and last flags are adjacent bools, so swapping them compiles.
		/// </summary>
		void WriteBlockFlags(int index, byte[] data, bool first, bool last);

		void WriteBytesFlag(byte[] data, bool flag);

		void WriteAlt(int index, string text);

		void WriteBackup(int index, string text);

		void WriteUpdate(string name, string value);

		void Flush();

		void WriteFlagList(string name, bool[] flags);

		void WriteFullRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		/// <summary>
		/// In a class that also implements IExtendedWriter, this and its WriteTriple(string, int,
		/// string) are overloads chosen purely by argument types.
		/// </summary>
		void WriteTriple(int index, string name, string value);
	}
}
