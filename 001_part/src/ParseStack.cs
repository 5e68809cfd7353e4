/*
 * Holds a doubly linked run of TokenNode operands addressed from the tail, where level 1 is the
 * last node. Two stacks of group sizes sit alongside. Operand counts say how many trailing nodes
 * form a group, and pending counts say how many groups belong to one construct. Append methods add
 * nodes at the tail, and the Format and Take methods pop counts, remove the matching trailing
 * nodes and render them as text. Both stacks store each pushed value plus one and pop 0 when
 * empty, so callers push count - 1 to store count.
 */
using System;
using System.Collections;

public class ParseStack
{ 
  private TokenNode start = null;

  public TokenNode LastNode = null;

  private System.Collections.Stack paramCount = new System.Collections.Stack();

  private System.Collections.Stack paramIncrCount = new System.Collections.Stack();

  // params
  public void PushOperandCount(int count)
  {
    this.paramCount.Push(count + 1);
  }

  public int PopOperandCount()
  {
    if(0 == this.paramCount.Count)
    {
      return 0;
    }

    return (int)this.paramCount.Pop();
  }

  public bool HasPendingNodes()
  {
    if(this.paramIncrCount.Count > 0) //if empty ==> No
    {
      return true;
    }
    else
    {
      return false;
    }

  }

  public int PeekOperandCount()
  {
    if(0 == this.paramCount.Count)
    {
      return 0;
    }

    return (int)this.paramCount.Peek();
  }

  public void PushPendingCount(int count)
  {
    this.paramIncrCount.Push(count + 1);
  }

  public int PopPendingCount()
  {
    if(0 == this.paramIncrCount.Count)
    {
      return 0;
    }

    return (int)this.paramIncrCount.Pop();
  }

  /// <summary>
  /// Reads the kinds of the last n nodes in order, where n is the top operand count. Nothing is
  /// popped or removed, and an n of 0 gives an empty list.
  /// </summary>
  public ArrayList ReadParameterTypes()
  {

    int paramCount = this.PeekOperandCount();
    TokenNode dummy = this.GetNodeAt(paramCount);
    ArrayList paramList = new ArrayList();

    for(int i=0; i < paramCount; i++ )
    {
      paramList.Add(dummy.GetDataKind());
      dummy = dummy.GetNext();
    }

    return paramList;
  }

  /// <summary>
  /// With noSig, renders the top group in square brackets. Otherwise it removes the top group and
  /// prefixes each node with ref or out according to the matching argument entry; nodes beyond the
  /// argument list are appended plain. For nodes a, b and c and two arguments where only the first
  /// IsGetter, the result is (ref a, b, c).
  /// </summary>
  public string FormatSignature(SymbolEntry mappedSig, bool noSig)
  {
    if(noSig)
    {
      return this.FormatSingleArgument(true);
    }
    else
    {

      int count = this.PopOperandCount();  // pop number of params
      TokenNode dummy = this.RemoveNodeAt(count);

      if(null == dummy)
      {
        return null;
      }

      TokenNode last = dummy;
      SymbolEntry signature = mappedSig;

      // FindMatchingNode chooses the signature only when further entries follow mappedSig and the
      // group has nodes.
      if(signature.NextSibling != null && count > 0)
      {
        signature = DesignerValueFormatter.FindMatchingNode(last, count, mappedSig);
      }

      string strParamFinal = "";
        
      try 
      {

        foreach( SymbolEntry fp in signature.arguments )
        {

          if(null == dummy)
          {
            break;
          }

          if(fp.IsGetter())
          {
            strParamFinal = strParamFinal + "ref " + dummy.GetText();
          }
          else if(fp.IsSetter())
          {
            strParamFinal = strParamFinal + "out " + dummy.GetText();
          }
          else
          {
            strParamFinal += dummy.GetText();
          }

          if(dummy.Next != null)
          {
            strParamFinal += ", ";
          }
         
          dummy = dummy.GetNext();

        }
      }
      catch
      {

        // On any failure the whole list is rebuilt without modifiers. dummy then ends as null, so
        // the trailing loop adds nothing.
        strParamFinal = "";
        dummy = last;
        while(dummy != null)
        {
          strParamFinal += dummy.GetText();

          if(dummy.Next != null)
          {
            strParamFinal += ", ";
          }
          dummy = dummy.GetNext();
        }
      }


      while(dummy != null) 
      {
        
        strParamFinal += dummy.GetText();

        if(dummy.Next != null)
        {
          strParamFinal += ", ";
        }
        dummy = dummy.GetNext();
      }

      return "(" + strParamFinal + ")";
    }
  }

