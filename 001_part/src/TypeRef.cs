/*
 * Models a type as the converter sees it: a kind, a name, an optional resolved reflected type, and
 * array, generic, enum and by-reference flags. It can be built from a built-in kind, which fills
 * in the C# keyword name. It can be built from a type name string, which parses array brackets,
 * maps known spellings to built-in kinds and looks anything else up in TypeRegistry. It can also
 * be built from a symbol, copying that symbol's declared type. Name reads through to the owner
 * symbol whenever one is set. ToFullString and FormatArguments render generic arguments
 * recursively, and SignatureCode gives a short code per kind.
 */
using System;
using System.Collections;
using System.Text;
public class TypeRef
{
	/// <summary>
	/// When set, Name returns this symbol's qualified name, and IsArray and IsEnumType also consult
	/// it.
	/// </summary>
	public SymbolEntry owner = null;
	public TypeKind kind = TypeKind.Untyped;
	public string name = null;
	public ReflectedType resolved = null;
	public bool arrayFlag = false;
	public bool isReference = false;
	public bool isGeneric = false;
	public int rank = 0;
	public bool enumFlag = false;
	public bool isOut = false;
	public bool isUnsafe = false;
	public bool isFlagged = false;
	/// <summary>
	/// Holds TypeRef items in order. Null means there is no argument list, which lets suffix be
	/// printed instead.
	/// </summary>
	public ArrayList typeArguments = null;
	/// <summary>
	/// Raw text appended after the name when there are no type arguments, for example a generic
	/// definition's suffix taken from the reflected type.
	/// </summary>
	private string suffix = null;
	public TypeRef()
	{
		typeArguments = null;
		suffix = null;
	}
	public TypeRef(SymbolEntry symbol)
	{
		owner = null;
		kind = TypeKind.Untyped;
		name = null;
		resolved = null;
		arrayFlag = false;
		isReference = false;
		isGeneric = false;
		rank = 0;
		enumFlag = false;
		isOut = false;
		isUnsafe = false;
		isFlagged = false;
		typeArguments = null;
		suffix = null;
		// Owner is still null here, so this stores the qualified name in the name field.
		Name = symbol.qualifiedName;
		kind = TypeKind.Object;
		rank = 0;
		// With a declared type, the flags, the resolved type and the argument list come from it.
		// The owner becomes the declared type's owner when it has one, otherwise the symbol
		// itself.
		if (symbol.dataType != null)
		{
			arrayFlag = symbol.dataType.arrayFlag;
			kind = symbol.dataType.kind;
			resolved = symbol.dataType.resolved;
			Name = symbol.dataType.Name;
			if (symbol.dataType.owner != null)
			{
				owner = symbol.dataType.owner;
			}
			else
			{
				owner = symbol;
			}
			enumFlag = symbol.dataType.enumFlag;
			isReference = symbol.dataType.isReference;
			isGeneric = symbol.dataType.isGeneric;
			rank = symbol.dataType.rank;
			isFlagged = symbol.dataType.isFlagged;
			isOut = symbol.dataType.isOut;
			if (symbol.dataType.typeArguments != null)
			{
				// ArrayList.Clone is shallow: the list is new, but its TypeRef items are shared
				// with the symbol's type.
				typeArguments = (ArrayList) symbol.dataType.typeArguments.Clone();
			}
			suffix = symbol.dataType.suffix;
			return ;
		}
		// Without a declared type, the reference is an unresolved Object owned by the symbol, so
		// Name reports the symbol's qualified name.
		resolved = null;
		owner = symbol;
		typeArguments = null;
		suffix = null;
	}
	/// <summary>
	/// Name stays the element keyword. For example, Int32 gives name "int" with the array flag set,
	/// and SignatureCode "[I".
	/// </summary>
	public static TypeRef CreateArray(TypeKind kind)
	{
		TypeRef result = new TypeRef(kind);
		result.arrayFlag = true;
		return result;
	}
	/// <summary>
	/// Inserts each item at index 0 in turn, so the given list ends up reversed ahead of the
	/// existing arguments: prepending [A, B] to [C] gives [B, A, C]. Every item must be a TypeRef
	/// or the foreach cast throws.
	/// </summary>
	public void PrependArguments(ArrayList arguments)
	{
		if (this.typeArguments == null)
		{
			this.typeArguments = new ArrayList();
		}
		foreach (TypeRef argument in arguments)
		{
			this.typeArguments.Insert(0, argument);
		}
	}
	/// <summary>
	/// Renders only the part after the name. With no argument list it gives the suffix, or empty
	/// text. Otherwise it gives each argument's ToFullString in angle brackets, so arguments A and
	/// B give "&lt;A, B&gt;".
	/// </summary>
	public string FormatArguments()
	{
		StringBuilder builder = new StringBuilder();
		if (this.typeArguments == null)
		{
			if (this.suffix != null && this.suffix.Length > 0)
			{
				builder.Append(suffix);
				return builder.ToString();
			}
			else
			{
				return builder.ToString();
			}
		}
		// An empty but non-null list still yields "<>".
		builder.Append("<");
		int count = typeArguments.Count;
		TypeRef argument = null;
		for (int index = 0; index < count; index++)
		{
			argument = (TypeRef) typeArguments[index];
			builder.Append(argument.ToFullString());
			if (index != count - 1)
			{
				builder.Append(", ");
			}
		}
		builder.Append(">");
		return builder.ToString();
	}
	/// <summary>
	/// Stores the text as the suffix appended when there are no type arguments; Name is not
	/// changed.
	/// </summary>
	public void SetRawName(string value)
	{
		this.suffix = value;
	}
	/// <summary>
	/// Puts the C# name from DesignerValueFormatter in front of the same argument or suffix text as
	/// FormatArguments. Each argument calls this method again, so nested generics print at every
	/// level.
	/// </summary>
	public string ToFullString()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append(DesignerValueFormatter.GetCSharpTypeName(this));
		if (this.typeArguments == null)
		{
			if (this.suffix != null && this.suffix.Length > 0)
			{
				builder.Append(suffix);
				return builder.ToString();
			}
			else
			{
				return builder.ToString();
			}
		}
		builder.Append("<");
		int count = typeArguments.Count;
		TypeRef argument = null;
		for (int index = 0; index < count; index++)
		{
			argument = (TypeRef) typeArguments[index];
			builder.Append(argument.ToFullString());
			if (index != count - 1)
			{
				builder.Append(", ");
			}
		}
		builder.Append(">");
		return builder.ToString();
	}
	/// <summary>
	/// Owner, resolved and the argument items are shared with the original, while the argument list
	/// itself is new. Name is read through the getter, so an owned reference copies the owner's
	/// qualified name into the name field.
	/// </summary>
	public TypeRef Clone()
	{
		TypeRef copy = new TypeRef();
		copy.arrayFlag = arrayFlag;
		copy.kind = kind;
		copy.resolved = resolved;
		copy.Name = Name;
		copy.owner = owner;
		copy.enumFlag = enumFlag;
		copy.isReference = isReference;
		copy.isGeneric = isGeneric;
		copy.rank = rank;
		copy.isFlagged = isFlagged;
		copy.isOut = isOut;
		if (this.typeArguments != null)
		{
			copy.typeArguments = (ArrayList) this.typeArguments.Clone();
		}
		copy.suffix = this.suffix;
		return copy;
	}
	/// <summary>
	/// ParseName already sets the array flag and rank when the name ends in brackets; this forces
	/// the flag for any name.
	/// </summary>
	public static TypeRef CreateArrayFromName(string typeName)
	{
		TypeRef result = new TypeRef(typeName);
		result.arrayFlag = true;
		return result;
	}
	/// <summary>
	/// Sets Name from the kind, plus the resolved framework type in Delphi .NET mode; typeArguments
	/// ends null.
	/// </summary>
	public TypeRef(TypeKind kind)
	{
		this.kind = kind;
		InitializeFromKind();
		typeArguments = null;
	}
	/// <summary>
	/// An array gets a leading "[", then one code per kind: an Int32 array gives "[I" and a Decimal
	/// gives "LDEC;". Some kinds share a code (SByte and Int16 give "S"; Untyped, Variant, DbNull
	/// and Object give "O"), so a code does not identify one kind. An Array-kind reference gives
	/// "[[" because InitializeFromKind also sets its array flag. A kind without a case gives an
	/// empty string.
	/// </summary>
	public string SignatureCode
	{
		get
		{
			string code = "";
			if (this.arrayFlag)
			{
				code = "[";
			}
			switch (kind)
			{
				case TypeKind.Untyped:
				case TypeKind.Variant:
				{
					code += "O";
					break;
				}
				case TypeKind.Byte:
				{
					code += "B";
					break;
				}
				case TypeKind.SByte:
				{
					code += "S";
					break;
				}
				case TypeKind.Boolean:
				{
					code += "Z";
					break;
				}
				case TypeKind.Char:
				{
					code += "C";
					break;
				}
				case TypeKind.Decimal:
				{
					code += "LDEC;";
					break;
				}
				case TypeKind.DateValue:
				{
					code += "LDate;";
					break;
				}
				case TypeKind.Double:
				{
					code += "D";
					break;
				}
				case TypeKind.Single:
				{
					code += "F";
					break;
				}
				case TypeKind.Int32:
				{
					code += "I";
					break;
				}
				case TypeKind.UInt32:
				{
					code += "UI;";
					break;
				}
				case TypeKind.Int64:
				{
					code += "J";
					break;
				}
				case TypeKind.UInt64:
				{
					code += "UJ";
					break;
				}
				case TypeKind.DbNull:
				{
					code += "O";
					break;
				}
				case TypeKind.Object:
				{
					code += "O";
					break;
				}
				case TypeKind.UInt16:
				{
					code += "US";
					break;
				}
				case TypeKind.Int16:
				{
					code += "S";
					break;
				}
				case TypeKind.String:
				{
					code += "LS";
					break;
				}
				case TypeKind.Optional:
				{
					code += "UO";
					break;
				}
				case TypeKind.Array:
				{
					code += "[";
					break;
				}
				case TypeKind.Void:
				{
					code += "V";
					break;
				}
			}
			return code;
		}
	}
	/// <summary>
	/// Maps a kind to its C# keyword Name. Most kinds also resolve their framework type through
	/// TypeRegistry, but only in Delphi .NET mode. Untyped, Variant, Byte, SByte, Boolean, DbNull,
	/// Optional, Array and Void never get a resolved type here.
	/// </summary>
	private void InitializeFromKind()
	{
		switch (kind)
		{
			case TypeKind.Untyped:
			case TypeKind.Variant:
			{
				Name = "object";
				break;
			}
			case TypeKind.Byte:
			{
				Name = "byte";
				break;
			}
			case TypeKind.SByte:
			{
				Name = "sbyte";
				break;
			}
			case TypeKind.Boolean:
			{
				Name = "bool";
				break;
			}
			case TypeKind.Char:
			{
				Name = "char";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Char");
				}
				return ;
			}
			case TypeKind.Decimal:
			{
				Name = "decimal";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Decimal");
				}
				return ;
			}
			case TypeKind.DateValue:
			{
				Name = "DateTime";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.DateTime");
					return ;
				}
				return ;
			}
			case TypeKind.Double:
			{
				Name = "double";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Double");
				}
				return ;
			}
			case TypeKind.Single:
			{
				Name = "float";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Single");
				}
				return ;
			}
			case TypeKind.Int32:
			{
				Name = "int";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Int32");
				}
				return ;
			}
			case TypeKind.UInt32:
			{
				Name = "uint";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.UInt32");
				}
				return ;
			}
			case TypeKind.Int64:
			{
				Name = "long";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Int64");
				}
				return ;
			}
			case TypeKind.UInt64:
			{
				Name = "ulong";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.UInt64");
				}
				return ;
			}
			case TypeKind.DbNull:
			{
				Name = "object";
				break;
			}
			case TypeKind.Object:
			{
				Name = "object";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Object");
				}
				return ;
			}
			case TypeKind.UInt16:
			{
				Name = "ushort";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.UInt16");
				}
				return ;
			}
			case TypeKind.Int16:
			{
				Name = "short";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.Int16");
				}
				return ;
			}
			case TypeKind.String:
			{
				Name = "string";
				if (ProjectConverter.IsDelphiNetMode)
				{
					resolved = TypeRegistry.ResolveUnit("System.String");
				}
				return ;
			}
			case TypeKind.Optional:
			{
				Name = "optional";
				break;
			}
			case TypeKind.Array:
			{
				Name = "Array";
				// An Array kind marks itself as an array, so IsArray is true for it.
				arrayFlag = true;
				break;
			}
			case TypeKind.Void:
			{
				Name = "void";
				arrayFlag = false;
				return ;
			}
		}
	}
	private void ParseName(string typeName)
	{
		// A trailing "&" is dropped before any other check, so "Int32&" is handled like "Int32";
		// isReference is not set here.
		if (typeName.EndsWith("&"))
		{
			typeName = typeName.Substring(0, typeName.Length - 1);
		}
		int index;
		string fullName;
		// For a name ending in "]", the rank counts the commas after the first "[": "Integer[,]"
		// gives rank 2 and base "Integer". The base then goes through DataTypeMap when it has a
		// mapping. A name ending in "]" with no "[" makes Substring throw.
		if (typeName.EndsWith("]"))
		{
			arrayFlag = true;
			index = typeName.IndexOf("[");
			rank = 1;
			fullName = typeName;
			typeName = typeName.Substring(0, index);
			while ((index = fullName.IndexOf(",", index)) != -1)
			{
				rank++;
				index++;
			}
			if (DataTypeMap.HasMapping(typeName))
			{
				typeName = DataTypeMap.MapName(typeName);
			}
		}
		string originalName = typeName;
		// Matching below uses the lowercased name, while originalName keeps the casing for the
		// registry lookup and the warning text.
		typeName = typeName.ToLower();
		// Each recognised spelling sets the kind, the C# keyword Name and the framework type, then
		// returns. Unlike InitializeFromKind, these resolve whatever the Delphi .NET mode.
		// Spellings such as "integer", "currency" and "date" map to int, decimal and DateTime.
		if (typeName.Equals("variant") || typeName.Equals("olevariant"))
		{
			kind = TypeKind.Variant;
			Name = "object";
			resolved = TypeRegistry.ResolveUnit("System.Object");
			return ;
		}
		if (typeName.Equals("system.double") || typeName.Equals("double"))
		{
			kind = TypeKind.Double;
			Name = "double";
			resolved = TypeRegistry.ResolveUnit("System.Double");
			return ;
		}
		if (typeName.Equals("system.boolean") || typeName.Equals("bool") || typeName.Equals("boolean"))
		{
			kind = TypeKind.Boolean;
			Name = "bool";
			resolved = TypeRegistry.ResolveUnit("System.Boolean");
			return ;
		}
		if (typeName.Equals("system.string") || typeName.Equals("string"))
		{
			kind = TypeKind.String;
			Name = "string";
			resolved = TypeRegistry.ResolveUnit("System.String");
			return ;
		}
		if (typeName.Equals("system.byte") || typeName.Equals("byte"))
		{
			kind = TypeKind.Byte;
			Name = "byte";
			resolved = TypeRegistry.ResolveUnit("System.Byte");
			return ;
		}
		if (typeName.Equals("system.sbyte") || typeName.Equals("sbyte"))
		{
			kind = TypeKind.SByte;
			Name = "sbyte";
			resolved = TypeRegistry.ResolveUnit("System.SByte");
			return ;
		}
		if (typeName.Equals("system.char") || typeName.Equals("char"))
		{
			kind = TypeKind.Char;
			Name = "char";
			resolved = TypeRegistry.ResolveUnit("System.Char");
			return ;
		}
		if (typeName.Equals("system.uint16") || typeName.Equals("ushort"))
		{
			kind = TypeKind.UInt16;
			Name = "ushort";
			resolved = TypeRegistry.ResolveUnit("System.UInt16");
			return ;
		}
		if (typeName.Equals("system.int16") || typeName.Equals("short"))
		{
			kind = TypeKind.Int16;
			Name = "short";
			resolved = TypeRegistry.ResolveUnit("System.Int16");
			return ;
		}
		if (typeName.Equals("system.int32") || typeName.Equals("int") || typeName.Equals("integer"))
		{
			kind = TypeKind.Int32;
			Name = "int";
			resolved = TypeRegistry.ResolveUnit("System.Int32");
			return ;
		}
		if (typeName.Equals("system.uint32") || typeName.Equals("uint"))
		{
			kind = TypeKind.UInt32;
			Name = "uint";
			resolved = TypeRegistry.ResolveUnit("System.UInt32");
			return ;
		}
		if (typeName.Equals("system.int64") || typeName.Equals("long"))
		{
			kind = TypeKind.Int64;
			Name = "long";
			resolved = TypeRegistry.ResolveUnit("System.Int64");
			return ;
		}
		if (typeName.Equals("ulong") || typeName.Equals("system.uint64"))
		{
			kind = TypeKind.UInt64;
			Name = "ulong";
			resolved = TypeRegistry.ResolveUnit("System.UInt64");
			return ;
		}
		if (typeName.Equals("system.object") || typeName.Equals("Object") || typeName.Equals("variant") || typeName.Equals("object"))
		{
			kind = TypeKind.Object;
			Name = "object";
			resolved = TypeRegistry.ResolveUnit("System.Object");
			return ;
		}
		if (typeName.Equals("system.single") || typeName.Equals("float") || typeName.Equals("single"))
		{
			kind = TypeKind.Single;
			Name = "float";
			resolved = TypeRegistry.ResolveUnit("System.Single");
			return ;
		}
		if (typeName.Equals("system.datetime") || typeName.Equals("date"))
		{
			kind = TypeKind.DateValue;
			Name = "DateTime";
			resolved = TypeRegistry.ResolveUnit("System.DateTime");
			return ;
		}
		if (typeName.Equals("system.decimal") || typeName.Equals("currency") || typeName.Equals("decimal"))
		{
			kind = TypeKind.Decimal;
			Name = "decimal";
			resolved = TypeRegistry.ResolveUnit("System.Decimal");
			return ;
		}
		// DbNull gets the Name "null" and no resolved type.
		if (typeName.Equals("system.dbnull"))
		{
			kind = TypeKind.DbNull;
			Name = "null";
			return ;
		}
		// Any other name becomes an Object looked up by its original casing. The result is read
		// without a null check, so ResolveUnit must return an instance here.
		kind = TypeKind.Object;
		resolved = TypeRegistry.ResolveUnit(originalName);
		// When the registry reports IsLoaded, a warning is raised and the name is kept as written.
		// Otherwise Name becomes the wrapped type's full name, and generic definitions and enums
		// also set suffix and enumFlag.
		if (resolved.IsLoaded)
		{
			if (ProjectConverter.ErrorReporter != null)
			{
				ProjectConverter.ErrorReporter.ReportWarning("Unsupported class '" + originalName + "'.");
			}
			Name = originalName;
			return ;
		}
		else
		{
			Name = resolved.WrappedType.FullName;
			if (resolved.IsGenericDefinition)
			{
				suffix = resolved.GenericSuffix;
			}
			if (resolved.WrappedType.IsEnum)
			{
				enumFlag = true;
			}
			return ;
		}
	}
	/// <summary>
	/// Resets every field, then lets ParseName derive the kind, name, rank and resolved type from
	/// the text; typeArguments is forced to null afterwards.
	/// </summary>
	public TypeRef(string typeName)
	{
		owner = null;
		kind = TypeKind.Untyped;
		name = null;
		resolved = null;
		arrayFlag = false;
		isReference = false;
		isGeneric = false;
		rank = 0;
		enumFlag = false;
		isOut = false;
		isUnsafe = false;
		isFlagged = false;
		typeArguments = null;
		suffix = null;
		Name = typeName;
		ParseName(typeName);
		typeArguments = null;
	}
	/// <summary>
	/// True when this reference is flagged itself; otherwise it asks the owner's declared type.
	/// That type is skipped when it is this same object, so a self-owned reference does not
	/// recurse.
	/// </summary>
	public bool IsEnumType()
	{
		if (enumFlag)
		{
			return true;
		}
		if (owner != null && owner.dataType != null && owner.dataType != this)
		{
			if (owner.dataType.IsEnumType())
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	public bool IsUntyped()
	{
		if (kind == TypeKind.Untyped || kind == TypeKind.Variant)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// Also true when the owner reports IsEffectivelyStatic, so this can be true while arrayFlag is
	/// false; the setter writes only arrayFlag.
	/// </summary>
	public bool IsArray
	{
		get
		{
			if (arrayFlag)
			{
				return true;
			}
			if (owner != null && owner.IsEffectivelyStatic())
			{
				return true;
			}
			return false;
		}
		set
		{
			arrayFlag = value;
		}
	}
	/// <summary>
	/// Whenever owner is set, the stored name is ignored. Assigning Name to an owned reference
	/// therefore changes nothing visible until the owner is cleared.
	/// </summary>
	public string Name
	{
		get
		{
			if (owner != null)
			{
				return owner.qualifiedName;
			}
			else
			{
				return name;
			}
		}
		set
		{
			name = value;
		}
	}
}
