/*
 * Turns parsed Pascal statements into C# source text through parser action callbacks that share
 * one UnitConverter. Expression fragments travel on the converter's node stack: callbacks take the
 * nodes they need with RemoveNodeAt, build C# text, and then either push a combined node back for
 * an enclosing rule or write finished lines through Append or AppendLine at the current indent.
 * Block structure is tracked on the converter's ScopeStack with PendingValue entries whose Order
 * codes pair each opening call (if, loop, case, try) with its closing call, so openers and closers
 * must arrive in matching nested order. Pending comments are taken with TakeComment and written
 * before most blocks. A constructor flag, a handler counter and a stack of exception variable
 * names carry state between statement callbacks.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices; 

/// <summary>
/// These action functions are an extension to the parser.
/// In each action method, C# code is produced from Pascal code.
/// </summary>
 

public class StatementEmitter
{
	/// <summary>
	/// True after MarkConstructorPending until the next statement callback clears it;
	/// EmitExpressionStatement reads it to turn a Create call into a constructor initializer.
	/// </summary>
	public bool IsConstructorPending
	{
		get 
		{
			return constructorPending;
		}
		set
		{
			constructorPending = value;
		}
	}

	/// <summary>
	/// Shared converter holding the output, indent, node stack and scope stack; taken from the
	/// session in the constructor.
	/// </summary>
	UnitConverter unitConverter;
	/// <summary>
	/// Used only for its builder, which resolves exception type names in the catch methods.
	/// </summary>
	ParseSession session = null;
	bool constructorPending = false;
	/// <summary>
	/// Counts typed handlers for this emitter's whole life and is never reset, so the generated
	/// names ex1, ex2 and so on stay distinct even across separate try statements.
	/// </summary>
	int catchCounter = 0;
	/// <summary>
	/// Names of the handler variables of open catch blocks, innermost on top; a catch-all pushes
	/// null so that pops stay paired with EmitCatchEnd.
	/// </summary>
	Stack exceptionNames = new Stack();
	/// <summary>
	/// Variable that a bare raise rethrows; it is null outside any named handler, which makes
	/// EmitThrow emit a new Exception instead.
	/// </summary>
	string currentExceptionName = null;

	public StatementEmitter(ParseSession parseSession)
	{
		constructorPending = false;
		session = parseSession;
		unitConverter = parseSession.context;
	}

	/// <summary>
	/// Pushes count + 1 single-space nodes beneath the top node: the top node is taken off, the
	/// spaces are appended, then the node is put back so it stays on top. For count 2, three space
	/// nodes go in.
	/// </summary>
	public void IndentPlusOne(int count)
	{
		count++;
		TokenNode node = unitConverter.Converter.RemoveNodeAt(1);
		for (int i = 0; i < count; i++)
		{
				unitConverter.Converter.AppendTypedNode(" ", TypeRefs.OptionalType);
		}
		unitConverter.Converter.AppendNode(node);

	}
	
	/// <summary>
	/// Same as IndentPlusOne but with exactly count spaces; zero returns at once, so the top node
	/// is left untouched.
	/// </summary>
	public void WriteIndent(int count)
	{
		if (count == 0)
		{
			return;
		}
		TokenNode node = unitConverter.Converter.RemoveNodeAt(1);
		 
		for( int i = 0; i < count; i ++ )
		{
			unitConverter.Converter.AppendTypedNode(" ", TypeRefs.OptionalType);
		}
		unitConverter.Converter.AppendNode(node);
	}
 
	/// <summary>
	/// Opens an output unit when the statement occurs outside any subroutine (no scope, or the
	/// global scope), then writes any pending comment with its placeholder replaced by the current
	/// indent.
	/// </summary>
	public void EmitStatementText()
	{
		constructorPending = false;
		if (unitConverter.TypeContext.currentScope == null)
		{
			unitConverter.BeginUnit();			
		}
		else if (unitConverter.TypeContext.currentScope == unitConverter.TypeContext.GlobalScope)
		{
			unitConverter.BeginUnit();
		} 

		string text = unitConverter.TakeComment();
		if (text != null)
		{
			text = text.Replace("U_K_N_O_W_N ", unitConverter.Indent);			
			unitConverter.Append(text);
		}
	}

	/// <summary>
	/// Acts only in a scope named Main or MainEntry, where it ends the current unit and writes the
	/// pending comment after it; elsewhere nothing is written and the comment stays pending.
	/// </summary>
	public void EmitEntryPointStatement()
	{
		constructorPending = false;
		if (unitConverter.TypeContext.currentScope != null)
		{
			if (unitConverter.TypeContext.currentScope.qualifiedName.Equals("Main") || unitConverter.TypeContext.currentScope.qualifiedName.Equals("MainEntry"))
			{
				unitConverter.EndUnit();
				string text = unitConverter.TakeComment();
				if (text != null)
				{
					text = text.Replace("U_K_N_O_W_N ", unitConverter.Indent);
					unitConverter.AppendLine(text);
				}
			}
		}
	}

	public void EmitAssignment()
	{
		// convert the assignment to c#.
		// First part of the assignment.
		constructorPending = false;
		// The value is on top of the node stack, so it is taken first and the target second. The
		// combined assignment is pushed back as one typed node rather than written, so a later
		// callback produces the statement line.
		TokenNode value = unitConverter.Converter.RemoveNodeAt( 1 );

		TypeRef type = value.GetDescriptor();
		// check if it is an empty array.
		bool isEmptyArray = false;
		// A value typed as an array named EMPTY ARRAY carries no usable element type, so the array
		// expression is built from the target's type instead, giving target = new T[] { }.
		if (type.IsArray && type.Name != null && type.Name.Equals("EMPTY ARRAY"))
		{
			isEmptyArray = true;
		}

		// Second part of the assignment.
		TokenNode target = unitConverter.Converter.RemoveNodeAt( 1 );
	 
		string code = "";
	
		if (isEmptyArray)
		{
			type = target.GetDescriptor();
			code += target.GetText() + " = ";
			code += "new " + DesignerValueFormatter.GetTypeExpression(type) + "[] { }";
		}
		else
		{
			code += target.GetText() + " = " + value.GetText();
		}

		// The pushed node carries the target's type for an empty array and the value's type
		// otherwise.
		unitConverter.Converter.AppendTypedNode( code, type);
	}

	public void EmitExpressionStatement()
	{
		TokenNode node = unitConverter.Converter.RemoveNodeAt( 1 );
		string code = unitConverter.Indent;
        string text = null;
        text = node.GetText().Trim();
        // Only the first statement after MarkConstructorPending is checked; the flag is cleared at
        // once, so any later Create call is written as a plain statement.
        if ( constructorPending)
        {
            constructorPending = false;
            /*
            * Check if it is an assignment within a constructor call, 
            * example: Create(A,B,C)
            * If it is, there is no need to assign; only the create 
            * must be replaced with base() in the constructor body.
            */
            SymbolEntry current = unitConverter.TypeContext.currentScope;
            // Only a constructor already marked by MarkConstructorPending (HasInitializer) takes
            // this path; in any other scope the call is written as an ordinary statement.
            if ( current != null && current.sub != null && current.sub.Kind == ParseSession.JHdrTyp.Constructor && current.sub.HasInitializer ) // is constructor call
            {
                // Matching ignores case, but the arguments are cut from the original text after
                // the six characters of Create: Create(A, B) gives base(A, B), and a bare create
                // gives base().
                string lowered = text.ToLower();
                if (lowered.Equals("create") || lowered.StartsWith("create("))
                {
                    string baseCall = null;
                    if (lowered.Equals("create"))
                    {
                        baseCall = "base()";
                    }
                    else
                    {
                        baseCall = text.Substring("Create".Length);
                        baseCall = "base" + baseCall;
                    }
                    current.sub.Initializer = baseCall;
                    // Returning here writes nothing; the call survives only as the constructor's
                    // Initializer.
                    return;
                }
                else if (lowered.StartsWith("this(") || lowered.StartsWith("base("))
                {
                    // An explicit this(...) or base(...) call is kept verbatim as the initializer.
                    current.sub.Initializer = text;
                    return;
                }

            }
        }
        // Any other expression becomes one indented statement line ending in a semicolon.
        code += node.GetText();
        code += ";";
        unitConverter.AppendLine(code);
        constructorPending = false;
	}

	public void DiscardExpression()
	{

		unitConverter.Converter.AppendEmptyNode();
	}

	public void SwapTopTwoExpressions()
	{
		// RemoveNodeAt(2) returns the top two nodes as a chain, older first. The newer node is
		// detached and pushed back alone with the older one hung from its Link, so a single node
		// now stands where two did.
		TokenNode first = unitConverter.Converter.RemoveNodeAt(2);
	    TokenNode second = first.GetNext();
		second.Previous = null;
		second.Next = null;
		second.Link = first;
		first.Next = null;
		unitConverter.Converter.AppendNode( second );
	}

	public void AssignVariableValue(TypeDetails variable)
	{
		// The expression is recorded as the symbol's prefix text instead of being emitted; if the
		// name resolves in no enclosing scope, the expression is dropped.
		TokenNode value = unitConverter.Converter.RemoveNodeAt(1);
		SymbolEntry symbol = unitConverter.TypeContext.FindInEnclosingScopes(variable.Name);
		if (symbol != null)
		{
			symbol.prefix = value.GetText();
		}
	}

	public void DiscardExpressions(int count)
	{
		unitConverter.Converter.RemoveNodeAt(count);
	}

	public void EmitIf()
	{
		
		constructorPending = false;
		bool isElseIf = false;
		PendingValue top;

		// 12 means "else".
		if((unitConverter.ScopeStack != null) && unitConverter.ScopeStack.Count > 0)
		{
			// A pending else marker (Order 12) left by EmitElse means this if directly follows
			// else. The marker is consumed and replaced by an Order 11 entry, producing else if
			// and reusing the brace that EmitElse did not reopen.
			top = (PendingValue) unitConverter.ScopeStack.Peek();
			if (top.Order == 12)
			{
				unitConverter.ScopeStack.Pop();
				isElseIf = true;
			}
		}
			
		PendingValue scope = new PendingValue(); 

		if (isElseIf)
		{
			scope.Order = 11; // 11 means "else if", special processing, without {}
		}
		else
		{
			scope.Order = 1; // 1 means "if", for if 
		}

		unitConverter.ScopeStack.Push( scope );
		TokenNode condition = unitConverter.Converter.RemoveNodeAt(1);
		string code = unitConverter.Indent;
		if (isElseIf)
		{
			code += "else if";
		}
		else
		{
			code += "if";
		}
		// Example: condition x > 0 gives the indent, if (x > 0), a line break, then the indent and
		// an opening brace; the body indent is raised afterwards.
		code = code + " (" + condition.GetText() + ")\r\n" + unitConverter.Indent + "{\r\n";
		// The pending comment is written before the if line so that it sits above it in the
		// output.
		string pending = unitConverter.TakeComment();
	
		if (pending != null)
		{
			pending = pending.Replace("U_K_N_O_W_N ", unitConverter.Indent);
			unitConverter.Append(pending);
		}

		unitConverter.Append(code);
		unitConverter.IncreaseIndent();
	}

	public void EmitElse()
	{
		constructorPending = false;
		// The indent is lowered first so that the closing brace of the then-part lines up with its
		// if.
		unitConverter.DecreaseIndent();
		string code = unitConverter.Indent;
		code += "}\r\n";
		int next = unitConverter.Parser.GetDepth();
		// When the parser's depth is TableValueIB, only the brace is closed and an Order 12 marker
		// pushed, with no else and no new indent; EmitIf then turns the following if into else if.
		// Trace for if A then X else if B then Y: the indent goes +1, -1, +1, and the outer
		// EmitEndIf's -1 balances it.
		if(next == Parser2.TableValueIB)
		{
			string pending = unitConverter.TakeComment();
			if (pending != null)
			{
				pending = pending.Replace("U_K_N_O_W_N ", unitConverter.Indent);
				unitConverter.Append(pending);
			}
			unitConverter.Append(code);		
			PendingValue scope = new PendingValue();
			scope.Order = 12; // 12 means "else"
			unitConverter.ScopeStack.Push(scope); 
			return;
		}

		// Otherwise the then-part is closed and an else block opened under the same if scope
		// entry, which EmitEndIf later pops and closes.
		code = code + unitConverter.Indent + "else\r\n" + unitConverter.Indent + "{\r\n";
		string text = unitConverter.TakeComment();
		if (text != null)
		{
			text = text.Replace("U_K_N_O_W_N ", unitConverter.Indent);
			unitConverter.Append(text);
		}
		unitConverter.Append(code);	
		unitConverter.IncreaseIndent();
	}

	public void EmitEndIf()
	{
		PendingValue scope = (PendingValue)unitConverter.ScopeStack.Pop();	
	   // An else-if entry closes nothing. Its brace and indent are closed by the EmitEndIf of the
	   // if it chained from, which pops the Order 1 entry beneath it and writes the single closing
	   // brace.
	   if (scope.Order == 11) // "else if"
	   {
		   return;
	   }
		unitConverter.DecreaseIndent();
		string code = unitConverter.Indent + "}\r\n";
		string pending = unitConverter.TakeComment();
		if (pending != null)
		{
			pending = pending.Replace("U_K_N_O_W_N ", unitConverter.Indent);
			unitConverter.Append(pending);
		}
		unitConverter.Append(code);	 
	}

	public void EmitDoStart()
	{
		constructorPending = false;
		PendingValue scope = new PendingValue();
		scope.Order = 4; // 4 Repeat Loop Start
		unitConverter.ScopeStack.Push( scope );
		// Unlike the other openers, this writes the pending comment after do { and before the
		// indent rises, so the comment lands inside the block at the loop's own indent.
		string code = unitConverter.Indent + "do\r\n" + unitConverter.Indent + "{\r\n";
		unitConverter.Append(code); 
		string pending = unitConverter.TakeComment();
	
		if (pending != null)
		{
			pending = pending.Replace("U_K_N_O_W_N ", unitConverter.Indent);
			unitConverter.Append(pending);
		}
		unitConverter.IncreaseIndent();

	}

	public void EmitDoWhileEnd()
	{

		unitConverter.ScopeStack.Pop();

		unitConverter.DecreaseIndent();

		string code = unitConverter.Indent;
		

		// Pascal repeat ... until C loops until C holds, so the condition is negated: until x > 5
		// gives } while (!(x > 5));.
		code += "} while (!(";
		TokenNode condition = unitConverter.Converter.RemoveNodeAt(1);
		code += condition.GetText();
		code += "));";
		unitConverter.AppendLine( code );	
	}

	public void EmitWhileStart()
	{

		PendingValue scope = new PendingValue();
		scope.Order = 3; //3 means While Loop
		unitConverter.ScopeStack.Push( scope ); 

		string code = unitConverter.Indent;

		// The condition is the top node; Order 3 is pushed so that EmitWhileEnd has an entry to
		// pop.
		TokenNode condition = unitConverter.Converter.RemoveNodeAt(1);
		code = code + "while (" + condition.GetText() + ")\r\n" + unitConverter.Indent + "{\r\n";
		string pending = unitConverter.TakeComment();
	
		if (pending != null)
		{
			pending = pending.Replace("U_K_N_O_W_N ", unitConverter.Indent);
			unitConverter.Append(pending);
		}

		unitConverter.Append(code);	
		unitConverter.IncreaseIndent();
	}

	public void EmitWhileEnd()
	{
		// Pops without checking the entry's Order, so it relies on the loop body having left the
		// scope stack as EmitWhileStart did.
		unitConverter.ScopeStack.Pop(); 
		unitConverter.DecreaseIndent();
		string code = unitConverter.Indent;
		code += "}";
		unitConverter.AppendLine( code );
	}

	public void DiscardExpressionUnless(bool keep)
	{
		// When keep is false, an empty node and an operand count of zero are pushed, so later
		// consumers of the stack find a placeholder; when keep is true, the stack is left as it
		// is.
		if (keep)
		{ 
			return;
		}
		unitConverter.Converter.AppendEmptyNode();
		unitConverter.Converter.PushOperandCount(0);
	}

	/// <summary>
	/// Tries name_0 up to name_299 and declares the first one that no enclosing scope knows: for i
	/// with i_0 already declared, i_1 is returned. If all 300 are taken, the loop ends on name_299
	/// and that name is declared.
	/// </summary>
	private SymbolEntry CreateUniqueVariable(string name)
	{
		string candidate = name;
		SymbolEntry symbol = null;
		int index;
		for(index = 0; index < 300; index++)
		{
			candidate = name + "_" + index;
			symbol = unitConverter.TypeContext.FindInEnclosingScopes(candidate);
			if (symbol == null) 
			{
				break;
			}
		}

		symbol = unitConverter.TypeContext.Declare(candidate);

		return symbol;
 
	}

	/// <summary>
	/// A for-in loop becomes a C# foreach over a fresh variable, whose value is copied into the
	/// Pascal loop variable at the top of the body so the body keeps using the original name.
	/// Example: for s in list gives foreach (T  s_0 in list), then a brace and s = s_0;.
	/// </summary>
	public void EmitForEach(TypeDetails variable)
	{
		PendingValue scope = new PendingValue();
		scope.Order = 2; // 2 means "for in"
		unitConverter.ScopeStack.Push (scope);
 
		SymbolEntry symbol = unitConverter.TypeContext.FindInEnclosingScopes(variable.Name);
		string code = unitConverter.Indent;
		string variableName = null;
		if (symbol == null)
		{
		    unitConverter.ReportNote("Undeclared identifier(5): '" + variable.Name + "'");
			variableName = variable.Name;
		}
		else
		{
			variableName = unitConverter.GetAccessName(symbol);
		}

		SymbolEntry loopVariable = CreateUniqueVariable(variable.Name);

		code += "foreach (";
		// An undeclared loop variable gets var, after a note has been reported for it.
		code += symbol != null ? DesignerValueFormatter.GetTypeExpression(symbol.dataType) : "var";

		code += "  ";

		code += unitConverter.GetAccessName(loopVariable);

		code += " in ";

		TokenNode collection;
		collection = unitConverter.Converter.RemoveNodeAt(1);
		code += collection.GetText();

		code += ")";
		code += "\r\n";
	
		code = code + unitConverter.Indent + "{\r\n";
		string pending = unitConverter.TakeComment();
		if (pending != null)
		{
			pending = pending.Replace("U_K_N_O_W_N ", unitConverter.Indent);
			unitConverter.Append(pending);
		}

		// The indent is raised before the copy line is built, so that line sits one level inside
		// the brace.
		unitConverter.IncreaseIndent();
		 
		code = code + unitConverter.Indent + variableName + " = " + unitConverter.GetAccessName(loopVariable) + ";\r\n";  

		unitConverter.Append(code);	

	}

	public void EmitFor(TypeDetails variable, TypeDetails direction)
	{
		PendingValue scope = new PendingValue();
		scope.Order = 2; // 2 means a for loop
		unitConverter.ScopeStack.Push (scope);
		SymbolEntry symbol = unitConverter.TypeContext.FindInEnclosingScopes(variable.Name);
		string code = unitConverter.Indent;
		string variableName = null;
		if (symbol == null)
		{
			unitConverter.ReportNote("Undeclared identifier(6): '" + variable.Name + "'");
			variableName = variable.Name;
		}
		else
		{
			variableName = unitConverter.GetAccessName(symbol);
		}
		code += "for (";

		// The start and limit are the top two nodes, start first; direction.IsResolved false marks
		// downto, which counts down.
		TokenNode bounds = unitConverter.Converter.RemoveNodeAt(2);
 
		// e.g.:  for i := 4 to 8 do begin 
		
		bool ascending = true;
		if (direction.IsResolved == false)
		{
			// for ... downto ...
			ascending = false;
		}
		
		code = code + variableName + " = " + bounds.GetText() + "; ";
		if (ascending == true)
		{
			string limit = bounds.GetNext().GetText();
			string comparison = " <= ";
			// A limit ending in " - 1" is turned into a strict comparison: for i := 0 to n - 1
			// gives for (i = 0; i < n; i ++ ) instead of i <= n - 1.
			if (limit.EndsWith(" - 1"))
			{
				comparison = " < ";
				limit = limit.Substring(0, limit.Length - 4);
			}
			code = code + variableName + comparison + limit;
			code += "; ";
			code = code + variableName + " ++ )";
		}
		else
		{
			// for (i = 5; i >= 0; i --)
			string limit = bounds.GetNext().GetText();
			string comparison = " >= ";
			// Mirror case for downto: a limit of k + 1 gives i > k.
			if (limit.EndsWith(" + 1"))
			{
				comparison = " > ";
				limit = limit.Substring(0, limit.Length - 4);
			}
			code = code + variableName + comparison + limit;
			code += "; ";
			code = code + variableName + "-- )";
		}
		
		code += "\r\n";
		code = code + unitConverter.Indent + "{\r\n";
 
		string pending = unitConverter.TakeComment();
		if (pending != null)
		{
			pending = pending.Replace("U_K_N_O_W_N ", unitConverter.Indent);
			unitConverter.Append(pending);
		}
		unitConverter.Append(code);	

		unitConverter.IncreaseIndent();
	}

	public void EmitForEnd()
	{
		// Closes both for and for-in blocks; each of them pushes an Order 2 entry.
		unitConverter.ScopeStack.Pop();
		unitConverter.DecreaseIndent();
		string code = unitConverter.Indent;
		code += "}";
		unitConverter.AppendLine(code);
	}

	public void EmitSwitchStart()
	{
		// Pushes the case scope (Order 5) and writes switch(selector) followed by an opening
		// brace, then raises the indent. The IsResolved flag on this entry is what the label and
		// break methods later read to choose between case lines and an if chain.
		PendingValue scope = new PendingValue();
		scope.Order = 5; // for case
		unitConverter.ScopeStack.Push (scope);

		TokenNode selector = unitConverter.Converter.RemoveNodeAt(1);
		selector.GetDescriptor();

		scope.IsResolved = false;
		string code = unitConverter.Indent;

		if (scope.IsResolved == false)
		{
			code = code + "switch(" + selector.GetText() + ")";
			code += "\r\n";
			code = code + unitConverter.Indent + "{\r\n";
			unitConverter.Append(code);   
			unitConverter.IncreaseIndent();
			return;
		}
		scope.Expression = selector;
		scope.IsDeferred = true;
	}

	public void EmitRangeCaseLabel()
	{
		// A range lo..hi arrives as two nodes; hi is hung from lo's Link and lo alone is pushed
		// back, so the range counts as one label in the operand count that EmitCaseLabels pops.
		TokenNode low = unitConverter.Converter.RemoveNodeAt(2);
		low.Link = low.GetNext();
		low.Next = null;
		unitConverter.Converter.AppendNode(low);
	}


	public void ClearExpressionStack()
	{
		unitConverter.Converter.PushOperandCount(0);
	}

	public void ReduceExpressionStack()
	{
		unitConverter.Converter.PushOperandCount(unitConverter.Converter.PopOperandCount());
	}

	private void EmitIfChainCase(PendingValue scope)
	{
		// Builds one if or else-if test from all labels of a branch. Single values become selector
		// == v and ranges (Link set) become a pair of inclusive bounds, all joined by ||. Example:
		// selector c with labels 1 and 3..5 gives if( c == 1 || (c >= 3 && c <= 5)).
		string selector = scope.Expression.GetText();
		int count = unitConverter.Converter.PopOperandCount();
		TokenNode label = unitConverter.Converter.RemoveNodeAt(count);
		string code = unitConverter.Indent;
		// IsDeferred marks the first branch; clearing it makes every later branch an else if.
		if (scope.IsDeferred)
		{
			code += "if( ";
			scope.IsDeferred = false;
		}
		else
		{
			code += "else if("; 
		}

		while(label != null)
		{
			if (label.Link != null)
			{		 
				code += "(" + selector + " >= " + label.GetText();
				code += " && " + selector + " <= " + label.Link.GetText();
				code += ")";
			}
			else
			{
				code += selector + " == " + label.GetText(); 
			}
			label = label.GetNext();
			if (label != null)
			{
				code += " || ";
			}
		}
	 
		code += ")\r\n";
		code = code + unitConverter.Indent + "{\r\n";
		unitConverter.Append(code);  
		unitConverter.IncreaseIndent();
	}

	public void EmitCaseLabels()
	{
		// The case statement's entry is on top only at the start of a branch. Each branch pushes
		// an Order 6 entry that EmitCaseBreak pops, so the next branch again finds Order 5 on top.
		PendingValue scope =(PendingValue) unitConverter.ScopeStack.Peek();

		bool useIfChain = false;

		if (scope.Order == 5)
		{
			useIfChain = scope.IsResolved;
			PendingValue caseScope;
			caseScope = new PendingValue();
			caseScope.Order = 6; 
			unitConverter.ScopeStack.Push(caseScope);
		}

		if (useIfChain)
		{
			EmitIfChainCase(scope);
			return;
		}

		// The popped operand count says how many label nodes the branch has; that many nodes are
		// taken as one chain.
		int count = unitConverter.Converter.PopOperandCount();
		TokenNode label = unitConverter.Converter.RemoveNodeAt(count);
		bool hasRange = false;
		string casePrefix = unitConverter.Indent + "case ";
		string labels = "";
		string rangeNote = unitConverter.Indent + "// Modify the A .. B: ";
		string labelText = null;

		while(label != null)
		{
			if (label.Link != null)
			{
				hasRange = true;
			}
			// A one-character literal becomes a C# char literal: double quotes are turned into
			// single quotes and missing quotes are added, so A becomes 'A'.
			if (label.IsSingleCharLiteral())
			{
				labelText = label.GetUnquotedText();
				labelText = labelText.Replace("\"", "'"); 
				if (labelText.StartsWith("'") == false)
					labelText = "'" + labelText + "'";
			}
			else
				labelText = label.GetText();
			// A range contributes a case for its low bound only, and the comment line written
			// before the labels lists the full ranges for hand editing. Labels 1 and 3..5 give
			// case 1:, case 3: and a note listing 1, 3 .. 5.
			labels = labels + casePrefix + labelText + ":\r\n";
			rangeNote += labelText; 
			if (label.Link != null)
			{
				rangeNote = rangeNote + " .. " + label.Link.GetText();
			}
			label = label.GetNext();
			if (label != null)
			{
				rangeNote += ", ";
			}
		}
		if (hasRange == true)
			unitConverter.AppendLine(rangeNote);
		unitConverter.Append(labels); 
		unitConverter.IncreaseIndent();
	}

	public void EmitDefaultCase()
	{
		// Handles the else part of a case: inside an if chain it opens an else block, otherwise it
		// writes a default: label. Either way an Order 6 entry is pushed so that EmitCaseBreak
		// closes it like any other branch.
		PendingValue scope = (PendingValue)unitConverter.ScopeStack.Peek();
		
		PendingValue caseScope;
		caseScope = new PendingValue();
		caseScope.Order = 6;
		unitConverter.ScopeStack.Push(caseScope);

		string code = unitConverter.Indent;
		if (scope.Order == 5)
		{
		    
			if (scope.IsResolved == true)
			{
				code += "else \r\n";
				code = code + unitConverter.Indent + "{\r\n";
				unitConverter.Append(code);  
				unitConverter.IncreaseIndent();
				return;
			}
		}
		code += "default:\r\n";
		unitConverter.Append(code);  
		unitConverter.IncreaseIndent();


	}

	public void EmitCaseBreak()
	{
		// Ends a branch. In switch form, break; is written at the branch's indent before the
		// indent is lowered; in if-chain form, the indent is lowered first and a closing brace
		// written.
		PendingValue top = (PendingValue)unitConverter.ScopeStack.Peek();
		if (top.Order == 6)
		{
			unitConverter.ScopeStack.Pop();
		}

		PendingValue scope = (PendingValue)unitConverter.ScopeStack.Peek();
		string code = null;

		if (scope.IsResolved)
		{
			unitConverter.DecreaseIndent();
			code = unitConverter.Indent;
			code += "}\r\n";
			unitConverter.Append(code);
			return;
		}

		code = unitConverter.Indent;
		code += "break;\r\n";
		unitConverter.Append(code);

		unitConverter.DecreaseIndent();
	}

	public void EmitSwitchEnd(bool flag)
	{
		// Pops entries until it reaches the case statement's Order 5 entry, discarding any branch
		// entries still above it. The switch's closing brace is written only in switch form, at
		// the indent EmitSwitchStart raised from.
		PendingValue scope = (PendingValue)unitConverter.ScopeStack.Pop();
		while (scope.Order != 5)
		{
			scope = (PendingValue)unitConverter.ScopeStack.Pop();
		}

		if (scope != null && scope.IsResolved)
			return;

		unitConverter.DecreaseIndent();

		string code = unitConverter.Indent + "}";
		unitConverter.AppendLine(code );

	}
	
	public void EmitTryStart() {
		// Order 7 marks the try; EmitTryEnd pops it after the handler entry above it.
		PendingValue scope = new PendingValue();
		scope.Order = 7; //try
		unitConverter.ScopeStack.Push(scope);

		unitConverter.AppendLine(unitConverter.Indent + "try {");
		unitConverter.IncreaseIndent();
	}

	public void EmitCatchStart()
	{
		// Closes the try block and pushes Order 8. Unless the parser's depth is TableValueXB, it
		// also opens a generic catch block at a raised indent, and EmitTryEnd later closes that
		// brace.
		PendingValue scope = new PendingValue();
		scope.Order = 8; //try stat2
		unitConverter.ScopeStack.Push(scope);
		unitConverter.DecreaseIndent();
		unitConverter.AppendLine(unitConverter.Indent + "}");
		int next = unitConverter.Parser.GetDepth();
		if (next == Parser2.TableValueXB)
		{
			return;
		}
		unitConverter.AppendLine(unitConverter.Indent + "catch {");
		unitConverter.IncreaseIndent();
	}


	public void EmitTypedCatch(TypeDetails exceptionType)
	{
		// Replaces the entry on top (the Order 8 entry or a previous handler's) with an Order 9
		// entry, so only one handler entry sits above the try. The variable name comes from
		// catchCounter: the second typed handler writes catch(T ex2) {, with T the looked-up
		// type's name.
		unitConverter.ScopeStack.Pop();
		PendingValue scope = new PendingValue();
		scope.Order = 9; 
		unitConverter.ScopeStack.Push(scope);

		TypeRef type = session.builder.LookupType(exceptionType.Name);
		catchCounter ++;
		string code = unitConverter.Indent + "catch(" + type.Name + " ex" + catchCounter + ") {";
		currentExceptionName = "ex" + catchCounter;
		// Pushing the name lets a bare raise in this handler rethrow it; EmitCatchEnd pops it
		// again.
		exceptionNames.Push(currentExceptionName);
		unitConverter.AppendLine(code);
		unitConverter.IncreaseIndent();
	}

	public void EmitCatchEnd()
	{
		// Closes a handler block. Popping restores the enclosing handler's name, so a raise after
		// a nested try still rethrows the outer exception; with no handler left, the name becomes
		// null.
		unitConverter.DecreaseIndent();
		string code = unitConverter.Indent + "}";
		unitConverter.AppendLine(code); 
		if (exceptionNames != null && exceptionNames.Count > 0)
		{
			// Drops the name of the handler just closed and restores the enclosing handler's.
			exceptionNames.Pop();
			currentExceptionName = exceptionNames.Count > 0 ? (string)exceptionNames.Peek() : null;
		}
		else
		{
			currentExceptionName = null;
		}
	}

	public void EmitNamedCatch(TypeDetails variable, TypeDetails exceptionType)
	{
		// Works like EmitTypedCatch, but keeps the Pascal variable, resolved to its qualified name
		// when it is declared in an enclosing scope: on E: EFoo do gives catch(T E) {.
		unitConverter.ScopeStack.Pop();
		PendingValue scope = new PendingValue();
		scope.Order = 9; 
		unitConverter.ScopeStack.Push(scope);

		SymbolEntry symbol = unitConverter.TypeContext.FindInEnclosingScopes(variable.Name); 
		string variableName = variable.Name;
		if (symbol != null)
		{
			variableName = symbol.qualifiedName;
		}
		
		TypeRef type = session.builder.LookupType(exceptionType.Name);
		string code = unitConverter.Indent + "catch(" + type.Name + " " + variableName + ") {";
		currentExceptionName = variableName;
		exceptionNames.Push(currentExceptionName);
		unitConverter.AppendLine(code);
		unitConverter.IncreaseIndent();
	}

	public void EmitCatchAll()
	{
		// Order 10 replaces the entry on top, as in the typed handlers.
		unitConverter.ScopeStack.Pop();
		PendingValue scope = new PendingValue();
		scope.Order = 10; 
		unitConverter.ScopeStack.Push(scope);
		string code = unitConverter.Indent + "catch {";

		unitConverter.AppendLine( code);
		// The catch-all has no variable; EmitCatchEnd at the end of the else part pops this entry.
		exceptionNames.Push(null);
		currentExceptionName = null;
		unitConverter.IncreaseIndent();
	}

	public void EmitTryEnd()
	{
		// Pops the handler entry and, for any handler order (8, 9 or 10), also the try entry
		// beneath it. Only Order 8, the generic catch from EmitCatchStart, has a brace closed
		// here; Orders 9 and 10 write nothing in this method.
		PendingValue scope = (PendingValue)unitConverter.ScopeStack.Pop();
		if (scope.Order == 8 || scope.Order == 10 || scope.Order == 9)
		{
			unitConverter.ScopeStack.Pop(); 
		}

		if (scope.Order == 8)
		{
			unitConverter.DecreaseIndent();
			unitConverter.AppendLine(unitConverter.Indent + "}");
		}
	}

	public void EmitEndBlock()
	{
		// Lowers the indent before writing the brace so that it lines up with the line that opened
		// the block, and pops that block's scope entry.
		unitConverter.DecreaseIndent();
		unitConverter.ScopeStack.Pop();
		unitConverter.AppendLine(unitConverter.Indent + "}");
	}

	public void EmitFinallyStart()
	{
		// Closes the open try or handler block and opens finally on the same line; no scope entry
		// is pushed.
		unitConverter.DecreaseIndent();
		unitConverter.AppendLine(unitConverter.Indent + "} finally {");
		unitConverter.IncreaseIndent();
	}

	public void EmitThrow(bool hasExpression)
	{
		if (hasExpression)
		{
            // raise EAppException.Create('Error text')
            // in C#: throw new EAppException("Error text");
			TokenNode expression = unitConverter.Converter.RemoveNodeAt(1);

			string code = unitConverter.Indent + "throw " + expression.GetText();

			code += ";";

			unitConverter.AppendLine(code);
			return;
		}

        // A bare raise rethrows the innermost named handler's variable, as in throw ex1;. Outside
        // any handler, or inside a catch-all where the name is null, it emits throw new
        // Exception(); instead.
        string rethrow = unitConverter.Indent + "throw ";
        if (currentExceptionName != null)
        {
            rethrow += currentExceptionName;
            rethrow += ";";
        }
        else
        {
            rethrow += "new Exception();";
        }
        unitConverter.AppendLine(rethrow);
	}

	public void EmitGotoUnsupported(string label)
	{
		// The goto is still emitted as a C# goto followed by a marker comment, alongside a
		// warning.
		unitConverter.ReportWarning("Unsupported statement: 'Goto'");

		string code = unitConverter.Indent + "goto " + label + "; //@ Unsupport goto ";

		unitConverter.AppendLine(code); 
	}

	public void EmitFieldAssignment(TypeDetails target, TypeDetails value)
	{	// target is the name of the object, value is the name of the value.
		string code = target.Name + " = " + value.Name + ";";		 
		unitConverter.AppendLine(unitConverter.Indent + code);
	}
	
	public void MarkConstructorPending() 
	{
		// Setting HasInitializer on a constructor scope lets the next EmitExpressionStatement
		// recognise a Create call; the pending flag itself is set in any scope.
		SymbolEntry current = unitConverter.TypeContext.currentScope;

		// Make sure the class constructor is not empty.
		if (current != null && current.sub != null && current.sub.Kind == ParseSession.JHdrTyp.Constructor)
		{
			current.sub.HasInitializer = true;
		}

		constructorPending = true;
	}

	public void EmitBaseCall(bool flag)
	{
		// An inherited call reuses the current subroutine's own parameter names as its arguments:
		// in Foo(a, b) it gives base.Foo(a, b);. A read-only scope stores base(a, b) as the
		// initializer instead, and in a Function the call is emitted commented out.
		constructorPending = false;

		SymbolEntry current  = unitConverter.TypeContext.currentScope;

		if (current != null)
		{
			// print the paramList of current subroutine.
			string arguments = "(";
			if (current.arguments.Count > 0)
			{
				SymbolEntry argument = null;
				for (int i = 0; i < current.arguments.Count; i++)
				{
					argument = (SymbolEntry)current.arguments[i];
					arguments += argument.qualifiedName;
					if (i != current.arguments.Count - 1)
					{
						arguments += ", ";
					}
				} 
			}

			arguments += ")";

			if (current.isReadOnly) 
			{
				current.sub.HasInitializer = true;
				current.sub.Initializer = "base" + arguments;
				return;
			}

			if (current.sub != null && current.sub.Kind == ParseSession.JHdrTyp.Function)
			{
		string commented = unitConverter.Indent + "// base." + current.qualifiedName + arguments +";";
				unitConverter.AppendLine(commented); 
				return;
			}
		string code = unitConverter.Indent + "base." + current.qualifiedName + arguments +";"; 
			unitConverter.AppendLine(code);
		}
		
		
	}
	
	public void EmitArrayInitializer()  
	{
		// With one element, the node is wrapped directly; if it carries a Link (a range pair),
		// both bounds become items and are also passed separately to AppendNamedNode. With more
		// elements, the type comes from the last node, and CombineNodesIntoName merges all count
		// nodes into one before it is wrapped as new T[] {...}.
		int count = unitConverter.Converter.PopOperandCount();
		TypeRef type = null;
		string typeName = null;
		TokenNode node = null;
		
		if (count == 1) 
		{
			node = unitConverter.Converter.RemoveNodeAt(1);
			type = node.GetDescriptor();

			string items = node.GetText();
			typeName = DesignerValueFormatter.GetTypeExpression(type);
			if (node.Link != null)
			{
				items = items + " , " + node.Link.GetText();				 
				unitConverter.Converter.AppendNamedNode("new " + typeName + "[] {" + items + "}", node.GetText(), node.Link.GetText()); 
				return;
			}			
			unitConverter.Converter.AppendName("new " + typeName + "[] {" + items + "}");
		}
	    else
	    {
			node = unitConverter.Converter.LastNode;
	   
			type = node.GetDescriptor();
			typeName = DesignerValueFormatter.GetTypeExpression(type);

			unitConverter.Converter.CombineNodesIntoName(count); 
			node = unitConverter.Converter.RemoveNodeAt(1); 
			unitConverter.Converter.AppendName("new " + typeName + "[] {" + node.GetText() + "}");
		}
	}

	public void EmitNestedBlock()
	{
		// Merges the last count nodes into one and pushes it back wrapped in braces. EmitBlockWrap
		// does the same, and EmitCompoundBlock also puts a line break and the indent before the
		// brace.
		int count = unitConverter.Converter.PopOperandCount();
		unitConverter.Converter.CombineNodesIntoName(count);
		TokenNode node = unitConverter.Converter.RemoveNodeAt(1);
		unitConverter.Converter.AppendName("{" + node.GetText() + "}");
	}

	public void EmitEmptyBlock()
	{
		unitConverter.Converter.AppendName("{}");
	}

	public void EmitBlockWrap()
	{
		int count = unitConverter.Converter.PopOperandCount();
		unitConverter.Converter.CombineNodesIntoName(count);
		TokenNode node = unitConverter.Converter.RemoveNodeAt(1);
		unitConverter.Converter.AppendName("{" + node.GetText() + "}");
	}

	public void EmitCompoundBlock()
	{	
		int count = unitConverter.Converter.PopOperandCount();
		unitConverter.Converter.CombineNodesIntoName(count);
		TokenNode node = unitConverter.Converter.RemoveNodeAt(1);
		unitConverter.Converter.AppendName("\r\n" + unitConverter.Indent + "{" + node.GetText() + "} ");
	}

	public void EmitLabel(TypeDetails label)
	{
		// Labels are written at column zero, without the indent.
		unitConverter.AppendLine(label.Name + ":");
	}

	public void DiscardTopExpression()
	{
		unitConverter.Converter.AppendEmptyNode();
	}

	public void Diagnostics()
	{
		// Takes and discards the pending comment so that it is not written before a later
		// statement; FlushPendingStatement does the same.
		unitConverter.TakeComment();
	}

	public void FlushPendingStatement()
	{
		unitConverter.TakeComment();

	}
	
	public TypeDetails BuildAssignmentExpression(TypeDetails target)
	{
		// Builds target = value text from the top node and returns it instead of pushing it.
		TypeDetails result = new TypeDetails();
		result.Name = target.Name + " = ";
		TokenNode value = unitConverter.Converter.RemoveNodeAt(1);
		result.Name += value.GetText();
		return result;
	}
	
	public TypeDetails JoinExpressions(TypeDetails first, TypeDetails second)
	{
		TypeDetails result = new TypeDetails();
		result.Name = first.Name + ", ";
		result.Name += second.Name;
		return result;
	}

	public TypeDetails AppendArgument(TypeDetails previous)
	{
		// Accumulates a comma-separated list: with previous null it starts from the top node's
		// text; otherwise a, b plus c gives a, b, c.
		TypeDetails result = new TypeDetails();
		TokenNode argument = unitConverter.Converter.RemoveNodeAt(1);
		if (previous != null)
		{
			result.Name = previous.Name + ", " + argument.GetText();
		}
		else
		{
			result.Name = argument.GetText();
		}
		return result;
	}

	public TypeDetails WrapParenthesized(TypeDetails expression)
	{
		// ( expressions )
		TypeDetails result = new TypeDetails();
		result.Name = "(" + expression.Name + ")";
		return result;
	}

	public TypeDetails ConcatExpressions(TypeDetails first, TypeDetails second)
	{
		// Concatenates with no separator; a null second part or a null name leaves the first part
		// unchanged.
		TypeDetails result = new TypeDetails();
		result.Name = first.Name;
		if (second != null)
		{
			if (second.Name != null)
		  		result.Name += second.Name;
		}
		return result;
	}
	
	public TypeDetails BuildLabelExpression(TypeDetails label)
	{
		TypeDetails result = new TypeDetails();
		result.Name = label.Name + ":";
		return result;
	}

	public void EmitAttribute(TypeDetails attributeName, TypeDetails arguments, TypeDetails extra)
	{
		string pending = unitConverter.TakeComment();
		  
		// Builds [Name args extra], skipping absent parts, and prefixes the indent placeholder so
		// the attribute can be indented where it is finally written, with the pending comment
		// placed in front. Inside a subroutine scope it goes out through AppendComment, otherwise
		// through AppendDataSource; with no current scope it is dropped.
		string code = "[" + attributeName.Name;
		if (arguments != null)
		{
			if (arguments.Name != null)
		    	code = code + " " + arguments.Name;
		}

		if (extra != null)
		{
			if(extra.Name != null)
				code = code + " " + extra.Name;
		}
		code += "]";

		code = "U_K_N_O_W_N " + code + "\r\n";
		if (pending != null)
			code = pending + code;

		SymbolEntry current = unitConverter.TypeContext.currentScope;
		if (current != null)
		{
			if(current.sub != null)
			{
				unitConverter.AppendComment(code);
			}
			else
			{
				unitConverter.AppendDataSource(code);
			}
		} 

	}
	
	public void EmitRawText(TypeDetails text)  
	{
		unitConverter.Converter.AppendName(text.Name);
	}
	
	public void EmitBinaryOperator(TypeDetails operatorText) 
	{
		// The top two nodes come as a chain with the left operand first: a and b with + give a +
		// b, which is pushed back as one name node. EmitDivision does the same with a fixed /.
		TokenNode left = unitConverter.Converter.RemoveNodeAt(2);
		string code = left.GetText()+ " " + operatorText.Name + " ";
		code += left.GetNext().GetText();
		unitConverter.Converter.AppendName(code);
	}

	public void EmitDivision()  
	{
		TokenNode left = unitConverter.Converter.RemoveNodeAt(2);
		string code = left.GetText() + " / ";
		code += left.GetNext().GetText();
		unitConverter.Converter.AppendName(code);
	}
	
	public void EmitUnsupportedInline()  //  INLINE IS NOT SUPPORTED BY C#.
	{
		// Inline code cannot be carried over, so its text is kept inside a comment line and a note
		// is reported.
		unitConverter.ReportNote("Unsupported 'inline'");
		TokenNode node = unitConverter.Converter.RemoveNodeAt(1);
		string code = unitConverter.Indent + "// inline(";
		code = code + node.GetText() + ")";
		unitConverter.AppendLine(code);
	}
	 
}
