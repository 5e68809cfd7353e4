using System;

/// <summary>Outputs C# code for the StrUtils library.</summary>
public class FunctionTranslator : IFunctionTranslator
{
    /// <summary>Handles the functions of the StrUtils unit table before the ones listed in <see cref="FunctionTranslator"/>.</summary>
    private FunctionTableHandler functionTable = null;

    /// <summary>Creates a <see cref="FunctionTranslator"/> object, that can convert the StrUtils library functions.</summary>
    public FunctionTranslator()
    {
        this.functionTable = new FunctionTableHandler(TypeRegistry.LoadUnit("StrUtils"));
    }
    
    /// <summary>Holds all the procedures that this object is capable of converting.</summary>
    private static string[] supportedFunctions = 
    {
        // Warning, these must be alphabetically ordered for the binary search to work
        "ansicontainsstr",
        "ansicontainstext",
        "ansiendsstr",
        "ansiendstext",
        "ansiindexstr",
        "ansiindextext",
        "ansileftstr",
        "ansimatchstr",
        "ansimatchtext",
        "ansimidstr",
        "ansireplacestr",
        "ansireplacetext",
        "ansiresemblesproc",
        "ansiresemblestext",
        "ansireversestring",
        "ansirightstr",
        "ansistartsstr",
        "ansistartstext",
        "decodesoundexint",
        "decodesoundexword",
        "dupestring",
        "leftbstr",
        "leftstr",
        "midbstr",
        "midstr",
        "posex",
        "replacestr",
        "reversestring",
        "rightbstr",
        "rightstr",
        "searchbuf",
        "soundex",
        "soundexcompare",
        "soundexint",
        "soundexproc",
        "soundexsimilar",
        "soundexword",
        "stuffstring",
    };    

    /// <summary>Checks if this object can convert the requested function or procedure.</summary>
    /// <param name="s">The function or procedures to check.</param>
    /// <returns><c>true</c> if supported, <c>false</c> otherwise.</returns>
    public bool IsSupportedFunction(string s)
    {
        // BinarySearchIndex relies on supportedFunctions staying alphabetically sorted; a name
        // added out of order can make a listed function report as unsupported.
        int _ord = DesignerValueFormatter.BinarySearchIndex(FunctionTranslator.supportedFunctions, s);
        if (_ord == -1)
            return false;
        return true;
    }

    /// <summary>Outputs C# code for the corresponding function or procedure.</summary>
    /// <param name="s">The function or procedure to convert.</param>
    /// <param name="unit">Buffer object to output the C# code.</param>
    /// <param name="result">If function, the node that receives the return value (can be <c>null</c>).</param>
    public void Translate(string s, UnitConverter unit, TokenNode result)
    {
        // The result node is written before the call is translated, so the emitted expression
        // follows it in the output.
        TokenNode newReturn = result;
        if(result != null)
            unit.Converter.AppendChainAndCount(result);
        // Only whether a result node was given is passed on, not the node itself.
        this.TranslateFunction(s, unit, newReturn != null);
        return;
    }

