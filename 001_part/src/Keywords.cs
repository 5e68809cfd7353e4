/*
 * Static lookup tables that pair lowercase words with Parser2 kinds; each kind array is read at
 * the same index as its name array. Name lookups lowercase the argument and scan linearly,
 * returning 0 when nothing matches, except GetKeywordKind, which returns the identifier kind
 * TableValueJF. Reverse checks scan the kind arrays for a value. DirectiveScanner relies on these
 * tables to retype identifiers as visibility words, specifiers or directives.
 */
using System;

/// <summary>
/// Keyword, visibility, specifier and directive tables.
/// </summary>
public class Keywords
{
    /// <summary>
    /// Reserved words; GetKeywordKind returns the KeywordKinds entry at the index where a name
    /// matches.
    /// </summary>
    private static String[] KeywordNames = new String[] {
        "absolute", "and", "array", "as", "asm", "at", "begin", "case", "class", "const",
        "constructor", "destructor", "dispinterface", "div", "do", "downto", "else", "end", "except", "exports",
        "false", "file", "finalization", "finally", "for", "function", "goto", "if", "implementation", "in",
        "inherited", "initialization", "inline", "interface", "is", "label", "mod", "nil", "not", "object",
        "of", "on", "or", "out", "packed", "procedure", "program", "property", "raise", "record",
        "repeat", "resourcestring", "set", "shl", "shr", "string", "then", "threadvar", "to", "true",
        "try", "type", "unit", "until", "uses", "var", "while", "with", "xor"
    };

    /// <summary>
    /// Read by index alongside KeywordNames, and scanned as a whole by IsKeyword.
    /// </summary>
    private static int[] KeywordKinds = new int[] {
        Parser2.TableValueAD, Parser2.TerminalCount, Parser2.EndOfInputToken, Parser2.EmptyRuleToken, Parser2.ErrorToken,
        Parser2.InitialState, Parser2.FinalState, Parser2.SymbolCount, Parser2.NonterminalCount, Parser2.ValueSlot,
        Parser2.ReduceRuleCount, Parser2.StateTotal, Parser2.TokenTotal, Parser2.ActionRowCount, Parser2.GotoRowCount,
        Parser2.ReduceBase, Parser2.ShiftBase, Parser2.ErrorState, Parser2.TableValueAB, Parser2.TableValueBB,
        Parser2.TableValueQF, Parser2.TableValueCB, Parser2.TableValueDB, Parser2.TableValueEB, Parser2.TableValueFB,
        Parser2.TableValueGB, Parser2.TableValueHB, Parser2.TableValueIB, Parser2.TableValueJB, Parser2.ErrorRecoveryState,
        Parser2.TableValueLB, Parser2.TableValueMB, Parser2.TableValueNB, Parser2.TableValueOB, Parser2.TableValuePB,
        Parser2.TableValueQB, Parser2.TableValueSB, Parser2.TableValueTB, Parser2.TableValueUB, Parser2.TableValueVB,
        Parser2.TableValueWB, Parser2.TableValueXB, Parser2.TableValueYB, Parser2.TableValueAC, Parser2.TableValueBC,
        Parser2.TableValueCC, Parser2.TableValueDC, Parser2.TableValueEC, Parser2.TableValueFC, Parser2.TableValueGC,
        Parser2.TableValueHC, Parser2.TableValueIC, Parser2.TableValueJC, Parser2.TableValueKC, Parser2.TableValueLC,
        Parser2.TableValueMC, Parser2.TableValueNC, Parser2.TableValueOC, Parser2.TableValuePC, Parser2.TableValuePF,
        Parser2.TableValueQC, Parser2.TableValueRC, Parser2.TableValueSC, Parser2.TableValueTC, Parser2.TableValueUC,
        Parser2.ErrorRecoveryValue, Parser2.TableValueWC, Parser2.TableValueXC, Parser2.TableValueYC, Parser2.TableValueOF,
        Parser2.TableValueNF
    };

