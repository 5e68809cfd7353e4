/*
 * Converts property values of the kind found in form descriptions into C# expression text: cursor
 * and charset names, shortcut text, numeric enum values, OLE Automation dates and typed literals.
 * It also produces C# type names, default argument lists and field initializers. All members are
 * static, and no method writes to the lookup tables, so no call order is required. Most converters
 * try to parse the value first. On an exception they fall back to the input, a cast or a run-time
 * Convert call. TypeKind values pick the conversion in switch statements, and numeric shortcuts go
 * through translateKeysToShortCuts and, for unlisted keys, the user32 imports.
 */
using System;

using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

using System.Reflection;
using System.Windows.Forms;

public class DesignerValueFormatter
{
	/// <summary>
	/// Modifier bit masks tested in translateKeysToShortCuts. The key code lives in the low byte,
	/// and these bits sit above it, so the two never overlap.
	/// </summary>
	private const int VK_SHIFT = 0x2000;
	private const int VK_CONTROL = 0x4000;
	private const int VK_MENU = 0x8000;
	private const int VK_SEPARATOR = 0;
    /// <summary>
    /// Used only by keyCodeToKeyName. MapVirtualKey with map type 0 turns a virtual-key code into a
    /// scan code. GetKeyNameText writes that key's display name into the StringBuilder, up to the
    /// given length.
    /// </summary>
    [DllImport("user32.dll", EntryPoint="MapVirtualKey", CharSet=CharSet.Auto, SetLastError=true)]
   public static extern int MapVirtualKey(uint A, uint B );
   [DllImport("user32.dll", EntryPoint="GetKeyNameText", CharSet=CharSet.Auto, SetLastError=true)]
   public static extern int GetKeyNameText(int A, StringBuilder B , int C); 
   
	/// <summary>
	/// Asks AppPaths.IsNumberTypeMarker whether the last character is a numeric type marker. The
	/// string must be non-empty, since s[s.Length-1] throws IndexOutOfRangeException for an empty
	/// one.
	/// </summary>
	public static bool HasNumericSuffix(string s)
	{
		char c = s[s.Length-1] ;
		return AppPaths.IsNumberTypeMarker(c) ;
	}
	/// <summary>
	/// Strips one trailing type marker, then rewrites an &amp;h prefix in any case as 0x. For
	/// example, &amp;H10, whose last character is not a marker, becomes 0x10.
	/// </summary>
	public static string NormalizeHexLiteral(string s)
	{
		if ( DesignerValueFormatter.HasNumericSuffix(s) )
			s = s.Substring(0,s.Length-1);
		if ( s.ToLower().StartsWith("&h"))
			s = "0x"+s.Substring(2);
		return s ;
	}

    /// <summary>
    /// CURSOR_NAMES and BCB_CURSOR_NAMES are parallel arrays of 23 entries: the name at index i of
    /// the second maps to the expression at index i of the first, so both must change together.
    /// Several names share one target, e.g. crarrow, crdrag and crnodrop all give Cursors.Arrow.
    /// </summary>
    static string[] CURSOR_NAMES = 
        {"Cursors.Default", "Cursors.No", "Cursors.Arrow", "Cursors.Cross", "Cursors.IBeam", 
         "Cursors.SizeNESW", "Cursors.SizeNS", "Cursors.SizeNWSE", "Cursors.SizeWE", 
         "Cursors.UpArrow", "Cursors.WaitCursor", "Cursors.Arrow", "Cursors.Arrow",
         "Cursors.HSplit", "Cursors.VSplit", "Cursors.Arrow", "Cursors.WaitCursor", 
         "Cursors.No", "Cursors.AppStarting", "Cursors.Help", "Cursors.Hand", 
         "Cursors.Size", "Cursors.SizeAll"};

   /// <summary>
   /// Entries are lowercase because MapCursorName lowercases its input before the exact comparison.
   /// </summary>
   static string[] BCB_CURSOR_NAMES = 
        {"crdefault",     "crnone",        "crarrow",
         "crcross",       "cribeam",       "crsizenesw",
         "crsizens",      "crsizenwse",    "crsizewe",
         "cruparrow",     "crhourglass",   "crdrag",
         "crnodrop",      "crhsplit",      "crvsplit", 
         "crmultidrag",   "crsqlwait",     "crno", 
         "crappstart",    "crhelp",        "crhandpoint", 
         "crsize",        "crsizeall"};
    /// <summary>
    /// Linear, case-insensitive lookup. crHourGlass is lowered to crhourglass, found at index 10,
    /// and returns Cursors.WaitCursor. Unknown names fall back to Cursors.Default instead of
    /// failing.
    /// </summary>
    public static string MapCursorName(string s) 
    {
    s=s.ToLower() ;
    
    String tmp = null ;
    for (int i = 0; i < BCB_CURSOR_NAMES.Length ; i++)
    {
        tmp = BCB_CURSOR_NAMES[i] ;
        if ( s.Equals( tmp) ){
            return CURSOR_NAMES[i] ;
        }
    }
    return "Cursors.Default" ;
   }

    /// <summary>
    /// Two-column tables are read as [row, 0] key and [row, 1] value. intToConstant indexes this
    /// one with the value plus one, so -1 reads AutoSize and 0 reads Normal.
    /// </summary>
    static string[, ] pictureAspect =
                {
            {"-1", "AutoSize"},
            {"0", "Normal"}
    };


    /// <summary>
    /// Lowercase charset names paired with the numeric strings MapCharset returns. Matching is
    /// exact after the input is lowercased.
    /// </summary>
    static string[, ] charSetMap =
                {{"ansi_charset", "0"},
            {"default_charset", "1"},
            {"symbol_charset", "2"},
            {"mac_charset", "77"},
            {"shiftjis_charset", "128"},
            {"hangeul_charset", "129"},
            {"johab_charset", "130"},
            {"gb2312_charset", "134"},
            {"chinesebig5_charset", "136"},
            {"greek_charset", "161"},
            {"turkish_charset", "162"},
            {"vietnamese_charset", "163"},
            {"hebrew_charset", "177"},
            {"arabic_charset", "178"},
            {"baltic_charset", "186"},
            {"russian_charset", "204"},
            {"thai_charset", "222"},
            {"easteurope_charset", "238"},
            {"oem_charset", "255"}};


