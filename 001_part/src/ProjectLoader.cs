/*
 * Reads a Delphi project file and gathers what the conversion needs: main source, default
 * namespace and prefix, whether the personality is Delphi for .NET, and search paths, which go
 * straight to the owning converter. A .dproj is scanned two levels deep for property elements, and
 * any other file is read as a .bdsproj, which also yields the .pas file list, ASP pages with the
 * units they own, and DLL references. Call LoadProject first, then LoadReferences to load the
 * collected DLL paths through TypeRegistry. Load errors are logged through the converter and show
 * up only as LoadSucceeded being false.
 */
using System;
using System.Collections;
using System.Windows.Forms;

public class ProjectLoader
{
    #region Private Variables
    /// <summary>
    /// The constructor sets this path, and its ending decides which loader LoadProject uses.
    /// </summary>
    private string projectFile = null;
    /// <summary>
    /// Holds lower-cased .pas names from the .bdsproj file list in document order; a .dproj adds
    /// nothing here.
    /// </summary>
    private ArrayList pasFiles;
    /// <summary>
    /// Holds lower-cased .aspx, .asax and .ascx names from the .bdsproj file list, returned as is
    /// by GetAspFiles.
    /// </summary>
    private ArrayList aspFiles;
    /// <summary>
    /// Maps a lower-cased .pas name to its Parent attribute, kept in its written case, when that
    /// parent ends in .aspx, .asax or .ascx; IsAspxFile and GetCsExtension match against its keys.
    /// </summary>
    private Hashtable aspParents;

    private ProjectConverter converter;
    /// <summary>
    /// Holds the full paths of DLL references with Borland assemblies left out; duplicates are not
    /// removed.
    /// </summary>
    private ArrayList referencePaths;
    /// <summary>
    /// Stays null until LoadReferences reaches TypeRegistry.GetNamespaceInfos without an exception.
    /// </summary>
    private ArrayList loadedReferences;
    /// <summary>
    /// Only a .bdsproj ProjectType option sets this, so a .dproj project never counts as
    /// IsAspProject.
    /// </summary>
    private string projectType = null;
    private string mainSource = null;
    /// <summary>
    /// False by default, and left unchanged when the personality is absent or starts with neither
    /// known prefix.
    /// </summary>
    private bool isDelphiDotNet;
    private bool loadSucceeded = false;
    /// <summary>
    /// Null unless the project gives a non-blank value; the .dproj loader trims it, while the
    /// .bdsproj loader keeps surrounding spaces and turns only an all-blank value into null.
    /// </summary>
    private string defaultNamespace = null;
    /// <summary>
    /// Follows the same rules as defaultNamespace, read from dcc_namespace or the NamespacePrefix
    /// compiler entry.
    /// </summary>
    private string namespacePrefix = null;

    #endregion
    public ProjectLoader(string path, ProjectConverter owner)
    {
        projectFile=path;
        pasFiles=new ArrayList();
        aspFiles=new ArrayList();
        aspParents = new Hashtable();
        converter=owner;
        referencePaths=new ArrayList();
        loadSucceeded=false;
        defaultNamespace=null;
        loadedReferences=null;
    }
    public string DefaultNamespace
    {
        get {return(defaultNamespace);}
    }
    public string NamespacePrefix
    {
        get {return(namespacePrefix);}
    }
    public ArrayList LoadedReferences
    {
        get {return(loadedReferences);}
    }
    public ArrayList ReferencePaths
    {
        get{return(referencePaths);}
    }

