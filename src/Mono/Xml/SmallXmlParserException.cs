/*
 * Parser exception whose message becomes "msg. At (line,column)", for example "Bad tag. At (3,7)",
 * and which also exposes the line and column.
 */
using System;

namespace Mono.Xml {
	class SmallXmlParserException : SystemException {
		int line;
		int column;

		public SmallXmlParserException (string msg, int line, int column)
			: base (String.Format ("{0}. At ({1},{2})", msg, line, column))
		{
			this.line = line;
			this.column = column;
		}

		public int Line {
			get {
				return line;
			}
		}

		public int Column {
			get {
				return column;
			}
		}
        }
}
