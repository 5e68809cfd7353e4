/// <summary>
/// Doubly linked token that ParseStack uses, holding text, an optional type descriptor, an optional
/// declaration, and numeric, empty and flagged markers. A missing descriptor reads as the untyped
/// type or as kind B. The methods that change the type also rewrite or extend the text and reset
/// the declaration.
/// </summary>
public class TokenNode
{
  private TypeRef descriptor;

  public SymbolEntry Declaration;

  public bool IsNumeric;

  private string text;

  public TokenNode Next;

  public TokenNode Previous;

  public TokenNode Link;

  public double NumericValue = 0d;

  public string Qualifier = null;

  public string Alias = null;

  public bool IsEmpty = false;

  public bool IsFlagged = false;

  private TokenNode()
  {
    this.text = "";
    this.IsEmpty = false;
    this.Qualifier = null;
    this.Alias = null;
    this.IsFlagged = false;
  }

  public TokenNode(string text) : this()
  {
    this.text = text;
    this.IsEmpty = false;
  }

  public string Name
  {
    get
    {
      // A node without a descriptor, such as one from the text-only constructor, uses the untyped type.
      return this.GetDescriptor().SignatureCode;
    }
  }

  public TokenNode(string text, TypeRef descriptor) : this()
  {
    this.text = text;
    this.descriptor = descriptor;
    this.IsEmpty = false;
  }

  public string GetText()
  {
    return this.text;
  }

  public TokenNode GetNext()
  {
    return this.Next;
  }

  public TokenNode GetPrevious()
  {
    return this.Previous;
  }

  /// <summary>
  /// Drops the first and last characters when the text starts with a double quote, so a quoted 12
  /// gives 12.
  /// </summary>
  public string GetUnquotedText()
  {
    string value = this.text;
    if(value.StartsWith("\""))
    {
      value = value.Substring(1, value.Length - 1 - 1);
    }
    return value;
  }

  /// <summary>
  /// Parses the text lazily while the cached value is 0 and the kind is not F. Unparsable text
  /// yields 0, and a real 0 is parsed again on each call.
  /// </summary>
  public double GetNumericValue()
  {
    if(this.NumericValue == 0d && this.GetDataKind() != TypeKind.F)
    {
      try
      {
        string value = this.GetUnquotedText();
        this.NumericValue = double.Parse(value);
      }
      catch
      {
        this.NumericValue = 0d;
      }
    }
    return this.NumericValue;
  }

  public TypeKind GetDataKind()
  {
    if(null != this.descriptor)
    {
      return this.descriptor.kind;
    }
    return TypeKind.B;
  }

  public TypeRef GetDescriptor()
  {
    if(null == this.descriptor)
    {
      return TypeRefs.UntypedType;
    }
    return this.descriptor;
  }

  /// <summary>
  /// Also clears the text, so GetText returns null afterwards.
  /// </summary>
  public void Detach()
  {
    this.Previous = null;
    this.Next = null;
    this.text = null;
  }

  public void SetNext(TokenNode value)
  {
    this.Next = value;
  }

  public SymbolEntry GetDeclaration()
  {
    return this.Declaration;
  }

  /// <summary>
  /// Appending text replaces the type and drops the declaration.
  /// </summary>
  public void AppendText(string value, TypeRef type)
  {
    this.text += value;
    this.descriptor = type;
    this.Declaration = null;
  }

  public void SetDescriptor(TypeRef type)
  {
    this.text = AppPaths.getTypedExpressionString(this, type);
    this.descriptor = type;
    this.Declaration = type.owner;
  }

  /// <summary>
  /// The new text is formatted while the node still has its old descriptor, which is replaced only
  /// afterwards.
  /// </summary>
  public void SetDataKind(TypeKind kind)
  {
    this.text = DesignerValueFormatter.FormatConvertedValue(this, kind);
    this.descriptor = new TypeRef(kind);
    this.Declaration = null;
  }

  /// <summary>
  /// True only for numeric nodes of kind E, or of kind Q whose unquoted text is one character.
  /// </summary>
  public bool IsSingleCharLiteral()
  {
    if(this.IsNumeric)
    {
      if(this.descriptor.kind == TypeKind.E)
      {
        return true;
      }
      if(this.descriptor.kind == TypeKind.Q)
      {
        string value = this.GetUnquotedText();
        if(value.Length == 1)
        {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Copies content but not links. Qualifier and Alias are not copied and stay null in the copy.
  /// </summary>
  public TokenNode Clone()
  {
    TokenNode copy = new TokenNode();
    copy.descriptor = null == this.descriptor ? null : this.descriptor.Clone();
    copy.Declaration = this.Declaration;
    copy.IsNumeric = this.IsNumeric;
    copy.NumericValue = this.NumericValue;
    copy.text = this.text;
    copy.Next = null;
    copy.Previous = null;
    copy.Link = null;
    copy.IsFlagged = this.IsFlagged;
    copy.IsEmpty = this.IsEmpty;
    return copy;
  }
}
