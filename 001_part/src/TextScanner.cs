/*
 * Gives a character cursor over one source string, with the low-level reads a tokenizer needs:
 * single characters with a one-step unread, blanks and line breaks, numbers, hex words, names,
 * quoted and character-code strings, brace and (* *) comments, paths and whole lines. Every reader
 * starts at position and advances it; ReadChar returns '\0' at the end without advancing, so
 * readers step back only when the last character was not '\0'. Peek, PeekAhead, PeekText and
 * PeekNonBlankText save and restore position to look ahead without consuming. Readers that pass
 * line breaks inside comments advance LineNumber, as callers do for line breaks between tokens.
 */
using System;

public class TextScanner
{
	/// <summary>
	/// Characters of the source for indexed reads; Source keeps the same text for Substring.
	/// </summary>
	public char[] chars;
	private string Source;
	/// <summary>
	/// Index of the next character to read; ReadChar and Unread move it one step at a time.
	/// </summary>
	public int position;
	private int SourceLen;
	public int Mark;
	/// <summary>
	/// SetSource starts this at 1, while the string constructor starts it at 0.
	/// </summary>
	public int LineNumber;

	public TextScanner()
	{
	}

	public void SetSource(string value_Renamed)
	{
		position = 0;
		LineNumber = 1;
		chars = value_Renamed.ToCharArray();
		Source = value_Renamed;
		SourceLen = chars.Length;
	}

	public TextScanner(string value_Renamed)
	{
		position = 0;
		LineNumber = 0;
		chars = value_Renamed.ToCharArray();
		Source = value_Renamed;
		SourceLen = chars.Length;
	}

	/// <summary>
	/// A negative index reads as a blank; there is no upper check, so pos must be below the length.
	/// </summary>
	public char CharAt(int pos)
	{
		if (pos < 0)
		{
			return ' ';
		}
		return chars[pos];
	}

	/// <summary>
	/// At the end '\0' is returned and position stays put, so callers must not Unread after it.
	/// </summary>
	public char ReadChar()
	{
		if (position >= SourceLen)
		{
			return '\0';
		}
		char ch = chars[position];
		position++;
		return ch;
	}

	/// <summary>
	/// Precondition: the last ReadChar advanced; nothing stops position going below zero.
	/// </summary>
	public void Unread()
	{
		position--;
	}

	public bool AtEnd()
	{
		return position >= SourceLen;
	}

	/// <summary>
	/// Accepts ASCII letters, underscore and any Unicode letter that Char.IsLetter accepts.
	/// </summary>
	public bool IsIdentStart(char c)
	{
		if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
		{
			return true;
		}
		else if (c == '_')
		{
			return true;
		}
		else
		{
			return Char.IsLetter(c);
		}
	}

	public bool IsDigit(char c)
	{
		return (c >= '0' && c <= '9');
	}

        /// <summary>
        /// Only space and tab count; line breaks are tested separately by IsNewline.
        /// </summary>
        public bool IsBlank(char c)
        {
            return (c == ' ' || c == '\t');
        }


        /// <summary>
        /// Skips blanks before each of pos reads and returns the last character read, then restores
        /// the cursor; with " .name" ahead, PeekAhead(2) reads '.', then 'n', and returns 'n'.
        /// </summary>
        public char PeekAhead(int pos)
        {
            int cur_pos = position;
            char c = '\0';
            for (int i = 0; i < pos; i++)
            {
                SkipBlanks();
                c = ReadChar();
            }
            position = cur_pos;
            return c;
        }

        /// <summary>
        /// Skips blanks but not line breaks, so a newline ahead is returned as itself; '\0' at the
        /// end.
        /// </summary>
        public char Peek()
        {
            int cur_pos = position;
            SkipBlanks();
            char c = ReadChar();
            position = cur_pos;
            return c;
        }

        /// <summary>
        /// Reads a whole token as ReadToken would, null at the end, then restores position.
        /// </summary>
        public string PeekText()
        {
            int cur_pos = position;
            string t = ReadToken();
            position = cur_pos;
            return t;
        }

