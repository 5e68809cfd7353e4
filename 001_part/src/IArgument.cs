/// <summary>
/// Declares text, position, kind and depth queries, plus a source file name.
/// </summary>
public interface IArgument
{
  string ToText();

  int GetNext();

  int GetKind();

  int GetDepth();

  int GetStart();

  string FileName { get; }
}
