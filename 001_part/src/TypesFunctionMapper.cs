/*
 * Maps routines of the Types unit to System.Drawing expressions and integer literals. Translate
 * pushes the call's arguments onto eas.Converter. TranslateFunction first tries a handler built
 * from the registry's Types unit. Otherwise it pops the arguments, uses the name's position in a
 * sorted array as a TypesFunction value to choose the output, and appends it back, typed when a
 * case sets a type.
 */
using System;

// Summary:
//     This class handles the Types standard function and procedures
public class TypesFunctionMapper : IFunctionTranslator
{

    /// <summary>
    /// Consulted before the switch, so a name the registry handles never reaches the built-in
    /// cases.
    /// </summary>
    private FunctionTableHandler identWrapper = null;



    public TypesFunctionMapper()
    {
        identWrapper = new FunctionTableHandler(TypeRegistry.LoadUnit("Types"));
    }

    public bool IsSupportedFunction(string name)
    {
        // A binary search over standardTypesFunctions, which must stay in ascending order; -1
        // means not supported.
        int index = DesignerValueFormatter.BinarySearchIndex(standardTypesFunctions, name);
        return (index != -1);

    }

    public void Translate(string name, UnitConverter eas, TokenNode context)
    {
        TokenNode X = context;

        // Pushes arguments only for a non-null context, matching the pop that TranslateFunction
        // performs when hasContext is true.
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

        int index = DesignerValueFormatter.BinarySearchIndex(standardTypesFunctions, name);
        string result = name;
        int count = 0;
        TokenNode exparg = null;
        if (hasContext)
        {
            // The popped count locates the first argument node, and GetNext walks the rest.
            count = eas.Converter.PopOperandCount();
            exparg = eas.Converter.RemoveNodeAt(count);
        }

        TypeRef dependency = null;



        // Enum values must match array positions for each case to receive its intended name.
        switch ((TypesFunction)index)
        {
            case TypesFunction.Rectangle:
                dependency = new TypeRef("System.Drawing.Rectangle");
                // Every argument is passed in order, so rect-style arguments 0, 0, 10, 20 give new
                // Rectangle(0, 0, 10, 20). With no arguments the result is new Rectangle().
                result = "new Rectangle(";
                while (exparg != null)
                {
                    result += exparg.GetText();
                    if (exparg.Next != null)
                        result += ", ";
                    exparg = exparg.GetNext();
                }
                result += ")";
                break;
            case TypesFunction.PointLocation:
                dependency = new TypeRef("System.Drawing.Point");
                // Reads Location from the single argument, typed Point.
                result = exparg.GetText() + ".Location";
                break;

            case TypesFunction.Point:
                dependency = new TypeRef("System.Drawing.Point");
                result = "new Point(";
                while (exparg != null)
                {
                    result += exparg.GetText();
                    if (exparg.Next != null)
                        result += ", ";
                    exparg = exparg.GetNext();
                }
                result += ")";
                break;
            case TypesFunction.RectangleAlt:
                dependency = new TypeRef("System.Drawing.Rectangle");
                result = "new Rectangle(";
                while (exparg != null)
                {
                    result += exparg.GetText();
                    if (exparg.Next != null)
                        result += ", ";
                    exparg = exparg.GetNext();
                }
                result += ")";


                break;
            // The literal cases ignore any arguments.
            case TypesFunction.MinusOne: result = "-1"; dependency = TypeRefs.Int32Type; break;
            case TypesFunction.Zero2: result = "0"; dependency = TypeRefs.Int32Type; break;
            case TypesFunction.One: result = "1"; dependency = TypeRefs.Int32Type; break;

            default:
                // An unmatched name is emitted with its arguments as written, and a note reports
                // it as unsupported.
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


        if (dependency != null)
            eas.Converter.AppendTypedNode(result, dependency);
        else
            eas.Converter.AppendName(result);
    }


    // The name must be sorted in an ascending order. Thus use
    // Array.IndexOf() to verify
    private static string[] standardTypesFunctions = new string[] { 
        "bounds", "centerpoint", "equalsvalue", "greaterthanvalue", 
        "intersectrect", "isrectempty", "lessthanvalue", "offsetrect", 
        "point", "ptinrect", "rect", "unionrect"
    };



}