    /// <summary>
    /// Also consulted by GetKeywordKind, so a visibility word resolves to its visibility kind
    /// there.
    /// </summary>
    public static String[] VisibilityNames = new String[] {
        "private", "protected", "public", "published", "automated", "strict"
    };

    /// <summary>
    /// The set DirectiveScanner checks through IsVisibilityKind when deciding whether to demote a
    /// token to an identifier.
    /// </summary>
    private static int[] VisibilityKinds = new int[] {
        Parser2.TableValueGE, Parser2.TableValueHE, Parser2.TableValueIE, Parser2.TableValueJE, Parser2.TableValueDD,
        Parser2.TableValueVE
    };

    private static String[] SpecifierNames = new String[] {
        "read", "readonly", "write", "writeonly", "stored", "default", "nodefault", "implements", "index", "dispid",
        "local"
    };

    /// <summary>
    /// 'index' maps to TableValueTD here, while DirectiveScanner.DeterminePropertyModifier gives it
    /// TableValueJF.
    /// </summary>
    private static int[] SpecifierKinds = new int[] {
        Parser2.TableValueKE, Parser2.TableValueLE, Parser2.TableValueCF, Parser2.TableValueDF, Parser2.TableValueWE,
        Parser2.TableValueGD, Parser2.TableValueYD, Parser2.TableValueSD, Parser2.TableValueTD, Parser2.TableValueJD,
        Parser2.TableValueUD
    };

    /// <summary>
    /// Several words occur in other tables with the same kind: 'read' is TableValueKE here and as a
    /// specifier, 'private' is TableValueGE here and as a visibility word, and 'absolute' is
    /// TableValueAD here and as a keyword.
    /// </summary>
    public static String[] DirectiveNames = new String[] {
        "absolute", "abstract", "assembler", "automated", "cdecl", "contains", "default", "delayed", "deprecated", "dispid",
        "dynamic", "experimental", "export", "external", "far", "final", "forward", "helper", "implements", "index",
        "inline", "library", "local", "message", "name", "near", "nodefault", "operator", "overload", "override",
        "package", "pascal", "platform", "private", "protected", "public", "published", "read", "readonly", "reference",
        "register", "reintroduce", "requires", "resident", "safecall", "sealed", "static", "stdcall", "strict", "stored",
        "unsafe", "varargs", "virtual", "winapi", "write", "writeonly"
    };

    private static int[] DirectiveKinds = new int[] {
        Parser2.TableValueAD, Parser2.TableValueBD, Parser2.TableValueCD, Parser2.TableValueDD, Parser2.TableValueED,
        Parser2.TableValueFD, Parser2.TableValueGD, Parser2.TableValueHD, Parser2.TableValueID, Parser2.TableValueJD,
        Parser2.TableValueKD, Parser2.TableValueLD, Parser2.TableValueMD, Parser2.TableValueND, Parser2.TableValueOD,
        Parser2.TableValuePD, Parser2.TableValueQD, Parser2.TableValueRD, Parser2.TableValueSD, Parser2.TableValueTD,
        Parser2.TableValueNB, Parser2.TableValueRB, Parser2.TableValueUD, Parser2.TableValueVD, Parser2.TableValueWD,
        Parser2.TableValueXD, Parser2.TableValueYD, Parser2.TableValueAE, Parser2.TableValueBE, Parser2.TableValueCE,
        Parser2.TableValueDE, Parser2.TableValueEE, Parser2.TableValueFE, Parser2.TableValueGE, Parser2.TableValueHE,
        Parser2.TableValueIE, Parser2.TableValueJE, Parser2.TableValueKE, Parser2.TableValueLE, Parser2.TableValueME,
        Parser2.TableValueNE, Parser2.TableValueOE, Parser2.TableValuePE, Parser2.TableValueQE, Parser2.TableValueRE,
        Parser2.TableValueSE, Parser2.TableValueTE, Parser2.TableValueUE, Parser2.TableValueVE, Parser2.TableValueWE,
        Parser2.TableValueXE, Parser2.TableValueYE, Parser2.TableValueAF, Parser2.TableValueBF, Parser2.TableValueCF,
        Parser2.TableValueDF
    };

