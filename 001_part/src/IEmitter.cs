/// <summary>
/// Declares named calls carrying an object value, with or without result, and a flush.
/// </summary>
public interface IEmitter
{
  void EmitCall(string name, object value);

  void EmitCallWithResult(string name, object value);

  void Flush();
}
