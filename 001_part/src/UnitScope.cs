/*
 * Represents a unit imported by the source program and resolves names used from it. The private
 * constructor maps aliases, picks a function translator by unit name and asks TypeRegistry for the
 * unit's name lists. When the registry reports the unit as not loaded, it also loads member files
 * for the enum-name types. FindType tries the translator first, then the aliases of those types,
 * caching hits per scope.
 */
using System;
using System.Collections;

public class UnitScope
{
	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}
	public bool IsLoaded
	{
		get
		{
			return isLoaded;
		}
		
	}
	protected UnitScope()
	{
		cache = new Hashtable();
		isLoaded = false;
		translator = null;
	}
	private UnitScope(string unitName)
	{
		cache = new Hashtable();
		isLoaded = false;
		translator = null;
		// A name starting with a double quote loses its first and last characters, so a quoted
		// Forms becomes Forms.
		if (unitName.StartsWith("\""))
		{
			unitName = unitName.Substring(1, unitName.Length - 2);
		}
		unitName = MapUnitAlias(unitName);
		string lowerName = unitName.ToLower();
		// Messages is treated as Dialogs, so it gets the Dialogs translator and registry lists.
		if (lowerName.Equals("messages"))
		{
			unitName = "Dialogs";
			lowerName = "dialogs";
		}
		this.Name = unitName;
		if (lowerName.Equals("forms"))
		{
			translator = new FormsFunctions();
		}
		if (lowerName.Equals("windows"))
		{
			translator = new NativeCallTranslator();
		}
		if (lowerName.Equals("system"))
		{
			translator = new PascalToCSharpTranslator();
		}
		if (lowerName.Equals("strutils"))
		{
			translator = new FunctionTranslator();
		}
		if (lowerName.Equals("sysutils"))
		{
			translator = new SysUtilsFunctionMapper();
		}
		if (lowerName.Equals("classes"))
		{
			translator = new ClassesUnitConverter();
		}
		if (lowerName.Equals("math"))
		{
			translator = new FunctionTranslator2();
		}
		if (lowerName.Equals("dateutils"))
		{
			translator = new DateUtilsConverter();
		}
		if (lowerName.Equals("variants"))
		{
			translator = new VariantsFunctionMapper();
		}
		if (lowerName.Equals("dialogs"))
		{
			translator = new DialogFunctions();
		}
		if (lowerName.Equals("types"))
		{
			translator = new TypesFunctionMapper();
		}
		// GetTypeNames also fills isLoaded through ref. Only when it stays false are the enum
		// names and the unit type fetched.
		typeNames = TypeRegistry.GetTypeNames(unitName, ref isLoaded);
		if (!isLoaded)
		{
			enumNames = TypeRegistry.GetEnumNames(unitName);
			ReflectedType unitType = TypeRegistry.LoadUnit(unitName);
			if (unitType != null)
			{
				// A specific translator chosen above takes precedence over the table handler built
				// from the unit type.
				if (translator == null)
				{
					translator = new FunctionTableHandler(unitType);
				}
			}
		}
		else
		{
			enumNames = null;
		}
		if (enumNames != null)
		{
			ReflectedType type = null;
			foreach (string typeName in enumNames)
			{
				type = TypeRegistry.GetOrAddUnit(typeName);
				// IncludesMembers is cleared after loading, so each type's member file is read
				// once even when several scopes list it.
				if (type.IncludesMembers)
				{
					if (ProjectConverter.ErrorReporter != null && !typeName.StartsWith("_"))
					{
						ProjectConverter.ErrorReporter.SetStatus("Loading " + typeName + ".xml");
					}
					TypeRegistry.LoadMemberFile(name, typeName, type);
					TypeRegistry.ResolveType(type);
					type.IncludesMembers = false;
					type.IsEnumerable = true;
				}
			}
		}
		// Registers under the mapped Name, not the name passed to Open. Open("QForms") looks up
		// "QForms" but finds the scope stored as "Forms", so it builds a new scope on each call.
		scopes[this.Name] = this;
	}
	/// <summary>
	/// Builds a scope with no name lists, whose lookups go only through the runtime function
	/// mapper, stored under "Dynamic Rules"; a second call replaces the stored scope.
	/// </summary>
	public static UnitScope CreateDynamic()
	{
		UnitScope scope = new UnitScope();
		scope.Name = "Dynamic Rules";
		scope.translator = new RuntimeFunctionMapper();
		if (scopes == null)
		{
			scopes = new Hashtable();
		}
		scopes["Dynamic Rules"] = scope;
		return scope;
	}
	public ResolvedReference FindType(string symbolName)
	{
		if (cache[symbolName.ToLower()] != null)
		{
			return (ResolvedReference) cache[symbolName.ToLower()];
		}
		ResolvedReference reference;
		// A translator match wins, so a function name that is also a type alias resolves to the
		// translator.
		if (translator != null && translator.IsSupportedFunction(symbolName))
		{
			reference = new ResolvedReference(symbolName, translator);
			cache[symbolName.ToLower()] = reference;
			return reference;
		}
		ReflectedType type;
		if (enumNames != null)
		{
			type = null;
			foreach (string typeName in enumNames)
			{
				type = TypeRegistry.GetOrAddUnit(typeName);
				if (type.HasAlias(symbolName))
				{
					reference = new ResolvedReference(symbolName, type, name);
					cache[symbolName.ToLower()] = reference;
					return reference;
				}
			}
		}
		return null;
	}
	public static void ClearCache()
	{
		if (scopes != null)
		{
			scopes.Clear();
		}
	}
	public static UnitScope Open(string unitName)
	{
		if (scopes == null)
		{
			scopes = new Hashtable();
		}
		UnitScope scope = (UnitScope) scopes[unitName];
		if (scope == null)
		{
			scope = new UnitScope(unitName);
			return scope;
		}
		return scope;
	}
	/// <summary>
	/// Returns the scope only when the registry marked its unit as loaded. Otherwise it removes the
	/// entry under the given name and returns null; for an aliased name, the entry stored under the
	/// mapped name stays.
	/// </summary>
	public static UnitScope GetLoadedScope(string unitName)
	{
		if (scopes == null)
		{
			scopes = new Hashtable();
		}
		UnitScope scope = (UnitScope) scopes[unitName];
		if (scope == null)
		{
			scope = new UnitScope(unitName);
		}
		if (scope.isLoaded)
		{
			return scope;
		}
		RemoveScope(unitName);
		return null;
	}
	public static void RemoveScope(string unitName)
	{
		if (scopes != null)
		{
			scopes.Remove(unitName);
		}
	}
	/// <summary>
	/// A case-insensitive test over the type names, then the enum names; false when both lists are
	/// null.
	/// </summary>
	public bool ContainsName(string symbolName)
	{
		bool found = false;
		if (typeNames != null)
		{
			found = ContainsIgnoreCase(typeNames, symbolName);
		}
		if (found)
		{
			return true;
		}
		if (enumNames != null)
		{
			found = ContainsIgnoreCase(enumNames, symbolName);
		}
		return found;
	}
	/// <summary>
	/// Same alias search as FindType's second stage, but without the translator or the cache.
	/// </summary>
	public ResolvedReference LookupSymbol(string symbolName)
	{
		ReflectedType type;
		if (enumNames != null)
		{
			type = null;
			foreach (string typeName in enumNames)
			{
				type = TypeRegistry.GetOrAddUnit(typeName);
				if (type.HasAlias(symbolName))
				{
					return new ResolvedReference(symbolName, type, name);
				}
			}
		}
		return null;
	}
	private bool ContainsIgnoreCase(ArrayList names, string value)
	{
		value = value.ToLower();
		foreach (string entry in names)
		{
			if (entry.ToLower().Equals(value))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Builds an Object TypeRef for a type of this unit. In a unit that is not loaded, member files
	/// are read on first use and the type is marked enumerable. In a loaded unit, a bare name is
	/// qualified first, so Button in unit Forms becomes Forms.Button.
	/// </summary>
	public TypeRef GetTypeReference(string typeName)
	{
		ReflectedType type = null;
		if (!isLoaded)
		{
			type = TypeRegistry.GetOrAddUnit(typeName);
			if (type.IncludesMembers)
			{
				TypeRegistry.LoadMemberFile(name, typeName, type);
				TypeRegistry.ResolveType(type);
				type.IncludesMembers = false;
				type.IsEnumerable = true;
			}
		}
		else
		{
			if (typeName.IndexOf(".") == -1)
			{
				typeName = name + "." + typeName;
			}
			type = TypeRegistry.GetOrAddUnit(typeName);
			if (type.IncludesMembers)
			{
				TypeRegistry.ResolveType(type);
				type.IncludesMembers = false;
				type.IsEnumerable = false;
			}
		}
		TypeRef result = new TypeRef();
		result.kind = TypeKind.Object;
		result.Name = type.GetBaseTypeName();
		result.resolved = type;
		if (type.IsGenericDefinition)
		{
			result.SetRawName(type.GenericSuffix);
		}
		// ErrorReporter is used here without a null check, so it must be set whenever such a type
		// can occur.
		if (type.IsLoaded)
		{
			ProjectConverter.ErrorReporter.ReportWarning("Unsupported class '" + type.typeFullName + "'.");
		}
		return result;
	}
	/// <summary>
	/// A case-insensitive search over all 24 rows: QDialogs gives Dialogs, RTLConsts gives Consts,
	/// and an unknown name comes back unchanged.
	/// </summary>
	private string MapUnitAlias(string unitName)
	{
		string lowerName = unitName.ToLower();
		for (int index = 0, stop = 24; index < stop; index++)
		{
			if (unitAliases[index, 1].ToLower().Equals(lowerName))
			{
				return unitAliases[index, 0];
			}
		}
		return unitName;
	}
	/// <summary>
	/// Leaves scopes null so that Open and CreateDynamic create the table on first use, and fills
	/// the alias rows.
	/// </summary>
	static UnitScope()
	{
		scopes = null;
		string[,] aliases = new string[24, 2];
		aliases[0, 0] = "ActnList";
		aliases[0, 1] = "QActnList";
		aliases[1, 0] = "Buttons";
		aliases[1, 1] = "QButtons";
		aliases[2, 0] = "CheckLst";
		aliases[2, 1] = "QCheckLst";
		aliases[3, 0] = "Clipbrd";
		aliases[3, 1] = "QClipbrd";
		aliases[4, 0] = "ComCtrls";
		aliases[4, 1] = "QComCtrls";
		aliases[5, 0] = "Consts";
		aliases[5, 1] = "QConsts";
		aliases[6, 0] = "Consts";
		aliases[6, 1] = "RTLConsts";
		aliases[7, 0] = "Controls";
		aliases[7, 1] = "QControls";
		aliases[8, 0] = "DBActns";
		aliases[8, 1] = "QDBActns";
		aliases[9, 0] = "DBCtrls";
		aliases[9, 1] = "QDBCtrls";
		aliases[10, 0] = "DBGrids";
		aliases[10, 1] = "QDBGrids";
		aliases[11, 0] = "Dialogs";
		aliases[11, 1] = "QDialogs";
		aliases[12, 0] = "ExtCtrls";
		aliases[12, 1] = "QExtCtrls";
		aliases[13, 0] = "Forms";
		aliases[13, 1] = "QForms";
		aliases[14, 0] = "Graphics";
		aliases[14, 1] = "QGraphics";
		aliases[15, 0] = "Grids";
		aliases[15, 1] = "QGrids";
		aliases[16, 0] = "ImgList";
		aliases[16, 1] = "QImgList";
		aliases[17, 0] = "Mask";
		aliases[17, 1] = "QMask";
		aliases[18, 0] = "Menus";
		aliases[18, 1] = "QMenus";
		aliases[19, 0] = "Printers";
		aliases[19, 1] = "QPrinters";
		aliases[20, 0] = "Search";
		aliases[20, 1] = "QSearch";
		aliases[21, 0] = "StdActns";
		aliases[21, 1] = "QStdActns";
		aliases[22, 0] = "StdCtrls";
		aliases[22, 1] = "QStdCtrls";
		aliases[23, 0] = "Types";
		aliases[23, 1] = "QTypes";
		unitAliases = aliases;
	}
	private string name;
	/// <summary>
	/// Stays null when no unit name matches and the registry returns no unit type.
	/// </summary>
	private IFunctionTranslator translator;
	private bool isLoaded = false;
	/// <summary>
	/// Holds FindType hits keyed by the lowercased symbol. Misses are not stored, so they are
	/// searched again each time.
	/// </summary>
	private Hashtable cache = null;
	private ArrayList typeNames = null;
	private ArrayList enumNames = null;
	private static Hashtable scopes;
	/// <summary>
	/// Rows of [canonical, alternative] names; two rows map different names to Consts.
	/// </summary>
	private static string[,] unitAliases;
}
