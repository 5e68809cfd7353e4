/*
 * Rewrites a call to a named native function as the text of a .NET expression and gives that text
 * back to the unit's converter. Translate pushes the argument chain onto the converter, and
 * TranslateFunction takes it back with PopOperandCount and RemoveNodeAt. The Windows function
 * table gets the first chance at each call. Otherwise the name is looked up in FunctionNames, and
 * the case chosen by its position builds replacement text, adding assembly references and notes.
 * The text is then appended as a plain name, or as a typed node when the case sets a result type.
 */
using System;

public class NativeCallTranslator : IFunctionTranslator
{
    /// <summary>
    /// Handler built from the unit loaded under the name Windows; TranslateFunction tries it before
    /// the switch, so a name it accepts never reaches the cases below.
    /// </summary>
    private FunctionTableHandler windowsFunctions = null;
    public NativeCallTranslator()
    {
        windowsFunctions = new FunctionTableHandler(TypeRegistry.LoadUnit("Windows"));
    }

    /// <summary>
    /// A name counts as supported when it is in FunctionNames or the Windows handler accepts it; a
    /// listed name without a case of its own still counts, and later ends in the default branch
    /// with an unsupported note.
    /// </summary>
    public bool IsSupportedFunction(string name)
    {
        int index = DesignerValueFormatter.BinarySearchIndex(FunctionNames, name);
        return index != -1 || windowsFunctions.IsSupportedFunction(name);
    }

    /// <summary>
    /// A non-null chain is pushed with AppendChainAndCount first, so TranslateFunction with
    /// hasArguments true can pop the count and remove the chain again; a null chain skips the push
    /// and is translated as a call with no arguments.
    /// </summary>
    public void Translate(string name, UnitConverter unit, TokenNode args)
    {
        TokenNode first = args;
        if (args != null)
        {
            unit.Converter.AppendChainAndCount(args);
        }
        
        if (first != null)
        {
            this.TranslateFunction(name, unit, true);
            return;
        }
        this.TranslateFunction(name, unit, false);
        return;
    }
    
