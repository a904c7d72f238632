/*
 * Splits a stream into lines on '\n' alone, one character at a time, so a '\r' before it stays in
 * the line.
 */
using System;
using System.IO;

namespace KeyboardOverdrive.Common.Config {
    class LineReader : StreamReader {
        public LineReader(String filePath)
            : base(filePath) {
        }

        public override string ReadLine() {
            // Empty, not null, while data remains, so a blank line yields "" and only the end of
            // the stream yields null.
            String str = EndOfStream ? null : "";

            while(!EndOfStream) {
                Char c = Convert.ToChar(Peek());
                if(c == '\n') {
                    Read();
                    break;
                }
                if(str == null) {
                    str = "" + c;
                } else {
                    str += c;
                }
                Read();
            }
            return str;
        }
    }
}
