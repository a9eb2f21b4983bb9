/*
 * Parses a parenthesised filter, held as bytes, into a tree of FilterNode objects. GetFilter
 * parses on its first call and caches the result. Parse reads "(" and then either an operator
 * character with child filters or a single comparison handled by ParseItem. Each child comes from
 * NextSubFilter, which returns a new parser over the same array starting at the child's "(" and
 * moves this parser past its matching ")". Failures are rethrown as EngineException with code 335.
 */
namespace Xmpp {
using System;

internal sealed class FilterParser {
  private byte[] data;
  private int position;
  private FilterNode filter = null;

  internal FilterParser(byte[] data, int offset) {
    this.data = data;
    position = offset;
  }

  /// <summary>
  /// Skips whitespace and returns null when the next byte is not "(". Otherwise it counts
  /// parentheses until they balance, with a backslash skipping the following byte so an escaped
  /// parenthesis is not counted. Reaching the end first throws.
  /// </summary>
  private FilterParser NextSubFilter() {
    while (data[position] == ' ' || data[position] >= '\t' && data[position] <= '\r')
      position++;

    int depth = 0;
    int start = position;

    if (data[position] != '(')
      return null;

    while (position < data.Length) {
      switch ((char)data[position++]) {
      case '\\':
        position++;
        break;
      case '(':
        depth++;
        break;
      case ')':
        depth--;
        break;
      }
      if (depth == 0)
        return new FilterParser(data, start);
    }
    throw new EngineException(335, "Error in filter.");
  }

  /// <summary>
  /// With ":dn", the type is the text before it and the rule starts four characters later.
  /// Otherwise the first ":" splits type from rule. For example, "cn:dn:r1" gives type cn, rule r1
  /// and dnAttributes true, while "cn" gives only a type. An empty rule or type is not added, but
  /// the value always is.
  /// </summary>
  private void AddExtensibleMatch(FilterNode node, string attribute, string value) {
    int index = attribute.IndexOf(":dn");
    bool dnAttributes = index >= 0;
    string rule = "";
    string type = "";

    if (dnAttributes) {
      type = BufferUtil.Substring(attribute, 0, index);
      rule = BufferUtil.Substring(attribute, index + 4);
    } else if ((index = attribute.IndexOf(":")) > -1) {
      type = BufferUtil.Substring(attribute, 0, index);
      rule = BufferUtil.Substring(attribute, index + 1);
    }
    else
      type = attribute;

    if (rule.Length > 0)
      node.d(BufferUtil.ToBytes(rule), 129);
    if (type.Length > 0)
      node.d(BufferUtil.ToBytes(type), 130);
    node.d(BufferUtil.ToBytes(value), 131);
    node.a(dnAttributes, 132);
    node.y(169);
  }

  private FilterNode ParseItem() {
    int start = position;
    int type = 0;
    FilterNode node = new FilterNode();
    FilterNode substring = null;

    try {
      while (data[position] != '=')
        position++;

      // The byte before "=" selects the comparison; for a plain "=", type stays 0 and is settled
      // by the value.
      switch ((char)data[position-1]) {
      case '~':
        type = 168;
        break;
      case '>':
        type = 165;
        break;
      case '<':
        type = 166;
        break;
      case ':':
        // The extensible value runs from after "=" to the first ")", with no escape handling. The
        // node is wrapped in a new FilterNode before returning.
        String attributeText = BufferUtil.ToText(data, start, position-1-start);
        String valueText = BufferUtil.ToText(data, position+1, data.Length-(position+1));

        if (valueText.IndexOf(")") > 0)
          valueText = BufferUtil.Substring(valueText, 0, valueText.IndexOf(")"));

        AddExtensibleMatch(node, attributeText, valueText);

        substring = new FilterNode();
        substring.k(node);
        return substring;
      }

      // The operator byte before "=" is excluded from the attribute name, so "age>=5" gives "age".
      int end = (type == 0) ? position : position - 1;
      byte[] attribute = new byte[end - start];
      TimeHelper.SafeCopy(data, start, attribute, 0, end - start);
      node.N(attribute);
      position++;
      ByteBuffer buffer = new ByteBuffer();
      while (true) {
        byte ch = data[position++];

        // Stars drive the type. "(cn=*)" goes from 0 to 135 and ends as Present. "(cn=ab*c*d)"
        // goes from 0 to 163 on "a", then to 164 at the first star, which stores "ab" under 128;
        // the second star stores "c" under 129, and ")" stores "d" under 130. A star after
        // Greater, Less or Approx throws.
        if (ch == '*') {
          switch (type) {
          case 0:
            type = 135;
            break;
          case 135: //Substr. Got the first star.
            type = 164;
            break;
          case 163:
            type = 164;
            substring = new FilterNode();
            substring.d(buffer.ToArray(), 128);
            break;
          case 164: //Have the starting bytes. Have got the next star.
            byte[] middle = buffer.ToArray();
            if (middle.Length > 0) {
              substring.d(middle, 129); //SubString.
            }
            break;
          default:
            throw new EngineException(335, "Error in filter.");
          }
          buffer = new ByteBuffer();
        } else if (ch == ')') {
          switch (type) {
          case 135: //Present.
            node = new FilterNode();
            node.d(attribute, type);
            return node;
          case 164: //Have starting bytes. Substring.
            byte[] last = buffer.ToArray();
            if (last.Length > 0) {
              substring.d(last, 130); //Substring.
            }
            substring.v();
            node.k(substring);
            break;
          case 165: //Greater.
          case 166: //Less.
          case 168: //Approx.
          case 163: //Equality
            node.N(buffer.ToArray());
            break;
          }
          node.y(type);
          return node;
        } else {
          switch (type) {
          case 0:
            type = 163; //Equality
            break;
          case 135:
            type = 164; //Substring.
            substring = new FilterNode();
            break;
          }
          // A backslash before a hex digit passes the two bytes at position to Base64Encoder.h and
          // uses its result as the byte. Before anything else, the next byte is taken literally.
          if (ch == '\\') {
            if ((data[position] >= '0' && data[position] <= '9') || (data[position] >= 'A' && data[position] <= 'F') || (data[position] >= 'a' && data[position] <= 'f')) {
              ch = Base64Encoder.h(data, position);
              position += 2;
            }
            else
              ch = data[position++];
          }

          buffer.AppendByte(ch);
        }
      }
    }
    catch (System.Exception ex) {
      String message = "Error in filter: " + EngineException.T(ex);
      throw new EngineException(335, message);
    }
  }

  private void Parse() {
    int op;
    FilterParser child;

    try {
      if (data[position++] != '(')
        throw new EngineException(335, "Error in filter.");

      filter = new FilterNode();

      // Without an operator character, the single item becomes the only child of filter and no op
      // is set on filter.
      switch ((char)data[position]) {
      case '&':
        op = 160;
        break;
      case '|':
        op = 161;
        break;
      case '!':
        op = 162;
        break;
      default:
        filter.k(ParseItem());
        return;
      }
      position++;

      while ((child = NextSubFilter()) != null)
        filter.k(child.GetFilter());
      filter.y(op);
    }
    catch (System.Exception ex) {
      String message = "Error in filter: " + EngineException.T(ex);
      throw new EngineException(335, message);
    }
  }

  internal FilterNode GetFilter() {
    if (filter == null)
      Parse();
    return filter;
  }
}
}
