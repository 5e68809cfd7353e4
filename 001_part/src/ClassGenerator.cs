using System;
using System.Collections;
using System.Reflection;
using System.Text;

public class ClassGenerator : GeneratorBase {
    public SymbolEntry Symbol;
    /// <summary>
    /// One indentation step of four spaces.
    /// </summary>
    private const string IndentUnit = "    ";
    /// <summary>
    /// Selects the emitted keyword in RenderType: 3 interface, 4 enum, 5 struct, 6 delegate,
    /// anything else class. AppendBaseConstructor only forwards to base generators of kind 1 or 2.
    /// </summary>
    public int Kind = 1;
    public ArrayList Bases;
    /// <summary>
    /// SymbolEntry members in emit order; for Kind 4 they become enum members, otherwise field or
    /// constant declarations.
    /// </summary>
    private ArrayList fields;
    private ArrayList properties;
    private ArrayList propertyNodes;
    /// <summary>
    /// CodeEmitter blocks in emit order; the kind-3 ones drive this/base call resolution and
    /// constructor mirroring.
    /// </summary>
    private ArrayList blocks;
    /// <summary>
    /// Stays null until the first AddNestedType call.
    /// </summary>
    private ArrayList nestedTypes;
    public StringBuilder Output = new StringBuilder();
    /// <summary>
    /// The type's own indentation; nested types get one extra step from AddNestedType.
    /// </summary>
    private string indent = "    ";
    /// <summary>
    /// Signature source for delegate output (Kind 6): its kind picks the return type and its
    /// arguments become the parameter list, so it must be set before RenderType runs on a delegate.
    /// </summary>
    public SymbolEntry Invoke = null;
    private bool isAbstract = false;
    private bool isSealed = false;
    private FormConverter partialInfo = null;
    private bool isWinFormDerived = false;
    /// <summary>
    /// Re-entrancy guard for IsWinFormDerived: while a scan is running, a nested read returns the
    /// cached flag instead of scanning the bases again.
    /// </summary>
    private bool checkingWinForm = false;
    /// <summary>
    /// Set by the Select methods; left null when a lookup finds no block.
    /// </summary>
    public CodeEmitter CurrentBlock;
    /// <summary>
    /// Raw text from AppendCode, written first inside the type body.
    /// </summary>
    private StringBuilder code = new StringBuilder();
    /// <summary>
    /// When set, GetOuterType treats this generator as unavailable to its nested types.
    /// </summary>
    private bool isFrozen = false;
    private Hashtable renames = null;
    /// <summary>
    /// Registers itself as the symbol's binder, which is how other generators reach it through
    /// TypeRef.owner.binder.
    /// </summary>
    public ClassGenerator(SymbolEntry symbol) {
        this.Symbol = symbol;
        this.Symbol.binder = this;
        this.Bases = new ArrayList();
        this.fields = new ArrayList();
        this.properties = new ArrayList();
        this.blocks = new ArrayList();
        this.propertyNodes = new ArrayList();
        this.renames = null;
        this.Invoke = null;
    }
    public FormConverter PartialInfo {
        get {
            return this.partialInfo;
        }
        set {
            this.partialInfo = value;
        }
    }
    public bool IsAbstract {
        get {
            return this.isAbstract;
        }
        set {
            this.isAbstract = value;
        }
    }
    public bool IsSealed {
        get {
            return this.isSealed;
        }
        set {
            this.isSealed = value;
        }
    }
    public bool HasNoBases {
        get {
            return this.Bases == null || this.Bases.Count == 0;
        }
    }
    /// <summary>
    /// A positive result is cached, either here or by AddBase when a resolved base is exactly Form
    /// or UserControl. A negative result is not cached, so every call rescans. Only unresolved
    /// bases that carry an owner symbol are asked, through IsWinFormsControl.
    /// </summary>
    public bool IsWinFormDerived {
        get {
            if (this.checkingWinForm)
                return this.isWinFormDerived;
            if (this.isWinFormDerived)
                return true;
            this.checkingWinForm = true;
            if (this.Bases != null) {
                foreach (TypeRef ad in this.Bases) {
                    if (ad.resolved == null) {
                        if (ad.owner != null) {
                            if (ad.owner.IsWinFormsControl()) {
                                this.isWinFormDerived = true;
                                this.checkingWinForm = false;
                                return true;
                            }
                        }
                    }
                }
            }
            this.checkingWinForm = false;
            return false;
        }
    }
    public void AddMember(PropertyModel property) {
        // Duplicates are rejected through ArrayList.Contains, so adding the same model twice emits
        // it once.
        if (!this.properties.Contains(property)) {
            this.properties.Add(property);
        }
    }
    public void AddField(SymbolEntry field) {
        if (!this.fields.Contains(field)) {
            this.fields.Add(field);
        }
    }
    public void PopBlock() {
        // Removes the most recently pushed block; on an empty list RemoveAt(-1) throws
        // ArgumentOutOfRangeException.
        this.blocks.RemoveAt(this.blocks.Count - 1);
    }
    public void PushBlock(CodeEmitter block) {
        this.blocks.Add(block);
        // BaseIndent is taken once, when the block is pushed: with Indent "    " the block gets
        // eight spaces. A later change to Indent does not reach blocks already pushed.
        block.BaseIndent = this.Indent + "    ";
    }
    public void SelectBlock(CodeEmitter block) {
        this.CurrentBlock = block;
    }
    public void SelectBlockBySymbol(SymbolEntry member) {
        // Cleared first so a failed search leaves no block selected; the first block whose Member
        // is the same reference wins.
        this.CurrentBlock = null;
        foreach (CodeEmitter rc in this.blocks) {
            if (rc.Member == member) {
                this.CurrentBlock = rc;
                break;
            }
        }
    }
    public void SelectBlockByName(string suffix) {
        this.CurrentBlock = null;
        foreach (CodeEmitter rc in this.blocks) {
            // Case-sensitive match on the block suffix; the first match wins.
            if (rc.Suffix.Equals(suffix)) {
                this.CurrentBlock = rc;
                break;
            }
        }
    }
    /// <summary>
    /// Decides whether a call from a kind-3 block should target "this" or "base". It only applies
    /// to read-only members. Another kind-3 block whose member is read-only, has the same argument
    /// count, and has an argument data-type kind matching each entry of argumentKinds in position
    /// yields "this". If other kind-3 blocks exist but none matches, the result is "base". With no
    /// other kind-3 block it returns false and leaves target unchanged. Example: argumentKinds
    /// [Int] and a sibling read-only block taking one Int argument gives "this".
    /// </summary>
    public bool TryGetThisOrBaseCall(SymbolEntry member, ArrayList argumentKinds, ref string target) {
        if (!member.isReadOnly)
            return false;
        bool flag = false;
        foreach (CodeEmitter rc in this.blocks) {
            if (rc.Member != member && rc.Kind == 3) {
                // Set for any other kind-3 block, read-only or not, so a non-matching sibling
                // still produces "base".
                flag = true;
                if (rc.Member.isReadOnly && rc.Member.arguments.Count == argumentKinds.Count) {
                    bool matches = true;
                    for (int i = 0; i < argumentKinds.Count; ++i) {
                        if ((TypeKind)argumentKinds[i] != ((SymbolEntry)rc.Member.arguments[i]).dataType.kind) {
                            matches = false;
                            break;
                        }
                    }
                    if (matches) {
                        target = "this";
                        return true;
                    }
                }
            }
        }
        if (flag) {
            target = "base";
            return true;
        }
        return false;
    }
    /// <summary>
    /// Unlike TryGetThisOrBaseCall, this does not compare arguments; any other read-only kind-3
    /// block counts.
    /// </summary>
    public bool HasOverloadInScope(SymbolEntry member) {
        if (!member.isReadOnly)
            return false;
        foreach (CodeEmitter rc in this.blocks) {
            if (rc.Member != member && rc.Kind == 3 && rc.Member.isReadOnly)
                return true;
        }
        return false;
    }
    public void AddBase(string name, TypeRef baseType) {
        // A null base is ignored. Any non-null base is recorded even when it is unresolved.
        if (baseType == null)
            return;
        this.Bases.Add(baseType);
        if (baseType.resolved == null)
            return;
        if (baseType.resolved.WrappedType == null)
            return;
        // Compares exact full names only, so a resolved base deriving from Form further down its
        // hierarchy is not flagged here; IsWinFormDerived covers unresolved bases instead.
        if (baseType.resolved.WrappedType.FullName.Equals("System.Windows.Forms.Form") || baseType.resolved.WrappedType.FullName.Equals("System.Windows.Forms.UserControl"))
            this.isWinFormDerived = true;
    }
    public void AppendCode(string text) {
        this.code.Append(text);
    }
    /// <summary>
    /// Returns the first non-null result from a resolved base, in Bases order. A base that throws
    /// is skipped, and owner-only bases are not searched, so the result is null when nothing
    /// matches.
    /// </summary>
    public override ArrayList FindMethods(string name, int count) {
        ArrayList methods = null;
        foreach (TypeRef ad in this.Bases) {
            try {
                if (ad.resolved != null) {
                    methods = ad.resolved.FindMethods(name, count);
                    if (methods != null)
                        return methods;
                }
            }
            catch {
            }
        }
        return methods;
    }
    /// <summary>
    /// Searches the type's own child symbols, then each base owner: through its generator, which
    /// recurses up the hierarchy, or directly among the owner's children when it has none. Bases
    /// known only through reflection are not searched.
    /// </summary>
    public SymbolEntry LookupType(string name) {
        SymbolEntry found = SymbolTable.FindNode(this.Symbol.FirstChild, name);
        if (found != null)
            return found;
        foreach (TypeRef ad in this.Bases) {
            try {
                if (ad.owner != null) {
                    found = ad.owner.binder == null ? SymbolTable.FindNode(ad.owner.FirstChild, name) : ad.owner.binder.LookupType(name);
                    if (found != null)
                        return found;
                }
            }
            catch {
            }
        }
        return null;
    }
    /// <summary>
    /// Own children first; then, for each base, the reflected wrapper and after it the owner
    /// (generator or child symbols). Exceptions from one base are swallowed and the search moves
    /// on.
    /// </summary>
    public override bool HasMember(string name) {
        if (SymbolTable.FindNode(this.Symbol.FirstChild, name) != null)
            return true;
        bool flag = false;
        foreach (TypeRef ad in this.Bases) {
            try {
                if (ad.resolved != null) {
                    flag = ad.resolved.HasMember(name);
                    if (flag)
                        return true;
                }
                if (ad.owner != null) {
                    if (ad.owner.binder != null)
                        flag = ad.owner.binder.HasMember(name);
                    else if (SymbolTable.FindNode(ad.owner.FirstChild, name) != null)
                        flag = true;
                    if (flag)
                        return true;
                }
            }
            catch {
            }
        }
        return false;
    }
    /// <summary>
    /// A base without a resolved wrapper throws inside the try, which the empty catch absorbs, so
    /// only reflected bases contribute.
    /// </summary>
    public override FieldInfo FindField(string name) {
        FieldInfo fieldInfo = null;
        foreach (TypeRef ad in this.Bases) {
            try {
                fieldInfo = ad.resolved.FindField(name);
                if (fieldInfo != null)
                    return fieldInfo;
            }
            catch {
            }
        }
        return null;
    }
    public override EventInfo FindEvent(string name) {
        EventInfo eventInfo = null;
        foreach (TypeRef ad in this.Bases) {
            try {
                eventInfo = ad.resolved.FindEvent(name);
                if (eventInfo != null)
                    return eventInfo;
            }
            catch {
            }
        }
        return null;
    }
    public override PropertyInfo FindProperty(string name) {
        PropertyInfo propertyInfo = null;
        foreach (TypeRef ad in this.Bases) {
            try {
                propertyInfo = ad.resolved.FindProperty(name);
                if (propertyInfo != null)
                    return propertyInfo;
            }
            catch {
            }
        }
        return null;
    }
    /// <summary>
    /// Compares the block prefix in lower case against prefix as given, so the caller must pass a
    /// lower-case prefix. Every matching block gets the type, not just the first.
    /// </summary>
    public void SetBlockType(System.Type type, string prefix) {
        if (this.blocks.Count <= 0)
            return;
        foreach (CodeEmitter rc in this.blocks) {
            if (rc.Prefix.ToLower().Equals(prefix))
                rc.Member.clrType = type;
        }
    }
    /// <summary>
    /// A shorter rendering than RenderType: no modifiers, generic parameters, base list, designer
    /// code, constructors or nested types. Returns an empty string when no properties, fields,
    /// blocks or raw code were collected.
    /// </summary>
    public string BuildClassSource() {
        if (this.properties.Count <= 0 && this.fields.Count <= 0 && this.blocks.Count <= 0 && (this.code == null || this.code.Length == 0))
            return "";
        StringBuilder stringBuilder = new StringBuilder();
        string classIndent = this.Indent;
        string memberIndent = classIndent + "    ";
        if (this.Symbol.suffix != null)
            stringBuilder.Append(this.Symbol.suffix.Replace("U_K_N_O_W_N ", classIndent));
        stringBuilder.Append(this.indent);
        stringBuilder.Append("public ");
        stringBuilder.Append(this.Kind == 4 ? "enum " : "class ");
        stringBuilder.Append(this.Symbol.qualifiedName);
        stringBuilder.Append("\r\n");
        stringBuilder.Append(classIndent).Append("{\r\n");
        if (this.code != null)
            stringBuilder.Append(this.code.ToString());
        if (this.properties.Count > 0) {
            foreach (PropertyModel bc in this.properties)
                stringBuilder.Append(bc.FormatProperty(memberIndent, this));
        }
        if (this.fields.Count > 0) {
            foreach (SymbolEntry sc in this.fields) {
                // Enum members here are each followed by a comma, the last one included, which C#
                // accepts.
                if (this.Kind == 4) {
                    stringBuilder.Append(memberIndent).Append(sc.qualifiedName);
                    if (sc.prefix != null)
                        stringBuilder.Append(" = ").Append(sc.prefix);
                    stringBuilder.Append(",\r\n");
                }
                else {
                    if (sc.suffix != null)
                        stringBuilder.Append(sc.suffix.Replace("U_K_N_O_W_N ", memberIndent));
                    // Symbols of KindClass are written as constants or static fields with the
                    // prefix as initializer, at a fixed eight-space indent rather than
                    // memberIndent.
                    if (sc.kind == SymbolTable.KindClass) {
                        stringBuilder.Append("        ").Append(ModifierText.GetModifierText(sc.visibility));
                        if (!sc.IsEffectivelyStatic())
                            stringBuilder.Append("const ");
                        else
                            stringBuilder.Append("static ");
                        stringBuilder.Append(DesignerValueFormatter.GetTypeExpression(sc.dataType));
                        if (sc.IsEffectivelyStatic())
                            stringBuilder.Append(DesignerValueFormatter.BuildArrayRank(sc.dataType.rank));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(sc.qualifiedName).Append(" = ").Append(sc.prefix).Append(";\r\n");
                    }
                    else {
                        stringBuilder.Append(memberIndent);
                        stringBuilder.Append(ModifierText.GetModifierText(sc.visibility)).Append(DesignerValueFormatter.GetTypeExpression(sc.dataType));
                        if (sc.IsEffectivelyStatic())
                            stringBuilder.Append(DesignerValueFormatter.BuildArrayRank(sc.dataType.rank));
                        stringBuilder.Append(" ").Append(sc.qualifiedName);
                        // An effectively static field with a comment gets "= new Type" followed by
                        // that text, unless its data type is marked isOut, in which case no
                        // initializer is written at all and prefix is ignored.
                        if (sc.IsEffectivelyStatic() && sc.comment != null) {
                            if (!sc.dataType.isOut)
                                stringBuilder.Append(" = new ").Append(DesignerValueFormatter.GetTypeExpression(sc.dataType)).Append(sc.comment);
                        }
                        else if (sc.prefix != null)
                            stringBuilder.Append(" = ").Append(sc.prefix);
                        stringBuilder.Append(";\r\n");
                    }
                }
            }
        }
        if (this.blocks.Count > 0) {
            foreach (CodeEmitter rc in this.blocks)
                stringBuilder.Append(rc.Generate());
        }
        stringBuilder.Append(classIndent).Append("} // end " + this.Symbol.qualifiedName);
        stringBuilder.Append("\r\n\r\n");
        return stringBuilder.ToString();
    }
    /// <summary>
    /// Writes a one-line delegate declaration. The return type comes from Invoke's data type only
    /// when Invoke is KindGeneric, otherwise void. Generic parameters come from Symbol.arguments
    /// when isVirtual is set. Parameters are prefixed with ref for IsGetter and out for IsSetter.
    /// Separators go only between items, so two arguments a and b produce "a, b".
    /// </summary>
    private string BuildDelegateSource() {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(this.indent);
        stringBuilder.Append("public ");
        stringBuilder.Append("delegate ");
        if (this.Invoke.kind == SymbolTable.KindGeneric) {
            stringBuilder.Append(DesignerValueFormatter.GetTypeExpression(this.Invoke.dataType));
            stringBuilder.Append(" ");
        }
        else
            stringBuilder.Append("void ");
        stringBuilder.Append(this.Symbol.qualifiedName);
        // Unlike RenderType, a null argument list here yields an empty "<>" instead of an
        // exception.
        if (this.Symbol.isVirtual) {
            stringBuilder.Append("<");
            if (this.Symbol.arguments != null) {
                for (int index = 0; index < this.Symbol.arguments.Count; ++index) {
                    SymbolEntry sc2 = (SymbolEntry)this.Symbol.arguments[index];
                    stringBuilder.Append(sc2.qualifiedName);
                    if (index != this.Symbol.arguments.Count - 1)
                        stringBuilder.Append(", ");
                }
            }
            stringBuilder.Append(">");
        }
        stringBuilder.Append("(");
        if (this.Invoke.arguments != null) {
            for (int index = 0; index < this.Invoke.arguments.Count; ++index) {
                SymbolEntry sc1 = (SymbolEntry)this.Invoke.arguments[index];
                if (sc1.IsGetter())
                    stringBuilder.Append("ref ");
                else if (sc1.IsSetter())
                    stringBuilder.Append("out ");
                stringBuilder.Append(DesignerValueFormatter.GetTypeExpression(sc1.dataType));
                if (sc1.IsEffectivelyStatic())
                    stringBuilder.Append(DesignerValueFormatter.BuildArrayRank(sc1.GetSize()));
                stringBuilder.Append(" ");
                stringBuilder.Append(sc1.qualifiedName);
                if (index != this.Invoke.arguments.Count - 1)
                    stringBuilder.Append(", ");
            }
        }
        stringBuilder.Append(");\r\n");
        return stringBuilder.ToString();
    }
    /// <summary>
    /// Full rendering of the type, recursing into nested generators. Order matters:
    /// RemoveComponents runs before fields are written, and the auto-constructor decision depends
    /// on partialInfo, Kind and the blocks present.
    /// </summary>
    public string RenderType() {
        StringBuilder stringBuilder = new StringBuilder();
        string classIndent = this.Indent;
        string memberIndent = classIndent + "    ";
        if (this.Symbol.suffix != null)
            stringBuilder.Append(this.Symbol.suffix.Replace("U_K_N_O_W_N ", classIndent));
        stringBuilder.Append(this.indent);
        stringBuilder.Append("public ");
        if (this.IsAbstract)
            stringBuilder.Append("abstract ");
        if (this.IsSealed)
            stringBuilder.Append("sealed ");
        if (this.Kind == 3)
            stringBuilder.Append("interface ");
        else if (this.Kind == 4)
            stringBuilder.Append("enum ");
        else if (this.Kind == 5)
            stringBuilder.Append("struct ");
        else if (this.Kind == 6) {
            // Returns the delegate text alone, so leading suffix text already built for this type
            // is dropped.
            return this.BuildDelegateSource();
        }
        else {
            // The partial modifier appears only when both the modern-runtime setting and designer
            // info are present.
            if (ConfigLoader.TargetsModernRuntime && this.partialInfo != null)
                stringBuilder.Append("partial ");
            stringBuilder.Append("class ");
        }
        stringBuilder.Append(this.Symbol.qualifiedName);
        string constraints = null;
        // Requires Symbol.arguments to be non-null when isVirtual is set. A parameter with a tag
        // yields a "where name : tag" line, which is written after the header and before the
        // opening brace.
        if (this.Symbol.isVirtual) {
            stringBuilder.Append("<");
            SymbolEntry sc = null;
            for (int index = 0; index < this.Symbol.arguments.Count; ++index) {
                sc = (SymbolEntry)this.Symbol.arguments[index];
                if (sc.tag != null) {
                    if (constraints == null)
                        constraints = "";
                    constraints = constraints + this.indent + "  where " + sc.qualifiedName + " : " + sc.tag + "\r\n";
                }
                stringBuilder.Append(sc.qualifiedName);
                if (index != this.Symbol.arguments.Count - 1)
                    stringBuilder.Append(", ");
            }
            stringBuilder.Append(">");
        }
        if (this.Bases != null && this.Bases.Count > 0) {
            string baseList = "";
            string baseName = null;
            TypeRef ad = null;
            // Bases are listed in reverse order and any named "Object" is skipped. Example: Bases
            // [A, IB] gives ": IB, A", and Bases [Object] gives no colon.
            for (int index = this.Bases.Count - 1; index >= 0; --index) {
                ad = (TypeRef)this.Bases[index];
                baseName = ad.ToFullString();
                if (!baseName.Equals("Object")) {
                    if (baseList.Length > 0)
                        baseList += ", ";
                    baseList += baseName;
                }
            }
            if (baseList.Length > 0)
                stringBuilder.Append(": ").Append(baseList);
        }
        stringBuilder.Append("\r\n");
        if (constraints != null)
            stringBuilder.Append(constraints);
        stringBuilder.Append(classIndent).Append("{\r\n");
        if (this.code != null)
            stringBuilder.Append(this.code.ToString());
        if (this.properties.Count > 0) {
            foreach (PropertyModel bc in this.properties)
                stringBuilder.Append(bc.FormatProperty(memberIndent, this));
        }
        // The field list itself is handed to RemoveComponents before emission, so any change it
        // makes shows in this output and in any later render.
        if (this.partialInfo != null)
            this.partialInfo.RemoveComponents(this.fields);
        if (this.fields.Count > 0) {
            int index = 0;
            foreach (SymbolEntry sc in this.fields) {
                if (this.Kind == 4) {
                    stringBuilder.Append(memberIndent).Append(sc.qualifiedName);
                    if (sc.prefix != null)
                        stringBuilder.Append(" = ").Append(sc.prefix);
                    // Unlike BuildClassSource, the last enum member gets no trailing comma; index
                    // counts emitted members only.
                    if (index != this.fields.Count - 1)
                        stringBuilder.Append(",\r\n");
                    else
                        stringBuilder.Append("\r\n");
                    ++index;
                }
                else {
                    if (sc.suffix != null)
                        stringBuilder.Append(sc.suffix.Replace("U_K_N_O_W_N ", memberIndent));
                    if (sc.kind == SymbolTable.KindClass) {
                        stringBuilder.Append("        ").Append(ModifierText.GetModifierText(sc.visibility));
                        if (!sc.IsEffectivelyStatic())
                            stringBuilder.Append("const ");
                        else
                            stringBuilder.Append("static ");
                        stringBuilder.Append(DesignerValueFormatter.GetTypeExpression(sc.dataType));
                        if (sc.IsEffectivelyStatic())
                            stringBuilder.Append(DesignerValueFormatter.BuildArrayRank(sc.dataType.rank));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(sc.qualifiedName).Append(" = ").Append(sc.prefix).Append(";\r\n");
                    }
                    else {
                        stringBuilder.Append(memberIndent);
                        stringBuilder.Append(ModifierText.GetModifierText(sc.visibility)).Append(DesignerValueFormatter.GetTypeExpression(sc.dataType));
                        if (sc.IsEffectivelyStatic())
                            stringBuilder.Append(DesignerValueFormatter.BuildArrayRank(sc.dataType.rank));
                        stringBuilder.Append(" ").Append(sc.qualifiedName);
                        if (sc.IsEffectivelyStatic() && sc.comment != null) {
                            if (!sc.dataType.isOut)
                                stringBuilder.Append(" = new ").Append(DesignerValueFormatter.GetTypeExpression(sc.dataType)).Append(sc.comment);
                        }
                        else if (sc.prefix != null)
                            stringBuilder.Append(" = ").Append(sc.prefix);
                        stringBuilder.Append(";\r\n");
                    }
                }
            }
        }
        if (this.partialInfo != null) {
            // Designer code is written only when not targeting the modern runtime, while the
            // designer constructor is always written.
            if (!ConfigLoader.TargetsModernRuntime)
                stringBuilder.Append(this.partialInfo.GenerateFormCode());
            stringBuilder.Append(this.partialInfo.GenerateConstructor());
        }
        bool flag = false;
        if (this.partialInfo != null || this.Kind == 3 || (this.Kind == 4 || this.Kind == 5))
            flag = true;
        if (!flag) {
            foreach (CodeEmitter rc in this.blocks) {
                if (rc.Kind == 3) {
                    flag = true;
                    break;
                }
            }
            if (!flag)
                this.AppendBaseConstructor(stringBuilder);
        }
        if (this.blocks.Count > 0) {
            foreach (CodeEmitter rc in this.blocks) {
                // Interface members are written as declarations only; other kinds get full block
                // code.
                if (this.Kind == 3)
                    stringBuilder.Append(rc.BuildDelegateDeclaration());
                else
                    stringBuilder.Append(rc.Generate());
            }
        }
        if (this.nestedTypes != null) {
            foreach (ClassGenerator yb in this.nestedTypes)
                stringBuilder.Append(yb.RenderType());
        }
        stringBuilder.Append(classIndent).Append("} // end " + this.Symbol.qualifiedName);
        stringBuilder.Append("\r\n\r\n");
        return stringBuilder.ToString();
    }
    /// <summary>
    /// Takes the first base that can supply constructors and stops. For a generator-backed base of
    /// kind 1 or 2, it delegates to that generator's AppendConstructors. For a base with no owner
    /// whose resolved wrapper is not loaded, it mirrors the wrapped class's public constructors and
    /// breaks, even when there is no wrapped type or it is not a class. Other bases are passed
    /// over.
    /// </summary>
    protected void AppendBaseConstructor(StringBuilder builder) {
        if (this.Bases == null || this.Bases.Count <= 0)
            return;
        foreach (TypeRef ad in this.Bases) {
            if (ad.owner != null) {
                if (ad.owner.binder != null && (ad.owner.binder.Kind == 1 || ad.owner.binder.Kind == 2)) {
                    ad.owner.binder.AppendConstructors(builder);
                    break;
                }
            }
            else {
                if (ad.resolved != null && !ad.resolved.IsLoaded) {
                    if (ad.resolved.WrappedType != null) {
                        if (ad.resolved.WrappedType.IsClass)
                            this.AppendInheritedConstructors(ad.resolved.WrappedType, builder);
                    }
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Mirrors every kind-3 block that has at least one argument as a forwarding constructor, using
    /// this generator's Symbol name and Indent. Parameterless blocks are ignored. If nothing was
    /// written, the search moves up through this generator's own bases.
    /// </summary>
    protected void AppendConstructors(StringBuilder builder) {
        bool flag = false;
        if (this.blocks.Count > 0) {
            foreach (CodeEmitter rc in this.blocks) {
                if (rc.Kind == 3 && rc.Member.arguments != null && rc.Member.arguments.Count > 0) {
                    builder.Append(this.BuildBaseConstructor(rc.Member));
                    flag = true;
                }
            }
        }
        if (flag)
            return;
        this.AppendBaseConstructor(builder);
    }
    /// <summary>
    /// Writes one forwarding constructor per public constructor that has parameters; parameterless
    /// ones are skipped. Types are written through ParameterType.Name, the short reflection name.
    /// Example: (String text, Int32 count) becomes "public X(String text, Int32 count)" followed by
    /// ":base(text, count)" and an empty body.
    /// </summary>
    private void AppendInheritedConstructors(System.Type type, StringBuilder builder) {
        string memberIndent = this.Indent + "    ";
        ConstructorInfo[] constructors = type.GetConstructors();
        ConstructorInfo constructorInfo = null;
        if (constructors == null)
            return;
        for (int index = 0; index < constructors.Length; ++index) {
            constructorInfo = constructors[index];
            if (constructorInfo.IsPublic) {
                ParameterInfo[] parameters = constructorInfo.GetParameters();
                if (parameters != null && parameters.Length != 0) {
                    builder.Append(memberIndent).Append("//@ Constructor auto-generated \r\n");
                    builder.Append(memberIndent);
                    builder.Append("public ");
                    builder.Append(this.Symbol.qualifiedName);
                    builder.Append("(");
                    string baseArguments = "";
                    if (parameters != null) {
                        for (int index1 = 0; index1 < parameters.Length; ++index1) {
                            builder.Append(parameters[index1].ParameterType.Name).Append(" ").Append(parameters[index1].Name);
                            baseArguments += parameters[index1].Name;
                            if (index1 != parameters.Length - 1) {
                                baseArguments += ", ";
                                builder.Append(", ");
                            }
                        }
                    }
                    builder.Append(")\r\n");
                    builder.Append(memberIndent).Append("    :base(");
                    builder.Append(baseArguments).Append(")\r\n");
                    builder.Append(memberIndent).Append("{\r\n");
                    builder.Append(memberIndent).Append("}\r\n");
                }
            }
        }
    }
    /// <summary>
    /// Builds the same parameter list as BuildDelegateSource (ref/out prefixes, array rank from
    /// GetSize) and passes the parameter names through. Example: arguments a and b give "(… a, … b)
    /// : base(a, b)".
    /// </summary>
    private string BuildBaseConstructor(SymbolEntry constructor) {
        string memberIndent = this.Indent + "    ";
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(memberIndent);
        stringBuilder.Append("public ").Append(this.Symbol.qualifiedName);
        string baseArguments = "";
        stringBuilder.Append("(");
        for (int index = 0; index < constructor.arguments.Count; ++index) {
            SymbolEntry sc = (SymbolEntry)constructor.arguments[index];
            if (sc.IsGetter())
                stringBuilder.Append("ref ");
            else if (sc.IsSetter())
                stringBuilder.Append("out ");
            stringBuilder.Append(DesignerValueFormatter.GetTypeExpression(sc.dataType));
            if (sc.IsEffectivelyStatic())
                stringBuilder.Append(DesignerValueFormatter.BuildArrayRank(sc.GetSize()));
            stringBuilder.Append(" ");
            stringBuilder.Append(sc.qualifiedName);
            baseArguments += sc.qualifiedName;
            if (index != constructor.arguments.Count - 1) {
                stringBuilder.Append(", ");
                baseArguments += ", ";
            }
        }
        stringBuilder.Append(") : base(").Append(baseArguments).Append(")");
        stringBuilder.Append("\r\n");
        stringBuilder.Append(memberIndent).Append("{\r\n");
        stringBuilder.Append(memberIndent).Append("}\r\n");
        return stringBuilder.ToString();
    }
    public PropertyModel FindMethodFor(SymbolEntry member) {
        if (this.properties.Count > 0) {
            foreach (PropertyModel bc in this.properties) {
                // Matches by reference against the property's declaration symbol.
                if (bc.declaration == member)
                    return bc;
            }
        }
        return null;
    }
    public void AddNestedType(ClassGenerator nested) {
        if (this.nestedTypes == null)
            this.nestedTypes = new ArrayList();
        this.nestedTypes.Add(nested);
        // Indent is copied once, so add a nested generator before it pushes blocks or adds its own
        // nested types; their indents are derived from its Indent at that moment.
        nested.Indent = this.Indent + "    ";
    }
    public bool IsFrozen {
        get {
            return this.isFrozen;
        }
        set {
            this.isFrozen = value;
        }
    }
    public ClassGenerator GetOuterType() {
        SymbolEntry sc = this.Symbol.ParentScope;
        if (sc != null && sc.binder != null)
            return !sc.binder.IsFrozen ? sc.binder : null;
        return null;
    }
    public string Indent {
        get {
            return this.indent;
        }
        set {
            this.indent = value;
        }
    }
    /// <summary>
    /// The first property node whose accessor matches maps the name to its property's declared
    /// name; otherwise the name is returned unchanged.
    /// </summary>
    public override string ResolvePropertyName(string name) {
        if (this.propertyNodes != null) {
            foreach (PropertyNode cc in this.propertyNodes) {
                if (cc.MatchesAccessor(name))
                    return cc.Property.declaration.qualifiedName;
            }
        }
        return name;
    }
    /// <summary>
    /// Own properties first, needing a matching name and a non-null setter. Then each base: a
    /// generator-backed base through its own HasWriter (recursing), a reflected base through
    /// PropertyInfo.CanWrite. An owner without a generator contributes nothing.
    /// </summary>
    public bool HasWriter(string name) {
        if (this.properties != null) {
            foreach (PropertyModel bc in this.properties) {
                if (bc.MatchesName(name) && bc.SetterName != null)
                    return true;
            }
        }
        if (this.Bases != null && this.Bases.Count > 0) {
            foreach (TypeRef ad in this.Bases) {
                if (ad.owner != null) {
                    if (ad.owner.binder != null && ad.owner.binder.HasWriter(name))
                        return true;
                }
                else if (ad.resolved != null) {
                    PropertyInfo property = ad.resolved.FindProperty(name);
                    if (property != null && property.CanWrite)
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Same search as HasWriter but for readers: a getter name, or CanRead on reflected bases.
    /// </summary>
    public bool CodeOptions(string name) {
        if (this.properties != null) {
            foreach (PropertyModel bc in this.properties) {
                if (bc.MatchesName(name) && bc.GetterName != null)
                    return true;
            }
        }
        if (this.Bases != null && this.Bases.Count > 0) {
            foreach (TypeRef ad in this.Bases) {
                if (ad.owner != null) {
                    if (ad.owner.binder != null && ad.owner.binder.CodeOptions(name))
                        return true;
                }
                else if (ad.resolved != null) {
                    PropertyInfo property = ad.resolved.FindProperty(name);
                    if (property != null && property.CanRead)
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Unlike HasWriter, skips the type's own properties and reflected bases; only generator-backed
    /// bases are asked.
    /// </summary>
    public bool HasWriterInBase(string name) {
        if (this.Bases != null && this.Bases.Count > 0) {
            foreach (TypeRef ad in this.Bases) {
                if (ad.owner != null) {
                    if (ad.owner.binder != null && ad.owner.binder.HasWriter(name))
                        return true;
                }
            }
        }
        return false;
    }
    public bool HasReaderInBase(string name) {
        if (this.Bases != null && this.Bases.Count > 0) {
            foreach (TypeRef ad in this.Bases) {
                if (ad.owner != null) {
                    if (ad.owner.binder != null && ad.owner.binder.CodeOptions(name))
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Appends own properties first, then each base depth-first in Bases order: generator bases
    /// recursively, reflected bases through CollectProperties.
    /// </summary>
    private void CollectPropertyNodes(ArrayList nodes) {
        if (this.properties != null) {
            foreach (PropertyModel bc in this.properties)
                nodes.Add(new PropertyNode(bc));
        }
        if (this.Bases == null || this.Bases.Count <= 0)
            return;
        foreach (TypeRef ad in this.Bases) {
            if (ad.owner != null) {
                if (ad.owner.binder != null)
                    ad.owner.binder.CollectPropertyNodes(nodes);
            }
            else if (ad.resolved != null)
                ad.resolved.CollectProperties(nodes);
        }
    }
    /// <summary>
    /// Returns the first property that has a getter or setter with this name; any exception ends
    /// the search with null.
    /// </summary>
    private PropertyModel FindAccessorProperty(string name) {
        try {
            if (this.properties != null) {
                foreach (PropertyModel bc in this.properties) {
                    if (bc.HasGetterNamed(name) || bc.HasSetterNamed(name))
                        return bc;
                }
            }
        }
        catch {
        }
        return null;
    }
    /// <summary>
    /// Links each block to the property whose accessor it implements, and is skipped for enums and
    /// interfaces. isAbstract and isSealed on the block's member record "matched as setter" and
    /// "matched as getter". A block already carrying either flag is skipped, so repeated calls do
    /// not redo it. A name that matches both accessors sets both flags.
    /// </summary>
    public void ResolveBlockTypes() {
        if (this.Kind == 4 || this.Kind == 3)
            return;
        PropertyModel bc = null;
        foreach (CodeEmitter rc in this.blocks) {
            if (!rc.Member.isSealed && !rc.Member.isAbstract) {
                bc = this.FindAccessorProperty(rc.Member.originalName);
                if (bc != null) {
                    rc.Member.isAbstract = bc.HasSetterNamed(rc.Member.originalName);
                    // For an inherited property matched as a setter, the property type is taken
                    // from the setter's last argument, which holds the value; for one matched as
                    // a getter, the assignment below takes the getter's own data type.
                    if (rc.Member.isAbstract) {
                        rc.Reset();
                        if (bc.IsInherited && rc.Member.arguments != null && rc.Member.arguments.Count > 0) {
                            SymbolEntry sc = (SymbolEntry)rc.Member.arguments[rc.Member.arguments.Count - 1];
                            bc.declaration.dataType = sc.dataType.Clone();
                        }
                    }
                    rc.Member.isSealed = bc.HasGetterNamed(rc.Member.originalName);
                    // The matched property model is stored in the member's modifiers slot.
                    rc.Member.modifiers = bc;
                    if (bc.IsInherited && !rc.Member.isAbstract)
                        bc.declaration.dataType = rc.Member.dataType.Clone();
                }
            }
        }
    }
    public SymbolEntry FindBlockMember(string name) {
        if (name == null)
            return null;
        if (this.blocks != null) {
            foreach (CodeEmitter rc in this.blocks) {
                // Case-insensitive comparison on the original name; a null name returns null
                // before any comparison.
                if (rc.Member.originalName.ToLower().Equals(name.ToLower()))
                    return rc.Member;
            }
        }
        return null;
    }
    public void RemoveBlock(CodeEmitter block) {
        if (this.blocks == null)
            return;
        // Removes the first occurrence and does nothing when the block is absent. CurrentBlock is
        // not changed.
        this.blocks.Remove(block);
    }
    /// <summary>
    /// True when an own property node is an indexer, or when any resolved base reports itself
    /// reflected.
    /// </summary>
    public override bool IsReflected() {
        foreach (PropertyNode cc in this.propertyNodes) {
            if (cc.IsIndexer)
                return true;
        }
        if (this.Bases != null) {
            foreach (TypeRef ad in this.Bases) {
                if (ad.resolved != null && ad.resolved.IsReflected())
                    return true;
            }
        }
        return false;
    }
    public override bool HasAlias(string name) {
        return this.HasMember(name);
    }
    public bool HasAnyMember(string name) {
        return this.HasMember(name);
    }
    /// <summary>
    /// Delegates to the first reflected base that has an attribute entry for the name. Otherwise
    /// found stays false and the name is returned unchanged.
    /// </summary>
    public override string ResolveAlias(string name, ref bool found) {
        found = false;
        EntryInfo entry = null;
        foreach (TypeRef ad in this.Bases) {
            try {
                if (ad.resolved != null) {
                    entry = ad.resolved.GetMemberAttribute(name);
                    if (entry != null)
                        return ad.resolved.ResolveAlias(name, ref found);
                }
            }
            catch {
            }
        }
        return name;
    }
    /// <summary>
    /// Uses the same order as IsReflected: the indexer's value type first, then the first reflected
    /// base, then object.
    /// </summary>
    public override TypeRef GetValueType() {
        foreach (PropertyNode cc in this.propertyNodes) {
            if (cc.IsIndexer)
                return cc.ValueType;
        }
        if (this.Bases != null) {
            foreach (TypeRef ad in this.Bases) {
                if (ad.resolved != null && ad.resolved.IsReflected())
                    return ad.resolved.GetValueType();
            }
        }
        return TypeRefs.ObjectType;
    }
    public void SetRename(string name, string newName) {
        if (this.renames == null)
            this.renames = new Hashtable();
        // Created on first use; a second call with the same name replaces the earlier mapping.
        this.renames[name] = newName;
    }
    public void OnMemberAdded(SymbolEntry member) {
    }
}