    /// <summary>
    /// Builds replacement text for one call and appends it to unit.Converter; with hasArguments
    /// true it relies on a count and chain pushed beforehand, as Translate does.
    /// </summary>
    public void TranslateFunction(string name, UnitConverter unit, bool hasArguments)
    {
        // When the Windows handler reports the call as handled, nothing below runs, so the pushed
        // arguments are not popped here.
        if (windowsFunctions != null && windowsFunctions.TryInvoke(name, unit, hasArguments)) return;
        
        // The position found in FunctionNames is cast to ApiFunctionKind, so the case labels are
        // matched against array positions; a name outside the table gets -1 from the search, as
        // IsSupportedFunction also assumes.
        int index = DesignerValueFormatter.BinarySearchIndex(FunctionNames, name);
        string text = name;
        int count = 0;
        TokenNode node = null;
        if (hasArguments)
        {
            // count is the number of operands pushed for this call; without arguments it stays 0
            // and node stays null, and the cases walk the chain from node with GetNext.
            count = unit.Converter.PopOperandCount();
            node = unit.Converter.RemoveNodeAt(count);
        }
        
        // Tests the runtime running the converter, not the code being produced: on a 4.x runtime
        // Major is 4, so the DriveInfo forms below are chosen.
        bool isNet2 = (System.Environment.Version.Major >= 2);
        TypeRef resultType = null;
        switch ((ApiFunctionKind) index)
        {
            // Reads the first two arguments as source and target, so at least two must be present.
            // Arguments a, b give File.Copy(a, b); a, b, c give File.Copy(a, b, !(c)); with four
            // or more only the first two are emitted.
            case ApiFunctionKind.V: case ApiFunctionKind.W: case ApiFunctionKind.X:
              {
                unit.AddAssemblyReference("System.IO", null);
                text = "File.Copy(";
                text = text + node.GetText();
                text = text + ", ";
                node = node.GetNext();
                text = text + node.GetText();
                // A third argument is passed on, negated, as the overwrite flag only when exactly
                // three arguments were popped.
                if (count == 3)
                {
                    text = text + ", ";
                    node = node.GetNext();
                    text = text + "!(" + node.GetText() + ")";
                }
                
                text = text + ")";
                // A void result type sends this text through AppendTypedNode rather than
                // AppendName.
                resultType = TypeRefs.VoidType;
                break;
                
            }
            
            // Emits File.Move(a, b) from the first two arguments; further arguments are dropped,
            // and with no result type set the text is appended as a plain name.
            case ApiFunctionKind.IL: case ApiFunctionKind.JL: case ApiFunctionKind.KL:
              {
                unit.AddAssemblyReference("System.IO", null);
                text = "File.Move(";
                text = text + node.GetText();
                text = text + ", ";
                node = node.GetNext();
                text = text + node.GetText();
                text = text + ")";
                break;
                
            }
            
            // The first argument is skipped. The second and third become message and caption via
            // FormatConvertedValue with TypeKind.Q, and the fourth goes through
            // FormatMessageBoxButtons, so four arguments are needed. Arguments h, t, c, f give
            // MessageBox.Show(T, C,F), where T, C and F are those formatted values.
            case ApiFunctionKind.HL:
              {
                unit.AddAssemblyReference("System.Windows.Forms", null);
                text = "MessageBox.Show(";
                node = node.GetNext();
                text = text + DesignerValueFormatter.FormatConvertedValue(node, TypeKind.Q);
                node = node.GetNext();
                text = text + ", ";
                text = text + DesignerValueFormatter.FormatConvertedValue(node, TypeKind.Q);
                node = node.GetNext();
                text = text + "," + FormatMessageBoxButtons(node);
                text = text + ")";
                resultType = new TypeRef("System.Windows.Forms.DialogResult");
                break;
                
            }
            
            // Turns the call into the assignment a.BackColor = b from the first two arguments,
            // with no assembly reference and no result type.
            case ApiFunctionKind.EO:
              {
                text = node.GetText();
                text = text + ".BackColor = ";
                node = node.GetNext();
                text = text + node.GetText();
                break;
                
            }
            
            // The System.Windows.Forms reference is added on every path here, even when the
            // GetSystemMetrics fallback is emitted.
            case ApiFunctionKind.GI:
              {
                unit.AddAssemblyReference("System.Windows.Forms", null);
                string metric = node.GetText();
                // The lowercased copy is used only for matching; the fallback rereads
                // node.GetText(), so the argument keeps its original spelling there.
                metric = metric.ToLower();
                // Matching is exact after lowercasing, so text with surrounding spaces or a
                // qualified constant name falls through to the fallback.
                if (metric.Equals("sm_cxvscroll") || metric.Equals("2"))
                {
                    text = "SystemInformation.VerticalScrollBarWidth";
                }
                else if (metric.Equals("sm_cyvscroll") || metric.Equals("20"))
                {
                    text = "SystemInformation.VerticalScrollBarArrowHeight";
                }
                else
                {
                    text = "GetSystemMetrics(" + node.GetText() + ")";
                }
                
                // All three forms are typed Int32.
                resultType = TypeRefs.Int32Type;
                break;
                
            }
            
            // Any popped arguments are ignored; only the last-error expression is emitted.
            case ApiFunctionKind.VG:
              {
                unit.AddAssemblyReference("System.Runtime.InteropServices", null);
                text = "Marshal.GetLastWin32Error()";
                resultType = TypeRefs.Int32Type;
                break;
                
            }
            
            // Uses only the first argument. Below runtime version 2 the original call is kept with
            // a note; otherwise it becomes new DriveInfo(a).DriveType. No result type is set in
            // either branch, so the text is appended as a plain name.
            case ApiFunctionKind.HG:
              {
                if (isNet2 == false)
                {
                    unit.ReportNote("Warning: See System.IO.DriveInfo.DriveType in .NET 2.0");
                    text = "GetDriveType(" + node.GetText() + ")";
                }
                else
                {
                    unit.AddAssemblyReference("System.IO", null);
                    text = "new DriveInfo(" + node.GetText() + ").DriveType";
                }
                
                break;
                
            }
            
            // Below runtime version 2 the original call is rebuilt with all its arguments and a
            // note is added; otherwise only the first argument is used, as new
            // DriveInfo(a).AvailableFreeSpace typed Int64.
            case ApiFunctionKind.DG: case ApiFunctionKind.EG:
              {
                if (isNet2 == false)
                {
                    text = name;
                    // Joins the arguments with a comma and space: a, b, c give name(a, b, c); with
                    // no arguments the bare name stays without parentheses.
                    if (node != null)
                    {
                        text = text + "(";
                        while (node != null)
                        {
                            text = text + node.GetText();
                            node = node.GetNext();
                            if (node != null)
                            {
                                text = text + ", ";
                            }
                            
                        }
                        
                        text = text + ")";
                    }
                    
                    unit.ReportNote("Warning: See System.IO.DriveInfo.AvailableFreeSpace in .NET 2.0");
                }
                else
                {
                    unit.AddAssemblyReference("System.IO", null);
                    text = "new DriveInfo(" + node.GetText() + ").AvailableFreeSpace";
                    resultType = TypeRefs.Int64Type;
                }
                
                break;
                
            }
            
            // The call is rebuilt unchanged by the same joining, and the note is added whatever
            // the runtime version.
            case ApiFunctionKind.XG: case ApiFunctionKind.YG:
              {
                unit.ReportNote("Warning: See System.IO.Directory.GetLogicalDrives() in .NET 2.0");
                text = name;
                if (node != null)
                {
                    text = text + "(";
                    while (node != null)
                    {
                        text = text + node.GetText();
                        node = node.GetNext();
                        if (node != null)
                        {
                            text = text + ", ";
                        }
                        
                    }
                    
                    text = text + ")";
                }
                
                break;
                
            }
            
            // Reached by listed names without a case of their own and by names outside the table;
            // the call is rebuilt unchanged and flagged as unsupported.
            default:
              {
                text = name;
                if (node != null)
                {
                    text = text + "(";
                    while (node != null)
                    {
                        text = text + node.GetText();
                        node = node.GetNext();
                        if (node != null)
                        {
                            text = text + ", ";
                        }
                        
                    }
                    
                    text = text + ")";
                }
                
                unit.ReportNote("Unsupported function or procedure: '" + name + "'");
                break;
                
            }
            
        }
        
        // Cases that set no result type, such as File.Move, the BackColor assignment and default,
        // are appended as plain names; the rest carry their type.
        if (resultType == null)
        {
            unit.Converter.AppendName(text);
        }
        else
        {
            unit.Converter.AppendTypedNode(text, resultType);
        }
        
        return;
    }

