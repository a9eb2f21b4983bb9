/*
 * SplitReader hands out the pieces of a string one at a time, keeping a cursor just past the last
 * separator it found. ValueListParser is a small state machine over a char array that reads
 * entries such as "Ann" <a@x>, separated by commas or semicolons, into a display value and a name.
 * AddParsedEntries removes every Identity of one kind from a list and adds the parsed entries in
 * their place. JoinEntries writes the entries of one kind back out, joined by ", ".
 */
using System;
using System.Text;

namespace Xmpp
{

  // splits a string into the parts between separators
  internal sealed class SplitReader {
    private string text;
    private string separator;
    private int start;
    /// <summary>
    /// Starting at -1 makes the first NextToken begin at index 0.
    /// </summary>
    private int end = -1;
    internal SplitReader(string value,string delimiter) {
      text = value!=null ? value : "";
      separator = delimiter!=null ? delimiter : "";
    }
    // returns the next part, or an empty string when none is left
    internal string NextToken() {
      start = end+1;

      if (start < text.Length) {
        end = text.IndexOf(separator,start);

        // With no further separator, the last piece runs to the end of the text.
        if (end==-1)  end = text.Length;

        return BufferUtil.Substring(text,start,end);
      }
      else
        return "";
    }
    // returns everything after the last part read
    internal string Remainder() {
      if ((end+1)<text.Length) return BufferUtil.Substring(text,end+1);
      else return "";
    }
  }
  // parses comma or semicolon separated lists of entries in the form
  // "display value" <name> and keeps them in a list by kind
  internal sealed class ValueListParser  {
    public static void AddParsedEntries(ObjectList list,string text,int kind)  {
      // Walking backwards lets removals happen without shifting indexes that are still to be
      // visited.
      for (int i = list.Size()-1;i>=0;i--) {
        if ((((Identity) list.ItemAt(i))).GetKind()==kind) {
          list.RemoveAtIndex(i);
        }
      }

      ValueListParser parser = new ValueListParser(text);

      while (parser.ReadNextEntry()) {
        list.Add(new Identity(parser.GetValue(),parser.GetName(),"",kind));
      }
    }
    public static string JoinEntries(ObjectList list,int kind)  {
      StringBuilder builder = new StringBuilder();

      for (int i = 0;i<list.Size();i++) {
        Identity entry = (Identity) list.GetItem(i);

        if (entry.GetKind()==kind) {
          if (builder.Length>0) {
            builder.Append(", ");
          }

          builder.Append(entry.ToDisplayString());
        }
      }

      return builder.ToString();
    }
    /// <summary>
    /// 0 means between entries, 1 means reading a display value or a bare name, and 2 means reading
    /// a name that follows '&lt;'.
    /// </summary>
    private int state = 0;
    private int position = 0;
    private int length = 0;
    private char[] chars = null;
    private string entryName = "";
    private string entryValue = "";
    internal ValueListParser(string text)  {
      chars = text.ToCharArray();
      length = chars.Length;
    }
    // reads the next entry
    public bool ReadNextEntry()  {
      int start,
      end;

      bool inQuotes;

      char ch;

      if (position==length) return false;

      entryValue = entryName = "";

      start = position;
      end = position;
      inQuotes = false;

      while (position<length) {
        ch = chars[position++];

        // Whitespace is skipped before end is updated, so end stays after the last visible
        // character and trailing spaces are trimmed.
        if (char.IsWhiteSpace(ch))  continue;

        if (state==0) {
          if (ch==',' ||ch==';')  continue;

          start = position-1;
          state = 1;
        }

        switch (state){
          case 1:
            // A '<' outside quotes, after some text, ends the display value. For "Ann" <a@x>, the
            // quotes are stripped to give "Ann", and reading resumes at '<'.
            if (ch=='<' && end>start && inQuotes==false) {
              if (chars[start]=='\x22')  start++;

              if (chars[end-1]=='\x22')  end--;

              entryValue = new string(chars,start,end-start);
              start = position-1;
              state = 2;
            }
            else {
              if (!char.IsWhiteSpace(ch)) {
                if (ch=='\x22')  inQuotes=!inQuotes;
                // A ';' ends the entry even inside quotes, while a ',' only ends it outside
                // quotes.
                if ((inQuotes==false && ch==',') ||ch==';') {
                  if (chars[start]=='<')  start++;

                  if (chars[end-1]=='>')  end--;

                  entryName = new string(chars,start,end-start);
                  state = 0;

                  return true;
                }
                else if (ch=='\\' && inQuotes!=false && position<length)  position++;
              }
            }
            end = position;
            break;

          case 2:
            if (ch==',' ||ch==';') {
              if (chars[start]=='<')  start++;

              if (chars[end-1]=='>')  end--;

              entryName = new string(chars,start,end-start);
              state = 0;

              return true;
            }

            end = position;

            break;
          }
        }

        // At the end of input, any leftover text becomes the name; in the example this is a@x
        // without its angle brackets.
        if (start!=end) {
          if (chars[start]=='<')  start++;

          if (chars[end-1]=='>')  end--;

          entryName = new string(chars,start,end-start);
        }

        // This returns false when only whitespace or separators were left.
        return start!=end;
    }
    public string GetName()  {
      return entryName;
    }
    public string GetValue()  {
      return entryValue;
    }
  }

}
