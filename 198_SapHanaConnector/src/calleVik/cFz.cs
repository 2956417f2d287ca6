/*
 * Reads and writes option values whose payload form depends on a type code, handling only bool
 * (28), int (3), long (4), double (7), string (29) and byte array (33). Reading returns the boxed
 * value and throws on any other code. Writing returns the byte count it reports, and strings go
 * through cFp for UTF-8 handling.
 */
namespace calleVik {
    using System;

    internal sealed class cFz {
        public static object U(int type, cdV reader) {
            object value = null;
            switch (type) {
                case 28:
                    // Any flag above 0 reads as true; the writer only emits 1 or 0.
                    int flag = reader.Gw();
                    if (flag > 0) {
                        value = true;
                    }
                    else {
                        value = false;
                    }

                    break;
                case 4:
                    value = reader.GD();
                    break;
                case 3:
                    value = reader.GN();
                    break;
                case 7:
                    value = reader.GB();
                    break;
                case 29:
                    int length = reader.GT();
                    byte[] bytes = reader.yh(length);
                    value = cFp.g(bytes, 0, length);
                    break;
                case 33:
                    value = reader.yh(reader.GT());
                    break;
                default:
                    // The reader is cast to cjF only to put its Q() value in the error message.
                    int position = ((cjF)(object)reader).Q();
                    throw new Exception("Unknown option value type " + type + " at " + position);
            }

            return value;
        }

        public static int U(cdl writer, int type, object value) {
            // A null value writes nothing and returns 0. Otherwise the sizes are 4, 8, 8 and 1,
            // cFp.Q's count for strings, and 2 plus the length for byte arrays.
            int size = 0;
            if (null == value) {
                return size;
            }
            else {
                switch (type) {
                    case 3:
                        writer.Vc((int)value);
                        size = 4;
                        break;
                    case 4:
                        writer.Ve((long)value);
                        size = 8;
                        break;
                    case 7:
                        double number = (double)value;
                        writer.VL(number);
                        size = 8;
                        break;
                    case 28:
                        bool flag = (bool)value;
                        if (flag) {
                            writer.VV(1);
                        }
                        else {
                            writer.VV(0);
                        }

                        size = 1;
                        break;
                    case 29:
                        size = cFp.Q(writer, (string)value);
                        break;
                    case 33:
                        byte[] bytes = (byte[])value;
                        writer.Vy(bytes.Length);
                        size += 2;
                        writer.yr(bytes);
                        size += bytes.Length;
                        break;
                    default:
                        throw new Exception("It doesn't support to write option value type " + type);
                }

                return size;
            }
        }
    }
}