  /// <summary>
  /// Pops a group size, joins that many nodes into one and removes it; a size of 0 gives null.
  /// </summary>
  public TokenNode TakeCombinedNode()
  {
    int count = this.PopOperandCount();
    if(count == 0)
    {
      return null;
    }
    this.CombineNodesIntoName(count);
    return this.RemoveNodeAt(1);
  }

  /// <summary>
  /// Joins the top group with commas and wraps it, so nodes x and y give [x, y] or (x, y). Returns
  /// null when the count is 0.
  /// </summary>
  public string FormatSingleArgument(bool squareBrackets)
  {
    int count = this.PopOperandCount();
    if(count == 0)
    {
      return null;
    }
    this.CombineNodesIntoName(count);
    TokenNode first = null;
    string strParamFinal = "";
     
    first = this.RemoveNodeAt(1);
    if(!squareBrackets)
    {
      strParamFinal = strParamFinal + "(" + first.GetText() + ")";
    }
    else
    {
      strParamFinal = strParamFinal + "[" + first.GetText() + "]";
    }

    return strParamFinal;

  }


  /// <summary>
  /// Renders each node of the top group, converted with TypeKind.I, followed by + 1, for example [i
  /// + 1, j + 1] when the conversions yield i and j. Each node is detached after use, and a count
  /// of 0 gives [].
  /// </summary>
  public string FormatArrayBounds()
  {
    int count = this.PopOperandCount();
    string strParamFinal = "";
     
    TokenNode dummy = this.RemoveNodeAt(count);
    TokenNode lastA = null;

    strParamFinal += "[";
    for( int i=0; i<count; i++)
    {
      lastA = dummy.Next;
      
      strParamFinal = strParamFinal +  DesignerValueFormatter.FormatConvertedValue(dummy, TypeKind.I) + " + 1";
      if(i != count-1)
      {
        strParamFinal += ", ";
      }
      dummy.Detach();
      dummy = lastA;
    }
    strParamFinal += "]";

    return strParamFinal;
  }

  /// <summary>
  /// Peeks the pending count n, sums the top n operand counts, and returns the node that many
  /// places from the tail, which is the first node of those groups. For n of 2 with tops 3 and 2,
  /// it returns the fifth node from the tail. The stack ends unchanged: holder restores the
  /// original order, and the -1 cancels the +1 that PushOperandCount adds.
  /// </summary>
  public TokenNode TakeOperandNodes()
  {

    int count = (int)this.paramIncrCount.Peek();
    int incr = 0;
    int evenCount = 0;
    TokenNode even = null;

    System.Collections.Stack holder = new System.Collections.Stack();

    while(count > 0)
    {
      count--;
      incr = this.PopOperandCount();
      evenCount = evenCount + incr;
      holder.Push(incr);
    }

    while(holder.Count != 0)
    {
      
      this.PushOperandCount((int)holder.Pop() -1);
    }

    even = this.GetNodeAt(evenCount);
    return even;

  }