      /// <summary>
      /// Indexed directly by the numeric value in intToConstant, so row order must follow the
      /// numbers 0, 1, 2.
      /// </summary>
      static string[, ] alignment =
                {{"0", "MiddleLeft"},
            {"1", "MiddleRight"},
            {"2", "MiddleCenter"}};

    /// <summary>
    /// Compared case-insensitively by translateFormStartPos. Several names share one
    /// FormStartPosition member.
    /// </summary>
    static string[, ] pos = 
               {{"poDesigned"	  , "FormStartPosition.Manual"},
                {"poDefault"	  , "FormStartPosition.WindowsDefaultLocation"},
                {"poDefaultPosOnly"	  , "FormStartPosition.WindowsDefaultLocation"},
                {"poDefaultSizeOnly",   "FormStartPosition.WindowsDefaultLocation"},
                {"poScreenCenter"  , "FormStartPosition.CenterScreen"},
                {"poDesktopCenter" , "FormStartPosition.CenterScreen"},
                {"poMainFormCenter", "FormStartPosition.CenterParent"},
                {"poOwnerFormCenter", "FormStartPosition.CenterParent"}};    

    /// <summary>
    /// Row i holds the name for value i, read by intToConstant for FormBorderStyle types. For
    /// example, 3 gives Fixed3D.
    /// </summary>
    static string[, ] bstyle =
               {{"0","None"},
                {"1","FixedSingle"},
                {"2","Sizable"},
                {"3","Fixed3D"},
                {"4","FixedToolWindow"},
                {"5","SizableToolWindow"}};

    /// <summary>
    /// Indexed by translateKeysToShortCuts: index 0 by Keys.Back, 13 and 14 by Insert and Delete,
    /// and 15 to 17 for the Shift, Ctrl and Alt prefixes. An empty entry makes the whole shortcut
    /// result empty.
    /// </summary>
    static string[] KNOWN_KEY_TO_SHORT_CSHARP =
               {"Bksp", "", "", "", "", "", "", "", "", "", "", "", "",
                "Ins", "Del", "Shift", "Ctrl", "Alt"};

    /// <summary>
    /// the following method turns a Borland date & time into its
    /// c# counterpart
    /// </summary>
    /// <param name="s">the input string that may contain a Borland date & time</param>
    /// <returns>a string that contains C# code</returns>
   static string removeDataTime(string s)
    {
        try
        {
            // The value is an OLE Automation date: the whole part counts days and the fraction
            // gives the time of day. A fraction of .5 therefore yields Hour 12, Minute 0.
            double dd = Double.Parse(s);
            DateTime date  = DateTime.FromOADate(dd);
            
            // Milliseconds are dropped; only year through second reach the constructor call.
            string r = "new System.DateTime(";
            r = r + date.Year                  + ", ";
            r = r + date.Month                 + ", ";
            r = r + date.Day                   + ", ";
            r = r + date.Hour                  + ", ";
            r = r + date.Minute                + ", ";
            r = r + date.Second                + ")";
            return r ;
        }catch (Exception ex)
        {
            // Any parse or range failure returns the input unchanged, so non-date text passes
            // through.
            return s ;
        }       
    }

   /// <summary>
   /// Non-numeric tokens are kept as is when already qualified with the type name, and cast
   /// otherwise. Numeric tokens are parsed and, when t wraps an enum with a member of that value,
   /// rendered as Type.Member.
   /// </summary>
   public static string FormatLiteralForType(TokenNode el, TypeRef t )
   {
        int i = 0 ;
        ReflectedType utt =  t.resolved;

        // IsNumeric picks the branch: false treats the text as an expression, true parses it as a
        // number.
        bool noEnums = el.IsNumeric ;
        Type c = utt.WrappedType ;   
        
        if ( !noEnums){    
            el.GetText();
            // For a TypeKind.U token, the member with value 0 is chosen, as Enum.GetName(c, 0)
            // returns it.
            if (el.GetDataKind() == TypeKind.U ){ // if its a nill expression    
                string enumVal = null ;
                if (c != null && c.IsEnum){
                    enumVal = Enum.GetName(c, 0);
                }            
                return utt.GetFullTypeName() + "." + enumVal ;
            }
            // Text that already starts with the full type name, such as a member reference, needs
            // no cast.
            if ( el.GetText().StartsWith(utt.GetFullTypeName()) == true)
                return el.GetText() ;        
            return "((" + utt.GetFullTypeName() + ")(" +el.GetText()+ "))" ;
        }
     
        string val = el.GetText() ;    
	// Trim removes the leading and trailing quote characters.
	if (val.StartsWith("\""))  // we need to remove the ""0x05"" and get 0x05
	    val = val.Trim('"');  // get rid of the surrounding "

        // Example: quoted "&H3" loses its quotes and switches to base 16. If its last character is
        // not a marker, it parses to 3, and an enum member with value 3 named X gives Type.X.
        try{
            if ( DesignerValueFormatter.HasNumericSuffix(val) )
                val = val.Substring(0,val.Length-1);            
            int numbase = 10 ;
            if (val.ToLower().StartsWith("&h")){
                numbase = 16 ;
                val=val.Substring(2) ;
            }
            i = Convert.ToInt32(val, numbase) ;       
            string enumVal = null ;
            if (c != null && c.IsEnum){
                enumVal = Enum.GetName(c, i);
            }
            // A missing member or a non-enum type falls back to a cast around the token's original
            // text, not the trimmed value.
            if (enumVal == null)
                return "((" + utt.GetFullTypeName() + ")(" +el.GetText()+ "))" ;		
            return utt.GetFullTypeName() + "." + enumVal ;            
        } catch (Exception ex){
        }
        // Parse failures, such as non-numeric or out-of-range text, also end in the cast.
        return "((" + utt.GetFullTypeName() + ")(" +el.GetText()+ "))" ;
   }

