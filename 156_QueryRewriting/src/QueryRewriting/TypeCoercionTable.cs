/*
 * Looks up the result type code for an operation on two type codes in a fixed 14 by 14 table,
 * after mapping each code to a row or column index.
 */
namespace QueryRewriting {
  internal sealed class TypeCoercionTable {
    /// <summary>
    /// Rows follow the left code's index and columns follow the right code's index. The last row
    /// and the last column are all 8, so an unlisted code on either side yields 8.
    /// </summary>
    private static readonly int[][] ResultTypes=new int[][]{
    new int[]{16,14,10,11,12,21, 7,15, 8, 2,18,19,20,8},
    new int[]{14,14,10,11,12,21, 7,15, 8, 2,18,19,20,8},
    new int[]{10,10,10,11,12,21, 7,15, 8,10,18,19,20,8},
    new int[]{11,11,11,11,12,21, 7,15, 8, 11,11,19,20,8},
    new int[]{12,12,12,12,12,21, 7,15, 8,12,12,12,20,8},
    new int[]{21,21,21,21,21,21, 7,15, 8,21,21,21,21,8},
    new int[]{ 7, 7, 7, 7, 7, 7, 7,15, 8, 7, 7, 7, 7,8},
    new int[]{15,15,15,15,15,15,15,15, 8,15,15,15,15,8},
    new int[]{ 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8,8},
    new int[]{ 2, 2,10,11,12,21, 7,15, 8, 2,18,19,20,8},
    new int[]{18,18,18,11,12,21, 7,15, 8,18,18,19,20,8},
    new int[]{19,19,19,19,12,21, 7,15, 8,19,19,19,20,8},
    new int[]{20,20,20,20,20,21, 7,15, 8,20,20,20,20,8},
    new int[]{ 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8,8}};

    public static int GetResultType(int leftType,int rightType) {
      int resultType;

      // For example, GetResultType(11, 7) reads row 3, column 6 and returns 7.
      resultType=ResultTypes[GetIndex(leftType)][GetIndex(rightType)];
      return resultType;
    }

    private static int GetIndex(int typeCode) {
      int index;

      switch(typeCode) {
      case 16:
        index=0;
        break;
      case 14:
        index=1;
        break;
      case 10:
        index=2;
        break;
      case 11:
        index=3;
        break;
      case 12:
        index=4;
        break;
      case 21:
        index=5;
        break;
      case 7:
        index=6;
        break;
      case 15:
        index=7;
        break;
      case 8:
        index=8;
        break;
      case 2:
        index=9;
        break;
      case 18:
        index=10;
        break;
      case 19:
        index=11;
        break;
      case 20:
        index=12;
        break;
      // Thirteen codes get their own index; every other code, negative ones included, shares index
      // 13.
      default:
        index=13;
        break;
      }
      return index;
    }
  }
}
