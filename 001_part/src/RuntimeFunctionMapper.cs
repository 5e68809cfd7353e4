/*
 * Translates calls to routines defined by configured rules. Translate pushes the call's argument
 * chain and count onto eas.Converter. TranslateFunction pops them and joins them into the rule's
 * replacement text, then appends the result back to the converter. A name with no rule is emitted
 * as written.
 */
using System;

// Summary:
//     This class handles the configured runtime function and procedures
public class RuntimeFunctionMapper : IFunctionTranslator
{

    public RuntimeFunctionMapper()
    {
    }



    public bool IsSupportedFunction(string name)
    {

        // The mapper claims a name only if ConfigLoader holds a rule for it.
        return ConfigLoader.HasRule(name);
    }

    public void Translate(string name, UnitConverter eas, TokenNode context)
    {
        TokenNode X = context;

        // A non-null context pushes its arguments and their count, and the true flag below makes
        // TranslateFunction pop exactly that pair.
        if (context != null)
            eas.Converter.AppendChainAndCount(context);

        if (X != null)
            this.TranslateFunction(name, eas, true);
        else
            this.TranslateFunction(name, eas, false);
    }


    public void TranslateFunction(string name, UnitConverter eas, bool hasContext)
    {
        LicenseRecord fn = ConfigLoader.FindRule(name);

        string result = name;
        TypeRef dependency = null;
        // With no rule the name itself is the output text. A rule's ThirdValue, when present,
        // becomes the type attached to the emitted node.
        if (fn != null)
        {
            result = fn.SecondValue;
            if (fn.ThirdValue != null)
                dependency = new TypeRef(fn.ThirdValue);

        }

        int count = 0;
        TokenNode exparg = null;
        if (hasContext)
        {
            count = eas.Converter.PopOperandCount();
            exparg = eas.Converter.RemoveNodeAt(count);
        }

        // Example: a rule with SecondValue Foo.Bar turns a call with arguments x and y into
        // Foo.Bar(x, y). With zero arguments no parentheses are added.
        string call = result;
        if (count > 0)
        {
            call += "(";
            while (exparg != null)
            {
                call += exparg.GetText();
                exparg = exparg.GetNext();
                if (exparg != null)
                    call += ", ";
            }
            call += ")";
        }

        if (dependency != null)
            eas.Converter.AppendTypedNode(call, dependency);
        else
            eas.Converter.AppendName(call);
    }


}
