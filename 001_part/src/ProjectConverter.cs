/*
 * Drives a whole source-to-C# conversion run from a project file or a folder of .pas files. It
 * detects the mode, loads units, runs every unit through four ordered phases, writes a .csproj and
 * a report, then releases shared state. The constructor fixes the lowercased source and output
 * directories with a trailing separator. RunConversion first resolves the real main source and
 * search paths, then loads units into the `units` table, whose sorted keys drive both the phases
 * and the project writers. Logging goes to a debug.log opened at the start of each run and closed
 * at its end. The static mode flag is reset after each run.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Holds the state of one conversion run. Units look up shared data here by name, such as units,
/// types, search paths and assemblies. The methods of this class emit the resulting project file,
/// report and log.
/// </summary>
public class ProjectConverter
{
    /// <summary>
    /// `form` must be non-null, because progress and status updates all go through its
    /// UpdateControls. `outputPath` is created on disk if it does not exist yet.
    /// </summary>
    public ProjectConverter(string projectPath, string outputPath, ConversionProgressForm form)
    {
        // The collections are created before AddDefaultAssemblies runs, because that method adds
        // to Assemblies and would fail on a null list.
        Assemblies = new ArrayList();
        IncludedFiles = new ArrayList();
        searchPaths = new ArrayList();
        EmbeddedResources = new Hashtable();
        OutputNote = null;
        isProjectFile = true;
        this.AddDefaultAssemblies();
        // A path naming an existing directory switches to folder mode. Any other path, existing or
        // not, is treated as a project file, and a missing file is reported later by
        // RunConversion.
        ProjectPath = Path.GetFullPath(projectPath);
        if (Directory.Exists(ProjectPath))
        {
            isProjectFile = false;
        }
        else
        {
            isProjectFile = true;
        }
        conditionalDefines = null;
        ConversionForm = form;
        ProgressMaximum = 0;
        logWriter = null;
        // Taken from the path as passed in, before any main-source redirect that LoadProjectFile
        // may apply to ProjectPath.
        ProjectName = Path.GetFileNameWithoutExtension(projectPath);


        if (!Directory.Exists(outputPath))
        { Directory.CreateDirectory(outputPath); }

        OutputDirectory = Path.GetFullPath(outputPath);
        if (!OutputDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            OutputDirectory = OutputDirectory + Path.DirectorySeparatorChar;
        }
        // For a project file this is its folder, for example "C:\Proj\App.dpr" gives "c:\proj\".
        // For a folder path it is the parent folder, for example "C:\Src\Units" gives "c:\src\".
        SourceDirectory = Path.GetDirectoryName(ProjectPath);
        if (!SourceDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            SourceDirectory = SourceDirectory + Path.DirectorySeparatorChar;
        }
        // Both directories are lowercased so they compare consistently with the lowercased
        // search-path entries and unit keys used elsewhere.
        OutputDirectory = OutputDirectory.ToLower();
        SourceDirectory = SourceDirectory.ToLower();
        return;
    }

    /// <summary>
    /// Runs one full conversion. It opens the log, detects the mode, loads units, and runs the four
    /// phases in order over every unit. It then writes the project and the report, releases state,
    /// and finally marks the form as done. Exceptions are logged rather than rethrown, so the form
    /// always reaches the finished state, except on the missing-project early return.
    /// </summary>
    public void RunConversion()
    {
        try
        {
            // The log is opened first so every later LogLine call in this run has a writer.
            this.OpenLog();
            ConfigLoader.LoadConfig();
            if (isProjectFile)
            {
                string lowerPath = ProjectPath.ToLower();
                // A .bdsproj or .dproj is parsed directly. With useMainSource set, ProjectPath is
                // redirected to the main source file the project names, so everything below works
                // on that source file.
                if (lowerPath.EndsWith(".bdsproj") || lowerPath.EndsWith(".dproj"))
                {
                    this.LoadProjectFile(ProjectPath, true);
                    this.AddEnvironmentSearchPaths();
                }
                else if (lowerPath.EndsWith(".dpk") || lowerPath.EndsWith(".dpr"))
                {
                    this.LoadProjectForSource(ProjectPath);
                    this.AddEnvironmentSearchPaths();
                }
                else
                {
                    // Any other extension, for example a single .pas file, is treated as .NET-mode
                    // input.
                    IsDelphiNetMode = true;
                }
            }
            // Logged here because the mode is only final after the detection steps above.
            this.LogConversionMode();
            if (!isProjectFile)
            {
                // Only the top level of the folder is scanned, with no recursion into subfolders.
                string[] pasFiles = Directory.GetFiles(ProjectPath, "*.pas");
                foreach (string pasFile in pasFiles)
                {
                    // The full file path is the lookup key, so a file is loaded only when no unit
                    // is registered under that lowercased path yet. mainUnit ends up holding the
                    // last unit looked up or loaded.
                    mainUnit = this.FindUnit(pasFile);
                    if (mainUnit == null)
                    {
                        mainUnit = new UnitConverter(this, pasFile);
                        mainUnit.Load();
                    }
                }
                // FindUnit creates the `units` table on its first call, so the table is non-null
                // here whenever at least one .pas file was found.
                if (units != null)
                {
                    sortedUnitNames = new ArrayList();
                    string[] unitNames = new string[units.Keys.Count];
                    units.Keys.CopyTo(unitNames, 0);
                    foreach (string unitName in unitNames)
                    {
                        // Keys are already lowercase from RegisterUnit. Sorting fixes the order in
                        // which every phase and project writer visits the units.
                        sortedUnitNames.Add(unitName.ToLower());
                    }
                    sortedUnitNames.Sort();
                }
                // The four phases run back to back over all units, so every unit finishes Analyze
                // before any unit starts Convert, and so on through WriteOutput and Finish.
                this.RunPhaseOne();
                this.RunPhaseTwo();
                this.RunPhaseThree();
                this.RunPhaseFour();
            }
            else
            {
                // A missing project file shows an error and returns early. This path skips the
                // project writing, the report and the final "Done" update of the form, but still
                // resets the static mode and closes the log.
                if (!File.Exists(ProjectPath))
                {
                    ConversionForm.UpdateControls(delegate
                    {
                        MessageBox.Show(ConversionForm, "Cannot find project file: " + ProjectPath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        ConversionForm.titleLabel.Text = "Cannot find project file: " + ProjectPath;
                        ConversionForm.cancelButton.Text = "Close";
                        ConversionForm.Cursor = Cursors.Default;
                    }, true);
                    IsDelphiNetMode = false;
                    this.CloseLogWriter();
                    return;
                }
                if (!IsDelphiNetMode)
                {
                    // Swaps the last three characters of the extension, for example
                    // "c:\proj\app.dpr" becomes "c:\proj\app.dof". The options file is read only
                    // for Win32-mode projects.
                    optionsFilePath = ProjectPath.Substring(0, ProjectPath.Length - 3) + "dof";
                    this.LoadOptionsFile();
                }
                // The main project source becomes the root unit, and its Load is expected to pull
                // in the units it uses.
                mainUnit = new UnitConverter(this, ProjectPath);
                try
                {
                    mainUnit.Load();
                    // The progress bar maximum is set from whatever ProgressMaximum holds once
                    // loading has finished.
                    ConversionForm.UpdateControls(delegate { ConversionForm.progressBar.Maximum = ProgressMaximum; }, true);
                    if (units != null)
                    {
                        sortedUnitNames = new ArrayList();
                        string[] unitNames = new string[units.Keys.Count];
                        units.Keys.CopyTo(unitNames, 0);
                        foreach (string unitName in unitNames)
                        {
                            sortedUnitNames.Add(unitName.ToLower());
                        }
                        sortedUnitNames.Sort();
                    }
                    this.RunPhaseOne();
                    this.RunPhaseTwo();
                    this.RunPhaseThree();
                    this.RunPhaseFour();
                }
                catch (Exception exception)
                {
                    // Load and phase failures go to the static ErrorReporter unit. Execution then
                    // continues to project writing with whatever units were produced.
                    ErrorReporter.Log(exception.ToString());
                    ErrorReporter.ReportError(exception.Message);
                }
            }
            try
            {
                // Only project-file mode produces a .csproj. Folder mode goes straight to the
                // report.
                if (isProjectFile)
                {
                    // The ConfigLoader flags pick the project format. When the modern runtime is
                    // targeted but none of the version flags is set, no project file is written.
                    if (ConfigLoader.TargetsModernRuntime)
                    {
                        if (ConfigLoader.TargetsVersion2)
                        {
                            this.WriteVs2005Project();
                        }
                        else if (ConfigLoader.TargetsVersion3)
                        {
                            this.WriteVs2008Project();
                        }
                        else if (ConfigLoader.TargetsVersion4)
                        {
                            this.WriteVs2010Project();
                        }
                    }
                    else
                    {
                        this.WriteVs2003Project();
                    }
                    // Extra project files are copied only when a project file was loaded and
                    // reports itself as an ASP project.
                    if ((activeProject != null) && (copyProjectFiles && activeProject.IsAspProject))
                    {
                        this.CopyActiveProjectFiles();
                    }
                }
                // The report is written before ReleaseResources, because the report walks `units`
                // and TypeRegistry, which ReleaseResources clears.
                this.WriteReport();
                this.ReleaseResources();
            }
            catch (Exception exception2)
            {
                this.LogLine(exception2.ToString());
            }
        }
        catch (Exception exception3)
        {
            this.LogLine(exception3.ToString());
        }
        // The form is switched to its finished state after any logged exception as well, and the
        // progress bar is forced to full.
        ConversionForm.UpdateControls(delegate
        {
            ConversionForm.titleLabel.Text = "Done ";
            ConversionForm.cancelButton.Text = "Close";
            ConversionForm.progressBar.Value = ConversionForm.progressBar.Maximum;
            ConversionForm.Cursor = Cursors.Default;
            ConversionForm.reportButton.Enabled = true;
            ConversionForm.Refresh();
        }, false);
        // The static mode flag and the loaded project are reset so the next run starts from the
        // same defaults.
        IsDelphiNetMode = false;
        activeProject = null;
        this.CloseLogWriter();
    }

    /// <summary>
    /// Adds extra search paths from the D2CSearchPath environment variable, when it is set, using
    /// the same rules as AddSearchPaths.
    /// </summary>
    private void AddEnvironmentSearchPaths()
    {
        string environmentVariable = Environment.GetEnvironmentVariable("D2CSearchPath");
        if (environmentVariable != null)
        {
            this.LogLine(" D2CSearchPath: " + environmentVariable);
            this.AddSearchPaths(environmentVariable);
        }
    }

    /// <summary>
    /// Sets IsDelphiNetMode by scanning up to the first 100 lines of the file for any of four
    /// trimmed line prefixes that mark .NET source. If the file is missing, the mode is left
    /// unchanged. If no marker is found or reading fails, the mode is set to false.
    /// </summary>
    private void DetectDelphiNetSource(string sourceFile)
    {
        if (!File.Exists(sourceFile))
        {
            return;
        }

        bool isDotNet = false;
        StreamReader reader = null;
        try
        {
            FileInfo info = new FileInfo(sourceFile);
            reader = new StreamReader(info.OpenRead(), Encoding.Default);
            int lineCount = 0;

            string line = null;
            while ((line = reader.ReadLine()) != null)
            {
                lineCount++;
                if (lineCount > 100)
                {

                    break;

                }
                // Leading whitespace is removed so indented markers are still recognized.
                line = line.Trim();

                if (line.StartsWith("[assembly:"))
                {
                    isDotNet = true;
                    break;
                }
                if (line.StartsWith("{%DelphiDotNetAssemblyCompiler"))
                {
                    isDotNet = true;
                    break;
                }
                if (line.StartsWith("{$REGION"))
                {
                    isDotNet = true;
                    break;
                }
                if (line.StartsWith("[STAThread]"))
                {
                    isDotNet = true;
                    break;
                }
            }
        }
        catch (Exception exception)
        {
            this.LogLine("Loading " + sourceFile + " failured. ");
            this.LogLine(exception.ToString());
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
        }

        // Assigned after the reader is closed. A read error part-way through counts as no marker
        // found unless one was already seen.
        IsDelphiNetMode = isDotNet;
    }

    /// <summary>
    /// Looks for a project file beside a .dpk or .dpr source, trying .bdsproj before .dproj. When
    /// that project loads and names this same file as its main source, the project decides the
    /// mode. Otherwise the mode falls back to DetectDelphiNetSource, and with no project file at
    /// all it becomes Win32.
    /// </summary>
    private void LoadProjectForSource(string sourceFile)
    {
        if (!File.Exists(sourceFile))
        {
            return;
        }
        // Both candidates use the lowercased SourceDirectory plus the source's own base name, for
        // example "c:\proj\" + "App" + ".bdsproj".
        string bdsprojFile = SourceDirectory + Path.GetFileNameWithoutExtension(sourceFile) + ".bdsproj";
        string dprojFile = SourceDirectory + Path.GetFileNameWithoutExtension(sourceFile) + ".dproj";

        if (File.Exists(bdsprojFile))
        {
            // useMainSource is false, so ProjectPath is not redirected, and a project naming a
            // different main source returns false here.
            bool loaded = this.LoadProjectFile(bdsprojFile, false);
            if (!loaded)
            {
                this.DetectDelphiNetSource(sourceFile);
            }
            return;
        }
        if (File.Exists(dprojFile))
        {
            bool loaded2 = this.LoadProjectFile(dprojFile, false);
            if (!loaded2)
            {
                this.DetectDelphiNetSource(sourceFile);
            }
            return;
        }

        // With neither project file present, the source is treated as Win32 without scanning it.
        IsDelphiNetMode = false;
        
    }

    /// <summary>
    /// Loads a project file through ProjectLoader. It returns false when the file is missing or
    /// fails to load. When the project names a different main source than ProjectPath and
    /// useMainSource is false, it also returns false. Even then activeProject and the mode stay as
    /// set by the successful load.
    /// </summary>
    private bool LoadProjectFile(string projectFile, bool useMainSource)
    {
        if (!File.Exists(projectFile))
        {
            return false;
        }
        ProjectLoader loader = new ProjectLoader(projectFile, this);
        loader.LoadProject();
        if (loader.LoadSucceeded)
        {
            // References are loaded only after a successful parse, and the loader becomes the
            // active project that the ActiveProject* members read from.
            loader.LoadReferences();
            activeProject = loader;
            IsDelphiNetMode = loader.IsDelphiDotNet;
            string mainSource = loader.MainSource;
            if (mainSource != null)
            {
                mainSource = mainSource.Trim();
                if (useMainSource)
                {
                    // The trimmed main-source name is joined to the lowercased SourceDirectory,
                    // for example "c:\proj\" + "App.dpr".
                    ProjectPath = SourceDirectory + mainSource;
                    return true;
                }
                string fileName = Path.GetFileName(ProjectPath);
                // The comparison ignores case and uses only file names, so "APP.DPR" matches
                // "c:\proj\app.dpr". A null MainSource skips the check and counts as a match.
                if (!mainSource.ToLower().Equals(fileName.ToLower()))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a value from the main unit's IdentifierMap as a string, or null in folder mode,
    /// before a main unit exists, or when the key is absent. The main unit must be a UnitConverter
    /// for the cast to hold.
    /// </summary>
    public string LookupUnitSetting(string key)
    {
        if (isProjectFile && (mainUnit != null))
        {
            Hashtable identifierMap = ((UnitConverter) mainUnit).IdentifierMap;
            if ((identifierMap != null) && identifierMap.ContainsKey(key))
            {
                return identifierMap[key].ToString();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads the options file line by line. A "Conditionals=" line replaces conditionalDefines and
    /// each "SearchPath=" line appends to searchPaths. "UnitAliases=" lines and all other lines are
    /// ignored. A missing file is skipped silently, and read errors are logged by message only.
    /// </summary>
    private void LoadOptionsFile()
    {
        try
        {
            FileInfo fileInfo = new FileInfo(optionsFilePath);
            StreamReader reader;
            if (fileInfo!=null && fileInfo.Exists)
            {

                reader = new StreamReader(fileInfo.OpenRead(), Encoding.Default);
                string line = null;

                line = reader.ReadLine();

                while (line != null)
                {

                    // Prefix tests are case-sensitive and check only the start of the untrimmed
                    // line.
                    if (!line.StartsWith("UnitAliases="))
                    {
                        if (line.StartsWith("Conditionals="))
                        {
                            this.ParseConditionals(line);
                        }
                        else if (line.StartsWith("SearchPath="))
                        {
                            this.ParseSearchPath(line);

                        }
                    }

                    line = reader.ReadLine();
                }
                reader.Close();
            }
        }
        catch (Exception exception)
        {
            this.LogLine(exception.Message);
        }
    }

    /// <summary>
    /// Appends each ';'-separated entry after the "SearchPath=" prefix, lowercased. Unlike
    /// AddSearchPaths, entries starting with '$' are kept. For example
    /// "SearchPath=C:\Lib;..\Common" adds "c:\lib" and "..\common".
    /// </summary>
    private void ParseSearchPath(string line)
    {
        line = line.ToLower().Trim();
        // The text is lowercased before the cut, which is still correct because lowercasing keeps
        // the prefix length of 11 characters.
        line = line.Substring("SearchPath=".Length);
        foreach (string path in line.Split(new char[] { ';' }))
        {
            searchPaths.Add(path.ToLower());
        }
    }

    /// <summary>
    /// Null or blank input adds nothing. Only the whole string is trimmed, so in "c:\a; c:\b" the
    /// second entry keeps its leading space. Entries beginning with '$' are dropped.
    /// </summary>
    public void AddSearchPaths(string paths)
    {
        if ((paths != null) && (paths.Trim().Length != 0))
        {
            paths = paths.ToLower().Trim();
            foreach (string path in paths.Split(new char[] { ';' }))
            {
                if (!path.StartsWith("$"))
                {
                    searchPaths.Add(path.ToLower());
                }
            }
        }
    }

    /// <summary>
    /// Moves a file into targetDirectory only when its lowercased directory exactly equals a
    /// search-path entry. The match is by plain string equality, so "c:\lib\x.pas" matches the
    /// entry "c:\lib" but not "c:\lib\". Any other path is returned unchanged.
    /// </summary>
    public string ResolveLibraryPath(string filePath, string targetDirectory)
    {
        string directoryName = Path.GetDirectoryName(filePath);
        directoryName = directoryName.ToLower();
        foreach (string searchPath in searchPaths)
        {
            if (directoryName.Equals(searchPath))
            {
                return Path.Combine(targetDirectory, Path.GetFileName(filePath));
            }
        }
        return filePath;
    }

    /// <summary>
    /// Always places the file name under targetDirectory, whatever the search paths hold.
    /// </summary>
    public string CombineWithOutputDir(string filePath, string targetDirectory)
    {
        string directoryName = Path.GetDirectoryName(filePath);
        directoryName = directoryName.ToLower();
        return Path.Combine(targetDirectory, Path.GetFileName(filePath));
    }

    /// <summary>
    /// Returns the first search-path entry, in insertion order, that contains the file. On a miss
    /// foundPath is left untouched. Relative entries are resolved against the process's current
    /// directory by File.Exists.
    /// </summary>
    public bool TryFindSearchFile(string fileName, ref string foundPath)
    {
        foreach (string searchPath in searchPaths)
        {
            string path = Path.Combine(searchPath, fileName);
            if (File.Exists(path))
            {
                foundPath = path;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stores the define list after "Conditionals=" with its case kept. It is later written into
    /// the DefineConstants of the older project formats.
    /// </summary>
    private void ParseConditionals(string line)
    {
        line = line.Trim();
        line = line.Substring("Conditionals=".Length);
        conditionalDefines = line;
    }

    /// <summary>
    /// Builds a ToolsVersion 4.0 MSBuild project targeting the v4.0 client profile and writes it as
    /// &lt;project base name&gt;.csproj in the output directory. References come from Assemblies,
    /// compile items from the sorted unit names, then embedded resources and the _delphi2cs.htm
    /// preview item are added.
    /// </summary>
    private void WriteVs2010Project()
    {
        // OutputDirectory already ends in a separator, so the name holds a doubled separator.
        // Path.GetFullPath below normalizes it when the file is written.
        string projectFile = OutputDirectory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(ProjectPath) + ".csproj";
        string mainAssemblyName = mainUnit.UnitName;
        StringBuilder builder = new StringBuilder();
        builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?> \r\n");
        builder.Append("<Project ToolsVersion=\"4.0\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n");
        builder.Append("  <PropertyGroup>\r\n");
        builder.Append("      <Configuration Condition=\" '$(Configuration)' == '' \">Debug</Configuration>\r\n");
        builder.Append("      <Platform Condition=\" '$(Platform)' == '' \">AnyCPU</Platform>\r\n");
        builder.Append("      <ProductVersion>8.0.30703</ProductVersion>\r\n");
        builder.Append("      <SchemaVersion>2.0</SchemaVersion>\r\n");
        // A fresh GUID is generated on every run. The "B" format adds braces and ToUpper
        // uppercases its hex digits.
        string projectGuid = Guid.NewGuid().ToString("B");
        builder.Append("      <ProjectGuid>").Append(projectGuid.ToUpper()).Append("</ProjectGuid>\r\n");
        // The comparison is case-sensitive. A "program" unit yields a WinExe with its qualified
        // name as the startup object, and any other kind yields a Library.
        if (mainUnit.UnitKind.Equals("program"))
        {
            builder.Append("      <OutputType>WinExe</OutputType>\r\n");
            builder.Append("      <StartupObject>").Append(mainUnit.UnitsQualifiedName).Append("</StartupObject>\r\n");
        }
        else
        {
            builder.Append("      <OutputType>Library</OutputType>\r\n");
        }
        builder.Append("      <AppDesignerFolder>Properties</AppDesignerFolder>\r\n");
        // RootNamespace and AssemblyName both come from the main unit's Namespace in this format.
        builder.Append("      <RootNamespace>").Append(mainUnit.Namespace).Append("</RootNamespace>\r\n");
        builder.Append("      <AssemblyName>").Append(mainUnit.Namespace).Append("</AssemblyName>\r\n");
        builder.Append("      <TargetFrameworkVersion>v4.0</TargetFrameworkVersion>\r\n");
        builder.Append("      <TargetFrameworkProfile>Client</TargetFrameworkProfile>\r\n");
        builder.Append("      <FileAlignment>512</FileAlignment>\r\n");
        builder.Append("</PropertyGroup>\r\n");
        builder.Append("<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \">\r\n");
        builder.Append("      <PlatformTarget>AnyCPU</PlatformTarget>\r\n");
        builder.Append("      <DebugSymbols>true</DebugSymbols>\r\n");
        builder.Append("      <DebugType>full</DebugType>\r\n");
        builder.Append("      <Optimize>false</Optimize>\r\n");
        builder.Append("      <OutputPath>bin\\Debug\\</OutputPath>\r\n");
        builder.Append("      <DefineConstants>DEBUG;TRACE</DefineConstants>\r\n");
        builder.Append("      <ErrorReport>prompt</ErrorReport>\r\n");
        builder.Append("      <WarningLevel>4</WarningLevel>\r\n");
        builder.Append("</PropertyGroup>\r\n");
        builder.Append("<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \">\r\n");
        builder.Append("      <PlatformTarget>AnyCPU</PlatformTarget>\r\n");
        builder.Append("      <DebugType>pdbonly</DebugType>\r\n");
        builder.Append("      <Optimize>true</Optimize>\r\n");
        builder.Append("      <OutputPath>bin\\Release\\</OutputPath>\r\n");
        builder.Append("      <DefineConstants>TRACE</DefineConstants>\r\n");
        builder.Append("      <ErrorReport>prompt</ErrorReport>\r\n");
        builder.Append("      <WarningLevel>4</WarningLevel>\r\n");
        builder.Append("</PropertyGroup>\r\n");
        builder.Append("<ItemGroup>\r\n");
        builder.Append("      <Reference Include=\"System\" />\r\n");
        builder.Append("      <Reference Include=\"System.Core\" />\r\n");
        builder.Append("      <Reference Include=\"System.Xml.Linq\" />\r\n");
        builder.Append("      <Reference Include=\"System.Data\" />\r\n");
        builder.Append("      <Reference Include=\"System.Xml\" />\r\n");
        string referenceName = null;
        foreach (Assembly assembly in Assemblies)
        {
            referenceName = assembly.GetName(true).Name;
            // mscorlib, System and System.Xml are skipped so they are not listed a second time
            // after the fixed references above.
            if (!((referenceName.Equals("mscorlib") || referenceName.Equals("System")) || referenceName.Equals("System.Xml")))
            {
                // Names under System. or Microsoft. are referenced by name alone. Any other
                // assembly gets a HintPath to the location it was loaded from.
                if (referenceName.StartsWith("System.") || referenceName.StartsWith("Microsoft."))
                {
                    builder.Append("      <Reference Include=\"").Append(referenceName).Append("\" />\r\n");
                }
                else
                {
                    builder.Append("      <Reference Include=\"").Append(referenceName).Append("\">\r\n");
                    builder.Append("            <Name>").Append(referenceName).Append("</Name>\r\n");
                    builder.Append("             <HintPath>").Append(assembly.Location).Append("</HintPath>\r\n");
                    builder.Append("      </Reference>\r\n");
                }
            }
        }
        builder.Append("</ItemGroup>\r\n");
        builder.Append("<ItemGroup>\r\n");
        {
            IConversionHost unit = null;
            // sortedUnitNames is null when no units were registered, and then no compile items are
            // emitted.
            if (sortedUnitNames != null)
            {
                foreach (string unitName in sortedUnitNames)
                {
                    unit = this.FindUnit(unitName);
                    // Units with a null or blank OutputPathName produce no compile item.
                    if (((unit != null) && (unit.OutputPathName != null)) && (unit.OutputPathName.Trim().Length != 0))
                    {
                        builder.Append("      <Compile Include= \"").Append(unit.OutputPathName).Append("\">\r\n");
                        // A unit with a RelativeOutputPath is marked as a Form, and that second
                        // file is added as a separate compile item nested under the main file
                        // through DependentUpon.
                        if (unit.RelativeOutputPath != null)
                        {
                            builder.Append("            <SubType>Form</SubType>\r\n");
                        }
                        else
                        {
                            builder.Append("            <SubType>Code</SubType>\r\n");
                        }
                        builder.Append("      </Compile> ").Append("\r\n");
                        if (unit.RelativeOutputPath != null)
                        {
                            builder.Append("      <Compile Include= \"").Append(unit.RelativeOutputPath).Append("\">\r\n");
                            builder.Append("             <DependentUpon>").Append(unit.OutputPathName).Append("</DependentUpon>\r\n");
                            builder.Append("      </Compile> ").Append("\r\n");
                        }
                    }
                }
            }
            if (EmbeddedResources != null)
            {
                // Each key is the resource file and its value the file it is nested under. The
                // order follows the Hashtable's enumeration.
                foreach (string resourceName in EmbeddedResources.Keys)
                {
                    builder.Append("      <EmbeddedResource Include=\"").Append(resourceName).Append("\">\r\n");
                    builder.Append("             <DependentUpon>" + EmbeddedResources[resourceName].ToString() + "</DependentUpon>\r\n");
                    builder.Append("      </EmbeddedResource>").Append("\r\n");
                }
            }

            builder.Append("      <None Include=\"_delphi2cs.htm\">\r\n");
            builder.Append("            <SubType>Preview</SubType>\r\n");
            builder.Append("      </None>\r\n");
            builder.Append("</ItemGroup>\r\n");

            builder.Append("<Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\r\n");
            builder.Append("<!-- To modify your build process, add your task inside one of the targets below and uncomment it. \r\n");
            builder.Append("       Other similar extension points exist, see Microsoft.Common.targets.\r\n");
            builder.Append("      <Target Name=\"BeforeBuild\">\r\n");
            builder.Append("      </Target>\r\n");
            builder.Append("     <Target Name=\"AfterBuild\">\r\n" );
            builder.Append("     </Target>\r\n");
            builder.Append("-->\r\n");
            builder.Append("</Project>\r\n");
            
            string path = null;
            
            {
                {
                    // Any existing file is deleted and rewritten. Any failure is swallowed without
                    // logging, and the status text is updated only on success.
                    try
                    {
                        path = Path.GetFullPath(projectFile);
                        FileInfo info = new FileInfo(path);
                        if (info.Exists)
                        {
                            info.Delete();
                        }
                        StreamWriter writer = info.CreateText();
                        writer.Write(builder.ToString());
                        writer.Close();
                        this.SetStatusText("Creating " + Path.GetFileName(path));
                        builder = null;
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a ToolsVersion 3.5 MSBuild project targeting v3.5. It follows the same item layout as
    /// WriteVs2010Project but has fewer fixed references, marks System.Core as requiring 3.5, and
    /// has no PlatformTarget settings.
    /// </summary>
    private void WriteVs2008Project()
    {
        string projectFile = OutputDirectory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(ProjectPath) + ".csproj";
        string mainAssemblyName = mainUnit.UnitName;
        StringBuilder builder = new StringBuilder();
        builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?> \r\n");
        builder.Append("<Project ToolsVersion=\"3.5\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n");
        builder.Append("  <PropertyGroup>\r\n");
        builder.Append("      <Configuration Condition=\" '$(Configuration)' == '' \">Debug</Configuration>\r\n");
        builder.Append("      <Platform Condition=\" '$(Platform)' == '' \">AnyCPU</Platform>\r\n");
        builder.Append("      <ProductVersion>9.0.21022</ProductVersion>\r\n");
        builder.Append("      <SchemaVersion>2.0</SchemaVersion>\r\n");
        string projectGuid = Guid.NewGuid().ToString("B");
        builder.Append("      <ProjectGuid>").Append(projectGuid.ToUpper()).Append("</ProjectGuid>\r\n");
        // Case-sensitive "program" check: WinExe with a startup object, otherwise Library.
        if (mainUnit.UnitKind.Equals("program"))
        {
            builder.Append("      <OutputType>WinExe</OutputType>\r\n");
            builder.Append("      <StartupObject>").Append(mainUnit.UnitsQualifiedName).Append("</StartupObject>\r\n");
        }
        else
        {
            builder.Append("      <OutputType>Library</OutputType>\r\n");
        }
        builder.Append("      <AppDesignerFolder>Properties</AppDesignerFolder>\r\n");
        builder.Append("      <RootNamespace>").Append(mainUnit.Namespace).Append("</RootNamespace>\r\n");
        builder.Append("      <AssemblyName>").Append(mainUnit.Namespace).Append("</AssemblyName>\r\n");
        builder.Append("      <TargetFrameworkVersion>v3.5</TargetFrameworkVersion>\r\n");
        builder.Append("      <FileAlignment>512</FileAlignment>\r\n");
        builder.Append("</PropertyGroup>\r\n");
        builder.Append("<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \">\r\n");
        builder.Append("      <DebugSymbols>true</DebugSymbols>\r\n");
        builder.Append("      <DebugType>full</DebugType>\r\n");
        builder.Append("      <Optimize>false</Optimize>\r\n");
        builder.Append("      <OutputPath>bin\\Debug\\</OutputPath>\r\n");
        builder.Append("      <DefineConstants>DEBUG;TRACE</DefineConstants>\r\n");
        builder.Append("      <ErrorReport>prompt</ErrorReport>\r\n");
        builder.Append("      <WarningLevel>4</WarningLevel>\r\n");
        builder.Append("</PropertyGroup>\r\n");
        builder.Append("<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \">\r\n");
        builder.Append("      <DebugType>pdbonly</DebugType>\r\n");
        builder.Append("      <Optimize>true</Optimize>\r\n");
        builder.Append("      <OutputPath>bin\\Release\\</OutputPath>\r\n");
        builder.Append("      <DefineConstants>TRACE</DefineConstants>\r\n");
        builder.Append("      <ErrorReport>prompt</ErrorReport>\r\n");
        builder.Append("      <WarningLevel>4</WarningLevel>\r\n");
        builder.Append("</PropertyGroup>\r\n");
        builder.Append("<ItemGroup>\r\n");
        builder.Append("      <Reference Include=\"System\" />\r\n");
        builder.Append("      <Reference Include=\"System.Core\">\r\n");
        builder.Append("            <RequiredTargetFramework>3.5</RequiredTargetFramework>\r\n");
        builder.Append("      </Reference>\r\n");
        builder.Append("      <Reference Include=\"System.Xml\" />\r\n");
        string referenceName = null;
        foreach (Assembly assembly in Assemblies)
        {
            referenceName = assembly.GetName(true).Name;
            // The same filter as the 4.0 writer: mscorlib, System and System.Xml are left out of
            // the assembly loop.
            if (!((referenceName.Equals("mscorlib") || referenceName.Equals("System")) || referenceName.Equals("System.Xml")))
            {
                if (referenceName.StartsWith("System.") || referenceName.StartsWith("Microsoft."))
                {
                    builder.Append("      <Reference Include=\"").Append(referenceName).Append("\" />\r\n");
                }
                else
                {
                    builder.Append("      <Reference Include=\"").Append(referenceName).Append("\">\r\n");
                    builder.Append("            <Name>").Append(referenceName).Append("</Name>\r\n");
                    builder.Append("             <HintPath>").Append(assembly.Location).Append("</HintPath>\r\n");
                    builder.Append("      </Reference>\r\n");
                }
            }
        }
        builder.Append("</ItemGroup>\r\n");
        builder.Append("<ItemGroup>\r\n");
        {
            IConversionHost unit = null;
            if (sortedUnitNames != null)
            {
                // Compile items are listed in sorted unit-name order, each Form unit followed by
                // its dependent second file.
                foreach (string unitName in sortedUnitNames)
                {
                    unit = this.FindUnit(unitName);
                    if (((unit != null) && (unit.OutputPathName != null)) && (unit.OutputPathName.Trim().Length != 0))
                    {
                        builder.Append("      <Compile Include= \"").Append(unit.OutputPathName).Append("\">\r\n");
                        if (unit.RelativeOutputPath != null)
                        {
                            builder.Append("            <SubType>Form</SubType>\r\n");
                        }
                        else
                        {
                            builder.Append("            <SubType>Code</SubType>\r\n");
                        }
                        builder.Append("      </Compile> ").Append("\r\n");
                        if (unit.RelativeOutputPath != null)
                        {
                            builder.Append("      <Compile Include= \"").Append(unit.RelativeOutputPath).Append("\">\r\n");
                            builder.Append("             <DependentUpon>").Append(unit.OutputPathName).Append("</DependentUpon>\r\n");
                            builder.Append("      </Compile> ").Append("\r\n");
                        }
                    }
                }
            }
            if (EmbeddedResources != null)
            {
                foreach (string resourceName in EmbeddedResources.Keys)
                {
                    builder.Append("      <EmbeddedResource Include=\"").Append(resourceName).Append("\">\r\n");
                    builder.Append("             <DependentUpon>" + EmbeddedResources[resourceName].ToString() + "</DependentUpon>\r\n");
                    builder.Append("      </EmbeddedResource>").Append("\r\n");
                }
            }

            builder.Append("      <None Include=\"_delphi2cs.htm\">\r\n");
            builder.Append("            <SubType>Preview</SubType>\r\n");
            builder.Append("      </None>\r\n");

            builder.Append("</ItemGroup>\r\n");
            builder.Append("<Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\r\n");
            builder.Append("</Project>\r\n");


            string path = null;
            {
                {
                    // Failures are swallowed silently, and the status line changes only after a
                    // successful write.
                    try
                    {
                        path = Path.GetFullPath(projectFile);
                        FileInfo info = new FileInfo(path);
                        if (info.Exists)
                        {
                            info.Delete();
                        }
                        StreamWriter writer = info.CreateText();
                        writer.Write(builder.ToString());
                        writer.Close();
                        this.SetStatusText("Creating " + Path.GetFileName(path));
                        builder = null;
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds an MSBuild project without a ToolsVersion attribute. AssemblyName and RootNamespace
    /// come from the main unit's UnitName, and both configurations take their DefineConstants from
    /// the options file. Every compile item is marked Code, including files that have a dependent
    /// second file.
    /// </summary>
    private void WriteVs2005Project()
    {
        string projectFile = OutputDirectory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(ProjectPath) + ".csproj";
        string assemblyName = mainUnit.UnitName;
        StringBuilder builder = new StringBuilder();
        builder.Append("<Project DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">").Append("\r\n");
        builder.Append("<PropertyGroup>").Append("\r\n");
        builder.Append("<Configuration Condition=\" '$(Configuration)' == '' \">Debug</Configuration>").Append("\r\n");
        builder.Append("<Platform Condition=\" '$(Platform)' == '' \">AnyCPU</Platform>").Append("\r\n");
        builder.Append("<ApplicationIcon> </ApplicationIcon> ").Append("\r\n");
        builder.Append("<AssemblyKeyContainerName> </AssemblyKeyContainerName>").Append("\r\n");
        builder.Append("<AssemblyName>").Append(assemblyName).Append("</AssemblyName>").Append("\r\n");
        builder.Append("<AssemblyOriginatorKeyFile></AssemblyOriginatorKeyFile>").Append("\r\n");
        builder.Append("<DefaultClientScript>JScript</DefaultClientScript>").Append("\r\n");
        builder.Append("<DefaultHTMLPageLayout>Grid</DefaultHTMLPageLayout>").Append("\r\n");
        builder.Append("<DefaultTargetSchema>IE50</DefaultTargetSchema>").Append("\r\n");
        builder.Append("<DelaySign>false</DelaySign>").Append("\r\n");
        builder.Append("<RootNamespace>").Append(assemblyName).Append("</RootNamespace>").Append("\r\n");
        if (mainUnit.UnitKind.Equals("program"))
        {
            builder.Append("<OutputType>WinExe</OutputType>").Append("\r\n");
            builder.Append("<StartupObject>").Append(mainUnit.UnitsQualifiedName).Append("</StartupObject>").Append("\r\n");
        }
        else
        {
            builder.Append("<OutputType>Library</OutputType>").Append("\r\n");
            builder.Append("<StartupObject></StartupObject>").Append("\r\n");
        }
        builder.Append("<FileUpgradeFlags></FileUpgradeFlags>").Append("\r\n");
        builder.Append("<UpgradeBackupLocation></UpgradeBackupLocation>").Append("\r\n");
        builder.Append("</PropertyGroup>\r\n");
        builder.Append("<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \">").Append("\r\n");
        builder.Append("<OutputPath>bin\\</OutputPath>").Append("\r\n");
        builder.Append("<DebugSymbols>true</DebugSymbols>").Append("\r\n");
        builder.Append("<DefineDebug>true</DefineDebug>").Append("\r\n");
        builder.Append("<DefineTrace>true</DefineTrace>").Append("\r\n");
        // When no Conditionals line was read, the value is null and appending it leaves the
        // element empty.
        builder.Append("<DefineConstants>").Append(conditionalDefines).Append("</DefineConstants>").Append("\r\n");
        builder.Append("<StartArguments></StartArguments>").Append("\r\n");
        builder.Append("<DebugType>full</DebugType>").Append("\r\n");
        builder.Append("<ErrorReport>prompt</ErrorReport>").Append("\r\n");
        builder.Append("</PropertyGroup>").Append("\r\n");
        builder.Append("<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \">").Append("\r\n");
        builder.Append("<OutputPath>bin\\</OutputPath>").Append("\r\n");
        builder.Append("<DebugSymbols>false</DebugSymbols>").Append("\r\n");
        builder.Append("<DefineDebug>false</DefineDebug>").Append("\r\n");
        builder.Append("<DefineTrace>true</DefineTrace>").Append("\r\n");
        builder.Append("<DefineConstants>" + conditionalDefines + "</DefineConstants>").Append("\r\n");
        builder.Append("<StartArguments>").Append("\r\n");
        builder.Append("</StartArguments>").Append("\r\n");
        builder.Append("<DebugType>none</DebugType>").Append("\r\n");
        builder.Append("<ErrorReport>prompt</ErrorReport>").Append("\r\n");
        builder.Append("</PropertyGroup>").Append("\r\n");
        builder.Append("<ItemGroup>").Append("\r\n");
        string referenceName = null;
        foreach (Assembly assembly in Assemblies)
        {
            referenceName = assembly.GetName(true).Name;
            // Only mscorlib is skipped here, so System and System.Xml from Assemblies are listed
            // too. Each reference carries a Name element, and a HintPath is added only outside the
            // System. and Microsoft. prefixes.
            if (!referenceName.Equals("mscorlib"))
            {
                builder.Append("<Reference Include=\"").Append(referenceName).Append("\">\r\n");
                builder.Append("         <Name>").Append(referenceName).Append("</Name>\r\n");
                if (!referenceName.StartsWith("System.") && !referenceName.StartsWith("Microsoft."))
                {
                    builder.Append("         <HintPath>").Append(assembly.Location).Append("</HintPath>\r\n");
                }
                builder.Append(" </Reference>\r\n");
            }
        }
        builder.Append("</ItemGroup>").Append("\r\n");
        builder.Append("<ItemGroup>").Append("\r\n");
        {
            IConversionHost unit = null;
            if (sortedUnitNames != null)
            {
                foreach (string unitName in sortedUnitNames)
                {
                    unit = this.FindUnit(unitName);
                    if (((unit != null) && (unit.OutputPathName != null)) && (unit.OutputPathName.Trim().Length != 0))
                    {
                        // Every unit is written with SubType Code, unlike the newer writers, which
                        // mark units with a RelativeOutputPath as Form.
                        builder.Append("<Compile Include= \"").Append(unit.OutputPathName).Append("\">\r\n");
                        builder.Append("       <SubType>Code</SubType>\r\n");
                        builder.Append("</Compile> ").Append("\r\n");
                        if (unit.RelativeOutputPath != null)
                        {
                            builder.Append("<Compile Include= \"").Append(unit.RelativeOutputPath).Append("\">\r\n");
                            builder.Append("       <DependentUpon>").Append(unit.OutputPathName).Append("</DependentUpon>\r\n");
                            builder.Append("</Compile> ").Append("\r\n");
                        }
                    }
                }
            }
            if (this.EmbeddedResources != null)
            {
                foreach (string resourceName in EmbeddedResources.Keys)
                {
                    builder.Append("<EmbeddedResource Include=\"").Append(resourceName).Append("\">\r\n");
                    builder.Append("       <DependentUpon>" + EmbeddedResources[resourceName].ToString() + "</DependentUpon>\r\n");
                    builder.Append("</EmbeddedResource>").Append("\r\n");
                }
            }
            builder.Append("<None Include=\"_delphi2cs.htm\">\r\n");
            builder.Append("     <SubType>Preview</SubType>\r\n");
            builder.Append("</None>\r\n");
            builder.Append("</ItemGroup>").Append("\r\n");
            // This format imports the targets through MSBuildBinPath rather than MSBuildToolsPath.
            builder.Append("<Import Project=\"$(MSBuildBinPath)\\Microsoft.CSharp.targets\" />").Append("\r\n");
            builder.Append("  <PropertyGroup>").Append("\r\n");
            builder.Append("  <PreBuildEvent>").Append("\r\n");
            builder.Append("  </PreBuildEvent>").Append("\r\n");
            builder.Append("  <PostBuildEvent>").Append("\r\n");
            builder.Append("  </PostBuildEvent>").Append("\r\n");
            builder.Append("  </PropertyGroup>").Append("\r\n");
            builder.Append("</Project>").Append("\r\n");

            string path = null;
            {
                {
                    // The existing file is replaced. Errors are swallowed, and the status text is
                    // set only on success.
                    try
                    {
                        path = Path.GetFullPath(projectFile);
                        FileInfo info = new FileInfo(path);
                        if (info.Exists)
                        {
                            info.Delete();
                        }
                        StreamWriter writer = info.CreateText();
                        writer.Write(builder.ToString());
                        writer.Close();
                        this.SetStatusText("Creating " + Path.GetFileName(path));
                        builder = null;
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the older attribute-based project format rooted at VisualStudioProject. Unlike the
    /// MSBuild writers, it takes its file list from IncludedFiles rather than from the registered
    /// units.
    /// </summary>
    private void WriteVs2003Project()
    {
        string projectFile = OutputDirectory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(ProjectPath) + ".csproj";
        string assemblyName = mainUnit.UnitName;
        StringBuilder builder = new StringBuilder();
        builder.Append("<VisualStudioProject>").Append("\r\n");
        builder.Append("<CSHARP>").Append("\r\n");
        builder.Append("<Build>").Append("\r\n");
        builder.Append("<Settings ").Append("\r\n");
        builder.Append("    ApplicationIcon = \"\" ").Append("\r\n");
        builder.Append("    AssemblyKeyContainerName = \"\" ").Append("\r\n");
        builder.Append("    AssemblyName = \"").Append(assemblyName).Append("\" ").Append("\r\n");
        builder.Append("    AssemblyOriginatorKeyFile = \"\" ").Append("\r\n");
        builder.Append("    DefaultClientScript = \"JScript\" ").Append("\r\n");
        builder.Append("    DefaultHTMLPageLayout = \"Grid\" ").Append("\r\n");
        builder.Append("    DefaultTargetSchema = \"IE50\" ").Append("\r\n");
        builder.Append("    DelaySign = \"false\" ").Append("\r\n");
        builder.Append("    RootNamespace = \"").Append(assemblyName).Append("\" \r\n");
        // Case-sensitive "program" check: WinExe with the qualified startup object, otherwise
        // Library with an empty startup object.
        if (mainUnit.UnitKind.Equals("program"))
        {
            builder.Append("    OutputType = \"").Append("WinExe").Append("\" \r\n");
            builder.Append("    StartupObject = \"").Append(mainUnit.UnitsQualifiedName).Append("\" \r\n");
        }
        else
        {
            builder.Append("    OutputType = \"").Append("Library").Append("\" \r\n");
            builder.Append("    StartupObject = \"\" \r\n");
        }
        builder.Append(">\r\n");
        builder.Append("    <Config").Append("\r\n");
        builder.Append("        Name = \"Debug\"").Append("\r\n");
        builder.Append("        DebugSymbols =\"true\"").Append("\r\n");
        builder.Append("        DefineDebug = \"true\"").Append("\r\n");
        builder.Append("        DefineTrace = \"true\"").Append("\r\n");
        builder.Append("        OutputPath = \"bin\\\"").Append("\r\n");
        // The Debug configuration gets DefineConstants only when an options file supplied
        // conditionals. The Release configuration always writes the fixed value below.
        if (conditionalDefines != null)
        {
            builder.Append("        DefineConstants = \"" + conditionalDefines + "\"").Append("\r\n");
        }
        builder.Append("        StartArguments = \"\"").Append("\r\n");
        builder.Append("        />").Append("\r\n");
        builder.Append("    <Config").Append("\r\n");
        builder.Append("        Name = \"Release\"").Append("\r\n");
        builder.Append("        DebugSymbols = \"false\"").Append("\r\n");
        builder.Append("        DefineDebug = \"false\"").Append("\r\n");
        builder.Append("        DefineTrace = \"true\"").Append("\r\n");
        builder.Append("        OutputPath = \"bin\\\"").Append("\r\n");
        builder.Append("        DefineConstants = \"Win32 = true\"").Append("\r\n");
        builder.Append("        StartArguments = \"\"").Append("\r\n");
        builder.Append("        />").Append("\r\n");
        builder.Append("</Settings>").Append("\r\n");
        // System is listed explicitly first, then every collected assembly except mscorlib. A
        // HintPath is added only outside the System. and Microsoft. prefixes.
        builder.Append("<References>").Append("\r\n");
        builder.Append("<Reference ").Append("\r\n");
        builder.Append("         Name = \"System\"\r\n");
        builder.Append("         AssemblyName =\"System\"\r\n");
        builder.Append(" />\r\n");
        string referenceName = null;
        foreach (Assembly assembly in Assemblies)
        {
            referenceName = assembly.GetName(true).Name;
            if (!referenceName.Equals("mscorlib"))
            {
                builder.Append("<Reference ").Append("\r\n");
                builder.Append("         Name = \"").Append(referenceName).Append("\"\r\n");
                builder.Append("         AssemblyName =\"").Append(referenceName).Append("\"\r\n");
                if (!referenceName.StartsWith("System.") && !referenceName.StartsWith("Microsoft."))
                {
                    builder.Append("         HintPath=\"").Append(assembly.Location).Append("\"\r\n");
                }
                builder.Append(" />\r\n");
            }
        }
        builder.Append("</References>").Append("\r\n");
        builder.Append("</Build>").Append("\r\n");
        builder.Append("<Files>").Append("\r\n");
        builder.Append("<Include>").Append("\r\n");
        if (this.IncludedFiles != null)
        {
            // Each included file becomes a compiled Code entry. "\x003C" is the '<' character that
            // opens the File element.
            foreach (string includedFile in IncludedFiles)
            {
                builder.Append("\x003CFile \r\n");
                builder.Append("       RelPath = \"").Append(includedFile).Append("\"\r\n");
                builder.Append("       SubType = \"Code\"\r\n");
                builder.Append("       BuildAction = \"Compile\"\r\n");
                builder.Append("/> ").Append("\r\n");
            }
        }
        if (this.EmbeddedResources != null)
        {
            // Embedded resources are nested under their mapped file through DependentUpon, in the
            // Hashtable's enumeration order.
            foreach (string resourceName in EmbeddedResources.Keys)
            {
                builder.Append("\x003CFile \r\n");
                builder.Append("       RelPath = \"").Append(resourceName).Append("\"\r\n");
                builder.Append("       DependentUpon = \"" + EmbeddedResources[resourceName].ToString() + "\"\r\n");
                builder.Append("       BuildAction = \"EmbeddedResource\"\r\n");
                builder.Append("/> ").Append("\r\n");
            }
        }
        builder.Append("\x003CFile \r\n");
        builder.Append("       RelPath = \"_delphi2cs.htm\"\r\n");
        builder.Append("       BuildAction = \"None\"\r\n");
        builder.Append("       SubType = \"Preview\"\r\n");
        builder.Append("/> ").Append("\r\n");
        builder.Append("</Include>").Append("\r\n");
        builder.Append("</Files>").Append("\r\n");
        builder.Append("</CSHARP>").Append("\r\n");
        builder.Append("</VisualStudioProject>").Append("\r\n");

        string path = null;
        {
            {
                // Delete-then-create overwrite. Failures are ignored, and the status line is
                // updated only when the write succeeds.
                try
                {
                    path = Path.GetFullPath(projectFile);
                    FileInfo info = new FileInfo(path);
                    if (info.Exists)
                    {
                        info.Delete();
                    }
                    StreamWriter writer = info.CreateText();
                    writer.Write(builder.ToString());
                    writer.Close();
                    this.SetStatusText("Creating " + Path.GetFileName(path));
                    builder = null;
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Hashtable.Add throws on a duplicate name. Lookups in FindType lowercase the key, and the
    /// name is stored lowercased here, so lookups do not depend on case.
    /// </summary>
    public void RegisterType(ProgramUnit programUnit)
    {
        // The registry is created on the first registration, so FindType and WriteReport both
        // check it for null.
        if (TypeRegistry == null)
        {
            TypeRegistry = new Hashtable();
        }
        TypeRegistry.Add(programUnit.Name.ToLower(), programUnit);
    }

    /// <summary>
    /// Returns null when no type has ever been registered or the lowercased name is not present.
    /// </summary>
    public ProgramUnit FindType(string name)
    {
        if (TypeRegistry == null)
        {
            return null;
        }
        return (ProgramUnit) TypeRegistry[name.ToLower()];
    }

    /// <summary>
    /// The label is changed through the form's UpdateControls rather than set directly from the
    /// conversion code.
    /// </summary>
    public void SetStatusText(string text)
    {
        ConversionForm.UpdateControls(delegate { ConversionForm.titleLabel.Text = text; }, false);
    }

    /// <summary>
    /// Opens a fresh debug.log, truncating any old one, in the log directory, or in the fallback
    /// directory if that fails. If both fail, logWriter stays null and every LogLine call becomes a
    /// no-op. A header of environment details is then written.
    /// </summary>
    private void OpenLog()
    {
        FileInfo info = null;
        try
        {
            info = new FileInfo(AppPaths.LogDirectory + "debug.log");
            if (info.Exists)
            {
                info.Delete();
            }
            logWriter = info.CreateText();
        }
        catch
        {
            try
            {
                info = new FileInfo(AppPaths.LogFallbackDirectory + "debug.log");
                if (info.Exists)
                {
                    info.Delete();
                }
                logWriter = info.CreateText();
            }
            catch
            {
                logWriter = null;
            }
        }
        // The header records the fallback directory, local time, OS version, runtime version, and
        // the culture's LCID and name.
        this.LogLine(AppPaths.LogFallbackDirectory);
        this.LogLine(DateTime.Now.ToString());
        this.LogLine(Environment.OSVersion.ToString());
        this.LogLine(Environment.Version.ToString());
        this.LogLine(CultureInfo.CurrentCulture.LCID + " : " + CultureInfo.CurrentCulture.ToString());

    }

    /// <summary>
    /// Reports the mode as settled at this point. In folder mode it is whatever the static flag
    /// already held, which is false after a previous run's reset.
    /// </summary>
    private void LogConversionMode()
    {
        if (IsDelphiNetMode)
        {
            this.LogLine("Convert Delphi for .NET to C#");
        }
        else
        {
            this.LogLine("Delphi for Win32 project to C#");
        }
    }

    /// <summary>
    /// Writes nothing when no log is open, and swallows write errors so logging can never abort a
    /// conversion.
    /// </summary>
    public void LogLine(string text)
    {
        if (logWriter != null)
        {
            try
            {
                logWriter.WriteLine(text);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// The writer is nulled even if Close throws, so later LogLine calls do nothing instead of
    /// writing to a closed stream.
    /// </summary>
    private void CloseLogWriter()
    {
        if (logWriter != null)
        {
            try
            {
                logWriter.Close();
            }
            catch
            {
            }
        }
        logWriter = null;
    }

    public void CloseLog()
    {
        this.CloseLogWriter();
    }

    /// <summary>
    /// Keys are lowercased and the first registration for a name wins. Later registrations under
    /// the same name, in any case, are ignored.
    /// </summary>
    public void RegisterUnit(string name, IConversionHost unit)
    {
        if (units == null)
        {
            units = new Hashtable();
        }
        name = name.ToLower();
        if (!units.ContainsKey(name))
        {
            units[name] = unit;
        }
    }

    /// <summary>
    /// Lookups ignore case. The table is created on first use even by a lookup, so `units` is
    /// non-null after any FindUnit call.
    /// </summary>
    public IConversionHost FindUnit(string name)
    {
        if (units == null)
        {
            units = new Hashtable();
        }
        name = name.ToLower();
        if (units.ContainsKey(name))
        {
            return (IConversionHost) units[name];
        }
        return null;
    }

    /// <summary>
    /// Calls Analyze on every registered unit in sorted-name order, skipping names that no longer
    /// resolve. The other three phases follow the same walk.
    /// </summary>
    public void RunPhaseOne()
    {
        IConversionHost unit;
        foreach (string unitName in sortedUnitNames)
        {
            unit = this.FindUnit(unitName);
            if (unit != null)
            {
                unit.Analyze();
            }
        }
    }

    /// <summary>
    /// Second pass, Convert on every unit. It runs only after every unit has been analyzed.
    /// </summary>
    public void RunPhaseTwo()
    {
        IConversionHost unit;
        foreach (string unitName in sortedUnitNames)
        {
            unit = this.FindUnit(unitName);
            if (unit != null)
            {
                unit.Convert();
            }
        }
    }

    /// <summary>
    /// Third pass, WriteOutput on every unit in the same sorted order.
    /// </summary>
    public void RunPhaseThree()
    {
        IConversionHost unit;
        foreach (string unitName in sortedUnitNames)
        {
            unit = this.FindUnit(unitName);
            if (unit != null)
            {
                unit.WriteOutput();
            }
        }
    }

    /// <summary>
    /// Final pass, Finish on every unit once all of them have written their output.
    /// </summary>
    public void RunPhaseFour()
    {
        IConversionHost unit;
        foreach (string unitName in sortedUnitNames)
        {
            unit = this.FindUnit(unitName);
            if (unit != null)
            {
                unit.Finish();
            }
        }
    }

    /// <summary>
    /// Writes the migration report: one entry per registered unit in sorted order, then one per
    /// registered type, then the project entry. Errors while writing entries are swallowed, and
    /// EndReport runs in all cases so the report is closed.
    /// </summary>
    public void WriteReport()
    {
        MigrationReportWriter report = new MigrationReportWriter();
        try
        {
            report.BeginReport(SourceDirectory, OutputDirectory);
            if (units != null)
            {
                IConversionHost unit ;
                foreach (string unitName in sortedUnitNames)
                {
                    unit = this.FindUnit(unitName);
                    if (unit!= null)
                    {
                        // Every registered unit must be a UnitConverter for this cast.
                        report.WriteFileEntry((UnitConverter) unit);
                    }
                }
            }
            if (null != TypeRegistry)
            {
                // Types are reported in the Hashtable's enumeration order, which is not sorted.
                foreach (ProgramUnit programUnit in TypeRegistry.Values)
                {
                    report.WriteFileEntry(programUnit);
                }
            }
            report.WriteProjectEntry(Path.GetFileNameWithoutExtension(ProjectPath));
        }
        catch
        {
        }
        finally
        {
            report.EndReport();
        }
    }

    /// <summary>
    /// Resolves System.Xml.XmlNode and adds its assembly to Assemblies once, so the XML assembly is
    /// always among the references written to the project.
    /// </summary>
    private void AddDefaultAssemblies()
    {
        TypeRef typeRef = new TypeRef("System.Xml.XmlNode");
        if ((typeRef != null) && (typeRef.resolved != null))
        {
            Assembly assembly = typeRef.resolved.WrappedType.Assembly;
            if (!Assemblies.Contains(assembly))
            {
                Assemblies.Add(assembly);
            }
        }
    }

    /// <summary>
    /// Calls Reset on every unit, then clears and nulls the unit table, assembly list, included
    /// files, resources and search paths. It also drops the active project and clears the UnitScope
    /// cache. After this a later FindUnit starts again with an empty table.
    /// </summary>
    public void ReleaseResources()
    {
        foreach (IConversionHost unit in this.units.Values)
        {
            unit.Reset();
        }
        this.units.Clear();
        this.units = null;
        if (Assemblies != null)
        {
            Assemblies.Clear();
        }
        this.Assemblies = null;
        if (this.IncludedFiles != null)
        {
            this.IncludedFiles.Clear();
        }
        this.IncludedFiles = null;
        if (this.EmbeddedResources != null)
        {
            this.EmbeddedResources.Clear();
        }
        this.EmbeddedResources = null;
        this.activeProject = null;
        if (this.searchPaths != null)
        {
            this.searchPaths.Clear();
        }
        this.searchPaths = null;
        UnitScope.ClearCache();
    }

    /// <summary>
    /// True only while a loaded project reports itself as an ASP project.
    /// </summary>
    public bool ActiveProjectFlag
    {
        get
        {
            return ((this.activeProject != null) && this.activeProject.IsAspProject);
        }
    }

    /// <summary>
    /// False when no project is loaded. Otherwise the loaded project decides.
    /// </summary>
    public bool ActiveProjectContains(string fileName)
    {
        return ((this.activeProject != null) && this.activeProject.IsAspxFile(fileName));
    }

    /// <summary>
    /// Without a loaded project every output file gets ".cs". With one, the project chooses the
    /// extension per file.
    /// </summary>
    public string GetOutputExtension(string fileName)
    {
        if (this.activeProject != null)
        {
            return this.activeProject.GetCsExtension(fileName);
        }
        return ".cs";
    }

    /// <summary>
    /// Converts each file the project lists, mapping the same relative name from the lowercased
    /// source directory to the output directory.
    /// </summary>
    public void CopyActiveProjectFiles()
    {
        if (this.activeProject != null)
        {
            ArrayList list = this.activeProject.GetAspFiles();
            foreach (string file in list)
            {
                PasFileConverter.ConvertPasToCs(this.SourceDirectory + file, this.OutputDirectory + file);
            }
        }
    }

    /// <summary>
    /// The loaded project's NamespacePrefix, or null when no project file was loaded.
    /// </summary>
    public string ActiveProjectBase
    {
        get
        {
            if (this.activeProject != null)
            {
                return this.activeProject.NamespacePrefix;
            }
            return null;
        }
    }

    /// <summary>
    /// The loaded project's DefaultNamespace, or null without a loaded project.
    /// </summary>
    public string ActiveProjectName
    {
        get
        {
            if (this.activeProject != null)
            {
                return this.activeProject.DefaultNamespace;
            }
            return null;
        }
    }

    /// <summary>
    /// The references the loaded project read in LoadReferences, or null without a loaded project.
    /// </summary>
    public ArrayList ActiveProjectUnitList
    {
        get
        {
            if (this.activeProject != null)
            {
                return this.activeProject.LoadedReferences;
            }
            return null;
        }
    }

    /// <summary>
    /// A process-wide flag that this class only stores. Nothing here sets or reads it.
    /// </summary>
    public static bool ConversionInProgress
    {
        set
        {
            conversionInProgress = value;
        }
        get
        {
            return conversionInProgress;
        }
    }
    /// <summary>
    /// Static, so the mode is shared across instances. It is reset to false after each run, which
    /// matches its initial value, so every run starts from the same mode.
    /// </summary>
    public static bool IsDelphiNetMode =false;
    public static bool VerboseLogging = false;
    /// <summary>
    /// Static and read only in RunConversion's catch, so it must be assigned before a run for load
    /// and phase errors to be reported.
    /// </summary>
    public static UnitConverter ErrorReporter = null;
    private static bool conversionInProgress = false;
    /// <summary>
    /// Fixed four- and eight-space indent strings. Each of the Alt variants holds the same text as
    /// its base constant.
    /// </summary>
    public const string Indent4Spaces = "    ";
    public const string Indent8Spaces = "        ";
    public const string Indent4SpacesAlt = "    ";
    public const string Indent8SpacesAlt = "        ";
    public const string Indent8SpacesAltTwo = "        ";
    public const string Indent4SpacesAltTwo = "    ";
    /// <summary>
    /// Full path of the input. LoadProjectFile may redirect it to the project's main source, which
    /// is lowercased via SourceDirectory.
    /// </summary>
    public string ProjectPath;
    /// <summary>
    /// The options file path derived from ProjectPath, read only for Win32-mode project runs.
    /// </summary>
    private string optionsFilePath;
    public string ProjectName;
    /// <summary>
    /// Lowercased, with a trailing separator, set once in the constructor.
    /// </summary>
    public string OutputDirectory;
    public string SourceDirectory;
    /// <summary>
    /// Raw text after "Conditionals=", or null when no options file line supplied it.
    /// </summary>
    private string conditionalDefines;
    /// <summary>
    /// The root unit. In folder mode it is the last unit looked up or loaded in the scan.
    /// </summary>
    private IConversionHost mainUnit;
    public ConversionProgressForm ConversionForm;
    public int ProgressMaximum = 0;
    /// <summary>
    /// Assembly objects, each becoming a reference in the written project. It is null after
    /// ReleaseResources.
    /// </summary>
    public ArrayList Assemblies;
    /// <summary>
    /// File paths read only by the older VisualStudioProject writer.
    /// </summary>
    public ArrayList IncludedFiles;
    /// <summary>
    /// Maps a resource file to the file it is nested under in the project.
    /// </summary>
    public Hashtable EmbeddedResources;
    public string OutputNote;
    private bool isProjectFile = true;
    private ProjectLoader activeProject = null;
    private bool copyProjectFiles = true;
    /// <summary>
    /// Lowercased directory entries, in the order they were added, searched by TryFindSearchFile
    /// and matched by ResolveLibraryPath.
    /// </summary>
    private ArrayList searchPaths = null;
    public Hashtable TypeRegistry = null;
    private StreamWriter logWriter = null;
    /// <summary>
    /// Lowercased unit name to unit, created lazily by RegisterUnit or FindUnit.
    /// </summary>
    private Hashtable units;
    /// <summary>
    /// Lowercased unit names in sorted order, which fixes the visiting order for the phases, the
    /// project writers and the report.
    /// </summary>
    private ArrayList sortedUnitNames;
}
