using System.Collections;
using System.Reflection;

/// <summary>
/// A type whose members can be looked up while a statement is translated: a reflected .NET type
/// or a class generated from the Delphi source.
/// </summary>
public abstract class GeneratorBase {
    public abstract FieldInfo FindField(string name);
    public abstract PropertyInfo FindProperty(string name);
    public abstract ArrayList FindMethods(string name, int count);
    public abstract bool HasMember(string name);
    public abstract string ResolveAlias(string name, ref bool found);
    public abstract TypeRef GetValueType();
    public abstract EventInfo FindEvent(string name);
    public abstract bool IsReflected();
    public abstract string ResolvePropertyName(string name);
    public abstract bool HasAlias(string name);
}
