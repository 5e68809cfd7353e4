using System;
public class SemanticActions
{
    private UnitConverter unit;
    private PropertyModel currentProperty;
    private System.Collections.Stack typeStack;
    public NodeChain argumentCounter;
    private System.Collections.Stack emitterStack;
    private int visibility; //the visibility of the next member/type
    // 0 = private;
    // 1 = protected
    // 2 = public
    // 3 = published
    // 128 = readonly field

    private ParseSession session = null;
    private int anonymousCounter = 0;
    private CodeEmitter pendingEmitter = null;

    private System.Collections.Stack countStack = new System.Collections.Stack();

    public int pendingKind = 0;
    public int parseMode = -1;

    //so that we can put modifiers on a single member
    private bool readOnlyModifier = false;

    public SemanticActions(ParseSession A)
    {
        session = A;
        unit = A.context;
        anonymousCounter = 0;

        argumentCounter = new NodeChain();
        currentProperty = null;
        parseMode = -1;

        emitterStack = new System.Collections.Stack();
        pendingEmitter = null;
        readOnlyModifier = false;
    }
    public TypeRef BeginEnumeration()
    {
        TypeRef B;
        B = new TypeRef();
        B.enumFlag = true;
        B.Name = "enum";
        if (typeStack == null) typeStack = new System.Collections.Stack();
        typeStack.Push(B);
        return B;
    }
    public TypeRef BeginEnumType(TypeDetails A)
    {
        RegisterTypeArgument(A);
        unit.Formatter.PushIndex(0);
        TypeRef B;
        B = new TypeRef();
        B.enumFlag = true;
        B.Name = "enum";
        if (typeStack == null) typeStack = new System.Collections.Stack();
        typeStack.Push(B);
        return B;
    }
    public
      TypeRef BeginEnumDefault()
    {
        unit.Formatter.PushIndex(0);
        TypeRef B;
        B = new TypeRef();
        B.enumFlag = true;
        B.Name = "enum";
        if (typeStack == null) typeStack = new System.Collections.Stack();
        typeStack.Push(B);
        return B;
    }

    public TypeRef LookupPointerType(string A)
    {
        TypeRef B;
        B = LookupType(A);
        B.isUnsafe = true;
        return B;
    }

    public SymbolEntry ResolveQualifiedSymbol(string A) //find type by name...
    {
        SymbolEntry B;
        B = null;
        string X = A;
        string[] Term = X.Split('.');
        int i = 0;

        foreach (string s in Term)
        {
            if (i == 0)
            {
                B = unit.TypeContext.Resolve(s);
            }
            else if (i > 0)
            {
                //find the symbol within this symbol
                if (B != null)
                {
                    B = SymbolTable.FindNode(B.FirstChild, s);
                }
                else
                {
                    return null;
                }
            }
            i++;
        }
        return B;
    }
    public string BuildGenericSuffix()
    {
        // find out how many descriptors are in the stack...

        string s = "<";
        // PushCount stores one more than the number it is given, so a PushCount(2) makes this loop
        // pop three type refs off the type stack.
        int count = PopCount();
        TypeRef d = null;
        System.Collections.ArrayList ar = new System.Collections.ArrayList();
        if (typeStack == null) typeStack = new System.Collections.Stack();
        for (int i = 0; i < count; i++)
        {
            d = (TypeRef)typeStack.Pop();
            ar.Add(d);
        }

        // The refs were popped newest first, so walking the list backwards restores source order;
        // three refs A, B, C give "<A, B, C>".
        for (int i = ar.Count - 1; i >= 0; i--)
        {
            d = (TypeRef)(ar[i]);
            s = s + d.ToFullString();
            // A separator is written after every entry except the last one read, which is index 0.
            if (i != 0) s = s + ", ";
        }
        s = s + ">";
        return s;
    }

    public TypeRef ApplyGenericArguments(string A)
    {
        TypeRef B;
        B = LookupType(A);
        // LookupType has just pushed its result, so this pop takes that copy back off before the
        // generic arguments below it are collected.
        PopValue(); //pop off the original...
        int count = PopCount();
        TypeRef d = null;
        System.Collections.ArrayList ar = new System.Collections.ArrayList();
        if (typeStack == null) typeStack = new System.Collections.Stack();
        for (int i = 0; i < count; i++)
        {
            d = (TypeRef)typeStack.Pop();
            ar.Add(d);
        }
        // The arguments are handed over in popped order, newest first, and are not reversed here.
        B.PrependArguments(ar);
        return B;
    }

    public void DiscardLookup(string A)
    {
        // The pop comes before the lookup, so the previous top is dropped and the new lookup
        // result is left on the stack in its place.
        PopValue(); //remove from the stack...
        LookupType(A);
    }

    /*searches for the type by name in all the defined types and puts the specified names on the type stack*/
    public TypeRef LookupType(string A)
    {
        // The prefix and the dot after it are both removed, so "Borland.Vcl.Forms" becomes
        // "Forms"; the test ignores case but the cut is by length.
        if (A.ToLower().StartsWith("borland.vclrtl")) A = A.Substring("borland.vclrtl".Length + 1);
        // The vclrtl test runs first because "borland.vcl" is also a prefix of "borland.vclrtl",
        // and trimming the shorter one first would leave "rtl." at the front.
        if (A.ToLower().StartsWith("borland.vcl")) A = A.Substring("borland.vcl".Length + 1);
        if (A.ToLower().StartsWith("borland.delphi")) A = A.Substring("borland.delphi".Length + 1);

        SymbolEntry S;
        TypeRef d;
        // A dotted name is resolved one part at a time, starting in the type context and then
        // moving through the children of each part found.
        S = ResolveQualifiedSymbol(A);
        d = null;

        // Only struct and enum symbols count as types here; any other kind of symbol falls through
        // to the other branches.
        if ((S != null) && (S.kind == SymbolTable.KindStruct || S.kind == SymbolTable.KindEnum))//type symbol?
        {
            d = new TypeRef(S);
        }
        else if ((unit.GetPhase() == 2) && (pendingEmitter == null))
        { //we are parsing and we got an undeclared identifier
            //it could be a variable we cannot resolve yet... for example in the convert phase
            d = TypeRefs.UntypedType.Clone();
        }
        else
        {
            d = DataTypeMap.GetDataTypeFromOwner(unit, A);
        }

        if (typeStack == null) typeStack = new System.Collections.Stack();
        // A null result is pushed as well, so the number of entries on the stack stays the same
        // whether or not the lookup succeeded.
        typeStack.Push(d);

        // The assembly reference is only added when the resolved symbol carries an M value,
        // meaning it came from metadata.
        if (d != null)//so that we can add a "using" for the stuff that is declared below
            if (d.resolved != null)
                if (d.resolved.WrappedType != null)
                    unit.AddAssemblyReference(d.resolved.GetNamespace(), d.resolved.WrappedType.Assembly);

        return d;
    }
    public void PopValue()
    {
        if (typeStack != null) typeStack.Pop();
    }

    /*Load a type used with a constant value*/
    public TypeRef LookupType(string A, int B)
    {
        TypeRef D;
        // LookupType pushes its result, so that copy is popped and the same object is pushed again
        // after its array fields are set, leaving exactly one entry.
        D = LookupType(A);
        // This pop runs before the null check on the next line; the check is redundant here
        // because LookupType has already created the stack.
        typeStack.Pop();//throw away the unused copy
        D.IsArray = true;
        // B is stored as the rank of the array type.
        D.rank = B;
        if (typeStack == null) typeStack = new System.Collections.Stack();
        typeStack.Push(D);
        return D;
    }

    public
void ApplyArgumentsToTop()
    {
        //Reduce all the descriptors into a main descriptor
        //The bottom cell will be the base descriptor
        int i = PopCount();

        TypeRef d, baseMode;//count how many appear in the exprListStack
        d = null;


        System.Collections.ArrayList ar = new System.Collections.ArrayList();
        if (typeStack == null) typeStack = new System.Collections.Stack();
        for (int j = 0; j < i; j++)
        {
            d = (TypeRef)typeStack.Pop();
            ar.Add(d);
        }
        // The base type is the entry just under the popped arguments; it receives them and is
        // pushed back, so the stack ends up with one entry for the whole construct.
        baseMode = (TypeRef)typeStack.Pop();

        baseMode.PrependArguments(ar);

        typeStack.Push(baseMode);
    }
    public
void DropValues()
    {
        int count = PopCount();
        if (typeStack == null) return;
        for (int j = 0; j < count; j++)
        {
            typeStack.Pop();
        }
    }

    public
void DropCountedValues()
    {
        // The count comes from the converter and not from the count stack, so the count stack is
        // left unchanged.
        int count = unit.Converter.PeekOperandCount();
        if (typeStack == null) return;
        for (int j = 0; j < count; j++)
        {
            typeStack.Pop();
        }
    }
    public
void PushSystemType()
    {
        if (typeStack == null) typeStack = new System.Collections.Stack();
        typeStack.Push(TypeRefs.UntypedType.Clone());
    }

    public
void PushCount(int A)
    {
        // Put the number of exprs pushed on the stack...
        countStack.Push(A + 1);
    }

    public
int PopCount()
    {
        // An empty count stack gives 0 rather than throwing, so the callers that pop in a loop
        // then pop nothing.
        if (countStack.Count == 0) return 0;
        return (int)countStack.Pop();
    }

    /*creates a interrim descriptor for the tuple...*/
    public
    void PushMarkedValue()
    {
        TypeRef D = new TypeRef();
        D.IsArray = true;
        // This marker type is replaced later by FinishValue, which pops it and pushes an array
        // clone.
        typeStack.Push(D);
    }

    /*reduces the tuple on the stack...*/
    public
    void FinishValue(bool A)
    {
        TypeRef B;
        B = (TypeRef)typeStack.Pop();
        // The type is cloned before it is flagged as an array, so the object that was on the stack
        // is not modified.
        B = B.Clone();
        B.IsArray = true;
        if (A)
        {
            // The rank comes from the argument counter, and that same number of extra entries is
            // then discarded from the type stack.
            int v = argumentCounter.PopIndex();
            B.rank = v;
            for (; v > 0; v--)
            {
                // we are not going to do anything with it later on.
                try
                {
                    // An InvalidOperationException from popping an empty stack is swallowed here,
                    // so a rank larger than the stack depth is tolerated.
                    typeStack.Pop();
                }
                catch
                {
                }
            }
        }
        typeStack.Push(B);
    }

