/*
 * Maps Variants routines to .NET text. A registry handler from the variants unit gets the first
 * chance. Otherwise the name's position in a sorted array picks a case, and only ToStringVariant
 * has a dedicated translation. Every other name is re-emitted as written and reported as
 * unsupported.
 */
using System;

// Summary:
//     This class handles the Variants standard function and procedures
public class VariantsFunctionMapper : IFunctionTranslator
{

    /// <summary>
    /// Built from the registry's variants unit and tried before the switch, so names it handles
    /// skip the built-in cases.
    /// </summary>
    private FunctionTableHandler identWrapper = null;



    public VariantsFunctionMapper()
    {
        identWrapper = new FunctionTableHandler(TypeRegistry.LoadUnit("variants"));
    }

    public bool IsSupportedFunction(string name)
    {
        // The binary search needs standardVarFunctions in ascending order; -1 marks an unknown
        // name.
        int index = DesignerValueFormatter.BinarySearchIndex(standardVarFunctions, name);
        return (index != -1);

    }

    public void Translate(string name, UnitConverter eas, TokenNode context)
    {
        TokenNode X = context;

        // Arguments are pushed only for a non-null context, and the true flag tells
        // TranslateFunction to pop them.
        if (context != null)
            eas.Converter.AppendChainAndCount(context);

        if (X != null)
            this.TranslateFunction(name, eas, true);
        else
            this.TranslateFunction(name, eas, false);
    }

    public void TranslateFunction(string name, UnitConverter eas, bool hasContext)
    {
        if (identWrapper != null && identWrapper.TryInvoke(name, eas, hasContext))
            return;

        int index = DesignerValueFormatter.BinarySearchIndex(standardVarFunctions, name);
        // Both switch branches assign result, so the initial null never reaches the converter.
        string result = null;
        int count = 0;
        TokenNode exparg = null;
        if (hasContext)
        {
            // The count popped here tells RemoveNodeAt where the first argument starts.
            count = eas.Converter.PopOperandCount();
            exparg = eas.Converter.RemoveNodeAt(count);
        }

        TypeRef dependency = null;



        // The array position cast to VariantFunction selects the case, so the enum must stay in
        // step with the array.
        switch ((VariantFunction)index)
        {
            case VariantFunction.ToStringVariant:
                // Needs one argument: v becomes v.ToString(), typed String.
                result = exparg.GetText() + ".ToString()";
                dependency = TypeRefs.StringType;
                break;
            default:
                // Names without a case keep their original spelling and argument list, for example
                // f(a, b), and a note is reported.
                result = name;
                if (exparg != null)
                {
                    result += "(";

                    while (exparg != null)
                    {
                        result += exparg.GetText();
                        exparg = exparg.GetNext();
                        if (exparg != null)
                            result += ", ";
                    }
                    result += ")";
                }
                eas.ReportNote("Unsupported function or procedure: '" + name + "'");
                break;
        }


        // Typed output goes through AppendTypedNode; untyped default output goes through
        // AppendName.
        if (dependency != null)
            eas.Converter.AppendTypedNode(result, dependency);
        else
            eas.Converter.AppendName(result);
    }


    // The name must be sorted in an ascending order. Thus use
    // Array.IndexOf() to verify
    private static string[] standardVarFunctions = new string[] { 
        "dynarrayfromvariant", "dynarraytovariant", "findcustomvarianttype", "findvardata", "handleconversionexception", 
        "null", "unassigned", "vararraycreate", "vararraycreateerror", "vararraydimcount", 
        "vararrayget", "vararrayhighbound", "vararraylock", "vararraylowbound", "vararrayof", 
        "vararrayput", "vararrayref", "vararrayunlock", "varaserror", "varastype", 
        "varcasterror", "varcheckempty", "varcomparevalue", "varcopynoind", "vardispproc", 
        "varensurerange", "varfromdatetime", "varinrange", "varinvalidnullop", "varinvalidop", 
        "varisarray", "varisbyref", "varisclear", "variscustom", "varisempty", 
        "varisemptyparam", "variserror", "varisfloat", "varisnull", "varisnumeric", 
        "varisordinal", "varisstr", "varistype", "varoverflowerror", "varrangecheckerror", "varresultcheck", 
        "varsamevalue", "varsupports", "vartodatetime", "vartostr", "vartostrdef", 
        "vartowidestr", "vartowidestrdef", "vartype", "vartypeastext", "vartypeisvalidarraytype",
        "vartypeisvalidelementtype"
    };

}
