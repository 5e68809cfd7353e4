/// <summary>
/// Declares one accessor that returns the source as an ArgumentSlot.
/// </summary>
public interface ISourceProvider
{
  ArgumentSlot GetSource();
}