    public
    void FinishEnumDeclaration()
    {
        TypeRef B, D;
        B = (TypeRef)typeStack.Pop();

        B = B.Clone();

        D = null;

        //to convert delphi enums, a class starting with Enum_
        //must actually be constructed...
        //if the type is an enum then add the enum definition first...

        if ((B.Name != null) && (B.Name.Equals("enum")))
        {
            // The enum member names were queued in the formatter and are detached here in one
            // chain, which is walked below.
            int enumNamesIndex = unit.Formatter.PopIndex(); //pop just enum names and create type
            ChainNode _enumNames = unit.Formatter.DetachItemAt(enumNamesIndex);

            // Set up the name...
            string tempName = unit.TypeContext.currentScope.qualifiedName;

            // The counter increases on every anonymous enum, so two in the same scope produce
            // different class names, such as Enum_X1 and Enum_X2.
            anonymousCounter++;
            SymbolEntry localSC = unit.TypeContext.currentScope;
            // The scope is left so that the enum members are declared in the enclosing scope;
            // localSC is pushed back after the loop.
            unit.TypeContext.LeaveScope();
            string name = "Enum_" + tempName + anonymousCounter;
            SymbolEntry sc = new SymbolEntry(name);
            ClassGenerator gc = new ClassGenerator(sc);
            unit.AddClassGenerator(gc);
            // Depth 2 is set directly instead of being taken from a parent scope.
            sc.depth = 2;
            sc.kind = SymbolTable.KindEnum;
            gc.Kind = 4; //set as enum type.

            D = new TypeRef(sc);
            D.enumFlag = true;

            SymbolEntry childSC = null;

            while (_enumNames != null)
            {
                childSC = null;//create a new one...
                // Declare can return null; a member name that yields null is skipped and not added
                // as a field.
                childSC = unit.TypeContext.Declare(_enumNames.Data.Name);
                if (childSC != null)
                {
                    childSC.owner = unit;
                    childSC.kind = SymbolTable.KindClass;
                    childSC.ParentScope = sc;
                    childSC.dataType = D;
                    gc.AddField(childSC);
                }
                _enumNames = _enumNames.Next;
            }
            // This restores the scope that was left above, so code after the call sees the same
            // current scope as before it.
            unit.TypeContext.PushScope(localSC); //restore the current scope...
        }

        // When an enum class was built, its type replaces the popped placeholder "enum" type.
        if (D != null) B = D.Clone();

        B.IsArray = true;
        B.rank = 1;
        // Besides the array flags, the result is marked isOut; DeclareStaticVariables does not
        // emit an initializer for isOut types.
        B.isOut = true;//set the type as a pointer
        typeStack.Push(B);
    }


    public
    void FinishTypeReference()
    {
        TypeRef X;
        X = (TypeRef)typeStack.Pop();

        X = X.Clone();
        // The clone is never null, so X != null always holds here; only symbols with the sn flag
        // get a fresh declaration under the name in so.
        if ((X != null) && (X.resolved != null) && X.resolved.IsLoaded)
        {
            //we need to do a little more work with these
            SymbolEntry B = unit.TypeContext.Declare(X.resolved.typeFullName);
            B.owner = unit;
            X = new TypeRef(B);
        }

        // The rebuilt reference is pushed before isReference is set, which is fine because the
        // stack holds the same object.
        typeStack.Push(X);
        if (X != null)
        {
            X.isReference = true;
            if (X.resolved != null)
                if (X.resolved.WrappedType != null)
                    unit.AddAssemblyReference(X.resolved.GetNamespace(), X.resolved.WrappedType.Assembly);
        }
    }

    /*Types*/
    public
    void BeginProgram(TypeDetails A, bool B)
    {
        // When the program header has parameters, their names are detached from the formatter and
        // thrown away, so nothing from them remains queued.
        if (B)
        { //it has params... so create a parameter list..
            int i = unit.Formatter.PopIndex();
            unit.Formatter.DetachItemAt(i);
        }
        SymbolEntry S;
        S = unit.TypeContext.DeclareGlobal(A.Name);

        S.owner = unit;
        // The namespace is stripped before the scope is pushed, so every symbol declared after
        // this is nested under the bare name.
        S.StripNamespace();
        unit.TypeContext.PushScope(S);
        // A leading comment, if there is one, becomes the prologue of the generated file.
        string comment = unit.TakeComment();
        if (comment != null) unit.Prologue = comment;
        ClassGenerator G;
        G = new ClassGenerator(S);
        G.IsFrozen = true;
        unit.UnitName = A.Name;
        unit.UnitKind = "program";
    }

    public
    void BeginUnit(TypeDetails A)
    {
        SymbolEntry S;
        S = unit.TypeContext.DeclareGlobal(A.Name);
        S.owner = unit;
        S.StripNamespace();
        unit.TypeContext.PushScope(S);
        ClassGenerator G = new ClassGenerator(S);
        G.IsFrozen = true;
        string comment = unit.TakeComment();
        if (comment != null) unit.Prologue = comment;
        unit.UnitName = A.Name;
        unit.UnitKind = "unit";
    }
    public
    void BeginPackage(TypeDetails A)
    {
        SymbolEntry S;
        S = unit.TypeContext.DeclareGlobal(A.Name);
        S.StripNamespace();
        S.owner = unit;

        unit.TypeContext.PushScope(S);
        unit.UnitName = A.Name;
        string comment = unit.TakeComment();
        if (comment != null) unit.Prologue = comment;
        ClassGenerator G = new ClassGenerator(S);
        G.IsFrozen = true;
        unit.UnitKind = "package";
    }
    public
    void BeginLibrary(TypeDetails A)
    {
        SymbolEntry S;
        S = unit.TypeContext.DeclareGlobal(A.Name);
        S.StripNamespace();
        S.owner = unit;

        unit.TypeContext.PushScope(S);
        string comment = unit.TakeComment();
        if (comment != null) unit.Prologue = comment;

        unit.UnitName = A.Name;
        ClassGenerator G = new ClassGenerator(S);
        G.IsFrozen = true;
        unit.UnitKind = "library";
    }

    public
    void EndUnitScope() // reset the scope to the global level...
    {
        // Leaving the scope alone does not clear the scope state; ResetScope must follow, in this
        // order.
        unit.TypeContext.LeaveScope(); //set it to the global scope...
        unit.TypeContext.ResetScope(); //destroy the symbol...
    }

    public
    void ProcessUsesClauses()
    {
        int i = unit.Formatter.PopIndex();
        ChainNode B = unit.Formatter.DetachItemAt(i);
        while (B != null)
        {
            // A node with a paired item is written through EC together with the paired name; a
            // node without one goes through FC by its name alone.
            if (B.PairedItem != null)
            {
                unit.AddIncludeFile(B.Data.Name, B.PairedItem.Data.Name);
            }
            else
            {
                unit.AddUsedUnit(B.Data.Name);
            }
            B = B.Next;
        }
    }

    public
    void MarkInterfaceSection()
    {
        // Index 1 is detached directly, with no matching pop of the index stack.
        unit.Formatter.DetachItemAt(1);//clear out the params for a function/procedure
    }

    public
    void RegisterTypeArgument(TypeDetails A) //the next data being scanned will be of type A
    {
        unit.Formatter.AppendItem(A);
    }
    public
    void RegisterTypePair(TypeDetails A, TypeDetails B) //the next data being scanned will be of type A with default value B
    {
        unit.Formatter.AppendPair(A, B);
    }
    public
    void AssignSymbolValue(string A)
    {
        SymbolEntry B = unit.TypeContext.Declare(A);//look it up first...
        TypeRef D = (TypeRef)typeStack.Pop();
        B.dataType = D;
        B.kind = SymbolTable.KindUnknown;
    }
    public
    void BeginTypeDeclaration(TypeDetails A) //function/procedure/method...
    {
        // The type stack is emptied so that values left over from a previous declaration cannot be
        // taken as part of this type.
        if (typeStack != null) typeStack.Clear();

        SymbolEntry symbol = unit.TypeContext.Declare(A.Name);//look it up first...
        symbol.kind = SymbolTable.KindStruct;//method

        symbol.owner = unit;
        unit.TypeContext.PushScope(symbol); //this is now the current scope

        string comment = unit.TakeComment();
        if (comment != null) symbol.suffix = comment;

        // IsPrivate marks a generic declaration here: the type parameters are collected from the
        // formatter and stored as the symbol's arguments.
        if (A.IsPrivate)
        {
            symbol.isVirtual = true;

            // The formatter count is the number of nested name groups; the indices of all the
            // groups are summed to find how many names to detach.
            int index = unit.Formatter.PopCount();//what level of genericTypes
            symbol.arguments = new System.Collections.ArrayList();

            int numNames = 0;
            int i;
            for (i = 0; i < index; i++)
            {
                // For example, groups of 2 and 1 names make numNames 3.
                numNames = numNames + unit.Formatter.PopIndex();//get the next level of names
            }

            ChainNode gtlist = unit.Formatter.DetachItemAt(numNames);//get the parameter types...

            SymbolEntry genericSC = null;
            while (gtlist != null)
            {
                genericSC = unit.TypeContext.Declare(gtlist.Data.Name);
                genericSC.isDefault = true;
                genericSC.kind = SymbolTable.KindStruct;
                genericSC.dataType = new TypeRef(genericSC);

                // A hint holds the constraint text for a type parameter and is kept in tag, where
                // CompleteTypeHeritage later resolves it.
                if (gtlist.Data.Hint != null)//is there is extra information..
                    genericSC.tag = gtlist.Data.Hint;

                symbol.arguments.Add(genericSC);

                gtlist = gtlist.Next;
            }
        }
    }

    public
    void SetTypeAncestor(TypeDetails A)
    {
        // The index is peeked and not popped, so the same chain stays queued for the code that
        // consumes it later.
        int i = unit.Formatter.PeekIndex(); //the little scope that got added above
        ChainNode B = unit.Formatter.GetItemAt(i);


        while (B != null)
        {
            // Every name in the group gets the same hint, so a shared constraint applies to each
            // type parameter in the group.
            B.Data.Hint = A.Name; //set the scope name
            B = B.Next;
        }//while
    }

    private void CompleteReferenceDeclaration()
    {
        unit.TakeComment();
        TypeRef B = (TypeRef)typeStack.Pop();
        SymbolEntry S = unit.TypeContext.currentScope;

        //more specific variable name
        S.kind = SymbolTable.KindEnum;
        // The name is taken from the first source available, in order: the type name, then the
        // resolved symbol, then the owner.
        if (B.Name != null)
        {
            S.qualifiedName = B.Name;
        }
        else if (B.resolved != null)
        {
            S.qualifiedName = B.resolved.GetFullTypeName();
        }
        else if (B.owner != null)
        {
            S.qualifiedName = unit.GetAccessName(B.owner);
        }

        //basic type info
        S.dataType = B;
        // The array flag and rank are copied onto the symbol so that later code can declare it
        // with the matching array rank.
        S.isStatic = B.IsArray;
        S.declaredSize = B.rank;

        unit.TypeContext.LeaveScope(); //reset the scope...
    }

    //enumeration type definitions
    private void CompleteEnumDeclaration()
    {
        unit.TakeComment();

        int enumNamesIndex = unit.Formatter.PopIndex(); //pop just enum names and create type
        ChainNode _enumNames = unit.Formatter.DetachItemAt(enumNamesIndex);

        TypeRef B = (TypeRef)typeStack.Pop();
        SymbolEntry S = unit.TypeContext.currentScope;
        // The popped placeholder is renamed after the current scope, so the enum type carries the
        // declared name and not "enum".
        B.Name = S.qualifiedName;

        ClassGenerator G = new ClassGenerator(S);
        unit.AddClassGenerator(G);
        S.kind = SymbolTable.KindEnum;

        S.dataType = B;
        G.Kind = 4;//set the type of the enum
        //Create the scoping for the enum things to be added later...


        TypeRef newB = new TypeRef(S);
        // The scope is left before the members are declared, so they land in the enclosing scope
        // instead of inside the enum.
        unit.TypeContext.LeaveScope();
        SymbolEntry child = null;

        while (_enumNames != null)
        {
            child = null;//create a new one...
            child = unit.TypeContext.Declare(_enumNames.Data.Name);
            if (child != null)
            {
                child.dataType = newB;
                child.kind = SymbolTable.KindClass;
                child.owner = unit;
                child.ParentScope = S;
                G.AddField(child);
            }
            _enumNames = _enumNames.Next;
        }
    }