	/// <summary>
   /// This builds the brackets of an array type with the given rank, separated by ", "
	/// </summary>
   /// <param name="i"></param>
   /// <returns>[ | ]</returns>
	public static string BuildArrayRank(int i)
	   {
		   // Adds rank minus one separators: rank 3 gives "[, , ]", and rank 1 or less gives "[]".
		   string s = "[";
		   for(int c = 1 ; c < i ; c++)
			   s+= ", ";
		   s += "]";
		   return s;
	   }

    /// <summary>
    /// This method will convert a shortcut text to the name of a Shortcut value
    /// </summary>
    /// <param name="s">the string that possibly holds a shortcut</param>
    /// <returns>the translated shortcut within s</returns>
   public static string ToShortcutName(string s)
    {        
        bool hasVK     = false ;
        bool hasControl = false ;
        bool hasMenu = false ;
        string result = null ;

        // Quotes are removed only when the text starts with one, and then every quote goes.
        if ( s.StartsWith("\"") )
            s = s.Replace("\"","");

        // Each prefix character marks a modifier wherever it appears, and all copies are removed:
        // + sets Shift, % sets Alt and ^ sets Ctrl.
        int idx = s.IndexOf("+");
        if ( idx != -1 ){
            hasVK = true ;
            s = s.Replace("+","");
        }

        idx = s.IndexOf("%");
        if ( idx != -1 ){
            hasMenu = true ;
            s = s.Replace("%","");
        }

        idx = s.IndexOf("^");
        if ( idx != -1){
            hasControl = true ;
            s = s.Replace("^","");
        }

        // Braces around named keys are dropped, so {F5} becomes F5.
        idx = s.IndexOf("{");        
        if ( idx != -1){
            s = s.Replace("{","");
            s = s.Replace("}","");
        }

        // Upper-casing and then title-casing yields forms like Del, F5 or A. INSERT is
        // special-cased to Ins.
        result = s.ToUpper() ;    

        if ( result.Equals("INSERT") ){
            result = "Ins";
        }

        if ( result.Length > 1)
            result = result.Substring(0,1) + result.Substring(1).ToLower(); 

        // Modifiers are emitted in the fixed order Alt, Ctrl, Shift, so ^+{F5} becomes
        // Shortcut.CtrlShiftF5.
        string final_string = "Shortcut.";
        if ( hasMenu)
            final_string += "Alt" ;
        if ( hasControl )
            final_string += "Ctrl" ;
        if ( hasVK )
            final_string += "Shift" ;
        final_string += result ;

        // Without modifiers the text may be a packed key number: 16449 is 0x4041, read as key 0x41
        // with the Ctrl bit, giving Shortcut.CtrlA. A zero value keeps Shortcut.0, and an empty
        // translation returns the cleaned text. Non-numeric text such as F1 fails the parse and
        // returns F1 without the prefix.
        if ( !hasMenu && !hasControl && !hasVK  ){ // single key
            int val = 0 ;
            try{
                val = Int32.Parse( result ) ;
                if ( val != 0 ){
                    String newString = translateKeysToShortCuts( val ) ;
                    if ( newString.Equals(""))
                        return s ;
                    final_string = "Shortcut." + newString ;
                }
            }catch(Exception ex)
            {
                return result ;
            }
        }
        return final_string ;
    }

    /// <summary>
    /// Turns a numeric literal into Enum.Member text for the given enum type. Anything else, or any
    /// failure, returns item unchanged.
    /// </summary>
    public static string FormatEnumLiteral(string item, Type formBorderEnum)
    {
        // Quoted strings, names and text starting with a sign, such as -1, pass through untouched.
        if ( !translateAbleToConstant( item))
            return item ;
        // Enum types whose name ends with FormStartPosition are resolved through the name table
        // instead of by number.
        if ( formBorderEnum != null && formBorderEnum.Name.EndsWith("FormStartPosition"))
        {
            return translateFormStartPos( item );
        }
        int val = 0 ;
        string newInt =  item;
        try{
            // Same marker and &h stripping as NormalizeHexLiteral, but the hex digits are parsed
            // in base 16 instead of being rewritten.
            if ( DesignerValueFormatter.HasNumericSuffix(newInt))
                newInt = newInt.Substring(0, newInt.Length-1 );
            int numbase = 10;
            if ( newInt.ToLower().StartsWith("&h")){
                numbase = 16 ;
                newInt=newInt.Substring(2) ;
            }
            val = Convert.ToInt32(newInt, numbase );  
            // The special tables take precedence over Enum.GetName; 2 for a FormBorderStyle type
            // gives Sizable. A value outside a table's rows throws, and the catch returns item. A
            // null formBorderEnum also throws here, at FullName.
            string value = DesignerValueFormatter.intToConstant(formBorderEnum.FullName, val ); 

            if ( value == null )
            {
                // Enum.GetName gives the member declared with that value, or null when there is
                // none.
                value = Enum.GetName( formBorderEnum, val);
            }
            if ( value == null)
                return item ;	        
            return   formBorderEnum.FullName + "." + value ;
        }catch (Exception e) {
        }
        return item ;
    }

    ////////////////////////
    // function translateAbleToConstant(value:String):Boolean;
    //
    // comments:	a value with a leading " is a string and
    //              therefore must be passed through as is;
    //              a value starting with &h or a digit is a
    //              numeric constant
    //
    ////////////////////////

    private static bool translateAbleToConstant(string value)
    {
        if ( value.StartsWith("\"") )
            return false ;
        // Only a lowercase &h is accepted here. &H begins with a character that is neither letter
        // nor digit, so it returns false below.
        if ( value.StartsWith("&h"))
            return true ;
        // The value must be non-empty, since value[0] throws otherwise.
        char first = value[0];
        // although this is probably not the best way to check if value
        // is a constant, it does work and can be fixed later if we find
        // a better way to do this.
        if ( char.IsLetter(first))
            return false ;
        if ( char.IsDigit(first))
            return true ;
        return false ;
   }

