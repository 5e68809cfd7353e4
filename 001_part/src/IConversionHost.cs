/// <summary>
/// Services a conversion uses to add references and resolve types and names.
/// </summary>
public interface IConversionHost
{
  void Reset();

  void AddAssemblyReference(string name, System.Reflection.Assembly assembly);

  TypeRef ResolveType(string name);

  TypeRef ResolveStaticType(string name);

  bool HasNamespace(string name);

  string MapName(string name);
}
