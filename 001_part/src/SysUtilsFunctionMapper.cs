/*
 * Maps SysUtils routine names to .NET expression text. Translate pushes the call's argument chain
 * onto eas.Converter. TranslateFunction first offers the name to a handler built from the
 * registry's SysUtils unit. Otherwise it pops the arguments, finds the name's position in a sorted
 * name array and casts that position to ApiFunctionIdExtended to pick a case that builds the
 * replacement text. That text goes back to the converter, tagged with a result type when the case
 * sets one. Some cases first register System.IO or System.Threading, or write whole statements
 * through eas.AppendLine.
 */
using System;

// Summary:
//     This class handles the SysUtils standard function and procedures
public class SysUtilsFunctionMapper : IFunctionTranslator
{

    /// <summary>
    /// Built once per mapper from the SysUtils unit in TypeRegistry. TranslateFunction consults it
    /// before the built-in switch, so a name it handles never reaches that switch.
    /// </summary>
    private FunctionTableHandler identWrapper = null;
    private System.Collections.Hashtable fileAttributeMap = new System.Collections.Hashtable();

    public SysUtilsFunctionMapper()
    {
        identWrapper = new FunctionTableHandler(TypeRegistry.LoadUnit("SysUtils"));
    }




    public bool IsSupportedFunction(string name)
    {
        // The binary search depends on standardSysUtilFunctions staying in ascending order. A
        // result of -1 means the name is absent, and this mapper declines it.
        int index = DesignerValueFormatter.BinarySearchIndex(standardSysUtilFunctions, name);
        return (index != -1);

    }

    public void Translate(string name, UnitConverter eas, TokenNode context)
    {
        TokenNode tmp = context;

        // The push happens only for a non-null context. It pairs with the pop in
        // TranslateFunction, which happens only when hasContext is true.
        if (context != null)
            eas.Converter.AppendChainAndCount(context);

        if (tmp != null)
            this.TranslateFunction(name, eas, true);
        else
            this.TranslateFunction(name, eas, false);
    }

    /// <summary>
    /// Tells callers whether an argument's text can take a member access as it stands. It returns
    /// true for numeric nodes, for nodes with a declaration, and for text that is one parenthesised
    /// group. On false, the HexString and ToStringMaybeParen cases wrap the text in parentheses
    /// first. The expression must not be null, since its members are read at once.
    /// </summary>
    private static bool NeedsParens(TokenNode expression)
    {
        if (expression.IsNumeric)
            return true;
        if (expression.GetDeclaration() != null)
            return true;

        string token = expression.GetText();

        if (token.StartsWith("(") && token.EndsWith(")"))
        {
            // Only the first ')' is checked. For (a+b) it sits at the last index, so the result is
            // true. For (a)+(b) it sits at index 2, so the result is false and the caller emits
            // ((a)+(b)).
            int close = token.IndexOf(")");
            if (close != -1 && close != token.Length - 1)
                return false;
            return true;

        }
        return false;
    }

