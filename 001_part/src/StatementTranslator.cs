using System;
using System.Collections;
using System.Text;
using System.Reflection;

public class StatementTranslator {
	/// <summary>
	/// Supplies the Converter operand stack, the scope tree in TypeContext, and the ReportNote and
	/// ReportError channels. Only the session constructor assigns it, from session.context.
	/// </summary>
	private UnitConverter target_context;
	private ParseSession parseSession = null;
	/// <summary>
	/// A stack of its own, holding the receiver nodes of the enclosing with-blocks, with separate
	/// pending and operand counters. EmitIdentifier searches it before it looks at declared
	/// symbols.
	/// </summary>
	private ParseStack withStack = null;
	/// <summary>
	/// Numbers the temporaries that PushTemp and PushTempAfterRoot declare (_wvar1, _wvar2, …).
	/// Only ResetState sets it back to zero, so names stay unique until the next reset.
	/// </summary>
	private int local_count = 0;
	
	public StatementTranslator(ParseSession session){
		parseSession = session;
		target_context = session.context;
		withStack = new ParseStack();
	}
	
	public StatementTranslator(){
	}

	/// <summary>
	/// Public entry point for a full call or name that starts from an identifier rather than from a
	/// receiver already on the stack.
	/// </summary>
	public void Execute(TypeDetails funcCall) {
		this.ProcessFunction(funcCall);
	}
	