    private static string translateFormStartPos(string item)
    {
        string lower = item.ToLower();
        // pos.Length counts every cell, so dividing by the two columns gives the row count.
        for (int i = 0; i < pos.Length / 2; i++)
        {
            if ( pos[i, 0].ToLower().Equals(lower) )
                return pos[i, 1];
        }
        // Unmatched names are returned as given.
        return item;
    }

    private static string intToConstant(string enumName, int val)
    {
        // Picks a table by the enum's full name, or by name suffix for FormBorderStyle, and
        // indexes it with the value. Other enums get null, so the caller falls back to
        // Enum.GetName.
        if ( enumName.EndsWith("FormBorderStyle") )
            return bstyle[val, 1];
        if ( enumName.Equals("System.Drawing.ContentAlignment") )
            return alignment[val, 1];
        if ( enumName.Equals("System.Windows.Forms.PictureBoxSizeMode") )
        {
            // Shifted by one because the table starts at -1: -1 reads row 0 and 0 reads row 1.
            int idx = val + 1;
            return pictureAspect[idx, 1];
        }
        return null;
    }

    public static string MapCharset(string s)
    {
        // Only text starting with a letter is looked up, so numeric values pass through.
        // ANSI_CHARSET returns "0", and an unknown name comes back lowercased. Empty text throws
        // at s[0].
        if ( char.IsLetter(s[0]) )
        {
            s = s.ToLower();
            for (int i = 0; i < charSetMap.Length / 2; i++)
            {
                if ( charSetMap[i, 0].Equals(s) )
                    return charSetMap[i, 1];
            }
        }
        return s;
    }

    private static string boolToNumber(string s)
    {
        // Case-insensitive true maps to -1; all other text, including 1, maps to 0.
        if ( s.ToLower().Equals("true") )
            return "-1";
        return "0";
    }

    private static string toFloatLiteral(string s)
    {
        // Text with an exponent or a 0x prefix is left alone. Otherwise .0 is appended, so 3
        // becomes 3.0 and reads as a double literal.
        if ( s.ToLower().IndexOf("e") != -1 )
            return s;
        if ( s.StartsWith("0x") )
            return s;
        return s + ".0";
    }

    private static string quote(string s)
    {
        return "\"" + s + "\"";
    }

    private static string toBoolLiteral(string s)
    {
        try{
            string lower = s.ToLower();
            // Numeric text is judged by zero: -1 and 2 give true, 0 gives false.
            double d = Double.Parse(lower);
            return d == 0d ? "false" : "true";
        }catch(Exception ex)
        {
            // Non-numeric text accepts only true or false, in any case. Anything else is left to
            // Convert.ToBoolean at run time.
            if ( s.ToLower().Equals("true") )
                return "true";
            if ( s.ToLower().Equals("false") )
                return "false";
            return "Convert.ToBoolean(" + s + ")";
        }
    }

    private static string toDoubleLiteral(string s)
    {
        try{
            double d = Double.Parse(s);
            return d.ToString();
        }catch(Exception ex)
        {
            return "Convert.ToDouble(\"" + s + "\")";
        }
    }

    private static string toInt32Literal(string s)
    {
        try{
            double d = Double.Parse(s);
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 gives 2 and
            // 3.5 gives 4. Values outside Int32 throw OverflowException and fall to the Convert
            // call.
            int v = Convert.ToInt32(d);
            return v.ToString();
        }catch(Exception ex)
        {
            return "Convert.ToInt32(\"" + s + "\")";
        }
    }

    private static string toInt64Literal(string s)
    {
        try{
            double d = Double.Parse(s);
            long v = Convert.ToInt64(d);
            return v.ToString();
        }catch(Exception ex)
        {
            // On failure the text is emitted behind a (long) cast instead of a Convert call.
            return "(long)" + s;
        }
    }

    private static string toIntLiteral(string s)
    {
        try{
            double d = Double.Parse(s);
            // Same rounding as toInt32Literal; only the fallback differs, an (int) cast.
            int v = Convert.ToInt32(d);
            return v.ToString();
        }catch(Exception ex)
        {
            return "(int)" + s;
        }
    }

    private static string toByteLiteral(string s)
    {
        try{
            double d = Double.Parse(s);
            // Convert.ToByte rejects values outside 0 to 255, so 300 yields (byte)300.
            byte v = Convert.ToByte(d);
            return v.ToString();
        }catch(Exception ex)
        {
            return "(byte)" + s;
        }
    }

    private static string toShortLiteral(string s)
    {
        try{
            double d = Double.Parse(s);
            // Values outside the Int16 range fall back to a (short) cast of the text.
            short v = Convert.ToInt16(d);
            return v.ToString();
        }catch(Exception ex)
        {
            return "(short)" + s;
        }
    }

    private static string toDecimalLiteral(string s)
    {
        // Appends the M suffix unless it is already present; only an uppercase M counts.
        if ( s.EndsWith("M") )
            return s;
        return s + "M";
    }

    public static string FormatValueForKind(string s, TypeKind kind)
    {
        // Renders a value for a target kind without knowing its source kind. Unlisted kinds, and
        // several listed ones, return the text unchanged.
        switch ( kind )
        {
            case TypeKind.B:
            case TypeKind.T:  return s;
            case TypeKind.C:  return s;
            case TypeKind.F:  return toBoolLiteral(s);
            case TypeKind.E:
                // A value in double quotes is re-quoted with single quotes, so "a" becomes 'a'.
                if ( s.StartsWith("\"") )
                    return s.Replace("\"", "'");
                return s;
            case TypeKind.G:  return toShortLiteral(s);
            case TypeKind.K:  return toInt32Literal(s);
            case TypeKind.I:  return toIntLiteral(s);
            // TypeKind.M gets a (float) cast in front of the double literal, so 3 becomes
            // (float)3.0.
            case TypeKind.M:  return "(float)" + toFloatLiteral(s);
            case TypeKind.N:  return toFloatLiteral(s);
            case TypeKind.DateValue:  return removeDataTime(s);
            case TypeKind.Q:  return s;
            default:          return s;
        }
    }

