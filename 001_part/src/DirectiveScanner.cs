/*
 * Wraps a TokenBuffer and hands token types to the Preprocessor, retyping tokens by context and
 * consuming brace comments on the way. ProcessToken reads the next ArgumentSlot, copies its
 * descriptor into the session's currentToken and, while directives are enabled, turns identifiers
 * into visibility, specifier or directive kinds according to the Preprocessor's flags. Brace
 * comments either start an include file through the Preprocessor, pass resource and conditional
 * directives to the UnitConverter (conditionals rewritten through the conv table), or are appended
 * as text, after which reading goes on. The other methods look around the buffer position,
 * skipping comment tokens, or insert and remove tokens so the parser sees ';' or markers.
 * AttachUnit must run before any read, because reads use both the session and the unit context.
 */
using System;
using System.IO;

/// <summary>
/// Reads tokens from a token buffer and handles comments and compiler directives.
/// </summary>
public class DirectiveScanner : IArgument
{
    const int NO_LOOKAHEAD = 1000;
    /// <summary>
    /// Unit context taken from the session in AttachUnit; it receives unknown text, comment lines
    /// and directives, and reports the phase that gates the '&lt;' and phase-2 directive handling.
    /// </summary>
    private UnitConverter FileManager;
    private String FFileName;
    private Preprocessor FOptions;
    private TokenBuffer FTokens = null;
    /// <summary>
    /// Token most recently returned by FTokens.Next(); it is null until the first read, which is
    /// why GetKind, GetCurrentColumn and GetStart return 0 then.
    /// </summary>
    private ArgumentSlot FCurrent = null;
    /// <summary>
    /// Session whose currentToken mirrors each token read; it is set only by AttachUnit.
    /// </summary>
    private ParseSession FSession = null;

    /// <summary>
    /// Leaves FTokens and FOptions null, so reading or inserting through a scanner built this way
    /// throws NullReferenceException until they are set.
    /// </summary>
    public DirectiveScanner()
    {
    }

    /// <summary> 
    /// Constructor. 
    /// </summary> 
    /// <param name="pa">token buffer</param> 
    /// <param name="options">owning preprocessor</param> 
    public DirectiveScanner(TokenBuffer pa, Preprocessor options)
    {
        FOptions = options;
        FTokens = pa;
        // Rewinds so that the first GetNext starts reading at the beginning of the buffer.
        FTokens.Rewind();

    }


    /// <summary>
    /// Inserts a ";" token of the given type before the current position.
    /// </summary>
    /// <returns>false if the buffer is not valid</returns>
    public Boolean InsertToken(int iTyp)
    {
        if (!FTokens.IsSuccess) return false;

        int k = FTokens.GetPosition();
        // GetPosition indexes the next token, so k-1 places the new token ahead of the token just
        // read, unlike InsertSemicolonToken, which inserts at the position itself.
        k--;
        TypeDetails c = new TypeDetails();
        c.Name = ";";
        // The new slot gets the given type, the text ';' and the current token's GetKind() value.
        ArgumentSlot ps = new ArgumentSlot(iTyp, c, this.GetKind(), 0);
        FTokens.Insert(k, ps);
        return true;
    }

    /// <summary> 
    /// Inserts a "(* NOBODY *)" token before the current position. 
    /// </summary> 
    public void InsertNobodyMarker()
    {
        if (!FTokens.IsSuccess) return;

        int k = FTokens.GetPosition();
        TypeDetails c = new TypeDetails();
        c.Name = "(* NOBODY *)";
        // Typed TableValueVF and, like InsertToken, placed at k-1, ahead of the token just read.
        ArgumentSlot xa = new ArgumentSlot(Parser2.TableValueVF, c, this.GetKind(), 0);
        FTokens.Insert(k - 1, xa);


    }

