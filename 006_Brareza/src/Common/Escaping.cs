using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Brareza.Common.Collections.Generic;
using Brareza.Profiling.Support;

namespace Brareza.Common
{
    /// <summary>
    /// Targets for escaping user text
    /// </summary>
    public enum EscapeFor
    {

        /// <summary>
        /// This text will be used in an HTML document (for example, in an HTML text literal).
        /// </summary>
        Html,

        /// <summary>
        /// This is an attribute inside of an HTML tag (for example, the value of the ID attribute in a TR).
        /// </summary>
        HtmlAttribute,

        /// <summary>
        /// this text will be used inside JavaScript as either a string or a regex containing single quotes .
        /// </summary>
        JSSingleQuotes,

        /// <summary>
        /// this text will be used inside JavaScript as either a string or a regex containing double quotes.
        /// </summary>
        JSDoubleQuotes,

        /// <summary>
        /// This text will be used as a URL or URL part.
        /// </summary>
        Url,

        /// <summary>
        /// This text will be used in an XML document (for example, in an XML element body).
        /// </summary>
        Xml,

        /// <summary>
        /// This text will be used as part of an XPath expression, and it need to be quoted.
        /// </summary>
        XPath_AddsQuotes,

        /// <summary>
        /// This text will be used inside an SQL statement (for example, in a Char/NChar/VarChar/NVarChar literal).
        /// </summary>
        Sql,
        
        /// <summary>
        /// Escapes a literal string that will be used in an Sql LIKE clause (ie only allows % _). Does not escape quotes automatically.
        /// </summary>
        SqlLike,

        /// <summary>
        /// Escape literal text for use within a regex.
        /// </summary>
        Regex,

        /// <summary>
        /// Escape literal text that will be passed to Base64DecodeList or LookupTable
        /// </summary>
        EncodedList,

        /// <summary>
        /// Text will be used inside of a CSV data set.
        /// </summary>
        Csv,

        /// <summary>
        /// Text will be used for an element (attribute) entity in an SQL string or stored procedure.
        /// </summary>
        SqlEntity,

        /// <summary>
        /// Text will be used as a part of a URI (the uri string has been formed)
        /// </summary>
        UrlParameter,

        /// <summary>
        /// Text will be used inside C# as a string literal.
        /// </summary>
        CSharp,

        /// <summary>
        /// Text will be forced to an quoted C# - Also used when escaping certain values - for example, escaping \n results in "\n".
        /// </summary>
        CSharpQuoted,

        /// <summary>
        /// Distinguished Name string
        /// </summary>
        LdapDn,

        /// <summary>
        /// User friendly Distinguished Name
        /// </summary>
        LdapUdn,

        /// <summary>
        /// No encoding occurs
        /// </summary>
        None = -1,

    }

    /// <summary>
    /// Contains methods for escaping user text before it is used in different parts
    /// of our product (for example, on an HTML page).
    /// </summary>
    static public class Escaping
    {

        /// <summary>
        /// Null input returns null before the target is checked. Every target other than Sql throws
        /// ArgumentException.
        /// </summary>
        static public string Escape( string value, EscapeFor escapeFor )
        {
            if ( value == null )
                return null;

            if ( escapeFor == EscapeFor.Sql )
                return EscapeForSql( value );

            throw new ArgumentException( "Unknown escape target.", "escapeFor" );

        }


        /// <summary>
        /// Escapes a string of text for use in SQL statements, literals, stored procedures, etc.
        /// </summary>
        /// <remarks>
        ///     This procedure escapes "special" characters in a string of text so that the resulting string is suitable for use in other
        ///     sections of code with denying the use of these characters to violate security (ie SQL Injection, CSAPI Overload, etc).
        /// </remarks>
        static private string EscapeForSql( string text )
        {
            if ( text == null )
                throw new ArgumentNullException( "text" );

            // Doubles single quotes for a single-quoted literal, so O'Brien becomes O''Brien.
            return text.Replace( "'", "''" );
        }