  /// <summary>
  /// Pops a pending count and renders that many groups as parenthesized lists, using () for an
  /// empty group. The group popped first ends up last, so groups a then b, with b on top, give
  /// (a)(b).
  /// </summary>
  public string FormatNestedCalls()
  {
    int count = this.PopPendingCount();
    int incr = 0;
    TokenNode first = null;
    string strParamFinal = null;

    System.Collections.Stack oldies = new System.Collections.Stack();

    while(count > 0)
    {
      strParamFinal = "";
      count--;
      incr = this.PopOperandCount();
      if( incr > 0)
      {
        this.CombineNodesIntoName(incr);
        first = this.RemoveNodeAt(1);
        strParamFinal = strParamFinal + "(" + first.GetText() + ")";
      }
      else
      {
        strParamFinal += "()";
      }
      oldies.Push(strParamFinal);

    }

    strParamFinal = "";
    while(oldies.Count > 0)
    {
      strParamFinal =  strParamFinal + oldies.Pop();
    }

    return strParamFinal;
  }

  /// <summary>
  /// Each new name node gets a fresh TypeRef.
  /// </summary>
  public void AppendName(string name)
  {
    if(null == this.LastNode)
    {
      this.LastNode = new TokenNode(name, new TypeRef());
      return;
    }
    this.LastNode.Next = new TokenNode(name, new TypeRef());
    this.LastNode.Next.Previous = this.LastNode;
    this.LastNode = this.LastNode.Next;
  }

  public void AppendNamedNode(string name, string qualifier, string alias)
  {
    this.AppendName(name);
    this.LastNode.Qualifier = qualifier;
    this.LastNode.Alias = alias;
  }

  /// <summary>
  /// Links the given node itself at the tail and makes it LastNode, leaving its own Next as it was.
  /// </summary>
  public void AppendNode(TokenNode el)
  {

    if(null == this.LastNode)  // first time
    {
      this.LastNode = el;
      return;
    }
    this.LastNode.Next = el;
    el.Previous = this.LastNode;
    this.LastNode = this.LastNode.Next;
  }

  /// <summary>
  /// Links a whole chain at the tail, makes its last node LastNode, and records the chain as one
  /// group of count nodes.
  /// </summary>
  public void AppendChainWithCount(TokenNode list, int count)
  {

    TokenNode next = list;
    while(list.Next != null)
    {
      list = list.Next;  
    }

    if(null == this.LastNode)  
    {
      this.LastNode = next;
    }
    else
    {
      this.LastNode.Next = next;
      next.Previous = this.LastNode;
    }
    this.LastNode = list;

    this.PushOperandCount(count - 1);

  }

  public void AppendNumericLiteral(string text, double value, TypeRef type)
  {
    if(null == this.LastNode)
    {
      this.LastNode = new TokenNode(text, type);
    }
    else
    {
      this.LastNode.Next = new TokenNode(text, type);
      this.LastNode.Next.Previous = this.LastNode;
      this.LastNode = this.LastNode.Next;
    }
    this.LastNode.IsNumeric = true;
    this.LastNode.NumericValue = value;
  }

  /// <summary>
  /// A symbol without a data type gets the untyped type written back into it before its node is
  /// added.
  /// </summary>
  public void AppendDeclaredNode(SymbolEntry symbol)
  {
    if(null == symbol.dataType)
    {
      symbol.dataType = TypeRefs.UntypedType;
    }
    this.AppendTypedNode(symbol.qualifiedName, symbol.dataType);
    this.LastNode.Declaration = symbol;
  }

  /// <summary>
  /// Empty nodes have empty text, a clone of the untyped type and IsEmpty set.
  /// </summary>
  public void AppendEmptyNode()
  {
    if(null == this.LastNode)
    {
      this.LastNode = new TokenNode("", TypeRefs.UntypedType.Clone());
    }
    else
    {
      this.LastNode.Next = new TokenNode("", TypeRefs.UntypedType.Clone());
      this.LastNode.Next.Previous = this.LastNode;
      this.LastNode = this.LastNode.Next;
    }
    this.LastNode.IsEmpty = true;
  }

  public void AppendTypedNode(string name, TypeRef type)
  {
    if(null == this.LastNode)
    {
      this.LastNode = new TokenNode(name, type);
      return;
    }
    this.LastNode.Next = new TokenNode(name, type);
    this.LastNode.Next.Previous = this.LastNode;
    this.LastNode = this.LastNode.Next;
  }