	/// <summary>
	/// Three application calls get special text. Every other name has its fixed prefixes stripped
	/// and is then split on dots: a single segment goes straight to EmitIdentifier, and a dotted
	/// one is resolved segment by segment, the arguments being held back for the last segment.
	/// Example: resolved "a.b.c(x)" pops x first, then EmitIdentifier("a") pushes a,
	/// HandleFunction("b") turns it into "a.b", and ContinueProcessingLastFunction("c", x) yields
	/// "a.b.c(x)".
	/// </summary>
	private void ProcessFunction(TypeDetails funcCall){
		if (funcCall.Name.ToLower().Equals("application.initialize")){
			// The call has no C# counterpart here, so it is kept only as a comment line in the
			// output.
			target_context.Converter.AppendName("// " + funcCall.Name);
		}
		else if (funcCall.Name.ToLower().Equals("application.run")){
			if (funcCall.IsResolved){
				// The argument is the node at position 1, which throughout this class is the node
				// appended last. Its text becomes the main form name and replaces any name that
				// InvokeAppCreateForm set before.
				target_context.MainFormName = target_context.Converter.RemoveNodeAt(1).GetText();
			}
			target_context.Converter.AppendName("// " + funcCall.Name);
		}
		else if (funcCall.Name.ToLower().Equals("application.createform")){
			InvokeAppCreateForm();
		}
		else{
			// The prefix tests compare lower-cased text, but the cut is made by prefix length plus
			// one, which also drops the dot that follows the prefix. The first prefix begins with
			// the second one, so it has to be tested first. In the other order, a name under the
			// longer prefix would be cut one character past the shorter prefix and keep a stray
			// fragment.
			if (funcCall.Name.ToLower().StartsWith("borland.vclrtl")){
				funcCall.Name = funcCall.Name.Substring("borland.vclrtl".Length + 1);
			}
			if (funcCall.Name.ToLower().StartsWith("borland.vcl")){
				funcCall.Name = funcCall.Name.Substring("borland.vcl".Length + 1);
			}
			if (funcCall.Name.ToLower().StartsWith("borland.delphi")){
				funcCall.Name = funcCall.Name.Substring("borland.delphi".Length + 1);
			}
			// Splitting also trims each segment. A call with no dot therefore yields one segment
			// and takes the simple path.
			string[] funcNames = GetFuncNames(funcCall.Name);
			string funcName = funcNames[0];
			if (funcNames.Length == 1){
				EmitIdentifier(funcName, funcCall);
			}
			else{
				int varCount = 0;
				TokenNode firstVar = null;
				// The arguments are popped before any segment is resolved, so the receiver nodes
				// that each segment pushes end up at position 1. firstVar is the first of the
				// linked argument nodes, and the rest are reached through Next.
				if (funcCall.IsResolved){
					varCount = target_context.Converter.PopOperandCount();
					firstVar = target_context.Converter.RemoveNodeAt(varCount);
				}

				// A trailing ".create" makes the whole prefix a class name, so the call is emitted
				// as a "new" expression and not as a member chain.
				if (funcCall.Name.ToLower().EndsWith(".create")){
					InvokeCreate(funcCall, firstVar);
				}
				else{
					// The first segment gets a details object with no arguments and no brackets,
					// because the real arguments have already been removed and belong to the last
					// segment.
					TypeDetails dummyParams = new TypeDetails();
					dummyParams.IsHidden = false;
					dummyParams.IsResolved = false;
					EmitIdentifier(funcName, dummyParams);
					// Each middle segment is a member access without arguments. HandleFunction
					// removes the node of the previous segment and pushes the combined text.
					for (int i = 1; i < funcNames.Length-1; i++){
						funcName = funcNames[i];
						HandleFunction(funcName);
					}

					funcName = funcNames[funcNames.Length-1];
					if (funcCall.IsResolved){
						ContinueProcessingLastFunction(funcName, firstVar, funcCall);
					}
					else{
						HandleFunction(funcName);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The two arguments sit at positions 2 and 1: the form class first, with the variable reached
	/// through Next. Arguments (MyForm, frm) give "frm = new MyForm()", typed void. The operand
	/// count is popped and thrown away because the arguments are consumed here. The first created
	/// form becomes the main form only while no name is set.
	/// </summary>
	private void InvokeAppCreateForm(){
		target_context.AddAssemblyReference("System.Windows.Forms", null);
		TokenNode createParam = target_context.Converter.RemoveNodeAt(2);
		target_context.Converter.PopOperandCount();
		StringBuilder appCreateBuilder = new StringBuilder();
		TokenNode curVar = createParam.Next;
		appCreateBuilder.Append(curVar.GetText()).Append(" = new ").Append(createParam.GetText());
		appCreateBuilder.Append("()");
		target_context.Converter.AppendTypedNode(appCreateBuilder.ToString(), TypeRefs.VoidType);
		
		if (target_context.MainFormName == null){
			target_context.MainFormName = curVar.GetText();
		}
	}
	
	/// <summary>
	/// Builds "new T(a, b)" from a flagged type node and its argument chain. The result is typed
	/// from the target's descriptor, passed through Clone(), with isFlagged cleared, so later
	/// segments treat it as a value and not as a type name.
	/// </summary>
	private void InvokeCreateOn(TokenNode target, TokenNode firstArg){
		string text = "new " + target.GetText();
		text += "(";
		for (; firstArg != null; firstArg = firstArg.Next){
			text += firstArg.GetText();
			if (firstArg.Next != null){
				text += ", ";
			}
		}
		text += ")";
		TypeRef createdType = target.GetDescriptor().Clone();
		createdType.isFlagged = false;
		target_context.Converter.AppendTypedNode(text, createdType);
	}

	/// <summary>
	/// Cuts ".create" off by length, so "MyList.Create" gives the class name "MyList". The
	/// inherited form walks up from the current scope to the first scope without a binder and emits
	/// "create(args)" typed with that scope. Other names are looked up as types. The raw name is
	/// used when the lookup yields System.__ComObject, and the type's full name is used otherwise.
	/// </summary>
	private void InvokeCreate(TypeDetails funcCall, TokenNode firstVar){
		int chop_amount = funcCall.Name.Trim().Length - ".create".Length;
		string clsName = funcCall.Name.Trim().Substring(0, chop_amount);
		
		StringBuilder sb = new StringBuilder();
		if (clsName.ToLower().Equals("_inherited_")){
			SymbolEntry baseContext = target_context.TypeContext.currentScope;
			while (baseContext != null && baseContext.binder != null){
				baseContext = baseContext.ParentScope;
			}
		
			sb.Append("create");
			if (firstVar != null){
				sb.Append( this.GetParamsText(firstVar, false));
			}
			else{
				sb.Append("()");
			}
			target_context.Converter.AppendTypedNode(sb.ToString(), new TypeRef(baseContext));
			
			return;	
		}
		
		sb.Append("new ");
		TypeRef csType = parseSession.builder.LookupType(clsName);
		if (csType.Name.Equals("System.__ComObject")){
			sb.Append(clsName);			
		}
		else{
			sb.Append(csType.ToFullString());			
		}
		if (firstVar != null){
			sb.Append( this.GetParamsText(firstVar, false));
		}
		else{
			sb.Append("()");
		}
		
		target_context.Converter.AppendTypedNode(sb.ToString(), csType);
	}
	
	/// <summary>
	/// Resolves a last segment that has arguments, against the receiver at position 1. The order
	/// is: create on a flagged node, then any member of a flagged type (EmitTypeMember), then a
	/// symbol in the owner scope (EmitScopedMember). After that come the reflected field, property,
	/// method and alias, and last the plain text with a note. is_bracket comes from IsHidden and
	/// makes GetParamsText use square brackets.
	/// </summary>
	private void ContinueProcessingLastFunction(string funcName, TokenNode firstVar, TypeDetails prevFunc){
		bool is_bracket = prevFunc.IsHidden;
		
		TokenNode lastVar = target_context.Converter.RemoveNodeAt(1);
		if (lastVar.IsFlagged && funcName.ToLower().Equals("create")){
			InvokeCreateOn(lastVar, firstVar);
			return;
		}
		
		TypeRef lastVarType = lastVar.GetDescriptor();
		if (lastVarType.isFlagged){
			EmitTypeMember(lastVar, funcName, firstVar);
			return;
		}
		
		SymbolEntry member = null;
		if (lastVarType.owner != null){
			member = FindSymbol(lastVarType.owner, funcName);
			if (member != null){
				EmitScopedMember(lastVar, funcName, lastVarType.owner, firstVar, prevFunc);
				return;
			}
		}
		
		// The argument text is built only after the scoped-member check. GetParamsText calls
		// Detach on every argument node, and EmitScopedMember needs the chain untouched to build
		// its own text.
		string paramText = null;
		FieldInfo fieldInfo = null;
		PropertyInfo propInfo = null;
		StringBuilder sb = new StringBuilder();
		if (firstVar != null){
			paramText = this.GetParamsText(firstVar, is_bracket);
		}
		
		// Reflection data is taken from the owner scope's ResolvedBinder first, and from the
		// type's own resolved generator only when that is missing.
		GeneratorBase reflected = null;
		if (lastVarType.owner != null){
			reflected = lastVarType.owner.ResolvedBinder;
		}
		if (reflected == null && lastVarType.resolved != null){
			reflected = lastVarType.resolved;
		}
		if (reflected != null){
			sb.Append(lastVar.GetText());
	
			fieldInfo = reflected.FindField(funcName);
			propInfo = reflected.FindProperty(funcName);
			
			if (fieldInfo != null){
				sb.Append(".").Append(fieldInfo.Name);
				if (paramText != null){
					sb.Append(paramText);
				}
				target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(fieldInfo.FieldType));
				return;
			}
			
			if (propInfo != null){
				// A bracketed Item property is the default indexer, so receiver "list" with "[0]"
				// becomes "list[0]" and not "list.Item[0]".
				if (propInfo.Name.ToLower().Equals("item") && is_bracket){
					sb.Append(paramText);
				}
				else{
					sb.Append(".").Append(propInfo.Name);
					if (paramText != null){
						sb.Append(paramText);
					}
				}
				target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(propInfo.PropertyType));
				return;
			}
			
			// Only the first overload found is used, for both the name and the return type. An
			// accessor such as get_Count is shown under its property name through
			// ResolvePropertyName.
			ArrayList methodsCount = reflected.FindMethods(funcName, 0);
			if (methodsCount != null && methodsCount.Count > 0){
				MethodInfo methodInfo = (MethodInfo)methodsCount[0];
				sb.Append(".");
				if (methodInfo.Name.StartsWith("get_")){
					sb.Append(reflected.ResolvePropertyName(methodInfo.Name));
				}
				else{
					sb.Append(methodInfo.Name);
				}
				if (paramText != null){
					sb.Append(paramText);
				}
				else{
					sb.Append("()");
				}
				target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(methodInfo.ReturnType));
				return;
			}
			
			bool aliased = false;
			// When ResolveAlias reports a real alias, the receiver text is dropped and the alias
			// text stands alone, followed by the arguments. Without one, the member is written as
			// given and a note tagged (A) records that it could not be matched.
			if (reflected.HasAlias(funcName)){
				funcName = reflected.ResolveAlias(funcName, ref aliased);
			}
			if (aliased){
				sb.Length = 0;
				sb.Append(funcName);
				if (paramText != null){
					sb.Append(paramText);
				}
			}
			else{
				sb.Append(".").Append(funcName);
				if (paramText != null){
					sb.Append(paramText);
				}
				target_context.ReportNote("Unsupported property or method(A): '" + funcName + "'");
			}
			target_context.Converter.AppendTypedNode(sb.ToString(), TypeRefs.ObjectType);
			return;
		}
		
		// Without reflection data the member is still emitted as written, typed as object, and a
		// note tagged (B) is reported.
		sb.Append(lastVar.GetText());		
		sb.Append(".").Append(funcName);
		if (paramText != null){
			sb.Append(paramText);
		}
		target_context.Converter.AppendTypedNode(sb.ToString(), TypeRefs.ObjectType);
		target_context.ReportNote("Unsupported property or method(B): '" + funcName + "'" );
	}
	
	/// <summary>
	/// Does the same as ContinueProcessingLastFunction for a segment without arguments, so methods
	/// always get "()". It also looks up events, which the argument-taking path does not.
	/// </summary>
	private void HandleFunction(string funcName){
		TokenNode lastVar = target_context.Converter.RemoveNodeAt(1);
		if (lastVar.IsFlagged && funcName.ToLower().Equals("create")){
			InvokeCreateOn(lastVar, null);
			return;
		}
		
		TypeRef lastVarType = lastVar.GetDescriptor();
		if (lastVarType.isFlagged){
			EmitTypeMember(lastVar, funcName, null);
			return;
		}
		
		SymbolEntry member = null;
		StringBuilder sb = new StringBuilder();
		FieldInfo fieldInfo = null;
		PropertyInfo propInfo = null;
		EventInfo eventInfo = null;
		if (lastVarType.owner != null){
			member = FindSymbol(lastVarType.owner, funcName);
			if (member != null){
				// A fresh details object carries no brackets, no template and no caption, so
				// EmitScopedMember treats the member as a plain access.
				TypeDetails memberCall = new TypeDetails();
				memberCall.IsHidden = false;
				EmitScopedMember(lastVar, funcName, lastVarType.owner, null, memberCall);
				return;
			}
		}
		
		GeneratorBase reflected = null;
		if (lastVarType.owner != null){
			reflected = lastVarType.owner.ResolvedBinder;
		}
		if (reflected == null && lastVarType.resolved != null){
			reflected = lastVarType.resolved;
		}
		if (reflected != null){
			sb.Append(lastVar.GetText());
			fieldInfo = reflected.FindField(funcName);
			propInfo = reflected.FindProperty(funcName);
			eventInfo = reflected.FindEvent(funcName);
			
			// FIELD
			if (fieldInfo != null){
				sb.Append(".").Append(fieldInfo.Name);
				target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(fieldInfo.FieldType));
				return;
			}
			
			// PROPERTY
			if (propInfo != null){
				sb.Append(".").Append(propInfo.Name);
				target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(propInfo.PropertyType));
				return;
			}
			
			// EVENT
			if (eventInfo != null){
				sb.Append(".").Append(eventInfo.Name);
				target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(eventInfo.EventHandlerType));
				return;
			}
			
			// METHOD
			ArrayList methodsCount = reflected.FindMethods(funcName, 0);
			if (methodsCount != null && methodsCount.Count > 0){
				MethodInfo methodInfo = (MethodInfo)methodsCount[0];
				sb.Append(".");
				if (methodInfo.Name.StartsWith("get_")){
					sb.Append(reflected.ResolvePropertyName(methodInfo.Name));
				}
				else{
					sb.Append(methodInfo.Name);
				}
				sb.Append("()");
				target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(methodInfo.ReturnType));
				return;
			}
			