    /// <summary>
    /// Inserts a ";" token of the given type at the current position.
    /// </summary>
    /// <returns>false if the buffer is not valid</returns>
    public Boolean InsertSemicolonToken(int iTyp)
    {
        if (!FTokens.IsSuccess) return false;

        int k = FTokens.GetPosition();
        TypeDetails c = new TypeDetails();
        c.Name = ";";
        ArgumentSlot ps = new ArgumentSlot(iTyp, c, this.GetKind(), 0);
        // Inserted at the position itself, after the token just read, so it is the next token that
        // the buffer hands out.
        FTokens.Insert(k, ps);
        return true;
    }

    /// <summary>
    /// Inserts a token of the given type unless the current token already has it.
    /// </summary>
    /// <returns>true if a token was inserted</returns>
    public Boolean EnsureToken(int tokenTyp)
    {
        if (!FTokens.IsSuccess) return false;

        FTokens.GetPosition();
        // GetStart is the type of the token just read; with tokenTyp ';' and a current ';',
        // nothing is inserted and false is returned.
        int k = this.GetStart();
        if (k == tokenTyp)
        {
            return false;

        }

        // InsertToken places the token ahead of the current one.
        InsertToken(tokenTyp);
        return true;

    }

    private Boolean IsVisibilityToken(int typ)
    {
        return Keywords.IsVisibilityKind(typ);
    }

    /// <summary>
    /// Membership test against a fixed set of directive kinds; a kind can belong to several of
    /// these sets, e.g. TableValueED is also in CheckNeedTrailingConst's set.
    /// </summary>
    private Boolean CheckNeedTrailingVar(int typ)
    {
        if (typ == Parser2.TableValueED ||
        typ == Parser2.TableValueNE ||
        typ == Parser2.TableValueKD ||
        typ == Parser2.TableValueAF ||
        typ == Parser2.TableValueMD ||
        typ == Parser2.TableValueND ||
        typ == Parser2.TableValueOD ||
        typ == Parser2.TableValueQD ||
        typ == Parser2.TableValueVD ||
        typ == Parser2.TableValueCE ||
        typ == Parser2.TableValueBE ||
        typ == Parser2.TableValueEE ||
        typ == Parser2.TableValueOE ||
        typ == Parser2.TableValueRE ||
        typ == Parser2.TableValueUE ||
        typ == Parser2.TableValueBD ||
        typ == Parser2.TableValueQE ||
        typ == Parser2.TableValueTE ||
        typ == Parser2.TableValueJD ||
        typ == Parser2.TableValueNB
        )
            return true;
        else
            return false;
    }

    private Boolean CheckNeedTrailingSemicolon(int typ)
    {
        if (typ == Parser2.TableValueID ||
         typ == Parser2.TableValueFE ||
         typ == Parser2.TableValueRB

        )
            return true;
        else
            return false;
    }

    private Boolean CheckNeedTrailingConst(int typ)
    {
        if (typ == Parser2.TableValueED ||
        typ == Parser2.TableValueEE ||
        typ == Parser2.TableValueRE ||
        typ == Parser2.TableValueUE ||
        typ == Parser2.TableValueID ||
        typ == Parser2.TableValueBE ||
        typ == Parser2.TableValueCD
        )
            return true;
        else
            return false;
    }