    public static string FormatConvertedValue(TokenNode el, TypeKind target)
    {
        // The source kind comes from the token's descriptor, and each target/source pair picks its
        // own conversion.
        TypeRef descriptor = el.GetDescriptor();
        TypeKind source = descriptor.kind;
        // text has its quotes removed and is re-emitted as a literal. raw keeps the token as
        // written and is used inside Convert calls and pass-throughs.
        string text = el.GetUnquotedText();
        string raw = el.GetText();

        switch ( target )
        {
            case TypeKind.B:
            case TypeKind.T:
                switch ( source )
                {
                    case TypeKind.F:
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:
                    case TypeKind.N:  return text;
                    case TypeKind.Q:  return raw;
                    // A TypeKind.S source becomes null for these targets.
                    case TypeKind.S:  return "null";
                    default:          return raw;
                }
            case TypeKind.C:
                switch ( source )
                {
                    case TypeKind.B:  return "0";
                    case TypeKind.C:  return text;
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:  return "(byte)" + text;
                    case TypeKind.M:
                    // A TypeKind.N source of 300 fails Convert.ToByte and yields (byte)300, while
                    // 12 yields 12.
                    case TypeKind.N:  return toByteLiteral(text);
                    case TypeKind.Q:  return "(byte)" + toInt32Literal(text);
                    // unchecked is needed because boolToNumber may give -1, and a constant cast of
                    // -1 to byte is rejected at compile time without it.
                    case TypeKind.F:  return "unchecked((byte)" + boolToNumber(text) + ")";
                    default:          return "Convert.ToByte(" + raw + ")";
                }
            case TypeKind.F:
                switch ( source )
                {
                    case TypeKind.B:  return "false";
                    case TypeKind.F:  return text;
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:
                    case TypeKind.M:
                    case TypeKind.N:  return toBoolLiteral(text);
                    default:          return "Convert.ToBoolean(" + raw + ")";
                }
            case TypeKind.E:
                return "Convert.ToChar(" + raw + ")";
            case TypeKind.G:
                switch ( source )
                {
                    case TypeKind.B:  return "0";
                    case TypeKind.C:
                    case TypeKind.G:  return text;
                    case TypeKind.I:
                    case TypeKind.K:  return "(short)" + text;
                    // (short)-1 is a valid constant, so no unchecked wrapper is needed.
                    case TypeKind.F:  return "(short)" + boolToNumber(text);
                    case TypeKind.N:  return toShortLiteral(text);
                    case TypeKind.Q:  return "(short)" + toInt32Literal(text);
                    default:          return "Convert.ToInt16(" + raw + ")";
                }
            case TypeKind.K:
                switch ( source )
                {
                    case TypeKind.B:  return "0";
                    case TypeKind.C:
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:  return text;
                    // TypeKind.N text is rounded into a long; unparsable text falls back to a
                    // (long) cast.
                    case TypeKind.N:  return toInt64Literal(text);
                    case TypeKind.Q:  return toInt32Literal(text);
                    default:          return "Convert.ToInt64(" + raw + ")";
                }
            case TypeKind.I:
                switch ( source )
                {
                    case TypeKind.B:  return "0";
                    case TypeKind.G:
                    case TypeKind.I:  return text;
                    case TypeKind.K:  return "(int)" + text;
                    case TypeKind.M:
                    case TypeKind.N:  return toIntLiteral(text);
                    case TypeKind.Q:  return toInt32Literal(text);
                    // A bool becomes -1 or 0, so True gives -1.
                    case TypeKind.F:  return boolToNumber(text);
                    default:          return "Convert.ToInt32(" + raw + ")";
                }
            case TypeKind.M:
                switch ( source )
                {
                    case TypeKind.B:  return "0";
                    case TypeKind.C:
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:
                    case TypeKind.M:  return "(float)" + toFloatLiteral(text);
                    // TypeKind.N text is cast as written, while integral kinds first gain .0
                    // through toFloatLiteral.
                    case TypeKind.N:  return "(float)" + text;
                    case TypeKind.Q:  return "(float)" + toDoubleLiteral(text);
                    case TypeKind.F:  return boolToNumber(text);
                    default:          return "Convert.ToSingle(" + raw + ")";
                }
            case TypeKind.N:
                switch ( source )
                {
                    case TypeKind.B:  return "0.0";
                    case TypeKind.C:
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:  return toFloatLiteral(text);
                    case TypeKind.M:
                    case TypeKind.N:  return text;
                    case TypeKind.F:  return boolToNumber(text);
                    case TypeKind.Q:  return toDoubleLiteral(text);
                    default:          return "Convert.ToDouble(" + raw + ")";
                }
            case TypeKind.Q:
                switch ( source )
                {
                    case TypeKind.B:  return "\"\"";
                    // A bool is quoted as written, so True becomes "True".
                    case TypeKind.F:  return "\"" + text + "\"";
                    case TypeKind.C:
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:
                    case TypeKind.M:
                    case TypeKind.N:  return quote(text);
                    case TypeKind.Q:  return raw;
                    default:          return raw;
                }
            case TypeKind.DateValue:
                switch ( source )
                {
                    case TypeKind.B:  return "DateTime.FromOADate(0.0)";
                    case TypeKind.C:
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:
                    case TypeKind.M:
                    // Numeric sources are treated as OLE Automation day counts and converted at
                    // run time.
                    case TypeKind.N:  return "DateTime.FromOADate(" + raw + ")";
                    case TypeKind.F:  return "DateTime.FromOADate(" + boolToNumber(text) + ")";
                    // String sources are converted through the expression that
                    // AppPaths.DateTimeConversion supplies.
                    case TypeKind.Q:  return AppPaths.DateTimeConversion() + "(" + raw + ")";
                }
                // Other sources leave the switch and reach the final return of raw.
                break;
            case TypeKind.O:
                switch ( source )
                {
                    case TypeKind.B:  return "0M";
                    case TypeKind.C:
                    case TypeKind.G:
                    case TypeKind.I:
                    case TypeKind.K:  return text;
                    case TypeKind.M:
                    case TypeKind.N:  return toDecimalLiteral(text);
                    case TypeKind.F:  return boolToNumber(text);
                    // String text is normalized as a double and given the M suffix, so 1.5 becomes
                    // 1.5M.
                    case TypeKind.Q:  return toDoubleLiteral(text) + "M";
                    default:          return "Convert.ToDecimal(" + raw + ")";
                }
            case TypeKind.R:
                return raw;
        }
        // Targets not handled above, and DateValue with an unlisted source, return raw.
        return raw;
    }