    /// <summary>
    /// A reference that fails to load is logged and skipped, and the remaining references are
    /// still loaded before GetNamespaceInfos runs.
    /// </summary>
    public void LoadReferences()
    {
        try
        {
            foreach(string referencePath in referencePaths)
            {
                try
                {
                    // The success line is logged after the load returns, so a failing file
                    // produces only the failure line and the exception text.
                    TypeRegistry.LoadAssemblyFile(referencePath,converter);
                    converter.LogLine("Loading :"+referencePath);
                }
                catch (Exception ex)
                {
                    converter.LogLine("Loading "+referencePath+" failured ");
                    converter.LogLine(ex.ToString());
                }
            }
            // Runs even when every file failed; if this call throws, the outer handler logs it and
            // loadedReferences keeps its previous value, which is null on a first call.
            loadedReferences=TypeRegistry.GetNamespaceInfos();            
        }
        catch (Exception ex)
        {
            converter.LogLine("Loading references failured ");
            converter.LogLine(ex.ToString());
        }
    }
    /// <summary>
    /// Skips any assembly whose name starts with "borland." in any case; a null assembly name does
    /// not stop the file from being added.
    /// </summary>
    private void AddReference(string fileName, string assemblyName)
    {
        if (assemblyName!=null)
        {
            if (assemblyName.ToLower().StartsWith("borland."))
            {
                return;
            }
        }
        // GetFullPath resolves a relative name against the process working directory, not the
        // project folder: under working directory W, "lib\a.dll" becomes W\lib\a.dll.
        string fullPath = System.IO.Path.GetFullPath(fileName);
        referencePaths.Add(fullPath);
    }
    /// <summary>
    /// The ".dproj" test is case-sensitive, so a name ending in ".DPROJ" goes to the .bdsproj
    /// loader; the result is kept for LoadSucceeded.
    /// </summary>
    public void LoadProject()
    {
        if (projectFile.EndsWith(".dproj"))
        {
            loadSucceeded=LoadDproj();
        }
        else
        {
            loadSucceeded = LoadBdsproj();
        }
    }

    public string MainSource
    {
        get{return(mainSource);}
    }
    public bool IsDelphiDotNet
    {
        get{return(isDelphiDotNet);}
    }
    public bool LoadSucceeded
    {
        get{return(loadSucceeded);}
    }
    /// <summary>
    /// Matching is by suffix against the lower-cased keys, so a full path ending in webform1.pas
    /// matches the key webform1.pas, and any key matches every longer name that ends with it.
    /// </summary>
    public bool IsAspxFile(string fileName)
    {            
        fileName = fileName.ToLower();            
        foreach(string key in aspParents.Keys)
        {
            if (fileName.EndsWith(key))  
            {
                  return(true);
            }
        }
        return(false);
    }
    /// <summary>
    /// Takes the extension from the owning page: a unit whose parent is WebForm1.aspx gets
    /// ".aspx.cs", and a unit with no ASP parent gets ".cs". When several keys match, the first one
    /// met in Hashtable order wins.
    /// </summary>
    public string GetCsExtension(string fileName)
    {            
        fileName = fileName.ToLower();
        foreach(string key in aspParents.Keys)
        {
            if (fileName.EndsWith(key))  
            {                   
                return (System.IO.Path.GetExtension(aspParents[key].ToString()) + ".cs");
            }
        }
        return (".cs");
    }
    public bool IsAspProject
    {
        get
        {
            // The comparison ignores case, and a null projectType, as after any .dproj load, gives
            // false.
            if (projectType!=null)
            {
                if (projectType.ToLower().Equals("aspproject"))
                {
                    return(true);
                }
            }
            return (false);
        }
    }