    private Boolean CheckPropertyModifier(String pa)
    {
        // Compared after lowercasing and trimming, so ' Read ' counts as a modifier.
        String a = pa.ToLower().Trim();
        if (
            a.Equals("index") ||
            a.Equals("read") ||
            a.Equals("readonly") ||
            a.Equals("write") ||
            a.Equals("writeonly") ||
            a.Equals("local") ||
            a.Equals("stored") ||
            a.Equals("default") ||
            a.Equals("nodefault") ||
            a.Equals("implements") ||
            a.Equals("dispid")
            )
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// Maps the same words as CheckPropertyModifier; any other word falls back to TableValueJF, the
    /// same kind as 'index'. It agrees with Keywords.GetSpecifierKind except for 'index', which
    /// maps to TableValueTD there.
    /// </summary>
    private int DeterminePropertyModifier(String pa)
    {
        String a = pa.ToLower().Trim();
        if (a.Equals("index"))
        {
            return Parser2.TableValueJF;
        }

        if (a.Equals("read"))
        {
            return Parser2.TableValueKE;
        }

        if (a.Equals("readonly"))
        {
            return Parser2.TableValueLE;
        }

        if (a.Equals("write"))
        {
            return Parser2.TableValueCF;
        }

        if (a.Equals("writeonly"))
        {
            return Parser2.TableValueDF;
        }

        if (a.Equals("local"))
        {
            return Parser2.TableValueUD;
        }

        if (a.Equals("stored"))
        {
            return Parser2.TableValueWE;
        }

        if (a.Equals("default"))
        {
            return Parser2.TableValueGD;
        }

        if (a.Equals("nodefault"))
        {
            return Parser2.TableValueYD;
        }

        if (a.Equals("implements"))
        {
            return Parser2.TableValueSD;
        }

        if (a.Equals("dispid"))
        {
            return Parser2.TableValueJD;
        }
        return Parser2.TableValueJF;
    }
    /// <summary> 
    /// Attaches the parse session and registers this scanner with its unit. 
    /// </summary> 
    public void AttachUnit(ParseSession session)
    {
        // FSession and FileManager stay null until this runs, so GetNext and ProcessToken need it
        // first.
        this.FSession = session;

        FileManager = session.context;
        // Registers this scanner as the unit's Parser; Preprocessor.PushScanner and PopScanner
        // overwrite it when include files become active or finish.
        FileManager.Parser = this;


    }

    /// <summary> 
    /// Current file name. 
    /// </summary> 
    public String FileName
    {
        set
        {
            FFileName = value;
        }
        get
        {
            return FFileName;
        }
    }

    /// <summary> 
    /// Builds a text from the file name, the line and the column of the current token. 
    /// </summary> 
    public String ToText()
    {
        // For file 'src/a.pas', Offset 12 and Length 5 this gives 'a.pas__12__5'.
        return System.IO.Path.GetFileName(FileName) + "__" + GetKind() + "__" + GetCurrentColumn();
    }

    /// <summary> 
    /// Clears the old token text and reads in the next token. 
    /// </summary> 
    /// <returns>token type of next token</returns> 
    public int GetNext()
    {
        // ProcessToken sets Name again from the token it reads; comment tokens recurse until a
        // non-comment token refills it.
        FSession.currentToken.Name = null;

        int nextTyp = ProcessToken();
        return nextTyp;
    }


    /// <summary> 
    ///  Read in the next token and analyse the token kind. 
    ///  <list> 
    ///  <item>Determines visibility words, specifiers and directives.</item> 
    ///  <item>Handles compiler directives: $i, $include start an include file, 
    ///   $r, $resource store the resource file name.</item> 
    ///  <item>Passes comments on.</item> 
    ///  </list> 
    /// </summary> 
    /// <returns>new token type</returns> 
    public int ProcessToken()
    {
        // Next() advances the buffer; the token stays in FCurrent for the lookahead, insert and
        // position helpers.
        FCurrent = FTokens.Next();

        FSession.currentToken.Name = FCurrent.Descriptor.Name;
        FSession.currentToken.Kind = FCurrent.Descriptor.Kind;
        FSession.currentToken.IsReadOnly = FCurrent.Descriptor.IsReadOnly;


        String s = null;
        // Kind remapping only happens while directives are enabled and the buffer read succeeded;
        // otherwise raw kinds go straight to the error, '<' and comment checks below.
        if (FOptions.DirectivesEnabled && FTokens.IsSuccess)
        {
            // Visibility words become the identifier kind TableValueJF unless the preprocessor is
            // skipping, in which case they keep their visibility kind.
            if (Keywords.IsVisibilityKind(FCurrent.Position))
            {
                if (!FOptions.IsSkipping)
                    FCurrent.Position = Parser2.TableValueJF;
                return FCurrent.Position;
            }
            // InitialState, the kind listed for 'at' in Keywords, is demoted to TableValueJF
            // outside the interface section.
            if (FCurrent.Position == Parser2.InitialState)
            {
                if (!FOptions.IsInterfaceSection)
                    FCurrent.Position = Parser2.TableValueJF;
                return FCurrent.Position;
            }
            // With ExpectingSpecifier set, an identifier naming a specifier such as 'read' takes
            // that specifier's kind; unmatched identifiers stay TableValueJF.
            if (FOptions.ExpectingSpecifier && FCurrent.Position == Parser2.TableValueJF)
            { // if the next token is an unknown ID

                int foo = Keywords.GetSpecifierKind(FCurrent.Descriptor.Name);
                if (foo != 0)
                    FCurrent.Position = foo;
                return FCurrent.Position;
            }
            if (FCurrent.Position == Parser2.FinalState || FCurrent.Position == Parser2.ErrorState || FCurrent.Position == Parser2.ErrorRecoveryValue || FCurrent.Position == Parser2.TableValueCC || FCurrent.Position == Parser2.TableValueGB || Keywords.IsVisibilityKind(FCurrent.Position))
            {
                // These kinds end any pending directive expectation; the kind itself is returned
                // unchanged.
                FOptions.ExpectingDirective = false;
                return FCurrent.Position;
            }
            if (FCurrent.Position == 800)
            {
                FCurrent.Position = Parser2.TableValueBD;
                return FCurrent.Position;
            }
            // Same lookup against the directive table, used while ExpectingDirective is set;
            // 'virtual' becomes TableValueAF.
            if (FOptions.ExpectingDirective && FCurrent.Position == Parser2.TableValueJF)
            { // if the next token is an unknown ID

                int foo = Keywords.GetDirectiveKind(FCurrent.Descriptor.Name);
                if (foo != 0)
                    FCurrent.Position = foo;
                return FCurrent.Position;
            }

        }
        // Error tokens are not swallowed: their text goes to the unit as unknown lines and the
        // kind is still returned.
        if (FCurrent.Position == Parser2.ErrorToken)
        {
            FileManager.AppendUnknownLines(FCurrent.Descriptor.Name);
            return FCurrent.Position;
        }
        // '<' becomes TableValueTF only in phase 0 and when FTokens.Lookahead() returns true;
        // otherwise it stays a plain '<'.
        if (FCurrent.Position == '<')
        {
            if (
                FileManager.GetPhase() == 0
                && FTokens.Lookahead())
            {
                FCurrent.Position = Parser2.TableValueTF;
            }
            return FCurrent.Position;
        }

        // Comment tokens are never returned; each branch below either hands over to an include
        // file or recurses to the next token, so a run of comments nests that many calls.
        if (FCurrent.Position == Parser2.TableValueRF)
        { // '{' ... '}' 
            s = FCurrent.Descriptor.Name;
            // Text not framed by braces (another comment form) is passed on trimmed as unknown
            // lines.
            if (!s.StartsWith("{") ||
                !s.EndsWith("}"))
            {
                s = s.Trim();
                FileManager.AppendUnknownLines(s);
                return ProcessToken();
            }
            // On success the first token of the included file is returned, read through the
            // scanner the Preprocessor has just pushed; if the file is not found, the comment
            // falls through and, starting with '$', is dropped below.
            if (s.ToLower().StartsWith("{$i ") ||
                s.ToLower().StartsWith("{$include "))
            { // Include Directive 
                if (FOptions.HandleIncludeDirective(s))
                {
                    return FOptions.ReadToken();
                }
            }
            // Resource and conditional directives are only acted on in phase 2; in other phases
            // they reach the generic handling below and are dropped because they start with '$'.
            if (FileManager.GetPhase() == 2)
            {
                if (s.ToLower().StartsWith("{$r ") ||
                s.ToLower().StartsWith("{$resource "))
                { // resource file 
                    FileManager.ProcessDirective(s);
                    return ProcessToken();
                }
                String nextWord = s;
                // Strips the braces: '{$ifdef DEBUG}' gives '$ifdef DEBUG', which
                // TranslateAdmCompDirective writes out as '#if DEBUG'.
                nextWord = s.Substring(1, s.Length - 2);

                if (IsAdmTransalteCompDirective(nextWord))
                {
                    TranslateAdmCompDirective(nextWord);
                    return ProcessToken();
                }
            }
            s = s.Trim();
            // Braces are removed after trimming, so '{ note }' appends ' note ' with inner spaces
            // kept, while '$' text is dropped.
            s = s.Substring(1, s.Length - 2);
            if (!s.StartsWith("$"))
                FileManager.AppendUnknownLines(s);
            return ProcessToken();

        }
        return FCurrent.Position;
    }

    /// <summary>
    /// Replaces an unknown identifier by its specifier kind and steps back one token.
    /// </summary>
    /// <returns>true if the token was replaced</returns>
    public Boolean TryMatchSpecifier()
    {
        if (!FTokens.IsSuccess) return false;

        // Only an identifier-kind token qualifies; on a match it is retyped in place and the
        // buffer steps back one, so the next read returns this same token with its new kind.
        if (FCurrent.Position == Parser2.TableValueJF)
        {
            int foo = Keywords.GetSpecifierKind(FCurrent.Descriptor.Name);
            if (foo != 0)
            {
                FCurrent.Position = foo;
                FTokens.Skip(-1);
                return true;
            }
        }

        return false;
    }

    /// <summary> 
    /// Replaces an identifier following ";" (or a single symbol or "end" and ";") by its directive kind. 
    /// </summary> 
    /// <returns>true if the token was replaced</returns>
    public Boolean TryMatchDirective()
    {

        if (!FTokens.IsSuccess) return false;

        // After a ';', the next non-comment token must be an identifier naming a directive.
        if (FCurrent.Position == ';')
        { // previous token was ";" 

            int k = FTokens.GetPosition();
            ArgumentSlot xa = FTokens.At(k);

            // Comment tokens (TableValueRF) in between are skipped.
            while (xa.Position == Parser2.TableValueRF)
            {
                k++;
                xa = FTokens.At(k);
            }
            if (xa.Position != Parser2.TableValueJF) return false;
            int foo = Keywords.GetDirectiveKind(xa.Descriptor.Name);

            if (foo != 0)
            {
                xa.Position = foo;
                // Removes the token just before the identifier, which is the ';' itself when
                // nothing lies between; '; virtual' leaves only 'virtual', retyped TableValueAF.
                FTokens.RemoveRange(k - 1, 1);
                return true;
            }


        }
        else if (FCurrent.Position < 256 || FCurrent.Position == Parser2.TableValueUF)
        {
            // For a current token below 256 or TableValueUF, the pattern is that token, then ';',
            // then a directive identifier, skipping comments at each step.
            int k = FTokens.GetPosition();
            ArgumentSlot xa = FTokens.At(k);

            while (xa.Position == Parser2.TableValueRF)
            {
                k++;
                xa = FTokens.At(k);
            }
            if (xa.Position == ';')
            {
                k++; xa = FTokens.At(k);
                while (xa.Position == Parser2.TableValueRF)
                {
                    k++;
                    xa = FTokens.At(k);
                }
                if (xa.Position != Parser2.TableValueJF) return false;
                int foo = Keywords.GetDirectiveKind(xa.Descriptor.Name);
                if (foo != 0)
                {
                    xa.Position = foo;
                    // As above, the token right before the identifier is removed, the ';' when the
                    // two are adjacent.
                    FTokens.RemoveRange(k - 1, 1);
                    return true;
                }
            }
        }
        return false;

    }


    /// <summary>
    /// Scans conv in row order and writes the first row whose key prefixes the lowercased text;
    /// because '$elseif ' comes before '$else', '$elseif X' becomes '#elif X' rather than '#else'.
    /// </summary>
    private void TranslateAdmCompDirective(String s)
    {
        // conv holds 20 strings, so Length / 2 gives its 10 rows.
        int foo = conv.Length / 2; // number of entries 

        String lowerS = s.ToLower();
        String from = null;
        String to = null;

        for (int i = 0; i < foo; i++)
        {
            from = conv[i, 0];

            if (lowerS.StartsWith(from))
            {
                to = conv[i, 1];
                // Exact match with no argument, e.g. '$else' becomes '#else'.
                if (lowerS.Equals(from))
                { // exact match (no parameters) 
                    FileManager.AppendCommentLine(to);
                    return;
                }
                else
                {
                    // Targets ending in a space or '!' take the argument directly ('$ifndef FOO'
                    // gives '#if !FOO'); others get ' // ' before it ('$endif FOO' gives '#endif
                    // // FOO').
                    if (!to.EndsWith(" ") &&
                        !to.EndsWith("!"))
                        to += " // ";
                    // The argument is cut from s, not lowerS, so its case survives.
                    to += s.Substring(from.Length).Trim();
                    FileManager.AppendCommentLine(to);
                    return;

                }
            }
        }
    }

    /// <summary>
    /// Uses the same prefix test as TranslateAdmCompDirective, so any text accepted here makes that
    /// method write a comment line.
    /// </summary>
    private static Boolean IsAdmTransalteCompDirective(String s)
    {
        int foo = conv.Length / 2; // number of entries 
        s = s.ToLower();
        String from = null;
        for (int i = 0; i < foo; i++)
        {
            from = conv[i, 0];
            if (s.StartsWith(from))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary> 
    /// Line number of last read token. 
    /// </summary> 
    public int GetKind()
    {
        // Returns the current token's Offset, or 0 before the first read; ToText and inserted
        // tokens use this value.
        if (FCurrent == null)
        {
            return 0;
        }
        return FCurrent.Offset;
    }

    /// <summary> 
    /// Position of last read token in its line. 
    /// </summary> 
    public int GetCurrentColumn()
    {
        // Returns the current token's Length, or 0 before the first read.
        if (FCurrent == null)
        {
            return 0;
        }
        return FCurrent.Length;
    }

    /// <summary> 
    /// Type of next token (lookahead). 
    /// </summary> 
    public int GetDepth()
    {
        // Reads at the buffer position without advancing, skipping comment tokens, so the parser
        // can look one token ahead.
        int k = FTokens.GetPosition();
        ArgumentSlot xa = FTokens.At(k);
        // jump over 
        while (xa.Position == Parser2.TableValueRF)
        {
            k++;
            xa = FTokens.At(k);
        }
        return xa.Position;
    }

    /// <summary> 
    /// Type of token before last read token. 
    /// </summary> 
    public int PeekPreviousKind()
    {
        // GetPosition()-1 is the token just read, so -2 is the one before it; the loop walks back
        // over comment tokens and returns 0 on reaching the buffer start.
        int k = FTokens.GetPosition() - 2;
        if (k < 0) return 0;

        ArgumentSlot xa = FTokens.At(k);
        // jump over 
        while (xa.Position == Parser2.TableValueRF)
        {
            k--;
            if (k < 0) return 0;
            xa = FTokens.At(k);
        }
        return xa.Position;

    }

    /// <summary> 
    /// Type of last read token. 
    /// </summary> 
    public int GetStart()
    {
        if (FCurrent != null)
        {
            return FCurrent.Position;
        }
        return 0;
    }

    /// <summary>
    /// Pairs of directive prefix and '#' replacement, tried top to bottom. Keys with a trailing
    /// space need an argument; keys without one also match longer text, as with '$ifend' and
    /// '$endif'.
    /// </summary>
    private static String[,] conv = new String[10, 2] {
{"$ifend","#endif"},
{"$ifndef ","#if !"},
{"$ifdef ","#if "},
{"$if ","#if "},
{"$elseif ","#elif "},
{"$else","#else"},
{"$endif","#endif"},
{"$define ","#define "},
{"$undef ","#undef "},
{"$ifopt ","#if "}
};



}