    /// <summary>
    /// Rewrites a flag expression joined with | into separate MessageBox.Show arguments; text it
    /// cannot place is returned unchanged.
    /// </summary>
    private static string FormatMessageBoxButtons(TokenNode node)
    {
        string text = node.GetText();
        // Only text whose trimmed form begins with System.Windows.Forms.MessageBox is split; a
        // variable name or a number passes through untouched.
        if (!text.Trim().StartsWith("System.Windows.Forms.MessageBox"))
        {
            return text;
        }
        
        // Each part is classified by the enum name it contains; if two parts hold the same kind,
        // the later one wins. Parts are not trimmed, so spaces around | stay in the output.
        string[] parts = text.Split(new char[] {'|'});
        string buttons = null;
        string icon = null;
        string options = null;
        foreach (string part in parts)
        {
            if (part.IndexOf("MessageBoxButtons.") != -1)
            {
                buttons = part;
            }
            else if (part.IndexOf("MessageBoxIcon.") != -1)
            {
                icon = part;
            }
            else if (part.IndexOf("MessageBoxOptions.") != -1)
            {
                options = part;
            }
        }
        
        // Without a buttons part there is nothing to put first, so the original text is kept.
        if (buttons == null)
        {
            return text;
        }
        
        string result = buttons;
        if (icon != null)
        {
            result = result + ", " + icon;
            if (options != null)
            {
                // In the Show overload that takes options, a default button parameter comes before
                // them, so Button1 fills that position.
                result = result + ", MessageBoxDefaultButton.Button1 , " + options;
            }
        }
        
        return result;
    }