    //record declarations
    public
    void CompleteSetDeclaration()
    {
        unit.TakeComment();

        TypeRef B = (TypeRef)typeStack.Pop();
        // A popped type with no resolution, name or owner leaves no class behind, but the scope is
        // still left below.
        if ((B.resolved != null) || (B.Name != null) || (B.owner != null))
        { //we don't want void declarations of classes for alias types
            SymbolEntry S = unit.TypeContext.currentScope;

            ClassGenerator G = new ClassGenerator(S);
            unit.AddClassGenerator(G);

            S.kind = SymbolTable.KindStruct; //a method...
            S.dataType = new TypeRef();
            S.dataType.Name = S.qualifiedName;
            S.alias = S.qualifiedName;

            //temporarily set the return type to the class
            G.Kind = 6;//type..as a record

            //get the parameter list type if it exists...
            G.Invoke = B.owner;//add the generic arguments to the typing info

            S.isStatic = B.IsArray;
            S.declaredSize = B.rank;
        }


        unit.TypeContext.LeaveScope();
    }
    /* Variables */

    //Aliased types
    public
void CompleteAliasDeclaration()
    {
        unit.TakeComment();
        TypeRef B = (TypeRef)typeStack.Pop();
        // As with sets, an empty type is not recorded on the symbol, but the scope is still left.
        if ((B.resolved != null) || (B.Name != null) || (B.owner != null))
        { //we don't want void declarations of classes for alias types
            SymbolEntry S = unit.TypeContext.currentScope;
            S.dataType = B;
            S.qualifiedName = B.Name;
            S.isStatic = B.IsArray;
            S.declaredSize = B.rank;
            // don't add to the symbol table yet...
            // let the rest of the commands handle that

        }
        unit.TypeContext.LeaveScope(); //return to the current scope
    }

    public
    void ResetDeclarationState()
    {
        //Normally a comment - but used for types that have assignments (uninitialized variables)
        unit.TakeComment();
        unit.TypeContext.LeaveScope();//return the symbol table to the current scope
        if (typeStack != null) typeStack.Clear(); //clean up the type stack   

        // This resets visibility directly and does not clear readOnlyModifier, unlike the
        // Visibility setter.
        visibility = 0;//always return it to the default value of private...
    }
    /*simple variable declarations*/
    public void PushCurrentSymbol()
    {
        SymbolEntry S = unit.TypeContext.currentScope;

        if (typeStack == null) typeStack = new System.Collections.Stack();

        // Inside an anonymous Record_ scope the stack moves up one level first, so the pushed type
        // is not the record itself and cannot refer to itself.
        if ((S != null) && (S.qualifiedName.StartsWith("Record_")))
        { //we want to go 1 up so that the type is not this (recursive)
            unit.TypeContext.LeaveScope();
        }
        typeStack.Push(new TypeRef(S));
    }

    public
    void BeginRecord()
    {
        SymbolEntry B = unit.TypeContext.currentScope; //the latest type...
        ClassGenerator Z;
        // A struct scope is converted into a record in place (kind 5) instead of creating an
        // anonymous Record_ scope.
        if (B.kind == SymbolTable.KindStruct)  //currently in a method
        {
            Z = new ClassGenerator(B);
            unit.AddClassGenerator(Z);
            B.kind = SymbolTable.KindEnum;
            Z.Kind = 5;
            return;
        }

        anonymousCounter++;
        // The counter makes each anonymous record name unique, such as Record_1 and Record_2.
        string ns = "Record_" + anonymousCounter;
        SymbolEntry S = new SymbolEntry(ns);  //the scope created for record declaration
        S.ParentScope = unit.TypeContext.currentScope; //configure the parent relationship
        S.depth = S.ParentScope.depth + 1;

        S.kind = SymbolTable.KindStruct; //officially is an anonymous method so we can snip it off later...
        S.owner = unit;
        S.binder = new ClassGenerator(S);
        unit.AddClassGenerator(S.binder);
        S.binder.Kind = 5; //define it as a record...
        unit.TypeContext.PushScope(S);
        unit.CacheSymbol(unit.Parser.ToText(), S);
    }

