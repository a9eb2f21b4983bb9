/*
 * Splits a string into successive tokens, keeping a read position across calls. Tokens are runs of
 * text up to a space, double-quoted strings with backslash escapes, parenthesized lists returned
 * whole, or brace-prefixed literals whose count gives how many characters follow the line break.
 * HasMore reports whether input remains. ReadQuoted unescapes a quoted string and Quote escapes
 * one. On any read error, ReadValue gives up on the rest of the input.
 */
using System;
using System.Text;

namespace Xmpp {
  // internal string tokenizer class

  internal sealed class ValueReader {

    private string text;      // string to work on
    private int length;        // length of string to work on

    internal ValueReader (string p) : this (p, false) { }
    private int position = 0; // current read position
    /// <summary>
    /// With r set, a leading '(' and a trailing ')' are dropped independently, so "(a b)" reads as
    /// "a b".
    /// </summary>
    internal ValueReader (string p, bool r) {
      text = p;
      length = p.Length;
      if (r) {
        if (length > 0) {
          if (p[0] == '(') position++;
          if (p[length - 1] == ')') length--;
        }
      }
    }

    // tokenizer

    internal string ReadValue() { return ReadValue(true); }
    internal string ReadValue(bool t) {
      if (!HasMore()) return "";
      try {
        int end;
        int count;
        char ch;
        int close;
        StringBuilder builder;
        int depth;
        int start = position;
        // pass whitespace
        while ((ch = text[position++]) == ' ') ;
        if (ch == '{') {

            // literal string with length in brackets

            close = text.IndexOf('}', position);
            count = ImapEngine.yw (BufferUtil.Substring (text, start + 1, close));
            // The position passes the '}', the two-character CRLF and count characters of data.
            // For "{3}\r\nabc" with count 3, close is 2 and position becomes 8, so the token is
            // the data "abc".
            position = close + 1 + "\r\n".Length + count;
            end = position;
            if (position < length && text[position] == ' ') position++;
            return BufferUtil.Substring (text, close + 1 + "\r\n".Length, end);
        }
        else if (ch == '"') {

            // String tokenizing (with quotes)

            builder = new StringBuilder();
            // ReadQuoted returns the index of the closing quote, and adding 2 steps past that
            // quote and one separator character.
            position = ReadQuoted (text, position, builder) + 2;
            return builder.ToString();
        }
        else if (ch == '(') {

            // List tokenizing (with parentheses)

            depth = 1;
            // Quoted strings and literals are skipped whole, so parentheses inside them don't
            // change depth.
            while (position < length) {
              switch (text[position++]) {
                case '"':
                int searchFrom = position;
                do {
                  position = text.IndexOf ('"', searchFrom);
                  searchFrom = position + 1;
                } while (text[position-1] == '\\');
                position++;
                break;
                case '{':
                close = text.IndexOf('}', position);
                count = ImapEngine.yw (BufferUtil.Substring (text, position, close));
                position = close + 1 + "\r\n".Length + count;
                break;
                case '(':
                depth++;
                break;
                case ')':
                depth--;
                break;
              }
              if (depth == 0) break;
            }
            end = position;
            if (position < length && text[position] == ' ') position++;
            return BufferUtil.Substring (text, start, end);
        }
        
        // normal tokenizing
        
        position = text.IndexOf(' ', position) + 1;
        // IndexOf returns -1 when no space is left, which makes position 0. Setting it to length +
        // 1 makes the token run to the end and makes HasMore false.
        if (position == 0) position = length + 1;
        return BufferUtil.Substring (text, start, position - 1);
      }
      catch (System.Exception) {
        // Malformed input can throw, for example by indexing past the end. Moving to the end stops
        // further reads.
        position = length;
        return "";
      }
    }

    // backward string tokenizer

    internal string ReadTrailingQuoted () {
      if (!HasMore()) return "";
      try {
        // Reads the last quoted string without moving position. Escaped quotes are skipped, and
        // the content is returned still escaped.
        int m = text.LastIndexOf ('"');
        int n = text.LastIndexOf ('"', m - 1);
        while (text[n-1] == '\\') n = text.LastIndexOf ('"', n - 1);
        return BufferUtil.Substring (text, n + 1, m);
      }
      catch (System.Exception) {
        return "";
      }
    }

    // scan a string all the way to its closing quote
    // return the position of the end quote

    internal static int ReadQuoted (string value, int m, StringBuilder builder) {
      while (m < value.Length) {
        char ch = value[m];
        if (ch == '\"')
          break;
        // A backslash before a quote or backslash keeps only the second character. Other escapes
        // keep both, so "\n" stays two characters.
        if (ch == '\\' && m < value.Length - 1) {
          m++;
          char c2 = value[m];
          if (c2 != '\"' && c2 != '\\')
            builder.Append(ch);
          ch = c2;
        }
        builder.Append(ch);
        m++;
      }
      return m;
    }

    // convert this data to a string

    internal static string Quote (string p, bool q) {
        StringBuilder v = new StringBuilder();
        int r = 0;
        while (r < p.Length) {
        char s = p[r];
        if (s == '\\' || s == '"') {
              // With q set, a backslash or quote in the first or last position is dropped rather
              // than escaped. So Quote of "a" in quotes with q gives "a", and without q it gives
              // the quotes escaped.
              if (q && (r == 0 || r + 1 == p.Length)) {
              // leading or trailing quote characters are dropped
              r++;
              continue;
            }
            v.Append ('\\');
        }
          v.Append (s);
        r++;
      }
      return '"' + v.ToString() + '"';
    }
    // returns true if there are more tokens to tokenize

    internal bool HasMore() { return position < length; }
  }
}