    /// <summary>
    /// Lowercase names kept in ascending order for the binary search. An entry's position is what
    /// TranslateFunction casts to ApiFunctionKind, so inserting or removing a name changes which
    /// case every later name selects.
    /// </summary>
    private static string[] FunctionNames = new string[] {"abortdoc", "adjustwindowrectex", "animatewindow", "arc", "begindeferwindowpos", "beginpaint", "bitblt", "bringwindowtotop", "callnexthookex", "callwindowproc", "checkmenuitem", "childwindowfrompoint", "chord", "clienttoscreen", "closeclipboard", "closeenhmetafile", "closehandle", "cmyk", "combinergn", "copyenhmetafile", "copyfile", "copyfilea", "copyfilew", "copyicon", "createacceleratortable", "createbitmap", "createbrushindirect", "createcompatiblebitmap", "createcompatibledc", "createdc", "createdialog", "createdialoga", "createdialogindirect", "createdialogindirecta", "createdialogindirectparam", "createdialogindirectparama", "createdialogindirectparamw", "createdialogindirectw", "createdialogparam", "createdialogparama", "createdialogparamw", "createdialogw", "createevent", "createfontindirect", "createic", "createmenu", "createpalette", "createpen", "createpenindirect", "createpopupmenu", "createrectrgn", "createsolidbrush", "createthread", "createwindow", "createwindowa", "createwindowex", "createwindowexa", "createwindowexw", "createwindoww", "deferwindowpos", "defframeproc", "defhookproc", "definehandletable", "defmdichildproc", "defwindowproc", "deletecriticalsection", "deletedc", "deleteenhmetafile", "deletemenu", "deleteobject", "destroycursor", "destroyicon", "destroymenu", "destroywindow", "dialogbox", "dialogboxa", "dialogboxindirect", "dialogboxindirecta", "dialogboxindirectparam", "dialogboxindirectparama", "dialogboxindirectparamw", "dialogboxindirectw", "dialogboxparam", "dialogboxparama", "dialogboxparamw", "dialogboxw", "dispatchmessage", "drawedge", "drawfocusrect", "drawframecontrol", "drawicon", "drawiconex", "drawmenubar", "drawtext", "ellipse", "emptyclipboard", "enablemenuitem", "enablewindow", "enddeferwindowpos", "enddoc", "endpage", "endpaint", "entercriticalsection", "enumfontfamiliesex", "enumfonts", "enumtaskwindows", "enumthreadwindows", "enumwindows", "excludecliprect", "exitwindows", "exitwindowsex", "extcreatepen", "extfloodfill", "exttextout", "failed", "filetimetodosdatetime", "filetimetolocalfiletime", "fillrect", "findclose", "findfirstfile", "findnextfile", "findwindow", "findwindowex", "formatmessage", "framerect", "freelibrary", "freemodule", "freeprocinstance", "getactivewindow", "getbrushorgex", "getbvalue", "getcapture", "getcaretpos", "getclassinfo", "getclassname", "getclientrect", "getclipboarddata", "getclipbox", "getcliprgn", "getcurrentpositionex", "getcurrentprocessid", "getcurrentthreadid", "getcurrenttime", "getcursor", "getcursorpos", "getcvalue", "getdc", "getdcex", "getdcorgex", "getdesktopwindow", "getdevicecaps", "getdibits", "getdiskfreespace", "getdiskfreespaceex", "getdlgitem", "getdoubleclicktime", "getdrivetype", "getenhmetafiledescription", "getfileversioninfo", "getfileversioninfosize", "getfocus", "getforegroundwindow", "getfreespace", "getgvalue", "getkeyboardlayout", "getkeyboardstate", "getkeynametext", "getkeystate", "getkvalue", "getlastactivepopup", "getlasterror", "getlocaleinfo", "getlogicaldrives", "getlogicaldrivestrings", "getmenu", "getmenuitemcount", "getmenuitemid", "getmenustate", "getmenustring", "getmessagepos", "getmessagetime", "getmodulefilename", "getmodulehandle", "getmvalue", "getnextwindow", "getobject", "getpaletteentries", "getparent", "getpixel", "getprivateprofilestring", "getprocaddress", "getprofileint", "getprop", "getrgnbox", "getrvalue", "getscrollinfo", "getscrollpos", "getscrollrange", "getshortpathname", "getstartupinfo", "getstockobject", "getsubmenu", "getsyscolor", "getsyscolorbrush", "getsystemmenu", "getsystemmetrics", "gettextextentpoint", "gettextextentpoint32", "gettextmetrics", "gettickcount", "gettopwindow", "getupdaterect", "getversion", "getversionex", "getvolumeinformation", "getwindow", "getwindowdc", "getwindowlong", "getwindoworgex", "getwindowplacement", "getwindowrect", "getwindowtask", "getwindowtext", "getwindowthreadprocessid", "getyvalue", "globaladdatom", "globalalloc", "globaldeleteatom", "globalfindatom", "globalfree", "globallock", "globalsize", "globalunlock", "gradientfill", "hibyte", "hiword", "hresultcode", "hresultfacility", "hresultfromnt", "hresultfromwin32", "hresultseverity", "hwndmswheel", "inflaterect", "initializecriticalsection", "insertmenu", "insertmenuitem", "intersectcliprect", "intersectrect", "invalidaterect", "ischaralpha", "ischaralphanumeric", "ischild", "isclipboardformatavailable", "isdialogmessage", "iserror", "isiconic", "iswindow", "iswindowenabled", "iswindowvisible", "iszoomed", "killtimer", "leavecriticalsection", "limitemspages", "lineto", "loadbitmap", "loadcursor", "loadicon", "loadlibrary", "lockwindowupdate", "makelong", "makelparam", "makelresult", "makeprocinstance", "makeresult", "makerop4", "makeword", "makewparam", "mapvirtualkey", "mapwindowpoints", "maskblt", "messagebeep", "messagebox", "movefile", "movefilea", "movefilew", "movetoex", "muldiv", "offsetrect", "openclipboard", "paletteindex", "palettergb", "patblt", "peekmessage", "pie", "playenhmetafile", "pointtosmallpoint", "polybezier", "polybezierto", "polygon", "polyline", "polypolyline", "postappmessage", "postappmessagea", "postappmessagew", "postmessage", "postquitmessage", "postthreadmessage", "postthreadmessagea", "postthreadmessagew", "ptinrect", "realizepalette", "rectangle", "rectvisible", "redrawwindow", "regclosekey", "regconnectregistry", "regcreatekeyex", "regdeletekey", "regdeletevalue", "regenumkeyex", "regenumvalue", "regflushkey", "registerclass", "registerwindowmessage", "regloadkey", "regopenkeyex", "regqueryinfokey", "regqueryvalueex", "regreplacekey", "regrestorekey", "regsavekey", "regsetvalueex", "regunloadkey", "releasecapture", "releasedc", "removemenu", "removeprop", "resetevent", "restoredc", "rgb", "roundrect", "savedc", "screentoclient", "scrollwindow", "scrollwindowex", "selectcliprgn", "selectobject", "selectpalette", "senddlgitemmessage", "sendmessage", "setabortproc", "setactivewindow", "setbitmapbits", "setbkcolor", "setbkmode", "setbrushorgex", "setcapture", "setclasslong", "setclipboarddata", "setcursor", "setcursorpos", "seterrormode", "setevent", "setfocus", "setforegroundwindow", "setkeyboardstate", "setlayeredwindowattributes", "setmapmode", "setmenu", "setparent", "setpixel", "setrect", "setrop2", "setscrollinfo", "setscrollpos", "setscrollrange", "setstretchbltmode", "setswapareasize", "settextcolor", "setthreadlocale", "settimer", "setviewportextex", "setviewportorgex", "setwindowextex", "setwindowlong", "setwindoworgex", "setwindowplacement", "setwindowpos", "setwindowshookex", "setwindowtext", "showownedpopups", "showwindow", "smallpointtopoint", "startdoc", "startpage", "stretchblt", "stretchdibits", "succeeded", "systemparametersinfo", "textout", "trackpopupmenu", "translatemdisysaccel", "translatemessage", "unhookwindowshookex", "unlockresource", "unrealizeobject", "unregisterclass", "updatewindow", "validaterect", "verqueryvalue", "waitforsingleobject", "waitmessage", "windowfrompoint", "wnetgetconnection", "wnetgetuniversalname", "writeprivateprofilestring", "yield"};}
