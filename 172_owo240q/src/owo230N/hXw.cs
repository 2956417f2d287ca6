using owo230N;
namespace owo230N {
    /// <summary>
    ///  Snowflake download data block implementation.
    /// </summary>
    internal class hXw : hXe ,pp ,hXh {
        /// <summary>
        ///  Get data block size.
        /// </summary>
        /// <return> Data block size.</return>
        public string pY() {
            string size = null;
            return size;
        }
        /// <summary>
        ///  Fetch data block by block.
        /// </summary>
        /// <param name="transfer"> The transfer used to request one block of data.
        ///  Result set should be added to cache.</param>
        public void nC(rlK transfer) {
            vj(transfer);
            string url = this.E.kL("chunkurl");
            gCw stateStore = (gCw)this.a.sw("statestore");
            if(stateStore.ag("trunkinfo") == null) {
                throw new IT("CoreException", "The trunk page info is missing.");
            }

            hmp trunkpageinfo = (hmp)stateStore.ag("trunkinfo");
            this.columnInfo = trunkpageinfo.J();

            try {
                long t1 = hrm.D();
                K(url, trunkpageinfo, this);
                long t2 = hrm.D();
                System.Console.Out.WriteLine("[" + url + "], Time = " + (t2 - t1));
            } catch (TU) {
                throw;
            } catch(System.Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }
        /// <summary>
        ///  Add single record to result set.
        /// </summary>
        /// <param name="row"> One data row.</param>
        public void vp(hrp row) {
            heX output = this.a.gI();
            output.kq(true);
            hrp copy = (hrp)row.Clone();
            output.kM(copy);
            output.kr(this.columnInfo);
            this.a.gY();
            row.Clear();
        }

        private hhN columnInfo;
    }

    /// <summary>
    ///  Parse the json stream.
    /// </summary>
    internal class hXN {

        private hXh handler;
        private int state = 0;
        private hrp row = new hrp();
        private hhb buffer = new hhb();
        private char[] hexDigits = new char[8];

        private int hexCount = 0;
        private bool quoted = false;

        public hXN(hXh handler) {
            this.handler = handler;
        }
        /// <summary>
        ///  Read data stream from buffer.
        /// </summary>
        /// <param name="data"> Data buffer.</param>
        /// <param name="start"> Start offset.</param>
        /// <param name="end"> Data length.</param>
        public void S(char[] data, int start, int end) {
            parse(data, start, end);
        }
        /// <summary>
        ///  Parse the input data.
        /// </summary>
        /// <param name="data"> Input data.</param>
        /// <param name="start"> The start read position.</param>
        /// <param name="end"> The end read position.</param>
        private void parse(char[] data, int start, int end) {
            for(int position = start; position < end; position++) {
                char h = data[position];

                switch(state) {
                case 0: 
                    if(h == '[') {
                        state = 1;
                    }

                break;

                case 1: 
                    if(h == ']') {
                        addField();
                        handler.vp(row);
                        row.Clear();

                        state = 2;
                    } else if(h == ',') {
                        addField();
                    } else if(h == '"') {
                        quoted = true;
                        state = 3;
                    } else if(!char.IsWhiteSpace(h)) {
                        quoted = false;
                        buffer.kE(h);
                        state = 6;
                    }

                break;

                case 3: 
                    if(h == '"') {
                        state = 4;
                    } else if(h == '\\') {
                        state = 5;
                    } else {
                        buffer.kE(h);
                    }

                break;

                case 4: 
                    if(h == ',') {
                        addField();
                        state = 1;
                    } else if(h == ']') {
                        addField();
                        handler.vp(row);
                        row.Clear();

                        state = 2;
                    }

                break;

                case 2: 
                    if(h == ',') {
                        state = 0;
                    } else if(char.IsWhiteSpace(h)) {
                        continue;
                    } else {
                        state = -1;
                    }

                break;

                case 6: 
                    if(h == ',') {
                        addField();
                        state = 1;
                    } else if(h == ']') {
                        addField();
                        handler.vp(row);
                        row.Clear();

                        state = 2;
                    } else if(!char.IsWhiteSpace(h)) {
                        buffer.kE(h);
                    }

                break;

                case 5: 
                    if(h == '"') {
                        buffer.kE("\"");
                    } else if(h == '\\') {
                        buffer.kE("\\");
                    } else if(h == '/') {
                        buffer.kE("/");
                    } else if(h == 'b') {
                        buffer.kE("\b");
                    } else if(h == 'f') {
                        buffer.kE("\f");
                    } else if(h == 'n') {
                        buffer.kE("\n");
                    } else if(h == 'r') {
                        buffer.kE("\r");
                    } else if(h == 't') {
                        buffer.kE("\t");
                    } else if(h == 'u') {
                        state = 8;
                        this.hexCount = 0;
                        continue;
                    } else {
                        buffer.kE(h);
                    }

                    state = 3;
                break;

                case 8: 
                    if(!isHex(h)) {
                        throw new IT("ChunkDataParser", "Invalid unicode escape sequence found.");
                    }

                    hexDigits[this.hexCount++] = h;
                    if(this.hexCount == 4) {
                        appendUnicode();
                    }

                break;
                default: 
                break;
                }

                if( state == -1) {
                    break;
                }
            }
        }
        /// <summary>
        ///  Judge whether char is hex.
        /// </summary>
        /// <param name="value"> Char.</param>
        /// <return> True if char is hex digital. Otherwise, return false.</return>
        private bool isHex(char value) {
            bool result = char.IsDigit(value) || (value >= 'a' && value <= 'f') || (value >= 'A' && value <= 'F');

            return result;
        }
        /// <summary>
        ///  Transform char array to int and then to char;
        /// </summary>
        private void appendUnicode() {
            string hex = new string(hexDigits, 0, this.hexCount);
            buffer.kE((char)int.Parse(hex, System.Globalization.NumberStyles.HexNumber));
            state = 3;
        }
        /// <summary>
        ///  Add field with char buffer content.
        /// </summary>
        private void addField() {
            if(isNull(buffer, quoted)) {
                row.Add(null);
            } else {
                string value = buffer.ToString();
                row.Add(value);
            }

            buffer.B(0);
        }
        /// <summary>
        ///  Confirm whether to add the filed to NULL directly.
        /// </summary>
        /// <param name="field"> The characters of the field.</param>
        /// <param name="isQuoted"> Indicate whether the filed is in quotation marks.</param>
        /// <return> True if the field is null. Otherwise, return false.</return>
        private bool isNull(hhb field, bool isQuoted) {
            bool result;
            if(isQuoted || field.W() != 4) {
                result = false;
            } else {
                char first = field.O(0);
                char second = field.O(1);
                char third = field.O(2);
                char fourth = field.O(3);
                result = first == 'n' && second == 'u' && third == 'l' && fourth == 'l';
            }

            return result;
        }
    }
}