        public bool IsNewline(char c)
        {
            if ((c == '\n') || (c == '\r')) { return true; }
            return false;
        }

        public bool IsHexDigit(char ch)
        {
            if (IsDigit(ch) || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F'))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts the digits 0 through 8.
        /// </summary>
        public bool IsDigitUpTo8(char c)
        {
            return (c >= '0' && c <= '8');
        }

        /// <summary>
        /// Returns the line without its break and leaves the cursor after it; "ab\ncd" gives "ab"
        /// and stops before 'c'. A last line with no break is returned whole, and null at the end.
        /// </summary>
        public string ReadLine()
        {
            int startpos = position;
            if (AtEnd())
            {
                return null;
            }
            char c = ReadChar();
            while ((!IsNewline(c)) && (!AtEnd()))
            {
                c = ReadChar();
            }
            if (IsNewline(c))
            {
                return Source.Substring(startpos, ((position - 1) - startpos));
            }
            else
            {
                return Source.Substring(startpos);
            }
        }

        /// <summary>
        /// Like PeekText, but blanks and line breaks before the token are passed over first.
        /// </summary>
        public string PeekNonBlankText()
        {
            int startpos = position;
            char c = ReadChar();
            while (IsBlank(c) || IsNewline(c))
            {
                c = ReadChar();
            }
            if (!IsBlank(c) && (c != '\0') && (!IsNewline(c)))
            {
                Unread();
            }
            string token = ReadToken();
            position = startpos;
            return token;
        }

        /// <summary>
        /// Consumes blanks and puts the first other character back, unless the end was reached.
        /// </summary>
        public void SkipBlanks()
        {
            char c = ReadChar();
            while (IsBlank(c))
            {
                c = ReadChar();
            }
            if (!IsBlank(c) && (c != '\0'))
            {
                Unread();
            }
        }

        /// <summary>
        /// Like SkipBlanks but also passes line breaks, without counting them in LineNumber.
        /// </summary>
        public void SkipWhitespace()
        {
            char c = ReadChar();
            while (IsBlank(c) || IsNewline(c))
            {
                c = ReadChar();
            }
            if (!IsBlank(c) && (c != '\0') && (!IsNewline(c)))
            {
                Unread();
            }
        }

        /// <summary>
        /// Text from index up to the cursor; index must not be after position.
        /// </summary>
        public string TextFrom(int index)
        {
            return Source.Substring(index, (position - index));
        }

        /// <summary>
        /// A blank ending the digits is consumed and trimmed away; any other ending character is
        /// put back.
        /// </summary>
        public string ReadDigitWord()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();
            while (IsDigit(c))
            {
                c = ReadChar();
            }
            if (!IsBlank(c) && (c != '\0'))
            {
                Unread();
            }
            return Source.Substring(start, (position - start)).Trim();
        }

        /// <summary>
        /// With "1F;" ahead it returns "1F" and leaves the ';' to be read next.
        /// </summary>
        public string ReadHexWord()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();
            while (IsHexDigit(c))
            {
                c = ReadChar();
            }
            if (!IsBlank(c) && (c != '\0'))
            {
                Unread();
            }
            return Source.Substring(start, (position - start)).Trim();
        }

        /// <summary>
        /// Returns everything after the cursor without moving it.
        /// </summary>
        public string ReadRest()
        {
            return Source.Substring(position);
        }

        /// <summary>
        /// Reads through the next '}', which is consumed but not returned; without one, the rest of
        /// the text is returned.
        /// </summary>
        public string ReadUntilBrace()
        {
            int start = 0;
            char c = (char)0;
            start = position;
            c = ReadChar();
            while (c != '}' && c != '\0')
            {
                c = ReadChar();
            }
            return Source.Substring(start, (((c == '}') ? position - 1 : position) - start)).Trim();
        }

