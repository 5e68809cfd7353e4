/*
 * Turns source text into a stream of classified tokens for the Parser2 tables. ReadTokenKind reads
 * one raw token and stores its text, kind and read-only flag in the shared strbuf; ResolveKind
 * then reclassifies word kinds from the previous kind, the next non-blank character and keyword
 * lookups. GetSource runs both in that order and wraps the result in an ArgumentSlot with the
 * current line and position. State carries from call to call: the last resolved kind, the last
 * non-comment kind, whether the first real token has been seen, and a flag taken from that first
 * token that changes which keyword table later words are looked up in.
 */
using System;
using System.Text;

  public class OperandParser : TextScanner, ISourceProvider
  {
    /// <summary>
    /// ResolveKind returns this in place of the directive kind TableValueBD when the word follows a
    /// NonterminalCount token.
    /// </summary>
    public const int DefaultLimit = 800;
    /// <summary>
    /// Kind resolved for the previous token, comment kinds included; ResolveKind branches on it to
    /// reclassify the current word.
    /// </summary>
    private int prevmtype;
    /// <summary>
    /// Last kind other than TableValueRF, so comments between tokens do not hide it; a '[' read
    /// after a token of kind 59 is taken as a bracketed block.
    /// </summary>
    private int prevtoken;
    /// <summary>
    /// One TypeDetails is reused for every token: ReadTokenKind fills it and GetSource hands it to
    /// each ArgumentSlot. GetSource clears only Name, so Kind and IsReadOnly keep earlier values
    /// until a branch sets them.
    /// </summary>
    private TypeDetails strbuf = null;
    private ArgumentSlot tnode = null;
    /// <summary>
    /// True until the first token whose kind is not TableValueRF; while it is set, an identifier is
    /// looked up as a unit keyword.
    /// </summary>
    private bool first_token = true;
    /// <summary>
    /// Set from the unit kind of the first identifier; when true, ReadTokenKind looks words up with
    /// GetKeywordOrDirective instead of GetKeywordKind.
    /// </summary>
    private bool is_hex_const = false;

    public OperandParser()
    {
      this.strbuf = new TypeDetails();
    }

    public OperandParser(string value_Renamed)
    {
      this.strbuf = new TypeDetails();
      this.SetSource(value_Renamed);
    }

    public ArgumentSlot GetSource()
    {
      // Name is cleared first, so operators that never set it, such as '<=' or ':=', come back
      // with null text and not the previous token's.
      this.strbuf.Name = null;
      int ttoken = this.ReadTokenKind();
      // When the previous kind is NonterminalCount and the raw kind is ErrorRecoveryValue, the
      // token is returned unresolved but prevmtype is recorded as TableValueJF, so the next word
      // is resolved as if it followed an identifier.
      if (this.prevmtype == Parser2.NonterminalCount && ttoken == Parser2.ErrorRecoveryValue)
      {
        this.prevmtype = Parser2.TableValueJF;
      }
      else
      {
        ttoken = this.ResolveKind(ttoken);
        this.prevmtype = ttoken;
      }
      // Comment tokens update neither prevtoken nor first_token, so a leading comment does not
      // count as the first token.
      if (ttoken != Parser2.TableValueRF)
        this.prevtoken = ttoken;
      this.tnode = new ArgumentSlot(ttoken, this.strbuf, this.LineNumber, this.position);
      if (ttoken != Parser2.TableValueRF && this.first_token)
        this.first_token = false;
      return this.tnode;
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins, so reordering them changes results.
    /// Comments pass through, the first identifier may become a unit kind, and kinds below 256 stay
    /// unchanged; only then do the context rules apply, using prevmtype and the next non-blank
    /// character from Peek, which does not move the cursor.
    /// </summary>
    public int ResolveKind(int ttoken)
    {
      if (ttoken == Parser2.TableValueRF)
        return ttoken;
      if (this.first_token && ttoken == Parser2.TableValueJF)
      {
        // The unit lookup happens once: first_token is cleared here even when the lookup gives 0
        // and the word stays an identifier.
        int unitKind = Keywords.GetUnitKind(this.strbuf.Name);
        this.is_hex_const = unitKind == Parser2.TableValueDE;
        this.first_token = false;
        if (unitKind != 0)
          return unitKind;
      }
      if (ttoken < 256)
        return ttoken;
      // A word right after a '.' token (TableValueLF) is treated as an identifier, even when it is
      // a keyword.
      if (this.prevmtype == Parser2.TableValueLF)
        return Parser2.TableValueJF;
      char ch = this.Peek();
      // A kind above 256 that Keywords.IsKeyword rejects becomes an identifier when a ':' follows
      // it.
      if (ch == ':' && ttoken > 256 && !Keywords.IsKeyword(ttoken))
        return Parser2.TableValueJF;
      // For a literal followed by '.', PeekAhead(2) gives the first non-blank character after the
      // dot; if it can start an identifier the token is reclassified as TableValueJF. Either way
      // the later rules are skipped.
      if (ch == '.' && ttoken == Parser2.TableValueOF)
      {
        ch = this.PeekAhead(2);
        if (this.IsIdentStart(ch))
          ttoken = Parser2.TableValueJF;
        return ttoken;
      }
      if (ttoken == Parser2.TableValueNB && ch == '(')
        return Parser2.TableValueSF;
      // TableValueAC is kept only when an identifier follows it; otherwise the word is an
      // identifier itself.
      if (ttoken == Parser2.TableValueAC)
      {
        if (this.IsIdentStart(ch))
          return Parser2.TableValueAC;
        return Parser2.TableValueJF;
      }
      // After a NonterminalCount token an identifier is checked against the directive table:
      // TableValueBD maps to DefaultLimit, any other non-zero kind is returned, and a zero lookup
      // returns the kind unchanged without trying the later rules.
      if (this.prevmtype == Parser2.NonterminalCount)
      {
        if (ttoken == Parser2.TableValueJF)
        {
          int _ttoken;
          if ((_ttoken = Keywords.GetDirectiveKind(this.strbuf.Name)) == Parser2.TableValueBD)
            return DefaultLimit;
          if (_ttoken != 0)
            return _ttoken;
        }
        return ttoken;
      }
      // After TableValueGC only the directive TableValueRD is recognised; every other kind passes
      // through unchanged.
      if (this.prevmtype == Parser2.TableValueGC)
      {
        if (ttoken == Parser2.TableValueJF)
        {
          int _ttoken;
          if ((_ttoken = Keywords.GetDirectiveKind(this.strbuf.Name)) == Parser2.TableValueRD)
            return _ttoken;
        }
        return ttoken;
      }
      // TableValueAD is kept when a letter, underscore or digit follows it; otherwise it becomes
      // an identifier.
      if (ttoken == Parser2.TableValueAD)
      {
        if (this.IsIdentStart(ch) || this.IsDigit(ch))
          return ttoken;
        return Parser2.TableValueJF;
      }
      // ReadSymbol steps over the source a symbol at a time until the word end, so an end inside a
      // comment does not stop it. Name becomes "asm " plus the raw text from just after this token
      // through that end; if none is found, the input is consumed to its end and Name is only "asm
      // ".
      if (ttoken == Parser2.ErrorToken)
      {
        StringBuilder stringBuilder1 = new StringBuilder();
        stringBuilder1.Append("asm ");
        int pos = this.position;
        string str1 = this.ReadSymbol();
        while (str1 != null && !str1.Equals("end"))
          str1 = this.ReadSymbol();
        if (str1 != null && str1.Equals("end"))
        {
          stringBuilder1.Append(this.TextFrom(pos));
        }
        this.strbuf.Name = stringBuilder1.ToString();
        return Parser2.ErrorToken;
      }
      return ttoken;
    }

    /// <summary>
    /// Returns 0 at end of input, a Parser2 kind for words, numbers, literals, comments and
    /// two-character operators, and otherwise the character's own code. Newlines, '@' and some
    /// '&amp;' and ';' cases are skipped by calling itself again, so the token returned may start
    /// several characters later.
    /// </summary>
    public int ReadTokenKind()
    {
      this.SkipBlanks();
      if (this.AtEnd())
        return 0;
      char ch = this.ReadChar();
      if (this.IsIdentStart(ch))
      {
        this.Unread();
        try
        {
          // An exception from ReadToken is swallowed and leaves Name as it was before.
          this.strbuf.Name = this.ReadToken();
        }
        catch (Exception)
        {
        }
        // An '&' can only appear here from a dotted name such as a.&b, which ReadToken accepts; it
        // is removed to give a.b, and the word is forced to an identifier without a keyword
        // lookup.
        if (this.strbuf.Name.IndexOf("&") != -1)
        {
          this.strbuf.Name = this.strbuf.Name.Replace("&", "");
          return Parser2.TableValueJF;
        }
        return this.is_hex_const ? Keywords.GetKeywordOrDirective(this.strbuf.Name) : Keywords.GetKeywordKind(this.strbuf.Name);
      }
      if (this.IsDigit(ch))
      {
        this.Unread();
        this.strbuf.Name = this.ReadNumber();
        // An exponent right after the dot gets a zero inserted: "1.e5" has ".e" at index 1, so
        // str1 is "1." and the name becomes "1.0e5".
        int num1 = this.strbuf.Name.ToLower().IndexOf(".e");
        if (num1 != -1)
        {
          string str1 = this.strbuf.Name.Substring(0, num1 + 1);
          string str2 = str1 + "0" + this.strbuf.Name.Substring(num1 + 1);
          this.strbuf.Name = str2;
        }
        this.strbuf.Name = this.SubString(this.strbuf.Name);
        string detail = this.strbuf.Name;
        double num2 = 0.0;
        // A failed parse leaves num2 at 0; the value is used only to pick the kind.
        try
        {
          num2 = double.Parse(detail);
        }
        catch (Exception)
        {
        }
        if (this.strbuf.Name.IndexOf(".") != -1)
          this.strbuf.Kind = TypeKind.N;
        else if (!(num2 > double.MaxValue))
          this.strbuf.Kind = TypeKind.I;
        this.strbuf.IsReadOnly = true;
        // A number written as "5. " reaches here as "5." (the blank after it is consumed) and is
        // stored as "5.0".
        if (this.strbuf.Name.EndsWith("."))
          this.strbuf.Name += "0";
        return Parser2.TableValueNF;
      }
      if (ch == '.')
      {
        // A digit after '.' makes a number such as ".5", read from the dot after stepping back
        // twice; ".." gives TableValueFF; a lone '.' gives TableValueLF with Name ".".
        char c1 = this.ReadChar();
        if (this.IsDigit(c1))
        {
          this.Unread();
          this.Unread();
          this.strbuf.Name = this.ReadNumber();
          this.strbuf.Kind = TypeKind.N;
          this.strbuf.IsReadOnly = true;
          return Parser2.TableValueNF;
        }
        if (c1 == '.')
          return Parser2.TableValueFF;
        this.Unread();
        this.strbuf.Name = ".";
        return Parser2.TableValueLF;
      }
      if (ch == '$')
      {
        char c1 = this.ReadChar();
        // "$1F" becomes Name "0x1F" with kind I; a '$' without a hex digit falls through and is
        // returned as the plain character.
        if (this.IsHexDigit(c1))
        {
          this.Unread();
          this.strbuf.Name = "0x" + this.ReadHexWord();
          this.strbuf.Kind = TypeKind.I;
          this.strbuf.IsReadOnly = true;
          return Parser2.TableValueNF;
        }
        this.Unread();
      }
      else
      {
        if (ch == '/')
        {
          char c1 = this.ReadChar();
          // A line comment keeps its text through the line break, and LineNumber is advanced for
          // it.
          if (c1 == '/')
          {
            string str = this.ReadToEndOfLine();
            this.strbuf.Name = str;
            ++this.LineNumber;
            return Parser2.TableValueRF;
          }
          this.Unread();
          return 47;
        }
        if (ch == '\'')
        {
          this.Unread();
          string str = this.ReadToken();
          this.strbuf.Name = str;
          // ReadToken returns the quoted text in double quotes; with ForceString it is always kind
          // Q, otherwise 'a' becomes 'a' with kind E through IsCharLiteral and ToCharLiteral,
          // while 'ab' stays Q.
          if (ConfigLoader.ForceString)
            this.strbuf.Kind = TypeKind.Q;
          else if (this.IsCharLiteral(this.strbuf.Name))
          {
            this.strbuf.Name = this.ToCharLiteral(this.strbuf.Name);
            this.strbuf.Kind = TypeKind.E;
          }
          else
            this.strbuf.Kind = TypeKind.Q;
          this.strbuf.IsReadOnly = true;
          return Parser2.TableValueOF;
        }
        if (ch == '{')
        {
          this.Unread();
          string str = this.ReadToken();
          this.strbuf.Name = str;
          return Parser2.TableValueRF;
        }
        // A '(' not followed by '*' falls through and is returned as a plain character.
        if (ch == '(')
        {
          char c1 = this.Peek();
          if (c1 == '*')
          {
            this.Unread();
            string str = this.ReadToken();
            this.strbuf.Name = str;
            return Parser2.TableValueRF;
          }
        }
        else if (ch != '?')
        {
          // '#' starts a character-code literal decoded by ReadQuotedString; unlike quoted text it
          // ignores ForceString. A '?' skips this whole chain and is returned as a plain
          // character.
          if (ch == '#')
          {
            this.Unread();
            this.strbuf.Name = this.ReadToken();
            if (this.IsCharLiteral(this.strbuf.Name))
            {
              this.strbuf.Name = this.ToCharLiteral(this.strbuf.Name);
              this.strbuf.Kind = TypeKind.E;
            }
            else
              this.strbuf.Kind = TypeKind.Q;
            this.strbuf.IsReadOnly = true;
            return Parser2.TableValueOF;
          }
          // '@' is dropped and the following token is read in its place.
          if (ch == '@')
            return this.ReadTokenKind();
          if (ch == '[')
          {
            // After a token of kind 59 a '[' block is read whole, through its ']', as comment
            // text.
            if (this.prevtoken == 59)
            {
              this.Unread();
              this.strbuf.Name = this.ReadBracketed();
              return Parser2.TableValueRF;
            }
            return 91;
          }
          // '<>' and '><' both give TableValueIF, '<=' and '=<' give TableValueHF, and '>=' and
          // '=>' give TableValueGF; Name is left null for all of them.
          if (ch == '<')
          {
            char c1 = ch;
            char c2 = this.ReadChar();
            if (c2 == '>')
              return Parser2.TableValueIF;
            if (c2 == '=')
              return Parser2.TableValueHF;
            this.Unread();
            return c1;
          }
          if (ch == '>')
          {
            char c1 = ch;
            char c2 = this.ReadChar();
            if (c2 == '=')
              return Parser2.TableValueGF;
            if (c2 == '<')
              return Parser2.TableValueIF;
            this.Unread();
            return c1;
          }
          // The character after '&' is only peeked. A blank or newline, or anything other than a
          // digit or letter, returns 38; a digit drops the '&' and reads the number; a letter
          // reads an identifier with any '&' stripped.
          if (ch == '&')
          {
            char c1 = this.ReadChar();
            this.Unread();
            if (this.IsBlank(c1) || this.IsNewline(c1))
              return 38;
            if (this.IsDigit(c1))
              return this.ReadTokenKind();
            if (this.IsIdentStart(c1))
            {
              this.strbuf.Name = this.ReadToken();
              if (this.strbuf.Name.IndexOf("&") != -1)
              {
                this.strbuf.Name = this.strbuf.Name.Replace("&", "");
              }
              return Parser2.TableValueJF;
            }
            return 38;
          }
          if (ch == '=')
          {
            char c1 = ch;
            char c2 = this.ReadChar();
            if (c2 == '>')
              return Parser2.TableValueGF;
            if (c2 == '<')
              return Parser2.TableValueHF;
            this.Unread();
            return c1;
          }
          // ':=' gives TableValueEF; a lone ':' falls through as a plain character.
          if (ch == ':')
          {
            char c1 = this.ReadChar();
            if (c1 == '=')
              return Parser2.TableValueEF;
            this.Unread();
          }
          else if (ch == ';')
          {
            // When prevmtype equals 59, the ';' is dropped and the next token is read in its
            // place.
            if (this.prevmtype == 59)
              return this.ReadTokenKind();
          }
          else
          {
            // Each newline character advances LineNumber before the next token is read.
            if (this.IsNewline(ch))
            {
              ++this.LineNumber;
              return this.ReadTokenKind();
            }
            // '^' followed by a name AppPaths recognises as a control character becomes a
            // character literal of kind E; otherwise '^' is a plain character.
            if (ch == '^')
            {
              string s = this.PeekText();
              if (AppPaths.IsControlCharName(s))
              {
                s = this.ReadToken();
                this.strbuf.Name = AppPaths.ControlCharLiteral(s);
                this.strbuf.Kind = TypeKind.E;
                return Parser2.TableValueOF;
              }
            }
          }
        }
      }
      // Every remaining character is its own token: Name holds the character and the kind is its
      // code.
      this.strbuf.Name = ch.ToString();
      return ch;
    }

    /// <summary>
    /// Removes a trailing character that AppPaths counts as a number-type marker, appending F for
    /// '!' and D for '@' or '#', so "1.5!" becomes "1.5F"; other markers are just removed.
    /// </summary>
    private string SubString(string value_Renamed)
    {
      char c = value_Renamed[value_Renamed.Length - 1];
      if (AppPaths.IsNumberTypeMarker(c))
      {
        value_Renamed = value_Renamed.Substring(0, value_Renamed.Length - 1);
        if (c == '!')
          value_Renamed += "F";
        if (c == '@')
          value_Renamed += "D";
        if (c == '#')
          value_Renamed += "D";
      }
      return value_Renamed;
    }
  }
