/*
 * Translates calls to Pascal built-in routines into C# expression or statement text and pushes
 * that text back onto the converter's operand stack. Translate pushes the argument chain, then
 * TranslateFunction pops it. TranslateFunction first offers the call to a handler table built from
 * the "System" unit, and otherwise picks a case by the name's position in a sorted name array. Two
 * Hashtables carry state across calls on one instance: Append, Rewrite and Reset record which
 * generated stream variable stands for each file-variable text, and later calls such as Close,
 * Eof, Read and Write look that name up. Any exception inside a case falls back to an unchanged
 * call with a note.
 */
using System;
using System.Collections;

/// <summary>
/// Instances hold state: the stream tables grow with every Append, Rewrite and Reset translated, so
/// a file variable resolves to the same generated stream name only within one instance.
/// </summary>
public class PascalToCSharpTranslator : IFunctionTranslator
{
    #region Constructor

    /// <summary>
    /// Builds the handler table once, from the unit that TypeRegistry.LoadUnit returns for
    /// "System". TranslateFunction tries this table before its own switch, so a name the table
    /// handles never reaches the cases below.
    /// </summary>
    public PascalToCSharpTranslator()
    {
        this.functionTable = new FunctionTableHandler(TypeRegistry.LoadUnit("System"));
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Checks only functionNames and never consults functionTable; -1 is read as not found. A true
    /// result does not promise a dedicated case: "addr" is listed but has no case of its own, so it
    /// reaches the default branch and gets a note.
    /// </summary>
    public bool IsSupportedFunction(string name)
    {
        int index = DesignerValueFormatter.BinarySearchIndex(functionNames, name);
        return index != -1;
    }

    /// <summary>
    /// The argument chain is pushed onto the converter's operand stack with its count, because
    /// TranslateFunction pops the count and removes the first node from that stack rather than
    /// taking the chain as a parameter. A null chain pushes nothing and selects hasArguments false,
    /// so nothing is popped later.
    /// </summary>
    public void Translate(string name, UnitConverter converter, TokenNode arguments)
    {
        TokenNode firstArgument = arguments;
        if (arguments != null)
        {
            converter.Converter.AppendChainAndCount(arguments);
        }
        if (firstArgument != null)
        {
            TranslateFunction(name, converter, true);
        }
        else
        {
            TranslateFunction(name, converter, false);
        }
    }

    /// <summary>
    /// Produces one C# fragment for the call and hands it to the converter. For Read, ReadLn, Write
    /// and WriteLn, statements for every target except the last are written straight out as lines
    /// through AppendLine. hasArguments must match what Translate pushed: true pops the count and
    /// the first node, while false leaves the stack alone, with arg null and argCount 0.
    /// </summary>
    public void TranslateFunction(string name, UnitConverter converter, bool hasArguments)
    {
        if (functionTable != null)
        {
            // When the handler table claims the name, control returns here, before any operand has
            // been popped by this method.
            if (this.functionTable.TryInvoke(name, converter, hasArguments))
            {
                return;
            }
        }

        // The position found in functionNames is cast straight to ApiFunctionId, so each array
        // position is read as the enum value of the same order; adding or removing a name shifts
        // the meaning of every later position.
        int index = DesignerValueFormatter.BinarySearchIndex(functionNames, name);
        ApiFunctionId functionId = (ApiFunctionId)index;
        string result = null;
        string argText = null;
        string streamName = null;
        string call = null;
        int argCount = 0;
        TokenNode arg = null;
        if (hasArguments)
        {
            // PopOperandCount gives how many arguments Translate pushed, and RemoveNodeAt with
            // that count takes out the first node of the chain; the rest are reached through
            // GetNext. Dec, Inc and Halt also use argCount to choose their form.
            argCount = converter.Converter.PopOperandCount();
            arg = converter.Converter.RemoveNodeAt(argCount);
        }
        int count = 0;
        // firstArg keeps the head of the chain because several cases advance arg while building
        // text; the catch block rebuilds the unchanged call from it.
        TokenNode firstArg = arg;
        // resultType stays null for cases that produce statements, such as Append, Break or Close.
        // The final step then pushes untyped text instead of a typed node.
        TypeRef resultType = null;
        TypeRef argType = null;
        // Any exception raised while a case builds its text sends control to the catch block,
        // which emits the call as written, with a note, instead of a translation.
        try
        {
            switch (functionId)
            {
                case ApiFunctionId.Abs:
                    // Abs keeps the argument's own descriptor, so Abs of an Int32 value stays
                    // typed Int32 rather than being widened.
                    resultType = arg.GetDescriptor();
                    result = "Math.Abs(" + arg.GetText() + ")";
                    break;
                case ApiFunctionId.Append:
                    // The System.IO reference is added before any text is built, so it stays
                    // recorded even if a later step in this case throws.
                    converter.AddAssemblyReference("System.IO", null);
                    // A file-variable text gets a writer name the first time Append or Rewrite
                    // sees it, numbered by the writer table's size at that moment. Example: with
                    // two files already recorded, a new F gives "StreamWriter _W_2 =
                    // F.AppendText()", and a later Append(F) emits "_W_2 = F.AppendText()" without
                    // a second declaration.
                    count = this.streamWriters.Count;
                    argText = arg.GetText();
                    if (this.streamWriters.ContainsKey(argText))
                    {
                        streamName = (this.streamWriters[argText] as string);
                        result = streamName + " = ";
                        result = result + argText + ".AppendText()";
                    }
                    else
                    {
                        streamName = "_W_" + count;
                        result = "StreamWriter " + streamName + " = ";
                        result = result + argText + ".AppendText()";
                        this.streamWriters[argText] = streamName;
                    }
                    break;
                case ApiFunctionId.ArcTan:
                    resultType = TypeRefs.DoubleType;
                    // FormatConvertedValue with TypeKind.Double prepares the argument as a double
                    // before Math.Atan. Cos, Exp, Ln, Round, Sin, Sqr and Sqrt follow the same
                    // pattern.
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    result = "Math.Atan(" + argText + ")";
                    break;
                case ApiFunctionId.Assert:
                    converter.AddAssemblyReference("System.Diagnostics", null);
                    // The optional second argument becomes the Debug.Assert message: Assert(x > 0,
                    // 'bad') gives "Debug.Assert(x > 0, 'bad')". With a single argument, the call
                    // closes right after the condition.
                    result = "Debug.Assert(" + arg.GetText();
                    arg = arg.GetNext();
                    if (arg != null)
                    {
                        result += ", ";
                        result += arg.GetText();
                    }
                    result += ")";
                    break;
                case ApiFunctionId.Assigned:
                    resultType = TypeRefs.BoolType;
                    // Assigned becomes a null comparison typed bool, so Assigned(p) gives "(p !=
                    // null)".
                    result = "(" + arg.GetText() + " != null)";
                    break;
                case ApiFunctionId.AssignFile:
                    converter.AddAssemblyReference("System.IO", null);
                    // AssignFile(F, name) turns the file variable into a FileInfo. That is the
                    // object the Append, Rewrite, Reset, Erase and Rename cases then call
                    // AppendText, CreateText, OpenText, Delete and MoveTo on.
                    result = arg.GetText() + " = new FileInfo(" + arg.GetNext().GetText() + ")";
                    break;
                case ApiFunctionId.Break:
                    result = "break";
                    break;
                case ApiFunctionId.ChDir:
                    result = "Environment.CurrentDirectory = " + arg.GetText();
                    break;
                case ApiFunctionId.Ord:
                    // Ord and Chr are plain casts: Ord(c) gives "(int)(c)" and Chr(65) gives
                    // "(char)(65)".
                    result = "(int)(" + arg.GetText() + ")";
                    resultType = TypeRefs.Int32Type;
                    break;
                case ApiFunctionId.Chr:
                    result = "(char)(" + arg.GetText() + ")";
                    resultType = TypeRefs.CharType;
                    break;
                case ApiFunctionId.CmdLine:
                    result = "Environment.CommandLine";
                    resultType = TypeRefs.StringType;
                    break;
                case ApiFunctionId.Close:
                case ApiFunctionId.CloseFile:
                    argText = arg.GetText();
                    // A file never opened through Append, Rewrite or Reset on this instance has no
                    // stream name. A warning comment line is then written at the current indent
                    // and the call passes through unchanged. Writers are checked before readers,
                    // so a text recorded in both tables closes its writer.
                    if (!this.streamWriters.ContainsKey(argText) && !this.streamReaders.ContainsKey(argText))
                    {
                        converter.AppendLine(converter.Indent + "//Warning: unsupport Close");
                        result = name + "(" + arg.GetText() + ")";
                        break;
                    }
                    if (this.streamWriters.ContainsKey(argText))
                    {
                        streamName = (this.streamWriters[argText] as string);
                    }
                    else
                    {
                        streamName = (this.streamReaders[argText] as string);
                    }
                    result = streamName + ".Close()";
                    break;
                case ApiFunctionId.CompToCurrency:
                    result = "Convert.ToDecimal(" + arg.GetText() + ")";
                    resultType = TypeRefs.DecimalType;
                    break;
                case ApiFunctionId.CompToDouble:
                    result = "Convert.ToDouble(" + arg.GetText() + ")";
                    resultType = TypeRefs.DoubleType;
                    break;
                case ApiFunctionId.Continue:
                    result = "continue";
                    resultType = null;
                    break;
                case ApiFunctionId.Concat:
                    // Concat joins every argument with " + ", so Concat(a, b, c) gives "a + b +
                    // c", typed string. Because result starts as "", an empty chain yields empty
                    // text.
                    resultType = TypeRefs.StringType;
                    result = "";
                    while (arg != null)
                    {
                        result += arg.GetText();
                        arg = arg.GetNext();
                        if (arg != null)
                        {
                            result += " + ";
                        }
                    }
                    break;
                case ApiFunctionId.Copy:
                    resultType = arg.GetDescriptor();
                    // For a plain string, Pascal's 1-based start becomes 0-based through the
                    // emitted " - 1": Copy(s, 3, 2) gives "s.Substring(3 - 1 ,2)". Arrays and
                    // other types fall through to an unchanged Copy call with a note.
                    if (resultType.kind == TypeKind.String && !resultType.IsArray)
                    {
                        result = arg.GetText();
                        result += ".Substring(";
                        result = result + arg.GetNext().GetText() + " - 1 ,";
                        arg = arg.GetNext();
                        result = result + arg.GetNext().GetText() + ")";
                        break;
                    }
                    result = "Copy(" + arg.GetText() + ", " + arg.GetNext().GetText();
                    arg = arg.GetNext();
                    result = result + ", " + arg.GetNext().GetText() + ")";
                    converter.ReportNote("Unsupported function or procedure: '" + name + "'");
                    break;
                case ApiFunctionId.Dec:
                    // Dec picks its form by argument count: Dec(i) gives "i -= 1" and Dec(i, 5)
                    // gives "i -= 5". Any other count leaves result null.
                    if (argCount == 1)
                    {
                        result = arg.GetText() + " -= 1";
                    }
                    else if (argCount == 2)
                    {
                        result = arg.GetText() + " -= " + arg.GetNext().GetText();
                    }
                    break;
                case ApiFunctionId.Delete:
                    // Delete is emitted as a reassignment from Remove, with the start shifted to
                    // 0-based: Delete(s, 3, 2) gives "s = s.Remove(3 - 1, 2)".
                    result = arg.GetText() + " = " + arg.GetText() + ".Remove(";
                    arg = arg.GetNext();
                    result += arg.GetText() + " - 1";
                    arg = arg.GetNext();
                    result += ", ";
                    result += arg.GetText();
                    result += ")";
                    break;
                case ApiFunctionId.Cos:
                    resultType = TypeRefs.DoubleType;
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    result = "Math.Cos(" + argText + ")";
                    break;
                case ApiFunctionId.Default:
                    resultType = arg.GetDescriptor();
                    result = "default(" + arg.GetText() + ")";
                    break;
                case ApiFunctionId.Eof:
                    {
                        // baseStream names the stream whose Position is compared with its Length.
                        // A recorded file uses its generated stream name, looking at writers
                        // first; otherwise the file-variable text itself is followed by
                        // ".BaseStream". Example: F recorded as _R_0 gives
                        // "(_R_0.BaseStream.Position >= _R_0.BaseStream.Length)".
                        string baseStream;
                        argText = arg.GetText();
                        if (this.streamWriters.ContainsKey(argText) || this.streamReaders.ContainsKey(argText))
                        {
                            if (this.streamWriters.ContainsKey(argText))
                            {
                                streamName = (this.streamWriters[argText] as string);
                            }
                            else
                            {
                                streamName = (this.streamReaders[argText] as string);
                            }
                            baseStream = streamName + ".BaseStream";
                        }
                        else
                        {
                            baseStream = argText + ".BaseStream";
                        }
                        resultType = TypeRefs.BoolType;
                        result = "(" + baseStream + ".Position >= " + baseStream + ".Length)";
                        break;
                    }
                case ApiFunctionId.Erase:
                    result = arg.GetText() + ".Delete()";
                    break;
                case ApiFunctionId.Exclude:
                    {
                        argType = arg.GetDescriptor();
                        // A trailing "()" is cut from the handler text so that a method reference,
                        // not a call, is emitted: "Form1.Click()" becomes "Form1.Click".
                        string handler = arg.GetNext().GetText();
                        if (handler.EndsWith("()"))
                        {
                            handler = handler.Substring(0, handler.Length - 2);
                        }
                        // Three forms follow. If the event's type resolves and its name ends in
                        // "Handler", that name is the delegate type, as in "b.OnClick -= new
                        // EventHandler(h)". If instead the handler is declared as a function or
                        // generic symbol, the delegate name is built from the event text. Any
                        // other case emits a bare "-=".
                        if (argType.resolved != null)
                        {
                            if (argType.Name.EndsWith("Handler"))
                            {
                                result = string.Concat(new string[]
                                {
                                    arg.GetText(),
                                    " -= new ",
                                    argType.Name,
                                    "(",
                                    handler,
                                    ")"
                                });
                            }
                            else
                            {
                                SymbolEntry entry = arg.GetNext().GetDeclaration();
                                if (entry != null && (entry.kind == SymbolTable.KindGeneric || entry.kind == SymbolTable.KindFunction))
                                {
                                    string eventName = arg.GetText();
                                    // Only the last dotted segment of the event text is kept:
                                    // "btn.OnClick" becomes "OnClick", so the delegate emitted is
                                    // "OnClickHandler".
                                    int dotIndex = eventName.LastIndexOf(".");
                                    if (dotIndex != -1)
                                    {
                                        eventName = eventName.Substring(dotIndex + 1);
                                    }
                                    result = string.Concat(new string[]
                                    {
                                        arg.GetText(),
                                        " -= new ",
                                        eventName,
                                        "Handler(",
                                        handler,
                                        ")"
                                    });
                                }
                                else
                                {
                                    result = arg.GetText() + " -= " + handler;
                                }
                            }
                        }
                        else
                        {
                            // When the event type is unresolved, the delegate wraps the handler's
                            // qualified name from its declaration instead of the stripped handler
                            // text.
                            SymbolEntry entry = arg.GetNext().GetDeclaration();
                            if (entry != null && (entry.kind == SymbolTable.KindGeneric || entry.kind == SymbolTable.KindFunction))
                            {
                                string eventName = arg.GetText();
                                int dotIndex = eventName.LastIndexOf(".");
                                if (dotIndex != -1)
                                {
                                    eventName = eventName.Substring(dotIndex + 1);
                                }
                                result = string.Concat(new string[]
                                {
                                    arg.GetText(),
                                    " -= new ",
                                    eventName,
                                    "Handler(",
                                    entry.qualifiedName,
                                    ")"
                                });
                            }
                            else
                            {
                                result = arg.GetText() + " -= " + handler;
                            }
                        }
                        break;
                    }
                case ApiFunctionId.Exit:
                    // Inside a scope of kind KindGeneric, Exit emits "return result"; elsewhere it
                    // emits a bare "return". No argument passed to Exit is used.
                    if (converter.TypeContext.currentScope != null && converter.TypeContext.currentScope.kind == SymbolTable.KindGeneric)
                    {
                        result = "return result";
                    }
                    else
                    {
                        result = "return";
                    }
                    break;
                case ApiFunctionId.Exp:
                    resultType = TypeRefs.DoubleType;
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    result = "Math.Exp(" + argText + ")";
                    break;
                case ApiFunctionId.ErrOutput:
                    // ErrOutput, Output and Input map to the console's error, output and input
                    // writers, typed by a TypeRef built from the full framework type name.
                    resultType = new TypeRef("System.IO.TextWriter");
                    result = "Console.Error";
                    break;
                case ApiFunctionId.FilePos:
                    argText = arg.GetText();
                    // This uses the same lookup as Eof: the generated stream name if either table
                    // holds the file, writers first, else the raw text. The result is typed Int64
                    // to match Stream.Position, which is a long.
                    if (this.streamWriters.ContainsKey(argText) || this.streamReaders.ContainsKey(argText))
                    {
                        if (this.streamWriters.ContainsKey(argText))
                        {
                            streamName = (this.streamWriters[argText] as string);
                        }
                        else
                        {
                            streamName = (this.streamReaders[argText] as string);
                        }
                        result = streamName + ".BaseStream.Position";
                    }
                    else
                    {
                        result = argText + ".BaseStream.Position";
                    }
                    resultType = TypeRefs.Int64Type;
                    break;
                case ApiFunctionId.FileSize:
                    // FileSize uses the same lookup as FilePos and reads the stream's Length, also
                    // a long, so it is typed Int64.
                    argText = arg.GetText();
                    if (this.streamWriters.ContainsKey(argText) || this.streamReaders.ContainsKey(argText))
                    {
                        if (this.streamWriters.ContainsKey(argText))
                        {
                            streamName = (this.streamWriters[argText] as string);
                        }
                        else
                        {
                            streamName = (this.streamReaders[argText] as string);
                        }
                        result = streamName + ".BaseStream.Length";
                    }
                    else
                    {
                        result = argText + ".BaseStream.Length";
                    }
                    resultType = TypeRefs.Int64Type;
                    break;
                case ApiFunctionId.Flush:
                    argText = arg.GetText();
                    // Flush consults only the writer table, since Append and Rewrite are what
                    // record writers; a file not recorded there calls Flush on its own text.
                    if (this.streamWriters.ContainsKey(argText))
                    {
                        streamName = (this.streamWriters[argText] as string);
                        result = streamName + ".Flush()";
                    }
                    else
                    {
                        result = argText + ".Flush()";
                    }
                    resultType = TypeRefs.Int32Type;
                    break;
                case ApiFunctionId.GetDir:
                    // GetDir uses only its second argument, the target, and ignores the drive:
                    // GetDir(0, s) gives "s = Environment.CurrentDirectory".
                    result = arg.GetNext().GetText() + " = Environment.CurrentDirectory";
                    break;
                case ApiFunctionId.Halt:
                    resultType = TypeRefs.VoidType;
                    result = "Environment.Exit(";
                    // argCount is 0 when no arguments were pushed, which gives
                    // "Environment.Exit(0)"; Halt(2) gives "Environment.Exit(2)".
                    if (argCount == 0)
                    {
                        result += "0";
                    }
                    else
                    {
                        result += arg.GetText();
                    }
                    result += ")";
                    break;
                case ApiFunctionId.High:
                    // Int32 is set first and then overridden by each branch. Arrays report their
                    // upper bound of dimension 0 at run time. Integer kinds give the type's
                    // maximum, typed as that kind, so a Byte argument gives "Byte.MaxValue". Any
                    // other kind passes through with a note.
                    resultType = TypeRefs.Int32Type;
                    argType = arg.GetDescriptor();
                    if (argType.IsArray)
                    {
                        result = arg.GetText() + ".GetUpperBound(0)";
                        break;
                    }
                    if (argType.kind == TypeKind.Int16)
                    {
                        result = "Int16.MaxValue";
                        resultType = TypeRefs.Int16Type;
                        break;
                    }
                    if (argType.kind == TypeKind.Int32)
                    {
                        result = "Int32.MaxValue";
                        resultType = TypeRefs.Int32Type;
                        break;
                    }
                    if (argType.kind == TypeKind.Int64)
                    {
                        result = "Int64.MaxValue";
                        resultType = TypeRefs.Int64Type;
                        break;
                    }
                    if (argType.kind == TypeKind.Byte)
                    {
                        result = "Byte.MaxValue";
                        resultType = TypeRefs.ByteType;
                        break;
                    }
                    converter.ReportNote("Unsupported function: 'High'");
                    result = "High(" + arg.GetText() + ")";
                    break;
                case ApiFunctionId.Inc:
                    // Inc(i) gives "i ++" and Inc(i, 5) gives "i += 5"; any other argument count
                    // leaves result null.
                    if (argCount == 1)
                    {
                        result = arg.GetText() + " ++";
                    }
                    else if (argCount == 2)
                    {
                        result = arg.GetText() + " += " + arg.GetNext().GetText();
                    }
                    break;
                case ApiFunctionId.Include:
                    {
                        // This mirrors Exclude with "+=", with one difference. When the event type
                        // resolves but its name does not end in "Handler", the OnXxxHandler form
                        // is used without checking the handler's declaration, so that path never
                        // emits a bare "+=".
                        argType = arg.GetDescriptor();
                        string handler = arg.GetNext().GetText();
                        if (handler.EndsWith("()"))
                        {
                            handler = handler.Substring(0, handler.Length - 2);
                        }
                        if (argType.resolved != null)
                        {
                            if (argType.Name.EndsWith("Handler"))
                            {
                                result = string.Concat(new string[]
                                {
                                    arg.GetText(),
                                    " += new ",
                                    argType.Name,
                                    "(",
                                    handler,
                                    ")"
                                });
                            }
                            else
                            {
                                string eventName = arg.GetText();
                                int dotIndex = eventName.LastIndexOf(".");
                                if (dotIndex != -1)
                                {
                                    eventName = eventName.Substring(dotIndex + 1);
                                }
                                result = string.Concat(new string[]
                                {
                                    arg.GetText(),
                                    " += new ",
                                    eventName,
                                    "Handler(",
                                    handler,
                                    ")"
                                });
                            }
                        }
                        else
                        {
                            SymbolEntry entry = arg.GetNext().GetDeclaration();
                            if (entry != null && (entry.kind == SymbolTable.KindFunction || entry.kind == SymbolTable.KindGeneric))
                            {
                                string eventName = arg.GetText();
                                int dotIndex = eventName.LastIndexOf(".");
                                if (dotIndex != -1)
                                {
                                    eventName = eventName.Substring(dotIndex + 1);
                                }
                                result = string.Concat(new string[]
                                {
                                    arg.GetText(),
                                    " += new ",
                                    eventName,
                                    "Handler(",
                                    entry.qualifiedName,
                                    ")"
                                });
                            }
                            else
                            {
                                result = arg.GetText() + " += " + handler;
                            }
                        }
                        break;
                    }
                case ApiFunctionId.Input:
                    resultType = new TypeRef("System.IO.TextReader");
                    result = "Console.In";
                    break;
                case ApiFunctionId.Insert:
                    {
                        resultType = TypeRefs.UntypedType;
                        // The inserted text is the first argument, the target string the second,
                        // and the position the third, shifted to 0-based. Insert(sub, s, 3) gives
                        // "s = s.Insert(3 - 1, sub)". The two GetNext steps move past the target
                        // to the position.
                        string inserted = arg.GetText();
                        argText = arg.GetNext().GetText();
                        result = argText + " = " + argText + ".Insert(";
                        arg = arg.GetNext();
                        arg = arg.GetNext();
                        string position = arg.GetText() + " - 1";
                        result = result + position + ", " + inserted + ")";
                        break;
                    }
                case ApiFunctionId.Int:
                    result = "Convert.ToInt32(" + arg.GetText() + ")";
                    resultType = TypeRefs.Int32Type;
                    break;
                case ApiFunctionId.Length:
                    resultType = TypeRefs.Int32Type;
                    // Length relies on the argument exposing a Length member, which both C#
                    // strings and arrays do.
                    result = arg.GetText() + ".Length";
                    break;
                case ApiFunctionId.Ln:
                    resultType = TypeRefs.DoubleType;
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    result = "Math.Log(" + argText + ")";
                    break;
                case ApiFunctionId.Low:
                    resultType = TypeRefs.Int32Type;
                    // Low mirrors High, using GetLowerBound(0) for arrays and MinValue for the
                    // integer kinds, typed as that kind.
                    argType = arg.GetDescriptor();
                    if (argType.IsArray)
                    {
                        result = arg.GetText() + ".GetLowerBound(0)";
                        break;
                    }
                    if (argType.kind == TypeKind.Int16)
                    {
                        result = "Int16.MinValue";
                        resultType = TypeRefs.Int16Type;
                        break;
                    }
                    if (argType.kind == TypeKind.Int32)
                    {
                        result = "Int32.MinValue";
                        resultType = TypeRefs.Int32Type;
                        break;
                    }
                    if (argType.kind == TypeKind.Int64)
                    {
                        result = "Int64.MinValue";
                        resultType = TypeRefs.Int64Type;
                        break;
                    }
                    if (argType.kind == TypeKind.Byte)
                    {
                        result = "Byte.MinValue";
                        resultType = TypeRefs.ByteType;
                        break;
                    }
                    converter.ReportNote("Unsupported function: 'Low'");
                    result = "Low(" + arg.GetText() + ")";
                    break;
                case ApiFunctionId.MaxInt:
                    result = "Int32.MaxValue";
                    resultType = TypeRefs.Int32Type;
                    break;
                case ApiFunctionId.MaxLongInt:
                    result = "Int64.MaxValue";
                    resultType = TypeRefs.Int64Type;
                    break;
                case ApiFunctionId.MkDir:
                    converter.AddAssemblyReference("System.IO", null);
                    result = "Directory.CreateDirectory(" + arg.GetText() + ")";
                    break;
                case ApiFunctionId.New:
                    resultType = arg.GetDescriptor();
                    // New(p) allocates through the descriptor of p, using ToFullString for the
                    // type text: a variable whose descriptor prints as Foo gives "p = new Foo()".
                    result = arg.GetText() + " = new " + resultType.ToFullString() + "()";
                    break;
                case ApiFunctionId.OleStrToString:
                    // OleStrToString keeps the argument text as it is, typed string.
                    result = arg.GetText();
                    resultType = TypeRefs.StringType;
                    break;
                case ApiFunctionId.OleStrToStrVar:
                    // OleStrToStrVar(src, dest) becomes the assignment "dest = src".
                    result = arg.GetNext().GetText() + " = " + arg.GetText();
                    break;
                case ApiFunctionId.Output:
                    result = "Console.Out";
                    resultType = new TypeRef("System.IO.TextWriter");
                    break;
                case ApiFunctionId.Pi:
                    result = "Math.PI";
                    resultType = TypeRefs.DoubleType;
                    break;
                case ApiFunctionId.Pos:
                    // The operands swap places. Pos(sub, s) becomes (s.IndexOf(sub) + 1).
                    result = "(" + arg.GetNext().GetText() + ".IndexOf(" + arg.GetText() + ") + 1)";
                    // IndexOf returns -1 when the text is absent, so the emitted value is 0 for no
                    // match and 1 for a match at the start. This is the 1-based numbering Pos
                    // uses.
                    resultType = TypeRefs.Int32Type;
                    break;
                case ApiFunctionId.Pred:
                    // Pred and Succ emit plain arithmetic on the argument text and are typed
                    // Int32, whatever the argument's own type.
                    result = arg.GetText() + " - 1";
                    resultType = TypeRefs.Int32Type;
                    break;
                case ApiFunctionId.Random:
                    // With an argument, the argument is the exclusive upper bound and the
                    // result is an int. Without one, the result is a double.
                    if (hasArguments)
                    {
                        // A new System.Random is constructed at each translated call site.
                        result = "(new System.Random()).Next(" + arg.GetText() + ")";
                        resultType = TypeRefs.Int32Type;
                        break;
                    }
                    result = "(new System.Random()).NextDouble()";
                    resultType = TypeRefs.DoubleType;
                    break;
                case ApiFunctionId.Read:
                    // Read with no arguments reads one character from the console.
                    if (arg == null)
                    {
                        result = "Console.In.Read()";
                        break;
                    }
                    argType = arg.GetDescriptor();
                    // The first argument counts as a target variable when its type name is known
                    // and lies outside System.IO; the reads then come from the console. Otherwise
                    // the first argument is the file: it is mapped to its reader name if Reset
                    // recorded one, and then skipped.
                    if (argType.Name != null && !argType.Name.StartsWith("System.IO"))
                    {
                        call = "Console.In.Read()";
                    }
                    else
                    {
                        argText = arg.GetText();
                        if (this.streamReaders.ContainsKey(argText))
                        {
                            streamName = (this.streamReaders[argText] as string);
                            call = streamName + ".Read()";
                        }
                        else
                        {
                            call = argText + ".Read()";
                        }
                        arg = arg.GetNext();
                    }
                    // Each remaining target gets "v = call". All but the last are written at once
                    // as separate lines, and the last becomes the result. Read(F, a, b), with F
                    // recorded as _R_0, emits the line "a = _R_0.Read();" and returns "b =
                    // _R_0.Read()". With only a file argument, the bare call is returned.
                    if (arg != null)
                    {
                        while (arg != null)
                        {
                            result = arg.GetText() + " = " + call;
                            arg = arg.GetNext();
                            if (arg != null)
                            {
                                converter.AppendLine(converter.Indent + result + ";");
                                result = "";
                            }
                        }
                    }
                    else
                    {
                        result = call;
                    }
                    break;
                case ApiFunctionId.ReadLn:
                    // ReadLn is typed string on every path, including when the result is an
                    // assignment statement.
                    resultType = TypeRefs.StringType;
                    if (arg == null)
                    {
                        result = "Console.In.ReadLine()";
                        break;
                    }
                    argType = arg.GetDescriptor();
                    // This splits the arguments as Read does, but calls ReadLine. ReadLn(s), with
                    // s a string variable, gives "s = Console.In.ReadLine()".
                    if (argType.Name != null && !argType.Name.StartsWith("System.IO"))
                    {
                        call = "Console.In.ReadLine()";
                    }
                    else
                    {
                        argText = arg.GetText();
                        if (this.streamReaders.ContainsKey(argText))
                        {
                            streamName = (this.streamReaders[argText] as string);
                            call = streamName + ".ReadLine()";
                        }
                        else
                        {
                            call = argText + ".ReadLine()";
                        }
                        arg = arg.GetNext();
                    }
                    if (arg != null)
                    {
                        while (arg != null)
                        {
                            result = arg.GetText() + " = " + call;
                            arg = arg.GetNext();
                            if (arg != null)
                            {
                                converter.AppendLine(converter.Indent + result + ";");
                                result = "";
                            }
                        }
                    }
                    else
                    {
                        result = call;
                    }
                    break;
                case ApiFunctionId.Rename:
                    // Rename(F, 'b.txt') becomes a FileInfo move, giving "F.MoveTo('b.txt')".
                    result = arg.GetText() + ".MoveTo(" + arg.GetNext().GetText() + ")";
                    break;
                case ApiFunctionId.Reset:
                    converter.AddAssemblyReference("System.IO", null);
                    // Reader names are numbered by the reader table's size, apart from the writer
                    // numbering. The first file gives "StreamReader _R_0 = F.OpenText()", and a
                    // second Reset of the same F emits "_R_0 = F.OpenText()".
                    count = this.streamReaders.Count;
                    argText = arg.GetText();
                    if (this.streamReaders.ContainsKey(argText))
                    {
                        streamName = (this.streamReaders[argText] as string);
                        result = streamName + " = ";
                        result = result + argText + ".OpenText()";
                    }
                    else
                    {
                        streamName = "_R_" + count;
                        result = "StreamReader " + streamName + " = ";
                        result = result + argText + ".OpenText()";
                        this.streamReaders[argText] = streamName;
                    }
                    break;
                case ApiFunctionId.Rewrite:
                    converter.AddAssemblyReference("System.IO", null);
                    // Rewrite shares the writer table and the _W_ numbering with Append.
                    // Rewrite(F) followed by Append(F) declares _W_n once and then reassigns it
                    // from AppendText.
                    count = this.streamWriters.Count;
                    argText = arg.GetText();
                    if (this.streamWriters.ContainsKey(argText))
                    {
                        streamName = (this.streamWriters[argText] as string);
                        result = streamName + " = ";
                        result = result + argText + ".CreateText()";
                    }
                    else
                    {
                        streamName = "_W_" + count;
                        result = "StreamWriter " + streamName + " = ";
                        result = result + argText + ".CreateText()";
                        this.streamWriters[argText] = streamName;
                    }
                    break;
                case ApiFunctionId.RmDir:
                    converter.AddAssemblyReference("System.IO", null);
                    result = "Directory.Delete(" + arg.GetText() + ")";
                    break;
                case ApiFunctionId.Round:
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    result = "Math.Round(" + argText + ")";
                    resultType = TypeRefs.DoubleType;
                    break;
                case ApiFunctionId.Seek:
                    argText = arg.GetText();
                    // Seek consults only the reader table and positions from the stream's start.
                    // Seek(F, 10), with F recorded as _R_0, gives "_R_0.BaseStream.Seek(10,
                    // SeekOrigin.Begin)", typed Int64 because Stream.Seek returns a long.
                    if (this.streamReaders.ContainsKey(argText))
                    {
                        streamName = (this.streamReaders[argText] as string);
                        result = streamName + ".BaseStream.Seek";
                    }
                    else
                    {
                        result = argText + ".BaseStream.Seek";
                    }
                    result = result + "(" + arg.GetNext().GetText() + ", SeekOrigin.Begin)";
                    converter.AddAssemblyReference("System.IO", null);
                    resultType = TypeRefs.Int64Type;
                    break;
                case ApiFunctionId.Sin:
                    resultType = TypeRefs.DoubleType;
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    result = "Math.Sin(" + argText + ")";
                    break;
                case ApiFunctionId.SizeOf:
                    resultType = TypeRefs.Int32Type;
                    result = arg.GetText();
                    // Argument text already in parentheses is not wrapped again: "(x)" gives
                    // "sizeof(x)", and "T" gives "sizeof(T)".
                    if (result.StartsWith("("))
                    {
                        result = "sizeof" + result;
                        break;
                    }
                    result = "sizeof(" + result + ")";
                    break;
                case ApiFunctionId.Sqr:
                    resultType = TypeRefs.DoubleType;
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    // Sqr squares through Math.Pow with exponent 2, so the result is a double even
                    // for integer arguments.
                    result = "Math.Pow(" + argText + ", 2)";
                    break;
                case ApiFunctionId.Sqrt:
                    resultType = TypeRefs.DoubleType;
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.Double);
                    result = "Math.Sqrt(" + argText + ")";
                    break;
                case ApiFunctionId.Str:
                    argText = arg.GetText();
                    // Str(x, s) becomes "s = x.ToString()", with the second argument as the
                    // target.
                    result = arg.GetNext().GetText() + " = " + argText + ".ToString()";
                    break;
                case ApiFunctionId.StringOfChar:
                    argText = arg.GetText();
                    // StringOfChar('-', 3) gives "new String('-', 3)", the String(char, int)
                    // constructor that repeats the character.
                    result = "new String(" + argText + ", " + arg.GetNext().GetText() + ")";
                    resultType = TypeRefs.StringType;
                    break;
                case ApiFunctionId.StringToOleStr:
                    // StringToOleStr and StringToWideChar both reduce to the first argument
                    // converted to string text; StringToWideChar's further arguments are not used.
                    result = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.String);
                    resultType = TypeRefs.StringType;
                    break;
                case ApiFunctionId.StringToWideChar:
                    argText = DesignerValueFormatter.FormatConvertedValue(arg, TypeKind.String);
                    result = argText;
                    resultType = TypeRefs.StringType;
                    break;
                case ApiFunctionId.Succ:
                    result = arg.GetText() + " + 1";
                    resultType = TypeRefs.Int32Type;
                    break;
                case ApiFunctionId.Trunc:
                    // A cast to long drops the fractional part toward zero, as Trunc does: 3.7
                    // gives 3 and -3.7 gives -3.
                    result = "(long)(";
                    result = result + arg.GetText() + ")";
                    resultType = TypeRefs.Int64Type;
                    break;
                case ApiFunctionId.SetLength:
                    resultType = TypeRefs.VoidType;
                    // For arrays, SetLength(a, n) becomes "a = new Name[n]", a fresh allocation,
                    // where Name is the descriptor's Name text. Other types get a Length
                    // assignment and a note.
                    if (arg.GetDescriptor().IsArray)
                    {
                        result = string.Concat(new string[]
                        {
                            arg.GetText(),
                            " = new ",
                            arg.GetDescriptor().Name,
                            "[",
                            arg.GetNext().GetText(),
                            "]"
                        });
                        break;
                    }
                    result = arg.GetText() + ".Length = " + arg.GetNext().GetText();
                    converter.ReportNote("Unsupported function or procedure: '" + name + "'");
                    break;
                case ApiFunctionId.ParamCount:
                    resultType = TypeRefs.Int32Type;
                    // Environment.GetCommandLineArgs puts the program name at index 0, so
                    // subtracting 1 counts only the parameters. ParamStr indexes the same array,
                    // so ParamStr(1) is the first parameter and ParamStr(0) the program.
                    result = "(Environment.GetCommandLineArgs().Length - 1)";
                    break;
                case ApiFunctionId.ParamStr:
                    resultType = TypeRefs.StringType;
                    result = "Environment.GetCommandLineArgs()[" + arg.GetText() + "]";
                    break;
                case ApiFunctionId.TypeOf:
                    result = "typeof(";
                    result = result + arg.GetText() + ")";
                    resultType = new TypeRef("System.Type");
                    break;
                case ApiFunctionId.UpCase:
                    resultType = TypeRefs.CharType;
                    // UpCase maps to Char.ToUpper and is typed char.
                    result = "Char.ToUpper(" + arg.GetText() + ")";
                    break;
                case ApiFunctionId.Write:
                    argType = arg.GetDescriptor();
                    // This splits the arguments as Read does. A first argument whose type name is
                    // known and lies outside System.IO is printed to Console.Out. Otherwise it is
                    // the file: it is mapped to its writer name when recorded, and skipped.
                    if (argType.Name != null && !argType.Name.StartsWith("System.IO"))
                    {
                        call = "Console.Out.Write";
                    }
                    else
                    {
                        argText = arg.GetText();
                        if (this.streamWriters.ContainsKey(argText))
                        {
                            streamName = (this.streamWriters[argText] as string);
                            call = streamName + ".Write";
                        }
                        else
                        {
                            call = argText + ".Write";
                        }
                        arg = arg.GetNext();
                    }
                    result = "";
                    // Each value becomes its own Write call, and all but the last are emitted as
                    // lines here. Write(F, a, b), with F as _W_0, emits "_W_0.Write(a);" and
                    // returns "_W_0.Write(b)". A file argument with no values leaves result empty.
                    while (arg != null)
                    {
                        result = result + call + "(" + arg.GetText() + ")";
                        arg = arg.GetNext();
                        if (arg != null)
                        {
                            converter.AppendLine(converter.Indent + result + ";");
                            result = "";
                        }
                    }
                    break;
                case ApiFunctionId.WriteLn:
                    // This works as Write does, but every value gets its own WriteLine. WriteLn(a,
                    // b) emits "Console.Out.WriteLine(a);" and returns "Console.Out.WriteLine(b)",
                    // so a and b print on separate lines.
                    argType = arg.GetDescriptor();
                    if (argType.Name != null && !argType.Name.StartsWith("System.IO"))
                    {
                        call = "Console.Out.WriteLine";
                    }
                    else
                    {
                        argText = arg.GetText();
                        if (this.streamWriters.ContainsKey(argText))
                        {
                            streamName = (this.streamWriters[argText] as string);
                            call = streamName + ".WriteLine";
                        }
                        else
                        {
                            call = argText + ".WriteLine";
                        }
                        arg = arg.GetNext();
                    }
                    result = "";
                    while (arg != null)
                    {
                        result = result + call + "(" + arg.GetText() + ")";
                        arg = arg.GetNext();
                        if (arg != null)
                        {
                            converter.AppendLine(converter.Indent + result + ";");
                            result = "";
                        }
                    }
                    break;
                default:
                    // Names listed in functionNames without a case of their own, such as "addr" or
                    // "fillchar", come here along with any other id. They pass through as
                    // name(args), or as a bare name when there are no arguments, keeping the
                    // caller's spelling of name.
                    result = name;
                    if (arg != null)
                    {
                        result += "(";
                        while (arg != null)
                        {
                            result += arg.GetText();
                            arg = arg.GetNext();
                            if (arg != null)
                            {
                                result += ", ";
                            }
                        }
                        result += ")";
                    }
                    converter.ReportNote("Unsupported function or procedure: '" + name + "'");
                    break;
            }
            // Typed nodes carry resultType on the stack together with the text; null means the
            // text goes on as an untyped name.
            if (resultType == null)
            {
                converter.Converter.AppendName(result);
            }
            else
            {
                converter.Converter.AppendTypedNode(result, resultType);
            }
        }
        catch
        {
            // The text is rebuilt from firstArg because the failing case may already have moved
            // arg along the chain. Lines written with AppendLine before the exception remain in
            // the output, and a resultType set before the failure still types this node.
            result = name;
            arg = firstArg;
            if (arg != null)
            {
                result += "(";
                while (arg != null)
                {
                    result += arg.GetText();
                    arg = arg.GetNext();
                    if (arg != null)
                    {
                        result += ", ";
                    }
                }
                result += ")";
            }
            converter.ReportNote("Unsupported function or procedure: '" + name + "'");
            if (resultType == null)
            {
                converter.Converter.AppendName(result);
            }
            else
            {
                converter.Converter.AppendTypedNode(result, resultType);
            }
        }
    }

    #endregion

    #region Private members

    /// <summary>
    /// Entries are lowercase and in ascending order because they are searched with
    /// BinarySearchIndex and each position doubles as an ApiFunctionId value. A name inserted out
    /// of order may not be found, and any insertion shifts every later id.
    /// </summary>
    private static string[] functionNames = new string[]
    {
        "abs", "acquireexceptionobject", "addr", "allocmemcount", "allocmemsize",
        "ansitoutf8", "append", "arctan", "assert", "asserterrorproc",
        "assign", "assigned", "assignfile", "beginthread", "blockread",
        "blockwrite", "break", "chdir", "chr", "close",
        "closefile", "cmdline", "cmdshow", "compilerversion", "comptocurrency",
        "comptodouble", "concat", "continue", "copy", "cos",
        "dec", "default", "default8087cw", "defaulttextlinebreakstyle", "delete",
        "dispose", "doubletocomp", "endthread", "enummodules", "enumresourcemodules",
        "eof", "eoln", "erase", "erroraddr", "errorproc",
        "erroutput", "exceptaddr", "exceptobject", "exceptproc", "exclude",
        "exit", "exitcode", "exitproc", "exitprocessproc", "exp",
        "fileaccessrights", "filemode", "filepos", "filesize", "fillchar",
        "finalize", "findclasshinstance", "findhinstance", "findresourcehinstance", "flush",
        "frac", "freemem", "get8087cw", "getdir", "getlasterror",
        "getmem", "getmemorymanager", "getmodulefilename", "getvariantmanager", "halt",
        "heapallocflags", "hi", "high", "inc", "include",
        "initialize", "initproc", "input", "insert", "int",
        "ioresult", "isconsole", "islibrary", "ismemorymanagerset", "ismultithread",
        "isvariantmanagerset", "jitenable", "length", "libmodulelist", "ln",
        "lo", "low", "maininstance", "mainthreadid", "maxint",
        "maxlongint", "mkdir", "move", "new", "noerrmsg",
        "odd", "olestrtostring", "olestrtostrvar", "ord", "output",
        "paramcount", "paramstr", "pi", "pos", "pred",
        "ptr", "pucs4chars", "random", "randomize", "randseed",
        "read", "readln", "reallocmem", "releaseexceptionobject", "rename",
        "reset", "rewrite", "rmdir", "round", "rtlversion",
        "runerror", "seek", "seekeof", "seekeoln", "set8087cw",
        "setlength", "setlinebreakstyle", "setmemorymanager", "setstring", "settextbuf",
        "setvariantmanager", "sin", "sizeof", "slice", "sqr",
        "sqrt", "str", "stringofchar", "stringtoolestr", "stringtowidechar",
        "succ", "swap", "trunc", "truncate", "typeinfo",
        "typeof", "ucs4stringtowidestring", "unicodetoutf8", "uniquestring", "upcase",
        "utf8decode", "utf8encode", "utf8toansi", "utf8tounicode", "val",
        "vararrayredim", "varclear", "widecharlentostring", "widecharlentostrvar", "widechartostring",
        "widechartostrvar", "widestringtoucs4string", "write", "writeln"
    };

    /// <summary>
    /// Set once in the constructor and consulted first by TranslateFunction.
    /// </summary>
    private FunctionTableHandler functionTable = null;

    /// <summary>
    /// Maps a file variable's text to the StreamReader variable name generated by Reset, for
    /// example "F" to "_R_0". Close, Eof and the other lookups read entries without removing them,
    /// so a name stays bound for later calls on this instance.
    /// </summary>
    private Hashtable streamReaders = new Hashtable();

    /// <summary>
    /// Maps a file variable's text to the StreamWriter variable name generated by Append or
    /// Rewrite, for example "F" to "_W_0". The table's size at insertion supplies the number in
    /// each new name.
    /// </summary>
    private Hashtable streamWriters = new Hashtable();

    #endregion
}
