/*
 * Resolves type libraries referenced during a COM type library import into assemblies and relays
 * importer notifications. ResolveRef tries, in order, the caller-supplied AssemblyCache, a
 * registered primary interop assembly, the run's ImportCache, an existing DLL named after the
 * library in ReferenceDirectory whose GUID and version match, and finally a fresh import written
 * there. It reads options and shares caches through static members of TypeLibraryImporter, so
 * currentOptions must be set before the importer calls back into this sink.
 */
using System;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel.Design;

public class TypeLibImporterSink:ITypeLibImporterNotifySink
{
    
	public TypeLibImporterSink()
	{
	}
    
    public virtual void ReportEvent(
        ImporterEventKind eventKind,
        int eventCode,
        string eventMsg)
    {
        // Type-converted notices are written only when ShowWarnings is false, while conversion
        // warnings are always written.
        if (eventKind==(ImporterEventKind.NOTIF_TYPECONVERTED))
        {
            if (!(TypeLibraryImporter.currentOptions.ShowWarnings))
            {
                TypeLibraryImporter.WriteMessage(eventMsg);
            }
        }
        if (eventKind==ImporterEventKind.NOTIF_CONVERTWARNING)
        {
            TypeLibraryImporter.WriteMessage(eventMsg);
        }
    }
	public virtual Assembly ResolveRef(
        object typeLibObject)
	{
		Assembly ret = null;
        string asmName = null;
        string asmCodeBase = null;
        bool isPrimary = false;
        string outputPath = null;
        IntPtr attrPtr = IntPtr.Zero;
        System.Int16 majorVersion = 0;
        System.Int16 minorVersion = 0;
        Guid libGuid;
        System.Version asmVersion = null;
        UCOMITypeLib typeLib = (UCOMITypeLib) typeLibObject;
        String typeLibName = Marshal.GetTypeLibName(typeLib);
        Guid typeLibGuid = Marshal.GetTypeLibGuid(typeLib);
        // With the PrimaryInteropAssembly flag set, every reference must resolve to a primary
        // interop assembly, or an exception is thrown.
        isPrimary = ((TypeLibraryImporter.currentOptions.ImporterFlags & TypeLibImporterFlags.PrimaryInteropAssembly) != 0);
        // The caller-filled cache is checked first, keyed by type library GUID.
        ret = (Assembly) TypeLibraryImporter.currentOptions.AssemblyCache[typeLibGuid];
        if (ret != null)
        {
            if (isPrimary && !TypeLibraryImporter.IsPrimaryInteropAssembly(ret))
            {
                throw new ApplicationException(string.Format(
                    "Referenced assembly '{0}' is not a primary interop assembly.", 
                    ret.GetName().Name));
            }
            return ret;
        }
        if (TypeLibraryImporter.TryGetPrimaryInteropAssembly(typeLibObject, ref asmName, ref asmCodeBase))
        {
            try
            {
                // A registered primary interop assembly is loaded by name first, and only on
                // FileNotFoundException from its code base; that fallback returns without the
                // primary interop check below.
                ret = Assembly.Load(asmName);
            }
            catch(FileNotFoundException)
            {
                if (asmCodeBase != null)
                {
                    ret = Assembly.LoadFrom(asmCodeBase);
                    return ret;
                }
            }
            if (!(TypeLibraryImporter.IsPrimaryInteropAssembly(ret)))
            {
                throw new ApplicationException(string.Format(
                    "Assembly '{0}' which is registered as the primary interop assembly for type library '{1}' is not actually a primary interop assembly.", 
                    ret.GetName().Name, typeLibName));
            }
            return ret;
        }
        // Fails before any import when a primary interop assembly is required but none is
        // registered.
        if (isPrimary)
        {
            throw new ApplicationException(string.Format(
                "Referenced type library '{0}' does not have a primary interop assembly registered. ", 
                typeLibName));
        }
        // Assemblies already resolved or imported in this run are reused by GUID.
        ret = (Assembly) TypeLibraryImporter.ImportCache[typeLibGuid];
        if (ret != null)
        {
            return ret;
        }
        // The reference is named after the library, so a library called Office maps to Office.dll
        // inside ReferenceDirectory.
        outputPath = Path.Combine(TypeLibraryImporter.currentOptions.ReferenceDirectory, typeLibName + ".dll");
        bool alreadyExists=false;
        // Check the directory for the file name, and make sure the
        // version matches
        try
        {
            attrPtr = IntPtr.Zero;
            majorVersion = 0;
            minorVersion = 0;
            // A missing file throws FileNotFoundException, which is caught silently so that the
            // code falls through to a fresh import.
            ret = Assembly.LoadFrom(outputPath);
            alreadyExists = true;
            try
            {
               // Read the GUID and version number of the type library
               typeLib.GetLibAttr(out attrPtr);
               TYPELIBATTR attr = (TYPELIBATTR) Marshal.PtrToStructure(attrPtr, typeof(TYPELIBATTR));
               majorVersion = attr.wMajorVerNum;
               minorVersion = attr.wMinorVerNum;
               libGuid = attr.guid;
            }
            finally
            {
                if (attrPtr != IntPtr.Zero)
                typeLib.ReleaseTLibAttr(attrPtr);
            }
            asmVersion = ret.GetName().Version;
            // An existing DLL is reused only when its GUID and major and minor version match the
            // type library, for example library 2.1 with assembly 2.1.x.x; it is then cached and
            // listed as referenced.
            if (Marshal.GetTypeLibGuidForAssembly(ret) == libGuid && 
                asmVersion.Major == majorVersion && asmVersion.Minor == minorVersion)
            {
                TypeLibraryImporter.ImportCache[typeLibGuid] = ret;
                TypeLibraryImporter.currentOptions.ReferencedFiles.Add(outputPath);
                return ret;
            }
        }
        catch(FileNotFoundException)
        {
        }
        catch(Exception)
        {
            throw new ApplicationException(string.Format(
                "The assembly for referenced type library, '{0}', will not be imported since it would overwrite existing assembly '{1}'.", 
                typeLibName, outputPath));
        }
        // Reaching here with a loaded file means the GUID or version differed, so the file is left
        // in place and the import stops.
        if (alreadyExists)
        {
            throw new ApplicationException(string.Format(
                "The assembly for referenced type library, '{0}', will not be imported since it would overwrite existing assembly '{1}'.", 
                typeLibName, outputPath));
        }
        // The compare ignores case, so a reference path that differs from the main output path
        // only in letter case still counts as the same file.
        if (string.Compare(outputPath, TypeLibraryImporter.currentOptions.OutputPath, true, CultureInfo.InvariantCulture) == 0)
        {
            throw new ApplicationException(string.Format("The assembly for referenced type library, '{0}', will not be imported since it would be overwritten by the output assembly '{1}'.", typeLibName, outputPath));
        }
        // Detect circular references. 
        string guidText = typeLibGuid.ToString();
        // A GUID already listed as in progress is logged and answered with null instead of a new
        // conversion.
        if (TypeLibraryImporter.InProgressLibraries.Contains(guidText))
        {
            TypeLibraryImporter.LogError(String.Format("The referenced type library, '{0}', contains a circular reference, and may not be fully imported.", Marshal.GetTypeLibName((UCOMITypeLib) typeLibObject)));
            return null;
        }
        try
        {
            ret = TypeLibraryImporter.ConvertTypeLibToAssembly((UCOMITypeLib) typeLibObject, outputPath, typeLibName, null, null, null, 
                TypeLibraryImporter.currentOptions.ImporterFlags);
            // Storing the result by GUID lets later references to the same library reuse it
            // without importing it again.
            TypeLibraryImporter.ImportCache[typeLibGuid] = ret;
        }
        catch (ReflectionTypeLoadException loadException)
        {
            // Each loader exception is logged before the original exception is rethrown to the
            // importer.
            TypeLibraryImporter.LogError("The following exceptions were thrown while loading the types in the assembly:");
            System.Exception[] loaderExceptions = loadException.LoaderExceptions;
            foreach (System.Exception loaderException in loaderExceptions)
            {
                TypeLibraryImporter.LogError(loaderException.Message);
            }
            throw loadException;
        }
        catch (System.Exception ex)
        {
            TypeLibraryImporter.LogError("Error occurred while importing type library: '" + typeLibName + "' " + ex.Message);
            throw ex;
        }
		return ret;
	}
}