    /*A yet to be determined record type (name)*/
    public
    void BeginClassBody()
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        if (S.binder == null)
        {
            ClassGenerator Z = new ClassGenerator(S);
            unit.AddClassGenerator(Z);
            S.kind = SymbolTable.KindEnum;
            // pendingKind is used only here and is reset right after, so a value set for one class
            // body cannot reach the next one.
            Z.Kind = pendingKind;
        }
        pendingKind = 0;
        if (typeStack == null) typeStack = new System.Collections.Stack();
        //Just a marker in case we want to do related things...
        typeStack.Push(new TypeRef());
    }

    public
    void ApplyRecordVisibility(int A)
    {
        // One grammar value turns on IsAbstract; every other value turns on IsSealed.
        if (A == Parser2.TableValueBD)
        { //we are in a private section...
            SymbolEntry B = unit.TypeContext.currentScope;
            ClassGenerator Z = B.binder;
            Z.IsAbstract = true; //turn on privacy for these members...
        }
        else
        { //can be published or protected...
            SymbolEntry B = unit.TypeContext.currentScope;
            ClassGenerator Z = B.binder;
            Z.IsSealed = true; //protected section
        }
    }

    /*variable lists*/
    public
    void PopFieldsIntoScope() //declarations for a List of variables within a structured type (class)
    {
        SymbolEntry B = unit.TypeContext.currentScope;
        ClassGenerator Z = B.binder;
        // One entry is popped for each counted type, plus one because PushCount added one; each
        // type is added to the class as a base.
        int i = this.PopCount();
        TypeRef D = null;
        int j;
        if (typeStack == null) typeStack = new System.Collections.Stack();
        //expecting a set of types at the top to do with variables
        for (j = 0; j < i; j++)
        {
            D = (TypeRef)typeStack.Pop();
            Z.AddBase(D.ToFullString(), D);
        }

    }
    /*enumeration lists...*/
    public
    void CompleteVarDeclaration()
    {
        int v = 0;

        ChainNode B = null;
        TypeRef D = (TypeRef)typeStack.Pop();

        SymbolEntry S = null;

        // When the popped type is the "enum" placeholder, two chains are queued: the member names
        // first and then the variable names.
        if ((D.enumFlag) && (D.Name.Equals("enum")))
        {
            v = unit.Formatter.PopIndex();
            ChainNode enumL = unit.Formatter.DetachItemAt(v); //the first set of enumeration names
            v = unit.Formatter.PopIndex();
            B = unit.Formatter.DetachItemAt(v); //the second set of enumeration constants...

            anonymousCounter++;
            // The enum class is named after the first variable plus the counter, such as
            // Enum_Colors3.
            string name = "Enum_" + B.Data.Name + anonymousCounter;
            SymbolEntry sc = new SymbolEntry(name);
            ClassGenerator gc = new ClassGenerator(sc);
            unit.AddClassGenerator(gc);
            sc.depth = 2;
            sc.kind = SymbolTable.KindEnum;
            gc.Kind = 4; //set as enum type.

            TypeRef D2 = new TypeRef(sc);
            D2.enumFlag = true;

            //First occurence 
            SymbolEntry childSC = null;

            while (enumL != null)
            {
                childSC = null;//create a new one...
                childSC = unit.TypeContext.Declare(enumL.Data.Name);
                if (childSC != null)
                {
                    childSC.owner = unit;
                    childSC.kind = SymbolTable.KindClass;
                    childSC.visibility = visibility;
                    childSC.ParentScope = sc;
                    childSC.prefix = null;
                    childSC.dataType = D2;
                    gc.AddField(childSC);
                }
                enumL = enumL.Next;
            }

            //should be in a record...
            sc = unit.TypeContext.currentScope;
            ClassGenerator gc3 = sc.binder;
            //Second Occurence
            while (B != null)
            {
                S = unit.TypeContext.Declare(B.Data.Name); //binding to a specific value...
                S.kind = SymbolTable.KindUnknown;
                S.owner = unit;
                S.dataType = D2;

                //set up the privacy flags for the symbol...
                if (readOnlyModifier)
                    S.visibility = 128 | visibility;
                else
                    S.visibility = visibility;

                if (gc3 != null)
                {
                    string comment = unit.TakeComment();
                    if (comment != null) S.suffix = comment;

                    //adds within the same context as record privacy flags...
                    gc3.AddField(S);
                }

                B = B.Next;
            }
        }
        else
        {
            v = unit.Formatter.PopIndex();
            B = unit.Formatter.DetachItemAt(v);

            S = unit.TypeContext.currentScope;
            ClassGenerator pw = S.binder;
            while (B != null)
            {
                S = unit.TypeContext.Declare(B.Data.Name); //variable names binding to the specific type...
                S.owner = unit;
                // Each variable gets its own clone, so changes to one variable's type do not
                // affect the others in the same list.
                S.dataType = D.Clone();

                    // The configured prefix is applied before the keyword escape, so the escape
                    // sees the full final name.
                    if (ConfigLoader.FieldsPrefix != null)
                        S.PrependPrefix(ConfigLoader.FieldsPrefix);

                S.ApplyKeywordEscape();

                //set up the privacy flags for the symbol...
                if (readOnlyModifier)
                    S.visibility = 128 | visibility;
                else
                    S.visibility = visibility;

                if (pw != null)
                {
                    string comment = unit.TakeComment();
                    if (comment != null) S.suffix = comment;

                    pw.AddField(S);
                }

                B = B.Next;
            }
        }
        // This collects a trailing comment on the same line so that it does not attach to the next
        // declaration.
        unit.TakeComment();//if there is a comment on the same line...
    }//list

    //constructors
    public
    void BeginRoutine()
    {
        // The routine name is always taken from index 1 of the formatter.
        ChainNode B = unit.Formatter.DetachItemAt(1);

        SymbolEntry S = unit.TypeContext.Declare(B.Data.Name);
        S.ApplyKeywordEscape();
        // The member is always flagged 128 on top of the current visibility.
        S.visibility = 128 | visibility;
        currentProperty = new PropertyModel(S);

        SymbolEntry scope = unit.TypeContext.currentScope;
        if (scope.binder != null)
            scope.binder.AddMember(currentProperty);
    }

    public
    void AttachDestructor(string A)
    {
        if (currentProperty == null) return;
        SymbolEntry B = unit.TypeContext.FindInEnclosingScopes(A);
        if ((B != null) && (B.sub != null))
        {
            B.sub.Reset();
        }
    }
    public
    void SetPropertyReader(string A)
    {
        if (currentProperty == null) return;
        // The name passed to the reader is stored as SetterName, and the resolved symbol becomes
        // Setter; the writer mirrors this with the getter fields.
        currentProperty.SetterName = A;
        SymbolEntry B = unit.TypeContext.FindInEnclosingScopes(A);
        if (B != null)
        {
            currentProperty.Setter = B;
            B.isAbstract = true; //is super...
            B.modifiers = currentProperty;  //points to child
        }
    }
    public
    void SetPropertyWriter(string A)
    {
        if (currentProperty == null) return;
        currentProperty.GetterName = A;
        SymbolEntry B = unit.TypeContext.FindInEnclosingScopes(A);
        if (B != null)
        {
            B.modifiers = currentProperty; //point the other way...
            B.isSealed = true; //is child...
            currentProperty.Getter = B; // pointed at by
        }
    }

    public
    void BeginPropertyDeclaration()
    {
        //A = name
        ChainNode B = unit.Formatter.DetachItemAt(1);

        SymbolEntry S = unit.TypeContext.FindInEnclosingScopes(B.Data.Name);
        // If the name already exists, a new entry is chained as its next sibling, so overloads
        // with one name live in a sibling chain.
        if (S == null)
        {
            S = unit.TypeContext.Declare(B.Data.Name);
        }
        else
        { //have to bind it to the Symbol Name
            S.NextSibling = new SymbolEntry(B.Data.Name);
            S = S.NextSibling;
        }

        S.ApplyKeywordEscape();
        S.visibility = visibility;//should be public...
        currentProperty = new PropertyModel(S);

        SymbolEntry scope = unit.TypeContext.currentScope;
        if (scope.binder != null)
            scope.binder.AddMember(currentProperty);

        string comment = unit.TakeComment();
        if (comment != null) S.suffix = comment;
    }

    public
    void MarkRoutineThis()
    {
        if (currentProperty != null) currentProperty.IsIndexer = true;
        if (currentProperty != null) currentProperty.declaration.qualifiedName = "this";
    }

    public
    void MarkRoutineStatic()
    {
        if (currentProperty != null) currentProperty.IsInherited = true;
    }

    public
    void SetRoutineBody()
    {
        if (currentProperty == null) return;

        SymbolEntry S = currentProperty.declaration;
        // This pops the type stack even though the type is assigned to the declaration below; with
        // no current property it returns first and leaves the stack alone.
        TypeRef B = (TypeRef)typeStack.Pop();
        S.dataType = B;
    }

    public
    void AttachParameters()
    {
        // The type is popped before the null check on currentProperty, so the stack is consumed
        // even when the method then returns.
        TypeRef B = (TypeRef)typeStack.Pop();

        int i = unit.Formatter.PopIndex();
        ChainNode C = unit.Formatter.DetachItemAt(i);

        SymbolEntry S = null;

        if (B == null)
        {
            B = TypeRefs.UntypedType;
        }

        // The parameter names have already been detached above, so an early return here drops
        // them.
        if (currentProperty == null) return;

        if (ConfigLoader.IsIndexerPropertiesMode)
        {
            currentProperty.declaration.qualifiedName = "this";
        }

        while (C != null)
        {
            S = new SymbolEntry(C.Data.Name);

            S.isExternal = true;
            S.dataType = B.Clone();
            S.kind = SymbolTable.KindUnknown;
            S.owner = unit;
            // Each parameter sits one level deeper than the property that owns it.
            S.depth = currentProperty.declaration.depth + 1;

            currentProperty.AddParameter(S);
            C = C.Next;
        }//while
    }
    /*declares a virtual method...**/
    public
    void OnNoOpStart()
    {
        //ignore as there is no direct equivalent in C#
    }

    public
    void OnNoOpEnd()
    {
        //currently only an Operator overload since we have 
        //Method overloading available
    }

    public
    void OnNoOpStatement()
    {
        //previously handled the quotes
    }

    public
    void OnNoOpClose()
    {
        //all the same for Constructor / type parameter list
    }

    public
    void OnNoOpLabel(string A) //string constant scale of 0..256
    {
    }
    /*Method Declarations*/
    //delphi has default int values
    public
    void SetPropertyIndex(TypeDetails A)
    {
        TokenNode D = unit.Converter.RemoveNodeAt(1);

        // Only an "index" specifier is recorded; the name test ignores case.
        if (A.Name.ToLower().Equals("index"))
        {
            if (currentProperty != null) currentProperty.IndexArgument = D.GetText();
        }
    }

    public
    void SetPropertyDefaultValue()
    {
        TokenNode D = unit.Converter.RemoveNodeAt(1);
        if (currentProperty != null) currentProperty.CachedText = D.GetText(); //the data type for the default
    }

    public
    void FinishRoutine()
    {
        if (currentProperty != null) currentProperty.ClearAccessors();

        currentProperty = null;
    }
    public
    void ClearRoutine()
    {
        //type and var...
        currentProperty = null;
    }

    /* properties */
    public
    void MarkAsDeferredAccess()
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        // The scope is left first, so the type created below refers to the inner symbol while
        // later lookups start from the enclosing scope.
        unit.TypeContext.LeaveScope(); //scope is now to the symbols that are higher...

        if (typeStack != null) typeStack.Clear();

        TypeRef D = new TypeRef(S);
        D.isGeneric = true;

        if (typeStack == null) typeStack = new System.Collections.Stack();
        typeStack.Push(D);
    }

    public
    void BeginAnonymousScope(bool A) //true = property
    {
        SymbolEntry B = null;
        // This placeholder name is meant to be one that no source identifier could use.
        B = new SymbolEntry(" &*%$ ");

        SymbolEntry B2 = unit.TypeContext.currentScope;
        B.owner = unit;
        B.depth = B2.depth + 1;
        B.ParentScope = B2;
        if (A)
        {
            B.kind = SymbolTable.KindGeneric;
        }
        else
        {
            B.kind = SymbolTable.KindFunction;
        }
        unit.TypeContext.PushScope(B); //we do want it on the current scope...

        B.arguments = new System.Collections.ArrayList();
    }

    public
    void BeginCallFrame()
    {

        SymbolEntry B = unit.TypeContext.currentScope;

        CodeEmitter D = new CodeEmitter(B); //will do the output for the code inside the property...
        D.Suffix = unit.Parser.ToText();

        // A function scope gets emitter kind 2; every other kind, including generic, gets kind 1.
        if (B.kind == SymbolTable.KindFunction)
        {
            D.Kind = 2;
        }
        else
        {
            D.Kind = 1;
        }

        D.IsNewSlot = false;
        emitterStack.Push(D);
        unit.AddEmitter(D);//push the processor thread onto the currently active queue...
    }

    public
    void EndCallFrame()
    {
        if ((emitterStack != null) && (emitterStack.Count > 0))
            emitterStack.Pop();
        unit.TypeContext.LeaveScope();
    }

    public
    void MarkFrameRaised()
    {
        // Peek throws InvalidOperationException when the emitter stack is empty.
        CodeEmitter D = (CodeEmitter)emitterStack.Peek();

        if (D != null)
        {
            D.IsSkipped = true;
        }
    }

    public
    void MarkFrameExited()
    {
        CodeEmitter D = (CodeEmitter)emitterStack.Peek();

        if (D != null)
        {
            D.IsExtern = true;
        }
    }


    public bool ShouldAbortFrame(Preprocessor A)
    {
        CodeEmitter D = (CodeEmitter)emitterStack.Peek();
        // A skipped or extern frame has no body to write, so a marker is inserted in place of the
        // body and the caller stops.
        if ((D.IsExtern) || (D.IsSkipped))
        {//no need to write anything just yet...

            A.InsertNobodyMarker(); //clean up the comment...
            return true;
        }
        return false;
    }

    public
    void LoadSymbolDeclaration(TypeDetails A, int B)
    {
        if (typeStack != null) typeStack.Clear(); //first clean out the type stack
        unit.AdvanceStatus("Loading " + A.Name);

        SymbolEntry S = null;

        SymbolEntry B2 = unit.TypeContext.currentScope;
        // A name with no dot is a new member of the current scope; a dotted name is bound to the
        // scope found by its qualifier.
        if (A.Name.IndexOf(".") == -1)
        {
            S = new SymbolEntry(A.Name);
            S.ParentScope = B2;
            S.owner = unit;
            S.depth = B2.depth + 1;
            S.visibility = visibility;

            S.arguments = new System.Collections.ArrayList();

            // Kinds 1, 3 and 5 become generic (property) symbols, and every other kind becomes a
            // function symbol.
            if ((B == 1) || (B == 3) || (B == 5))
            {
                S.kind = SymbolTable.KindGeneric;//property...
            }
            else
            {
                S.kind = SymbolTable.KindFunction;
            }

            if (B == 3) //allow for non-standard set indexes too!
            {
                S.dataType = new TypeRef(B2); // returned...
                S.isReadOnly = true;//const parameters...
            }

            if (B == 4)
            {
                S.dataType = new TypeRef(B2); // returned...
            }

            if ((B2 != null) && ((B2.kind == SymbolTable.KindGeneric) || (B2.kind == SymbolTable.KindFunction)))
            { //we do not want this to appear at the top level
                // When nested in another routine, the name gets the parent as a prefix so that
                // nested routines cannot collide.
                S.PrefixWithParent(B2);//make it a sibling
            }

            unit.TypeContext.PushScope(S); //this is now the current scope - add to the system...

            CodeEmitter D = new CodeEmitter(S);
            D.Suffix = unit.Parser.ToText();
            D.Kind = B; //it's a set, read or write etc...
            D.IsNewSlot = false;
            // Exactly one emitter is pushed for each scope pushed, and the closing handlers pop
            // both together.
            emitterStack.Push(D);//push the processor thread onto the currently active queue...


            if (A.IsPrivate)
            {
                int index = unit.Formatter.PopCount();//what level of genericTypes
                int numNames = 0;
                int i;
                for (i = 0; i < index; i++)
                {
                    numNames = numNames + unit.Formatter.PopIndex();//get the next level of names
                }

                ChainNode gtlist = unit.Formatter.DetachItemAt(numNames);//get the parameter types...

                SymbolEntry genericSC = null;
                while (gtlist != null)
                {
                    genericSC = unit.TypeContext.Declare(gtlist.Data.Name);
                    genericSC.kind = SymbolTable.KindStruct; //these are methods...
                    genericSC.isDefault = true;
                    genericSC.dataType = new TypeRef(genericSC);


                    if (gtlist.Data.Hint != null)//is there is extra information..
                        genericSC.tag = gtlist.Data.Hint;

                    D.AddTypeParameter(genericSC);
                    gtlist = gtlist.Next;
                }
            }
        } //clean version
        else
        { //find the enclosing scope...
            // A dotted name is split at the last dot; for example, "TForm1.Button1Click" gives the
            // scope "TForm1" and the member "Button1Click".
            string enclosingScope = A.Name.Substring(0, A.Name.LastIndexOf("."));

            string lastElement = A.Name.Substring(A.Name.LastIndexOf(".") + 1);

            B2 = ResolveSymbolPath(enclosingScope);

            if (B2 != null)
            {

                // Two scopes are pushed on this path, the owner and then the member, so IsNewSlot
                // is true and the extra level is left later in BindAccessorMember.
                unit.TypeContext.PushScope(B2); //this should scoping and the current symbol level right...

                S = new SymbolEntry(lastElement);
                S.ParentScope = B2;
                S.owner = unit;
                S.depth = B2.depth + 1;
                S.visibility = visibility;

                S.arguments = new System.Collections.ArrayList();
                CodeEmitter D = new CodeEmitter(S);
                D.IsNewSlot = true;
                D.Suffix = unit.Parser.ToText();

                if (B2.binder != null) B2.binder.OnMemberAdded(S);

                //need to set privacy later...

                if (lastElement.ToLower().Equals("destroy"))
                { //it is a destructor...
                    // When the option is on, a method named destroy in any letter case becomes
                    // kind 4.
                    if (ConfigLoader.DestroyToDestructor) B = 4; //it is the destroy method so treat it differently...
                }

                D.Kind = B;  //it's a set, read or write etc...

                if ((B == 1) || (B == 3) || (B == 5))
                {
                    S.kind = SymbolTable.KindGeneric;//property...
                }
                else
                {
                    S.kind = SymbolTable.KindFunction;
                }

                if (B == 3) //allow for non-standard set indexes too!
                {
                    S.dataType = new TypeRef(B2); // returned...
                    S.isReadOnly = true;//const parameters...
                }

                if (B == 4)
                {
                    S.dataType = new TypeRef(B2); // returned...
                }


                emitterStack.Push(D);

                unit.TypeContext.PushScope(S); //this is now the current scope...


                if (A.IsPrivate)
                {
                    int index = unit.Formatter.PopCount();//what level of genericTypes
                    int numNames = 0;
                    int i;
                    for (i = 0; i < index; i++)
                    {
                        numNames = numNames + unit.Formatter.PopIndex();//get the next level of names
                    }

                    ChainNode gtlist = unit.Formatter.DetachItemAt(numNames);//get the parameter types...
                    S.isVirtual = true;
                    SymbolEntry genericSC = null;
                    while (gtlist != null)
                    {
                        genericSC = unit.TypeContext.Declare(gtlist.Data.Name);
                        genericSC.kind = SymbolTable.KindStruct; //these are methods...
                        genericSC.isDefault = true;

                        if (gtlist.Data.Hint != null)//is there is extra information..
                            genericSC.tag = gtlist.Data.Hint;

                        genericSC.dataType = new TypeRef(genericSC);
                        D.AddTypeParameter(genericSC);

                        gtlist = gtlist.Next;
                    }

                }
            }
            else
            {
                //this also happens with improperly declared local files
                //that are never actually written...

                unit.ReportWarning("Undeclared identifier(1): '" + A.Name + "'");
            }
        }

        unit.TakeComment();
    }

    public SymbolEntry ResolveSymbolPath(string A) //find symbol by name...
    {
        //check for a generic and cut it off if it is one
        if (A.IndexOf("<") != -1)
        {
            // Generic arguments are cut off before resolving; for example, "TList<T>.Add" becomes
            // "TList".
            A = A.Substring(0, A.IndexOf("<"));
        }

        //split out and look for the first part of this
        string X = A;
        string[] Term = X.Split('.');
        
        SymbolEntry B = null;
        int i = 0;
        foreach (string s in Term)
        {
            if (i == 0)
            {
                B = unit.TypeContext.FindInEnclosingScopes(s);
            }
            else if (i > 0)
            {
                //find the symbol within this symbol
                if (B != null)
                {
                    B = SymbolTable.FindNode(B.FirstChild, s);
                }
                else
                {
                    return null;
                }
            }
            i++;
        }

        return B;
    }

    public
    void MarkFrameReturned()
    {
        if (emitterStack.Count == 0) return;
        CodeEmitter B = (CodeEmitter)emitterStack.Peek();

        if (B != null)
        {
            B.IsAbstract = true;

            SymbolEntry S = FindEnclosingClassScope(B.Member);
            if ((S != null) && (S.binder != null))
            {
                S.binder.IsAbstract = true; //start the private section...
            }
        }
    }

    public
    void MarkFrameBreak()
    {
        if (emitterStack.Count == 0) return;

        CodeEmitter B = (CodeEmitter)emitterStack.Peek();

        if (B != null)
        {
            B.IsOverride = true;
        }
    }

    public
    void MarkFrameContinue()
    {
        if (emitterStack.Count == 0) return;

        CodeEmitter B = (CodeEmitter)emitterStack.Peek();
        if (B != null)
        {
            B.IsVirtual = true;
        }
    }

    public
    void CloseFrame()
    {
        if ((emitterStack == null) || (emitterStack.Count == 0)) return;

        CodeEmitter B = (CodeEmitter)emitterStack.Pop();
        unit.TypeContext.LeaveScope();

        if (typeStack != null) typeStack.Clear();

        // Emitters marked abstract or extern, or any emitter while parseMode is 2, are bound as
        // stub members; the rest go to QB.
        if ((B.IsAbstract) || (B.IsExtern) || (parseMode == 2))
        { //create the stub routines for a property that is read or written
            BindAccessorMember(B); //create a property
        }
        else
        {
            unit.AddDeclaredMethod(B);
        }
    }


    /*creates the read and write methods for the property and fields*/
    private void BindAccessorMember(CodeEmitter A)
    {
        SymbolEntry S = A.Member;
        // The member is looked up by its original name among the parent's children, so an existing
        // declaration gets the implementation attached.
        SymbolEntry S2 = SymbolTable.FindNode(S.ParentScope.FirstChild, S.originalName); // need to find what is in the parent
        if (S2 != null)
        {
            //we have to go down to the last property definition and bind it there...
            SymbolEntry last = S2;
            while (S2 != null)
            {
                last = S2;
                S2 = S2.NextSibling;
            }
            // When the loop ends S2 is always null, so last holds the tail of the sibling chain.
            if (S2 == null) S2 = last; //should always end up with the last one...
            S2.NextSibling = S;
        }
        else
        {
            S2 = unit.TypeContext.Declare(S.originalName);
            S2.dataType = S.dataType.Clone();
            S2.qualifiedName = S.qualifiedName;
            S2.FirstChild = S.FirstChild;
            S2.owner = unit;
            S2.declaredSize = S.declaredSize;
            S2.depth = S.depth;
            S2.visibility = S.visibility;
            S2.isReadOnly = S.isReadOnly;
            S2.arguments = new System.Collections.ArrayList();
            foreach (SymbolEntry temp in S.arguments)
            {
                S2.arguments.Add(temp);
            }
            S2.suffix = S.suffix;

            S2.sub = S.sub;
            S2.kind = S.kind;
            A.Attach(S2);

        }

        if (S2 != null) S2.ApplyKeywordEscape(); //visited
        // A new slot pushed one extra scope, which must be popped here so the scopes stay matched.
        if (A.IsNewSlot) unit.TypeContext.LeaveScope(); //we do not want it in the symbol table

        S = FindEnclosingClassScope(S2);

        if ((S != null) && (S.binder != null)) S.binder.PushBlock(A);

        unit.AddEmitter(A);
    }


    public
    void EndDeclarationScope()
    {
        // The pending emitter owns one emitter and one scope, and both are released before the
        // stub is written.
        if (pendingEmitter != null) //currently filling the hole here
        {
            emitterStack.Pop();
            unit.TypeContext.LeaveScope();
            unit.DecreaseIndent(); //write  the stub!
        }
        pendingEmitter = null;
        if (typeStack != null) typeStack.Clear();
    }

    public
    void AbandonFrame()
    {
        //special forward declarations that we need to mark
        if ((emitterStack != null) && (emitterStack.Count > 0))
            emitterStack.Pop();
        unit.TypeContext.LeaveScope();
        if (typeStack != null) typeStack.Clear();
    }
    /*write out the read method*/
    public
    void CompleteFrameAndContinue()
    {
        unit.TypeContext.LeaveScope(); //we now do not want to see any locals that we have defined
        if (typeStack != null) typeStack.Clear();
        CodeEmitter A = (CodeEmitter)emitterStack.Pop(); //get rid of this one of the stack
        BindAccessorMember(A);

        // With an outer emitter still open, its block is selected again and becomes the pending
        // hole; with none, the scope returns to the global level.
        if (emitterStack.Count > 0)
        { //still need to nest a little bit...
            A = (CodeEmitter)emitterStack.Peek();
            if (A != null)
            {
                SymbolEntry B = FindEnclosingClassScope(A.Member);
                if ((B != null) && (B.binder != null))
                {
                    B.binder.SelectBlockBySymbol(A.Member);
                    pendingEmitter = B.binder.CurrentBlock; //need to fill this hole later on...
                    unit.TypeContext.SetCurrentScope(A.Member);
                    return;
                }
            }
        }
        else
        {
            unit.TypeContext.EnterScope(); //set the scope to the global...
        }
    }

    //Same but multiple locals
    public
    void AddFieldsWithVisibility(int A) //for params
    {
        int j = unit.Formatter.PopIndex();

        ChainNode C = unit.Formatter.DetachItemAt(j);//params or locals...

        TypeRef B = (TypeRef)typeStack.Pop();
        SymbolEntry S = unit.TypeContext.currentScope;
        if (S.arguments == null)
            S.arguments = new System.Collections.ArrayList();

        SymbolEntry PS = null;

        while (C != null)
        {
            PS = unit.TypeContext.Declare(C.Data.Name); //w/o param type..

            PS.dataType = B.Clone();
            PS.isExternal = true;
            PS.kind = SymbolTable.KindUnknown;

            //set param type
            if (A == Parser2.TableValueAC)
            {
                PS.memberKind = 2; //out param
            }
            else if (A == Parser2.ErrorRecoveryValue)
            {
                PS.memberKind = 1; //var param - should be ref but we do not have the context...
            }
            else
            {
                PS.memberKind = 0;//by val
            }

            S.arguments.Add(PS);
            C = C.Next;
        }//while
    }


    //Similar but no locals
    public void AddFieldsFromEmpty(int A)
    {
        int i = unit.Formatter.PopIndex();

        ChainNode C = unit.Formatter.DetachItemAt(i);//params or locals...

        // Parameters without a declared type share one empty type ref, and each gets its own
        // clone.
        TypeRef B = new TypeRef(); //no locals
        SymbolEntry S = unit.TypeContext.currentScope;
        if (S.arguments == null)
            S.arguments = new System.Collections.ArrayList();

        SymbolEntry PS = null;
        while (C != null)
        {
            PS = unit.TypeContext.Declare(C.Data.Name); //w/o param type..

            PS.dataType = B.Clone();
            PS.isExternal = true;
            PS.kind = SymbolTable.KindUnknown;

            //set param type
            if (A == Parser2.TableValueAC)
            {
                PS.memberKind = 2; //out param
            }
            else if (A == Parser2.ErrorRecoveryValue)
            {
                PS.memberKind = 1; //var param - should be ref but we do not have the context...
            }
            else
            {
                PS.memberKind = 0;//by val
            }

            S.arguments.Add(PS);
            C = C.Next;
        }//while
    }

    //bind and add by type...
    public void AddFieldsForward(int A)
    {
        //declare the variables by type
        this.AddFieldsWithVisibility(A);
    }

    public void AssignResultValue()
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        // The routine's return type is popped, and an implicit "result" local of the same type is
        // declared.
        S.dataType = (TypeRef)typeStack.Pop();

        SymbolEntry PS = unit.TypeContext.Declare("result"); //w/o param type..
        PS.kind = SymbolTable.KindUnknown;
        PS.dataType = S.dataType.Clone();
        PS.owner = unit; //always set the owner
    }

    public
    void DeclareResultSymbol()
    {
        SymbolEntry PS = unit.TypeContext.Declare("result"); //w/o param type..
        PS.kind = SymbolTable.KindUnknown;
        PS.owner = unit; //always set the owner
    }

    public void DeclareSymbolValue(TypeDetails A, bool B)
    {
        TypeRef D = null;
        // The type is popped only when B is true, so callers pass false when nothing was pushed.
        if (B) D = (TypeRef)typeStack.Pop(); //Blank in the beginning

        SymbolEntry S = unit.TypeContext.Declare(A.Name);
        S.visibility = visibility;
        S.kind = SymbolTable.KindClass;

        string comment = unit.TakeComment();
        S.suffix = comment;
        S.owner = unit;
        if (D != null) S.dataType = D.Clone(); //bind to the type too...
    }


    /* Constants */
    public
    void CompleteConstDeclarations() //const simple
    {
        TypeRef B = (TypeRef)typeStack.Pop();
        int i = 0;

        ChainNode C = null;
        // This branch ends with a return, so an enum constant list skips the simple constant
        // handling below.
        if ((B.enumFlag) && (B.Name.Equals("enum")))
        {
            i = unit.Formatter.PopIndex();
            ChainNode enumL = unit.Formatter.DetachItemAt(i); //the first set of enumeration names

            i = unit.Formatter.PopIndex();
            C = unit.Formatter.DetachItemAt(i); //the second set of enumeration constants...

            anonymousCounter++;
            string name = "Enum_" + C.Data.Name + anonymousCounter;
            SymbolEntry sc = new SymbolEntry(name);
            ClassGenerator gc = new ClassGenerator(sc);
            unit.AddClassGenerator(gc);
            sc.depth = 2;
            sc.kind = SymbolTable.KindEnum;
            gc.Kind = 4; //set as enum type.

            TypeRef D2 = new TypeRef(sc);
            D2.enumFlag = true;

            //First occurence 
            SymbolEntry childSC = null;

            while (enumL != null)
            {
                childSC = null;//create a new one...
                childSC = unit.TypeContext.Declare(enumL.Data.Name);
                if (childSC != null)
                {
                    childSC.owner = unit;
                    childSC.kind = SymbolTable.KindClass;
                    childSC.ParentScope = sc;
                    childSC.dataType = D2;
                    gc.AddField(childSC);
                }
                enumL = enumL.Next;
            }

            //Second Occurence
            while (C != null)
            {
                childSC = null; //create a new one...
                childSC = unit.TypeContext.Declare(C.Data.Name);
                if (childSC != null)
                {
                    childSC.kind = SymbolTable.KindUnknown;
                    childSC.owner = unit;
                    childSC.dataType = D2;
                }
                C = C.Next;
            }
            return;
        }

        //Proceed on as normal if not...
        i = unit.Formatter.PopIndex();
        C = unit.Formatter.DetachItemAt(i);

        SymbolEntry S = null;
        unit.TakeComment(); //print out the initializer comment if it exists...
        while (C != null)
        {
            S = unit.TypeContext.Declare(C.Data.Name);
            S.owner = unit;
            S.dataType = B;
            S.kind = SymbolTable.KindUnknown;
            C = C.Next;
        }
    }



    public int Visibility
    {
        set
        {
            visibility = value;
            // Setting the visibility always clears the readonly modifier, so EnableExportFlag
            // applies only until the next visibility section.
            readOnlyModifier = false;
            unit.TakeComment();
        }
        get
        {
            return visibility;
        }
    }

    public void FinishClassHeader(TypeDetails A)
    {
        //nothing to do here...
        unit.TakeComment();
        // The scope is reset and then set to global, so nothing from the header stays active
        // afterward.
        unit.TypeContext.ResetScope(); //discard private flag
        unit.TypeContext.PushScope(unit.TypeContext.GlobalScope); //set scope to global scope
    }
    public void FinishInterfaceHeader(TypeDetails A)
    {
        //nothing to do here...
        unit.TakeComment();
        unit.TypeContext.ResetScope(); //discard public flag
        unit.TypeContext.PushScope(unit.TypeContext.GlobalScope); //set scope to global scope
    }

    public void FinishObjectHeader(TypeDetails A)
    {
        unit.TakeComment();
        unit.TypeContext.ResetScope(); //discard published flag
        unit.TypeContext.PushScope(unit.TypeContext.GlobalScope); //set scope to global scope

    }


    public void FinishDispatchHeader(TypeDetails A)
    {
        //nothing to do here...
        unit.TakeComment();
        unit.TypeContext.ResetScope();//discard the protected scope
        unit.TypeContext.PushScope(unit.TypeContext.GlobalScope); //back to the global scope
    }

    /*visibility*/
    public void EndSymbolScope()
    {
        unit.TypeContext.LeaveScope(); //back to the outside...
        unit.TypeContext.ResetScope(); //discard the previous...
    }
    /*Types*/

    //1. record alone with public, private ect
    //type is the record type with record reference...  record A? = record B;
    public void CompleteTypeHeritage(TypeDetails A)
    {
        unit.TakeComment();
        SymbolEntry S = unit.TypeContext.FindInEnclosingScopes(A.Name); //the scope of the record...
        // The isVirtual flag marks a generic type, and its constraint names are resolved here only
        // after the whole declaration has been parsed.
        if (S.isVirtual)    //it's generic
        { //go through and fix up all the generic names
            foreach (SymbolEntry genericNames in S.arguments)
            {
                // The class and struct constraints are keywords and are left as they are.
                if ((genericNames.tag != null) && (!genericNames.tag.Equals("class")) && (!genericNames.tag.Equals("struct")))
                {

                    //Issue: can't search for stuff until the complete definition of
                    //the generic has been found...
                    TypeRef ad = LookupType(genericNames.tag);
                    genericNames.tag = ad.Name;
                    // LookupType pushed a copy, and it is popped so the lookup leaves the stack
                    // unchanged.
                    PopValue(); //throw it away...
                }
            }
        }


        unit.TypeContext.PushScope(S);

        if (typeStack != null) typeStack.Clear();
    }

    public
    void CompleteTypeStatement()
    {
        unit.TakeComment();
        Visibility = 0; //private...

        //need to check for aliasing in here...
        if ((typeStack != null) && (typeStack.Count > 0)) //alias 
        {
            TypeRef D = (TypeRef)typeStack.Peek();
            if ((D.enumFlag) && (D.Name != null) && (D.Name.Equals("enum")))
            {
                CompleteEnumDeclaration(); //the type is the enum type - add the variable to it...
                //so "new" is not being called...
                return;
            }

            if (D.isGeneric)
            {
                CompleteSetDeclaration();//the type is in the stack...
                return;
            }

            if (D.isReference)
            {
                CompleteReferenceDeclaration();
                return;
            }


            CompleteAliasDeclaration();
            return;
        }
        SymbolEntry S = unit.TypeContext.currentScope;
        if (S.binder != null)
        {//inherited records...
            S.dataType = new TypeRef(S);

            ClassGenerator G = S.binder;
            // A class declared with no ancestor gets TObject as its base.
            if ((G != null) && (G.HasNoBases))
            {
                TypeRef A = LookupType("TObject");
                G.AddBase("TObject", A);
                PopValue();
            }
        }
        unit.TypeContext.LeaveScope(); //reset the scope to the last scoped state...
        if (typeStack != null) typeStack.Clear();

    }

    public void BeginImplementation(TypeDetails A)//procedure or function one first case
    { //for forward refs...
        if (typeStack != null) typeStack.Clear(); //first clean out the type stack 
        unit.TakeComment();//print out the comment before adding the definition

        SymbolEntry S;

        S = unit.TypeContext.FindInEnclosingScopes(A.Name); //verify the symbol made initially...
        unit.TypeContext.PushScope(S);

        if (unit.UseExtendedUnits)
        {
            string comment = unit.TakeDataSource();
            if (comment != null) S.suffix = comment;
        }
    }

    public
    void EndImplementation()
    {
        unit.TakeComment();

        if (unit.UseExtendedUnits) unit.TakeDataSource();

        unit.TypeContext.LeaveScope(); //reset the scope to the last scoped state...
        if (typeStack != null) typeStack.Clear();
    }

    //structured types (classes, records or in C# speak structs)...
    public
    void BuildConstantValue()
    {
        int i = unit.Formatter.PopIndex();
        ChainNode B = unit.Formatter.DetachItemAt(i);

        this.PopValue();//remove the type that has been a dummy up till now...
        SymbolEntry S = null;//last set at the end of while loop...
        string comment = null;
        bool reStructure = false;

        if (B != null) S = unit.TypeContext.FindInEnclosingScopes(B.Data.Name); //no children...

        if (S != null)
        {
            if (unit.UseExtendedUnits)
            {
                string docComment = unit.TakeDataSource();
                if (docComment != null) S.suffix = docComment;
            }

            // The array branch builds no initializer because C starts as null; reStructure then
            // stops the prefix assignment below.
            if (S.IsEffectivelyStatic())//array type
            {
                if (S.GetSize() > 0)
                {
                    reStructure = true;
                    TokenNode C = null;
                    comment = "["; //do the type...
                    while (C != null)
                    {
                        if (C.Link != null) //constant defined in (UK)
                        {
                            comment = comment + C.Link.GetText();
                        }
                        else
                        {
                        comment = comment + C.GetText();
                        }
                        C = C.GetNext();
                        if (C != null) comment = comment + ", ";
                    }
                    comment = comment + "]";
                }
            }
            else if (ConfigLoader.InitFields)
            {
            comment =  DesignerValueFormatter.GetDefaultInitializer(S);
            }
        }

        while (B != null)
        {
            S = unit.TypeContext.FindInEnclosingScopes(B.Data.Name);
            if (!reStructure)
            {
                // Every name in the list gets the same initializer text.
                S.prefix = comment;
            }
            B = B.Next;
        }
    }

    public void DeclareConstant(TypeDetails A)
    {
        SymbolEntry S = unit.TypeContext.FindInEnclosingScopes(A.Name); //variable...

        TokenNode D = unit.Converter.RemoveNodeAt(1);//the variable declaration...
        // The initializer type is dropped; its text is read from the converter token instead.
        PopValue();//can throw away the initializer -should be initialized here
        if (S != null)
        {
            if ((S.HasNoType())) //has NO type...
            {
                S.dataType = D.GetDescriptor().Clone(); //bind it to this type...
            }
            S.prefix = D.GetText();

            if (unit.UseExtendedUnits)
            {
                string comment = unit.TakeDataSource();
                if (comment != null) S.suffix = comment;
            }
        }
        // S is dereferenced here without the null check used above.
        if (S.ParentScope.binder != null)
        {
            string comment = unit.TakeComment();
            if (comment != null) S.suffix = comment;

            S.ParentScope.binder.AddField(S);
        }
        else
        {

            //typing information about the variable is stored in the assignment for the variable
            if (!S.IsEffectivelyStatic())
            {
                unit.AppendLine(unit.Indent + "const " + DesignerValueFormatter.GetTypeExpression(S.dataType) + " " + S.qualifiedName + " = "
                    + D.GetText() + ";");

            }
            else
            {
                String arr = DesignerValueFormatter.BuildArrayRank(S.dataType.rank);
                unit.AppendLine(unit.Indent + DesignerValueFormatter.GetTypeExpression(S.dataType) + arr + " " + S.qualifiedName + " = "
                    + D.GetText() + ";");
            }
        }//else
    }

    public void DeclareInlineConstant(TypeDetails A)
    {
        SymbolEntry S = unit.TypeContext.FindInEnclosingScopes(A.Name); //variable...
        TokenNode D = unit.Converter.RemoveNodeAt(1);//the variable declaration...

        if (S != null)
        {
            if ((S.HasNoType())) //has NO type...
            {
                S.dataType = D.GetDescriptor().Clone(); //bind it to this type...
            }
            S.prefix = D.GetText();
            if (unit.UseExtendedUnits)
            {
                string comment = unit.TakeDataSource();
                if (comment != null) S.suffix = comment;

            }
        }

        if (S.ParentScope.binder != null)
        {
            string comment = unit.TakeComment(); //just in case...
            if (comment != null) S.suffix = comment;
            S.ParentScope.binder.AddField(S);
        }
        else
        {
            unit.AppendLine(unit.Indent + "const " + DesignerValueFormatter.GetTypeExpression(S.dataType) + " " + S.qualifiedName + " = "
                + D.GetText() + ";");
        }
    }
    //still have to stack up the vars
    public void ApplyOverride(TypeDetails A)
    {
        if (A.IsResolved) //initializer of False - remove it...
        {
            if (A.IsHidden) //has more local ids...
            {//remove any types that were created for them...
                //that way we don't get extra types floating around...
                int i = unit.Formatter.PeekIndex();
                unit.Formatter.GetItemAt(i);
            }
        }
    }

    public void DeclareStaticVariables(TypeDetails A)
    {
        //stackup the variables that were found...
        if (unit.UseExtendedUnits) unit.TakeDataSource();//get any comment about this variable...

        int j = unit.Formatter.PopIndex();
        ChainNode D = unit.Formatter.DetachItemAt(j);


        TokenNode E = unit.Converter.RemoveNodeAt(1);
        String k = null;

        bool interArray = false;

        if (!E.IsEmpty)
        {
            k = E.GetText();
            // The object-array prefix is removed so the element type can be placed in front of the
            // text later.
            if (k.StartsWith("new object[]")) k = k.Substring("new object[]".Length);
        }
        else
            if (A.IsHidden && A.IsResolved)
            { //we are processing an array list
                k = unit.Converter.FormatArrayBounds();
                interArray = true;
            }


        SymbolEntry S = null;
        String j2 = "";
        String arr = null;
        bool c = false; //is an array flag
        if (D != null)
        {
            S = unit.TypeContext.FindInEnclosingScopes(D.Data.Name);
            if ((S != null) && (S.IsEffectivelyStatic()))
            {
                arr = DesignerValueFormatter.BuildArrayRank(S.GetSize());
                c = true;
            }
            else if ((S != null) && (k == null))
            {
                k = DesignerValueFormatter.GetDefaultInitializer(S);
            }
        }
        while (D != null)
        {
            S = unit.TypeContext.FindInEnclosingScopes(D.Data.Name); //to grab the type

            j2 = unit.Indent;

            if (S != null)
            {
                // Depth 1 means unit level, and such variables are written as public static fields
                // with a fixed indent.
                if (S.depth == 1)
                {
                    j2 = "        ";
                    j2 = j2 + "public static "; //so that they are shared across instances of an object...
                }
                j2 = j2 + DesignerValueFormatter.GetTypeExpression(S.dataType);
                if (c) j2 = j2 + arr;
                j2 = j2 + " " + S.qualifiedName;


                // can't handle this too well... can't assign
                // a new constructor until the class has been translated...
                if ((interArray) && (k != null))
                {
                    k = "new " + DesignerValueFormatter.GetTypeExpression(S.dataType) + k;
                    // The flag is cleared after the first variable so that "new T" is not added
                    // again for the next variables.
                    interArray = false; //so we don't do this more than once...
                }

                // Pointer (isOut) types are written without any initializer.
                if (!S.dataType.isOut)
                { //not a pointer type...
                    if (c && (k != null))
                    {
                        j2 = j2 + " = " + k;
                    }
                    else
                        if (k != null)
                        j2 = j2 + " = " + k;
                }
                j2 = j2 + ";";
                unit.AppendLine(j2);
            }
            D = D.Next;
        }
    }

    //there are comments down here that do not get carried forward..so carry the 
    //open brace forward...
    public
    void FinishImplementationUnit()
    { // the comment from the function
        string comment = unit.TakeComment();
        if (comment != null) unit.AppendLine(comment.Replace("U_K_N_O_W_N ", unit.Indent));
        unit.DecreaseIndent(); //do the comments for the properties and globals
        unit.SetIndent("        ");
        // With no emitter open (a routine that BeginConversion did not find) there is nothing to
        // finish.
        if (emitterStack.Count == 0) return;
        unit.CurrentBlock = pendingEmitter.Member; //reset the defining scope

        pendingEmitter = null;

        CodeEmitter A = (CodeEmitter)emitterStack.Pop();
        unit.TypeContext.LeaveScope(); //done with the scope of the method and the symbols defined into it...


        if (emitterStack.Count > 0)
        { //still need to nest a little bit...
            A = (CodeEmitter)emitterStack.Peek();
            if (A != null)
            {
                SymbolEntry S = FindEnclosingClassScope(A.Member);
                if ((S != null) && (S.binder != null))
                {
                    S.binder.SelectBlockBySymbol(A.Member);
                    pendingEmitter = S.binder.CurrentBlock; //need to fill this hole later on...
                    unit.SetIndent(pendingEmitter.ClosingIndent);
                    unit.TypeContext.SetCurrentScope(A.Member);//reset...
                    return;
                }
            }
        }
        else
        {
            unit.TypeContext.EnterScope(); //set the scope to the global...
        }
    }


    public
    void FinishImplementationSection()
    {//same for read and write
        unit.TakeComment();
        CodeEmitter A = (CodeEmitter)emitterStack.Pop();
        unit.TypeContext.LeaveScope();
        if (emitterStack.Count > 0)
        { //still need to nest a little bit...

            A = (CodeEmitter)emitterStack.Peek();

            if (A != null)
            {
                SymbolEntry S = FindEnclosingClassScope(A.Member);
                if ((S != null) && (S.binder != null))
                {
                    S.binder.SelectBlockBySymbol(A.Member);
                    pendingEmitter = S.binder.CurrentBlock; //need to fill this hole later on...
                    unit.TypeContext.SetCurrentScope(A.Member);
                    return;
                }
            }
        }
        else
        {
            unit.TypeContext.EnterScope(); //set the scope to the global...
        }
    }


    public void BeginProcedureParse(TypeDetails A, bool B)//procedures and functions
    {
        if (typeStack != null) typeStack.Clear(); //first clean out the type stack 
        readOnlyModifier = false; //always turn off the modifier

        unit.StepStatus("Parsing " + A.Name);
        string C = unit.Parser.ToText();

        // A routine that was already declared is found by its parser key and reused, so its
        // declaration and body share one emitter.
        CodeEmitter D = unit.FindEmitter(C); //find it from the last time...
        SymbolEntry S; //variable scoping...

        if (D != null)
        {
            emitterStack.Push(D);
            unit.TypeContext.PushScope(D.Member);
        }
        else
        {
            D = unit.FindDeclaredMethod(C);
            S = null;
            if (D == null)
            {
                S = new SymbolEntry(A.Name);
                S.ParentScope = unit.TypeContext.currentScope; //set to current scope...

                if (B)
                {
                    S.kind = SymbolTable.KindGeneric;//a function
                }
                else
                {
                    S.kind = SymbolTable.KindFunction; //a procedure...
                }
                D = new CodeEmitter(S);
            }
            else
            {
                S = D.Member;
            }

            emitterStack.Push(D);
            unit.TypeContext.PushScope(S); //this is now the current scope...
        }

        string comment = unit.TakeComment();

        D.Member.suffix = comment;

    }
    /*upon entering the function*/
    public
    void FinishProcedureBody()
    {
        string comment = unit.TakeComment();
        if (comment != null) unit.AppendLine(comment.Replace("U_K_N_O_W_N ", unit.Indent));
        unit.DecreaseIndent(); //do the comments for the properties and globals
        if (emitterStack.Count == 0) return;
        unit.CurrentBlock = pendingEmitter.Member; //reset the defining scope

        pendingEmitter = null;
        CodeEmitter A = (CodeEmitter)emitterStack.Pop();

        unit.DecreaseIndent(); //reset the scope before we go on... Also returns the existing comments


        unit.TypeContext.LeaveScope(); //done with the scope of the method and the symbols defined into it...

        if (emitterStack.Count > 0)
        { //still need to nest a little bit...
            CodeEmitter B = (CodeEmitter)emitterStack.Peek();
            if (B != null)
            {
                SymbolEntry S = FindEnclosingClassScope(B.Member);
                if ((S != null) && (S.binder != null))
                {
                    S.binder.SelectBlockBySymbol(B.Member);
                    pendingEmitter = S.binder.CurrentBlock; //need to fill this hole later on...
                    unit.SetIndent(pendingEmitter.ClosingIndent);
                    unit.TypeContext.SetCurrentScope(B.Member);
                }
            }
        }
        else
        {
            unit.TypeContext.EnterScope(); //set the scope to the global...
        }

        // The finished body is handed back to the converter as an anonymous delegate.
        unit.Converter.AppendName(A.BuildAnonymousDelegate());
    }
    /*after the parameter list...*/
    public
    void BeginExportedRoutine()
    {
        SymbolEntry S = unit.TypeContext.currentScope;

        // Outside function and generic scopes this is a no-op, and the comment stays queued.
        if (S != null && (S.kind != SymbolTable.KindFunction) && (S.kind != SymbolTable.KindGeneric))
        {
            //return without doing anything
            //the rest of these things do not need to
            //be handled
            return;
        }

        string comment = unit.TakeComment();


        string name = unit.Parser.ToText();
        CodeEmitter A = unit.FindEmitter(name); //find it from the last time...
        SymbolEntry T = null;
        if (A != null)
        {
            if (comment != null)
                A.Member.suffix = comment;

            emitterStack.Push(A);
            T = FindEnclosingClassScope(A.Member);
            pendingEmitter = A;

            if ((T != null) && (T.binder != null))
            {
                T.binder.SelectBlock(A);
            }
            unit.IncreaseIndent();
            unit.TypeContext.PushScope(A.Member);
        }
    }


    /*Preparse the methods and properties to be detailed later on...*/
    public
    void BeginConversion(TypeDetails A, bool B)
    {
        string comm = unit.TakeComment();

        if (typeStack != null) typeStack.Clear(); //first clean out the type stack 
        unit.StepStatus("Converting " + A.Name);
        CodeEmitter D;
        // The current emitter's indent is saved first, so an outer body can be resumed at the
        // right indent.
        if (emitterStack.Count > 0)
        {
            D = (CodeEmitter)emitterStack.Peek();
            D.ClosingIndent = unit.Indent;
        }
        string C = unit.Parser.ToText();


        CodeEmitter RR = unit.FindEmitter(C); //find it from the last time...

        SymbolEntry T = null;
        if (RR != null)
        {
            if (comm != null)
            {
                RR.Member.suffix = comm;
            }
            
            unit.MergeDeclaration(RR); //for sub-properties

            if (unit.UseExtendedUnits)
            {
                string comment = unit.TakeDataSource();
                if (comment != null)
                {
                    if (RR.Member.suffix != null)
                    {
                        RR.Member.suffix = RR.Member.suffix + comment;
                    }
                    else
                    {
                        RR.Member.suffix = comment;
                    }
                }
            } 
            emitterStack.Push(RR);
            T = FindEnclosingClassScope(RR.Member);

            if ((T != null) && (T.binder != null))
            {
                T.binder.SelectBlockBySymbol(RR.Member);
            }
            else
            {
                unit.ReportWarning("Undeclared identifier(2): '" + A.Name + "'");
            }


            //knock off the return type for the function...
            unit.SetIndent(RR.BaseIndent);
            unit.IncreaseIndent(); //ret type
            unit.TypeContext.PushScope(RR.Member);
            pendingEmitter = RR;
            // Type parameter constraints are resolved here, where the types they refer to are all
            // known.
            if (RR.GetTypeParameters() != null)
            {
                //create type entries now for the generic parameters
                System.Collections.ArrayList D1 = RR.GetTypeParameters();
                SymbolEntry SC1;
                for (int i=0; i < D1.Count; i++)
                {
                    SC1 = (SymbolEntry)D1[i];

                if ((SC1.tag != null) && (!SC1.tag.Equals("class")) && (!SC1.tag.Equals("struct")))
                {
                    TypeRef ad = LookupType(SC1.tag);
                    SC1.tag = ad.Name;
                    PopValue(); //throw it away...
                }

                }
            }
        }
        else
        {
            pendingEmitter = null;
        }

        // The identifier reader is reset whether or not an emitter was found.
        session.identifierReader.ResetState(); //return everything back to the current scope...
    }

    /*here the next parameter list was read
     * 'this' is the next token...
     */
    public
    void MarkInteropImport()
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        unit.AddAssemblyReference("System.Runtime.InteropServices", null);
        if (S.sub != null)
        {//the going in has been handled... - but the return type hasn't been because
            //there is no expression.. so do it here...
            S.sub.IsExtern = true;
        }
    }
    /*here the expression including the return type was pushed*/
    public
    void MarkInteropImportWithName()
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        unit.AddAssemblyReference("System.Runtime.InteropServices", null);
        if (S.sub != null)
        {
            S.sub.IsExtern = true;
            TokenNode A = unit.Converter.RemoveNodeAt(1);
            S.sub.LibraryName = A.GetText();
        }
    }
    /*near ';' after call with parameters*/
    public
    void MarkInteropImportWithOrdinal()
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        unit.AddAssemblyReference("System.Runtime.InteropServices", null);
        if (S.sub != null)
        {
            S.sub.IsExtern = true;
            TokenNode A = unit.Converter.RemoveNodeAt(2);
            S.sub.LibraryName = A.GetText();
            // With an ordinal, the token after the library name holds the attribute text.
            S.sub.Attributes = A.GetNext().GetText();
        }
    }

    /*Variables*/
    public
    void BeginInheritedCall()
    {//setting the actual type instance for an assignment..comes later...
        ChainNode B = unit.Formatter.DetachItemAt(1);

        SymbolEntry S = unit.TypeContext.FindInEnclosingScopes(B.Data.Name);
        SymbolEntry S2 = unit.TypeContext.currentScope;

        if ((S != null) && (unit.UseExtendedUnits))//save off any variable docs
        {
            string r = unit.TakeDataSource();
            if (r != null)
            {
                S.suffix = r;
            }
        }
        if (S2.binder != null)
        {
            currentProperty = S2.binder.FindMethodFor(S);
        }
        else
        { //return all the top level things...
            currentProperty = null;
        }
    }
    //need to remove the descriptor for the array size...
    public
    void SetCallingConvention()
    {
        TokenNode A = unit.Converter.RemoveNodeAt(1);
        if (currentProperty != null) currentProperty.ValueOverride = A.GetText();
    }


    /*variable types*/
    public
    void DiscardArgumentsFirst()
    {
        //throw away the enum
        int i = unit.Formatter.PopIndex();
        unit.Formatter.DetachItemAt(i);
    }

    public
    void DiscardArgumentsSecond()
    {
        //throw away the enum
        int i = unit.Formatter.PopIndex();
        unit.Formatter.DetachItemAt(i);
    }

    public
    void AssignFieldValues(bool A)
    { // the simple one

        if (A)
        {
            DiscardArgumentsFirst();
            return;
        }
        SymbolEntry S = unit.TypeContext.currentScope; //get the latest type...
        TokenNode A1 = unit.Converter.RemoveNodeAt(1); //only a simple assignment...
        int i = unit.Formatter.PopIndex();
        ChainNode B = unit.Formatter.DetachItemAt(i); //returns the variable...



        while (B != null)
        {

            S = unit.TypeContext.FindInEnclosingScopes(B.Data.Name); //get the last type to make sure it has an assignment
            // Only parameters (isExternal) take the default value text.
            if ((S != null) && (S.isExternal))
            {
                S.prefix = A1.GetText(); //return whole thing as is...
            }
            B = B.Next;
        }
    }
    /*Methods*/
    /*overloaded procedures and functions..?*/
    public
    void ReportBegin(TypeDetails A)
    { //overload
        session.identifierReader.TranslateDotted(A);
    }

    public
    void ReportEnd(TypeDetails A)
    { //forward
        session.identifierReader.TranslateDotted(A);
    }

     
    public
    void ReportAbstractDeclaration(TypeDetails A)
    { //public - same thing...
        // An abstract declaration is flagged hidden and then reported in the same way as the
        // others.
        A.IsHidden = true;
        session.identifierReader.TranslateDotted(A);
    }

    /*initialization and finalization*/
    public
    void BeginProgramInitializer()
    {//write the stub to the end of the file...
        SymbolEntry S = new SymbolEntry(unit.UnitName); //name of the Unit as defined by the parser.
        S.ParentScope = unit.TypeContext.GlobalScope;
        S.kind = SymbolTable.KindFunction;
        S.isReadOnly = true;
        // The value 128 with no visibility bits stands for a read-only, private member.
        S.visibility = 128;
        S.dataType = new TypeRef(S); //meta type
        CodeEmitter RR = new CodeEmitter(S);
        RR.Kind = 3; //a finalize...

        // The global scope must have a binder, or this throws.
        S.ParentScope.binder.PushBlock(RR);//this is now the current scope
        unit.TypeContext.PushScope(S);//sets the current scoping for these things as we move forward...

        unit.SetIndent("        "); //push an indent
        unit.IncreaseIndent(); //get indexes based on previous back2 expressions

    }

    public
    void BeginInitializationSection()
    {
        SymbolEntry S = new SymbolEntry("initialization");
        S.ParentScope = unit.TypeContext.GlobalScope;
        S.kind = SymbolTable.KindFunction; //procedure...! - Never prints the return type - that way
        //we have special names for sections of declarations as they are used...
        CodeEmitter RR = new CodeEmitter(S);
        S.ParentScope.binder.PushBlock(RR);//this is now the current scope
        unit.TypeContext.PushScope(S);//sets the current scoping for these things as we move forward...

        unit.SetIndent("        "); //push an indent
        unit.IncreaseIndent(); //get indexes based on previous back2 expressions
    }

    public
    void BeginFinalizationSection()
    {
        // The initialization scope is left before the finalization section begins.
        unit.TypeContext.LeaveScope(); //set it to the global scope...
        unit.DecreaseIndent(); //dumps the global, definitely not start...

        SymbolEntry S = new SymbolEntry("finalization");
        S.ParentScope = unit.TypeContext.GlobalScope;
        S.kind = SymbolTable.KindFunction; //procedure...! - Never prints the return type - that way
        //we have special names for sections of declarations as they are used...
        CodeEmitter RR = new CodeEmitter(S);
        S.ParentScope.binder.PushBlock(RR);//this is now the current scope
        unit.TypeContext.PushScope(S);//sets the current scoping for these things as we move forward...

        unit.SetIndent("        "); //push an indent

        unit.IncreaseIndent(); //get indexes based on previous back2 expressions

    }

    public
    void EndUnitAfterSection()
    {
        //flush the comments out...    
        unit.DecreaseIndent();
        unit.TypeContext.LeaveScope();//restore the original symbol table here...
    }

    //used by the comments to move through the scope
    //can't depend on this.  Comments should probably be anchored differently
    //since they can span multiple scopes... 
    //can't tell which unit corresponds to the comment
    private SymbolEntry FindEnclosingClassScope(SymbolEntry A)
    {
        // The walk moves up the parents to the nearest scope that has a class generator; it
        // returns null when there is none.
        while (A != null)
        {
            if (A.binder != null) break;
            A = A.ParentScope;
        }
        return A;
    }