        /// <summary>
        /// Returns the text from '[' through ']' inclusive, or the rest of the text if unclosed;
        /// null when the first non-blank character is not '['.
        /// </summary>
        public string ReadBracketed()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();
            if (c == '[')
            {
                while (c != ']' && c != '\0')
                {
                    c = ReadChar();
                }
                return Source.Substring(start, (position - start)).Trim();
            }
            return null;
        }

        /// <summary>
        /// Quoted and '#' strings joined by '+' are merged into one double-quoted string: "'ab' +
        /// 'cd';" strips each piece's quotes, sees "+" through PeekText, consumes it and returns
        /// "abcd" in double quotes, leaving ';' unread. A '[' block is returned whole; anything
        /// else is read up to a blank, line break or the end.
        /// </summary>
        public string ReadStringOperand()
        {
            int start = 0;
            char c = (char)0;
            String numprefix = null;
            String suffix = null;

            SkipWhitespace();
            start = position;
            c = ReadChar();
            if (c == '\'')
            {
                Unread();
                numprefix = "";
                String str = null;
                while (true)
                {
                    str = ReadQuotedString();
                    // ReadQuotedString wraps its result in double quotes; they are stripped here
                    // so the pieces can be joined.
                    if (str.StartsWith("\""))
                    {
                        str = str.Substring(1, (str.Length - 1) - 1);
                    }
                    numprefix += str;
                    suffix = PeekText();
                    if (suffix == null || !suffix.Equals("+"))
                    {
                        break;
                    }
                    else
                    {
                        ReadToken();
                        SkipWhitespace();
                    }
                }
                return "\"" + numprefix + "\"";
            }
            else if (c == '#')
            {
                Unread();
                numprefix = "";
                String str = null;
                while (true)
                {
                    str = ReadQuotedString();
                    if (str.StartsWith("\""))
                    {
                        str = str.Substring(1, (str.Length - 1) - 1);
                    }
                    numprefix += str;
                    suffix = PeekText();
                    if (suffix == null || !suffix.Equals("+"))
                    {
                        break;
                    }
                    else
                    {
                        ReadToken();
                        SkipWhitespace();
                    }
                }
                return "\"" + numprefix + "\"";
            }
            else if (c == '[')
            {
                while (c != ']' && c != '\0')
                {
                    c = ReadChar();
                }
                return Source.Substring(start, (position - start)).Trim();
            }

            while ((!IsNewline(c)) && (!IsBlank(c) && c != '\0'))
            {
                c = ReadChar();
            }
            if (!IsBlank(c) && c != '\0')
            {
                Unread();
            }
            return Source.Substring(start, (position - start)).Trim();
        }

        /// <summary>
        /// Reads digits, dots and an exponent with an optional sign, so "1e-5" is one number. A dot
        /// followed by another dot ends the number, so "1..10" gives "1" and leaves ".." for the
        /// range token. Anything not starting with a digit or dot is returned as that single
        /// consumed character.
        /// </summary>
        public string ReadNumber()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();

            if ((IsDigit(c)) || (c == '.'))
            {
                while ((c == '.') || IsDigit(c) || ((c == 'E' || c == 'e')))
                {
                    if (c == '.')
                    {
                        char nextchar = Peek();
                        if (nextchar == '.')
                        {
                            break;
                        }
                    }
                    // After an 'e' the next character is kept only if it is a sign or digit;
                    // otherwise it is put back and the loop stops on it.
                    if ((c == 'e') || (c == 'E'))
                    {
                        c = ReadChar();
                        if (c != '-' && c != '+' && !IsDigit(c))
                        {
                            Unread();
                        }
                    }
                    c = ReadChar();
                }
                if (!IsBlank(c) && (c != '\0'))
                {
                    Unread();
                }
                return Source.Substring(start, (position - start)).Trim();
            }
            else
            {
                return (new String(c, 1));
            }
        }

        /// <summary>
        /// Dotted names may have blanks after a dot, which stay inside the returned text because
        /// Trim only cleans the ends. Quoted strings, '#' codes and numbers go to their own
        /// readers; null at the end.
        /// </summary>
        public string ReadName()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();

            if ((IsIdentStart(c)) || (c == '_'))
            {
                while (IsIdentStart(c) || IsDigit(c) || (c == '_') || (c == '.'))
                {
                    if (c == '.')
                    {
                        SkipBlanks();
                    }
                    c = ReadChar();
                }
                if (!IsBlank(c) && (c != '\0'))
                {
                    Unread();
                }
                return Source.Substring(start, (position - start)).Trim();
            }
            else
            {
                if (c == '\'')
                {
                    Unread();
                    return ReadQuotedString();
                }
                else if (c == '#')
                {
                    Unread();
                    return ReadQuotedString();
                }
                else if (IsDigit(c))
                {
                    Unread();
                    return ReadNumber();
                }
                else if (c == '\0')
                {
                    return null;
                }
                else
                {
                    return (new String(c, 1));
                }
            }
        }

        /// <summary>
        /// Joins consecutive quoted pieces and '#' codes, even with blanks between them, into one
        /// double-quoted string with C-style escapes: 'ab'#13#10'cd' gives "ab\r\ncd" in double
        /// quotes.
        /// </summary>
        public string ReadQuotedString()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            char c = Peek();
            String newchar = null;
            while (c == '\'' || c == '#')
            {
                if (c == '\'')
                {
                    newchar = GetChar();
                    buf.Append(newchar);
                }
                else if (c == '#')
                {
                    buf.Append(ToChar());
                }
                c = Peek();
            }
            return "\"" + buf.ToString() + "\"";

        }

        /// <summary>
        /// Accepts text of at most four characters that, after removing double quotes, \0 sequences
        /// and backslashes, is one character, or is empty but had a backslash: "a" and "\n" in
        /// double quotes pass, as does "\0", while "ab" and an empty "" fail.
        /// </summary>
        public bool IsCharLiteral(String s)
        {
            int c = s.Trim().Length;
            if (c > 4)
            {
                return false;
            }
            if (s.StartsWith("\""))
            {
                s = s.Replace("\"", "");
            }
            int p = s.IndexOf("\\");
            s = s.Replace("\\0", "");
            s = s.Replace("\\", "");
            if (s.Length == 1)
            {
                return true;
            }
            else
            {
                if ((s.Length == 0) && (p != -1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Swaps surrounding double quotes for single quotes: "a" in double quotes becomes 'a';
        /// text without a leading double quote is just wrapped.
        /// </summary>
        public string ToCharLiteral(String s)
        {
            String res = s;
            if (res.StartsWith("\""))
            {
                res = res.Substring(1, ((res.Length - 1) - 1));
            }
            res = "'" + res + "'";
            return res;
        }

        /// <summary>
        /// Reads one quoted piece and returns its content without quotes, escaping '"' and doubling
        /// backslashes; a doubled quote becomes backslash-quote, so 'it''s' gives it\'s. Not at a
        /// quote, the single character is returned; null at the end.
        /// </summary>
        private string GetChar()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            char c = (char)0;
            SkipBlanks();
            c = ReadChar();
            if (c == '\'')
            {
                c = ReadChar();
                while (true)
                {
                    // A piece also ends at a line break or the end of the text; the line break is
                    // put back for the next reader.
                    while (c != '\'' && (!AtEnd()) && (!IsNewline(c)))
                    {
                        if (c == '"')
                        {
                            buf.Append('\\').Append('"');
                        }
                        else
                        {
                            buf.Append(c);
                            if (c == '\\')
                            {
                                buf.Append('\\');
                            }
                        }
                        c = ReadChar();
                    }
                    if (c != '\'')
                    {
                        Unread();
                        break;
                    }
                    c = ReadChar();
                    if (c != '\'')
                    {
                        if (!AtEnd())
                        {
                            Unread();
                        }
                        break;
                    }
                    buf.Append("\\");
                    buf.Append(c);
                    c = ReadChar();
                }
                return buf.ToString();
            }
            else if (c == '\0')
            {
                return null;
            }
            else
            {
                return (new String(c, 1));
            }

        }

        /// <summary>
        /// Returns brace and (* *) comments whole with their delimiters, counting the line breaks
        /// inside them; names with dots; quoted strings through ReadQuotedString; a single other
        /// character; null at the end.
        /// </summary>
        public string ReadToken()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();
            if (c == '{')
            {
                c = ReadChar();
                while (c != '}' && c != '\0')
                {
                    if (c == '\n')
                    {
                        LineNumber++;
                    }
                    c = ReadChar();
                }
                if (c != '}' && c != '\0')
                {
                    Unread();
                }
                return Source.Substring(start, (position - start)).Trim();
            }
            else if (c == '(')
            {
                char c2 = ReadChar();
                if (c2 == '*')
                {
                    while (true)
                    {
                        if (c2 == '\n')
                        {
                            LineNumber++;
                        }
                        c2 = ReadChar();
                        if (AtEnd())
                        {
                            break;
                        }
                        if (c2 == '*')
                        {

                            c2 = ReadChar();
                            if (c2 == ')')
                            {
                                break;
                            }
                            else
                            {
                                // The character after a lone '*' is put back and c2 is reset, so a
                                // line break there is counted once, when it is read again.
                                Unread();
                                c2 = '*';
                            }
                        }
                    }
                    return Source.Substring(start, (position - start)).Trim();
                }
                Unread();
                return "(";
            }
            else if (IsIdentStart(c) || c == '_')
            {
                System.Text.StringBuilder sbuf = new System.Text.StringBuilder();

                // sbuf holds the name without dots only to spot end followed by a dot, which stops
                // the name so "end." gives "end". A dot continues the name only when a letter
                // follows it, or '&' then a name, which keeps "a.&b" in one token.
                while (IsIdentStart(c) || IsDigit(c) || c == '_' || c == '.')
                {
                    if (c != ' ' && c != '.')
                    {
                        sbuf.Append(c);
                    }
                    if (c == '.')
                    {

                        if (sbuf.ToString().Equals("end"))
                        {
                            break;
                        }

                        SkipBlanks();
                        char c1 = Peek();
                        if ((!IsIdentStart(c1)))
                        {
                            if (c1 == '&')
                            {
                                ReadChar();
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    c = ReadChar();
                }
                if (!IsBlank(c) && (c != '\0'))
                {
                    Unread();
                }
                return Source.Substring(start, (position - start)).Trim();
            }

            else if (c == '\'')
            {
                Unread();
                return ReadQuotedString();
            }
            else if (c == '#')
            {
                Unread();
                return ReadQuotedString();
            }
            else if (c == '\0')
            {
                return null;
            }
            else
            {
                return (new String(c, 1));
            }
        }

        /// <summary>
        /// Reads like ReadToken but without the end or '&amp;' handling, and counts a newline
        /// returned as a single character in LineNumber; ResolveKind uses it to scan an embedded
        /// block up to its end.
        /// </summary>
        public string ReadSymbol()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();
            if (c == '{')
            {
                c = ReadChar();
                while (c != '}' && c != '\0')
                {
                    if (c == '\n')
                    {
                        LineNumber++;
                    }
                    c = ReadChar();
                }
                if (c != '}' && c != '\0')
                {
                    Unread();
                }
                return Source.Substring(start, (position - start)).Trim();
            }
            else if (c == '(')
            {
                char c2 = ReadChar();
                if (c2 == '*')
                {
                    while (true)
                    {
                        if (c2 == '\n')
                        {
                            LineNumber++;
                        }
                        c2 = ReadChar();
                        if (AtEnd())
                        {
                            break;
                        }
                        if (c2 == '*')
                        {
                            c2 = ReadChar();
                            if (c2 == ')')
                            {
                                break;
                            }
                            else
                            {
                                Unread();
                            }
                        }
                    }
                    return Source.Substring(start, (position - start)).Trim();
                }
                Unread();
                return "(";
            }
            else if (IsIdentStart(c) || c == '_')
            {
                for (; IsIdentStart(c) || IsDigit(c) || c == '_' || c == '.'; c = ReadChar())
                {
                    if (c == '.')
                    {
                        char c1 = Peek();
                        if ((!IsIdentStart(c1)))
                        {
                            break;
                        }
                    }
                }
                if (!IsBlank(c) && (c != '\0'))
                {
                    Unread();
                }
                return Source.Substring(start, (position - start)).Trim();
            }
            else if (c == '\'')
            {
                Unread();
                return ReadQuotedString();
            }
            else if (c == '#')
            {
                Unread();
                return ReadQuotedString();
            }
            else if (c == '\0')
            {
                return null;
            }
            else
            {
                if (IsNewline(c))
                {
                    LineNumber++;
                }
                return (new String(c, 1));
            }
        }

        /// <summary>
        /// Drops any leading '@' characters, then reads an ordinary token.
        /// </summary>
        public string ReadVerbatimToken()
        {
            SkipBlanks();
            char c = ReadChar();
            for (; c == '@'; c = ReadChar()) ;
            if (c != '@')
            {
                Unread();
            }
            return ReadToken();
        }

        /// <summary>
        /// Parses a decimal number or a '$' hex word after a '#'; a failed parse gives 0, and
        /// anything else gives 0 without consuming input.
        /// </summary>
        private int GetNumValue()
        {
            SkipBlanks();
            char c1 = Peek();
            int value_Renamed = 0;
            String valuestr = null;
            if (IsDigit(c1))
            {
                valuestr = ReadNumber();
                try
                {
                    value_Renamed = Int32.Parse(valuestr);
                }
                catch (Exception)
                {
                }
                return value_Renamed;
            }
            else if (c1 == '$')
            {
                ReadChar();
                valuestr = ReadHexWord();
                try
                {
                    value_Renamed = Int32.Parse(valuestr, System.Globalization.NumberStyles.HexNumber);
                }
                catch (Exception)
                {
                }
                return value_Renamed;
            }
            return value_Renamed;
        }

        /// <summary>
        /// Turns a run of '#' codes into escaped text: 10 gives \n, 13 gives \r, 0 gives \0, 1 to 9
        /// give \0 followed by the digit (7 gives \07), 34 and 39 put a backslash before the
        /// character, and other codes append the character itself.
        /// </summary>
        private string ToChar()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            char c = ReadChar();
            char c1 = (char)0;
            int value_Renamed = 0;
            while (c == '#')
            {
                value_Renamed = GetNumValue();
                c1 = (char)value_Renamed;
                if (value_Renamed == 10)
                {
                    buf.Append('\\').Append('n');
                }
                else if (value_Renamed == 13)
                {
                    buf.Append('\\').Append('r');
                }
                else if (value_Renamed < 10 && value_Renamed > 0)
                {
                    buf.Append('\\').Append('0').Append(value_Renamed);
                }
                else if (value_Renamed == 34 || value_Renamed == 39)
                {
                    buf.Append('\\').Append(c1);
                }
                else if (value_Renamed == 0)
                {
                    buf.Append('\\').Append(0);
                }
                else
                {
                    buf.Append(c1);
                }
                // The first character that is not '#' is put back so the caller can read it.
                c = ReadChar();
                if (c != '#')
                {
                    Unread();
                    break;
                }
            }
            return buf.ToString();
        }

        /// <summary>
        /// Unlike ReadLine, the line break is included in the returned text, and a null is never
        /// returned.
        /// </summary>
        public string ReadToEndOfLine()
        {
            int start = position;
            char c = ReadChar();
            while ((!IsNewline(c)) && (!AtEnd()))
            {
                c = ReadChar();
            }
            return Source.Substring(start, (position - start));
        }

        /// <summary>
        /// A path in double quotes is returned with its quotes up to the closing one or a line
        /// break. Otherwise letters, digits, dots and slashes are read; the first other character
        /// is consumed but left out of the text, unless the end of the text was reached.
        /// </summary>
        public string ReadPath()
        {
            int start = 0;
            char c = (char)0;
            SkipBlanks();
            start = position;
            c = ReadChar();
            if (c == '"')
            {
                c = ReadChar();
                while ((c != '"') && !AtEnd() && !IsNewline(c))
                {
                    c = ReadChar();
                }
                return Source.Substring(start, (position - start)).Trim();
            }
            while (IsIdentStart(c) || IsDigit(c) || (c == '.') || (c == '\\' || c == '/'))
            {
                c = ReadChar();
            }
            if (AtEnd())
            {
                return Source.Substring(start, (position - start));
            }
            else
            {
                return Source.Substring(start, ((position - 1) - start));
            }
        }
        public int GetZero()
        {
            return 0;
        }
}