    /// <summary>
    /// Kind of a "library" or "package" unit header, else 0.
    /// </summary>
    public static int GetUnitKind(String name)
    {
        // Null yields 0 here, whereas the other lookups lowercase their argument first and so
        // throw NullReferenceException on null.
        if (name == null)
        {
            return 0;
        }
        // Case-insensitive: 'Library' gives TableValueRB and 'PACKAGE' gives TableValueDE, the
        // same kinds the directive table lists for these words.
        if (name.ToLower().Equals("library"))
        {
            return Parser2.TableValueRB;
        }
        if (name.ToLower().Equals("package"))
        {
            return Parser2.TableValueDE;
        }
        return 0;
    }

    public static int GetKeywordOrDirective(String name)
    {
        // Only a name that is neither keyword nor visibility word (TableValueJF) is tested for
        // 'requires' and 'contains'; these two are compared as passed, without lowercasing, giving
        // TableValuePE and TableValueFD.
        int kind = GetKeywordKind(name);
        if (kind == Parser2.TableValueJF)
        {
            if (name.Equals("requires"))
            {
                kind = Parser2.TableValuePE;
            }
            else if (name.Equals("contains"))
            {
                kind = Parser2.TableValueFD;
            }
        }
        return kind;
    }

    public static int GetKeywordKind(String name)
    {
        // Keywords are checked before visibility words; an unmatched name returns TableValueJF,
        // the identifier kind, rather than 0.
        name = name.ToLower();
        for (int i = 0; i < KeywordNames.Length; i++)
        {
            if (name.Equals(KeywordNames[i]))
            {
                return KeywordKinds[i];
            }
        }
        for (int i = 0; i < VisibilityNames.Length; i++)
        {
            if (name.Equals(VisibilityNames[i]))
            {
                return VisibilityKinds[i];
            }
        }
        return Parser2.TableValueJF;
    }

    public static int GetDirectiveKind(String name)
    {
        name = name.ToLower();
        for (int i = 0; i < DirectiveNames.Length; i++)
        {
            if (name.Equals(DirectiveNames[i]))
            {
                return DirectiveKinds[i];
            }
        }
        // 0 signals no directive; DirectiveScanner tests results with '!= 0' and otherwise leaves
        // the token unchanged.
        return 0;
    }

    public static Boolean IsVisibilityKind(int kind)
    {
        // Linear scan of the visibility kind values; true for each of the six.
        foreach (int k in VisibilityKinds)
        {
            if (k == kind)
            {
                return true;
            }
        }
        return false;
    }

    public static int GetVisibilityKind(String name)
    {
        name = name.ToLower();
        for (int i = 0; i < VisibilityNames.Length; i++)
        {
            if (name.Equals(VisibilityNames[i]))
            {
                return VisibilityKinds[i];
            }
        }
        // 0 when the name is not a visibility word.
        return 0;
    }

    public static int GetSpecifierKind(String name)
    {
        name = name.ToLower();
        for (int i = 0; i < SpecifierNames.Length; i++)
        {
            if (name.Equals(SpecifierNames[i]))
            {
                return SpecifierKinds[i];
            }
        }
        // 0 when not a specifier; ProcessToken and TryMatchSpecifier then leave the token as
        // TableValueJF.
        return 0;
    }

    public static Boolean IsKeywordOrDirective(int kind)
    {
        // Checks the keyword kinds, then the visibility kinds; the DirectiveKinds table is not
        // consulted, so a directive kind is true only if it also appears in one of those two.
        Boolean result = IsKeyword(kind);
        if (!result)
        {
            result = IsVisibilityKind(kind);
        }
        return result;
    }

    public static Boolean IsKeyword(int kind)
    {
        // Linear scan of KeywordKinds for the value.
        foreach (int k in KeywordKinds)
        {
            if (k == kind)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// All members are static, so an instance carries no state.
    /// </summary>
    public Keywords()
    {
    }
}