    public static string FormatTypedValue(TokenNode el, Type type)
    {
        try{
            // Enum targets get a leading cast to the enum. Other types go through
            // AppPaths.getTypedExpressionString with the kind DataTypeMap assigns to the type.
            if ( type.IsEnum )
            {
                string result = "(" + type.FullName + ")";
                if ( el.IsNumeric )
                {
                    double d = el.GetNumericValue();
                    // The cast truncates toward zero, so 3.9 gives (Type)((int)(3)), where Type is
                    // the enum's full name.
                    int v = (int)d;
                    result = result + "((int)(" + v.ToString() + "))";
                }
                else
                    result += DesignerValueFormatter.FormatConvertedValue(el, TypeKind.I);
                return result;
            }
            return AppPaths.getTypedExpressionString(el, DataTypeMap.GetTypeDataType(type));
        }catch(Exception ex)
        {
        }
        // An exception in the enum branch or the first call lands here and retries the plain
        // typed-expression path.
        return AppPaths.getTypedExpressionString(el, DataTypeMap.GetTypeDataType(type));
    }

    public static string BuildDefaultArguments(ParameterInfo[] parameters, int start)
    {
        string result = "";
        string arg = null;
        // Covers parameters from start to the end. The separator is written whenever i is not 0,
        // so with start above 0 the text begins with ", ".
        for (int i = start; i < parameters.Length; i++)
        {
            ParameterInfo param = parameters[i];
            if ( i != 0 )
                result += ", ";
            if ( param.ParameterType.IsEnum )
            {
                // Enums get a cast over an int: the declared default when optional, otherwise 0,
                // as in (Type)((int)0).
                arg = "(" + param.ParameterType.FullName + ")((int)" + (param.IsOptional ? param.DefaultValue : 0) + ")";
            }
            else if ( param.IsOptional )
            {
                arg = param.DefaultValue == null ? null : param.DefaultValue.ToString();
                TypeKind kind = new TypeRef(param.ParameterType.FullName).kind;
                // A Missing default, recognized by its text, counts as no default.
                if ( arg != null && arg.Equals("System.Reflection.Missing") )
                    arg = null;
                switch ( kind )
                {
                    // TypeKind.B always gets null, even with a declared default.
                    case TypeKind.B:  arg = "null"; break;
                    case TypeKind.C:  if ( arg == null ) arg = "(byte)0"; break;
                    // TypeKind.F defaults are lowercased, turning True into true.
                    case TypeKind.F:  arg = arg == null ? "false" : arg.ToLower(); break;
                    case TypeKind.E:  if ( arg == null ) arg = "' '"; break;
                    case TypeKind.O:
                    case TypeKind.DateValue:
                    case TypeKind.N:
                    case TypeKind.M:
                    case TypeKind.I:
                    case TypeKind.K:  if ( arg == null ) arg = "0"; break;
                    case TypeKind.G:  if ( arg == null ) arg = "(short)0"; break;
                    // String defaults are wrapped in quotes; no default gives null.
                    case TypeKind.Q:  arg = arg == null ? "null" : "\"" + arg + "\""; break;
                    default:          if ( arg == null ) arg = "null"; break;
                }
            }
            else
            {
                // Required parameters get a zero-like value per kind, and null for all other
                // kinds.
                TypeKind kind = new TypeRef(param.ParameterType.FullName).kind;
                switch ( kind )
                {
                    case TypeKind.C:  arg = "(byte)0"; break;
                    case TypeKind.F:  arg = "false"; break;
                    case TypeKind.E:  arg = "' '"; break;
                    case TypeKind.O:
                    case TypeKind.DateValue:
                    case TypeKind.N:
                    case TypeKind.M:
                    case TypeKind.I:
                    case TypeKind.K:  arg = "0"; break;
                    case TypeKind.G:  arg = "(short)0"; break;
                    default:          arg = "null"; break;
                }
            }
            result += arg;
        }
        return result;
    }

	/// <summary>
    /// This function returns the default value of a parameter as C# text
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public static string GetDefaultValueText(ParameterInfo param)       
	{        
        Type paramType = param.ParameterType ;
        object defaultValue = param.DefaultValue ;     


        // Null and Missing both mean no usable default and return null.
        if ( defaultValue == null )
            return null ;
        if ( defaultValue is Missing )
            return null ;
        // Only values defined in the enum are named as Type.Member; an undefined enum value falls
        // to ToString.
        if ( paramType.IsEnum && Enum.IsDefined( paramType, defaultValue )  )
        {
            return(paramType.FullName + "." + 
                        Enum.GetName(paramType, defaultValue) ) ;
        }
        return defaultValue.ToString() ;
    }
   
