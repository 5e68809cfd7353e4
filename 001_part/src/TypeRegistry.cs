/*
 * Keeps static lookup tables that link names from source being converted to .NET types found by
 * reflection and to XML definition files. LoadAssemblies gathers modules from chosen framework
 * DLLs and from the assemblies folder, and records the definition folder names. Initialize must
 * run before LoadAssemblyFile, ImportTypeLibrary or the lookups, because they write into and read
 * from the tables it creates. GetOrAddUnit keeps ReflectedType nodes in a binary search tree under
 * RootUnit. ResolveUnit finds or creates a node, then fills it from definition XML through
 * GetDSFromFile, or from reflection through ResolveType and ApplyType. HasTypeName,
 * GetTypeFullName and ResolveQualifiedName read tables keyed by lower-case names, which
 * LoadModuleTypes and FillTypeList fill.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms.Design;
using System.Xml;

#region Reflection Bridge
/// <summary>
/// Function: Bridge class between CS representation and Reflection API
/// </summary>
public class TypeRegistry
{
    #region Types

    /// <summary>
    /// Root
    /// </summary>
    public static ReflectedType RootUnit = null;

    /// <summary>
    /// Modules of the system assemblies
    /// </summary>
    static ArrayList typeList_module = new ArrayList();

    /// <summary>
    /// Complete type list
    /// </summary>
    static Hashtable typeList = null;

    /// <summary>
    /// Complete type list (real names)
    /// </summary>
    static Hashtable typeListParsed = null;

    /// <summary>
    /// Modules of the imported assemblies and type libraries
    /// </summary>
    static ArrayList importedModules = null;

    /// <summary>
    /// Namespaces of the loaded types
    /// </summary>
    static ArrayList typeListNamespaces = null;

    /// <summary>
    /// Field maps by type name
    /// </summary>
    static Hashtable maps = null;

    /// <summary>
    /// CS assembly containing system references to load
    /// </summary>
    static Assembly systemAssembly = null;

    /// <summary>
    /// Unit definition folders
    /// </summary>
    public static ArrayList UnitFolders = null;

    /// <summary>
    /// Constant and enumeration names to their qualified names
    /// </summary>
    static Hashtable constAttr = null;

    /// <summary>
    /// Assembly names containing embedded classes.
    /// </summary>
    static ArrayList systemClass = null;

    /// <summary>
    /// System assembly names to load. This will actually allow Delphi2CS of loading the class
    /// types by using reflection.
    /// </summary>
    static ArrayList systemAssemblyList
    {
        // Builds the list on the first read and hands back the same list after that.
        // LoadAssemblies compares lower-case file names against these entries, so every entry is
        // written in lower case.
        get
        {
            if (systemClass == null)
            {
                systemClass = new ArrayList();
                systemClass.Add("mscorlib.dll");
                systemClass.Add("system.data.dll");
                systemClass.Add("system.directoryservices.dll");
                systemClass.Add("system.dll");
                systemClass.Add("system.drawing.dll");
                systemClass.Add("system.enterpriseservices.dll");
                systemClass.Add("system.security.dll");
                systemClass.Add("system.windows.forms.dll");
                systemClass.Add("system.xml.dll");
                systemClass.Add("system.web.dll");
            }

            return systemClass;
        }
    }

    #endregion

    /// <summary>
    /// Init types.
    /// </summary>
    public static void Initialize()
    {
        //All published types
        typeList = new Hashtable();

        //modules of imported assemblies
        importedModules = new ArrayList();

        //all loaded types from target (non componnet dependent types)
        typeListParsed = new Hashtable();

        //borland constants to namespaces.type
        constAttr = new Hashtable();

        //namespaces
        typeListNamespaces = new ArrayList();

        //field maps
        maps = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
    }

    /// <summary>
    /// Get-Create node base on full qualified name I.E. Delphi2CS.System.IO
    /// </summary>
    /// <param name="inputValue"></param>
    /// <returns></returns>
    public static ReflectedType GetOrAddUnit(string inputValue)
    {
        //get directly the type node ...people overdosed nesting namesppaces...
        string toLower = inputValue.Trim();
        // Holds the result of the last comparison once the walk ends, and that result picks the
        // side where a new node is attached.
        int strCompare = 0;

        // The tree is ordered by typeFullName: a greater name goes to InnerWrapper and a smaller
        // one to OuterWrapper.
        ReflectedType current = RootUnit;
        if (current == null)
        {
            // With an empty tree the first name becomes the root and is returned at once.
            RootUnit = new ReflectedType(toLower);
            return RootUnit;
        }

        ReflectedType parent = null;

        ///direct setup
        while (current != null)
        {
            // string.CompareTo uses the current culture. For example, with root "System", the
            // input "System.IO" compares greater (same prefix, longer), so the walk moves to the
            // root's InnerWrapper.
            strCompare = toLower.CompareTo(current.typeFullName);
            // parent is the last node visited, so it is the node that gets the new leaf once
            // current becomes null.
            parent = current; //parent'll be the right one

            if (strCompare > 0)
            {
                current = current.InnerWrapper;
            }
            else if (strCompare < 0)
            {
                current = current.OuterWrapper;
            }
            else
            {
                ///same compare
                return current;
            }
        }

        //here we are...it's all about needed setup
        if (strCompare > 0)
        {
            //input is greater...
            parent.InnerWrapper = new ReflectedType(inputValue);
            // New nodes are always leaves, and this method never rebalances, so names inserted in
            // sorted order form a single chain that later lookups walk one node at a time.
            return parent.InnerWrapper;
        }

        //setup as lower
        parent.OuterWrapper = new ReflectedType(inputValue);
        return parent.OuterWrapper;
    }

    /// <summary>
    /// True when the value reads "true", case insensitive.
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    static bool IsTrue(string val)
    {
        // A null, empty or all-blank value counts as false.
        if ((val == null) || (val.Trim().Length == 0))
        {
            return false;
        }

        // Only the word itself, after trimming and in any case (for example " TRUE "), counts as
        // true; "1" or "yes" give false.
        if (val.Trim().ToLower().Equals("true"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Load the unit definition of a category.
    /// </summary>
    /// <param name="category"></param>
    /// <returns></returns>
    public static ReflectedType LoadUnit(string category)
    {
        // Returns a fresh node named "unit" that is not placed in the RootUnit tree, so each call
        // reads the file again.
        ReflectedType unit = new ReflectedType("unit");
        category = category.ToLower();
        int index;
        // A dotted "borland." name keeps only its last part. For example, "borland.vcl.forms"
        // becomes "forms".
        if (category.StartsWith("borland."))
        {
            index = category.LastIndexOf(".");
            category = category.Substring(index + 1);
        }
        string fullPath;
        // No separator is added between DefinitionsDirectory and the category, so that path has to
        // end with one already. The example above reads DefinitionsDirectory + "forms" + separator
        // + "unit.xml".
        fullPath = AppPaths.DefinitionsDirectory + category + System.IO.Path.DirectorySeparatorChar + "unit.xml";
        // A missing file leaves the node with no members, and a parse error is logged rather than
        // thrown.
        GetDSFromFile(fullPath, unit, false);
        return unit;
    }

    /// <summary>
    /// True - unless the type name cannot be parsed
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    public static bool TypeExists(string typeName)
    {
        try
        {
            // The returned Type is thrown away. A name that parses but matches no loaded type
            // still gives true; only an exception (null name, bad syntax or a failed load) gives
            // false.
            Type.GetType(typeName);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Load the definition of an extended class given as D2CS.[category].[class]
    /// </summary>
    /// <param name="className"></param>
    /// <param name="current"></param>
    private static void LoadExtendedFile(string className, ReflectedType current)
    {
        string category = null;
        int index;
        string nmsp;
        // Only names that start with "D2CS." are handled. For example, "D2CS.Forms.Button" gives
        // nmsp "D2CS.Forms", className "Button" and category "Forms".
        if (className.StartsWith("D2CS."))
        {
            index = className.LastIndexOf(".");
            nmsp = className.Substring(0, index);
            className = className.Substring(index + 1);
            index = nmsp.LastIndexOf(".");
            if (index != -1)
            {
                category = nmsp.Substring(index + 1);
            }
            else
            {
                category = nmsp;
            }
        }
        else
        {
            // Names without the prefix are skipped, so that EXTENDS entry adds nothing.
            return;
        }
        string fullPath;
        // Unlike LoadUnit, the category and class name keep their case, so the example reads
        // DefinitionsDirectory + "Forms" + separator + "Button.xml".
        fullPath = AppPaths.DefinitionsDirectory + category + System.IO.Path.DirectorySeparatorChar + className + ".xml";
        // The extended file's members are added into the same node. With isClassDefinition false,
        // its OBJECT name is not applied. Its own EXTENDS entries are loaded the same way in turn.
        GetDSFromFile(fullPath, current, false);
    }

    /// <summary>
    /// Get from file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="current"></param>
    private static void GetDSFromFile(string filePath, ReflectedType current, bool isClassDefinition)
    {
        // Any exception, such as a missing d or c attribute on an entry, is logged and skips the
        // rest of the file. Members added before the failure stay on the node.
        try
        {
            if (System.IO.File.Exists(filePath))
            {
                XmlDocument t = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                t.XmlResolver = null;
                t.Load(filePath);
                XmlNode docs = t.DocumentElement;
                bool isStatic = false;
                string paramFormat = null;

                // A root element with no children adds nothing.
                if (docs.HasChildNodes)
                {
                    XmlNode reference = null;
                    string val = null;
                    if (isClassDefinition)
                    {
                        // "//OBJECT" searches the whole document, and only the first match is
                        // used.
                        reference = docs.SelectSingleNode("//OBJECT");
                        if (reference != null)
                        {
                            val = null;
                            if (reference.Attributes["c"] != null && ((XmlNode)reference.Attributes["c"]).Value.Trim().Length > 0)
                            {
                                val = ((XmlNode)reference.Attributes["c"]).Value.Trim();

                                // Square brackets become angle brackets, so "List[T]" is stored as
                                // the node name "List<T>".
                                if (val.IndexOf("[") != -1)
                                {
                                    val = val.Replace("[", "<");
                                    val = val.Replace("]", ">");
                                }

                                current.Name = val;
                            }
                        }
                    }
                    isStatic = false;
                    // Each "//..." query matches the section anywhere in the document, not only
                    // under the root.
                    XmlNodeList props = docs.SelectNodes("//PROPERTIES/p");
                    if (props != null && props.Count > 0)
                    {
                        foreach (XmlNode it in props)
                        {
                            // The flag is reset for each entry, so an entry without an "s"
                            // attribute is not static.
                            isStatic = false;
                            if (it.Attributes["s"] != null)
                            {
                                isStatic = TypeRegistry.IsTrue(((XmlNode)it.Attributes["s"]).Value);
                            }
                            // Properties and fields both go through AddMemberAttributeSimple with
                            // their d and c values. Both attributes must be present, or the lookup
                            // gives null and the whole load stops.
                            current.AddMemberAttributeSimple(((XmlNode)it.Attributes["d"]).Value, ((XmlNode)it.Attributes["c"]).Value, isStatic);
                        }
                    }
                    props = docs.SelectNodes("//FIELDS/f");
                    if (props != null && props.Count > 0)
                    {
                        foreach (XmlNode it in props)
                        {
                            isStatic = false;
                            if (it.Attributes["s"] != null)
                            {
                                isStatic = TypeRegistry.IsTrue(((XmlNode)it.Attributes["s"]).Value);
                            }
                            current.AddMemberAttributeSimple(((XmlNode)it.Attributes["d"]).Value, ((XmlNode)it.Attributes["c"]).Value, isStatic);
                        }
                    }
                    props = docs.SelectNodes("//METHODS/m");
                    if (props != null && props.Count > 0)
                    {
                        foreach (XmlNode it in props)
                        {
                            isStatic = false;
                            if (it.Attributes["s"] != null)
                            {
                                isStatic = TypeRegistry.IsTrue(((XmlNode)it.Attributes["s"]).Value);
                            }
                            // A blank pfmt is treated the same as no pfmt.
                            paramFormat = null;
                            if (it.Attributes["pfmt"] != null)
                            {
                                paramFormat = ((XmlNode)it.Attributes["pfmt"]).Value;
                                if (paramFormat.Trim().Length == 0)
                                {
                                    paramFormat = null;
                                }
                            }
                            current.AddMemberAttribute(((XmlNode)it.Attributes["d"]).Value, ((XmlNode)it.Attributes["c"]).Value, paramFormat, isStatic);
                        }
                    }
                    props = docs.SelectNodes("//EVENTS/e");
                    if (props != null && props.Count > 0)
                    {
                        foreach (XmlNode it in props)
                        {
                            // Events are registered only as renames from d to c, and they carry no
                            // static flag.
                            current.AddRename(((XmlNode)it.Attributes["d"]).Value, ((XmlNode)it.Attributes["c"]).Value);
                        }
                    }
                    // EXTENDS entries are handled last, so extended definitions are added after
                    // this file's own members.
                    props = docs.SelectNodes("//EXTENDS/i");
                    if (props != null && props.Count > 0)
                    {
                        foreach (XmlNode it in props)
                        {
                            if (it.Attributes["n"] != null)
                            {
                                LoadExtendedFile(((XmlNode)it.Attributes["n"]).Value, current);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            ProjectConverter.ErrorReporter.Log(exc.ToString());
        }
    }

    /// <summary>
    /// Get underlying type info from file
    /// </summary>
    /// <param name="category"></param>
    /// <param name="fileName"></param>
    /// <param name="current"></param>
    public static void LoadMemberFile(string category, string fileName, ReflectedType current)
    {
        // Strips a "borland." prefix the same way LoadUnit does. The file name keeps its case, so
        // "Button" reads DefinitionsDirectory + category + separator + "Button.xml".
        category = category.ToLower();
        int index;
        if (category.StartsWith("borland."))
        {
            index = category.LastIndexOf(".");
            category = category.Substring(index + 1);
        }
        string fullPath;
        fullPath = AppPaths.DefinitionsDirectory + category + System.IO.Path.DirectorySeparatorChar + fileName + ".xml";
        // isClassDefinition is true, so a non-empty OBJECT c attribute replaces the node's Name
        // before ResolveType searches by that name.
        GetDSFromFile(fullPath, current, true);
    }

    /// <summary>
    /// Try to get the resolved type base on qualifier
    /// Eg. gets more information base on System.Windows.Forms
    /// </summary>
    /// <returns></returns>
    public static ReflectedType ResolveUnit(string completeClassName)
    {
        try
        {
            string inputValue = completeClassName;
            ReflectedType parent = null;

            // The node is added to the tree even when nothing is found later, so repeat calls
            // return the same node.
            parent = GetOrAddUnit(inputValue);

            // For example, "D2CS.Forms.Button" gives localAlias "Forms" and nspWOutLocalAlias
            // "Button". The members come from forms/Button.xml, and reflection then runs on the
            // node's possibly renamed Name.
            if (inputValue.StartsWith("D2CS.") && parent.IncludesMembers)
            {
                int last = completeClassName.LastIndexOf(".");
                string nmsp = completeClassName.Substring(0, last);

                //Gets the last part of the name.
                string nspWOutLocalAlias = completeClassName.Substring(last + 1);
                last = nmsp.LastIndexOf(".");
                string localAlias = null;

                if (last == -1)
                {
                    localAlias = nmsp;
                }
                else
                {
                    localAlias = nmsp.Substring(last + 1);
                }

                if (localAlias != null && parent.IncludesMembers)
                {
                    LoadMemberFile(localAlias, nspWOutLocalAlias, parent);

                    ResolveType(parent);

                    // Clearing IncludesMembers means later calls for this name skip both the file
                    // load and reflection, and just return the stored node.
                    parent.IsEnumerable = true;
                    parent.IncludesMembers = false;

                    return parent;
                }
            }

            // Other names are looked up only by reflection, and only while the node is still
            // marked to include members.
            if (parent.IncludesMembers)
            {
                ResolveType(parent);
            }

            // ResolveType sets IsLoaded only when it finds no type. If a type was applied, the
            // flag is cleared so the node is not searched again; if none was found, it stays set.
            if (parent.IncludesMembers)
            {
                if (!parent.IsLoaded)
                {
                    parent.IncludesMembers = false;
                }
                else
                {
                    parent.IncludesMembers = true;
                }
            }

            return parent;
        }
        catch
        {
            // Any exception ends in null, so callers must handle a null node.
            return null;
        }
    }

    /// <summary>
    /// Load the system and target assemblies and the unit folders
    /// </summary>
    public static void LoadAssemblies(ConverterForm form)
    {
        // Only the folder of this loaded core assembly is used, as the place to look for the
        // framework DLLs named in systemAssemblyList.
        systemAssembly = System.Reflection.Assembly.Load("mscorlib.dll");
        string systemAssemblyLocation = Path.GetDirectoryName(systemAssembly.Location);

        ArrayList systemAssemblyTargetNames = new ArrayList();

        string lowerCase = null;

        //get all files folder , folder/required…
        if (Directory.Exists(systemAssemblyLocation))
        {
            // Only DLLs whose lower-case file name is in systemAssemblyList are picked. Other
            // framework DLLs in the folder are ignored.
            string[] systemAssemblyLocationFiles = Directory.GetFiles(
                systemAssemblyLocation, "*.dll");

            foreach (string item in systemAssemblyLocationFiles)
            {
                lowerCase = Path.GetFileName(item).ToLower();

                if (TypeRegistry.systemAssemblyList.Contains(lowerCase))
                {
                    systemAssemblyTargetNames.Add(item);
                }
            }
        }

        // Every DLL in the assemblies folder is added without filtering.
        if (Directory.Exists(AppPaths.AssembliesDirectory))
        {
            string[] files = Directory.GetFiles(AppPaths.AssembliesDirectory, "*.dll");

            for (int i = 0; i < files.Length; i++)
            {
                systemAssemblyTargetNames.Add(files[i]);
            }
        }

        System.Reflection.Assembly asm = null;
        System.Reflection.Module[] modules = null;

        for (int i = 0; i < systemAssemblyTargetNames.Count; i++)
        {
            try
            {
                // An assembly that fails to load is skipped silently. Loaded modules go into
                // typeList_module, which CollectTypeNames and ResolveType search before
                // importedModules.
                asm = Assembly.LoadFrom((string)systemAssemblyTargetNames[i]);
                modules = asm.GetModules();

                for (int j = 0; j < modules.Length; j++)
                {
                    typeList_module.Add(modules[j]);
                }
            }
            catch
            {
            }
        }

        // There is no existence check here, unlike the checks above, so a missing definitions
        // folder throws to the caller.
        string[] folders = Directory.GetDirectories(AppPaths.DefinitionsDirectory);
        string folderName = null;
        UnitFolders = new ArrayList();

        foreach (string folder in folders)
        {
            folderName = Path.GetFileName(folder);
            // Every subfolder except "style" becomes a unit folder name, stored in lower case.
            if (!folderName.ToLower().Equals("style"))
            {
                UnitFolders.Add(folderName.ToLower());
            }
        }

        TrialChecker.A();
        TrialChecker.CheckTrial(form);
    }

    /// <summary>
    /// Enumeration names of a unit, read from its definition file
    /// </summary>
    /// <param name="unitName"></param>
    /// <returns></returns>
    public static ArrayList GetEnumNames(string unitName)
    {
        ArrayList names = new ArrayList();
        ArrayList result;
        // For example, unit "Forms" reads lg + "forms" + separator + "_forms_.xml" (lower case,
        // like LoadUnit and LoadMemberFile).
        string fullPath = AppPaths.DefinitionsDirectory + unitName.ToLower() + System.IO.Path.DirectorySeparatorChar + "_" + unitName.ToLower() + "_.xml";

        try
        {
            // A missing file gives an empty list, not null.
            if (System.IO.File.Exists(fullPath))
            {
                XmlDocument t = new XmlDocument();
                t.XmlResolver = null;
                t.Load(fullPath);
                XmlNode docs = t.DocumentElement;

                if (docs.HasChildNodes)
                {
                    XmlNodeList enums = docs.SelectNodes("//ENUMS/e");
                    if (enums != null && enums.Count > 0)
                    {
                        foreach (XmlNode it in enums)
                        {
                            // Each e entry must have a d attribute. A missing one throws, and the
                            // method then returns null.
                            names.Add(((XmlNode)it.Attributes["d"]).Value);
                        }
                    }
                }
            }
            result = names;
        }
        catch
        {
            // Null is returned only when reading or parsing fails.
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Type names of a unit, from its definition folder or from the loaded modules
    /// </summary>
    /// <param name="unitName"></param>
    /// <param name="found"></param>
    /// <returns></returns>
    public static ArrayList GetTypeNames(string unitName, ref bool found)
    {
        ArrayList names = new ArrayList();
        int index;

        // In Delphi .NET mode, "Borland.Vcl.Forms" is cut to "Forms", while "system" skips the
        // definition folders and is answered from the loaded modules alone.
        if (ProjectConverter.IsDelphiNetMode)
        {
            if (unitName.ToLower().StartsWith("borland."))
            {
                index = unitName.LastIndexOf(".");
                unitName = unitName.Substring(index + 1);
            }
            else if (unitName.ToLower().Equals("system"))
            {
                CollectTypeNames(unitName, names, ref found);
                return names;
            }
        }

        string folder = AppPaths.DefinitionsDirectory + unitName.ToLower();

        if (Directory.Exists(folder))
        {
            // When a definition folder exists, found is set to false and this branch never sets it
            // to true, so found stays false for folder-based results.
            found = false;
            string[] files = Directory.GetFiles(folder, "*.xml");
            string fileName = null;
            string typeName = null;

            foreach (string file in files)
            {
                fileName = Path.GetFileName(file).ToLower();
                // unit.xml and a file named after the unit are left out. Every other XML file's
                // name without its extension is a type name, with duplicates skipped.
                if (!fileName.Equals("unit.xml") && !fileName.Equals(unitName + ".xml"))
                {
                    typeName = Path.GetFileNameWithoutExtension(file);
                    if (!names.Contains(typeName))
                    {
                        names.Add(typeName);
                    }
                }
            }
        }
        else
        {
            // Units with no definition folder are answered by reflection over the loaded modules.
            CollectTypeNames(unitName, names, ref found);
        }

        return names;
    }

    /// <summary>
    /// Collect the names of the types directly inside a namespace
    /// </summary>
    /// <param name="nameSpace"></param>
    /// <param name="names"></param>
    /// <param name="found"></param>
    public static void CollectTypeNames(string nameSpace, ArrayList names, ref bool found)
    {
        try
        {
            // Matching ignores case. For example, "System.IO" becomes the prefix "SYSTEM.IO.", and
            // the names returned are upper case, such as "FILE".
            string prefix = nameSpace.ToUpper() + ".";
            Module module = null;
            string fullName = null;
            string typeName = null;

            for (int i = 0; i < typeList_module.Count; i++)
            {
                module = (Module)typeList_module[i];
                if (module != null)
                {
                    Type[] types = null;
                    try
                    {
                        types = module.GetTypes();
                    }
                    catch (ReflectionTypeLoadException exc)
                    {
                        // When some types fail to load, the exception still holds the types that
                        // did load, with null entries for the rest. Those nulls are skipped below.
                        types = exc.Types;
                    }

                    if (types != null)
                    {
                        for (int j = 0; j < types.Length; j++)
                        {
                            Type type = types[j];
                            if (type == null)
                            {
                                continue;
                            }

                            fullName = type.FullName.ToUpper();
                            if (fullName.StartsWith(prefix))
                            {
                                // found becomes true for any type under the prefix, including
                                // types in deeper namespaces that are not added.
                                found = true;
                                typeName = fullName.Substring(prefix.Length);
                                // Only direct members of the namespace are kept: "SYSTEM.IO.FILE"
                                // is added, and "SYSTEM.IO.COMPRESSION.GZIPSTREAM" is not.
                                if (typeName.IndexOf(".") == -1)
                                {
                                    // The generic arity suffix is cut off, so "LIST`1" is added as
                                    // "LIST". Names are not checked for duplicates, so repeats can
                                    // appear.
                                    int tick = typeName.IndexOf("`");
                                    if (tick == -1)
                                    {
                                        names.Add(typeName);
                                    }
                                    else
                                    {
                                        typeName = typeName.Substring(0, tick);
                                        names.Add(typeName);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (importedModules != null)
            {
                for (int i = 0; i < importedModules.Count; i++)
                {
                    module = (Module)importedModules[i];
                    if (module != null)
                    {
                        // For imported modules, GetTypes is not guarded one module at a time. A
                        // load failure stops the whole scan through the outer catch, and names
                        // gathered so far are kept. Arity suffixes are not cut here.
                        foreach (Type type in module.GetTypes())
                        {
                            fullName = type.FullName.ToUpper();
                            if (fullName.StartsWith(prefix))
                            {
                                typeName = fullName.Substring(prefix.Length);
                                if (typeName.IndexOf(".") == -1)
                                {
                                    found = true;
                                    names.Add(typeName);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Find the reflected type of a node in the loaded modules or as a COM ProgID
    /// </summary>
    /// <param name="reflected"></param>
    public static void ResolveType(ReflectedType reflected)
    {
        try
        {
            // The first pass matches the node's Name against system modules, ignoring case.
            // Appending a backtick also matches generic types. For example,
            // "System.Collections.Generic.List" matches "SYSTEM.COLLECTIONS.GENERIC.LIST`1".
            string name = reflected.Name.ToUpper();
            string genericName = name + "`";
            Module module = null;

            for (int i = 0; i < typeList_module.Count; i++)
            {
                module = (Module)typeList_module[i];
                if (module != null)
                {
                    Type[] types = null;
                    try
                    {
                        types = module.GetTypes();
                    }
                    catch (ReflectionTypeLoadException exc)
                    {
                        types = exc.Types;
                    }

                    if (types != null)
                    {
                        for (int j = 0; j < types.Length; j++)
                        {
                            Type type = types[j];
                            if (type == null)
                            {
                                continue;
                            }

                            string fullName = type.FullName.ToUpper();
                            if (fullName.Equals(name) || fullName.StartsWith(genericName))
                            {
                                // The first match wins, following module order and then type order
                                // within each module.
                                ApplyType(type, reflected);
                                return;
                            }
                        }
                    }
                }
            }

            // The second pass uses the tree key typeFullName, not Name, and searches only imported
            // modules.
            name = reflected.typeFullName.ToUpper();
            genericName = name + "`";

            if (importedModules != null)
            {
                for (int i = 0; i < importedModules.Count; i++)
                {
                    module = (Module)importedModules[i];
                    if (module != null)
                    {
                        foreach (Type type in module.GetTypes())
                        {
                            string fullName = type.FullName.ToUpper();
                            if (fullName.Equals(name) || fullName.StartsWith(genericName))
                            {
                                ApplyType(type, reflected);
                                return;
                            }
                        }
                    }
                }
            }

            Type comType = null;
            // Mono has no COM: it throws here where Windows returns null for an unknown name.
            try { comType = Type.GetTypeFromProgID(reflected.typeFullName); } catch (NotImplementedException) { }
            // A registered COM ProgID is used when neither reflection pass matched. The node is
            // then taken out of member loading.
            if (comType != null)
            {
                if (reflected.IncludesMembers)
                {
                    reflected.IncludesMembers = false;
                }
                ApplyType(comType, reflected);
                return;
            }

            // IsLoaded marks that no source matched. ResolveUnit reads that to keep
            // IncludesMembers set. Exceptions leave the node unchanged apart from steps already
            // done.
            reflected.IsLoaded = true;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Copy the members of a type to its node
    /// </summary>
    /// <param name="type"></param>
    /// <param name="reflected"></param>
    private static void ApplyType(Type type, ReflectedType reflected)
    {
        try
        {
            // Fields are read for instances only, while properties and methods are read for both
            // instance and static members. Both public and non-public members are included.
            reflected.declaredTypes = type.GetInterfaces();
            reflected.SetFields(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            reflected.SetProperties(type.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
            reflected.SetMethods(type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
            reflected.events = type.GetEvents();
            // WrappedType is assigned last, so an exception in an earlier step leaves it
            // unassigned while members set before the failure remain.
            reflected.WrappedType = type;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Store the field map of a "+$map$" type
    /// </summary>
    /// <param name="type"></param>
    private static void LoadMap(Type type)
    {
        // A type with no instance fields adds no map.
        FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        if (fields != null && fields.Length > 0)
        {
            Hashtable map = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);

            foreach (FieldInfo field in fields)
            {
                // Each field name maps to the C# name of its field type. Lookups ignore case.
                map[field.Name] = AppPaths.CSharpTypeName(field.FieldType.FullName);
            }

            // The key is the nested type's full name, ending in "+$map$". A later module with the
            // same full name replaces the earlier map.
            maps[type.FullName] = map;
        }
    }

    /// <summary>
    /// Field map of a type
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    public static Hashtable GetFieldMap(string typeName)
    {
        if (typeName == null)
        {
            return null;
        }

        // Takes either form of the name. For example, "Unit1.TForm1" is looked up as
        // "Unit1.TForm1+$map$". A name with no map gives null.
        if (typeName.EndsWith("+$map$"))
        {
            return (Hashtable)maps[typeName];
        }

        return (Hashtable)maps[typeName + "+$map$"];
    }

    /// <summary>
    /// Register the types, maps and constants of a module
    /// </summary>
    /// <param name="m"></param>
    private static void LoadModuleTypes(Module m)
    {
        Type[] types = m.GetTypes();

        if (types != null)
        {
            foreach (Type type in types)
            {
                // Types with no namespace, or in a namespace starting with "Borland.", are skipped
                // completely, including their maps and constants.
                if (type.Namespace != null && !type.Namespace.StartsWith("Borland."))
                {
                    //Check key, not the big map
                    if (type.FullName.EndsWith("+$map$"))
                    {
                        LoadMap(type);
                    }
                    else
                    {
                        //Avoid duplicate insertion!!!
                        if (type.IsPublic && (!typeList.Contains(type.Name.ToLower())))
                        {
                            // Short names that contain "$" are kept out of the type list. They
                            // still reach the enum and constant steps below.
                            if (type.Name.StartsWith("$")
                                || type.Name.StartsWith("@")
                                || type.Name.IndexOf("$") != -1)
                            {
                                continue;
                            }

                            typeList.Add(type.Name.ToLower(), type.FullName);

                            // A namespace is recorded only when one of its types is added to the
                            // type list. GetNamespaceInfos reads this list.
                            if (typeListNamespaces.Contains(type.Namespace) == false)
                            {
                                typeListNamespaces.Add(type.Namespace);
                            }
                        }

                        // Enum value names are added whether or not the enum is public.
                        if (type.IsEnum)
                        {
                            LoadIntegerConstants(type);
                        }

                        //all Delphi CLR assemblies has specific "unit" token on its naming convention
                        if (type.FullName.IndexOf(".Units.") != -1)
                        {
                            LoadBorlandConstants(type);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// To work almost like a reflection middleware
    /// </summary>
    /// <param name="m"></param>
    /// <param name="useMap"></param>
    private static void FillTypeList(Module m, bool useMap)
    {
        Type[] types = m.GetTypes();
        string value = null;

        if (types != null)
        {
            foreach (Type type in types)
            {
                // Only public types are added to the type list, but enum values below are added
                // for every enum.
                if (type.IsPublic)
                {
                    if (useMap)
                    {
                        value = type.Name.ToLower();

                        // In map mode the first two characters of the lower-case name are dropped.
                        // For example, "AxMSFlexGrid" is stored as "msflexgrid". Hashtable.Add
                        // throws on a key already present, and that exception is caught by
                        // ImportTypeLibrary.
                        value = value.Substring(2);
                        typeList.Add(value, type.FullName);

                        // Each "Ax" anywhere in the full name is removed before lower-casing. For
                        // example, "AxMSFlexGridLib.AxMSFlexGrid" becomes the key
                        // "msflexgridlib.msflexgrid".
                        value = type.FullName.Replace("Ax", "").ToLower();
                        if (typeListParsed == null)
                        {
                            typeListParsed = new Hashtable();
                        }
                        if (!typeListParsed.Contains(value))
                        {
                            typeListParsed.Add(value, type.FullName);
                        }
                    }
                    else
                    {
                        // Outside map mode, the first type with a given lower-case short name
                        // wins.
                        if (!typeList.Contains(type.Name.ToLower()))
                        {
                            typeList.Add(type.Name.ToLower(), type.FullName);
                        }
                    }
                }

                if (type.IsEnum)
                {
                    TypeRegistry.LoadIntegerConstants(type);
                }
            }
        }
    }

    /// <summary>
    /// True - if name is qualified
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static bool IsQualifiedName(string input)
    {
        // False until a constant table exists. Keys are lower case, so the test ignores the
        // input's case.
        if (constAttr == null)
        {
            return false;
        }

        string value = input.ToLower();

        if (constAttr.Contains(value))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the qualified name for a known constant, and the input unchanged otherwise. For
    /// example, if enum System.IO.FileMode was the first to register "Create", then "CREATE" gives
    /// "System.IO.FileMode.Create".
    /// </summary>
    public static string ResolveQualifiedName(string input)
    {
        if (constAttr == null)
        {
            return input;
        }

        string value = input.ToLower();

        if (constAttr.Contains(value))
        {
            return constAttr[value].ToString();
        }

        return input;
    }

    /// <summary>
    /// Needed to replace proper namespace variables --> to string.whatever to System.String.whatever
    /// </summary>
    /// <param name="tp"></param>
    private static void LoadBorlandConstants(Type tp)
    {
        if (constAttr == null)
        {
            constAttr = new Hashtable();
        }

        // GetFields with no flags returns public fields only, both instance and static.
        FieldInfo[] fields = tp.GetFields();

        if (fields != null)
        {
            foreach (FieldInfo field in fields)
            {
                // The first type to register a field name keeps it, and later types with the same
                // name do not replace it.
                if (!constAttr.Contains(field.Name.ToLower()))
                {
                    constAttr.Add(field.Name.ToLower(), tp.FullName + "." + field.Name);
                }
            }
        }
    }

    /// <summary>
    /// Records each enum value name in lower case against "EnumFullName.Value". As with fields, the
    /// first enum to register a name keeps it.
    /// </summary>
    private static void LoadIntegerConstants(Type type)
    {
        if (constAttr == null)
        {
            constAttr = new Hashtable();
        }

        if (!type.IsEnum)
        {
            return;
        }

        string[] values = System.Enum.GetNames(type);

        foreach (string value in values)
        {
            if (!constAttr.Contains(value.ToLower()))
            {
                constAttr.Add(value.ToLower(), type.FullName + "." + value);
            }
        }
    }

    /// <summary>
    /// Opens one UnitScope for each recorded namespace, in the order the namespaces were first
    /// seen. The list is empty when nothing was recorded.
    /// </summary>
    public static ArrayList GetNamespaceInfos()
    {
        ArrayList localList = new ArrayList();

        if (typeListNamespaces != null)
        {
            UnitScope lib = null;

            foreach (string item in typeListNamespaces)
            {
                lib = UnitScope.Open(item);
                localList.Add(lib);
            }
        }

        return localList;
    }

    public static void LoadAssemblyFile(string fileName, ProjectConverter converter)
    {
        // A path that does not exist is ignored silently.
        if (!System.IO.File.Exists(fileName))
            return;

        // Load failures such as a bad image are not caught here and reach the caller.
        System.Reflection.Assembly t = Assembly.LoadFrom(fileName);

        // An assembly whose full name contains "Borland." is not registered at all.
        if ((t.FullName.IndexOf("Borland.") != -1))
        {
            return;
        }

        if (!converter.Assemblies.Contains(t))
        {
            converter.Assemblies.Add(t);
        }

        Module[] modules = t.GetModules();

        for (int i = 0; i < modules.Length; i++)
        {
            // Modules are added to importedModules each time the file is loaded, even if it was
            // loaded before. CollectTypeNames and the second pass of ResolveType search this list.
            importedModules.Add(modules[i]);
            LoadModuleTypes(modules[i]);
        }
    }

    public static bool HasTypeName(string input)
    {
        if (TypeRegistry.typeList == null)
        {
            return false;
        }

        // Looks up by lower-case short name, so "Button" and "button" both find the entry for key
        // "button".
        string fullName = (string)TypeRegistry.typeList[input.ToLower()];
        if (fullName == null)
        {
            return false;
        }
        return true;
    }

    public static string GetTypeFullName(string input)
    {
        if (TypeRegistry.typeList == null)
        {
            return null;
        }

        // Gives the full name stored for the short name, or null when the name is unknown or the
        // table was never created.
        string fullName = (string)TypeRegistry.typeList[input.ToLower()];
        return fullName;
    }

    /// <summary>
    /// Import a COM type library or an ActiveX control and register its types.
    /// True when an ActiveX control was imported.
    /// </summary>
    /// <param name="inputValue"></param>
    /// <param name="outPath"></param>
    /// <returns></returns>
    public static bool ImportTypeLibrary(string inputValue, string outPath)
    {
        bool classCreated = false;
        try
        {
            string qualifiedLibraryName = inputValue;

            // No separator is added after outPath, so it has to end with one. Output goes to a
            // "bin" folder there, which is created when missing.
            string outputDr = outPath + "bin" + Path.DirectorySeparatorChar;

            if (!System.IO.Directory.Exists(outputDr))
            {
                System.IO.Directory.CreateDirectory(outputDr);
            }

            // Any file not ending in ".ocx" is treated as a type library. ".ocx" files go through
            // the ActiveX importer.
            if (!qualifiedLibraryName.ToLower().EndsWith(".ocx"))
            {
                //Quicker
                try
                {
                    ImportSettings typeConverter = new ImportSettings();

                    typeConverter.PrimaryName = qualifiedLibraryName;
                    typeConverter.ReferenceDirectory = outputDr;

                    int retValue = TypeLibraryImporter.ImportTypeLibrary(typeConverter);

                    // A non-zero result counts as failure: a warning is reported, false is
                    // returned and nothing is registered.
                    if (retValue != 0)
                    {
                        ProjectConverter.ErrorReporter.ReportWarning("Unable to load typelib:" + inputValue);
                        return false;
                    }

                    // Each file listed by the importer is loaded, and its modules are added to
                    // importedModules. Their types are added by short name without the map rule.
                    foreach (string file in typeConverter.ReferencedFiles)
                    {
                        System.Reflection.Assembly t = null;
                        t = System.Reflection.Assembly.LoadFrom(file);
                        ///out the symbol console
                        if (ProjectConverter.ErrorReporter != null)
                        {
                            ProjectConverter.ErrorReporter.SetStatus("Importing " + System.IO.Path.GetFullPath(file));
                            ProjectConverter.ErrorReporter.AddAssembly(t);
                        }
                        System.Reflection.Module[] modules = t.GetModules();

                        for (int i = 0; i < modules.Length; i++)
                        {
                            importedModules.Add(modules[i]);
                            FillTypeList(modules[i], false);
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // classCreated is set before the import runs, so an ".ocx" input gives true even
                // if the import then throws.
                classCreated = true;

                AxImporter.Options i = new AxImporter.Options();
                i.outputDirectory = outputDr;
                i.genSources = false;
                i.silentMode = false;
                i.overwriteRCW = false;

                AxImporter converter = new AxImporter(i);

                converter.GenerateFromFile(new FileInfo(qualifiedLibraryName));

                string[] filesLoad = converter.GeneratedAssemblies;

                string file = null;

                for (int j = 0; j < filesLoad.Length; j++)
                {
                    System.Reflection.Assembly t = null;
                    file = filesLoad[j];
                    t = System.Reflection.Assembly.LoadFrom(file);

                    // Only the generated assembly whose path ends with the importer's output name
                    // is registered. Other generated assemblies are loaded but not added to any
                    // table.
                    if (file.EndsWith(i.outputName))
                    {
                        //this way we can convert by convention most of the cases
                        System.Reflection.Module[] modules = t.GetModules();

                        for (int x = 0; x < modules.Length; x++)
                        {
                            // These modules join the system module list, not importedModules, and
                            // their type names are stored with the two-character prefix dropped.
                            typeList_module.Add(modules[x]);
                            FillTypeList(modules[x], true);
                        }
                    }
                }
            }
        }
        catch
        {
            // Any exception ends the import, and the result is whatever classCreated held at that
            // moment.
            return classCreated;
        }
        return classCreated;
    }
}
#endregion
