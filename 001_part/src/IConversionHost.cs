/// <summary>
/// Declares a conversion host. It offers type, namespace, name and symbol lookups, assembly
/// references, a reset, and Load, Analyze, Convert, WriteOutput and Finish operations. It also
/// exposes unit naming, namespace and output path properties.
/// </summary>
public interface IConversionHost
{
  void Reset();

  void AddAssemblyReference(string name, System.Reflection.Assembly assembly);

  TypeRef ResolveType(string name);

  TypeRef ResolveStaticType(string name);

  bool HasNamespace(string name);

  string MapName(string name);

  SymbolEntry FindReferencedSymbol(string name);

  SymbolTable GetSymbolTable();

  void Load();

  void Analyze();

  void Convert();

  void WriteOutput();

  void Finish();

  string UnitKind { get; set; }

  string UnitName { get; set; }

  string Namespace { get; }

  string UnitsQualifiedName { get; }

  string RelativeOutputPath { get; }

  string OutputPathName { get; }

  string FileName { get; }

  bool IsNamespaceRoot { get; }
}