			bool aliased = false;
			if (reflected.HasAlias(funcName)){
				funcName = reflected.ResolveAlias(funcName, ref aliased);
			}
			if (aliased){
				sb.Length = 0;
				sb.Append(funcName);
			}
			else{
				sb.Append(".").Append(funcName);
				// The note tagged (C) is skipped when the resolved alias already contains a dot,
				// that is, when the lookup produced a qualified replacement.
				if (funcName.IndexOf(".") == -1){
					target_context.ReportNote("Unsupported property or method(C): '" + funcName + "'");
				}
			}
			target_context.Converter.AppendTypedNode(sb.ToString(), TypeRefs.ObjectType);
			return;
		}
		
		sb.Append(lastVar.GetText());
		sb.Append(".").Append(funcName);
		target_context.Converter.AppendTypedNode(sb.ToString(), TypeRefs.ObjectType);
		target_context.ReportNote("Unsupported property or method(D): '" + funcName + "'");
	}
	
	/// <summary>
	/// Resolves the first segment of a name. is_bracket means the arguments were written in square
	/// brackets, and has_params means argument nodes are waiting on the operand stack. Each branch
	/// pushes exactly one node, either itself or by handing a receiver to HandleFunction or
	/// ContinueProcessingLastFunction. Some branches consume the waiting arguments through
	/// FormatSignature or FormatSingleArgument.
	/// </summary>
	public void EmitIdentifier(string functionId, TypeDetails parentCall){
		bool is_bracket = parentCall.IsHidden;
		bool has_params = parentCall.IsResolved;
		
		// A read-only details object whose identifier starts with a double quote is a string
		// literal. It is pushed as a literal of the details' Kind and not resolved as a name.
		if (parentCall.IsReadOnly && functionId.StartsWith("\"")){
			target_context.Converter.AppendNumericLiteral(functionId, 0d, new TypeRef(parentCall.Kind));
			return;
		}
		
		// On self
		if (functionId.ToLower().Equals("self")){
			// self maps to "this", typed with the first enclosing scope whose kind is
			// SymbolTable.KindEnum, or left untyped when there is none.
			SymbolEntry selfScope = target_context.TypeContext.currentScope;
			while (selfScope != null && selfScope.kind != SymbolTable.KindEnum){
				selfScope = selfScope.ParentScope;
			}
			if (selfScope != null){
				target_context.Converter.AppendTypedNode("this", new TypeRef(selfScope));
				return;
			}
			target_context.Converter.AppendTypedNode("this", TypeRefs.UntypedType);
			return;
		}
		
		// INHERITED
		if (functionId.ToLower().Equals("_inherited_")){
			// Walks up the scopes the same way as for self, but emits "base".
			SymbolEntry baseScope = target_context.TypeContext.currentScope;
			while (baseScope != null && baseScope.kind != SymbolTable.KindEnum){
				baseScope = baseScope.ParentScope;
			}
			if (baseScope != null){
				target_context.Converter.AppendTypedNode("base", new TypeRef(baseScope));
				return;
			}
			target_context.Converter.AppendTypedNode("base", TypeRefs.UntypedType);
			return;
		}
		
		// WITH ITEMS
		if (withStack.HasPendingNodes()){
			// Inside a with-block, a name that a pending receiver knows becomes a member of that
			// receiver. Its arguments are removed first and the receiver is pushed after them, so
			// it sits at position 1 when HandleFunction or ContinueProcessingLastFunction takes
			// it. Example: inside "with x", "Caption" becomes "x.Caption".
			TokenNode withNode = FindPendingNodeWithMember(functionId);
			if (withNode != null){
				TypeRef withType = withNode.GetDescriptor();
				if (withType.resolved != null && withType.resolved.IsKnownMember(functionId)){
					TokenNode withArgs = null;
					if (has_params){
						int withVarCount = target_context.Converter.PopOperandCount();
						withArgs = target_context.Converter.RemoveNodeAt(withVarCount);
					}
					target_context.Converter.AppendNode(withNode);
					if (withArgs != null){
						ContinueProcessingLastFunction(functionId, withArgs, parentCall);
						return;
					}
					HandleFunction(functionId);
					return;
				}
				// The second test covers receivers that are known only through their owner scope,
				// whose member list ScopeHasMember searches, rather than through a reflected type.
				if (withType.owner != null && ScopeHasMember(withType.owner, functionId)){
					TokenNode ownerArgs = null;
					if (has_params){
						ownerArgs = target_context.Converter.RemoveNodeAt(target_context.Converter.PopOperandCount());
					}
					target_context.Converter.AppendNode(withNode);
					if (ownerArgs != null){
						ContinueProcessingLastFunction(functionId, ownerArgs, parentCall);
						return;
					}
					HandleFunction(functionId);
					return;
				}
			}
		}
		
		// DECLARED SYMBOLS
		string paramText = null;
		// Names declared in the current or an enclosing scope. The branches below differ by
		// whether arguments follow and by the symbol's kind and flags.
		SymbolEntry symbol = target_context.TypeContext.FindInEnclosingScopes(functionId);
		if (symbol != null){
			if (!has_params){
				// A bare reference to the function being translated. If a "result" symbol exists,
				// the name stands for the return variable: the result's access name is emitted and
				// the scope's sub is marked NoBody. Otherwise it is emitted as a call with empty
				// parentheses, or as "this()" for a read-only symbol whose class has an overload
				// in scope or that has no class binder.
				if (symbol == target_context.TypeContext.currentScope){
					SymbolEntry resultSymbol = target_context.TypeContext.FindInEnclosingScopes("result");
					if (resultSymbol == null){
						if (symbol.isReadOnly){
							ClassGenerator classOwner = symbol.ParentScope.binder;
							if (classOwner != null){
								if (classOwner.HasOverloadInScope(symbol)){
									target_context.Converter.AppendTypedNode("this()", symbol.dataType);
									return;
								}
								target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol) + "()", symbol.dataType);
								return;
							}
							target_context.Converter.AppendTypedNode("this()", symbol.dataType);
							return;
						}
						target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol) + "()", symbol.dataType);
						return;
					}
					if (target_context.TypeContext.currentScope.sub != null){
						target_context.TypeContext.currentScope.sub.NoBody = true;
					}
					target_context.Converter.AppendTypedNode(target_context.GetAccessName(resultSymbol), resultSymbol.dataType);
					return;
				}
				// A function named without arguments gets "()" only when it declares no arguments,
				// and a sealed one is written as its declaration's qualified name with no
				// parentheses.
				if (symbol.kind == SymbolTable.KindGeneric || symbol.kind == SymbolTable.KindFunction){
					string callText = null;
					if (symbol.isSealed){
						callText = symbol.modifiers.declaration.qualifiedName;
					}
					else{
						callText = target_context.GetAccessName(symbol);
						if (symbol.arguments == null || symbol.arguments.Count <= 0){
							callText += "()";
						}
					}
					target_context.Converter.AppendTypedNode(callText, symbol.dataType);
					return;
				}
				// A symbol with a binder names a class, so it is pushed as a flagged type node.
				// Caption, which MergeCallChain fills from BuildGenericSuffix, replaces its raw
				// name.
				if (symbol.binder != null){
					TypeRef classType = new TypeRef(symbol);
					if (parentCall.Caption != null){
						classType.SetRawName(parentCall.Caption);
					}
					target_context.Converter.AppendFlaggedNode(classType.ToFullString(), classType);
					return;
				}
				// Reading "result" in a KindGeneric scope marks the scope's sub as NoBody, as the
				// bare self-reference above does.
				if (target_context.TypeContext.currentScope != null && target_context.TypeContext.currentScope.kind == SymbolTable.KindGeneric && symbol.originalName.ToLower().Equals("result") && target_context.TypeContext.currentScope.sub != null){
					target_context.TypeContext.currentScope.sub.NoBody = true;
				}
				target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol), symbol.dataType);
				return;
			}
			
			// TYPE CAST
			if (symbol.kind == SymbolTable.KindEnum || symbol.kind == SymbolTable.KindStruct){
				paramText = target_context.Converter.FormatSingleArgument(is_bracket);
				string typeText = symbol.dataType.ToFullString();
				if (symbol.IsEffectivelyStatic()){
					string rankText = DesignerValueFormatter.BuildArrayRank(symbol.dataType.rank);
					target_context.Converter.AppendTypedNode("(" + paramText + " as (" + typeText + rankText + "))", new TypeRef(symbol));
					return;
				}
				target_context.Converter.AppendTypedNode("(" + paramText + " as " + typeText + ")", new TypeRef(symbol));
				return;
			}
			
			// RECURSIVE OR CONSTRUCTOR CALL
			if (symbol == target_context.TypeContext.currentScope){
				if (symbol.isReadOnly){
					ArrayList parameterTypes = target_context.Converter.ReadParameterTypes();
					paramText = target_context.Converter.FormatSignature(symbol, is_bracket);
					ClassGenerator ctorOwner = symbol.ParentScope.binder;
					if (ctorOwner != null){
						string callTarget = "base";
						if (ctorOwner.TryGetThisOrBaseCall(symbol, parameterTypes, ref callTarget)){
							parseSession.charReader.IsConstructorPending = true;
							target_context.TypeContext.currentScope.sub.HasInitializer = true;
							target_context.Converter.AppendTypedNode(callTarget + paramText, symbol.dataType);
							return;
						}
						target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol) + paramText, symbol.dataType);
						return;
					}
					target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol) + paramText, symbol.dataType);
					return;
				}
				if (symbol.isSealed){
					this.EmitArrayItem(symbol, true, is_bracket);
					return;
				}
				if (symbol.isAbstract){
					this.EmitPropertyAssignment(symbol);
					return;
				}
				paramText = target_context.Converter.FormatSignature(symbol, is_bracket);
				target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol) + paramText, symbol.dataType);
				return;
			}
			
			// INDEXED PROPERTY
			if (symbol.modifiers != null && symbol.modifiers.HasParameters && !symbol.modifiers.IsIndexer){
				// With IsRemoveIndexerProperty set, an indexed property turns into a method call.
				// As an assignment target (IsChecked with a Template from TranslateDeferred), the
				// setter gets the value as its last argument, so index i and value v give
				// "<setter>(i, v)". IsChecked is then cleared to tell TranslateDeferred the value
				// was used. Otherwise the getter is called with the indices.
				if (has_params && ConfigLoader.IsRemoveIndexerProperty){
					TokenNode indexArgs = target_context.Converter.RemoveNodeAt(target_context.Converter.PopOperandCount());
					if (parentCall.IsChecked && parentCall.Template != null){
						paramText = this.GetParamsTextWithValue(indexArgs, parentCall.Template);
						SymbolEntry setter = symbol.modifiers.Setter;
						if (setter == null){
							target_context.Converter.AppendName(target_context.GetAccessName(symbol) + paramText);
						}
						else{
							target_context.Converter.AppendName(target_context.GetAccessName(setter) + paramText);
						}
						parentCall.IsChecked = false;
						return;
					}
					paramText = this.GetParamsText(indexArgs, false);
					SymbolEntry getter = symbol.modifiers.Getter;
					if (getter == null){
						target_context.Converter.AppendName(target_context.GetAccessName(symbol) + paramText);
						return;
					}
					target_context.Converter.AppendName(target_context.GetAccessName(getter) + paramText);
					return;
				}
			}
			
			// A hidden symbol is written as "this" followed by its arguments. Sealed symbols go to
			// EmitArrayItem and abstract ones to EmitPropertyAssignment, as for the self-reference
			// above.
			if (symbol.isHidden){
				paramText = target_context.Converter.FormatSignature(symbol, is_bracket);
				target_context.Converter.AppendTypedNode("this" + paramText, symbol.dataType);
				return;
			}
			if (symbol.isSealed){
				this.EmitArrayItem(symbol, true, is_bracket);
				return;
			}
			if (symbol.isAbstract){
				this.EmitPropertyAssignment(symbol);
				return;
			}
			
			TypeRef returnType = symbol.dataType;
			// Bracket access yields an element, not the container. An array type is cloned with
			// IsArray cleared, and any other type whose generator is reflected is replaced by
			// GetValueType.
			if (is_bracket){
				if (returnType.IsArray){
					returnType = returnType.Clone();
					returnType.IsArray = false;
				}
				else{
					GeneratorBase elementSource = null;
					if (returnType.resolved != null){
						elementSource = returnType.resolved;
					}
					if (elementSource == null && returnType.owner != null){
						elementSource = returnType.owner.ResolvedBinder;
					}
					if (elementSource != null && elementSource.IsReflected()){
						returnType = elementSource.GetValueType();
					}
				}
			}
			paramText = target_context.Converter.FormatSignature(symbol, is_bracket);
			string memberName = target_context.GetAccessName(symbol);
			// Private calls carry a generic-argument suffix in Caption, appended between the name
			// and the argument list.
			if (parentCall.IsPrivate){
				memberName += parentCall.Caption;
			}
			target_context.Converter.AppendTypedNode(memberName + paramText, returnType);
			return;
		}
		
		// CLASS MEMBER
		SymbolEntry classScope = target_context.TypeContext.currentScope;
		while (classScope != null && classScope.binder == null){
			classScope = classScope.ParentScope;
		}
		if (classScope != null && classScope.binder != null && classScope.binder.HasMember(functionId)){
			TokenNode classMemberArgs = null;
			if (has_params){
				classMemberArgs = target_context.Converter.RemoveNodeAt(target_context.Converter.PopOperandCount());
			}
			target_context.Converter.AppendTypedNode("this", new TypeRef(classScope));
			if (classMemberArgs != null){
				ContinueProcessingLastFunction(functionId, classMemberArgs, parentCall);
				return;
			}
			HandleFunction(functionId);
			return;
		}
		
		// GLOBAL SYMBOLS
		symbol = target_context.FindReferencedSymbol(functionId);
		if (symbol != null){
			if (!has_params){
				if (symbol.kind == SymbolTable.KindGeneric || symbol.kind == SymbolTable.KindFunction){
					string globalCallText = target_context.GetAccessName(symbol);
					globalCallText += "()";
					target_context.Converter.AppendTypedNode(globalCallText, symbol.dataType);
					return;
				}
				if (symbol.binder != null){
					target_context.Converter.AppendTypedNode(functionId, new TypeRef(symbol));
					return;
				}
				target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol), symbol.dataType);
				return;
			}
			if (symbol.kind == SymbolTable.KindEnum || symbol.kind == SymbolTable.KindStruct){
				paramText = target_context.Converter.FormatSingleArgument(is_bracket);
				string globalTypeName = symbol.dataType.Name;
				if (symbol.IsEffectivelyStatic()){
					string globalRankText = DesignerValueFormatter.BuildArrayRank(symbol.dataType.rank);
					target_context.Converter.AppendTypedNode("((" + globalTypeName + globalRankText + ")" + paramText + ")", new TypeRef(symbol));
					return;
				}
				target_context.Converter.AppendTypedNode("((" + globalTypeName + ")" + paramText + ")", new TypeRef(symbol));
				return;
			}
			paramText = target_context.Converter.FormatSignature(symbol, is_bracket);
			target_context.Converter.AppendTypedNode(target_context.GetAccessName(symbol) + paramText, symbol.dataType);
			return;
		}
		
		// A null reference leads through primitive mappings, known types, units, namespaces,
		// static references and qualified names to the with fallback and finally to an
		// undeclared-identifier note.
		ResolvedReference reference = target_context.FindReference(functionId);
		if (reference == null){
			// PRIMITIVE TYPE
			if (DataTypeMap.HasMapping(functionId)){
				TypeRef mappedType = DataTypeMap.GetMappedType(functionId);
				if (mappedType != null){
					// pointer maps to a type marked isReference, so a later cast to integer can
					// tell that its argument holds a reference.
					if (functionId.ToLower().Equals("pointer")){
						mappedType.isReference = true;
					}
					if (has_params){
						TokenNode argument = target_context.Converter.TakeCombinedNode();
						TypeRef argumentType = argument.GetDescriptor();
						// integer applied to a reference value replaces the first "(object)" in
						// the argument text with "(IntPtr)". 8 is the length of "(object)", so
						// "(object)p" becomes "(IntPtr)p". The node is typed as the mapped type,
						// with no extra cast.
						if (argumentType.isReference && functionId.ToLower().Equals("integer")){
							paramText = argument.GetText();
							int objectCast = paramText.IndexOf("(object)");
							if (objectCast != -1){
								StringBuilder castText = new StringBuilder();
								castText.Append(paramText.Substring(0, objectCast));
								castText.Append("(IntPtr)");
								castText.Append(paramText.Substring(objectCast + 8));
								paramText = castText.ToString();
							}
							target_context.Converter.AppendTypedNode(paramText, mappedType);
							return;
						}
						paramText = argument.GetText();
						// Variant and DbNull mappings use an "as" conversion. Otherwise, a simple
						// argument gets a direct cast such as "(int)x", and any other argument has
						// the whole cast wrapped in parentheses.
						if (mappedType.kind == TypeKind.Variant || mappedType.kind == TypeKind.DbNull){
							target_context.Converter.AppendTypedNode("(" + paramText + " as " + mappedType.ToFullString() + ")", mappedType);
							return;
						}
						if (this.IsSimpleExpression(paramText)){
							target_context.Converter.AppendTypedNode("(" + mappedType.ToFullString() + ")" + paramText, mappedType);
							return;
						}
						target_context.Converter.AppendTypedNode("((" + mappedType.ToFullString() + ")" + paramText + ")", mappedType);
						return;
					}
					target_context.Converter.AppendTypedNode(mappedType.ToFullString(), mappedType);
					return;
				}
			}
			
			// KNOWN TYPE
			if (target_context.HasScopeSymbol(functionId)){
				TypeRef knownType = parseSession.builder.LookupType(functionId);
				if (parentCall.Caption != null && knownType != null){
					knownType.SetRawName(parentCall.Caption);
				}
				if (knownType != null){
					if (has_params){
						paramText = target_context.Converter.FormatSingleArgument(is_bracket);
					}
					if (has_params){
						target_context.Converter.AppendTypedNode("(" + paramText + " as " + knownType.ToFullString() + ")", knownType);
						return;
					}
					target_context.Converter.AppendFlaggedNode(knownType.ToFullString(), knownType);
					return;
				}
			}
			
			// UNIT
			if (target_context.HasScopeNamed(functionId)){
				// A unit name is pushed with a flagged TypeRef named after it, so the next segment
				// is handled by EmitTypeMember.
				TypeRef unitType = new TypeRef();
				unitType.Name = functionId;
				unitType.isFlagged = true;
				target_context.Converter.AppendTypedNode(functionId, unitType);
				return;
			}
			
			// NAMESPACE
			if (target_context.HasNamespace(functionId)){
				TypeRef namespaceType = parseSession.builder.LookupType(functionId);
				target_context.Converter.AppendFlaggedNode(namespaceType.ToFullString(), namespaceType);
				return;
			}
			
			bool aliased = false;
			// A static reference with a wrapper is written as its alias resolution, typed as the
			// wrapped type. Without a wrapper, the name is kept as it is.
			ResolvedReference staticReference = target_context.LookupReference(functionId);
			if (staticReference != null){
				ReflectedType wrapper = staticReference.Wrapper;
				if (wrapper != null){
					target_context.Converter.AppendTypedNode(wrapper.ResolveAlias(functionId, ref aliased), DataTypeMap.GetTypeDataType(wrapper.WrappedType));
					return;
				}
				target_context.Converter.AppendName(functionId);
				return;
			}
			
			// A qualified name known to TypeRegistry is replaced by its resolved text and typed as
			// Int32.
			if (TypeRegistry.IsQualifiedName(functionId)){
				target_context.Converter.AppendTypedNode(TypeRegistry.ResolveQualifiedName(functionId), TypeRefs.Int32Type);
				return;
			}
			
			// INNERMOST WITH ITEM
			if (withStack.HasPendingNodes()){
				TokenNode topWith = this.FirstPendingNode();
				TokenNode pendingArgs = null;
				if (topWith != null){
					if (has_params){
						int pendingCount = target_context.Converter.PopOperandCount();
						pendingArgs = target_context.Converter.RemoveNodeAt(pendingCount);
					}
					target_context.Converter.AppendNode(topWith);
					if (pendingArgs != null){
						ContinueProcessingLastFunction(functionId, pendingArgs, parentCall);
						return;
					}
					HandleFunction(functionId);
					return;
				}
			}
			
			// Anything still unresolved is emitted as written, with any arguments attached, typed
			// as object, and reported with the tag (3).
			target_context.ReportNote("Undeclared identifier(3): '" + functionId + "'");
			if (!has_params){
				target_context.Converter.AppendTypedNode(functionId, TypeRefs.ObjectType);
				return;
			}
			paramText = target_context.Converter.FormatSingleArgument(is_bracket);
			target_context.Converter.AppendTypedNode(functionId + paramText, TypeRefs.ObjectType);
			return;
		}
		
		// A reference with its own translator takes over completely and consumes its arguments
		// itself.
		IFunctionTranslator translator = reference.DataType;
		if (translator != null){
			translator.TranslateFunction(functionId, target_context, has_params);
			return;
		}
		
		if (has_params){
			paramText = target_context.Converter.FormatSingleArgument(is_bracket);
		}
		// Otherwise the reflected wrapper is searched for a field, property and then method, each
		// written after the wrapped type's full name. The default Item property with brackets
		// becomes an indexer, as in ContinueProcessingLastFunction.
		ReflectedType referenceType = reference.Wrapper;
		StringBuilder sb = new StringBuilder();
		string typeFullName = referenceType.typeFullName;
		sb.Append(typeFullName);
		FieldInfo fieldInfo = referenceType.FindField(functionId);
		PropertyInfo propInfo = referenceType.FindProperty(functionId);
		if (fieldInfo != null){
			sb.Append(".").Append(fieldInfo.Name);
			if (has_params){
				sb.Append(paramText);
			}
			target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(fieldInfo.FieldType));
			return;
		}
		if (propInfo != null){
			if (propInfo.Name.ToLower().Equals("item") && is_bracket){
				sb.Append(paramText);
			}
			else{
				sb.Append(".").Append(propInfo.Name);
				if (has_params){
					sb.Append(paramText);
				}
			}
			target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(propInfo.PropertyType));
			return;
		}
		ArrayList methodsCount = referenceType.FindMethods(functionId, 0);
		if (methodsCount != null && methodsCount.Count > 0){
			MethodInfo methodInfo = (MethodInfo)methodsCount[0];
			sb.Append(".").Append(methodInfo.Name);
			if (has_params){
				sb.Append(paramText);
			}
			else{
				sb.Append("()");
			}
			target_context.Converter.AppendTypedNode(sb.ToString(), DataTypeMap.GetTypeDataType(methodInfo.ReturnType));
			return;
		}
		
		TypeRef resultType = TypeRefs.ObjectType;
		// An alias that resolves into "System." is typed by its owner, found by cutting at the
		// last dot. SystemColors members are typed as System.Drawing.Color, so
		// "System.Drawing.SystemColors.Control" yields a Color-typed node, and the owner's
		// assembly is added to the output.
		if (referenceType.HasAlias(functionId)){
			bool aliasResolved = false;
			functionId = referenceType.ResolveAlias(functionId, ref aliasResolved);
			if (functionId.StartsWith("System.")){
				int lastDot = functionId.LastIndexOf(".");
				string ownerName = functionId.Substring(0, lastDot);
				if (ownerName.Equals("System.Drawing.SystemColors")){
					ownerName = "System.Drawing.Color";
				}
				resultType = new TypeRef(ownerName);
				if (resultType.resolved != null && resultType.resolved.WrappedType != null){
					target_context.AddAssembly(resultType.resolved.WrappedType.Assembly);
				}
			}
		}
		if (has_params){
			target_context.Converter.AppendTypedNode(functionId + paramText, resultType);
			return;
		}
		target_context.Converter.AppendTypedNode(functionId, resultType);
	}
	
	/// <summary>
	/// Splits on dots and trims each segment, so "a . b" gives ["a", "b"]. Empty segments, as in
	/// "a..b", are kept.
	/// </summary>
	private string[] GetFuncNames(string functionName){
		char[] splitChars = new char[]{'.'};
		string[] funcNames = functionName.Split(splitChars);
		for (int i = 0; i < funcNames.Length; i++){
			funcNames[i] = funcNames[i].Trim();
		}		
		return funcNames;
	}
	
	/// <summary>
	/// Unlike ProcessFunction, every segment, the first one included, goes through HandleFunction.
	/// The receiver must therefore already be on the stack. Arguments are popped first so that the
	/// receiver is at position 1. Receiver "obj" with "Items.Add(x)" gives "obj.Items" and then
	/// "obj.Items.Add(x)".
	/// </summary>
	public void EmitDottedCall(TypeDetails funcCall){
		string[] funcNames = GetFuncNames(funcCall.Name);
		string funcName = null;
		
		if (funcCall.IsResolved){			
			int varCount = target_context.Converter.PopOperandCount();
			TokenNode firstVar = target_context.Converter.RemoveNodeAt(varCount);
			
			for (int i = 0; i < funcNames.Length-1; i++){
				funcName = funcNames[i];
				HandleFunction(funcName);
			}
			
			string lastName = funcNames[funcNames.Length-1];
			ContinueProcessingLastFunction(lastName, firstVar, funcCall);
			return;
		}
		for (int j = 0; j < funcNames.Length; j++){
			funcName = funcNames[j];
			HandleFunction(funcName);
		}
	}
	
	public void TranslateDotted(TypeDetails funcCall){
		this.EmitDottedCall(funcCall);
	}
	
	public void TranslateChain(TypeDetails funcCall){
		this.EmitDottedCall(funcCall);
	}
	
	/// <summary>
	/// target names a unit or type, and its text opens a UnitScope. A name defined in the unit is a
	/// cast when it has an argument: "(U.M)x" for a simple argument, "((U.M)(a + b))" otherwise.
	/// Without an argument it is a plain "U.M". Other names are looked up as unit types, as nested
	/// units, or written as plain member text typed as object.
	/// </summary>
	public void EmitTypeMember(TokenNode target, string memberName, TokenNode firstArg){
		UnitScope unitScope = UnitScope.Open(target.GetText());
		string paramText = null;
		StringBuilder sb = new StringBuilder();
		if (unitScope != null){
			if (unitScope.ContainsName(memberName)){
				if (firstArg != null){
					TypeRef castType = new TypeRef(unitScope.Name + "." + memberName);
					string argText = firstArg.GetText();
					bool isSimple = this.IsSimpleExpression(argText);
					if (!isSimple){
						sb.Append("(");
					}
					sb.Append("(").Append(castType.Name).Append(")");
					if (!isSimple){
						sb.Append("(");
					}
					sb.Append(argText);
					if (!isSimple){
						sb.Append("))");
					}
					target_context.Converter.AppendTypedNode(sb.ToString(), new TypeRef(unitScope.Name + "." + memberName));
					return;
				}
				sb.Append(target.GetText()).Append(".").Append(memberName);
				target_context.Converter.AppendTypedNode(sb.ToString(), new TypeRef(unitScope.Name + "." + memberName));
				return;
			}
			
			ResolvedReference reference = unitScope.FindType(memberName);
			if (reference != null){
				IFunctionTranslator translator = reference.DataType;
				if (translator != null){
					// Unlike EmitIdentifier, this calls Translate with the argument chain. The
					// result types below are built from the reflected FullName strings and not
					// through DataTypeMap.
					translator.Translate(memberName, target_context, firstArg);
					return;
				}
				if (firstArg != null){
					paramText = this.GetParamsText(firstArg, false);
				}
				ReflectedType referenceType = reference.Wrapper;
				string typeFullName = referenceType.typeFullName;
				sb.Append(typeFullName);
				FieldInfo fieldInfo = referenceType.FindField(memberName);
				PropertyInfo propInfo = referenceType.FindProperty(memberName);
				if (fieldInfo != null){
					sb.Append(".").Append(fieldInfo.Name);
					if (paramText != null){
						sb.Append(paramText);
					}
					target_context.Converter.AppendTypedNode(sb.ToString(), new TypeRef(fieldInfo.FieldType.FullName));
					return;
				}
				if (propInfo != null){
					// An argument text like "(i)" is trimmed, its first and last characters are
					// dropped, and it is rewrapped as "[i]", so the Item property becomes an
					// indexer on the type.
					if (propInfo.Name.ToLower().Equals("item") && paramText != null){
						if (paramText.StartsWith("(")){
							paramText = paramText.Trim();
							paramText = paramText.Substring(1, paramText.Length - 2);
							paramText = "[" + paramText + "]";
						}
						sb.Append(paramText);
					}
					else{
						sb.Append(".").Append(propInfo.Name);
						if (paramText != null){
							sb.Append(paramText);
						}
					}
					target_context.Converter.AppendTypedNode(sb.ToString(), new TypeRef(propInfo.PropertyType.FullName));
					return;
				}
				ArrayList methodsCount = referenceType.FindMethods(memberName, 0);
				if (methodsCount != null && methodsCount.Count > 0){
					MethodInfo methodInfo = (MethodInfo)methodsCount[0];
					sb.Append(".").Append(methodInfo.Name);
					if (paramText != null){
						sb.Append(paramText);
					}
					else{
						sb.Append("()");
					}
					target_context.Converter.AppendTypedNode(sb.ToString(), new TypeRef(methodInfo.ReturnType.FullName));
					return;
				}
				if (paramText != null){
					target_context.Converter.AppendTypedNode(target.GetText() + "." + memberName + paramText, TypeRefs.ObjectType);
					return;
				}
				target_context.Converter.AppendTypedNode(target.GetText() + "." + memberName, TypeRefs.ObjectType);
				return;
			}
			
			// Without arguments, "U.M" may itself be a loaded unit, which is then pushed as a
			// flagged node so that further segments stay unit lookups.
			if (firstArg == null){
				UnitScope loadedScope = UnitScope.GetLoadedScope(unitScope.Name + "." + memberName);
				if (loadedScope != null){
					TypeRef scopeType = new TypeRef();
					scopeType.Name = loadedScope.Name;
					scopeType.isFlagged = true;
					target_context.Converter.AppendTypedNode(loadedScope.Name, scopeType);
					return;
				}
			}
			if (firstArg != null){
				paramText = this.GetParamsText(firstArg, false);
			}
			sb.Append(target.GetText());
			sb.Append(".").Append(memberName);
			if (paramText != null){
				sb.Append(paramText);
			}
			target_context.Converter.AppendTypedNode(sb.ToString(), TypeRefs.ObjectType);
		}
	}
	
	/// <summary>
	/// Writes a member of a declared scope after the receiver text, choosing the form by the
	/// member's kind and flags. It ends with one AppendTypedNode typed as the member's data type.
	/// Any exception is passed to ReportError and not rethrown. An unknown member is still written,
	/// with ". " as the separator, and reported with the tag (4).
	/// </summary>
	public void EmitScopedMember(TokenNode target, string memberName, SymbolEntry scope, TokenNode firstArg, TypeDetails details){
		try{
			bool is_bracket = details.IsHidden;
			SymbolEntry member = this.FindSymbol(scope, memberName);
			string text = null;
			string paramText = null;
			if (member == null){
				paramText = this.GetParamsText(firstArg, is_bracket);
				target_context.ReportNote("Undeclared identifier(4): '" + memberName + "'");
				if (paramText != null){
					target_context.Converter.AppendName(target.GetText() + ". " + memberName + paramText);
				}
				else{
					target_context.Converter.AppendName(target.GetText() + ". " + memberName);
				}
				return;
			}
			
			text = target.GetText() + ".";
			if (member.kind == SymbolTable.KindUnknown){
				PropertyModel property = member.modifiers;
				if (property != null){
					// An indexed property that is not an indexer follows the same setter or getter
					// rewrite as in EmitIdentifier when IsRemoveIndexerProperty is set. Otherwise
					// it is accessed directly, and a hidden member uses the receiver text alone,
					// so the arguments follow it, as in "obj[i]".
					if (property.HasParameters && !property.IsIndexer){
						if (ConfigLoader.IsRemoveIndexerProperty){
							if (details.IsChecked && details.Template != null){
								SymbolEntry setter = property.Setter;
								if (setter != null){
									text += setter.qualifiedName;
								}
								else{
									text += member.qualifiedName;
								}
								details.IsChecked = false;
								paramText = this.GetParamsTextWithValue(firstArg, details.Template);
							}
							else{
								SymbolEntry getter = property.Getter;
								paramText = this.GetParamsText(firstArg, false);
								if (getter != null){
									text += getter.qualifiedName;
								}
								else{
									text += member.qualifiedName;
								}
							}
						}
						else{
							paramText = this.GetParamsText(firstArg, is_bracket);
							if (member.isHidden){
								text = target.GetText();
							}
							else{
								text += member.qualifiedName;
							}
						}
						if (paramText != null){
							text += paramText;
						}
					}
					else{
						paramText = this.GetParamsText(firstArg, is_bracket);
						if (member.isHidden){
							text = target.GetText();
						}
						else{
							text += member.qualifiedName;
						}
						if (paramText != null){
							text += paramText;
						}
					}
				}
				else{
					paramText = this.GetParamsText(firstArg, is_bracket);
					if (member.isHidden){
						text = target.GetText();
					}
					else{
						text += member.qualifiedName;
					}
					if (paramText != null){
						text += paramText;
					}
				}
			}
			else if (member.kind == SymbolTable.KindClass){
				paramText = this.GetParamsText(firstArg, is_bracket);
				text += member.qualifiedName;
				if (paramText != null){
					text += paramText;
				}
			}
			else if (member.kind == SymbolTable.KindGeneric || member.kind == SymbolTable.KindFunction){
				SymbolEntry current = target_context.TypeContext.currentScope;
				// While a constructor initializer is pending, a read-only member (a constructor)
				// becomes "this(args)" and other functions are called on the receiver.
				// GetParamsText receives the member so that ref and out markers follow its
				// declared arguments.
				if (current.isReadOnly && parseSession.charReader.IsConstructorPending){
					paramText = this.GetParamsText(firstArg, is_bracket, member);
					if (member.isReadOnly){
						text = "this";
						if (paramText != null){
							text += paramText;
						}
						else{
							text += "()";
						}
					}
					else{
						text += member.qualifiedName;
						if (paramText != null){
							text += paramText;
						}
						else{
							text += "()";
						}
					}
				}
				else if (member.isReadOnly){
					paramText = this.GetParamsText(firstArg, is_bracket, member);
					text = "new " + target.GetDescriptor().Name;
					if (paramText != null){
						text += paramText;
					}
					else{
						text += "()";
					}
				}
				else if (member.isSealed){
					// EmitArrayItem and EmitPropertyAssignment read their arguments from the
					// operand stack. The arguments are pushed back with AppendChainAndCount first,
					// and the node the helper pushes is removed again and appended to the receiver
					// text.
					if (firstArg != null){
						target_context.Converter.AppendChainAndCount(firstArg);
						this.EmitArrayItem(member, true, is_bracket);
						text += target_context.Converter.RemoveNodeAt(1).GetText();
					}
					else{
						this.EmitArrayItem(member, false, is_bracket);
						text += target_context.Converter.RemoveNodeAt(1).GetText();
					}
				}
				else if (member.isAbstract){
					target_context.Converter.AppendChainAndCount(firstArg);
					this.EmitPropertyAssignment(member);
					text += target_context.Converter.RemoveNodeAt(1).GetText();
				}
				else{
					paramText = this.GetParamsText(firstArg, is_bracket, member);
					text += member.qualifiedName;
					// A generic suffix from Caption goes between the method name and its
					// arguments, and a call without arguments gets "()".
					if (details.Caption != null){
						text += details.Caption;
					}
					if (paramText != null){
						text += paramText;
					}
					else{
						text += "()";
					}
				}
			}
			else if (member.kind == SymbolTable.KindEnum || member.kind == SymbolTable.KindStruct){
				paramText = this.GetParamsText(firstArg, is_bracket);
				text += member.qualifiedName;
				if (paramText != null){
					text += paramText;
				}
			}
			else{
				paramText = this.GetParamsText(firstArg, is_bracket, member);
				text += member.qualifiedName;
				if (paramText != null){
					text += paramText;
				}
			}
			target_context.Converter.AppendTypedNode(text, member.dataType);
		}
		catch (Exception ex){
			target_context.ReportError(ex.Message);
		}
	}
	
	/// <summary>
	/// Opens a with-level with a pending count of zero and moves the with-expression from the
	/// Converter onto withStack. Text containing "(", "." or " as " is first stored in a new local,
	/// for example "&lt;type&gt; _wvar1 = GetForm().Panel;", so member accesses inside the block
	/// repeat only the temporary name and not the whole expression.
	/// </summary>
	public void PushTemp(){
		withStack.PushPendingCount(0);
		withStack.PushOperandCount(withStack.PopOperandCount());
		TokenNode withNode = target_context.Converter.RemoveNodeAt(1);
		string withText = withNode.GetText();
		if (withText.IndexOf("(") != -1 || withText.IndexOf(".") != -1 || withText.IndexOf(" as ") != -1){
			local_count++;
			string tempName = "_wvar" + local_count;
			string typeName = withNode.GetDescriptor().Name;
			string declaration = target_context.Indent + typeName + " " + tempName + " = " + withText + ";";
			target_context.AppendLine(declaration);
			withStack.AppendTypedNode(tempName, withNode.GetDescriptor().Clone());
			return;
		}
		withStack.AppendTypedNode(withText, withNode.GetDescriptor().Clone());
	}
	
	/// <summary>
	/// Works like PushTemp but carries over the current pending count instead of starting at zero,
	/// and tests only for "(" and ".", not for " as ".
	/// </summary>
	public void PushTempAfterRoot(){
		withStack.PushPendingCount(withStack.PopPendingCount());
		withStack.PushOperandCount(withStack.PopOperandCount());
		TokenNode withNode = target_context.Converter.RemoveNodeAt(1);
		string withText = withNode.GetText();
		if (withText.IndexOf("(") != -1 || withText.IndexOf(".") != -1){
			local_count++;
			string tempName = "_wvar" + local_count;
			string typeName = withNode.GetDescriptor().Name;
			string declaration = target_context.Indent + typeName + " " + tempName + " = " + withText + ";";
			target_context.AppendLine(declaration);
			withStack.AppendTypedNode(tempName, withNode.GetDescriptor().Clone());
			return;
		}
		withStack.AppendTypedNode(withText, withNode.GetDescriptor().Clone());
	}
	
	public void FlushPending(){
	}
	
	/// <summary>
	/// Closes a with-level. The node at the depth given by the pending count is removed from
	/// withStack, and the operand count, less the pending count, is pushed back one smaller while
	/// it stays positive. Example: operand count 3 and pending count 1 push back 1.
	/// </summary>
	public void PopStackLevel(){
		int pendingCount = withStack.PopPendingCount();
		int operandCount = withStack.PopOperandCount();
		withStack.RemoveNodeAt(pendingCount);
		operandCount -= pendingCount;
		if (operandCount > 0){
			withStack.PushOperandCount(operandCount - 1);
		}
	}
	
	public void ResetState(){
		local_count = 0;
		withStack.Reset();
	}
	
	/// <summary>
	/// Position 1 of withStack holds the receiver pushed last, that is, the innermost
	/// with-expression.
	/// </summary>
	private TokenNode FirstPendingNode(){
		return withStack.GetNodeAt(1);
	}
	
	/// <summary>
	/// Scans the open receivers from position 1 outward, so the innermost one that knows the member
	/// wins. A clone is returned so that the node on withStack stays in place when the copy is
	/// appended to the Converter.
	/// </summary>
	private TokenNode FindPendingNodeWithMember(string functionId){
		int count = withStack.PeekOperandCount();
		TokenNode node = null;
		TypeRef nodeType = null;
		for (int i = 0; i < count; i++){
			node = withStack.GetNodeAt(i + 1);
			nodeType = node.GetDescriptor();
			if (nodeType.resolved != null && nodeType.resolved.IsKnownMember(functionId)){
				return node.Clone();
			}
			if (nodeType.owner != null && ScopeHasMember(nodeType.owner, functionId)){
				return node.Clone();
			}
		}
		return null;
	}
	
	/// <summary>
	/// Uses the binder's member list when there is one, and otherwise follows dataType.owner to the
	/// scope that defines the type. A scope whose type is owned by the scope itself ends the
	/// recursion with false.
	/// </summary>
	private static bool ScopeHasMember(SymbolEntry scope, string memberName){
		if (scope.binder != null){
			return scope.binder.HasMember(memberName);
		}
		if (scope.dataType != null && scope.dataType.owner != null){
			if (scope.dataType.owner == scope){
				return false;
			}
			return ScopeHasMember(scope.dataType.owner, memberName);
		}
		return false;
	}
	
	/// <summary>
	/// Used for setter calls: the index arguments are joined, followed by the assigned value as the
	/// last argument, so indices i and j with value v give "(i, j, v)". The argument nodes are
	/// detached, but the value node is not.
	/// </summary>
	private string GetParamsTextWithValue(TokenNode firstVar, TokenNode valueNode){
		if (firstVar == null){
			return "()";
		}
		
		TokenNode nextVar = null;
		TokenNode curVar = firstVar;
		string result = "";
		
		while (curVar != null){
			nextVar = curVar.Next;
			result += curVar.GetText(); 
			result += ", ";
			curVar.Detach();
			curVar = nextVar;
		}
		
		result += valueNode.GetText();
		
		return "(" + result + ")";
	}
	
	/// <summary>
	/// When the function has siblings (overloads), the arguments are counted and FindMatchingNode
	/// picks the overload with that arity. Declared arguments for which IsGetter is true get "ref "
	/// and those for which IsSetter is true get "out ", so x and y give "(ref x, out y)". Arguments
	/// beyond the declared list are added without markers. Parentheses are used whatever is_bracket
	/// says.
	/// </summary>
	private string GetFunctionParamsText(TokenNode firstVar, bool is_bracket, SymbolEntry function){
		TokenNode curVar = firstVar;
		if (function.NextSibling != null){
			int argCount = 0;
			for (; curVar != null; curVar = curVar.GetNext()){
				argCount++;
			}
			curVar = firstVar;
			function = DesignerValueFormatter.FindMatchingNode(curVar, argCount, function);
		}
		
		string result = "";
		try{
			foreach (SymbolEntry argument in function.arguments){
				if (firstVar == null){
					break;
				}
				if (argument.IsGetter()){
					result = result + "ref " + firstVar.GetText();
				}
				else if (argument.IsSetter()){
					result = result + "out " + firstVar.GetText();
				}
				else{
					result += firstVar.GetText();
				}
				if (firstVar.Next != null){
					result += ", ";
				}
				firstVar = firstVar.GetNext();
			}
		}
		catch{
			// If walking the declared arguments throws, the text is rebuilt from the first
			// argument without any ref or out markers.
			result = "";
			firstVar = curVar;
			for (; firstVar != null; firstVar = firstVar.GetNext()){
				result += firstVar.GetText();
				if (firstVar.Next != null){
					result += ", ";
				}
			}
		}
		
		for (; firstVar != null; firstVar = firstVar.GetNext()){
			result += firstVar.GetText();
			if (firstVar.Next != null){
				result += ", ";
			}
		}
		return "(" + result + ")";
	}
	
	/// <summary>
	/// Only function kinds get the marker-aware formatting. Every other case, a null function
	/// included, uses plain argument text.
	/// </summary>
	private string GetParamsText(TokenNode firstVar, bool is_bracket, SymbolEntry function){
		if (function == null){
			return GetParamsText(firstVar, is_bracket);
		}
		
		if (function.kind == SymbolTable.KindGeneric || function.kind == SymbolTable.KindFunction){
			return GetFunctionParamsText(firstVar, is_bracket, function);
		}
		
		return GetParamsText(firstVar, is_bracket);
	}
	
	/// <summary>
	/// Returns null rather than "()" when there are no arguments, so that each caller decides
	/// whether an empty call needs parentheses. Next is read before Detach is called on each node.
	/// </summary>
	private string GetParamsText(TokenNode firstVar, bool is_bracket){
		if (firstVar == null){
			return null;
		}
		
		TokenNode nextVar = null;
		TokenNode curVar = firstVar;
		string result = "";
		
		while (curVar != null){
			nextVar = curVar.Next;
			result += curVar.GetText(); 
			if (curVar.Next != null){
				result += ", ";
			}
			curVar.Detach();
			curVar = nextVar;
		}
		
		if (is_bracket){
			return "[" + result + "]";
		}
		return "(" + result + ")";
	}
	
	/// <summary>
	/// A locked command has already been emitted. An enabled one is resolved from its first
	/// identifier through Execute, and any other is applied as a member chain to the receiver on
	/// the stack.
	/// </summary>
	public void TranslateCommand(TypeDetails details){
		if (details.IsLocked){
			return;
		}
		if (details.IsEnabled){
			this.Execute(details);
			return;
		}
		this.EmitDottedCall(details);
	}
	
	/// <summary>
	/// Handles an assignment: the assigned value is removed first and attached to a copy of the
	/// target as its Template, with IsChecked set. If an indexed-property setter used the value, it
	/// clears IsChecked on that copy and the pending assignment is discarded. Otherwise the value
	/// is pushed back and EmitAssignment completes a normal assignment.
	/// </summary>
	public void TranslateDeferred(TypeDetails details){
		TokenNode valueNode = target_context.Converter.RemoveNodeAt(1);
		TypeDetails command = (TypeDetails)details.Copy();
		command.IsChecked = true;
		command.Template = valueNode;
		this.TranslateCommand(command);
		if (!command.IsChecked){
			parseSession.charReader.DiscardExpression();
			return;
		}
		target_context.Converter.AppendNode(valueNode);
		parseSession.charReader.EmitAssignment();
	}
	
	/// <summary>
	/// Joins the fragment built so far (chain) with the next part (next), emitting chain when next
	/// cannot be added to it. A private, resolved next marks a generic instantiation, and a copy of
	/// chain returns with the generic suffix as Caption. A resolved next on a chain that is not yet
	/// required gives chain its arguments and hands back the same object.
	/// </summary>
	public TypeDetails MergeCallChain(TypeDetails chain, TypeDetails next){
		TypeDetails result = null;
		if (next.IsResolved){
			if (next.IsPrivate){
				string genericArguments = parseSession.builder.BuildGenericSuffix();
				result = (TypeDetails)chain.Copy();
				result.IsRequired = false;
				result.IsResolved = false;
				result.IsPrivate = true;
				result.Caption = genericArguments;
				result.IsLocked = false;
				return result;
			}
			if (!chain.IsRequired){
				chain.IsResolved = next.IsResolved;
				chain.IsHidden = next.IsHidden;
				chain.IsRequired = true;
				chain.IsLocked = false;
				return chain;
			}
			// chain already had its own arguments, so they are popped, chain is translated and its
			// arguments are put back above it. EmitPendingResult then applies next's arguments to
			// the node at position 1. The result is a locked placeholder, because the text is
			// already on the stack.
			if (chain.IsRequired){
				if (!chain.IsLocked && chain.Name != null){
					int count = target_context.Converter.PopOperandCount();
					TokenNode firstArg = target_context.Converter.RemoveNodeAt(count);
					if (chain.IsEnabled){
						this.Execute(chain);
					}
					else{
						this.EmitDottedCall(chain);
					}
					target_context.Converter.AppendChainWithCount(firstArg, count);
				}
				this.EmitPendingResult(next);
				result = new TypeDetails();
				result.IsRequired = true;
				result.IsLocked = true;
				result.IsEnabled = false;
				return result;
			}
		}
		else if (chain.IsRequired){
			TypeDetails pending = (TypeDetails)chain.Copy();
			if (!pending.IsLocked){
				if (pending.IsEnabled){
					this.Execute(pending);
				}
				else{
					this.EmitDottedCall(pending);
				}
			}
			chain.IsEnabled = false;
			chain.IsLocked = true;
		}
		
		// A "^" dereference adds nothing to the output, so chain passes through unchanged.
		if (next.Name != null && next.Name.Equals("^")){
			return chain;
		}
		
		TypeDetails current = (TypeDetails)chain.Copy();
		current.IsResolved = next.IsResolved;
		current.IsHidden = next.IsHidden;
		if (!current.IsLocked){
			if (current.IsEnabled){
				this.Execute(current);
			}
			else{
				this.EmitDottedCall(current);
			}
		}
		result = (TypeDetails)next.Copy();
		result.IsLocked = false;
		result.IsEnabled = false;
		return result;
	}
	
	/// <summary>
	/// Like MergeCallChain, but for simpler joins. A "^" dereference returns chain untouched.
	/// Otherwise chain is translated with next's argument flags, unless it is locked; a locked
	/// chain followed by arguments has them applied to its node through EmitPendingResult. A member
	/// access returns a copy of next to continue with, and a call returns a locked placeholder.
	/// </summary>
	public TypeDetails ChainExpression(TypeDetails chain, TypeDetails next){
		bool is_dereference = false;
		bool is_member = false;
		if (!next.IsResolved){
			if (next.Name != null && next.Name.Equals("^")){
				is_dereference = true;
			}
			else{
				is_member = true;
			}
		}
		
		TypeDetails current = (TypeDetails)chain.Copy();
		current.IsResolved = next.IsResolved;
		current.IsHidden = next.IsHidden;
		if (!is_dereference){
			if (!current.IsLocked){
				if (current.IsEnabled){
					this.Execute(current);
				}
				else{
					this.EmitDottedCall(current);
				}
			}
			else if (current.IsLocked && next.IsResolved){
				this.EmitPendingResult(current);
			}
		}
		else{
			return chain;
		}
		
		TypeDetails result = null;
		if (is_member){
			result = (TypeDetails)next.Copy();
			result.IsLocked = false;
			result.IsEnabled = false;
		}
		else{
			result = new TypeDetails();
			result.IsLocked = true;
		}
		return result;
	}
	
	/// <summary>
	/// The arguments are formatted first, which leaves the callee at position 1. It is then removed
	/// and joined with them, so "f" with x gives "f(x)", or "f[x]" when IsHidden marks brackets.
	/// </summary>
	public void EmitPendingResult(TypeDetails details){
		string paramText = target_context.Converter.FormatSingleArgument(details.IsHidden);
		TokenNode lastNode = target_context.Converter.RemoveNodeAt(1);
		target_context.Converter.AppendName(lastNode.GetText() + paramText);
	}
	
	/// <summary>
	/// Searches the scope itself, then its binder's types, then the scope that owns its data type,
	/// unless that scope is the scope itself. The first non-null result wins.
	/// </summary>
	public SymbolEntry FindSymbol(SymbolEntry scope, string name){
		SymbolEntry found = null;
		found = SymbolTable.FindInScope(scope, name);
		if (found != null){
			return found;
		}
		if (scope.binder != null){
			found = scope.binder.LookupType(name);
		}
		if (found != null){
			return found;
		}
		if (scope.dataType != null && scope.dataType.owner != null && scope.dataType.owner != scope){
			found = SymbolTable.FindInScope(scope.dataType.owner, name);
		}
		return found;
	}
	
	/// <summary>
	/// Writes the declaration's qualified name as an indexer. The first and last characters of the
	/// argument text are dropped, whichever delimiter FormatSignature used, so "(a, b)" becomes
	/// "Name[a, b]". Empty "()" leaves the bare name.
	/// </summary>
	public void EmitArrayItem(SymbolEntry symbol, bool has_params, bool is_bracket){
		string text = symbol.modifiers.declaration.qualifiedName;
		string paramText = null;
		if (has_params){
			paramText = target_context.Converter.FormatSignature(symbol, is_bracket);
		}
		if (paramText != null && !paramText.Equals("()")){
			text = text + "[" + paramText.Substring(1, paramText.Length - 2) + "]";
		}
		target_context.Converter.AppendTypedNode(text, symbol.dataType);
	}
	
	/// <summary>
	/// The last of the popped arguments is the assigned value and the others are indices, so i, j
	/// and v give "Name[i, j] = v". A single argument gives "Name = v", and no arguments give the
	/// bare name. If the chain is shorter than the count, its last node is taken as the value.
	/// </summary>
	public void EmitPropertyAssignment(SymbolEntry symbol){
		string text = symbol.modifiers.declaration.qualifiedName;
		int count = target_context.Converter.PopOperandCount();
		TokenNode node = target_context.Converter.RemoveNodeAt(count);
		if (count == 1){
			text = text + " = " + node.GetText();
		}
		else if (count > 1){
			text += "[";
			for (int i = 0; i < count - 1; i++){
				text += node.GetText();
				if (node.GetNext() == null){
					break;
				}
				node = node.GetNext();
				if (i < count - 2){
					text += ", ";
				}
			}
			text = text + "] = " + node.GetText();
		}
		target_context.Converter.AppendTypedNode(text, symbol.dataType);
	}
	
	/// <summary>
	/// True only when the trimmed text has no space, "(", "[" or "."; callers use it to decide
	/// whether a cast needs extra parentheses. "x" and "-x" pass, while "a.b", "f(x)" and "a + b"
	/// do not.
	/// </summary>
	private bool IsSimpleExpression(string text){
		text = text.Trim();
		int pos = text.IndexOf(" ");
		if (pos != -1){
			return false;
		}
		pos = text.IndexOf("(");
		if (pos != -1){
			return false;
		}
		pos = text.IndexOf("[");
		if (pos != -1){
			return false;
		}
		pos = text.IndexOf(".");
		if (pos != -1){
			return false;
		}
		return true;
	}
}
