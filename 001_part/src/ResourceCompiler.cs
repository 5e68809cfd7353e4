/*
 * Turns a compiled Win32 .res file into .resx entries by linking it into a temporary resource-only
 * DLL and then reading that DLL's resources back. ConvertResFile finds link.exe through registry
 * probes, TempResFile runs the linker, and LoadAll loads the DLL and walks its resources by type,
 * then name, then language. The language callback groups the entries by language in entriesByType.
 * DetermineResourceType then sends each entry to a converter. The converters rebuild icons,
 * cursors and bitmaps as full image streams, split string tables into single strings, and copy
 * anything else as raw bytes. All of them write into the UnitConverter's shared
 * ResXResourceWriter.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Resources;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Threading;

/// <summary>
/// One instance lives for a single DLL load; the fields below are filled during enumeration and
/// read during conversion, so enumeration must finish before DetermineResourceType runs.
/// </summary>
internal class ResourceCompiler {

   // types of callbacks
   public delegate int ResourceNameCallback( IntPtr hModule, IntPtr lpszType, IntPtr lpszName, IntPtr lParam );
   /// <summary>
   /// The three delegates match the Win32 enumeration callbacks. Returning nonzero keeps the
   /// enumeration going, which is why every handler here returns 1 or passes on the nested call's
   /// result.
   /// </summary>
   public delegate int ResourceLanguageCallback( IntPtr hModule,  IntPtr lpszType, IntPtr lpszName, short wIDLanguage, IntPtr lParam );
   public delegate int ResourceTypeCallback( IntPtr h, IntPtr lpszType, IntPtr lp ); 

   /// <summary>
   /// Despite the name, the keys are boxed short language ids and each value is an ArrayList of
   /// ResourceEntry for that language.
   /// </summary>
   public Hashtable entriesByType;
   /// <summary>
   /// Set through the ref argument of LoadedLibrary, so FindResourceEx and the other lookups use
   /// the module that is actually loaded.
   /// </summary>
   public IntPtr moduleHandle;
   public ResXResourceWriter resourceWriter;
   /// <summary>
   /// The language that lookups use during the current DetermineResourceType pass. It must be set
   /// before any converter runs, or FindResourceEx would look up the wrong language variant.
   /// </summary>
   public short languageId;
   /// <summary>
   /// Starts true and becomes false once the enumeration sees a second, different language id.
   /// </summary>
   public bool isUniformLanguage;
   /// <summary>
   /// Holds -1 until the first language is seen; after that it keeps that first id.
   /// </summary>
   public short commonLanguage;
   /// <summary>
   /// Collects ResourceFlags bits for the language ids 0, 0x400 and 0x800 when they are met during
   /// enumeration.
   /// </summary>
   private ResourceFlags MyReturnInt;
   /// <summary>
   /// Provides the .resx output path and the shared writer, and is handed in through the private
   /// constructor.
   /// </summary>
   private UnitConverter Project = null;

   // structure from WinGDI.h
   private struct BitmapInfoHeader {
        /// <summary>
        /// With default sequential layout this struct is 40 bytes. IsInfoHeader compares the
        /// header's leading Size field against that size to tell this layout apart from the 12-byte
        /// core header.
        /// </summary>
        public Int32 Size;
        public Int32 Width;
        public Int32 Height;
        public Int16 Planes;
        public Int16 BitCount;
        public Int32 Compression;
        public Int32 SizeImage;
        public Int32 XPelsPerMeter;
        public Int32 YPelsPerMeter;
        public Int32 ColorsUsed;
        public Int32 ColorsImportant;
        public BitmapInfoHeader(bool x) {
            Size = 0;
            Width = 0;
            Height = 0;
            Planes = 0;
            BitCount = 0;
            Compression = 0;
            SizeImage = 0;
            XPelsPerMeter = 0;
            YPelsPerMeter = 0;
            ColorsUsed = 0;
            ColorsImportant = 0;
        }
   };

   // structure from WinGDI.h
   private struct BitmapCoreHeader {
        /// <summary>
        /// This struct is 12 bytes: a 4-byte size, then 16-bit width, height, planes and bit count.
        /// Headers whose Size field is not 40 are read with this layout.
        /// </summary>
        public Int32 Size;
        public Int16 Width;
        public Int16 Height;
        public Int16 Planes;
        public Int16 BitCount;
        public BitmapCoreHeader(bool x) {
            Size = 0;
            Width = 0;
            Planes = 0;
            Height = 0;
            BitCount = 0;
        }
   };

   private struct ResourceHeader {
        public Int16 Reserved;
        public Int32 DataSize;
        public Int16 Type;
        public Int16 Count;
        public Int32 Offset;
        public ResourceHeader(bool x) {
            Reserved = 0;
            DataSize = 0;
            Type = 0;
            Count = 0;
            Offset = 0;
        }
   };

   /// <summary>
   /// This struct is 16 bytes, the size of one icon-file directory slot. Only its size is used to
   /// space the slots in ResourceGroupIcon, since the slot fields are written by hand.
   /// </summary>
   public struct IconDirectoryEntry {
        public byte Width;
        public byte Height;
        public byte ColorCount;
        public byte Reserved;
        public Int16 Planes;
        public Int16 BitCount;
        public Int32 BytesInRes;
        public Int32 ImageOffset;
        public IconDirectoryEntry(bool x) {
            Width = 0;
            Height = 0;
            ColorCount = 0;
            Reserved = 0;
            Planes = 0;
            BitCount = 0;
            BytesInRes = 0;
            ImageOffset = 0;
        }
   };

   /// <summary>
   /// This struct is also 16 bytes, and its size sets the slot stride that ResourceGroupCursor
   /// reserves and seeks to. The bytes written into each slot use the icon-entry order, not these
   /// field names.
   /// </summary>
   private struct CursorDirectoryEntry {
        public byte Width;
        public byte Height;
        public Int16 HotspotX;
        public Int16 HotspotY;
        public Int16 ResourceId;
        public Int32 BytesInRes;
        public Int32 Reserved;
        public CursorDirectoryEntry(bool x) {
            Width = 0;
            Height = 0;
            HotspotX = 0;
            HotspotY = 0;
            ResourceId = 0;
            BytesInRes = 0;
            Reserved = 0;
        }
   };

   /// <summary>
   /// Pack = 2 makes this struct 14 bytes, matching the packed group-icon entries in the resource.
   /// With default packing the Int32 would be aligned and the struct would grow to 16, so the
   /// pointer walk in ResourceGroupIcon would drift off the entries.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 2)]
   private struct IconGroupEntry {
        public byte Width;
        public byte Height;
        public byte ColorCount;
        public byte Reserved;
        public Int16 Planes;
        public Int16 BitCount;
        public Int32 BytesInRes;
        public Int16 Id;
        public IconGroupEntry(bool x) {
            Width = 0;
            Height = 0;
            ColorCount = 0;
            Reserved = 0;
            Planes = 0;
            BitCount = 0;
            BytesInRes = 0;
            Id = 0;
        }
   };

   /// <summary>
   /// Also 14 bytes because of Pack = 2, so each step of the cursor group walk lands on the next
   /// entry.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 2)]
   private struct CursorGroupEntry {
        public Int16 Width;
        public Int16 Height;
        public Int16 Planes;
        public Int16 BitCount;
        public Int32 BytesInRes;
        public Int16 Id;
        public CursorGroupEntry(bool x) {
            Width = 0;
            Height = 0;
            Planes = 0;
            BitCount = 0;
            BytesInRes = 0;
            Id = 0;
        }
   };

    /// <summary>
    /// The constructor loads the DLL and copies the handle out through the ref argument before
    /// checking it, so the caller's moduleHandle is set even when the load fails and the exception
    /// is thrown.
    /// </summary>
    private struct LoadedLibrary {
        public IntPtr handle;
        public LoadedLibrary (string dllName , ref IntPtr myHand  ) {
            handle = LoadLibrary( dllName );
            myHand = handle;
            if( handle == IntPtr.Zero) {
                throw new System.Exception("Unable to load temporary dll file.");
            }
        }
        public void Unload() {
			FreeLibrary( handle );
        }
    };

   private struct ResourceEntry
   {
      /// <summary>
      /// The type and name handles are either small integer ids or pointers to strings. In the
      /// string case, TypeName and NameText hold copies made while the enumeration was running.
      /// </summary>
      public IntPtr TypeHandle;
      public IntPtr NameHandle; 
      public string TypeName;
      public string NameText;

      public ResourceEntry(int dummy) {
        TypeHandle  = IntPtr.Zero;
        NameHandle = IntPtr.Zero;
        TypeName = null;
        NameText = null;
      }
   };

   [DllImport("kernel32.dll")]
   public static extern int EnumResourceTypes( IntPtr hModule,ResourceTypeCallback lpEnumFunc,IntPtr lParam );

   [DllImport("Kernel32.dll")]
   public static extern int EnumResourceNames(
      [MarshalAs(UnmanagedType.FunctionPtr)]
      IntPtr hModule, IntPtr lpType,ResourceNameCallback lpEnumFunc, IntPtr lParam);

   [DllImport("Kernel32.dll")]
   public static extern int EnumResourceLanguages(
      IntPtr hModule,  IntPtr lpType,IntPtr lpName, ResourceLanguageCallback lpEnumFunc, IntPtr lParam);

   /// <summary>
   /// This lookup is language-specific; every resource read here goes through it with languageId,
   /// so each language pass reads its own variant.
   /// </summary>
   [DllImport("Kernel32.dll")]
   public static extern IntPtr FindResourceEx(
      IntPtr hModule,IntPtr lpType,IntPtr lpName,short wLanguage );


   [DllImport("Kernel32.dll")]
   public static extern IntPtr FindResource(
      IntPtr hModule,IntPtr lpName, IntPtr lpType);

   [DllImport("Kernel32.dll")]
   public static extern IntPtr LoadResource(
      IntPtr hModule, IntPtr hResInfo);

   [DllImport("Kernel32.dll")]
   public static extern IntPtr LockResource(
      IntPtr hglobal);

   [DllImport("Kernel32.dll")]
   public static extern int SizeofResource(
      IntPtr hModule, IntPtr hResource);

   [DllImport("Kernel32.dll")]
   public static extern int GetLastError();

   [DllImport( "kernel32.dll")]
   private static extern IntPtr LoadTypeLib( string szFile );

   [DllImport( "Kernel32.dll")]
   public static extern IntPtr LoadLibrary( string dll );

   [DllImport( "kernel32.dll")]
   public static extern System.IntPtr FreeLibrary( IntPtr hModule );

   [DllImport( "kernel32.dll")]
   public static extern IntPtr BeginUpdateResource( string Name, bool DeleteExistingResources );

   [DllImport( "kernel32.dll")]
   public static extern IntPtr EndUpdateResource( IntPtr h, bool cancel );
   
   [DllImport( "kernel32.dll")]
   public static extern int UpdateResource( IntPtr o, IntPtr i, IntPtr l, short z, byte [] data, int size );

   private enum MyResNum {RT_CURSOR = 1,RT_BITMAP = 2,RT_ICON = 3,RT_STRING = 6,RT_GROUP_CURSOR = 12,RT_GROUP_ICON = 14,RT_VERSION = 16,
              RT_ANIICON = 22 };

   // bit count of a BITMAPINFOHEADER or BITMAPCOREHEADER
   private static short GetBitCount(IntPtr ip) {   
        // The layout is chosen by the leading size field, because the bit count sits at a
        // different offset in the two header forms.
        if (IsInfoHeader(ip) == true) {
            BitmapInfoHeader bih = (BitmapInfoHeader) Marshal.PtrToStructure( ip, typeof( BitmapInfoHeader ));
            return (bih.BitCount);
        }else{
            BitmapCoreHeader bch = (BitmapCoreHeader) Marshal.PtrToStructure( ip, typeof( BitmapCoreHeader ));
            return (bch.BitCount);
        }
   }

   /// <summary>
   /// Returns the compression code of an info header, or 0 if marshalling throws. It is only called
   /// for 16- and 32-bit images when checking for bit-field masks.
   /// </summary>
   private static int GetCompression(IntPtr b) {
        try{
            BitmapInfoHeader bih=(BitmapInfoHeader)Marshal.PtrToStructure( b, typeof(BitmapInfoHeader));
            return (bih.Compression);
        } catch {
        }
        return (0);
   }

   // number of palette colors for a bit count
   private static int ColorsFromBitCount(int NumOfBitsPerPixel) {
        // Bit counts not listed here, such as 16 and 32, return 0, meaning no palette. A 24-bit
        // count returns 2^24, which callers mask down.
        switch (NumOfBitsPerPixel) {
            case 1: return (2);
            case 4: return (16);
            case 8: return (256);
            case 24: return (0x1000000);
        }
        return (0);
   }

   /// <summary>
   /// A nonzero ColorsUsed in an info header wins. Otherwise the count comes from the bit depth, so
   /// an 8-bit header with ColorsUsed 0 gives 256.
   /// </summary>
   private static int GetColorCount(IntPtr ip) {
        if (IsInfoHeader(ip)) {
            BitmapInfoHeader bih = (BitmapInfoHeader) Marshal.PtrToStructure(ip, typeof(BitmapInfoHeader));
            if (bih.ColorsUsed != 0) {
                return (bih.ColorsUsed);
            }
        }
        short bitCount = GetBitCount(ip);
        return ColorsFromBitCount(bitCount);
   }

   /// <summary>
   /// Width is read from the info layout when the size field says so; the core layout is read only
   /// in the catch path.
   /// </summary>
   private static int GetImageWidth(IntPtr ip) {
      try {
            BitmapInfoHeader bih = (BitmapInfoHeader) Marshal.PtrToStructure(ip, typeof(BitmapInfoHeader));
            if (bih.Size == Marshal.SizeOf(bih)) {
                return (bih.Width);  
            }
        } catch {
            BitmapCoreHeader bch = (BitmapCoreHeader) Marshal.PtrToStructure(ip, typeof(BitmapCoreHeader));
            return (bch.Width);
        }
        return (0);
   }

   /// <summary>
   /// Returns the stored height, which for icon and cursor images covers both the color image and
   /// the mask, so callers halve it.
   /// </summary>
   private static int GetImageHeight(IntPtr ip) {
        BitmapInfoHeader bih = (BitmapInfoHeader) Marshal.PtrToStructure(ip, typeof(BitmapInfoHeader));
        if (bih.Size == Marshal.SizeOf(bih)) {   
            return(bih.Height);
        }
        BitmapCoreHeader bch = (BitmapCoreHeader) Marshal.PtrToStructure(ip, typeof(BitmapCoreHeader));
        return(bch.Height);
   }

   /// <summary>
   /// True only when the first Int32 equals 40, the marshalled size of BitmapInfoHeader.
   /// </summary>
   private static bool IsInfoHeader(IntPtr ip) {
        BitmapInfoHeader bih = (BitmapInfoHeader) Marshal.PtrToStructure(ip, typeof(BitmapInfoHeader));
        return (bih.Size == Marshal.SizeOf(bih));
   }

   /// <summary>
   /// Reads only the leading Int32, so it gives 40 for info headers and 12 for core headers.
   /// ResourceBitmap uses it to find where the palette begins.
   /// </summary>
   private static int GetHeaderSize(IntPtr ip) {
        BitmapInfoHeader bih=(BitmapInfoHeader) Marshal.PtrToStructure(ip, typeof(BitmapInfoHeader));
        return bih.Size;
   }

  /// <summary>
  /// Gives the byte size of the color table that sits between the header and the pixels.
  /// ResourceBitmap needs it to compute the pixel offset.
  /// </summary>
  private static int GetPaletteSize(IntPtr ip) {
        int depth=0;

        // Masking to 16 bits makes the 24-bit count of 0x1000000 come out as 0, so 24-bit images
        // get no palette.
        short Flags= (short) (GetColorCount(ip) & 0xffff);

        // With no palette, a 16- or 32-bit image using compression 3 still has three 4-byte masks
        // after the header, which gives the 12 returned below.
        if (Flags == 0) {
            short ResType = GetBitCount( ip);
            if ((ResType == 16 ) || (ResType == 32)) {
                if (GetCompression(ip) == 3 ) { 
                    return (12); // three color masks for BI_BITFIELDS
                }
            }
        }

        // Core headers use 3-byte palette entries and info headers use 4-byte entries. For
        // example, a 4-bit core header gives 16 * 3 = 48 bytes.
        if (IsInfoHeader(ip) == false) 
            depth=3;
        else
            depth=4;

      return Flags * depth;
   }

   /// <summary>
   /// For each type, starts the name enumeration on the same module with the next-level callback.
   /// </summary>
   private int MyResTypeCallScallback(IntPtr hModule, IntPtr lpszType, IntPtr lParam)
   {
      return ( EnumResourceNames ( hModule, lpszType, new ResourceNameCallback(MyResNameCallScallback), IntPtr.Zero));
   }
   
   /// <summary>
   /// For each name, starts the language enumeration, so the language callback runs once for every
   /// (type, name, language) triple.
   /// </summary>
   private int MyResNameCallScallback(IntPtr hModule, IntPtr lpszType,  IntPtr lpszName, IntPtr lParam)
   {
      return ( EnumResourceLanguages (   hModule , lpszType, lpszName ,new ResourceLanguageCallback(MyResLangCallScallback ) , IntPtr.Zero)) ;
   }

  /// <summary>
  /// Records one ResourceEntry per (type, name, language), keyed by language. It also tracks
  /// whether all entries share one language.
  /// </summary>
  private int MyResLangCallScallback(IntPtr hModule , IntPtr lpszType , IntPtr lpszName, short wLanguage , IntPtr lParam ) {
      ArrayList alpha;
      ResourceEntry MyResInfo = new ResourceEntry(0);
      
      // The first language seen replaces the -1 sentinel. Any later language that differs clears
      // isUniformLanguage and leaves commonLanguage unchanged.
      if (((commonLanguage != wLanguage) && (commonLanguage != -1))  ) 
         isUniformLanguage = false;
      else
         commonLanguage = wLanguage;

      if( wLanguage == 0 ) MyReturnInt |= ResourceFlags.Neutral;
      else if( wLanguage == 0x400 ) MyReturnInt |= ResourceFlags.Sublanguage;
      else if( wLanguage == 0x800 ) MyReturnInt |= ResourceFlags.Extended;
         
      MyResInfo.TypeHandle = lpszType;
      MyResInfo.NameHandle = lpszName ;

      // A handle whose bits above the low 16 are all zero is an integer id rather than a string
      // pointer. For example, a numeric name 101 keeps NameText null and is later written as
      // "101".
      if ((lpszName.ToInt64() >> 16) != 0) { MyResInfo.NameText = Marshal.PtrToStringAnsi(lpszName ); }
      else { MyResInfo.NameText = null; }

      if ((lpszType.ToInt64() >> 16) != 0) { MyResInfo.TypeName = Marshal.PtrToStringAnsi(lpszType ); }
      else { MyResInfo.TypeName = null; }

      alpha = (ArrayList) entriesByType[wLanguage];  // one list of resources per language
      if (alpha == null) {
         alpha=new ArrayList();
         entriesByType[wLanguage]=alpha;
      }

      // Returning 1 continues the language enumeration.
      alpha.Add( MyResInfo );
      return(1);
    }

   /// <summary>
   /// Creates the per-DLL state object, loads the DLL, enumerates it, and then converts one
   /// language at a time.
   /// </summary>
   private static void LoadAll(String x, UnitConverter Project)
   {
        ResourceCompiler p = new ResourceCompiler(Project);
        LoadedLibrary ML = new LoadedLibrary(x, ref p.moduleHandle);

        // enumerates types, then names, then languages of every resource in the module
        EnumResourceTypes(ML.handle, new ResourceTypeCallback(p.MyResTypeCallScallback), IntPtr.Zero);

        // The keys were stored as boxed shorts, so the cast to short matches them. Each pass sets
        // languageId before its entries are read.
        foreach( DictionaryEntry dey in p.entriesByType) {
           p.DetermineResourceType((short) dey.Key,(ArrayList) dey.Value);
        }
        // The module stays loaded until every language has been converted, because the converters
        // read resource memory straight from it.
        ML.Unload();
   }

   /// <summary>
   /// Looks up a resource by raw type and id handles in the current language, returns a pointer to
   /// its locked data, and reports its byte length through Size. The group converters use it to
   /// fetch member images by numeric id.
   /// </summary>
   private IntPtr LockResFromIntPtrs(IntPtr lpType, IntPtr lpName, ref int Size) {
      IntPtr hRes = FindResourceEx(moduleHandle, lpType, lpName, languageId); //get resource handle
      IntPtr ip   = LoadResource(moduleHandle,hRes);
      Size        =SizeofResource(moduleHandle, hRes);
      return (LockResource(ip));
   }

   /// <summary>
   /// If the entry holds string names, fresh ANSI copies of the saved text are made for the lookup.
   /// The pointers captured during enumeration are not reused.
   /// </summary>
   private IntPtr LockRes(ResourceEntry MyResInfo, ref int nItemSize) { 
      IntPtr vt = MyResInfo.TypeHandle;
      IntPtr vn = MyResInfo.NameHandle;
      IntPtr ip;
        
      try {
            if (MyResInfo.TypeName != null ) {vt = Marshal.StringToHGlobalAnsi(MyResInfo.TypeName); }
            if (MyResInfo.NameText != null) {vn = Marshal.StringToHGlobalAnsi(MyResInfo.NameText);}
            IntPtr hRes = FindResourceEx(moduleHandle,vt,vn,languageId); //get resource handle
            IntPtr hGlobal = LoadResource(moduleHandle,hRes);
            nItemSize=SizeofResource(moduleHandle,hRes);
            ip = LockResource(hGlobal);
      }
      finally { // cleanup
            // A copy was made only when the pointer now differs from the entry's original handle,
            // so only copies are freed and module-owned pointers are left alone.
            if (vt != MyResInfo.TypeHandle) { Marshal.FreeHGlobal(vt); }
            if (vn != MyResInfo.NameHandle) { Marshal.FreeHGlobal(vn); }
      }
      return (ip);
   }

    // * this function breaks down the resources of one language by type, so that we can 
    // * find all the bitmaps, icons, etc.
    private void DetermineResourceType(short language, ArrayList resItems ) {
      // Every converter below reads languageId through LockRes or FindResourceEx, so it must be
      // assigned before the loop.
      languageId=language;
      string filename = Project.ResourceFile;

      ResXResourceWriter sa=null;
      // The writer is created only on the first call and then reused from the UnitConverter, so
      // all languages and later .res files go into the same .resx output.
      if(Project.ResourceWriter == null) { 
         Project.ResourceWriter = new ResXResourceWriter(filename); 
      }
      sa=Project.ResourceWriter;
      resourceWriter=sa;

      foreach(ResourceEntry MyResInfo in resItems) {
         // A string-typed entry's handle is a pointer with nonzero high bits, so it never equals
         // these small ids and always takes the raw path.
         int x= (int) MyResInfo.TypeHandle;

         switch (x){
            case (int)MyResNum.RT_GROUP_CURSOR:
               ResourceGroupCursor(MyResInfo );
               break;
            case (int)MyResNum.RT_BITMAP:
               ResourceBitmap(MyResInfo);
               break;
            case (int)MyResNum.RT_GROUP_ICON:
               ResourceGroupIcon(MyResInfo);
               break;
            case (int)MyResNum.RT_STRING:
               ResourceString(MyResInfo);
               break;
            // Single icon and cursor images are skipped because they are pulled in through their
            // group entries. Animated icons and version resources are skipped entirely.
            case (int)MyResNum.RT_ICON :
            case (int)MyResNum.RT_CURSOR :
            case (int)MyResNum.RT_ANIICON:
            case (int)MyResNum.RT_VERSION:
                break;
            default:
                ResourceRaw( MyResInfo );
                break;
         }
       }
    }

    /// <summary>
    /// Builds the key as prefix plus name, where the name is either the text or the numeric id. For
    /// example, icon group 101 becomes "ico101" and a named cursor "ARROW" becomes "curARROW".
    /// </summary>
    private void AddNamedResource(String w, ResourceEntry what, Object so ) {
    string qq=null;

    if(what.NameText != null) {  // it's a named resource
        qq=what.NameText;
    }
    else {   // it's a numeric id
        qq=what.NameHandle.ToString();
    }


    resourceWriter.AddResource(      w+ qq, so);
    }

    /// <summary>
    /// Copies the resource bytes unchanged into the .resx as a byte array.
    /// </summary>
    private void ResourceRaw(ResourceEntry MyResInfo) {
    string sType, sName; int sLen=0;
    IntPtr raw;
    raw =LockRes( MyResInfo, ref sLen);
    byte[] myTempByteArray = new byte[sLen];
    Marshal.Copy(raw, myTempByteArray,0,sLen);

    // Numeric types get a "ctm" prefix and the two parts are joined with an underscore. For
    // example, type 23 with id 5 gives "ctm23_5", and string type "DATA" named "CFG" gives
    // "DATA_CFG".
    if (MyResInfo.TypeName != null) {sType=MyResInfo.TypeName; }
    else {sType="ctm"+ ((IntPtr) MyResInfo.TypeHandle).ToString(); }

    if (MyResInfo.NameText != null) {sName=MyResInfo.NameText; } 
    else {sName=MyResInfo.NameHandle.ToString(); }

    sType=sType + "_" + sName;

    resourceWriter.AddResource(sType,myTempByteArray);
   }

   // GROUP CURSOR

   private void ResourceGroupCursor(ResourceEntry MyResInfo) {
      // Rebuilds an icon-format stream from a cursor group so that System.Drawing.Icon can read
      // it. Each slot records the image size and its offset within that stream.
      int byteLength = 0;
    
      MemoryStream ms;
      BinaryWriter br;
      Icon ico;
      CursorDirectoryEntry cursorEntry = new CursorDirectoryEntry();

      IntPtr CursorIp = LockRes(MyResInfo, ref byteLength);

      ms=new MemoryStream();
      br=new BinaryWriter(ms);
    
      // The group data starts with three Int16 values; the count is the third one at offset 4, and
      // the entries begin at offset 6.
      short GroupCount    = Marshal.ReadInt16(CursorIp, 4) ;
      CursorIp=new IntPtr(CursorIp.ToInt32()+6);
    
      // The new header writes type 1, the icon type, so Icon accepts the stream even though the
      // images come from cursors.
      br.Write((Int16)0);
      br.Write((Int16)1   );
      br.Write(GroupCount   );

      // Room for every directory slot is reserved right after the 6-byte header, and the image
      // data is appended after it. With 2 images the data starts at 6 + 2 * 16 = 38.
      long currentbrLocation=ms.Position;
      ms.SetLength (currentbrLocation + Marshal.SizeOf(cursorEntry) * GroupCount);
      br.Seek (Marshal.SizeOf(cursorEntry) * GroupCount,SeekOrigin.Current);
      byte [] TastyByteSoup ; long prevLocation;
        
      for (int i = 0; i < GroupCount ; i++) {
         byteLength = 0;
         // Each group entry gives the id of one cursor image (type 1), which is then loaded in the
         // same language.
         CursorGroupEntry cursorDir=(CursorGroupEntry) Marshal.PtrToStructure(CursorIp,typeof(CursorGroupEntry));
         CursorIp=new IntPtr(CursorIp.ToInt32()+Marshal.SizeOf(cursorDir));
         prevLocation=ms.Position;    
         // A single cursor resource starts with a 4-byte hotspot before its bitmap header. The
         // code skips it and drops it from the length, so the header readers below see the DIB.
         IntPtr fip =LockResFromIntPtrs(new IntPtr(1),new IntPtr(cursorDir.Id),ref byteLength);
         fip=new IntPtr(fip.ToInt32()+4); // skip the hotspot
         byteLength-=4;    
         TastyByteSoup=new byte[byteLength];
         Marshal.Copy(fip, TastyByteSoup,0,byteLength);
         br.Write(TastyByteSoup);
         long nextIndex=ms.Position;
         // The writer jumps back to slot i, fills it in, then returns to the end of the data. The
         // order matters because the size and offset are known only after the image has been
         // written.
         br.Seek((int)(currentbrLocation + i *  Marshal.SizeOf(cursorEntry)),SeekOrigin.Begin); 
         br.Write((Byte) GetImageWidth(fip));
         br.Write((Byte) (GetImageHeight(fip) /2)); // height holds image and mask
         // The color count is masked to one byte, so 256 colors is stored as 0 and 16 colors as
         // 16.
         br.Write((Byte) ((GetColorCount(fip))& 0xff));
         br.Write((Byte) 00);
         br.Write((Int16) 00);
         br.Write((Int16) 00);
         br.Write(byteLength);
         br.Write((int) prevLocation);        
         br.Seek((int) nextIndex,SeekOrigin.Begin);
      }  
    // The stream must be rewound before Icon reads it.
    br.Seek(0,SeekOrigin.Begin);
    ico=new Icon(ms );
    AddNamedResource( "cur",MyResInfo, ico);
   }

   // ICON

   private void ResourceGroupIcon(ResourceEntry MyResInfo) {
      // Builds an icon-file stream (header, directory slots, image data) from a group-icon
      // resource and its member images, then stores the resulting Icon.
      IntPtr GroupIconIp=IntPtr.Zero;
      IntPtr nIp         =IntPtr.Zero;

      long currentbrLocation; IconGroupEntry ide;
      BinaryWriter br;
      IconDirectoryEntry idea = new IconDirectoryEntry(); Icon ico;
      byte[] Soup;
        
    
      int CurrentPosition=0; int byteLength=0;

      GroupIconIp= LockRes(MyResInfo,ref byteLength);


      br = new BinaryWriter( new System.IO.MemoryStream());
 
      // The first two reads only step past the reserved and type fields; the third Int16 is the
      // number of images.
      Marshal.ReadInt16(GroupIconIp); CurrentPosition+=2;
      Marshal.ReadInt16(GroupIconIp,CurrentPosition); // resource type
      CurrentPosition+=2;
      int GroupCount = Marshal.ReadInt16(GroupIconIp,CurrentPosition);
      CurrentPosition+=2;

      // write an icon header since we don't have one
      br.Write((Int16)0);
      // Type 1 marks the rebuilt stream as an icon.
      br.Write((Int16)1);
      br.Write((Int16)GroupCount  );

      // As with cursors, all 16-byte slots are reserved before any image data. Image i's slot is
      // at 6 + i * 16.
      currentbrLocation=br.BaseStream.Position;
      br.BaseStream.SetLength (currentbrLocation + Marshal.SizeOf(idea)*GroupCount);
      br.BaseStream.Seek (Marshal.SizeOf(idea)*GroupCount,SeekOrigin.Current); 
      // The walk pointer now moves to the first 14-byte group entry, and CurrentPosition is not
      // used for reading after this.
      GroupIconIp=new IntPtr(GroupIconIp.ToInt32() + CurrentPosition);
      CurrentPosition=0;
      long InitalDataPos=0; long FinalPos=0;

      for (int i = 0; i < GroupCount; i++) {       
         byteLength = 0;
         InitalDataPos=0;
         // Each packed entry supplies the id of one image (type 3) to load.
         ide=(IconGroupEntry)Marshal.PtrToStructure(GroupIconIp, typeof(IconGroupEntry));
         GroupIconIp=new IntPtr(GroupIconIp.ToInt32() + Marshal.SizeOf(ide));
         InitalDataPos=br.BaseStream.Position;
            
         nIp =LockResFromIntPtrs(new IntPtr(3),new IntPtr(ide.Id),ref byteLength);

         // When the image lookup yields a null pointer, nothing is appended and that slot is not
         // filled in.
         if(nIp != IntPtr.Zero) {
            idea=(IconDirectoryEntry)Marshal.PtrToStructure(nIp,typeof(IconDirectoryEntry)); 
            Soup =new byte[byteLength];
            Marshal.Copy(nIp,Soup,0,byteLength);
            br.Write(Soup);
            FinalPos=br.BaseStream.Position;
               
            // go back and fill out the directory entry with the correct values
            br.Seek((int)(currentbrLocation + i*Marshal.SizeOf(idea)),SeekOrigin.Begin);
            br.Write((Byte) GetImageWidth(nIp));
            br.Write((Byte) (GetImageHeight(nIp) /2)); // height holds image and mask
            br.Write((Byte) ((GetColorCount(nIp)) & 0xff));
            br.Write((Byte) 00);
            br.Write((Int16) 00); // planes
            br.Write((Int16) 00); // bits per pixel
            br.Write(byteLength);
            br.Write((int) InitalDataPos);
            br.Seek((int) FinalPos,SeekOrigin.Begin);
         }
      }  
      // The stream is rewound so that Icon reads from the header.
      br.BaseStream.Seek(0,SeekOrigin.Begin);
      ico=new Icon(br.BaseStream);
      AddNamedResource("ico",MyResInfo, ico);
   }

   // BITMAP

   private void ResourceBitmap(ResourceEntry MyResInfo) {
      // Bitmap resources store the info or core header, palette and pixels, but no file header.
      // The code prepends the 14-byte file header that Bitmap(Stream) needs.
      int sLen=0;
      IntPtr TempIp=IntPtr.Zero;
      TempIp=LockRes(MyResInfo,ref sLen);
      MemoryStream ms;
      ms=new System.IO.MemoryStream();
      BinaryWriter br;
      br=new BinaryWriter(ms);
      // 0x4d42 written little-endian puts the bitmap file signature bytes first.
      br.Write((Int16)0x4d42); // signature
      // The size field is sLen plus the 14-byte header. The offset field uses the same
      // base of 14.
      br.Write((Int32) sLen+14);     // file size
      br.Write((Int32)0);	  // reserved
      // The pixel offset counts the header and then the palette. Example: an 8-bit info header
      // gives 14 + 1024 + 40.
      br.Write((Int32) 14+GetPaletteSize(TempIp)+GetHeaderSize(TempIp)); // offset to start of image data in bytes
      // The resource bytes follow the 14-byte header unchanged, so the header and palette sizes
      // used in the offset match what follows.
      byte[] TempByteArray = new byte[sLen];
      Marshal.Copy(TempIp,TempByteArray,0,sLen);
      br.Write(TempByteArray);

      // The stream must be rewound before Bitmap parses it.
      ms.Seek(0,SeekOrigin.Begin);

      Bitmap bmp;
      bmp=new Bitmap(ms);
      AddNamedResource("bmp",MyResInfo, bmp);
   }

   // STRING
   private void ResourceString(ResourceEntry MyResInfo) {
      // Splits one string-table block into separate .resx strings named "str" plus the string id.
      IntPtr myres=IntPtr.Zero; IntPtr o=IntPtr.Zero;
      myres = FindResourceEx(moduleHandle,MyResInfo.TypeHandle,MyResInfo.NameHandle,languageId); //get handle
      o     = LoadResource(moduleHandle,myres);
        
      IntPtr ip2 =LockResource(o);

      int x=SizeofResource(moduleHandle, myres);

      // The end pointer is the block start plus the resource size. The loop stops when the read
      // pointer reaches it.
      IntPtr bip=new IntPtr( (int) ip2 + x);
        
      char[] chars=new char[100];
        
      // each string block holds 16 strings, block n starts with id (n-1)*16
      int index=((int) MyResInfo.NameHandle - 1) * 16;

      // Each entry is an Int16 character count followed by that many UTF-16 characters. An empty
      // slot is just a zero count and still uses up one id.
      while ((int) ip2 < (int) bip) { 
         short currStringSize=Marshal.ReadInt16(ip2);
         ip2=new IntPtr((int) ip2 + 2);
         if (currStringSize != 0) {
            // The buffer grows only when a string does not fit. For a length of 150, it is
            // replaced with 151 characters.
            if(chars.Length <= currStringSize) {
               chars = new char[currStringSize+1];
            }
            Marshal.Copy(ip2,chars,0,(int) currStringSize);
            // The pointer moves past the characters at two bytes each. A 5-character string
            // consumes 2 + 10 bytes in total.
            ip2=new IntPtr((int) ip2 + (2 * currStringSize));
            string actString = new string(chars,0,(int) currStringSize);
            resourceWriter.AddResource("str"+index,actString );
         }
         // The index advances for empty entries too, so for block 7 the ids run from 96 to 111
         // whether or not each one has text.
         index++;
      }
   }

   /// <summary>
   /// Private because instances are created only by LoadAll. The -1 sentinel lets the first
   /// enumerated language become commonLanguage.
   /// </summary>
   private ResourceCompiler(UnitConverter D) {
      entriesByType = new Hashtable();
      isUniformLanguage = true;
      commonLanguage = -1;
      MyReturnInt = ResourceFlags.None;
      Project = D;
   }

   /// <summary>
   /// GetTempFileName creates a unique name; appending ".dll" makes a separate path, and any file
   /// already at that path is deleted so the linker can write there.
   /// </summary>
   static string NewProjectTempFilename() {
        string resFileName= Path.GetTempFileName() + ".dll";
        try {
            if (File.Exists(resFileName)) File.Delete(resFileName);
        } catch { }
        return resFileName;
   }

   /// <summary>
   /// Tries each registry probe in a fixed order and returns the first linker path whose directory
   /// also holds cvtres.exe. Any probe can set hAVC along the way.
   /// </summary>
   static string GetLinkerLocation(ref string hAVC) {
      string aLink=null;
      try {
         aLink = GetVC2010LinkLocation(ref hAVC);
         if (aLink != null) {
            return aLink;
         }
         aLink = GetVC2008LinkLocation(ref hAVC);
         if (aLink != null) {
            return aLink;
         }
         aLink = GetVC2005LinkLocation(ref hAVC);
         if (aLink != null) {
            return aLink;
         }
         aLink = GetVC2003LinkLocation(ref hAVC);
         if (aLink != null) {
            return aLink;
         }
         aLink = GetLinkExeLocation(ref hAVC);
         if (aLink != null) {
            return aLink;
         }
         aLink = GetVC6LinkLocation(ref hAVC);
         if (aLink != null) {
            return aLink;
         }
      } catch {
      }
      // If every probe fails, the bare name is returned so the process start resolves it from
      // PATH. EnvLinkExePath may still be empty, in which case TempResFile throws.
      return "link.exe";
   }

   /// <summary>
   /// Probes the 7.0 setup key: VC\ProductDir plus "bin" gives the linker directory, and
   /// VS\EnvironmentDirectory goes into hAVC.
   /// </summary>
   static string GetLinkExeLocation(ref string hAVC) {
      string aLink=null;
      RegistryKey RegPath=null;
      RegistryKey RegPath2=null;
      RegistryKey RegPath3=null;

      try {
         RegPath=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\7.0\Setup");
        if (RegPath == null) {
            return null;
        }
      } catch {
        return null;
      }
      try {
            try {
            RegPath2=RegPath.OpenSubKey(@"VC");
            aLink= Path.Combine(RegPath2.GetValue("ProductDir").ToString(), "bin");
            }
            catch {
            aLink="";
            }
      }
      finally {
                if(RegPath2 != null) { RegPath2.Close(); }
      }

      try {
            try {
             RegPath3=RegPath.OpenSubKey(@"VS");
             hAVC =(String) RegPath3.GetValue("EnvironmentDirectory");
             RegPath3.Close();
            } 
            catch {
            hAVC="";
            }
      }
      finally {
                if(RegPath3 != null) { RegPath3.Close(); }
      }
      RegPath.Close();
        
      string MSLink=Path.Combine(aLink, "link.exe" );
      string cvtres=Path.Combine(aLink, "cvtres.exe");

      // The directory is accepted only when both link.exe and cvtres.exe are present.
      if(File.Exists ( MSLink) && File.Exists ( cvtres) ) {
        return(MSLink);
      }             
      return(null); 
   }

   /// <summary>
   /// Probes the 6.0 setup key. Here the environment path is set to the linker's bin directory
   /// itself.
   /// </summary>
   static string GetVC6LinkLocation(ref string hAVC) {
     string aLink=null;
      RegistryKey RegPath=null;
      RegistryKey RegPath2=null;

      try {
          RegPath=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\6.0\Setup");
          if (RegPath == null) {
             return null;
          }
      } catch {
        return null;
      }
      try {
       RegPath2=RegPath.OpenSubKey(@"Microsoft Visual C++");
       aLink= Path.Combine(RegPath2.GetValue("ProductDir").ToString(), "bin");
       // If ProductDir is missing, the exception is swallowed and aLink stays null, which makes
       // this probe return null below.
       hAVC=aLink;
      } catch {
      }
      if(RegPath2 != null) { RegPath2.Close(); }
      if(RegPath != null) { RegPath.Close(); }

      if(aLink == null) { return(null); }
      string MSLink=Path.Combine(aLink, "link.exe" );
      string cvtres=Path.Combine(aLink, "cvtres.exe");

      if(File.Exists ( MSLink) && File.Exists ( cvtres) ) {
        return(MSLink);
      }             
      return(null); 
   }

   // VC++ 2010 linker and environment location
   static string GetVC2010LinkLocation(ref string hAVC) {
      // Follows the same pattern as the other newer probes: the VC key gives the bin directory and
      // the VS key gives the environment directory.
      string aLink=null;
      RegistryKey rk0=null;
      RegistryKey rk2=null;
      RegistryKey rk3=null;
      string MSLink=null;

      try {
        rk0=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\10.0\Setup");
        if (rk0 == null) {
            return null;
        }
      } catch {
        return null;
      }
      try {
        try{
            // aLink is where the Link.exe file is located.
            rk2=rk0.OpenSubKey(@"VC");
            aLink= Path.Combine((string) rk2.GetValue("ProductDir"), "bin");
        } catch {
        aLink="";
        }
      }finally{
    if(rk2 != null) { rk2.Close(); rk2=null; }
      }
      
      try {
        try{
                rk3=rk0.OpenSubKey(@"VS");
                hAVC =(string) rk3.GetValue("EnvironmentDirectory");

                // if the bin directory is missing, look below the product directory
                try {                
                    // When the VC bin directory does not exist, the fallback is the VS ProductDir
                    // with VC\bin appended.
                    if ((aLink!=null) && (aLink!="") && !Directory.Exists(aLink))  aLink=Path.Combine((string) rk3.GetValue("ProductDir"), @"VC\bin");
                } catch {
                    aLink="";
                }
                rk3.Close();
            } 
            catch {
            hAVC="";
            }
        }finally{
            if(rk3 != null) { rk3.Close(); rk3=null; }
        }
        if(rk0 != null) { rk0.Close(); }
        
      // An empty or null directory fails the probe, so GetLinkerLocation moves on to the next one.
      if (aLink == null || aLink.Length==0 ) { return(null); }
      MSLink=Path.Combine(aLink, "link.exe" );


      string cvtres=Path.Combine(aLink, "cvtres.exe");
      if(File.Exists ( MSLink) ) {
          if ( File.Exists ( cvtres)) {
            return(MSLink);
          }
          return(null);
      }
      return(null);
   }

   // VC++ 2008 linker and environment location
   static string GetVC2008LinkLocation(ref string hAVC) {
      // Same steps as the previous probe, but reading the 9.0 setup key.
      string aLink=null;
      RegistryKey rk0=null;
      RegistryKey rk2=null;
      RegistryKey rk3=null;
      string MSLink=null;

      try {
        rk0=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\Setup");
        if (rk0 == null) {
            return null;
        }
      } catch {
        return null;
      }
      try {
        try{
            // aLink is where the Link.exe file is located.
            rk2=rk0.OpenSubKey(@"VC");
            aLink= Path.Combine((string) rk2.GetValue("ProductDir"), "bin");
        } catch {
        aLink="";
        }
      }finally{
    if(rk2 != null) { rk2.Close(); rk2=null; }
      }
      
      try {
        try{
                rk3=rk0.OpenSubKey(@"VS");
                hAVC =(string) rk3.GetValue("EnvironmentDirectory");

                // if the bin directory is missing, look below the product directory
                try {                
                    if ((aLink!=null) && (aLink!="") && !Directory.Exists(aLink))  aLink=Path.Combine((string) rk3.GetValue("ProductDir"), @"VC\bin");
                } catch {
                    aLink="";
                }
                rk3.Close();
            } 
            catch {
            hAVC="";
            }
        }finally{
            if(rk3 != null) { rk3.Close(); rk3=null; }
        }
        if(rk0 != null) { rk0.Close(); }
        
      if (aLink == null || aLink.Length==0 ) { return(null); }
      MSLink=Path.Combine(aLink, "link.exe" );


      string cvtres=Path.Combine(aLink, "cvtres.exe");
      if(File.Exists ( MSLink) ) {
          if ( File.Exists ( cvtres)) {
            return(MSLink);
          }
          return(null);
      }
      return(null);
   }

   // VC++ 2005 linker and environment location
   static string GetVC2005LinkLocation(ref string hAVC) {
      // Same steps again, reading the 8.0 setup key.
      string aLink=null;
      RegistryKey rk0=null;
      RegistryKey rk2=null;
      RegistryKey rk3=null;
      string MSLink=null;

      try {
        rk0=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0\Setup");
        if (rk0 == null) {
            return null;
        }
      } catch {
        return null;
      }
      try {
        try{
            rk2=rk0.OpenSubKey(@"VC");
            aLink= Path.Combine((string) rk2.GetValue("ProductDir"), "bin");
        } catch {
        aLink="";
        }
      }finally{
    if(rk2 != null) { rk2.Close(); rk2=null; }
      }
      
      try {
        try{
                rk3=rk0.OpenSubKey(@"VS");
                hAVC =(string) rk3.GetValue("EnvironmentDirectory");
                try {                
                    if ((aLink!=null) && (aLink!="") && !Directory.Exists(aLink))  aLink=Path.Combine((string) rk3.GetValue("ProductDir"), "VC\\bin");
                } catch {
                    aLink="";
                }
                rk3.Close();
            } 
            catch {
            hAVC="";
            }
        }finally{
            if(rk3 != null) { rk3.Close(); rk3=null; }
        }
        if(rk0 != null) { rk0.Close(); }
        
      if (aLink == null || aLink.Length==0 ) { return(null); }
      MSLink=Path.Combine(aLink, "link.exe" );
      
      string cvtres=Path.Combine(aLink, "cvtres.exe");
      if(File.Exists ( MSLink) ) {
          if ( File.Exists ( cvtres)) {
            return(MSLink);
          }
          return(null);
      }
      return(null);
   }

   // VC++ .NET 2003 linker and environment location
   static string GetVC2003LinkLocation(ref string hAVC) {
      // Same steps, reading the 7.1 setup key, with Vc7\bin as the fallback below ProductDir.
      string aLink=null;
      RegistryKey rk0=null;
      RegistryKey rk2=null;
      RegistryKey rk3=null;
      string MSLink=null;

      try {
        rk0=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\7.1\Setup");
        if (rk0 == null) {
            return null;
        }
      } catch {
        return null;
      }
      try {
        try{
            // aLink is where the Link.exe file is located.
            rk2=rk0.OpenSubKey(@"VC");
            aLink= Path.Combine((string) rk2.GetValue("ProductDir"), "bin");
        } catch {
        aLink="";
        }
      }finally{
    if(rk2 != null) { rk2.Close(); rk2=null; }
      }
      
      try {
        try{
                rk3=rk0.OpenSubKey(@"VS");
                hAVC =(string) rk3.GetValue("EnvironmentDirectory");

                try {                
                    if ((aLink!=null) && (aLink!="") && !Directory.Exists(aLink))  aLink=Path.Combine((string) rk3.GetValue("ProductDir"), @"Vc7\bin");
                } catch {
                    aLink="";
                }
                rk3.Close();
            } 
            catch {
            hAVC="";
            }
        }finally{
            if(rk3 != null) { rk3.Close(); rk3=null; }
        }
        if(rk0 != null) { rk0.Close(); }
        
      if (aLink == null || aLink.Length==0 ) { return(null); }

      MSLink=Path.Combine(aLink, "link.exe" );
      string cvtres=Path.Combine(aLink, "cvtres.exe");
      if(File.Exists ( MSLink) ) {
          if ( File.Exists ( cvtres)) {
            return(MSLink);
          }
          return(null);
      }
      return(null);
   }

   // links the .res file into a resource-only dll
   static TempFile TempResFile(string ResourceFile, string dllFileName)
   {
        // The environment directory is required here, so a linker found with no environment
        // directory stops the conversion before the linker is run.
        if (EnvLinkExePath == null || EnvLinkExePath.Length==0) {
            throw new System.Exception("Not find the link.exe of VC");
        }
        // The .res path is always quoted. The output path is quoted only when it contains a space.
        string myargs="\""+ResourceFile+"\"";
        string outFileName = dllFileName;
        if (dllFileName.IndexOf(" ")!=-1){
            outFileName="\"" + dllFileName + "\"";
        }
        // /noentry together with /dll produces a DLL with no entry point, which is enough for
        // LoadLibrary to map it and expose its resources.
        ProcessStartInfo vidi = new ProcessStartInfo(LinkExeLocation, "/dll /noentry /machine:IX86 /out:"+ outFileName + " " + myargs);
        vidi.CreateNoWindow = true;
        vidi.RedirectStandardOutput = true;
        vidi.RedirectStandardInput = true;
        vidi.UseShellExecute=false;

        vidi.RedirectStandardError = true;

        // add the environment directory to the PATH so link.exe finds its dlls

        int EnvLinkExePathLength=EnvLinkExePath.Length;
        // A trailing backslash is removed and the directory is appended to the child's PATH only,
        // so the current process's environment is unchanged.
        if (EnvLinkExePath!=null && EnvLinkExePathLength>0) {
            if(EnvLinkExePath[EnvLinkExePathLength-1]=='\\') {
                EnvLinkExePath=EnvLinkExePath.Substring(0,EnvLinkExePathLength-1);
            }

            string PathEnvironment=vidi.EnvironmentVariables["PATH"];
            vidi.EnvironmentVariables["PATH"]=PathEnvironment+";"+EnvLinkExePath;
        }

        Process proc=null;
        try{
            proc = System.Diagnostics.Process.Start(vidi);
        } catch ( Exception e) {
            throw new System.Exception("Unable to create temporary dll file: " + e.Message);
        }

        // Both output streams are redirected and drained while the process runs, so a large amount
        // of output cannot fill the pipe before exit.
        string errText = null;
        Thread errReader = new Thread(delegate() { errText = proc.StandardError.ReadToEnd(); });
        errReader.Start();
        string outText = proc.StandardOutput.ReadToEnd();
        errReader.Join();
        proc.WaitForExit() ;

        // Exit code 0 is the only success. The returned token owns the new DLL so the caller can
        // delete it.
        if(proc.ExitCode == 0 ) {
            return (new TempFile(dllFileName));
        }else{
            // On failure, both captured streams are logged before the exception, so the linker's
            // message is kept.
            string linkerText=errText;

            ProjectConverter.ErrorReporter.Log("Error: " + linkerText);

            linkerText=outText;

            ProjectConverter.ErrorReporter.Log("Output: " + linkerText);

            // A missing input file gets its own message. Otherwise the generic conversion error is
            // thrown.
            if (File.Exists(ResourceFile)==false) {
                throw new System.Exception(".res file does not exist.");
            }else{
                System.Threading.Thread.Sleep(1);
            }

            throw new System.Exception("Unable to convert .res to a dll file.");
        }
    }

   /// <summary>
   /// Holds the path of the linked DLL so that ConvertResFile can delete it after reading.
   /// </summary>
   private struct TempFile
   {
        private string myfile;
        public TempFile(string dll) {
            myfile = dll;
        }
        public void Delete() {
            File.Delete(myfile);
        }
   };

   private enum ResourceFlags {None=0,Neutral=1,Sublanguage=2,Extended=4};

   public static short DefaultLanguage = 2048;

   /// <summary>
   /// Cached across calls: the registry is probed only on the first conversion, and later calls
   /// reuse both paths.
   /// </summary>
   private static string  LinkExeLocation = null;
   private static string  EnvLinkExePath = "";

  /// <summary>
  /// Entry point: finds the linker once, links the .res into a temporary DLL, reads its resources
  /// into the project's .resx writer, then deletes the DLL.
  /// </summary>
  public static void ConvertResFile(string myResFilename,UnitConverter WarpedProject) {
            string TempDllFileName;
            TempFile linkToken;

            // See if we've already got a copy of link.exe
            if (LinkExeLocation == null) {
                LinkExeLocation = GetLinkerLocation(ref EnvLinkExePath);
                WarpedProject.Log("LINK : " + LinkExeLocation);
                WarpedProject.Log("ENV : " + EnvLinkExePath);
            }

            // link the .res file into a temporary dll and read its resources
            TempDllFileName = NewProjectTempFilename();
            // If linking throws, no DLL token exists and nothing is deleted here.
            linkToken=TempResFile(myResFilename, TempDllFileName);
            
            // The finally block deletes the temporary DLL even when reading the resources throws.
            // By then LoadAll has already released the module in the normal path.
            try {
                LoadAll(TempDllFileName, WarpedProject);
            } finally {
                linkToken.Delete();
            }
        }
    }