    /// <summary>Outputs C# code for the corresponding function or procedure.</summary>
    /// <param name="s">The function or procedure to convert.</param>
    /// <param name="unit">Buffer object to output the C# code.</param>
    /// <param name="returnValue">If <c>true</c> for function, the arguments are taken from the converter and the result is saved.</param>
    public void TranslateFunction(string s, UnitConverter unit, bool returnValue)
    {
        // The StrUtils unit table gets the first chance at every call; only names it does not
        // handle reach the hand-written mappings below.
        if ((this.functionTable != null) && (this.functionTable.TryInvoke(s, unit, returnValue)))
            return;

        // The switch casts this index straight to FunctionKind, so the enum order must track the
        // sorted supportedFunctions array; a name not found gives -1 and falls to the default
        // branch.
        int c = DesignerValueFormatter.BinarySearchIndex(FunctionTranslator.supportedFunctions, s);
        string arg = "";
        int paramCount = 0;
        TokenNode getG = null;
        // Arguments exist only when the call is a function; for a procedure getG stays null, so
        // any mapped case that reads getG needs returnValue to be true.
        if (returnValue)
        {
            // B() gives the argument count and T(paramCount) the first of that many argument
            // nodes, linked through GetNext in source order.
            paramCount = unit.Converter.PopOperandCount();
            getG = unit.Converter.RemoveNodeAt(paramCount);
        }
        string arg1 = null;
        TypeRef direction = null;
        switch((FunctionKind)c)
        {
            case FunctionKind.B:
            case FunctionKind.C:
                arg1 = getG.GetText();
                arg = "("+arg1+".IndexOf("+getG.GetNext().GetText()+") != -1)";
                direction = TypeRefs.BoolType;
                break;
            case FunctionKind.D:
            case FunctionKind.E:
                arg1 = getG.GetText();
                arg = arg1 + ".EndsWith("+getG.GetNext().GetText()+") ";
                direction = TypeRefs.BoolType;
                break;
            case FunctionKind.F:
            case FunctionKind.G:
                arg1 = getG.GetText();
                // The first source argument is the value being looked up and the second is the
                // array searched, so their order is swapped for Array.IndexOf.
                arg = "Array.IndexOf("+getG.GetNext().GetText()+", "+arg1+")";
                direction = TypeRefs.Int32Type;
                break;
            case FunctionKind.I:
            case FunctionKind.J:
                // AnsiMatchStr and AnsiMatchText tell whether the value is in the array.
                arg = "(Array.IndexOf("+getG.GetNext().GetText()+", "+getG.GetText()+") != -1)";
                direction = TypeRefs.BoolType;
                break;
            case FunctionKind.H:
                arg1 = getG.GetText();
                arg = arg1 + ".Substring(0," + getG.GetNext().GetText() + ")";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.K:
                arg1 = getG.GetText();
                arg = arg1 + ".Substring(";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ", ";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.L:
            case FunctionKind.M:
            case FunctionKind.CB:
                arg1 = getG.GetText();
                arg = arg1 + ".Replace(";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ", ";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.O:
                arg1 = getG.GetText();
                arg = arg1 + ".Equals("; 
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.BoolType;
                break;
            case FunctionKind.Q:
                arg1 = getG.GetText();
                // The first argument is used twice, so its text is copied as written; for "s" and
                // "3" this emits s.Substring(s.Length - 3).
                arg = arg1 + ".Substring(" +arg1+".Length - ";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.R:
            case FunctionKind.S:
                arg1 = getG.GetText();
                arg = arg1 + ".StartsWith(";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.BoolType;
                break;
            case FunctionKind.V:
                arg1 = getG.GetText();
                arg = "new System.Text.StringBuilder().Insert(0, "+arg1+", ";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ").ToString()";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.W:
                arg1 = getG.GetText();
                arg = arg1 + ".Substring(0,";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                // The count is halved in the emitted code, so a count of 6 becomes a Substring
                // length of 3.
                arg = arg + "(" + arg1 + ") / 2 )";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.X:
                arg1 = getG.GetText();
                arg = arg1 + ".Substring(0,";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.Y:
                arg1 = getG.GetText();
                arg = arg1 + ".Substring(";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                // Both start and length are halved; for 4 and 6 this emits Substring((4) / 2 ,(6)
                // / 2 ).
                arg = arg + "(" + arg1 + ") / 2 ,";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + "(" + arg1 + ") / 2 )";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.AB:
                arg1 = getG.GetText();
                arg = arg1 + ".Substring(";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ", ";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.BB:
                // The second source argument is the string searched and the first is the text
                // sought, so their order is swapped; the third argument, when given, becomes the
                // start index. Both positions count from 1.
                arg = "(" + getG.GetNext().GetText()+".IndexOf(";
                arg = arg + getG.GetText();
                getG = getG.GetNext();
                getG = getG.GetNext();
                if (getG != null)
                    arg = arg + ", " + getG.GetText() + " - 1";
                arg = arg + ") + 1)";
                direction = TypeRefs.Int32Type;
                break;
            case FunctionKind.EB:
                arg1 = getG.GetText();
                // The trailing count is halved; a count of 8 takes the last 4 characters.
                arg = arg1 + ".Substring(" + arg1 + ".Length - ";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + "(" + arg1 + ") / 2 )";
                direction = TypeRefs.StringType;
                break;
            case FunctionKind.FB:
                arg1 = getG.GetText();
                arg = arg1 + ".Substring(" + arg1 + ".Length - ";
                getG = getG.GetNext();
                arg1 = getG.GetText();
                arg = arg + arg1 + ")";
                direction = TypeRefs.StringType;
                break;
            default:
                // An unmapped call is kept by name with its arguments joined by ", ", and a
                // warning is raised so the output can be checked by hand.
                arg = s;
                // With no arguments, as for a procedure, the bare name is emitted with no
                // parentheses.
                if (getG != null)
                {
                    arg += "(";
                    while (getG != null)
                    {
                        arg += getG.GetText();
                        getG = getG.GetNext();
                        if (getG != null)
                            arg += ", ";
                    }
                    arg += ")";
                }
                unit.ReportNote("Unsupported function or procedure: '" + s + "'");
                break;
        }
        // Only mapped cases set a result type; an unsupported call is emitted without one.
        if (direction != null)
            unit.Converter.AppendTypedNode(arg, direction);
        else
            unit.Converter.AppendName(arg);
        return;
    }
}