    public void TranslateFunction(string name, UnitConverter eas, bool hasContext)
    {

        // look for an override in the type registry
        if (identWrapper != null && identWrapper.TryInvoke(name, eas, hasContext))
            return;

        // If the registry override handled the name, the method has already returned, and the
        // count and chain pushed by Translate are not popped here.
        int index = DesignerValueFormatter.BinarySearchIndex(standardSysUtilFunctions, name);
        // result starts as the bare name, but every case, including default, overwrites it.
        string result = name;
        string arg1 = null;
        int count = 0;
        TokenNode exparg = null;
        if (hasContext)
        {
            // PopOperandCount returns the count pushed by Translate, and RemoveNodeAt(count)
            // yields the first argument. Later arguments are reached with GetNext, which gives
            // null after the last one. Without context, exparg stays null. Only cases that never
            // read it work without arguments: the constants, Abort, BeepConsole, the date and
            // directory properties, and default.
            count = eas.Converter.PopOperandCount();
            exparg = eas.Converter.RemoveNodeAt(count);
        }


        

        // Stays null for cases that emit statements or untyped text. It then decides between
        // AppendTypedNode and AppendName at the end.
        TypeRef dependency = null;


        // The check reads the version of the runtime running this converter. Console.Beep exists
        // from .NET Framework 2.0 on, so older runtimes get an untyped Beep() call.
        bool is2 =  System.Environment.Version.Major >= 2;


        // The cast makes each case stand for the array entry whose position equals its enum value,
        // so the array and ApiFunctionIdExtended must change together. A miss of -1 falls to
        // default unless the enum defines that value.
        switch ((ApiFunctionIdExtended)index)
        {
            case ApiFunctionIdExtended.Abort:
                // Emits an expression that constructs an exception. Any popped arguments are
                // dropped.
                result = "new Exception(\"Abort\")";
                break;
            case ApiFunctionIdExtended.StrCompare:
            case ApiFunctionIdExtended.StrCompareAny:
            case ApiFunctionIdExtended.StrCompareWide:
                // This case and every case that reads exparg.GetNext() need at least two
                // arguments, because GetNext yields null past the last one. Example: s1 and s2
                // give s1.CompareTo(s2), typed Int32.
                arg1 = exparg.GetText();
                result = arg1 + ".CompareTo(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ")";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.StrCompareLower:
            case ApiFunctionIdExtended.StrCompareLowerAlt:
                arg1 = exparg.GetText();
                // Both sides are lowered before comparing, so a and B give
                // a.ToLower().CompareTo(B.ToLower()).
                result = arg1 + ".ToLower().CompareTo(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ".ToLower())";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.ToLowerText:
            case ApiFunctionIdExtended.ToLowerTextAlt:
            case ApiFunctionIdExtended.ToLowerTextWide:
                arg1 = exparg.GetText();
                // Only the first argument is used. s becomes s.ToLower(), typed String.
                result = arg1 + ".ToLower()";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.IndexOfText:
                arg1 = exparg.GetText();
                // Emits the first argument's IndexOf call with the second argument as its
                // parameter.
                result = arg1 + ".IndexOf(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ")";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.EqualsText:
            case ApiFunctionIdExtended.EqualsTextWide:
                arg1 = exparg.GetText();
                result = arg1 + ".Equals(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ")";
                // The Equals call produces a bool, hence the BoolType tag.
                dependency = TypeRefs.BoolType;
                break;
            case ApiFunctionIdExtended.EqualsLowerText:
            case ApiFunctionIdExtended.EqualsLowerTextWide:
                arg1 = exparg.GetText();
                result = arg1 + ".ToLower().Equals(";

                // .ToLower() is appended to the second argument before it is closed into the call,
                // giving a.ToLower().Equals(b.ToLower()).
                arg1 = exparg.GetNext().GetText() + ".ToLower()";
                result += arg1 + ")";
                dependency = TypeRefs.BoolType;
                break;
            case ApiFunctionIdExtended.CompareText:
                arg1 = exparg.GetText();
                result = arg1 + ".CompareTo(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ")";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.CompareLowerText:
                arg1 = exparg.GetText();
                result = arg1 + ".ToLower().CompareTo(";

                arg1 = exparg.GetNext().GetText() + ".ToLower()";
                result += arg1 + ")";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.LowerLastChar:
                arg1 = exparg.GetText();
                // Lowers the whole first argument, like ToLowerText.
                result = arg1 + ".ToLower()";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.LastIndexOfText:
                arg1 = exparg.GetText();
                result = arg1 + ".LastIndexOf(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ")";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.IndexOfValue:
            case ApiFunctionIdExtended.IndexOfAlt:
                arg1 = exparg.GetText();
                result = arg1 + ".IndexOf(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ")";

                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.ToUpperText:
            case ApiFunctionIdExtended.ToUpperTextAlt:
            case ApiFunctionIdExtended.ToUpperTextWide:
            case ApiFunctionIdExtended.ToUpperTextLast:
                arg1 = exparg.GetText();
                // Four enum names share this one emission, s.ToUpper().
                result = arg1 + ".ToUpper()";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.LastCharSubstring:
                arg1 = exparg.GetText();
                // The argument text appears twice, as the receiver and inside Length - 1. So s
                // becomes s.Substring(s.Length - 1 ), its last character. Any side effect in the
                // argument therefore runs twice in the emitted code.
                result = arg1 + ".Substring(" + arg1 + ".Length - 1 )";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.AppendAssign:
                arg1 = exparg.GetText();
                // Emits a compound assignment a += b with no result type, so it reaches the
                // converter through AppendName.
                result = arg1 + " += ";

                arg1 = exparg.GetNext().GetText();
                result += arg1;
                break;
            case ApiFunctionIdExtended.Assign:
                arg1 = exparg.GetText();
                // Plain assignment a = b, also untyped.
                result = arg1 + " = ";

                arg1 = exparg.GetNext().GetText();
                result += arg1;
                break;
            case ApiFunctionIdExtended.BeepConsole:
                if (is2)
                {
                    // The VoidType tag marks a call with no value.
                    result = "Console.Beep()";
                    dependency = TypeRefs.VoidType;
                }
                else
                {
                    result = "Beep()";
                }
                break;
            case ApiFunctionIdExtended.CharAtIndex:
                arg1 = exparg.GetText();
                // Indexing, then casting, turns the character at the index into its numeric code.
                // s and 0 give (int)(s[0]), typed Int32.
                result = "(int)(" + arg1 + "[";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + "])";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.ChangeExtension:
                // System.IO is registered before Path appears in the emitted text. Both arguments
                // pass straight to Path.ChangeExtension.
                eas.AddAssemblyReference("System.IO", null);
                dependency = TypeRefs.StringType;
                result = "Path.ChangeExtension(";
                result += exparg.GetText();
                result += ", ";
                result += exparg.GetNext().GetText();
                result += ")";
                break;
            case ApiFunctionIdExtended.CompareTextAlt:
                arg1 = exparg.GetText();
                result = arg1 + ".CompareTo(";

                arg1 = exparg.GetNext().GetText();
                result += arg1 + ")";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.CompareLowerParen:
                arg1 = exparg.GetText();
                // Each argument is wrapped in parentheses before ToLower, so a compound argument
                // such as a + b is lowered as a whole: (a + b).ToLower().
                result = "(" + arg1 + ").ToLower().CompareTo(" ;

                arg1 = exparg.GetNext().GetText();
                result += "(" + arg1 + ").ToLower())";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.CreateDirectory2:
                dependency = TypeRefs.BoolType;
                eas.AddAssemblyReference("System.IO", null);
                // Directory.CreateDirectory returns the created directory's info. Testing Exists
                // on its FullName turns the call into a bool expression that matches the BoolType
                // tag.
                result = "Directory.Exists(Directory.CreateDirectory(" + exparg.GetText() + ").FullName)";
                break;
            case ApiFunctionIdExtended.TodayYear:
                dependency = TypeRefs.Int32Type;
                // Needs no arguments; the current year is read at run time of the emitted code.
                result = "DateTime.Today.Year";
                break;
            case ApiFunctionIdExtended.ToStringParen:
                dependency = TypeRefs.StringType;
                // The parentheses make ToString apply to the whole argument expression rather than
                // its last operand.
                result = "(" + exparg.GetText() + ").ToString()";
                break;
            case ApiFunctionIdExtended.ConvertToString:
                dependency = TypeRefs.StringType;
                // Two arguments pass to the two-parameter Convert.ToString overload in their
                // original order.
                result = "Convert.ToString(" + exparg.GetText() + ", " + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.TodayDate:
                dependency = TypeRefs.DateTimeType;
                result = "DateTime.Today";
                break;
            case ApiFunctionIdExtended.JulianDay:
                dependency = TypeRefs.Int32Type;
                // Emits a fixed Int32 literal; any arguments are ignored.
                result = "693594";
                break;
            case ApiFunctionIdExtended.ToStringAlt:
                dependency = TypeRefs.StringType;
                result = "(" + exparg.GetText() + ").ToString()";
                break;
            case ApiFunctionIdExtended.AssignFromDate:
                // Needs three arguments. The second is read into arg1 but never emitted. Example:
                // a, b and c give a = c.ToString().
                result = exparg.GetText() + " = ";

                arg1 = exparg.GetNext().GetText();
                exparg = exparg.GetNext().GetNext();
                result += exparg.GetText() + ".ToString()";
                break;
            case ApiFunctionIdExtended.AssignReversed:
                // Reverses the order: arguments a and b give b = a.
                arg1 = exparg.GetNext().GetText();
                result = arg1 + " = " + exparg.GetText();
                break;
            case ApiFunctionIdExtended.CopyValue:
                arg1 = exparg.GetText();
                // Passes the first argument through unchanged but retypes it as DateTime.
                result = arg1;
                dependency = TypeRefs.DateTimeType;
                break;
            case ApiFunctionIdExtended.ToStringWrapped:
                // Same shape as ToStringParen: the argument is parenthesised so ToString covers
                // all of it.
                result = "(" + exparg.GetText() + ").ToString()";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.DayOfWeekOf:
                // Sunday is 1, where DayOfWeek counts from it as 0.
                dependency = TypeRefs.Int32Type;
                // Example: a Monday date has DayOfWeek 1, so the emitted expression yields 2.
                result = "((int)" + exparg.GetText() + ".DayOfWeek + 1)";
                break;
            case ApiFunctionIdExtended.SplitDateParts:
                arg1 = exparg.GetText();
                // Needs four arguments: a date d and targets y, m and dd. y = d.Year; and m =
                // d.Month; are written at once through eas.AppendLine at the current indent. dd =
                // d.Day is left as the untyped result. arg2 is in scope across the whole switch
                // block, and SplitTimeParts reuses it, so this declaration cannot move into a
                // nested block.
                string arg2 = exparg.GetNext().GetText();

                result = arg2 + " = " + arg1 + ".Year";
                eas.AppendLine(eas.Indent + result + ";");

                // exparg advances one node while arg2 reads the node after it. The second and
                // third passes therefore reach the third and then the fourth argument.
                exparg = exparg.GetNext();
                arg2 = exparg.GetNext().GetText();

                result = arg2 + " = " + arg1 + ".Month";
                eas.AppendLine(eas.Indent + result + ";");

                exparg = exparg.GetNext();
                arg2 = exparg.GetNext().GetText();
                result = arg2 + " = " + arg1 + ".Day";
                break;
            case ApiFunctionIdExtended.SplitTimeParts:
                arg1 = exparg.GetText();
                // Same pattern with five arguments t, h, m, s and ms. The Hour, Minute and Second
                // assignments go out through AppendLine, and ms = t.Millisecond becomes the
                // result.
                arg2 = exparg.GetNext().GetText();

                result = arg2 + " = " + arg1 + ".Hour";
                eas.AppendLine(eas.Indent + result + ";");

                exparg = exparg.GetNext();
                arg2 = exparg.GetNext().GetText();
                result = arg2 + " = " + arg1 + ".Minute";
                eas.AppendLine(eas.Indent + result + ";");

                exparg = exparg.GetNext();
                arg2 = exparg.GetNext().GetText();
                result = arg2 + " = " + arg1 + ".Second";
                eas.AppendLine(eas.Indent + result + ";");

                exparg = exparg.GetNext();
                arg2 = exparg.GetNext().GetText();
                result = arg2 + " = " + arg1 + ".Millisecond";
                break;
            case ApiFunctionIdExtended.DeleteFile:
                eas.AddAssemblyReference("System.IO", null);
                // Emits an untyped File.Delete call, with System.IO registered first.
                result = "File.Delete(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.DirectoryExists:
                // Directory.Exists yields a bool, matching the BoolType tag.
                result = "Directory.Exists(" + exparg.GetText() + ")";
                dependency = TypeRefs.BoolType;
                break;
            case ApiFunctionIdExtended.MakeDateTime:
                dependency = TypeRefs.DateTimeType;
                arg1 = exparg.GetText();
                // Needs at least three arguments, read in order; extra ones are ignored. y, m and
                // d give new DateTime(y, m ,d).
                result = "new DateTime(" + arg1 + ", ";
                exparg = exparg.GetNext();
                arg1 = exparg.GetText();
                result += arg1 + " ,";
                exparg = exparg.GetNext();
                arg1 = exparg.GetText();
                result += arg1 + ")";
                break;
            case ApiFunctionIdExtended.MakeTimeOnly:
                dependency = TypeRefs.DateTimeType;
                arg1 = exparg.GetText();
                // Year, month and day are fixed at 1, the smallest values DateTime accepts, so the
                // value carries only the time of day. Four arguments h, m, s and ms give new
                // DateTime(1,1,1,h, m ,s ,ms).
                result = "new DateTime(1,1,1," + arg1 + ", ";
                exparg = exparg.GetNext();
                arg1 = exparg.GetText();
                result += arg1 + " ,";
                exparg = exparg.GetNext();
                arg1 = exparg.GetText();
                result += arg1 + " ,";
                exparg = exparg.GetNext();
                arg1 = exparg.GetText();
                result += arg1 + ")";
                break;
            case ApiFunctionIdExtended.DirectoryNameOf:
            case ApiFunctionIdExtended.DirectoryNameAlt:
                eas.AddAssemblyReference("System.IO", null);
                // Path.GetDirectoryName drops the last path segment, so the result is the
                // containing directory.
                result = "Path.GetDirectoryName(" + exparg.GetText() + ")";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.FullPathOf:
            case ApiFunctionIdExtended.FullPathAlt:
                eas.AddAssemblyReference("System.IO", null);
                // Path.GetFullPath resolves a relative argument against the current directory of
                // the emitted program.
                result = "Path.GetFullPath(" + exparg.GetText() + ")";
                dependency = TypeRefs.StringType;
                break;

            case ApiFunctionIdExtended.DirectoryNameSimple:
            case ApiFunctionIdExtended.DirectoryNameFull:
                eas.AddAssemblyReference("System.IO", null);
                result = "Path.GetDirectoryName(" + exparg.GetText() + ")";
                dependency = TypeRefs.StringType;
                break;


            case ApiFunctionIdExtended.PathRootOf:
                eas.AddAssemblyReference("System.IO", null);
                // Path.GetPathRoot returns only the root part of the path.
                result = "Path.GetPathRoot(" + exparg.GetText() + ")";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.ExtensionOf:
                eas.AddAssemblyReference("System.IO", null);
                // Path.GetExtension keeps the leading dot of the extension.
                result = "Path.GetExtension(" + exparg.GetText() + ")";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.FileNameOf:
                eas.AddAssemblyReference("System.IO", null);
                // Path.GetFileName keeps the name and extension and drops the directory part.
                result = "Path.GetFileName(" + exparg.GetText() + ")";
                dependency = TypeRefs.StringType;
                break;
            case ApiFunctionIdExtended.CloseStream:
                // Untyped call on the first argument, which is expected to be a stream or other
                // closable object.
                result = exparg.GetText() + ".Close()";
                break;
            case ApiFunctionIdExtended.CreateFileStream:
                eas.AddAssemblyReference("System.IO", null);
                // File.Create returns a FileStream, so the node is tagged with that type instead
                // of a shared TypeRefs entry.
                dependency = new TypeRef("System.IO.FileStream");
                result = "File.Create(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.MakeDateOnly:
                dependency = TypeRefs.DateTimeType;
                // Passes one argument to a DateTime constructor; the only one-parameter DateTime
                // constructor takes a tick count.
                result = "new DateTime(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.FileExists:
                dependency = TypeRefs.BoolType;
                eas.AddAssemblyReference("System.IO", null);
                // Untyped path check turned into a bool expression via File.Exists.
                result = "File.Exists(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.FileAttributesOf:
                dependency = new TypeRef("System.IO.FileAttributes");
                eas.AddAssemblyReference("System.IO", null);
                // The result is the System.IO.FileAttributes flags value, not an integer.
                result = "File.GetAttributes(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.FileCreationTime:
                dependency = TypeRefs.DateTimeType;
                eas.AddAssemblyReference("System.IO", null);
                // Reads the file's creation time, typed DateTime.
                result = "File.GetCreationTime(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.IsReadOnlyFile:
                dependency = TypeRefs.BoolType;
                eas.AddAssemblyReference("System.IO", null);
                // This tests the ReadOnly bit of the attribute value, so the result is true
                // whenever ReadOnly is set, whatever other attributes are present.
                result = "((File.GetAttributes(" + exparg.GetText() + ") & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)";
                break;
            case ApiFunctionIdExtended.OpenFileStream:
                eas.AddAssemblyReference("System.IO", null);
                dependency = new TypeRef("System.IO.FileStream");
                // The cast lets an integer-valued mode argument be passed where File.Open expects
                // a FileMode.
                result = "File.Open(" + exparg.GetText() + ", (FileMode) " + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.SetFileAttributes:
                eas.AddAssemblyReference("System.IO", null);
                // The cast lets an Int32 value, such as an OR of the Attr constants below, be
                // passed as FileAttributes.
                result = "File.SetAttributes(" + exparg.GetText() + ", (FileAttributes) " + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToDecimal:
                dependency = TypeRefs.DecimalType;
                // Converts the single argument with Convert.ToDecimal, typed Decimal.
                result = "Convert.ToDecimal(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToDateTime:
                dependency = TypeRefs.DateTimeType;
                // Convert.ToDateTime parses or converts the argument at run time of the emitted
                // code.
                result = "Convert.ToDateTime(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToStringSafe:
            case ApiFunctionIdExtended.ToStringSafeAlt:
            case ApiFunctionIdExtended.ToStringSafeWide:
                eas.AddAssemblyReference("System.IO", null);
                // No result type is set, so this call goes out through AppendName.
                result = "Convert.ToString(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.CreateDirectoryAlt:
                dependency = TypeRefs.BoolType;
                // Same bool expression as CreateDirectory2.
                result = "Directory.Exists(Directory.CreateDirectory(" + exparg.GetText() + ").FullName)";
                break;
            case ApiFunctionIdExtended.SetNull:
                // Clears the variable named by the first argument; untyped.
                result = exparg.GetText() + " = null";
                break;
            case ApiFunctionIdExtended.CurrentDirectory:
                dependency = TypeRefs.StringType;
                // A property read needing no arguments, typed String.
                result = "Environment.CurrentDirectory";
                break;
            case ApiFunctionIdExtended.GetEnvironmentVar:
                dependency = TypeRefs.StringType;
                // Environment.GetEnvironmentVariable returns null for a variable that is not set.
                result = "Environment.GetEnvironmentVariable(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToStringPlain:
                dependency = TypeRefs.StringType;
                // Appends ToString without parentheses, unlike ToStringParen.
                result = exparg.GetText() + ".ToString()";
                break;

            case ApiFunctionIdExtended.FullPathWithSeparator:
            case ApiFunctionIdExtended.FullPathWithSeparatorAlt:
                eas.AddAssemblyReference("System.IO", null);
                dependency = TypeRefs.StringType;
                result = "Path.GetFullPath(";
                // The separator is concatenated before GetFullPath runs, so the resolved path ends
                // with a separator. p gives Path.GetFullPath(p + Path.DirectorySeparatorChar).
                result = result + exparg.GetText() + " + Path.DirectorySeparatorChar)";
                break;
            case ApiFunctionIdExtended.AddMonths:
                dependency = TypeRefs.DateTimeType;
                // The first argument is formatted through FormatConvertedValue as a date value
                // rather than taken as raw text.
                result = DesignerValueFormatter.FormatConvertedValue(exparg, TypeKind.DateValue);
                result += ".AddMonths(";
                // count is the popped argument count. Exactly two arguments use the second as the
                // month offset; any other count adds 1, so a lone d gives its formatted text
                // followed by .AddMonths(1).
                if (count == 2)
                    result = result + exparg.GetNext().GetText() + ")";
                else
                    result += "1)";
                break;
            case ApiFunctionIdExtended.HexString:
                dependency = TypeRefs.StringType;
                // The "x" format gives lowercase hexadecimal, so 255 becomes ff. When NeedsParens
                // is true, .ToString("x") is appended directly. Otherwise text such as a + b
                // becomes (a + b).ToString("x").
                if (NeedsParens(exparg))
                    result = exparg.GetText() + ".ToString(\"x\")";
                else
                    result = "(" + exparg.GetText() + ").ToString(\"x\")";

                break;
            case ApiFunctionIdExtended.ToStringMaybeParen:
                dependency = TypeRefs.StringType;
                // Same NeedsParens choice as HexString, with a plain ToString.
                if (NeedsParens(exparg))
                    result = exparg.GetText() + ".ToString()";
                else
                    result = "(" + exparg.GetText() + ").ToString()";
                break;
            case ApiFunctionIdExtended.EqualsValues:
                dependency = TypeRefs.BoolType;
                // Emits a == b with no parentheses around the operands.
                result = exparg.GetText() + " == " + exparg.GetNext().GetText();
                break;
            case ApiFunctionIdExtended.IsLeapYear:
                dependency = TypeRefs.BoolType;
                // DateTime.IsLeapYear takes a year number, so the argument must be an integer
                // year.
                result = "DateTime.IsLeapYear(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.IsPathSeparator:
                dependency = TypeRefs.BoolType;
                // This compares the character at the given index with Path.DirectorySeparatorChar,
                // the directory separator.
                result = "(" + exparg.GetText() + "[" + exparg.GetNext().GetText() + "] == Path.DirectorySeparatorChar)";
                break;
            case ApiFunctionIdExtended.ToLowerPlain:
                dependency = TypeRefs.StringType;
                // Lowers the first argument, typed String.
                result = exparg.GetText() + ".ToLower()";
                break;
            case ApiFunctionIdExtended.NowValue:
                dependency = TypeRefs.DateTimeType;
                // Reads the local date and time each time the emitted expression runs.
                result = "DateTime.Now";
                break;
            case ApiFunctionIdExtended.DeleteDirectory:
                eas.AddAssemblyReference("System.IO", null);
                // Directory.Delete with one argument removes only an empty directory.
                result = "Directory.Delete(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.MoveFile:
                eas.AddAssemblyReference("System.IO", null);
                // File.Move takes the source path first and the destination second, in the same
                // order as the arguments.
                result = "File.Move(" + exparg.GetText() + ", " + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.EqualsPlain:
                dependency = TypeRefs.BoolType;
                // Case-sensitive equality through Equals, typed Bool.
                result = exparg.GetText() + ".Equals(" + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.EqualsLowerPlain:
                dependency = TypeRefs.BoolType;
                // Both sides are lowered, so the comparison ignores letter case.
                result = exparg.GetText() + ".ToLower().Equals(" + exparg.GetNext().GetText() + ".ToLower())";
                break;
            case ApiFunctionIdExtended.SetCurrentDirectory:
                // Assigns to the Environment.CurrentDirectory property; untyped.
                result = "Environment.CurrentDirectory = " + exparg.GetText();
                break;
            case ApiFunctionIdExtended.ThreadSleep:
                eas.AddAssemblyReference("System.Threading", null);
                // System.Threading is registered for Thread. Thread.Sleep takes milliseconds, so
                // the argument passes through as a millisecond count.
                result = "Thread.Sleep(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.LengthOf:
            case ApiFunctionIdExtended.LengthOfAlt:
                dependency = TypeRefs.Int32Type;
                // Length of the first argument, typed Int32.
                result = exparg.GetText() + ".Length";
                break;
            case ApiFunctionIdExtended.ConcatValues:
                dependency = TypeRefs.StringType;
                // Joins two arguments with +, typed String.
                result = exparg.GetText() + " + " + exparg.GetNext().GetText();
                break;
            case ApiFunctionIdExtended.CompareToPlain:
                dependency = TypeRefs.Int32Type;
                result = exparg.GetText() + ".CompareTo(" + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.AssignPlain:
                dependency = TypeRefs.StringType;
                // Assignment tagged String, unlike the untyped Assign case.
                result = exparg.GetText() + " = " + exparg.GetNext().GetText();
                break;
            case ApiFunctionIdExtended.AssignNull:
                // Same as SetNull apart from a trailing space in the emitted text.
                result = exparg.GetText() + " = null ";
                break;
            case ApiFunctionIdExtended.CompareLowerPlain:
                dependency = TypeRefs.Int32Type;
                result = exparg.GetText() + ".ToLower().CompareTo(" + exparg.GetNext().GetText() + ".ToLower())";
                break;
            case ApiFunctionIdExtended.ReplaceText:
                dependency = TypeRefs.StringType;
                // Needs three arguments s, a and b, giving s.Replace(a, b).
                result = exparg.GetText() + ".Replace(";
                exparg = exparg.GetNext();
                result = result + exparg.GetText() + ", ";
                exparg = exparg.GetNext();
                result = result + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.NewGuid2:
                dependency = new TypeRef("System.Guid");
                // The one-argument Guid constructor parses its argument from text at run time.
                result = "new Guid(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.LengthOfWide:
                dependency = TypeRefs.Int32Type;
                result = exparg.GetText() + ".Length";
                break;
            case ApiFunctionIdExtended.LowerPlain:
                dependency = TypeRefs.StringType;
                result = exparg.GetText() + ".ToLower()";
                break;
            case ApiFunctionIdExtended.PassThrough:
                dependency = TypeRefs.StringType;
                // Emits the first argument unchanged, tagged String.
                result = exparg.GetText();
                break;
            case ApiFunctionIdExtended.IndexOfPlain:
            case ApiFunctionIdExtended.IndexOfPlainAlt:
                dependency = TypeRefs.Int32Type;
                // Both alternate names emit s.IndexOf(x), typed Int32.
                result = exparg.GetText() + ".IndexOf(" + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.LastIndexOfPlain:
                dependency = TypeRefs.Int32Type;
                result = exparg.GetText() + ".LastIndexOf(" + exparg.GetNext().GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToBoolean:
                dependency = TypeRefs.BoolType;
                // Convert.ToBoolean converts the argument to a bool, typed Bool.
                result = "Convert.ToBoolean(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToDecimalAlt:
                dependency = TypeRefs.DecimalType;
                result = "Convert.ToDecimal(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToDateTimeAlt:
            case ApiFunctionIdExtended.ToDateTimeAltTwo:
            case ApiFunctionIdExtended.ToDateTimeAltThree:
                dependency = TypeRefs.DateTimeType;
                // Three alternate names share one Convert.ToDateTime emission.
                result = "Convert.ToDateTime(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToSingle:
                dependency = TypeRefs.SingleType;
                result = "Convert.ToSingle(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToInt322:
            case ApiFunctionIdExtended.ToInt32Alt:
                dependency = TypeRefs.Int32Type;
                // Convert.ToInt32 performs the conversion, typed Int32.
                result = "Convert.ToInt32(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToInt64:
            case ApiFunctionIdExtended.ToInt64Alt:
                dependency = TypeRefs.Int64Type;
                // Same shape as the Int32 case, for Int64.
                result = "Convert.ToInt64(" + exparg.GetText() + ")";
                break;
            case ApiFunctionIdExtended.ToUpperPlain:
                dependency = TypeRefs.StringType;
                result = exparg.GetText() + ".ToUpper()";
                break;
            case ApiFunctionIdExtended.PassThroughValue:
                dependency = TypeRefs.DateTimeType;
                // Passes the argument through but tags it DateTime, like CopyValue.
                result = exparg.GetText();
                break;
            case ApiFunctionIdExtended.NowValueAlt:
            case ApiFunctionIdExtended.NowValueWide:
                dependency = TypeRefs.DateTimeType;
                result = "DateTime.Now";
                break;
            case ApiFunctionIdExtended.ToStringValue:
                dependency = TypeRefs.StringType;
                result = exparg.GetText() + ".ToString()";
                break;
            case ApiFunctionIdExtended.TrimText:
                dependency = TypeRefs.StringType;
                // Trim removes white space from both ends. The two cases below remove it only at
                // the start or only at the end.
                result = exparg.GetText() + ".Trim()";
                break;
            case ApiFunctionIdExtended.TrimStartText:
                dependency = TypeRefs.StringType;
                result = exparg.GetText() + ".TrimStart()";
                break;

            case ApiFunctionIdExtended.TrimEndText:
                dependency = TypeRefs.StringType;
                result = exparg.GetText() + ".TrimEnd()";
                break;
            case ApiFunctionIdExtended.ToUpperValue:
                dependency = TypeRefs.StringType;
                result = exparg.GetText() + ".ToUpper()";
                break;

            case ApiFunctionIdExtended.HoursPerDay:
                dependency = TypeRefs.Int32Type;
                // The constant cases ignore arguments and emit Int32 literals.
                result = "24";
                break;
            case ApiFunctionIdExtended.MinutesPerHour:
            case ApiFunctionIdExtended.SecondsPerMinute:
                dependency = TypeRefs.Int32Type;
                result = "60";
                break;
            case ApiFunctionIdExtended.MillisecondsPerSecond:
                dependency = TypeRefs.Int32Type;
                result = "1000";
                break;
            case ApiFunctionIdExtended.MinutesPerDay:
                dependency = TypeRefs.Int32Type;
                // 1440 is 24 × 60.
                result = "1440";
                break;
            case ApiFunctionIdExtended.SecondsPerDay:
                dependency = TypeRefs.Int32Type;
                // 86400 is 1440 × 60.
                result = "86400";
                break;
            case ApiFunctionIdExtended.MillisecondsPerDay:
                dependency = TypeRefs.Int32Type;
                // 86400000 is 86400 × 1000, which still fits in Int32.
                result = "86400000";
                break;
        

            // constants
            case ApiFunctionIdExtended.FileShareNone:
            case ApiFunctionIdExtended.FileShareNoneAlt:
                eas.AddAssemblyReference("System.IO", null);
                // These cases register System.IO and emit enum member names, while tagging the
                // node Int32.
                result = "FileShare.None";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.FileShareReadWrite:
                eas.AddAssemblyReference("System.IO", null);
                result = "FileShare.ReadWrite";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.FileShareWrite:
                eas.AddAssemblyReference("System.IO", null);
                result = "FileShare.Write";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.FileShareRead:
                eas.AddAssemblyReference("System.IO", null);
                result = "FileShare.Read";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.FileModeCreate:
                eas.AddAssemblyReference("System.IO", null);
                result = "FileMode.Create";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.FileAccessRead:
                eas.AddAssemblyReference("System.IO", null);
                result = "FileAccess.Read";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.FileAccessReadWrite:
                eas.AddAssemblyReference("System.IO", null);
                result = "FileAccess.ReadWrite";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.FileAccessWrite:
                eas.AddAssemblyReference("System.IO", null);
                result = "FileAccess.Write";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrReadOnly:
                // Each attribute is a single bit, so values combine with | and can be cast to
                // FileAttributes by SetFileAttributes.
                result = "0x00000001";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrHidden:
                result = "0x00000002";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrDirectory:
                result = "0x00000010";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrVolumeId:
                result = "0x00000008";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrArchive:
                result = "0x00000020";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrDevice:
                result = "0x00000040";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrSystem:
                result = "0x00000004";
                dependency = TypeRefs.Int32Type;
                break;
            case ApiFunctionIdExtended.AttrAnyFile:
                // 0x3f is the OR of the six bits 0x01, 0x02, 0x04, 0x08, 0x10 and 0x20.
                // AttrDevice's 0x40 is not part of it.
                result = "0x0000003f";
                dependency = TypeRefs.Int32Type;
                break;
            default:
                // Reached for any index without a case. The call keeps its original name with its
                // arguments joined by commas, for example foo(a, b), or is emitted as the bare
                // name when there are none. A note naming it is reported through eas.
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


        // A case that set no type sends plain text through AppendName; otherwise the text and its
        // TypeRef go through AppendTypedNode.
        if (dependency == null)
             eas.Converter.AppendName(result);
        else
            eas.Converter.AppendTypedNode(result, dependency);
    }




    // The name must be sorted in an ascending order. Thus use
    // Array.IndexOf() to verify
    private static string[] standardSysUtilFunctions = new string[] { 
        "abort", "addexitproc", "addterminateproc", "adjustlinebreaks", "allocmem", "ansicomparefilename", "ansicomparestr", "ansicomparetext", "ansidequotedstr", "ansiextractquotedstr", "ansilastchar", "ansilowercase", "ansilowercasefilename", "ansipos", "ansiquotedstr", "ansisamestr", "ansisametext", "ansistrcomp", "ansistricomp", "ansistrlastchar", "ansistrlcomp", "ansistrlicomp", "ansistrlower", "ansistrpos", "ansistrrscan", "ansistrscan", "ansistrupper", "ansiuppercase", "ansiuppercasefilename", "appendstr", "assignstr", "beep", "booltostr", "bytetocharindex", "bytetocharlen", "bytetype", "callterminateprocs", "changefileext", "charlength", "chartobyteindex", "chartobytelen", "comparemem", "comparestr", "comparetext", "createdir", "createguid", "currentyear", "currtostr", "currtostrf", "date", "datedelta", "datetimetofiledate", "datetimetostr", "datetimetostring", "datetimetosystemtime", "datetimetotimestamp", "datetostr", "dayofweek", "decodedate", "decodedatefully", "decodetime", "deletefile", "directoryexists", "diskfree", "disksize", "disposestr", "dllproc", "encodedate", "encodetime", "exceptionerrormessage", "excludetrailingbackslash", "excludetrailingpathdelimiter", "expandfilename", "expandfilenamecase", "expanduncfilename", "extractfiledir", "extractfiledrive", "extractfileext", "extractfilename", "extractfilepath", "extractrelativepath", "extractshortpathname", "faanyfile", "faarchive", "fadirectory", "fahidden", "falseboolstrs", "fareadonly", "fasymlink", "fasysfile", "favolumeid", "fileage", "fileclose", "filecreate", "filedatetodatetime", "fileexists", "filegetattr", "filegetdate", "fileisreadonly", "fileopen", "fileread", "filesearch", "fileseek", "filesetattr", "filesetdate", "filesetreadonly", "filewrite", "finalizepackage", "findclose", "findcmdlineswitch", "findfirst", "findnext", "floattocurr", "floattodatetime", "floattodecimal", "floattostr", "floattostrf", "floattotext", "floattotextfmt", "fmcreate", "fmopenread", "fmopenreadwrite", "fmopenwrite", "fmsharecompat", "fmsharedenynone", "fmsharedenyread", "fmsharedenywrite", "fmshareexclusive", "fmtloadstr", "fmtstr", "forcedirectories", "format", "formatbuf", "formatcurr", "formatdatetime", "formatfloat", "freeandnil", "getcurrentdir", "getenvironmentvariable", "getfileversion", "getformatsettings", "getlocaleformatsettings", "getmodulename", "getpackagedescription", "getpackageinfo", "gettime", "guidtostring", "hinstance", "hoursperday", "incamonth", "includetrailingbackslash", "includetrailingpathdelimiter", "incmonth", "initializepackage", "interlockeddecrement", "interlockedexchange", "interlockedexchangeadd", "interlockedincrement", "inttohex", "inttostr", "isdelimiter", "isequalguid", "isleapyear", "ispathdelimiter", "isvalidident", "languages", "lastdelimiter", "leadbytes", "loadpackage", "loadstr", "lowercase", "minsperday", "minsperhour", "msecsperday", "msecspersec", "msecstotimestamp", "newstr", "nextcharindex", "now", "nullstr", "outofmemoryerror", "quotedstr", "raiselastoserror", "raiselastwin32error", "removedir", "renamefile", "replacedate", "replacetime", "safeloadlibrary", "samefilename", "sametext", "secsperday", "secspermin", "setcurrentdir", "showexception", "sleep", "stralloc", "strbufsize", "strbytetype", "strcat", "strcharlength", "strcomp", "strcopy", "strdispose", "strecopy", "strend", "strfmt", "stricomp", "stringreplace", "stringtoguid", "strlcat", "strlcomp", "strlcopy", "strlen", "strlfmt", "strlicomp", "strlower", "strmove", "strnew", "strnextchar", "strpas", "strpcopy", "strplcopy", "strpos", "strrscan", "strscan", "strtobool", "strtobooldef", "strtocurr", "strtocurrdef", "strtodate", "strtodatedef", "strtodatetime", "strtodatetimedef", "strtofloat", "strtofloatdef", "strtoint", "strtoint64", "strtoint64def", "strtointdef", "strtotime", "strtotimedef", "strupper", "supports", "syserrormessage", "systemtimetodatetime", "texttofloat", "time", "timestamptodatetime", "timestamptomsecs", "timetostr", "trim", "trimleft", "trimright", "trims", "trueboolstrs", "tryencodedate", "tryencodetime", "tryfloattocurr", "tryfloattodatetime", "trystrtobool", "trystrtocurr", "trystrtodate", "trystrtodatetime", "trystrtofloat", "trystrtoint", "trystrtoint64", "trystrtotime", "unixdatedelta", "unloadpackage", "uppercase", "widecomparestr", "widecomparetext", "widefmtstr", "wideformat", "wideformatbuf", "widelowercase", "widesamestr", "widesametext", "wideuppercase", "win32check", "win32platform", "wraptext"};

}
