namespace Xmpp {
using System;
internal sealed class StringTokenizer : EnumeratorBase {
	private int position;
	private int nextPosition;
	private int end;
	// String is tokenized from position to end -1, inclusive
	private string text;
	private string delimiters;
	private bool returnDelimiters;
	private bool delimitersChanged;
	private char maxDelimiter = (char) 0;
/// <summary>
/// No character above the largest delimiter can be a delimiter, so the scans skip IndexOf for those
/// characters.
/// </summary>
private void SetMaxDelimiter() {
		if (delimiters == null) {
			maxDelimiter = (char) 0;
			return;
		}
		char max = (char) 0;
		for (int index = 0; index < delimiters.Length; index++) {
			char ch = delimiters[index];
			if (max < ch) {
				max = ch;
			}
		}
		maxDelimiter = max;
	}
/**
         * Generates tokens from string based on string of delimiters
         * 
         * @param str	the string
         * @param delims a string containing the delimiters
         * @param returnDelims	whether the delimiters are returned as tokens
         */
internal StringTokenizer(string str, string delims, bool returnDelims) {
		position = 0;
		nextPosition = -1;
		delimitersChanged = false;
		if (str == null) {
			str = "";
		}
		text = str;
		end = str.Length;
		delimiters = delims;
		returnDelimiters = returnDelims;
		SetMaxDelimiter();
	}
internal StringTokenizer(string str, string delims) : this(str, delims, false) {
	}
internal StringTokenizer(string str) : this(str, " \t\n\r\f", false) {
	}
private int SkipDelimiters(int start) {
		int index;
		// A null delimiter string fails here on the first token query.
		if (delimiters == null) throw new System.NullReferenceException();
		// When delimiters are returned as tokens the loop never runs, so they are not skipped.
		for (index = start; (!returnDelimiters && index < end); index++) {
			char ch = text[index];
			if (ch > maxDelimiter || delimiters.IndexOf(ch) < 0)
				break;
		}
		return index;
	}
private int ScanToken(int start) {
		int index;
		for (index = start; index < end; index++) {
			char ch = text[index];
			if (ch <= maxDelimiter && delimiters.IndexOf(ch) >= 0)
				break;
		}
		//special case when returning delimiters:
		//start and index are the same
		//AND we are on a delimiter
		//we need to move past this delimiter
		if (returnDelimiters && start == index) {
			char ch = text[index];
			if (ch <= maxDelimiter && delimiters.IndexOf(ch) >= 0)
				index++;
		}
		return index;
	}
internal bool HasMoreTokens() {
		nextPosition = SkipDelimiters(position);
		return nextPosition < end;
	}
internal string NextToken() {
		// Reuses the position found by HasMoreTokens so the same delimiters are not skipped twice.
		position = (nextPosition >= 0 && !delimitersChanged) ? nextPosition : SkipDelimiters(position);
		delimitersChanged = false;
		nextPosition = -1;
		// Calling past the last token throws; check HasMoreTokens first.
		if (position >= end)
			throw new System.Exception();
		int start = position;
		position = ScanToken(position);
		return (text.Substring(start, position - start));
	}
public override bool MoveNext() {
		return HasMoreTokens();
	}
public override object GetCurrent() {
		// Each call consumes a token, so call it once per MoveNext.
		return this.NextToken();
	}
}
}
