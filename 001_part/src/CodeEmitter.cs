/*
 * Turns one parsed member, held as a SymbolEntry, into C# source text. A caller creates the
 * emitter for a symbol, which then links back to it. The caller fills Body through AppendBody,
 * sets flags such as Kind, IsExtern, IsAbstract and IsVirtual, adds any type parameters, and calls
 * Generate. Generate picks one builder for an extern import, constructor, destructor, operator,
 * abstract method or ordinary method. Most builders read the symbol's kind, data type, arguments
 * and suffix text, and put the suffix first with its U_K_N_O_W_N marker replaced by the indent.
 * Most builders also take body text through GetBodyText, so the global stub setting decides
 * whether a body appears as is, appears inside an #if comments block, or is dropped.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;


public class CodeEmitter {
    public string Prefix;
    public int IndentLevel;
    public string Summary;
    public string Remarks;
    public string Suffix;
    /// <summary>
    /// The symbol being emitted, which every builder reads. The constructor and Attach set it and
    /// make the symbol's sub field point back to this emitter.
    /// </summary>
    public SymbolEntry Member;
    public bool IsInterface;
    public bool IsReadOnly;
    /// <summary>
    /// A write-only switch. When ConfigLoader.StubGenerated is on, the stored flag is forced back
    /// to false whatever is assigned. While the stored flag is true, operators, ordinary methods
    /// and stub bodies declare their result variable without the default initializer.
    /// </summary>
    public bool NoBody {
        set {
            noBody = value;
            if (noBody && ConfigLoader.StubGenerated) {
                noBody = false;
            }
        }
    }
    /// <summary>
    /// Links both ways, as the constructor does: the emitter keeps the symbol, and the symbol's sub
    /// field points back to this emitter.
    /// </summary>
    public void Attach(SymbolEntry symbol) {
        Member = symbol;
        Member.sub = this;
    }
    /// <summary>
    /// When set, Generate returns the DllImport declaration and ignores Kind and every other flag
    /// except IsSkipped.
    /// </summary>
    public bool IsExtern = false;
    /// <summary>
    /// This text goes verbatim inside DllImport(...), so it carries its own quote marks.
    /// </summary>
    public string LibraryName = "\"User32.dll\"";
    public string Attributes = null;
    public bool IsNewSlot = false;
    public bool IsVirtual = false;
    /// <summary>
    /// Generate checks this only when neither IsExtern nor Kind 3, 4 or 5 has already chosen a
    /// builder.
    /// </summary>
    public bool IsAbstract = false;
    /// <summary>
    /// Generate checks this before anything else and returns an empty string when it is set.
    /// </summary>
    public bool IsSkipped = false;
    public bool IsOverride = false;
    /// <summary>
    /// Indent in front of the closing brace of BuildAnonymousDelegate. The constructor replaces
    /// this four-space default with twelve spaces.
    /// </summary>
    public string ClosingIndent = "    ";
    /// <summary>
    /// Leading indent for each declaration line and brace the builders write. Statement lines such
    /// as the result declaration and the return line add four more spaces to it.
    /// </summary>
    public string BaseIndent = "   ";
    private bool noBody = false;
    /// <summary>
    /// Null until a type parameter is added or a list is set. Builders write a &lt;...&gt; list
    /// only when this is non-null, so an empty non-null list produces &lt;&gt;.
    /// </summary>
    private ArrayList typeParameters = null;
    /// <summary>
    /// Chooses the builder in Generate: 3 gives a constructor, 4 a destructor and 5 an operator.
    /// The default -1, like any other value, falls through to the abstract or ordinary method path.
    /// </summary>
    public int Kind = -1;
    /// <summary>
    /// Adds an [STAThread] line before an ordinary method, but not while
    /// ProjectConverter.IsDelphiNetMode is set.
    /// </summary>
    public bool IsStaThread = false;
    /// <summary>
    /// When HasInitializer is set, BuildConstructor appends Initializer after the parameter list.
    /// The sentinel string SAME_P_A_RAM instead forwards the constructor's own argument names to
    /// base(...).
    /// </summary>
    public bool HasInitializer = false;
    public string Initializer = null;
    /// <summary>
    /// Collects the member's statements through AppendBody as raw text; the builders add no
    /// indentation to it.
    /// </summary>
    public StringBuilder Body = new StringBuilder();
    /// <summary>
    /// Binds the symbol both ways, like Attach, and resets every flag. NoBody is reset through its
    /// setter, and ClosingIndent is widened to twelve spaces.
    /// </summary>
    public CodeEmitter(SymbolEntry symbol) {
        Member = symbol;
        Member.sub = this;
        IsExtern = false;
        IsNewSlot = false;
        IsVirtual = false;
        IsStaThread = false;
        IsSkipped = false;
        IsAbstract = false;
        IsOverride = false;
        this.NoBody = false;
        ClosingIndent = "            ";
        typeParameters = null;
    }
    /// <summary>
    /// Creates the list on first use, so typeParameters stays null, and no &lt;...&gt; is written,
    /// until a parameter is added.
    /// </summary>
    public void AddTypeParameter(SymbolEntry typeParameter) {
        if (typeParameters == null) {
            typeParameters = new ArrayList();
        }
        typeParameters.Add(typeParameter);
    }
    /// <summary>
    /// Returns the live list, not a copy, or null when no type parameter was ever added or set.
    /// </summary>
    public ArrayList GetTypeParameters() {
        return typeParameters;
    }
    /// <summary>
    /// Stores a shallow clone of parameters, which must be non-null. The previous list is cleared
    /// first, so a caller still holding it from GetTypeParameters sees it become empty.
    /// </summary>
    public void SetTypeParameters(ArrayList parameters) {
        if (typeParameters != null) {
            typeParameters.Clear();
            typeParameters = null;
        }
        typeParameters = (ArrayList)parameters.Clone();
    }
    public void AppendBody(string text) {
        this.Body.Append(text);
    }
    /// <summary>
    /// Writes an attribute line and a public static extern signature ending in ");" and a blank
    /// line, with no body. When ProjectConverter.IsDelphiNetMode is set and the symbol has a
    /// suffix, the suffix replaces the DllImport line, with its marker turned into the indent.
    /// Otherwise the DllImport line uses LibraryName.
    /// </summary>
    private string BuildExternDeclaration() {
        StringBuilder builder = new StringBuilder();
        string indent = BaseIndent;
        if (ProjectConverter.IsDelphiNetMode) {
            if (Member.suffix != null) {
                string header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
                builder.Append(header);
            } else {
                builder.Append(indent).Append("[ DllImport(").Append(LibraryName).Append(")]\r\n");
            }
        } else {
            builder.Append(indent).Append("[ DllImport(").Append(LibraryName).Append(")]\r\n");
        }
        builder.Append(indent).Append("public static extern ");
        // Only KindGeneric symbols get a real return type; every other kind is written as void.
        // When IsEffectivelyStatic is true, the rank text from BuildArrayRank for the symbol's
        // size follows the type.
        if (Member.kind == SymbolTable.KindGeneric) {
            builder.Append(DesignerValueFormatter.GetTypeExpression(Member.dataType));
            if (Member.IsEffectivelyStatic()) {
                builder.Append(DesignerValueFormatter.BuildArrayRank(Member.GetSize()));
            }
        } else {
            builder.Append("void");
        }
        builder.Append(" ").Append(Member.qualifiedName);
        builder.Append("(");
        // Parameters are written as type and name joined by commas, without the ref or out markers
        // the other builders add. A null argument list gives ().
        if (Member.arguments != null) {
            SymbolEntry argument = null;
            for (int i = 0; i < Member.arguments.Count; i++) {
                argument = (SymbolEntry)Member.arguments[i];
                builder.Append(DesignerValueFormatter.GetTypeExpression(argument.dataType));
                if (argument.IsEffectivelyStatic()) {
                    builder.Append(DesignerValueFormatter.BuildArrayRank(argument.GetSize()));
                }
                builder.Append(" ").Append(argument.qualifiedName);
                if (i != Member.arguments.Count - 1) {
                    builder.Append(", ");
                }
            }
        }
        builder.Append(");\r\n\r\n");
        return builder.ToString();
    }
    /// <summary>
    /// Builds one signature line ending in ");", with generic type parameters and ref or out
    /// markers. When a suffix exists, its re-indented text comes first and the indent is written
    /// again after it.
    /// </summary>
    public string BuildDelegateDeclaration() {
        string indent = BaseIndent;
        string text = indent;
        if (Member.suffix != null) {
            string header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
            text = header + indent;
        }
        if (Member.kind == SymbolTable.KindGeneric) {
            text += DesignerValueFormatter.GetTypeExpression(Member.dataType);
            if (Member.IsEffectivelyStatic()) {
                text += DesignerValueFormatter.BuildArrayRank(Member.GetSize());
            }
        } else {
            text += "void";
        }
        text += " ";
        text += Member.qualifiedName;
        // Type parameter names are joined with ", " inside <>. No where clauses are written here,
        // unlike in Generate.
        if (typeParameters != null) {
            text += "<";
            SymbolEntry typeParameter = null;
            for (int i = 0; i < typeParameters.Count; i++) {
                typeParameter = (SymbolEntry)typeParameters[i];
                text += typeParameter.qualifiedName;
                if (i < typeParameters.Count - 1) {
                    text += ", ";
                }
            }
            text += ">";
        }
        text += "(";
        if (Member.arguments != null) {
            SymbolEntry argument = null;
            for (int i = 0; i < Member.arguments.Count; i++) {
                argument = (SymbolEntry)Member.arguments[i];
                // IsGetter marks a parameter as ref and IsSetter marks it as out. IsGetter is
                // tested first, so a symbol that answers both becomes ref.
                if (argument.IsGetter()) {
                    text += "ref ";
                } else if (argument.IsSetter()) {
                    text += "out ";
                }
                text += DesignerValueFormatter.GetTypeExpression(argument.dataType);
                if (argument.IsEffectivelyStatic()) {
                    text += DesignerValueFormatter.BuildArrayRank(argument.GetSize());
                }
                text += " ";
                text += argument.qualifiedName;
                if (i != Member.arguments.Count - 1) {
                    text += ", ";
                }
            }
        }
        text += ");\r\n";
        return text;
    }
    /// <summary>
    /// Writes a comment line "//@ Destructor name(args)", then "~Type(args)" and a braced body from
    /// GetBodyText. The type after the tilde comes from the symbol's data type, while the comment
    /// uses its qualified name. The suffix, if any, goes before both.
    /// </summary>
    public string BuildDestructor() {
        string indent = BaseIndent;
        string text = indent;
        text += "~";
        text += DesignerValueFormatter.GetTypeExpression(Member.dataType);
        text += "(";
        string comment = indent;
        comment = comment + "//@ Destructor  " + Member.qualifiedName + "(";
        // argumentList collects the same ref or out markers and names, without types, for the
        // comment line. Each entry starts with a space, so arguments x and y give " x,  y".
        string argumentList = "";
        if (Member.arguments != null) {
            SymbolEntry argument = null;
            for (int i = 0; i < Member.arguments.Count; i++) {
                argument = (SymbolEntry)Member.arguments[i];
                if (argument.IsGetter()) {
                    text += "ref ";
                    argumentList += "ref ";
                } else if (argument.IsSetter()) {
                    text += "out ";
                    argumentList += "out ";
                }
                text += DesignerValueFormatter.GetTypeExpression(argument.dataType);
                if (argument.IsEffectivelyStatic()) {
                    text += DesignerValueFormatter.BuildArrayRank(argument.GetSize());
                }
                text += " ";
                argumentList += " ";
                text += argument.qualifiedName;
                argumentList += argument.qualifiedName;
                if (i != Member.arguments.Count - 1) {
                    text += ", ";
                    argumentList += ", ";
                }
            }
        }
        text += ")";
        comment += argumentList;
        comment += ")\r\n";
        text += "\r\n";
        text = text + indent + "{\r\n";
        text += this.GetBodyText();
        text = text + indent + "}\r\n";
        text = comment + text;
        if (Member.suffix != null) {
            string header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
            text = header + text;
        }
        return text;
    }
    /// <summary>
    /// Writes a commented constructor with an optional initializer. When any argument has a prefix,
    /// which serves as its default value, the shorter forwarding overloads follow. A nonzero result
    /// for bit 128 of the symbol's visibility makes the modifier static; any other value gives
    /// public.
    /// </summary>
    public string BuildConstructor() {
        string indent = BaseIndent;
        string text = indent;
        if ((Member.visibility & 128) != 0) {
            text += "static ";
        } else {
            text += "public ";
        }
        text += DesignerValueFormatter.GetTypeExpression(Member.dataType);
        text += "(";
        string comment = indent;
        comment = comment + "//Constructor  " + Member.qualifiedName + "(";
        string argumentList = "";
        StringBuilder overloads = new StringBuilder();
        if (Member.arguments != null) {
            // The overloads are built from text as it stands at this point, "modifier Type(",
            // before any parameter is appended, so each overload writes its own parameter list.
            if (this.HasDefaultArguments) {
                this.AppendConstructorOverloads(text, overloads);
            }
            SymbolEntry argument = null;
            for (int i = 0; i < Member.arguments.Count; i++) {
                argument = (SymbolEntry)Member.arguments[i];
                if (argument.IsGetter()) {
                    text += "ref ";
                    argumentList += "ref ";
                } else if (argument.IsSetter()) {
                    text += "out ";
                    argumentList += "out ";
                }
                text += DesignerValueFormatter.GetTypeExpression(argument.dataType);
                if (argument.IsEffectivelyStatic()) {
                    text += DesignerValueFormatter.BuildArrayRank(argument.GetSize());
                }
                text += " ";
                argumentList += " ";
                text += argument.qualifiedName;
                argumentList += argument.qualifiedName;
                if (i != Member.arguments.Count - 1) {
                    text += ", ";
                    argumentList += ", ";
                }
            }
        }
        text += ")";
        comment += argumentList;
        // With the SAME_P_A_RAM sentinel, the typeless argumentList goes to base. For parameters x
        // and y that reads " : base( x,  y)"; with no parameters it reads " : base() ". Any other
        // non-null Initializer follows " : " verbatim, and a null one adds nothing.
        if (HasInitializer) {
            if (Initializer == "SAME_P_A_RAM") {
                if (argumentList == "") {
                    text += " : base() ";
                } else {
                    text = text + " : base(" + argumentList + ")";
                }
            } else if (Initializer != null) {
                text = text + " : " + Initializer;
            }
        }
        comment += ")\r\n";
        text += "\r\n";
        text = text + indent + "{\r\n";
        text += this.GetBodyText();
        text = text + indent + "}\r\n";
        // Final order: suffix, comment line, signature, braced body, then the forwarding
        // overloads.
        text = comment + text;
        if (Member.suffix != null) {
            string header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
            text = header + text;
        }
        if (overloads.Length > 0) {
            text += overloads.ToString();
        }
        return text;
    }
    /// <summary>
    /// Writes an abstract signature ending in ");" with no body. A symbol at depth 1 becomes public
    /// static abstract, and any other depth public abstract. Type parameters are listed without
    /// constraints, and the suffix is placed first.
    /// </summary>
    private string BuildAbstractMethod() {
        string indent = BaseIndent;
        string text = indent;
        if (Member.depth == 1) {
            text += "public static ";
        } else {
            text += "public ";
        }
        text += "abstract ";
        if (Member.kind == SymbolTable.KindGeneric) {
            text += DesignerValueFormatter.GetTypeExpression(Member.dataType);
            if (Member.IsEffectivelyStatic()) {
                text += DesignerValueFormatter.BuildArrayRank(Member.GetSize());
            }
        } else {
            text += "void";
        }
        text += " ";
        text += Member.qualifiedName;
        if (typeParameters != null) {
            text += "<";
            SymbolEntry typeParameter = null;
            for (int i = 0; i < typeParameters.Count; i++) {
                typeParameter = (SymbolEntry)typeParameters[i];
                text += typeParameter.qualifiedName;
                if (i < typeParameters.Count - 1) {
                    text += ", ";
                }
            }
            text += ">";
        }
        text += "(";
        if (Member.arguments != null) {
            SymbolEntry argument = null;
            for (int i = 0; i < Member.arguments.Count; i++) {
                argument = (SymbolEntry)Member.arguments[i];
                if (argument.IsGetter()) {
                    text += "ref ";
                } else if (argument.IsSetter()) {
                    text += "out ";
                }
                text += DesignerValueFormatter.GetTypeExpression(argument.dataType);
                if (argument.IsEffectivelyStatic()) {
                    text += DesignerValueFormatter.BuildArrayRank(argument.GetSize());
                }
                text += " ";
                text += argument.qualifiedName;
                if (i != Member.arguments.Count - 1) {
                    text += ", ";
                }
            }
        }
        text += ");\r\n";
        if (Member.suffix != null) {
            string header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
            text = header + text;
        }
        return text;
    }
    /// <summary>
    /// Writes a public static operator whose body declares result, runs the body text and returns
    /// result. For implicit and explicit, the keyword comes before "operator" and the data type
    /// follows it as the conversion target. Every other name keeps the data type as the return type
    /// and is translated by MapOperator, so "add" gives "T operator +(".
    /// </summary>
    private string BuildOperator() {
        string indent = BaseIndent;
        string text = indent;
        text += "public static ";
        if (Member.qualifiedName.ToLower().Equals("implicit") || Member.qualifiedName.ToLower().Equals("explicit")) {
            text += Member.qualifiedName.ToLower();
            text += " operator ";
            text += DesignerValueFormatter.GetTypeExpression(Member.dataType);
        } else {
            text += DesignerValueFormatter.GetTypeExpression(Member.dataType);
            text += " operator ";
            text += this.MapOperator(Member.qualifiedName);
        }
        text += "(";
        SymbolEntry argument;
        int i;
        if (Member.arguments != null) {
            argument = null;
            for (i = 0; i < Member.arguments.Count; i++) {
                argument = (SymbolEntry)Member.arguments[i];
                if (argument.IsGetter()) {
                    text += "ref ";
                } else if (argument.IsSetter()) {
                    text += "out ";
                }
                text += DesignerValueFormatter.GetTypeExpression(argument.dataType);
                if (argument.IsEffectivelyStatic()) {
                    text += DesignerValueFormatter.BuildArrayRank(argument.GetSize());
                }
                text += " ";
                text += argument.qualifiedName;
                if (i != Member.arguments.Count - 1) {
                    text += ", ";
                }
            }
        }
        text += ")\r\n";
        text = text + indent + "{\r\n";
        string resultLine = null;
        // For KindGeneric, result gets GetDefaultInitializer's value. It is left unassigned when
        // that value is null or empty, or when noBody is set.
        if (Member.kind == SymbolTable.KindGeneric) {
            resultLine = BaseIndent + "    ";
            resultLine += DesignerValueFormatter.GetTypeExpression(Member.dataType);
            if (Member.IsEffectivelyStatic()) {
                resultLine += DesignerValueFormatter.BuildArrayRank(Member.GetSize());
            }
            string initializer = DesignerValueFormatter.GetDefaultInitializer(Member);
            if (initializer == null || initializer.Length == 0) {
                resultLine += " result;\r\n";
            } else if (noBody) {
                resultLine += " result;\r\n";
            } else {
                resultLine = resultLine + " result = " + initializer + ";\r\n";
            }
            text += resultLine;
        }
        // Here the return line is written for every kind of symbol, not only KindGeneric.
        text += this.GetBodyText();
        resultLine = "";
        resultLine = BaseIndent + "    ";
        resultLine += "return result;\r\n";
        text += resultLine;
        text = text + indent + "}\r\n\r\n";
        if (Member.suffix != null) {
            string header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
            text = header + text;
        }
        return text;
    }
    public void Reset() {
    }
    /// <summary>
    /// Produces only the inner statements of a body, one level deeper than BaseIndent, with no
    /// signature or braces. For KindGeneric, a result declaration comes before GetBodyText and a
    /// return line after it. The suffix is indented to that deeper level and placed first.
    /// </summary>
    public string BuildStubBody() {
        string indent = BaseIndent + "    ";
        string text = "";
        string resultLine = "";
        string initializer;
        if (Member.kind == SymbolTable.KindGeneric) {
            resultLine = indent;
            resultLine += DesignerValueFormatter.GetTypeExpression(Member.dataType);
            if (Member.IsEffectivelyStatic()) {
                resultLine += DesignerValueFormatter.BuildArrayRank(Member.GetSize());
            }
            initializer = DesignerValueFormatter.GetDefaultInitializer(Member);
            if (initializer == null || initializer.Length == 0) {
                resultLine += " result;\r\n";
            } else if (noBody) {
                resultLine += " result;\r\n";
            } else {
                resultLine = resultLine + " result = " + initializer + ";\r\n";
            }
            text += resultLine;
        }
        text += this.GetBodyText();
        resultLine = "";
        if (Member.kind == SymbolTable.KindGeneric) {
            resultLine = indent;
            resultLine += "return result;\r\n";
            text += resultLine;
        }
        string header;
        if (Member.suffix != null) {
            header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
            text = header + text;
        }
        return text;
    }
    /// <summary>
    /// True as soon as one argument has a non-null prefix, which the overload builders use as that
    /// argument's default value. False for a null or empty argument list.
    /// </summary>
    private bool HasDefaultArguments {
        get {
            if (Member.arguments != null) {
                foreach (SymbolEntry argument in Member.arguments) {
                    if (argument.prefix != null) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Writes one chaining constructor for each trailing default. used starts at the number of
    /// leading arguments without a prefix. Each pass emits a constructor taking the first used
    /// arguments, with an empty body, that forwards through this(...) to the next longer form and
    /// passes the next argument's prefix as its value. For arguments a, b with prefix 0, and c with
    /// prefix 1, used starts at 1. The passes give (a) : this(a, 0) and then (a, b) : this(a, b,
    /// 1).
    /// </summary>
    private void AppendConstructorOverloads(string header, StringBuilder output) {
        SymbolEntry argument = null;
        if (Member.arguments != null) {
            int count = Member.arguments.Count;
            int used = 0;
            foreach (SymbolEntry candidate in Member.arguments) {
                if (candidate.prefix != null) {
                    break;
                }
                used++;
            }
            int i, j;
            // The loop stops once used reaches count, so the full signature is never repeated
            // here; the caller writes that one itself.
            while (used <= count - 1) {
                output.Append(header);
                for (i = 0; i < used; i++) {
                    argument = (SymbolEntry)Member.arguments[i];
                    if (argument.IsGetter()) {
                        output.Append("ref ");
                    } else if (argument.IsSetter()) {
                        output.Append("out ");
                    }
                    output.Append(DesignerValueFormatter.GetTypeExpression(argument.dataType));
                    if (argument.IsEffectivelyStatic()) {
                        output.Append(DesignerValueFormatter.BuildArrayRank(argument.GetSize()));
                    }
                    output.Append(" ");
                    output.Append(argument.qualifiedName);
                    if (i != used - 1) {
                        output.Append(", ");
                    }
                }
                output.Append(")\r\n");
                output.Append(BaseIndent);
                output.Append("  ");
                output.Append(" : ");
                output.Append("this");
                output.Append("(");
                // Incrementing before the forwarding list makes the call one argument longer than
                // this overload. Only the last forwarded slot uses a prefix; earlier slots pass
                // the parameter names through.
                used++;
                for (j = 0; j < used; j++) {
                    argument = (SymbolEntry)Member.arguments[j];
                    if (j == used - 1) {
                        output.Append(argument.prefix);
                    } else {
                        output.Append(argument.qualifiedName);
                        output.Append(", ");
                    }
                }
                output.Append(")\r\n");
                output.Append(BaseIndent);
                output.Append("{\r\n");
                output.Append(BaseIndent);
                output.Append("}\r\n\r\n");
            }
        }
    }
    /// <summary>
    /// Uses the same scheme as the constructor overloads, but each shorter method calls the method
    /// by name inside its body instead of using a this(...) initializer. "return" comes before the
    /// call only for KindGeneric. The header already holds modifiers, return type, name, type
    /// parameters and "(", as Generate built them.
    /// </summary>
    private void AppendMethodOverloads(string header, StringBuilder output) {
        SymbolEntry argument = null;
        if (Member.arguments != null) {
            int count = Member.arguments.Count;
            int used = 0;
            foreach (SymbolEntry candidate in Member.arguments) {
                if (candidate.prefix != null) {
                    break;
                }
                used++;
            }
            int i, j;
            while (used <= count - 1) {
                output.Append(header);
                for (i = 0; i < used; i++) {
                    argument = (SymbolEntry)Member.arguments[i];
                    if (argument.IsGetter()) {
                        output.Append("ref ");
                    } else if (argument.IsSetter()) {
                        output.Append("out ");
                    }
                    output.Append(DesignerValueFormatter.GetTypeExpression(argument.dataType));
                    if (argument.IsEffectivelyStatic()) {
                        output.Append(DesignerValueFormatter.BuildArrayRank(argument.GetSize()));
                    }
                    output.Append(" ");
                    output.Append(argument.qualifiedName);
                    if (i != used - 1) {
                        output.Append(", ");
                    }
                }
                output.Append(")\r\n");
                output.Append(BaseIndent);
                output.Append("{\r\n");
                output.Append(BaseIndent);
                output.Append("    ");
                if (Member.kind == SymbolTable.KindGeneric) {
                    output.Append("return ");
                }
                output.Append(Member.qualifiedName);
                output.Append("(");
                used++;
                for (j = 0; j < used; j++) {
                    argument = (SymbolEntry)Member.arguments[j];
                    if (j == used - 1) {
                        output.Append(argument.prefix);
                    } else {
                        output.Append(argument.qualifiedName);
                        output.Append(", ");
                    }
                }
                output.Append(");\r\n");
                output.Append(BaseIndent);
                output.Append("}\r\n\r\n");
            }
        }
    }
    /// <summary>
    /// Renders the member as an inline delegate(...) expression. Member.arguments must be non-null,
    /// because it is read without a check. Body is used directly, bypassing GetBodyText, so the
    /// stub setting has no effect here. ClosingIndent sets the indent of the closing brace, and no
    /// semicolon or line break follows it.
    /// </summary>
    public string BuildAnonymousDelegate() {
        string text = "delegate(";
        SymbolEntry argument = null;
        for (int i = 0; i < Member.arguments.Count; i++) {
            argument = (SymbolEntry)Member.arguments[i];
            if (argument.IsGetter()) {
                text += "ref ";
            } else if (argument.IsSetter()) {
                text += "out ";
            }
            text += DesignerValueFormatter.GetTypeExpression(argument.dataType);
            if (argument.IsEffectivelyStatic()) {
                text += DesignerValueFormatter.BuildArrayRank(argument.GetSize());
            }
            text += " ";
            text += argument.qualifiedName;
            if (i != Member.arguments.Count - 1) {
                text += ", ";
            }
        }
        text += ") {\r\n";
        text += this.Body.ToString();
        text = text + ClosingIndent + "}";
        return text;
    }
    /// <summary>
    /// Formats "return Name(arguments);" with the caller's argument text inserted verbatim; null
    /// arguments give an empty call.
    /// </summary>
    public string BuildReturnCall(string arguments) {
        StringBuilder builder = new StringBuilder();
        builder.Append("return ");
        builder.Append(Member.qualifiedName);
        builder.Append("(");
        if (arguments != null) {
            builder.Append(arguments);
        }
        builder.Append(");\r\n");
        return builder.ToString();
    }
    /// <summary>
    /// Same as BuildReturnCall but without the return keyword.
    /// </summary>
    public string BuildCall(string arguments) {
        StringBuilder builder = new StringBuilder();
        builder.Append(Member.qualifiedName);
        builder.Append("(");
        if (arguments != null) {
            builder.Append(arguments);
        }
        builder.Append(");\r\n");
        return builder.ToString();
    }
    /// <summary>
    /// The order of the checks sets precedence. A skipped member yields an empty string whatever
    /// else is set, IsExtern wins over Kind, Kind 3 to 5 win over IsAbstract, and only then is an
    /// ordinary method built.
    /// </summary>
    public string Generate() {
        if (IsSkipped) {
            return "";
        }
        if (IsExtern) {
            return this.BuildExternDeclaration();
        }
        if (Kind == 3) {
            return this.BuildConstructor();
        }
        if (Kind == 4) {
            return this.BuildDestructor();
        }
        if (Kind == 5) {
            return this.BuildOperator();
        }
        if (IsAbstract) {
            return this.BuildAbstractMethod();
        }
        StringBuilder overloads = new StringBuilder();
        string indent = BaseIndent;
        string text = indent;
        if (IsStaThread && !ProjectConverter.IsDelphiNetMode) {
            text += "[STAThread]\r\n";
            text += indent;
        }
        // Depth 1 forces public static, override and virtual members are public, and any other
        // member takes its modifier from ModifierText for its visibility. If both IsOverride and
        // IsVirtual are set, both keywords are written.
        if (Member.depth == 1) {
            text += "public static ";
        } else if (IsOverride || IsVirtual) {
            text += "public ";
        } else {
            text += ModifierText.GetModifierText(Member.visibility);
        }
        if (IsOverride) {
            text += "override ";
        }
        if (IsVirtual) {
            text += "virtual ";
        }
        if (Member.kind == SymbolTable.KindGeneric) {
            text += DesignerValueFormatter.GetTypeExpression(Member.dataType);
            if (Member.IsEffectivelyStatic()) {
                text += DesignerValueFormatter.BuildArrayRank(Member.GetSize());
            }
        } else {
            text += "void";
        }
        text += " ";
        text += Member.qualifiedName;
        string constraints = null;
        SymbolEntry typeParameter;
        int i;
        TypeRef argsType;
        string originalNote;
        bool hasOriginalNote;
        ConstructorInfo[] constructors;
        ParameterInfo[] parameters;
        string argsTypeName, parameterTypeName;
        int j;
        SymbolEntry originalArgument;
        int k;
        SymbolEntry argument;
        int m;
        string resultLine, initializer, header, trailer;
        // Each type parameter with a non-null tag adds a where line, indented two spaces past the
        // base indent. These lines go after the closing parenthesis and before the opening brace.
        if (typeParameters != null) {
            text += "<";
            typeParameter = null;
            for (i = 0; i < typeParameters.Count; i++) {
                typeParameter = (SymbolEntry)typeParameters[i];
                text += typeParameter.qualifiedName;
                if (i < typeParameters.Count - 1) {
                    text += ", ";
                }
                if (typeParameter.tag != null) {
                    if (constraints == null) {
                        constraints = "";
                    }
                    constraints = constraints + indent + "  where " + typeParameter.qualifiedName + " : " + typeParameter.tag + "\r\n";
                }
            }
            text += ">";
        }
        text += "(";
        argsType = null;
        originalNote = indent + "// Note: the original parameters are ";
        hasOriginalNote = false;
        // With a CLR type attached, the parameter list comes from that type's first constructor
        // instead of the symbol's arguments. For a delegate type, whose constructor takes an
        // object and an IntPtr, this yields "System.Object Sender" followed by an event-args
        // parameter named _e.
        if (Member.clrType != null) {
            constructors = Member.clrType.GetConstructors();
            if (constructors != null) {
                parameters = constructors[0].GetParameters();
                argsTypeName = Member.clrType.FullName;
                // A full name ending in Handler loses those seven characters, so XHandler becomes
                // X. If the TypeRef for XArgs reports IsLoaded, the parameter type is written as
                // X; otherwise it is written as XArgs. Names without the Handler ending use
                // System.EventArgs.
                if (argsTypeName.EndsWith("Handler")) {
                    argsTypeName = argsTypeName.Substring(0, argsTypeName.Length - 7);
                    argsType = new TypeRef(argsTypeName + "Args");
                    if (argsType.resolved.IsLoaded) {
                        argsType = new TypeRef(argsTypeName);
                    } else {
                        argsTypeName += "Args";
                    }
                } else {
                    argsTypeName = "System.EventArgs";
                }
                parameterTypeName = null;
                if (parameters != null) {
                    // Object parameters become Sender, Sender1 and so on, and IntPtr parameters
                    // take the event-args type and become _e, _e1 and so on. Any other parameter
                    // keeps its reflected type and name. The number is the parameter's position,
                    // so an object parameter in position 1 is named Sender1.
                    for (j = 0; j < parameters.Length; j++) {
                        parameterTypeName = parameters[j].ParameterType.FullName;
                        if (parameterTypeName.Equals("System.Object")) {
                            text = text + parameterTypeName + " ";
                            if (j == 0) {
                                text += "Sender";
                            } else {
                                text = text + "Sender" + j.ToString();
                            }
                        } else if (parameterTypeName.EndsWith("System.IntPtr")) {
                            text = text + argsTypeName + " ";
                            if (j == 0) {
                                text += "_e";
                            } else {
                                text = text + "_e" + j.ToString();
                            }
                        } else {
                            text = text + parameterTypeName + " ";
                            text += parameters[j].Name;
                        }
                        if (j != parameters.Length - 1) {
                            text += ", ";
                        }
                    }
                }
            }
            // Here the symbol's own arguments are only recorded for a comment line. That note is
            // added to the output only when there are two or more arguments.
            if (Member.arguments != null) {
                originalArgument = null;
                for (k = 0; k < Member.arguments.Count; k++) {
                    originalArgument = (SymbolEntry)Member.arguments[k];
                    if (originalArgument.IsGetter()) {
                        originalNote += "ref ";
                    } else if (originalArgument.IsSetter()) {
                        originalNote += "out ";
                    }
                    originalNote += DesignerValueFormatter.GetTypeExpression(originalArgument.dataType);
                    if (originalArgument.IsEffectivelyStatic()) {
                        originalNote += DesignerValueFormatter.BuildArrayRank(originalArgument.GetSize());
                    }
                    originalNote += " ";
                    originalNote += originalArgument.qualifiedName;
                    if (k != Member.arguments.Count - 1) {
                        originalNote += ", ";
                    }
                }
                if (Member.arguments.Count > 1) {
                    hasOriginalNote = true;
                }
            }
        } else if (Member.arguments != null) {
            // Without a CLR type, the symbol's arguments form the signature. Trailing arguments
            // with default values produce forwarding overloads from the header text built so far.
            if (this.HasDefaultArguments) {
                this.AppendMethodOverloads(text, overloads);
            }
            argument = null;
            for (m = 0; m < Member.arguments.Count; m++) {
                argument = (SymbolEntry)Member.arguments[m];
                if (argument.IsGetter()) {
                    text += "ref ";
                } else if (argument.IsSetter()) {
                    text += "out ";
                }
                text += DesignerValueFormatter.GetTypeExpression(argument.dataType);
                if (argument.IsEffectivelyStatic()) {
                    text += DesignerValueFormatter.BuildArrayRank(argument.GetSize());
                }
                text += " ";
                text += argument.qualifiedName;
                if (m != Member.arguments.Count - 1) {
                    text += ", ";
                }
            }
        }
        text += ")\r\n";
        if (constraints != null) {
            text += constraints;
        }
        text = text + indent + "{\r\n";
        resultLine = null;
        if (Member.kind == SymbolTable.KindGeneric) {
            resultLine = BaseIndent + "    ";
            resultLine += DesignerValueFormatter.GetTypeExpression(Member.dataType);
            if (Member.IsEffectivelyStatic()) {
                resultLine += DesignerValueFormatter.BuildArrayRank(Member.GetSize());
            }
            initializer = DesignerValueFormatter.GetDefaultInitializer(Member);
            if (initializer == null || initializer.Length == 0) {
                resultLine += " result;\r\n";
            } else if (noBody) {
                resultLine += " result;\r\n";
            } else {
                resultLine = resultLine + " result = " + initializer + ";\r\n";
            }
            text += resultLine;
        }
        text += this.GetBodyText();
        resultLine = "";
        if (Member.kind == SymbolTable.KindGeneric) {
            resultLine = BaseIndent + "    ";
            resultLine += "return result;\r\n";
            text += resultLine;
        }
        // Final order: suffix, the optional note on the original parameters, the method, the
        // forwarding overloads, and then the caption, re-indented the same way as the suffix.
        text = text + indent + "}\r\n\r\n";
        if (hasOriginalNote) {
            // originalNote has no line break of its own, so one is added between it and the
            // method.
            text = originalNote + "\r\n" + text;
        }
        if (Member.suffix != null) {
            header = Member.suffix.Replace("U_K_N_O_W_N ", indent);
            text = header + text;
        }
        if (overloads.Length > 0) {
            text += overloads.ToString();
        }
        if (Member.caption != null) {
            trailer = Member.caption.Replace("U_K_N_O_W_N ", indent);
            text += trailer;
        }
        return text;
    }
    /// <summary>
    /// Without stub generation, the collected Body is returned as is. With it, MethodStatus 2 keeps
    /// the body inside an #if comments ... #endif block, which the compiler skips unless that
    /// symbol is defined. Any other status drops the body.
    /// </summary>
    private string GetBodyText() {
        string text = "";
        if (!ConfigLoader.StubGenerated) {
            text = this.Body.ToString();
        } else if (ConfigLoader.MethodStatus == 2) {
            text = "#if comments\r\n";
            text += this.Body.ToString();
            text += "#endif\r\n";
        }
        return text;
    }
    /// <summary>
    /// Looks up the lower-cased name in the first column of OperatorTable and returns the matching
    /// second column. The 30 by 2 array has a Length of 60, so halving it gives the 30 rows to
    /// scan. An unknown name comes back lower-cased.
    /// </summary>
    private string MapOperator(string name) {
        name = name.ToLower();
        for (int count = OperatorTable.Length / 2, i = 0; i < count; i++) {
            if (name.Equals(OperatorTable[i, 0])) {
                return OperatorTable[i, 1];
            }
        }
        return name;
    }
    /// <summary>
    /// Name and symbol pairs, filled once by the static constructor.
    /// </summary>
    private static string[,] OperatorTable;
    /// <summary>
    /// Builds the name-to-symbol table. Some names map to themselves, so MapOperator returns them
    /// the same as a miss. divide and intdivide share "/", and logicalxor and bitwisexor share
    /// "xor".
    /// </summary>
    static CodeEmitter() {
        string[,] table = new string[30, 2];
        table[0, 0] = "implicit";
        table[0, 1] = "implicit";
        table[1, 0] = "explicit";
        table[1, 1] = "explicit";
        table[2, 0] = "negative";
        table[2, 1] = "-";
        table[3, 0] = "positive";
        table[3, 1] = "+";
        table[4, 0] = "inc";
        table[4, 1] = "++";
        table[5, 0] = "dec";
        table[5, 1] = "--";
        table[6, 0] = "logicalnot";
        table[6, 1] = "!";
        table[7, 0] = "bitwisenot";
        table[7, 1] = "~";
        table[8, 0] = "trunc";
        table[8, 1] = "trunc";
        table[9, 0] = "round";
        table[9, 1] = "round";
        table[10, 0] = "equal";
        table[10, 1] = "==";
        table[11, 0] = "notequal";
        table[11, 1] = "!=";
        table[12, 0] = "greaterthan";
        table[12, 1] = ">";
        table[13, 0] = "greaterthanorequal";
        table[13, 1] = ">=";
        table[14, 0] = "lessthan";
        table[14, 1] = "<";
        table[15, 0] = "lessthanorequal";
        table[15, 1] = "<=";
        table[16, 0] = "add";
        table[16, 1] = "+";
        table[17, 0] = "subtract";
        table[17, 1] = "-";
        table[18, 0] = "multiply";
        table[18, 1] = "*";
        table[19, 0] = "divide";
        table[19, 1] = "/";
        table[20, 0] = "intdivide";
        table[20, 1] = "/";
        table[21, 0] = "modulus";
        table[21, 1] = "%";
        table[22, 0] = "shiftleft";
        table[22, 1] = "<<";
        table[23, 0] = "shiftright";
        table[23, 1] = ">>";
        table[24, 0] = "logicaland";
        table[24, 1] = "&&";
        table[25, 0] = "logicalor";
        table[25, 1] = "||";
        table[26, 0] = "logicalxor";
        table[26, 1] = "xor";
        table[27, 0] = "bitwiseand";
        table[27, 1] = "&";
        table[28, 0] = "bitwiseor";
        table[28, 1] = "|";
        table[29, 0] = "bitwisexor";
        table[29, 1] = "xor";
        CodeEmitter.OperatorTable = table;
    }
}
