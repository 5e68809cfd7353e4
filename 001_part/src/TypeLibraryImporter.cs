using System;
using System.Collections; 
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;


public class TypeLibraryImporter { 

	private const int SuccessCode = 0;

	private const int ErrorCode = 100;

    /// <summary>
    /// Both tables are static and shared by every import, and ResetCaches clears them at the start
    /// of each top-level import.
    /// </summary>
    public static Hashtable InProgressLibraries = new Hashtable();
    public static Hashtable ImportCache = new Hashtable();  

    // Globals to be accesed from utility methods also.
    public static ImportSettings currentOptions = null; 

    
    // PInvoke for LoadTypeLibEx.
    [DllImport("oleaut32.dll", CharSet=CharSet.Unicode, PreserveSig=false)]
    private static extern void LoadTypeLibEx(string strTypeLibName, MessageBoxMode regKind, ref UCOMITypeLib typeLib); 

    //
    // Entry into the type library conversion.
    //
    public static int ImportTypeLibrary(ImportSettings settings) 
    { 
		// Clear the lookup tables.
        ResetCaches();
		
		currentOptions = settings; 

		UCOMITypeLib typeLib = null; 

		// Load the typelibrary.
		try {
            // The DllImport uses PreserveSig=false, so a failing HRESULT comes back as a
            // COMException rather than a return code.
            LoadTypeLibEx(currentOptions.PrimaryName, MessageBoxMode.Pair, ref typeLib);
        }
        catch (COMException ex) { 
            LogError("Error occurred while opening type library: '" + currentOptions.PrimaryName + "' " + ex.Message);
            return ErrorCode;
        }
        catch (Exception ex) { 
            LogError("Error occurred while opening type library: '" + currentOptions.PrimaryName + "' " + ex.Message);
            return ErrorCode;
        }
    
        // Check to see if the type library has already been imported.
        string primaryInteropName = null;
        string primaryInteropCodeBase = null;
        // An already registered PIA only raises a warning; the import still goes ahead.
        if (TryGetPrimaryInteropAssembly(typeLib, ref primaryInteropName, ref primaryInteropCodeBase)) { 
            LogWarning(string.Format("Primary interop assembly '{0}' is already registered for type library '{1}'.", primaryInteropName, currentOptions.PrimaryName));
        }

        // If the output filename wasn't specified, base it on the library name.  
        string libName = Marshal.GetTypeLibName(typeLib);
     
        // With no output path, it defaults to the reference directory plus the library name and
        // ".dll".
        if (currentOptions.OutputPath == null)
            currentOptions.OutputPath = Path.Combine(currentOptions.ReferenceDirectory, libName + ".dll");

	string outputDirectory = Path.GetDirectoryName(currentOptions.OutputPath);
	if (!string.IsNullOrEmpty(outputDirectory) && !Directory.Exists(outputDirectory)) {
        Directory.CreateDirectory(outputDirectory);
    }

		// Convert typelib to an assembly.
		try {
            AssemblyBuilder assembly = ConvertTypeLibToAssembly(typeLib, currentOptions.OutputPath, libName, null, null, null, currentOptions.ImporterFlags);
            if(assembly == null)
                return ErrorCode;
		} 
        catch (ReflectionTypeLoadException rex) { 
            LogError("Error occurred while importing type library: '" + currentOptions.PrimaryName + "' " + rex.Message);
            System.Exception[] loaderExceptions = rex.LoaderExceptions;
            int index = 0;
            foreach (System.Exception loaderException in loaderExceptions) { 
                try {
                    LogError(loaderException.ToString());
                }
                catch (Exception) { ; }
                index ++;
            }
            return ErrorCode;
        } 
		catch (System.Exception ex) { 
            LogError("Error occurred while importing type library: '" + currentOptions.PrimaryName + "' " + ex.Message);
            return ErrorCode;
		}

        return SuccessCode;
    } 

    // Clears hashtables.
    public static void ResetCaches() {
        InProgressLibraries.Clear();
        ImportCache.Clear();
    } 