    public static string BuildArrayRankCommas(int length)
	{		
		string s = "[";  // spots where we actually write [ type '[ ' ]
		// Same as BuildArrayRank without spaces: length 3 gives "[,,]", and 1 or less gives "[]".
		for(int c = 1 ;  c < length; c++)			
				s+=",";		
		s+="]";

		return s;	
	}
    public static string GetTypeDisplayName(TypeRef jt)
    {
        try {
            // A null resolved throws NullReferenceException, which is caught, and the written name
            // is used instead.
            return jt.resolved.GetFullTypeName() ;                        
        } catch(Exception e){
            return jt.Name ;
        }
    }

    ////////////////////////
    // comments:	  this method returns the initial value
    //                that a declaration of the given symbol
    //                gets in C#, or null when none is needed
    ////////////////////////    
    public static string GetDefaultInitializer(SymbolEntry sc)
    {        
        // The checks run in order, and each returns null, meaning no initializer: binder kind 5, a
        // function or generic parent scope, a default owner, or any enum type.
        if ( sc.ParentScope != null && sc.ParentScope.binder != null && sc.ParentScope.binder.Kind == 5) return null;
        if ( sc.ParentScope != null && (sc.ParentScope.kind == SymbolTable.KindFunction ||  sc.ParentScope.kind == SymbolTable.KindGeneric) ) return null;
        if (sc.dataType.owner != null && sc.dataType.owner.isDefault) return null ;
        if ( sc.dataType.IsEnumType() ) return null ;
		// Static symbols get null regardless of type, before the kind is looked at.
		if ( sc.isStatic ) return "null" ;

        TypeKind tid = sc.dataType.kind ;
		switch ( tid )
		{
		    case TypeKind.B:		
		    case TypeKind.T:  return "null" ;
		    case TypeKind.C:  
            case TypeKind.D:  return "0" ;
		    case TypeKind.F:  return "false" ;
		    case TypeKind.E:  return "(char)0"; 
		    case TypeKind.O:	return "0" ;
		    // TypeKind.DateValue gets no initializer, unlike the numeric kinds, which get 0.
		    case TypeKind.DateValue:  return null ;
            case TypeKind.N:  return "0" ;
		    case TypeKind.M:  return "0" ;
		    case TypeKind.I:  
            case TypeKind.J:	return "0" ;
		    case TypeKind.K:  
            case TypeKind.L:	return "0" ;
		    case TypeKind.S:  return "null" ;
		    case TypeKind.R:	return "null" ;
		    case TypeKind.G:  
            case TypeKind.H:	return "0" ;
		    // TypeKind.Q starts as String.Empty instead of null.
		    case TypeKind.Q:  return "String.Empty" ;
		    case TypeKind.W:	return "null" ;
		    default:    return "null" ;
		}
	}
    public static string GetTypeExpression(TypeRef ad) 
    {
        return ad.ToFullString() ;
    }

    public static string GetCSharpTypeName(TypeRef type) 
    {
        // Maps a kind to the C# keyword or type name used in declarations; unknown kinds give
        // object.
        TypeKind tid = type.kind;
        string s ;

        switch ( tid )
        {
             case TypeKind.B:
             // For TypeKind.B and T, an owner's qualified name wins. A missing name or object
             // gives object; otherwise the written name is used.
             case TypeKind.T:  if(type.owner != null){
                                return type.owner.qualifiedName;
           } 
                   if(type.Name == null || type.Name.Equals("object"))
                            return "object";		  
             return type.Name;
             case TypeKind.D:  return "sbyte" ;
             case TypeKind.C:  return "byte" ;
             case TypeKind.F:  return "bool" ;
             case TypeKind.E:  return "char" ;
             case TypeKind.O:  return "decimal" ;
             case TypeKind.DateValue:  return "DateTime" ;
             case TypeKind.N:  return "double" ;
             case TypeKind.M:  return "float" ;             
             case TypeKind.J:  return "uint" ;
             case TypeKind.I:  return "int" ;
             case TypeKind.L:  return "ulong" ;
             case TypeKind.K:  return "long" ;
             case TypeKind.S:  return "object" ;
             case TypeKind.R:  s = type.Name;
                         if ( s == null )     return "object" ; 
                         // The generic COM object name is shown as object. An owned type keeps its
                         // name, and an unresolved one without an owner becomes object.
                         if ( s.Equals("System.__ComObject"))
                             s = "object" ;
                         if ( type.owner != null)
                             return s;
                         if (type.resolved == null)
                            return "object" ;
                         return s ;
             case TypeKind.H:  return "ushort" ;
             case TypeKind.G:  return "short" ;
             case TypeKind.Q:  return "string" ;
             case TypeKind.W:  return "object" ;
             default:    return "object" ;
        }
    }