/*record stuff*/
    /*record types.fields*/
    public
    void PushRecordMarker()
    {
        SymbolEntry B = unit.TypeContext.currentScope;
        if ((B != null) && (B.qualifiedName.StartsWith("Record_")))
        { //we want to go 1 up so that the type is not this (recursive)
            unit.TypeContext.LeaveScope();
        }
        typeStack.Push(new TypeRef(B));
    }

    public
    void DeclareUnitSymbol()
    {
        //type of record;
    //handled by the base type name...
        SymbolEntry S = unit.TypeContext.currentScope;
        // Inside a struct scope no unit symbol is pushed.
        if (S.kind == SymbolTable.KindStruct) return;

        SymbolEntry S1 = unit.GetCachedSymbol(unit.Parser.ToText());

        if (S1 == null) return;//most likely a system symbol...
        unit.TypeContext.PushScope(S1); //put it on top of the stack...
    }

    public
    void PopRecordMarker()
    {
        SymbolEntry B = unit.TypeContext.currentScope;
        if ((B != null) && (B.qualifiedName.StartsWith("Record_")))
        { //we want to go 1 up so that the type is not this (recursive)
            unit.TypeContext.LeaveScope();
        }
    }

    public
    void DeclareUnitSymbolWithComment()
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        if (S.kind == SymbolTable.KindStruct) return;

        SymbolEntry S1 = unit.GetCachedSymbol(unit.Parser.ToText());
        if (S1 == null) return;//most likely a system symbol...
        if (unit.UseExtendedUnits)
        {
            string comment = unit.TakeDataSource();
            if (comment != null) S1.suffix = comment;
        }
        unit.TypeContext.PushScope(S1); //put it on top of the stack...        
    }


    public
    void BindMethodImplementation(TypeDetails A, TypeDetails B)
    {
        SymbolEntry S = unit.TypeContext.currentScope;
        if (S.binder != null)
        {
            S.binder.SetRename(B.Name, A.Name);
        }
    }

    public
    void EnableExportFlag()
    {
        readOnlyModifier = true;//we want private fields to be readonly...
    }

    public
    void MarkSymbolPublic()
    {
        //handle record modifiers...
        SymbolEntry S = unit.TypeContext.currentScope;
        if ((S.kind == SymbolTable.KindFunction) || (S.kind == SymbolTable.KindGeneric))
        {//a record variable (not a method or property...)
            S.visibility = 128;
        }
    }
    /*Global Names*/

    public
    TypeDetails ComposeGenericTypeName(TypeDetails A, TypeDetails B)
    {
        //see how many params we need to finish off
        int i = 0;
        ChainNode C = null;

        string member = A.Name;

        if (A.IsPrivate)
        { //is generic
            if (B.IsPrivate)
            {
                i = unit.Formatter.PopIndex();
                C = unit.Formatter.DetachItemAt(i);
            }
            //generic instance parameters
            int j = unit.Formatter.PopIndex();
            ChainNode C2 = unit.Formatter.DetachItemAt(j); //left everything on the stack... Need to get it all off...

            member = "<";
            while (C2 != null)
            {
                member = member + C2.Data.Name;
                C2 = C2.Next;
                if (C2 != null)
                    member = member + ", ";
            }
            // member is replaced by ">" here and is not used after this, so the generic names only
            // empty the formatter.
            member = ">";

            if (i > 0)
            {
                while (C != null)
                {
                    unit.Formatter.AppendItem(C.Data);
                    C = C.GetNext();
                }
                // Names taken from B are pushed back as a group one smaller than the index popped.
                unit.Formatter.PushIndex(i - 1);
            }
        }
        TypeDetails retd = (TypeDetails)B.Copy(); //save off details of the items below

        retd.Name = A.Name + "." + B.Name;
        return retd;//the current one
    }

    //This is actually just for compound identifiers w/o any type parameters...
    public
    TypeDetails ComposeQualifiedName(TypeDetails A, TypeDetails B)
    {
        TypeDetails retd = (TypeDetails)B.Copy();
        retd.Name = A.Name + "." + B.Name;

        return retd;
    }

    /*templates*/
    //used to clean out the stack when there are templates 
    //and the component type specifier s.t. <T> is not used..
    public
    void PopAnonymousValues()
    {
        int i = this.PopCount();
        if (typeStack == null) typeStack = new System.Collections.Stack();
        //expecting a set of types at the top to do with variables
        for (int j = 0; j < i; j++)
        {
            // The count includes the extra one added by PushCount.
            _ = (TypeRef)typeStack.Pop();
        }
    }
}
