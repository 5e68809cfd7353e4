/*
 * Holds the options for one type library import: output and reference locations, importer flags,
 * an assembly cache looked up by type library GUID, and the list of referenced files.
 */
using System.Collections;
using System.Runtime.InteropServices;

public sealed class ImportSettings
{
    #region Fields
    public string PrimaryName = null;
    public string OutputPath = null;
    public string ReferenceDirectory = null;
    public Hashtable AssemblyCache = null;
    public TypeLibImporterFlags ImporterFlags = 0;
    public ArrayList ReferencedFiles = null;
    public bool ShowWarnings = true;
    #endregion
    /// <summary>
    /// The cache and file list start empty, so callers can add to them without null checks, while
    /// the three paths stay null until set.
    /// </summary>
    public ImportSettings()
    {
        this.PrimaryName= null;
        this.OutputPath= null;
        this.ReferenceDirectory=null;
        this.AssemblyCache=new Hashtable();
        this.ImporterFlags=TypeLibImporterFlags.None;
        this.ReferencedFiles=new ArrayList();
        this.ShowWarnings=true;
    }
}