   /// <summary>
   /// This method returns the index of an element in a sorted array
   /// </summary>
	/// <param name="A">the array to search through</param>
   /// <param name="B">the element to search for</param>
   /// <returns>the index, or -1 if the element is not found</returns>
   public static int BinarySearchIndex(string[] A, string B)
    {
        int low = 0;
        int high = 0;
        int mid = 0;
        

	    // Only the key is lowercased, so A must hold lowercase entries sorted ascending under
	    // string.CompareTo, or matches can be missed.
	    B = B.ToLower();
        // An empty array sets high to -1, skipping the loop and returning -1. In {a, c, e}, E
        // becomes e: mid 1 compares greater, so low becomes 2, and mid 2 matches.
        high = A.Length-1;
        while ( high >= low) {
            mid = (high + low) / 2 ;
            int cf = B.CompareTo( A[mid]);
            // if compareTo returns 0, we found the element
            if ( cf == 0){ return mid ; }			
            else if ( cf > 0 ){   // compareTo method returns a value > 0 if this is lexographically > than the parameter
                low = mid + 1 ;                
            }else if ( cf < 0 ){ // here we compare to <0 so that warning: value of local variable is never read goes away
                high = mid - 1 ;
            }
        }        
        return -1;
    }
   /// <summary>
   /// This method will return a string representation of the expression that was passed
   /// </summary>
   /// <param name="expr"></param>
   /// <returns></returns>
   private static string toString(TokenNode expr)
    {
        string a = "" ;
        // Concatenates the Name of each node along the GetNext chain without separators; a null
        // start gives an empty string.
        for (  ; expr != null ; expr = expr.GetNext() )
        {
            a+= expr.Name;            
        }
        return a;
    }
    /// <summary>
    /// This method returns the function call that matches our params from a list of functioncalls
    /// </summary>
    /// <param name="name">what is the name of the function call?</param>
    /// <param name="numArgs">what is the number of args that the function call takes?</param>
    /// <param name="fc">a list of possible matches to the function call we are looking for</param>
    /// <returns></returns>
    public static SymbolEntry FindMatchingNode(TokenNode name, int numArgs, SymbolEntry fc)
    {
        // The caller's name chain, flattened to text, is compared with each candidate's
        // ParameterSignature.
        string callerString = DesignerValueFormatter.toString( name) ;
        int inspecedNumArgs = 0 ; 
        // Starts as the head, so when no candidate has numArgs arguments the first entry is
        // returned; a null list returns null.
        SymbolEntry result = fc ;
        string resultString = null ;
        for (  ; fc != null ; fc = fc.NextSibling )
        {
            inspecedNumArgs = fc.arguments.Count;        
            // Among candidates with the right count the last one seen is kept, unless a signature
            // equals callerString, which stops the walk.
            if (inspecedNumArgs == numArgs ){  
                result = fc ;
                resultString = fc.ParameterSignature ; 
                if ( resultString.Equals(callerString) ){
                    result = fc ;                                        
                    break ;
                }
            }
        }
        return result ;
    }

    /// <summary>
    /// This method takes an integer and creates a Key string mapping out of it.
    /// This is useful for converting a VK_XXX, i.e VK_TAB to Tab
    /// </summary>
    /// <param name="A">the integer to turn into key text</param>
    /// <returns>a string version of the int</returns>
    private static string keyCodeToKeyName(int A)
    {
        int dwMsg; 

        StringBuilder name = new StringBuilder(256) ;
        // Only the low byte is looked up. The scan code is shifted left 16 because GetKeyNameText
        // reads it from bit 16 upward of its first argument.
        dwMsg = (int)MapVirtualKey( (uint)(A & 0xFF), 0) << 16;

        // A zero scan code means no mapping, so an empty name is returned.
        if (dwMsg != 0 )
        {
            DesignerValueFormatter.GetKeyNameText(dwMsg, name, 256 );            
            return name.ToString() ;
        }
        return "" ;
    }

    private static string translateKeysToShortCuts(int A)
    {
        string value ;
        // The low byte is the key code; the bits above it carry the modifier flags tested after a
        // name is found.
        int value_without_Attributes = A & 0xFF ;
        if ( value_without_Attributes == (int)Keys.Back || value_without_Attributes == (int)Keys.Tab ){
            value = KNOWN_KEY_TO_SHORT_CSHARP[value_without_Attributes - (int)Keys.Back ] ;
        }
        else if ( value_without_Attributes == (int)Keys.Enter ){
            value = KNOWN_KEY_TO_SHORT_CSHARP[3] ;
        }
        else if ( value_without_Attributes == (int)Keys.Escape)
        {        
            value = KNOWN_KEY_TO_SHORT_CSHARP[2] ;
        }
        else if ( value_without_Attributes >= (int)Keys.Space && value_without_Attributes <= (int)Keys.Down){
            // These ranges rely on contiguous Keys values, so the offset from the range start
            // indexes straight into the table.
            value = KNOWN_KEY_TO_SHORT_CSHARP[4 + value_without_Attributes - (int)Keys.Space];
        }
        else if ( value_without_Attributes >= (int)Keys.Insert && value_without_Attributes <= (int)Keys.Delete){
            value = KNOWN_KEY_TO_SHORT_CSHARP[13+value_without_Attributes - (int)Keys.Insert ];
        }
        else if ( value_without_Attributes >= (int)Keys.D0 && value_without_Attributes <= (int)Keys.D9 ) {  // number            
            // Digit and letter key codes equal their ASCII characters, so the cast gives 0-9 and
            // A-Z directly.
            value = (char)(value_without_Attributes-48+48)+"";
        }
        else if (value_without_Attributes >= (int)Keys.A && value_without_Attributes <= (int)Keys.Z){ // A-Z
            value = (char)(value_without_Attributes-65+65) + "" ;
        }
        else if ( value_without_Attributes >= (int)Keys.NumPad0 && value_without_Attributes <= (int)Keys.NumPad9 )
        {
            // NumPad0 is 96, so subtracting 96 and adding 48 gives the digit character: NumPad7
            // becomes 7.
            value  = ((char)(value_without_Attributes - 96 + 48)).ToString() ;
        }
        else if (value_without_Attributes >= (int)Keys.F1 && value_without_Attributes <= (int)Keys.F24)
        {
            // F1 is 112, so subtracting 111 gives the key number: F12, code 123, gives F12.
            value = "F" + (value_without_Attributes - 111);
        }else 
            value = keyCodeToKeyName( A ) ;
        
        string finalResult = "" ;
        // Modifiers are added only when a name was found, in the order Ctrl, Shift, Alt. An empty
        // name leaves the whole result empty, which ToShortcutName treats as untranslated.
        if ( value != "")
        {
            if ( ( A & VK_CONTROL ) != 0 ) {
                finalResult = finalResult + KNOWN_KEY_TO_SHORT_CSHARP[16] ;
            }
            if ( ( A & VK_SHIFT ) != 0 ) {
                finalResult = finalResult + KNOWN_KEY_TO_SHORT_CSHARP[15]; 
            }
            if ( ( A & VK_MENU ) != 0 ) {
                finalResult = finalResult + KNOWN_KEY_TO_SHORT_CSHARP[17] ;
            }
            
            finalResult = finalResult + value ;
        }else         
            finalResult = "" ;
        return finalResult; 
    }

    static DesignerValueFormatter()
    {
    }
}