  public void AppendFlaggedNode(string name, TypeRef type)
  {
    this.AppendTypedNode(name, type);
    this.LastNode.IsFlagged = true;
  }

  public TokenNode GetNodeAt(int level)
  {

    TokenNode aux = null;

    if(0 == level)
    {
      return aux;
    }

    try
    {
      aux = this.LastNode;
      for(int j=0;j<level-1;j++)
      {
        aux = aux.Previous;
      }
    }
    catch{}

    return aux;
  }

  /// <summary>
  /// Cuts the chain before the node that is level places from the tail and returns that node, still
  /// linked to the removed nodes after it. The node before it becomes LastNode. A level of 0, or
  /// one past the start, returns null and leaves the chain intact.
  /// </summary>
  public TokenNode RemoveNodeAt(int level)
  {
    TokenNode aux = null;
    if(0 == level)
    {
      return aux;
    }

    try
    {
      aux = this.LastNode;
      for(int i=0;i<level-1;i++)
      {
        aux = aux.Previous;
      }

      if(null != aux)
      {
        this.LastNode = aux.Previous;

        if(null != this.LastNode)
        {
          this.LastNode.Next = null;
        }
      }
    }
    catch
    {
      // just to avoid errors
    }
    
    if(null != this.LastNode)
    {
      this.LastNode.Next = null;
    }

    return aux;
  }

  /// <summary>
  /// Pops a pending count and removes that many groups, pushing each group's first node, or null
  /// for an empty group. The earliest group ends on top, so popping the result yields the groups in
  /// their original order.
  /// </summary>
  public System.Collections.Stack ReadNodeStack()
  {

    System.Collections.Stack mult = new System.Collections.Stack();
    int evenCount = this.PopPendingCount();
    int count=0;
    TokenNode aux = null;

    while(evenCount > 0)
    {

      evenCount--;
      count = this.PopOperandCount();
      if(count > 0)
      {
        aux = this.RemoveNodeAt(count);
        mult.Push(aux);
      }
      else
      {
        mult.Push(null);
      } 
 
    }

    return mult;

  }

  /// <summary>
  /// Replaces the last nTokens nodes with one name node whose text joins theirs with commas, so
  /// nodes a, b and c become one node with text a, b, c. The old nodes are detached and their types
  /// are not kept. A single node is put back unchanged, and the Take and Format callers here check
  /// for 0 first.
  /// </summary>
  public void CombineNodesIntoName(int nTokens)
  {

    TokenNode first = null;

    System.Text.StringBuilder sb = new System.Text.StringBuilder();

    int i = 0;
    first = this.RemoveNodeAt(nTokens);

    if(nTokens==1)
    {
      this.AppendNode(first);  //too small to make a mess.
      return;
    }

    TokenNode dummy = null;
    i = 0;
    for(; i<nTokens; i++)
    {

      dummy = first.Next;
      sb.Append( first.GetText() );
      if(i != nTokens-1)
      {
        sb.Append(", ");
      }
      first.Detach();
      first = dummy;
    }

    this.AppendName(sb.ToString());
  }

  public void AppendChainAndCount(TokenNode cur) // used for global var statements
  {

    int count = 0;
    for(TokenNode dummy = cur; dummy != null; dummy = dummy.Next)
    {
      this.AppendNode(dummy);
      count++;
    }


    // Each node is relinked at the tail in turn, and the pushed count - 1 makes the stored group
    // size equal the number of nodes.
    this.PushOperandCount(count - 1);

  }


  /// <summary>
  /// Clears both stacks and drops the tail reference.
  /// </summary>
  public void Reset()
  {
    this.paramIncrCount.Clear();
    this.paramCount.Clear();
    if(null!=this.start)
    {
      this.start.Detach();
      this.start = null;
      this.LastNode = null;
    }
    this.LastNode = null;

  }


}
