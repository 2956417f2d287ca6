/*
 * Converts among CLR types, ODBC SQL type codes, C type codes and the dbType codes U accepts, and
 * gives native buffer and default column sizes. The static constructor fills the BTc and BTS
 * dictionaries that D and H read. F drives the main path: U turns a dbType into a CLR type, N maps
 * that type through clrTypeMap with version, Unicode and bigint adjustments, and F then looks up
 * the name for the resulting code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace eo160p{internal static class BTJ{private static Dictionary<BTc,BTO<BTc>>cTypes;private static Dictionary<BTS,BTO<BTS>>sqlTypes;private static object[,]clrTypeMap={{typeof(string),12},{typeof(byte[]),-3},{typeof(byte),-6},{typeof(short),5},{typeof(int),4},{typeof(long),-5},{typeof(float),7},{typeof(double),8},{typeof(decimal),3},{typeof(bool),-7},{typeof(DateTime),93},{typeof(TimeSpan),92},{typeof(System.Type),12}};static BTJ(){
// The static constructor runs once before BTJ is first used, so D and H need no null checks.
// Dictionary.Add throws on a repeated key, so registering a BTc or BTS twice fails type
// initialization and makes every later BTJ call throw.
InitializeCTypes();InitializeSqlTypes();}private static void InitializeCTypes(){
AddCType(BTc.SQL_C_DEFAULT,99,0);
AddCType(BTc.SQL_C_CHAR,1,0);
AddCType(BTc.SQL_C_WCHAR,-8,0);
AddCType(BTc.SQL_C_SSHORT,-15,0);
AddCType(BTc.SQL_C_USHORT,-17,0);
AddCType(BTc.SQL_C_SLONG,-16,0);
AddCType(BTc.SQL_C_ULONG,-18,0);
AddCType(BTc.SQL_C_FLOAT,7,0);
AddCType(BTc.SQL_C_DOUBLE,8,0);
AddCType(BTc.SQL_C_BIT,-7,0);
AddCType(BTc.SQL_C_STINYINT,-26,0);
AddCType(BTc.SQL_C_UTINYINT,-28,0);
AddCType(BTc.SQL_C_SBIGINT,-25,0);
AddCType(BTc.SQL_C_UBIGINT,-27,0);
AddCType(BTc.SQL_C_BINARY,-2,0);
AddCType(BTc.SQL_C_NUMERIC,2,0);
AddCType(BTc.SQL_C_GUID,-11,0);
AddCType(BTc.SQL_C_TYPE_DATE,9,1);
AddCType(BTc.SQL_C_TYPE_TIME,9,2);
AddCType(BTc.SQL_C_TYPE_TIMESTAMP,9,3);
AddCType(BTc.SQL_C_INTERVAL_YEAR,10,1);
AddCType(BTc.SQL_C_INTERVAL_MONTH,10,2);
AddCType(BTc.SQL_C_INTERVAL_DAY,10,3);
AddCType(BTc.SQL_C_INTERVAL_HOUR,10,4);
AddCType(BTc.SQL_C_INTERVAL_MINUTE,10,5);
AddCType(BTc.SQL_C_INTERVAL_SECOND,10,6);
AddCType(BTc.SQL_C_INTERVAL_YEAR_TO_MONTH,10,7);
AddCType(BTc.SQL_C_INTERVAL_DAY_TO_HOUR,10,8);
AddCType(BTc.SQL_C_INTERVAL_DAY_TO_MINUTE,10,9);
AddCType(BTc.SQL_C_INTERVAL_DAY_TO_SECOND,10,10);
AddCType(BTc.SQL_C_INTERVAL_HOUR_TO_MINUTE,10,11);
AddCType(BTc.SQL_C_INTERVAL_HOUR_TO_SECOND,10,12);
AddCType(BTc.SQL_C_INTERVAL_MINUTE_TO_SECOND,10,13);
AddCType(BTc.SQL_C_SHORT,5,0);
AddCType(BTc.SQL_C_LONG,4,0);
AddCType(BTc.SQL_C_TINYINT,-6,0);
AddCType(BTc.SQL_C_DATE,9,1);
AddCType(BTc.SQL_C_TIME,9,2);
AddCType(BTc.SQL_C_TIMESTAMP,9,3);}private static void InitializeSqlTypes()
{
AddSqlType(BTS.SQL_CHAR,new BTT{P="char",V=1,O=2000,dfo=3,S="'",y="'",C="length",dfq=null,n=1,E="char"});
AddSqlType(BTS.SQL_VARCHAR,new BTT{P="varchar",V=12,O=2000,dfo=3,S="'",y="'",C="length",dfq=null,n=12,E="varchar"});
AddSqlType(BTS.SQL_LONGVARCHAR,new BTT{P="text",V=-1,dfo=1,S="'",y="'",O=-1,dfq=null,n=-1,E="text"});
AddSqlType(BTS.SQL_WCHAR,new BTT{P="nchar",V=-8,O=1000,dfo=3,S="'",y="'",C="length",dfq=null,n=-8,E="nchar"});
AddSqlType(BTS.SQL_WVARCHAR,new BTT{P="nvarchar",V=-9,O=1000,dfo=3,S="'",y="'",C="length",dfq=null,n=-9,E="nvarchar"});
AddSqlType(BTS.SQL_WLONGVARCHAR,new BTT{P="ntext",V=-10,dfo=1,S="'",y="'",O=-1,dfq=null,n=-10,E="ntext"});
AddSqlType(BTS.SQL_SMALLINT,new BTT{P="smallint",V=5,O=5,dfp=0,dfq=0,n=5,E="smallint",dfs=0,dfr=0});
AddSqlType(BTS.SQL_TINYINT,new BTT{P="tinyint",V=-6,O=3,dfp=1,dfq=0,n=-6,E="tinyint",dfs=0,dfr=0});
AddSqlType(BTS.SQL_INTEGER,new BTT{P="int",V=4,O=10,dfp=0,dfq=0,n=4,E="int",dfs=0,dfr=0});
AddSqlType(BTS.SQL_BIGINT,new BTT{P="bigint",V=-5,O=19,dfp=0,dfq=0,n=-5,E="bigint",dfs=0,dfr=0});
AddSqlType(BTS.SQL_REAL,new BTT{P="real",V=7,O=24,dfp=0,dfu=10,n=7,E="real"});
AddSqlType(BTS.SQL_FLOAT,new BTT{P="float",V=6,O=53,dfp=0,dfu=10,n=6,E="float"});
AddSqlType(BTS.SQL_DECIMAL,new BTT{P="decimal",V=3,dfo=2,C="precision,scale",O=38,dfp=0,dfr=0,dfs=38,dfu=10,n=3,E="decimal"});
AddSqlType(BTS.SQL_DOUBLE,new BTT{P="float",V=8,O=53,dfp=0,dfu=10,n=8,E="float"});
AddSqlType(BTS.SQL_BIT,new BTT{P="bit",V=-7,O=1,dfq=null,n=-7,E="bit",dfs=0,dfr=0});
AddSqlType(BTS.SQL_BINARY,new BTT{P="binary",V=-2,O=2000,dfo=0,S="0x",C="length",dfq=null,n=-2,E="binary"});
AddSqlType(BTS.SQL_VARBINARY,new BTT{P="varbinary",V=-3,O=2000,dfo=0,S="0x",C="length",dfq=null,n=-3,E="varbinary"});
AddSqlType(BTS.SQL_LONGVARBINARY,new BTT{P="long varbinary",V=-4,O=-1,dfo=0,S="0x",dfq=null,n=-4,E="varbinary"});
AddSqlType(BTS.SQL_NUMERIC,new BTT{P="numeric",V=2,dfo=2,C="precision,scale",O=38,dfp=0,dfr=0,dfs=38,dfu=10,n=2,E="numeric"});
AddSqlType(BTS.SQL_GUID,new BTT{P="uniqueidentifier",V=-11,dfo=2,S="'",y="'",O=36,n=-11,dfq=null,E="uniqueidentifier"});
// These TYPE_ entries carry V 91-93 and the three after them carry 9-11; N returns 11 or 10
// instead of 93 or 92 when odbcVersion is 2.
AddSqlType(BTS.SQL_TYPE_DATE,new BTT{P="date",V=91,dfo=3,O=10,S="'",y="'",n=9,dft=1,E="date"});
AddSqlType(BTS.SQL_TYPE_TIME,new BTT{P="time",V=92,dfo=3,O=16,S="'",y="'",n=9,dft=2,E="time"});
AddSqlType(BTS.SQL_TYPE_TIMESTAMP,new BTT{P="datetime",V=93,dfo=3,O=23,S="'",y="'",dfr=3,dfs=3,dfv=12,n=9,dft=3,dfq=null,E="datetime"});
AddSqlType(BTS.SQL_DATE,new BTT{P="date",V=9,dfo=3,O=10,S="'",y="'",n=9,dft=1,E="date"});
AddSqlType(BTS.SQL_TIME,new BTT{P="time",V=10,dfo=3,O=8,S="'",y="'",n=9,dft=2,E="time"});
AddSqlType(BTS.SQL_TIMESTAMP,new BTT{P="datetime",V=11,dfo=3,O=23,S="'",y="'",dfr=3,dfs=3,dfv=12,n=9,dft=3,E="datetime"});
// Interval SQL types get only a (10, subCode) pair and no BTT.
SupportInterval(BTS.SQL_INTERVAL_MONTH,10,2);
SupportInterval(BTS.SQL_INTERVAL_YEAR,10,1);
SupportInterval(BTS.SQL_INTERVAL_YEAR_TO_MONTH,10,7);
SupportInterval(BTS.SQL_INTERVAL_DAY,10,3);
SupportInterval(BTS.SQL_INTERVAL_HOUR,10,4);
SupportInterval(BTS.SQL_INTERVAL_MINUTE,10,5);
SupportInterval(BTS.SQL_INTERVAL_SECOND,10,6);
SupportInterval(BTS.SQL_INTERVAL_DAY_TO_HOUR,10,8);
SupportInterval(BTS.SQL_INTERVAL_DAY_TO_MINUTE,10,9);
SupportInterval(BTS.SQL_INTERVAL_DAY_TO_SECOND,10,10);
SupportInterval(BTS.SQL_INTERVAL_HOUR_TO_MINUTE,10,11);
SupportInterval(BTS.SQL_INTERVAL_HOUR_TO_SECOND,10,12);
SupportInterval(BTS.SQL_INTERVAL_MINUTE_TO_SECOND,10,13);
}private static void AddCType(BTc cType,short typeCode,short subCode)
{if(cTypes==null){cTypes=new Dictionary<BTc,BTO<BTc>>();}cTypes.Add(cType,new BTO<BTc>(cType,typeCode,subCode));}private static void SupportInterval(BTS sqlType,short typeCode,short subCode)
{if(sqlTypes==null){sqlTypes=new Dictionary<BTS,BTO<BTS>>();}sqlTypes.Add(sqlType,new BTO<BTS>(sqlType,typeCode,subCode));}private static void AddSqlType(BTS sqlType,BTT typeInfo)
{if(sqlTypes==null){sqlTypes=new Dictionary<BTS,BTO<BTS>>();}sqlTypes.Add(sqlType,new BTO<BTS>(sqlType,typeInfo));}public static BTO<BTc>D(BTc cType)
{BTO<BTc> info;if(cTypes.TryGetValue(cType,out info))
{return info;}return null;}public static BTO<BTS> H(BTS sqlType)
{BTO<BTS> info;if(sqlTypes.TryGetValue(sqlType,out info)){return info;}return null;}public static int g(int sqlType,int length,bool wideChars)
{bool isCharacter=(sqlType==1||sqlType==12||sqlType==-1||sqlType==-8||sqlType==-9||sqlType==-10);int size;if(isCharacter){size=((wideChars)?(length*2):length);}
else if(sqlType==5){size=2;}
else if(sqlType==4){size=4;}
else if(sqlType==-5){size=8;}
else if(sqlType==7){size=4;}
else if(sqlType==8){size=8;}
else if(sqlType==3){size=length+2;}
else if(sqlType==-7){size=1;}
else if(sqlType==93){size=16;}
else if(sqlType==92){size=6;}
else{size=0;}return size;}public static int I(int sqlType,bool unicode)
{int cType;switch(sqlType)
{case-1:case 1:case 2:case 3:case 12:cType=1;
break;case-10:case-9:case-8:cType=((unicode)?(-8):(1));
// Integer codes go to the signed C codes, 6 and 8 both go to 8, and binary codes go to -2; date,
// time and 101-113 codes pass through unchanged, and anything else, such as -11, yields -30000.
break;case-7:cType=-7;break;case-6:cType=-26;break;case 5:cType=-15;break;case 4:cType=-16;
break;case-5:cType=-25;break;case 7:cType=7;break;case 6:case 8:cType=8;
break;case-4:case-3:case-2:cType=-2;break;case 91:cType=91;
break;case 92:cType=92;break;case 93:cType=93;
break;case 101:cType=101;break;case 102:cType=102;break;case 103:cType=103;
break;case 104:cType=104;break;case 105:cType=105;break;case 106:cType=106;
break;case 107:cType=107;break;case 108:cType=108;break;case 109:cType=109;
break;case 110:cType=110;break;case 111:cType=111;break;case 112:cType=112;
break;case 113:cType=113;break;case 9:cType=9;break;case 10:cType=10;
break;case 11:cType=11;break;default:
cType=-30000;
break;}
return cType;}public static int w(int sqlType)
{
// Character, binary and numeric codes all give 16, so U picks string for binary rather than
// byte[]; 4 and 5 both give 11, and unlisted codes such as -11 fall to 16.
int dbType;switch(sqlType){case-10:case-9:case-8:
case-4:case-3:case-2:case-1:
case 1:case 2:case 3:
case 12:dbType=16;break;
case-7:dbType=3;
break;case-6:dbType=2;
break;case 4:case 5:dbType=11;break;
case-5:dbType=12;break;case 6:case 7:
case 8:dbType=8;break;case 9:case 10:
case 11:case 91:case 92:
case 93:case 101:case 102:
case 103:case 104:case 105:
case 106:case 107:case 108:
case 109:case 110:case 111:
case 112:case 113:dbType=5;break;
case 0:case 94:case 96:
case 97:case 98:case 99:
case 100:default:
dbType=16;
break;}return dbType;}public static void F(ref int type,ref string typeName,int odbcVersion,bool useUnicode,bool bigIntAsInt)
{
type=U(type,odbcVersion,useUnicode,bigIntAsInt);
// The code is cast straight to BTS, so a match needs a registered BTS member with that underlying
// value; otherwise typeName keeps its incoming text.
BTO<BTS> info=H((BTS)type);if(!(info==null||info.g()==null))
{typeName=info.g().P;}}public static int U(int dbType,int odbcVersion,bool useUnicode,bool bigIntAsInt)
{
// Each dbType picks a CLR type that is present in clrTypeMap, so N never returns 0 on this path; 5
// and 6 both pick DateTime, and unlisted codes such as 0 or 4 throw. Example: U(12, 3, false,
// true) picks long, N gives -5, then bigIntAsInt gives 4.
Type clrType=null;int sqlType;switch(dbType){case 17:clrType=typeof(TimeSpan);break;
case 3:clrType=typeof(bool);
break;case 2:clrType=typeof(byte);
break;case 10:clrType=typeof(short);
break;case 11:clrType=typeof(int);
break;case 12:clrType=typeof(long);
break;case 15:clrType=typeof(float);
break;case 8:clrType=typeof(double);
break;case 7:clrType=typeof(decimal);
break;case 6:clrType=typeof(DateTime);break;case 16:clrType=typeof(string);
break;case 1:clrType=typeof(byte[]);
break;case 5:clrType=typeof(DateTime);break;
case-1:clrType=typeof(string);break;default:
throw new SystemException(zk.U("Invalid data type",new object[0]));}
sqlType=N(clrType,odbcVersion,useUnicode,bigIntAsInt);return sqlType;}public static int N(Type clrType,int odbcVersion,bool useUnicode,bool bigIntAsInt)
{int sqlType=0;int count=clrTypeMap.GetLength(0);for(int index=0;index<count;index++){Type mappedType=clrTypeMap[index,0]as Type;if(mappedType==clrType)
{sqlType=(int)clrTypeMap[index,1];
// At most one adjustment applies: odbcVersion 2 turns 93 into 11 and 92 into 10, useUnicode turns
// 12 into -9, and bigIntAsInt turns -5 into 4. typeof(System.Type) also maps to 12, so it too
// becomes -9.
break;}}if(sqlType==93)
{
if(odbcVersion==2)
{sqlType=11;
}}else if(sqlType==92)
{if(odbcVersion==2)
{sqlType=10;}}else if(useUnicode&&sqlType==12){
sqlType=-9;}else if(bigIntAsInt&&sqlType==-5){sqlType=4;}return sqlType;
}public static int Q(BTS sqlType)
{int columnSize;switch(sqlType)
{case BTS.SQL_NUMERIC:case BTS.SQL_DECIMAL:
columnSize=10;break;case BTS.SQL_BIT:columnSize=1;break;case BTS.SQL_TINYINT:columnSize=3;
// Q gives default column sizes: 10 for numeric and decimal, 15 for float and double, and 20 for
// bigint and timestamps. Character, binary, interval and other unlisted types get -1.
break;case BTS.SQL_SMALLINT:columnSize=5;break;case BTS.SQL_INTEGER:columnSize=10;break;case BTS.SQL_BIGINT:columnSize=20;
break;case BTS.SQL_REAL:columnSize=7;break;case BTS.SQL_FLOAT:columnSize=15;
break;case BTS.SQL_DOUBLE:columnSize=15;
break;case BTS.SQL_DATE:case BTS.SQL_TYPE_DATE:columnSize=10;
break;case BTS.SQL_TIME:case BTS.SQL_TYPE_TIME:
columnSize=8;break;case BTS.SQL_TIMESTAMP:
case BTS.SQL_TYPE_TIMESTAMP:columnSize=20;
break;case BTS.SQL_GUID:columnSize=36;break;default:
columnSize=-1;
break;}return columnSize;}public static int t(BTc cType)
{int size;switch(cType)
{case BTc.SQL_C_WCHAR:case BTc.SQL_C_BINARY:
case BTc.SQL_C_CHAR:case BTc.SQL_C_DEFAULT:size=0;
// t gives native buffer sizes: the character, binary and default types above get 0, integers get
// 1, 2, 4 or 8 bytes by width regardless of sign, and None and the interval types get -1.
break;case BTc.SQL_C_SSHORT:case BTc.SQL_C_SHORT:
size=2;
break;case BTc.SQL_C_USHORT:size=2;
break;case BTc.SQL_C_SLONG:case BTc.SQL_C_LONG:
size=4;break;case BTc.SQL_C_ULONG:
size=4;
break;case BTc.SQL_C_FLOAT:size=4;
break;case BTc.SQL_C_DOUBLE:size=8;break;
case BTc.SQL_C_STINYINT:case BTc.SQL_C_TINYINT:
size=1;break;case BTc.SQL_C_BIT:
size=1;break;case BTc.SQL_C_UTINYINT:
size=1;
break;case BTc.SQL_C_SBIGINT:size=8;
break;case BTc.SQL_C_UBIGINT:size=8;
// BTx marshals to 19 bytes (three bytes plus the inline 16), BTB and BTr marshal to 6, and BTM
// marshals to 16 because its uint sits at offset 12; g's sizes for codes 92 and 93 match the last
// two.
break;case BTc.SQL_C_NUMERIC:size=Marshal.SizeOf(typeof(BTx));
break;case BTc.SQL_C_DATE:
case BTc.SQL_C_TYPE_DATE:size=Marshal.SizeOf(typeof(BTB));
break;case BTc.SQL_C_TIME:case BTc.SQL_C_TYPE_TIME:
size=Marshal.SizeOf(typeof(BTr));
break;case BTc.SQL_C_TIMESTAMP:case BTc.SQL_C_TYPE_TIMESTAMP:size=Marshal.SizeOf(typeof(BTM));break;case BTc.None:case BTc.SQL_C_INTERVAL_YEAR:
case BTc.SQL_C_INTERVAL_MONTH:case BTc.SQL_C_INTERVAL_DAY:case BTc.SQL_C_INTERVAL_HOUR:
case BTc.SQL_C_INTERVAL_MINUTE:case BTc.SQL_C_INTERVAL_SECOND:case BTc.SQL_C_INTERVAL_YEAR_TO_MONTH:
case BTc.SQL_C_INTERVAL_DAY_TO_HOUR:case BTc.SQL_C_INTERVAL_DAY_TO_MINUTE:case BTc.SQL_C_INTERVAL_DAY_TO_SECOND:
case BTc.SQL_C_INTERVAL_HOUR_TO_MINUTE:case BTc.SQL_C_INTERVAL_HOUR_TO_SECOND:case BTc.SQL_C_INTERVAL_MINUTE_TO_SECOND:
size=-1;break;default:
size=-1;
break;}
return size;
}}}