        public static string EncodeList(IEnumerable<string> items)
        {
            if (items == null)
                return String.Empty;

            StringBuilder sb = StringBuilderOps.Get();

            bool first = true;  // We dont need to keep track of index by counter or calls to Count() - just keep track if its the first time.

            foreach (string Param in items)
            {
                if (first)
                    first = false;
                else
                    sb.Append('|');

                // Null items write nothing, so they encode like empty strings and decode back as
                // empty strings.
                if (Param != null)
                    EscapeCharacters(sb, Param, EncodeListData.RawChars, EncodeListData.Escaped);
            }

            string str = StringBuilderOps.Exit(ref sb);
            // One empty item would otherwise encode to "", which DecodeList reads as no items. A
            // lone backslash decodes back to one empty item.
            if ((str.Length == 0) && (first == false))
                return "\\";
            else
                return str;
        }

        /// <summary>
        /// With output set, this appends and returns null. Without it, this returns the text
        /// unchanged or a new escaped string. Empty text appends nothing.
        /// </summary>
        private static string EscapeCharacters(StringBuilder output, string text, char[] rawChars, string[] escapeSequences)
        {
            if (String.IsNullOrEmpty(text))
                return String.Empty;

            if (rawChars == null)
                throw new ArgumentNullException("rawChars");

            if (escapeSequences == null)
                throw new ArgumentNullException("escapeSequences");

            if (rawChars.Length != escapeSequences.Length)
                throw new ArgumentException("Array lengths do not match");

            int index = text.IndexOfAny(rawChars);
            if (index == -1)
            {
                if (output == null)
                    return text;

                output.Append(text);
                return null;
            }

            // Don't allocate until we really need the value
            bool shouldReturnOutput = (output == null);
            if (shouldReturnOutput)
                output = StringBuilderOps.Get();

            int start = 0;
            while (index != -1)
            {
                // Append raw chars
                output.Append(text, start, index - start);

                // Lookup escaped chars
                char c = text[index];
                int escapedTextIndex = Array.IndexOf<char>(rawChars, c);
                if (escapedTextIndex >= 0)
                    output.Append(escapeSequences[escapedTextIndex]);

                // Search for string till we hit \, |
                start = index + 1;
                index = text.IndexOfAny(rawChars, start);
            }
            output.Append(text, start, text.Length - start);

            if (shouldReturnOutput == false)
                // don't return anything unless we have to.
                return null;
            else
            {
                string v = StringBuilderOps.Exit(ref output); 
                return v;
            }
        }

        private static class EncodeListData
        {
            /// <summary>
            /// The backslash is escaped as well as the pipe, so the decoder can tell an escaped
            /// "\|" from a delimiter. Entries pair by index with Escaped.
            /// </summary>
            public static readonly char[] RawChars = new char[] { '\\', '|' };
            public static readonly string[] Escaped = new string[] { @"\\", @"\|" };
        }

        /// <summary>
        /// Inverse of EncodeList: "a\|b|c" gives ["a|b", "c"]. Null or empty input gives an empty
        /// array.
        /// </summary>
        public static string[] DecodeList( string encoded )
        {
            try
            {
                if ( String.IsNullOrEmpty( encoded ) )
                    return EmptyArray<string>.Instance;

                int idx = encoded.IndexOfAny( DecodeListData.DelimChars );
                if ( idx < 0 )
                    return new[] { encoded };
                
                List<string> list = new List<string>( 4 );

                int lastIndex = -1;
                string item = "";
                while ( idx != -1 )
                {
                    item += encoded.Substring( lastIndex + 1, idx - lastIndex - 1 );
                    
                    char c = encoded[ idx ];
                    if ( c == '\\' )
                    {
                        // A trailing lone backslash is dropped and adds nothing to the item.
                        if ( idx + 1 < encoded.Length )
                        {
                            idx++;

                            item += encoded[ idx ].ToString();
                        }
                    }
                    else if ( c == '|' )
                    {
                        // Each unescaped pipe closes an item, so n pipes give n+1 items, empty
                        // ones included.
                        list.Add( item );
                        item = "";
                    }
                    else throw new InvalidOperationException( "An internal error has occurred in DecodeParameterList. String=" + encoded );

                    lastIndex = idx;
                    idx = encoded.IndexOfAny( DecodeListData.DelimChars, lastIndex + 1 );
                }
                item += encoded.Substring( lastIndex + 1 );

                list.Add( item );
                return list.ToArray();
            }
            catch ( Exception exc )
            {
                // Any failure is wrapped in a FormatException that carries the input text.
                throw new FormatException( "The parameter string could not be decoded. Params=" + encoded, exc );
            }
        }

        private static class DecodeListData
        {
            public static readonly char[] DelimChars = new char[] { '\\', '|' };
        }

    }
}
