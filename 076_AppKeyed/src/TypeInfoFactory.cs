/*
 * Maps a numeric type code, together with its length, size, precision, scale and nullable flag, to
 * a SqlTypeInfo. For most codes, nullable selects a sized factory call and non-nullable selects a
 * shared static instance.
 */
namespace App.Keyed{
  internal class TypeInfoFactory{
    public static SqlTypeInfo CreateTypeInfo(int typeCode,long length,int size,byte precision,byte scale,bool nullable){
      SqlTypeInfo info;
      if(typeCode==16){
        // Sizes above 4000 take the unsized n(null) form, while 4000 itself still goes to yM.
        if(size>4000){
          info=SqlTypeInfo.n(null);
        }else{
          info=SqlTypeInfo.yM((short)size,null);
        }
      }else if(typeCode==11){
        info=nullable?SqlTypeInfo.R(4):SqlTypeInfo.c;
      }else if(typeCode==12){
        info=nullable?SqlTypeInfo.R(8):SqlTypeInfo.x;
      }else if(typeCode==3){
        info=nullable?SqlTypeInfo.l(false):SqlTypeInfo.dha;
      }else if(typeCode==15){
        info=nullable?SqlTypeInfo.b((byte)24):SqlTypeInfo.dhb;
      }else if(typeCode==8){
        info=nullable?SqlTypeInfo.b((byte)38):SqlTypeInfo.J;
      }else if(typeCode==7){
        info=SqlTypeInfo.yo(precision,scale);
      }else if(typeCode==6||typeCode==5){
        info=nullable?SqlTypeInfo.j(8):SqlTypeInfo.s;
      }else if(typeCode==17){
        // The choice here depends on length compared with CommonValues.dfm, not on nullable. Scale
        // is passed only on the q path.
        if(length<CommonValues.dfm){
          info=SqlTypeInfo.j(8);
        }else{
          info=SqlTypeInfo.q(scale);
        }
      }else{
        // Any code not listed above halves size, so a size of 100 gives yM(50).
        info=SqlTypeInfo.yM((short)(size/2),null);
      }
      return(info);
    }
  }
}
