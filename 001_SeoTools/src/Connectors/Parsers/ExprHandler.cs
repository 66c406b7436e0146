/*
 * Splits a raw expression into the path to evaluate and one flag saying what to return: its
 * length, its key, its row or its CSV form.
 */
using SeoTools.Connectors.Parsers;
using SeoTools.Utils;
using System;

namespace SeoTools.Connectors.Parsers {
    public class ExprHandler {
        public bool ReturnLength {
            get;
            set;
        }

        public bool ReturnRow {
            get;
            set;
        }

        public bool ReturnCsvFormat {
            get;
            set;
        }

        public bool ReturnKey {
            get;
            set;
        }

        public string Expr {
            get;
            set;
        }

        /// <summary>
        /// rawExpr must not be null. The suffix is checked first, so "key(a).length" sets only
        /// ReturnLength, with Expr "key(a)".
        /// </summary>
        public ExprHandler(string rawExpr) {
            this.Expr = rawExpr;

            // At most one flag is set. An expression that matches no form keeps every flag false
            // and leaves Expr unchanged.
            if (rawExpr.EndsWith(".length")) {
                this.Expr = rawExpr.Substring(0, rawExpr.Length - ".length".Length);
                this.ReturnLength = true;
            } else if (rawExpr.StartsWith("key(")) {
                // The last character is taken to be the closing parenthesis. For "key(items)",
                // which has length 10, the 10 - 5 = 5 characters from index 4 give "items".
                this.Expr = rawExpr.Substring("key(".Length, rawExpr.Length - ("key(".Length + 1));
                this.ReturnKey = true;
            } else if (rawExpr.StartsWith("row(")) {
                this.Expr = rawExpr.Substring("row(".Length, rawExpr.Length - ("row(".Length + 1));
                this.ReturnRow = true;
            } else if (rawExpr.StartsWith("csv(")) {
                this.Expr = rawExpr.Substring("csv(".Length, rawExpr.Length - ("csv(".Length + 1));
                this.ReturnCsvFormat = true;
            }
        }
    }
}