    public ArrayList GetAspFiles()
    {
        return(aspFiles);
    }
    /// <summary>
    /// A missing file returns false without logging. Every child of every top-level element is
    /// checked, so when a setting occurs in several groups the last one wins, except that blank
    /// namespace values never replace an earlier one.
    /// </summary>
    private bool LoadDproj()
    {            
        if (!(System.IO.File.Exists(projectFile)))
        {
            return(false);
        }
        System.Xml.XmlDocument document;
        System.Xml.XmlNode root = null;
        string nodeName = null;
        string personality = null;
        try
        {
            if (converter.ConversionForm!=null) 
            {
                converter.SetStatusText("Loading "+projectFile);
            }
            document=new System.Xml.XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities named in
            // the file.
            document.XmlResolver=null;
            document.Load(projectFile);
            root=document.DocumentElement;
            nodeName = null;
            personality = null;
            if (root.HasChildNodes)
            {    
                foreach(System.Xml.XmlNode group in root.ChildNodes)
                {
                    if (group.HasChildNodes)
                    {
                        
                        foreach(System.Xml.XmlNode item in group.ChildNodes)
                        {
                            // Element names are lowered first, so the matches below ignore case.
                            nodeName=item.Name.ToLower();
                            if (nodeName.Equals("mainsource"))
                            {
                                mainSource = item.InnerText;
                            }
                            else if (nodeName.Equals("dcc_unitsearchpath"))
                            {
                                // Every occurrence is passed on, so search paths from several
                                // groups all reach the converter.
                                converter.AddSearchPaths(item.InnerText );
                            }
                            else if (nodeName.Equals("dcc_defaultnamespace"))
                            {
                                if (item.InnerText!=null)
                                {
                                    if (item.InnerText.Trim().Length > 0)
                                    {
                                        defaultNamespace = item.InnerText.Trim();
                                    }
                                }
                            }
                            else if (nodeName.Equals("dcc_namespace"))
                            {
                                if (item.InnerText!=null)
                                {
                                    if (item.InnerText.Trim().Length>0)
                                    {
                                        namespacePrefix=item.InnerText.Trim();
                                    }
                                }
                            }
                            else if (nodeName.Equals("borland.personality"))
                            {
                                personality=item.InnerText;
                            }
                        } 
                    }
                }
            }
            if (personality!=null)
            {
                string lowerPersonality = personality.ToLower();
                // A value beginning with "DelphiDotNet." in any case sets true, and one beginning
                // with "Delphi." sets false.
                if (lowerPersonality.StartsWith("delphidotnet."))
                {
                    isDelphiDotNet=true;
                }
                else if (lowerPersonality.StartsWith("delphi."))
                {
                    isDelphiDotNet=false;
                }

            }
            

        }
        catch (Exception ex)
        {
            converter.LogLine("Loading "+projectFile+" failured ");
            converter.LogLine(ex.ToString());
            return (false);
        }
        // Success only means the XML was read; a file with no MainSource still returns true and
        // leaves mainSource null.
        return(true);

    }
    /// <summary>
    /// Reads a .bdsproj in a fixed order. Personality and project type come first, because the
    /// personality text becomes the element name for the Source, Compiler and Directories lookups,
    /// and the file list comes last. Any exception, including one from a node that lacks an
    /// expected attribute, is logged and returns false, and values already set are kept.
    /// </summary>
    private bool LoadBdsproj()
    {
        if (!(System.IO.File.Exists(projectFile)))
        {
            return(false);
        }
        System.Xml.XmlDocument document;
        System.Xml.XmlNode root = null;
        System.Xml.XmlNode section = null;
        string name = null;
        System.Xml.XmlNode options = null;
        string personality = null;
        try
        {
            if (converter.ConversionForm!=null) 
            {
                converter.SetStatusText("Loading "+projectFile);
            }
            document=new System.Xml.XmlDocument();
            document.XmlResolver=null;
            document.Load(projectFile);
            root=document.DocumentElement;
            name = null;
            personality = null;
            if (root.HasChildNodes)
            {    
                // Only the first PersonalityInfo/Option element anywhere in the document is read.
                options = root.SelectSingleNode("//PersonalityInfo/Option");
                if (options!=null)
                {
                    if (options.HasChildNodes)
                    {
                        foreach(System.Xml.XmlNode option in options.ChildNodes)
                        {
                            // A child without a Name attribute makes this throw, and that fails
                            // the whole load.
                            name=option.Attributes["Name"].Value;
                            if (name!=null)
                            {
                                // These two names are compared case-sensitively, unlike the
                                // Compiler and Directories entries below.
                                if (name.Equals("Personality"))
                                {
                                    personality=option.InnerText;
                                    converter.LogLine(personality);
                                }
                                else if (name.Equals("ProjectType"))
                                {
                                    projectType=option.InnerText;
                                    converter.LogLine(projectType);
                                }
                            }                                
                        } 
                    }
                }
            
                if (personality!=null)
                {
                    string lowerPersonality = personality.ToLower();
                    if (lowerPersonality.StartsWith("delphidotnet."))
                    {
                        isDelphiDotNet=true;
                    }
                    else if (lowerPersonality.StartsWith("delphi."))
                    {
                        isDelphiDotNet=false;
                    }
                }
                // The personality text is used as an element name, so Delphi.Personality gives
                // //Delphi.Personality/Source. With no personality found, the path is "///Source",
                // which XPath rejects, so the load fails.
                section=root.SelectSingleNode("//" + personality + "/Source");
                if (section!=null)
                {
                    if (section.HasChildNodes)
                    {
                        foreach(System.Xml.XmlNode entry in section.ChildNodes)
                        {
                            if (entry.Attributes["Name"].Value!=null)
                            {
                                if (entry.Attributes["Name"].Value.Equals("MainSource"))
                                {
                                    mainSource = entry.InnerText;
                                    converter.LogLine(mainSource);
                                    // Stops at the first MainSource entry, so later ones are
                                    // ignored.
                                    break;
                                }
                            }
                        } 
                    }
                }
                section=null;
                section=root.SelectSingleNode("//" + personality + "/Compiler");
                if (section!=null)
                {
                    if (section.HasChildNodes)
                    {
                        foreach(System.Xml.XmlNode entry in section.ChildNodes)
                        {
                            if (entry.Attributes["Name"].Value!=null)
                            {
                                if (entry.Attributes["Name"].Value.ToLower().Equals("defaultnamespace"))
                                {
                                    // Kept untrimmed; only an all-blank value is turned into null.
                                    defaultNamespace = entry.InnerText;
                                    if (defaultNamespace!=null)
                                    {
                                        if (defaultNamespace.Trim().Length==0)
                                        {
                                            defaultNamespace=null;
                                        }
                                    }
                                    converter.LogLine("DefaultNamespace: "+defaultNamespace);
                                }
                                else if (entry.Attributes["Name"].Value.ToLower().Equals("namespaceprefix"))
                                {
                                    namespacePrefix = entry.InnerText;
                                    if (namespacePrefix!=null)
                                    {
                                        if (namespacePrefix.Trim().Length==0)
                                        {
                                            namespacePrefix=null;
                                        }
                                    }
                                    converter.LogLine("NamespacePrefix: "+namespacePrefix);
                                }
                            }
                        } 
                    }
                }
                section=null;
                section=root.SelectSingleNode("//" + personality + "/Directories");
                if (section!=null)
                {
                    if (section.HasChildNodes)
                    {
                        foreach(System.Xml.XmlNode entry in section.ChildNodes)
                        {
                            if (entry.Attributes["Name"].Value!=null)
                            {
                                if (entry.Attributes["Name"].Value.ToLower().Equals("searchpath"))
                                {
                                    // Every SearchPath entry is passed on and logged, not just the
                                    // first.
                                    converter.AddSearchPaths(entry.InnerText );
                                    converter.LogLine("SearchPath: "+entry.InnerText );
                                }
                            }
                        } 
                    }
                }
                options=null;
                System.Xml.XmlNodeList files =root.SelectNodes("//FileList/File");
                System.Xml.XmlAttribute parentAttribute=null;
                string parent=null;
                if (files!=null)
                {
                    if (files.Count>0)
                    {
                        foreach(System.Xml.XmlNode file in files)
                        {
                            name=file.Attributes["FileName"].Value;
                            if (name!=null)
                            {
                                // Each FileName is lower-cased before it is stored or tested, so
                                // every list and map key built here is lower-case.
                                name = name.ToLower();
                                converter.LogLine(name);
                                if (name.ToLower().EndsWith(".pas"))
                                {
                                    pasFiles.Add(name);
                                    // Only .pas files are checked for a Parent, and the link is
                                    // kept only for an ASP parent; a unit whose Parent is
                                    // WebForm1.aspx maps to "WebForm1.aspx" as written.
                                    parentAttribute=file.Attributes["Parent"];
                                    if (parentAttribute!=null)
                                    {
                                        parent=parentAttribute.Value;
                                        if (parent!=null)
                                        {
                                            if (parent.ToLower().EndsWith(".aspx") || parent.ToLower().EndsWith(".asax") || parent.ToLower().EndsWith(".ascx"))
                                            {
                                                aspParents[name]=parent;
                                            }
                                        }

                                    }
                                }
                                else if (name.EndsWith(".aspx") || name.EndsWith(".asax") || name.EndsWith(".ascx"))
                                {
                                    aspFiles.Add(name);
                                }
                                else if (name.EndsWith(".dll"))
                                {
                                    // A DLL entry with no AssemblyName attribute throws here and
                                    // fails the whole load; the name itself only decides whether a
                                    // Borland assembly is skipped.
                                    AddReference(name,file.Attributes["AssemblyName"].Value);
                                }
                            }
                        }
                    }
                }

            }
            
        }
        catch (Exception ex)
        {
            converter.LogLine("Loading "+projectFile+" failured ");
            converter.LogLine(ex.ToString());
            return false;
        }
        return true;

    }
}