    //
    // Common method used to import type libraries and convert them to assemblies.
    //
    public static AssemblyBuilder ConvertTypeLibToAssembly(UCOMITypeLib typeLib, string fileName, string assemblyNamespace, Version version, 
        byte[] publicKey, StrongNameKeyPair keyPair, TypeLibImporterFlags flags) { 

        AssemblyBuilder assembly = null;

		// File name of the assembly to save.
        string moduleFile = Path.GetFileName(fileName);
 
        // Add the current type library to the list of type libraries that are 
        // currently being resolved. We need to do this to avoid infinite recursion when 
        // two type libraries reference each other.
        Guid libraryId = Marshal.GetTypeLibGuid(typeLib);
        // Keyed by the GUID string; the entry is only removed when conversion succeeds.
        InProgressLibraries[libraryId.ToString()] = libraryId;

		TypeLibImporterSink sink = new TypeLibImporterSink();
        try { 
			assembly = Converter.ConvertTypeLibToAssembly(typeLib, fileName, flags, sink, publicKey, keyPair, assemblyNamespace, version);
            InProgressLibraries.Remove(libraryId.ToString());
        }
        catch (System.Exception ex) { 
            throw ex;
        }

        try {
            // The assembly is saved under the bare file name, relative to the working directory,
            // and a save error is logged and yields null unless a file exists at the full path; it is
            // only added to the referenced files if the full path exists.
            File.Delete(moduleFile); 
        }
        catch {
        }
        try { 
            assembly.Save(moduleFile);
        }
        catch (Exception ex) {
            if (!File.Exists(fileName)) {
                LogError("Error occurred while saving assembly: '" + moduleFile + "' " + ex.Message);
                return null;
            }
        }; 

        if (File.Exists(fileName)) { 
            currentOptions.ReferencedFiles.Add(fileName);
        }

        return assembly;
    } 
           
	//
	// Determines whether a primary interop assembly is already registered for a type library.
	//
	internal static bool TryGetPrimaryInteropAssembly(object typeLibObject, ref string assemblyName, ref string codeBase) { 
        IntPtr attributePointer = IntPtr.Zero;
        TYPELIBATTR attributes;

        int majorVersion = 0;
        int minorVersion = 0;
        int localeId = 0;

        Guid libraryId;

        UCOMITypeLib typeLib = (UCOMITypeLib)typeLibObject;  
        try { 
            // Retrieve the information from the typelibrary's TLibAttr structure.
            typeLib.GetLibAttr(out attributePointer);
            // The attribute block belongs to the type library and must be given back with
            // ReleaseTLibAttr, which is why the finally block is needed.
            attributes = (TYPELIBATTR)Marshal.PtrToStructure(attributePointer, typeof(TYPELIBATTR));  

            majorVersion = attributes.wMajorVerNum;
            minorVersion = attributes.wMinorVerNum;
            libraryId = attributes.guid;
            localeId = attributes.lcid;
        }
        finally { 
            if (attributePointer != IntPtr.Zero)
                typeLib.ReleaseTLibAttr(attributePointer);
        }

        return Converter.GetPrimaryInteropAssembly(libraryId, majorVersion, minorVersion, localeId, out assemblyName, out codeBase);
    }

    // 
    // Determines whether an assembly is a PIA.
    //
    internal static bool IsPrimaryInteropAssembly(Assembly assembly) { 
        object[] attributes = assembly.GetCustomAttributes(typeof(PrimaryInteropAssemblyAttribute), false); 

        if (attributes == null)
            return false;

        return (attributes.Length > 0);
    }
 
    //
    // Utility funtion to display messages.
    //
    internal static void WriteMessage(string message) { 
		ProjectConverter.ErrorReporter.Log(message);
    }

    internal static void LogError(string message) {
		ProjectConverter.ErrorReporter.Log(string.Format("Error: {0} ", message));
    }

    internal static void LogWarning(string message) {
        // A warning is printed only when ShowWarnings is false.
        if (currentOptions != null && !currentOptions.ShowWarnings) {
			ProjectConverter.ErrorReporter.Log(string.Format("Warning: {0} ", message));
        }
    }
	
	
    // Converter instance.
    public static TypeLibConverter Converter = new TypeLibConverter();
    
}
