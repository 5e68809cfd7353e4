/// <summary>
/// Declares a name check and two ways to translate a function call; NativeCallTranslator implements
/// it.
/// </summary>
public interface IFunctionTranslator
{
  bool IsSupportedFunction(string name);

  void TranslateFunction(string name, UnitConverter unit, bool hasArguments);

  void Translate(string name, UnitConverter unit, TokenNode args);
}
