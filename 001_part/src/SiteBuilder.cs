/*
 * Builds a static HTML documentation site from XML rule files, where each subfolder of the source
 * rules folder is a unit and each XML file in it becomes a UnitEntry. BuildAll first parses every
 * rule into the shared static idxTable. It then writes one index page per unit and one page per
 * entry, and finally the unit list, the data type page and a text list of the generated pages.
 * Parsing has to finish before any page is written, because WritePage follows base-type links
 * through FindEntry across all units. The constructor must run before BuildAll or FindEntry, since
 * it creates both static collections.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO; 
using System.Xml;
using System.Text; 

public class SiteBuilder
{
    /// <summary>
    /// Every generated page lives under this root, and WriteHtmFileNames strips it from paths so
    /// the list holds relative names.
    /// </summary>
    public const string DocsRoot = @"d:\products\delphi2cs\docs\";
    public const string DocsRulesFolder = @"d:\products\delphi2cs\docs\rules\";
    /// <summary>
    /// This is the input folder: one subfolder per unit, each holding XML rule files, plus
    /// DataType.xml at its top level.
    /// </summary>
    public const string SourceRulesFolder = @"d:\products\delphi2cs\src\rules\";

    /// <summary>
    /// Maps a lower-cased unit name to an ArrayList of that unit's UnitEntry objects; the static
    /// methods read it, and so does UnitEntry through FindEntry.
    /// </summary>
    static Hashtable idxTable = null;
    /// <summary>
    /// Holds unit names in their original case, in folder order until CreateIdx sorts them.
    /// </summary>
    static ArrayList unitNames = null;

    /// <summary>
    /// Replaces both static collections, so each new SiteBuilder discards whatever an earlier
    /// instance collected.
    /// </summary>
    public SiteBuilder()
    {
        idxTable = new Hashtable();
        unitNames = new ArrayList();
    }


    public void  BuildAll()
    {
        string rulesPath = SourceRulesFolder;
        // Each subfolder name is taken as a unit name, so files lying directly in the rules
        // folder, such as DataType.xml, are not parsed here.
        string[] dirs = Directory.GetDirectories(rulesPath, "*");
        string unitName = null;
        string[] files = null;
        foreach (string dirName in dirs)
        {
            files = Directory.GetFiles(dirName, "*.xml");
            unitName = Path.GetFileName(dirName);
            unitNames.Add(unitName);
            // The list must exist before ParseOneRule runs, because ParseOneRule casts and appends
            // to this slot without a null check.
            idxTable[unitName.ToLower()] = new ArrayList();
            foreach (string file in files)
            {
                ParseOneRule(unitName, Path.GetFileNameWithoutExtension(file));
            }
        }
        // By this second pass the entries of all units are known, so base-type chains can be
        // resolved while the pages are written.
        foreach (string key in idxTable.Keys)
        {
            // This sorts the unit's list in place before its pages are written, so page order
            // follows case-insensitive object names.
            CreateConvertIndexForUnit(key);
            ArrayList items = (ArrayList)idxTable[key];
            foreach (UnitEntry citem in items)
            {
                citem.WritePage();
            }
        }
        // CreateIdx runs after the unit index pages exist, because it links only units whose
        // index.htm was actually written.
        CreateIdx();
        CreateDataTypePage();
        WriteFileList();
        // The build ends with a modal message box, which blocks until the user closes it.
        MessageBox.Show("Over");
    }
    public void WriteFileList()
    {
        // Recreates pp.txt in the docs root, holding one relative .htm path per line for
        // everything under the rules folder.
        string fpath = DocsRoot + "pp.txt";
        FileInfo fileInfo = new FileInfo(fpath);
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }		
        StreamWriter sw = fileInfo.CreateText();
        WriteHtmFileNames(sw, DocsRulesFolder);
        sw.Close();
        sw = null;
    }
    public void WriteHtmFileNames(StreamWriter sw, string rootDir)
    {
        // Works depth-first: a folder's .htm files are listed before the method recurses into each
        // of its subfolders.
        string[] files = Directory.GetFiles(rootDir, "*.htm");
        string tmp = null;
        foreach (string file in files)
        {
            // Removing the root prefix turns the absolute path into a relative one for pp.txt.
            tmp = file.Replace(DocsRoot, "");
            sw.WriteLine(tmp);
        }
        string[] dirs = Directory.GetDirectories(rootDir, "*");
        foreach (string dir in dirs)
        {
            WriteHtmFileNames(sw, dir);
        }
    }
    private void CreateIdx()
    {
        // Writes the top-level list of units as a four-column HTML table that links to each unit's
        // index page.
        string fpath = DocsRulesFolder+ "index.htm";
        FileInfo fileInfo = new FileInfo(fpath);
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }
        // Any exception while writing is caught and discarded, so the build continues.
        try
        {
            StreamWriter sw = fileInfo.CreateText();
            sw.WriteLine("<html>");
            sw.WriteLine(" <head>");
            sw.WriteLine(" <meta http-equiv=\"Content-Type\" content=\"text/html;\">");
            sw.WriteLine(" <link rel=\"stylesheet\" href=\"../style.css\"> ");
            sw.WriteLine(" <title> Units</title>");
            sw.WriteLine(" </head> ");
            sw.WriteLine(" <body> ");
            sw.WriteLine(" <script language=javascript src=\"../js/header.js\"></script>");
            sw.WriteLine(" <h1> Units list </h1><BR>");
            sw.WriteLine("<P>Delphi2CS does not guarantee that the generated C# codes work fine, because many of the VCL components and objects do not have the corresponding components in .NET. ");
            sw.WriteLine("<div><TABLE class=\"firsttable\" CELLSPACING=0 border=1>");
            sw.WriteLine("<TR class=\"attrhdr\" > <TD colspan=4 align=\"center\">Units </TD></TR>");
            // Sorting here makes the table alphabetical, and it also reorders the shared list
            // itself.
            unitNames.Sort();
            int td_cols = 0;
            foreach (string unit in unitNames)
            {
                // Units without a written index page are left out, for example a unit whose rule
                // folder produced no entries.
                if (File.Exists("d:\\products\\delphi2cs\\docs\\rules\\" + unit + Path.DirectorySeparatorChar + "index.htm"))
                {
                    // td_cols counts the cells in the open row: a row opens at 0 and closes after
                    // the fourth cell.
                    if (td_cols == 0)
                    {
                        sw.WriteLine("<tr>");
                    }
                    td_cols++;
                    sw.WriteLine("   <td><a href=" + unit + "/index.htm>" + unit + "</a></td>");
                    if (td_cols == 4)
                    {
                        sw.WriteLine("</tr>");
                        td_cols = 0;
                    }
                }
            }
            // Pads a partial last row with empty cells; with 6 linked units, the second row holds
            // 2 links and 4 - 2 = 2 blank cells.
            if (td_cols != 0)
            {
                for (int alin = 0; alin < 4 - td_cols; alin++)
                {
                    sw.WriteLine(" <td>&nbsp;</td>");
                }
                sw.WriteLine("</tr>\r\n");
            }
            sw.WriteLine("</TABLE></DIV><BR /><BR />");
            sw.WriteLine("<script language=javascript src=\"../js/footer.js\"></script>");
            sw.WriteLine(" </body>");
            sw.WriteLine(" </html> ");
            sw.Close();
        }
        catch
        {
        }
    }
    private void CreateConvertIndexForUnit(string unitname)
    {
        // Sort
        ArrayList items = (ArrayList)idxTable[unitname];
        if (items != null && items.Count > 0)
        {
            try
            {
                // Uses UnitEntry.CompareTo, and any exception from sorting is ignored.
                items.Sort();
            }
            catch { }
        }
        else
        {
            return;
        }
        // unitname here is the lower-cased idxTable key, so the folder, title and heading all use
        // the lower-cased name.
        string unitNameDir = DocsRulesFolder + unitname;
        if (!Directory.Exists(unitNameDir))
        {
            Directory.CreateDirectory(unitNameDir);
        }
        string filePath = unitNameDir + Path.DirectorySeparatorChar + "index.htm";
        FileInfo file = new FileInfo(filePath);
        if (file.Exists)
        {
            file.Delete();
        }
        try
        {
            StreamWriter sw = file.CreateText();
            sw.WriteLine("<html>");
            sw.WriteLine(" <head>");
            sw.WriteLine(" <meta http-equiv=\"Content-Type\" content=\"text/html;\">");
            sw.WriteLine(" <link rel=\"stylesheet\" href=\"../../style.css\"> ");
            sw.WriteLine(" <title> Unit: " + unitname + "</title>");
            sw.WriteLine(" </head> ");
            sw.WriteLine(" <body> ");
            sw.WriteLine(" <script language=javascript src=\"../../js/header.js\"></script>");
            sw.WriteLine(" <h1> Unit " + unitname + " </h1><BR><BR>");
            sw.WriteLine("<div><TABLE class=\"firsttable\" CELLSPACING=0 border=1>");
            sw.WriteLine("<TR class=\"attrhdr\" > <TD>VCL Object and Component</TD>");
            sw.WriteLine("<TD>.NET</TD></TR>");
            foreach (UnitEntry item in items)
            {
                // an entry named like its unit is skipped
                if (!item.ObjectName.ToLower().Equals(item.UnitName.ToLower()))
                {
                    sw.Write("<tr><td>");
                    // The special entry named unit holds a unit's free routines, so its link reads
                    // Routines instead of its name.
                    if (item.ObjectName.ToLower().Equals("unit"))
                        sw.Write("<A HREF=" + item.ObjectName + ".htm>Routines</A>");
                    else
                        sw.Write("<A HREF=" + item.ObjectName + ".htm>" + item.ObjectName + "</A>");
                    sw.WriteLine("</td> <td>");
                    // An entry with no resolved .NET name gets an empty second cell.
                    if (item.NetName != null)
                        sw.Write(item.NetName);
                    else
                        sw.Write("");
                    sw.WriteLine("</td></tr>");
                }
            }
            sw.WriteLine("</TABLE></DIV>");
            sw.WriteLine("<script language=javascript src=\"../../js/footer.js\"></script>");
            sw.WriteLine(" </body>");
            sw.WriteLine(" </html> ");
            sw.Close();
        }
        catch
        {
        }
    }


    private static void CreateDataTypePage()
    {
        // Builds datatype.htm in the docs root from DataType.xml, with one row per DT element
        // under DTS and its d and c attributes as the two columns.
        string dataTableXmlFile = SourceRulesFolder + "DataType.xml";
        try
        {
            if (File.Exists(dataTableXmlFile))
            {
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, the loader fetches no external DTDs or entities while reading
                // the file.
                xmldoc.XmlResolver = null;
                xmldoc.Load(dataTableXmlFile);

                XmlNode xmlRoot = xmldoc.DocumentElement;
                StringBuilder data = new StringBuilder();
                // The page is written only when the root has children, so a missing or empty
                // DataType.xml leaves any existing datatype.htm as it was.
                if (xmlRoot.HasChildNodes)
                {
                    data.Append("<BR><div><TABLE class=\"firsttable\" CELLSPACING=0 border=1>\r\n");
                    data.Append("<TR class=\"attrhdr\" > <TD>Delphi DataType </TD>\r\n");
                    data.Append("<TD>C# datatype</TD></TR>\r\n");
                    // The leading // searches the whole document, so DT elements under any DTS
                    // element are listed, not only those under the root.
                    XmlNodeList nodelist = xmlRoot.SelectNodes("//DTS/DT");
                    if (nodelist != null && nodelist.Count > 0)
                    {
                        foreach (XmlNode node in nodelist)
                        {
                            data.Append("<tr><td>");
                            // A DT without a d or c attribute throws here. The exception is
                            // printed to the console, no page is written and the previous
                            // datatype.htm is kept.
                            data.Append(node.Attributes["d"].Value);
                            data.Append("</td> <td>");
                            data.Append(node.Attributes["c"].Value);
                            data.Append("</td></tr>\r\n");
                        }
                    }
                    data.Append("</TABLE></div>");
                    FileInfo file = new FileInfo(@"d:\products\delphi2cs\docs\" + "datatype.htm");
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    StreamWriter sw = file.CreateText();
                    sw.WriteLine("<html>");
                    sw.WriteLine(" <head>");
                    sw.WriteLine(" <meta http-equiv=\"Content-Type\" content=\"text/html;\">");
                    sw.WriteLine(" <link rel=\"stylesheet\" href=\"style.css\"> ");
                    sw.WriteLine(" <title>Delphi Data Type to C# Data Type </title> ");
                    sw.WriteLine(" </head>");
                    sw.WriteLine(" <body>");
                    sw.WriteLine(" <script language=javascript src=\"js/header.js\"></script>");
                    sw.WriteLine(" <h1>Delphi Data Type to C# Data Type </h1> ");				
                    sw.WriteLine(data.ToString());
                    sw.WriteLine("<script language=javascript src=\"js/footer.js\"></script>");
                    sw.WriteLine(" </body>");
                    sw.WriteLine(" </html> ");
                    sw.Close();
                }
            }
        }
        catch (System.Exception e)
        {
            Console.WriteLine(e.ToString());
        }
    }
    private static void ParseOneRule(string uname, string cname)
    {
        // Parses one rule file into a UnitEntry, appends it to its unit's list and builds the
        // entry's detail table in DetailsHtml.
        if (cname.StartsWith("_") && cname.EndsWith("_")) // unused rule file
            return;

        string fileName = SourceRulesFolder + uname + Path.DirectorySeparatorChar + cname + ".xml";
        try
        {
            ReflectedType useUnit = null;
            if (File.Exists(fileName))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(fileName);
                XmlNode xmlRoot = xmldoc.DocumentElement;
                // The entry is registered even when the root element is empty, and it then gets a
                // page with no detail table.
                UnitEntry ctItem = new UnitEntry(uname, cname);
                ((ArrayList)idxTable[uname.ToLower()]).Add(ctItem);
                if (xmlRoot.HasChildNodes)
                {
                    // Both lookups use //, so the first OBJECT and the first DESC anywhere in the
                    // document are taken.
                    XmlNode childNode = xmlRoot.SelectSingleNode("//OBJECT");
                    XmlNode nodeDescription = xmlRoot.SelectSingleNode("//DESC");
                    if (nodeDescription != null)
                    {
                        ctItem.Description = nodeDescription.InnerText;
                    }
                    ctItem.DetailsHtml.Append("<BR><div><TABLE class=\"firsttable\" CELLSPACING=0 border=1>\r\n");
                    ctItem.DetailsHtml.Append("<TR class=\"tabhd\" > <TD>Delphi </TD>\r\n");
                    ctItem.DetailsHtml.Append("<TD>C#.NET</TD> <TD> Supported </td></TR>\r\n");
                    // The unit-routines entry has no object row, so its table goes straight to the
                    // member sections.
                    if (!cname.ToLower().Equals("unit"))
                    {
                        ctItem.DetailsHtml.Append("<TR> <TD>");
                        ctItem.DetailsHtml.Append(cname).Append("</TD><TD>\r\n");
                        if (childNode != null)
                        {
                            if (childNode.Attributes["c"] != null && childNode.Attributes["c"].Value != "")
                            {
                                string csName = childNode.Attributes["c"].Value;
                                // Everything from the first [ on is dropped for NetName and the
                                // type lookup: a value such as Foo[Bar] gives Foo, while the table
                                // still shows the full attribute text.
                                int index = csName.IndexOf("[");
                                if (index != -1)
                                {
                                    csName = csName.Substring(0, index);
                                }
                                ctItem.NetName = csName;
                                if (ctItem.NetName != null)
                                {
                                    // The resolved type is used below only through HasMember.
                                    // useUnit stays null when OBJECT has no non-empty c, and for
                                    // the unit entry, so every member without its own c is then
                                    // marked No.
                                    useUnit = TypeRegistry.ResolveUnit(ctItem.NetName);
                                }
                                ctItem.DetailsHtml.Append(childNode.Attributes["c"].Value).Append(
                                 "</TD> <TD> Yes </td> </TR>\r\n");
                            }
                            else
                            {
                                // An OBJECT with a missing or empty c marks the type unsupported
                                // and leaves the second cell empty.
                                ctItem.DetailsHtml.Append("</TD> <TD> No </td> </TR>\r\n");
                            }
                            if (childNode.Attributes["d"] != null)
                            {
                                ctItem.DelphiNote = childNode.Attributes["d"].Value;
                            }
                        }
                    }

                    //==========================================属性=======
                    XmlNodeList nodeElements = xmlRoot.SelectNodes("//PROPERTIES/p");
                    // A PROPERTIES/p row shows its d name and its c mapping when c is non-empty.
                    // Otherwise the d name is reused as the mapping when the resolved type reports
                    // it through HasMember, and the row says No only when neither applies.
                    if (nodeElements != null && nodeElements.Count > 0)
                    {
                        ctItem.DetailsHtml.Append("<tr class=\"attrhdr\"><TD colspan=3 >Properties </TD></TR>\r\n");

                        foreach (XmlNode node in nodeElements)
                        {
                            if (node.Attributes["c"] != null && node.Attributes["c"].Value != "")
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                // Every member element must carry d. One without it throws, and
                                // the catch below reports the error while the entry stays
                                // registered with a partial table.
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                ctItem.DetailsHtml.Append(node.Attributes["c"].Value);
                                ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                            }
                            else
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                if (useUnit != null && useUnit.HasMember(node.Attributes["d"].Value))
                                {
                                    ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                    ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                                }
                                else
                                {
                                    ctItem.DetailsHtml.Append("");
                                    ctItem.DetailsHtml.Append("</td><td>No</td> </tr>\r\n");
                                }

                            }
                        }

                    }
                    //Fields or var
                    nodeElements = xmlRoot.SelectNodes("//FIELDS/f");
                    // Fields, methods and events repeat the same three-way rule as properties,
                    // each under its own header row and only when its section has elements.
                    if (nodeElements != null && nodeElements.Count > 0)
                    {

                        ctItem.DetailsHtml.Append("<tr class=\"attrhdr\"><TD colspan=3 >Fields </TD></TR>\r\n");
                        foreach (XmlNode node in nodeElements)
                        {
                            if (node.Attributes["c"] != null && node.Attributes["c"].Value != "")
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                ctItem.DetailsHtml.Append(node.Attributes["c"].Value);
                                ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                            }
                            else
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                if (useUnit != null && useUnit.HasMember(node.Attributes["d"].Value))
                                {
                                    ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                    ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                                }
                                else
                                {
                                    ctItem.DetailsHtml.Append("");
                                    ctItem.DetailsHtml.Append("</td><td>No</td> </tr>\r\n");
                                }
                            }
                        }
                    }

                    //==[METHODS]
                    nodeElements = xmlRoot.SelectNodes("//METHODS/m");
                    // The code fixes the section order in the page as properties, fields, methods,
                    // events, whatever order the XML uses.
                    if (nodeElements != null && nodeElements.Count > 0)
                    {
                        ctItem.DetailsHtml.Append("<tr class=\"attrhdr\"><TD colspan=3 >Methods </TD></TR>\r\n");

                        foreach (XmlNode node in nodeElements)
                        {
                            if (node.Attributes["c"] != null && node.Attributes["c"].Value != "")
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                ctItem.DetailsHtml.Append(node.Attributes["c"].Value);
                                ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                            }
                            else
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                if (useUnit != null && useUnit.HasMember(node.Attributes["d"].Value))
                                {
                                    ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                    ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                                }
                                else
                                {
                                    ctItem.DetailsHtml.Append("");
                                    ctItem.DetailsHtml.Append("</td><td>No</td> </tr>\r\n");
                                }
                            }
                        }
                    }

                    //[EVENTS]
                    nodeElements = xmlRoot.SelectNodes("//EVENTS/e");
                    if (nodeElements != null && nodeElements.Count > 0)
                    {
                        ctItem.DetailsHtml.Append("<tr class=\"attrhdr\"><TD colspan=3 >Events </TD></TR>\r\n");

                        foreach (XmlNode node in nodeElements)
                        {
                            if (node.Attributes["c"] != null && node.Attributes["c"].Value != "")
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                ctItem.DetailsHtml.Append(node.Attributes["c"].Value);
                                ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                            }
                            else
                            {
                                ctItem.DetailsHtml.Append("<tr><td>");
                                ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                ctItem.DetailsHtml.Append("</td> <td>");
                                if (useUnit != null && useUnit.HasMember(node.Attributes["d"].Value))
                                {
                                    ctItem.DetailsHtml.Append(node.Attributes["d"].Value);
                                    ctItem.DetailsHtml.Append("</td><td>Yes</td> </tr>\r\n");
                                }
                                else
                                {
                                    ctItem.DetailsHtml.Append("");
                                    ctItem.DetailsHtml.Append("</td><td>No</td> </tr>\r\n");
                                }
                            }
                        }
                    }
                    // The table is closed after all four sections, so it still holds its header
                    // row when no section has elements.
                    ctItem.DetailsHtml.Append("</TABLE></div>");

                    //===============exteds=====
                    nodeElements = xmlRoot.SelectNodes("//EXTENDS/i");
                    // Base types are read from the n attributes of EXTENDS/i in document order,
                    // and CollectBaseChain follows only the first one.
                    if (nodeElements != null && nodeElements.Count > 0)
                    {
                        foreach (XmlNode node in nodeElements)
                        {
                            if (node.Attributes["n"] != null)
                            {
                                ctItem.extends.Add(node.Attributes["n"].Value);
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // Errors appear in a message box that pauses the build until it is dismissed; BuildAll
            // then continues with the next file.
            MessageBox.Show(ex.ToString());
        }
    }

    // CName: unit name
    // uname: object name
    public static UnitEntry FindEntry(string CName, string uname)
    {
        // Both keys are lower-cased to match how idxTable is filled, which makes the lookup
        // case-insensitive. The unit's list is searched linearly, and the first match or null is
        // returned.
        CName = CName.ToLower();
        uname = uname.ToLower();
        ArrayList items = (ArrayList)idxTable[CName];
        if (items == null)
        {
            return null;
        }
        foreach (UnitEntry item in items)
        {
            if (item.ObjectName.ToLower().Equals(uname))
            {
                return item;
            }
        }
        return null;
    }
}
/// <summary>
/// Holds one rule file's data: where its page goes, its mapped .NET name, its base type names and
/// its prebuilt HTML detail table.
/// </summary>
public class UnitEntry : IComparable
{
    /// <summary>
    /// Relative to the rules folder in the form unit/object.htm; pages link to each other with ../
    /// followed by this path.
    /// </summary>
    public string PagePath;
    public string DelphiNote;
    public string NetName;
    public string UnitName;
    public string Category;
    public string ObjectName;
    public System.Collections.ArrayList extends;
    public string Description;
    public StringBuilder DetailsHtml;

    /// <summary>
    /// Orders entries by object name, ignoring case; CreateConvertIndexForUnit relies on this when
    /// it sorts a unit's list.
    /// </summary>
    public int CompareTo(object obj)
    {
        UnitEntry other = (UnitEntry)obj;
        return ObjectName.ToLower().CompareTo(other.ObjectName.ToLower());
    }
    public UnitEntry(string uName, string cName)
    {
        PagePath = uName + @"/" + cName + ".htm";
        UnitName = uName;
        ObjectName = cName;
        DelphiNote = null;
        NetName = null;
        Description = null;
        extends = new System.Collections.ArrayList();
        this.DetailsHtml = new StringBuilder();
    }


    /// <summary>
    /// Fills arr with the base-type chain, root first, by following the first extends name for as
    /// long as it carries the D2CS. prefix.
    /// </summary>
    public void CollectBaseChain(ArrayList arr)
    {
        String name = null;
        String fpath = null;
        if (extends.Count > 0)
        {
            name = extends[0].ToString();
            fpath = null;
            // For D2CS.X.Y.Z, part1 is D2CS.X.Y, name becomes Z and fpath becomes Y, so the base
            // is looked up as object Z in unit Y.
            if (name.StartsWith("D2CS."))
            {
                int evt = name.LastIndexOf(".");
                string part1 = name.Substring(0, evt);
                name = name.Substring(evt + 1);
                evt = part1.LastIndexOf(".");
                fpath = part1.Substring(evt + 1);
                if (fpath == null)
                {
                    MessageBox.Show("Error " + extends[0].ToString());
                    return;
                }
                UnitEntry obj1 = SiteBuilder.FindEntry(fpath, name);
                // Inserting at index 0 before recursing puts each deeper base in front: for C
                // extends B extends A, the list ends as A, B. The chain stops at an entry with no
                // extends, a name without the prefix, an unknown entry, or an entry that points to
                // itself.
                if (obj1 != null && obj1 != this)
                {
                    arr.Insert(0, obj1);
                    obj1.CollectBaseChain(arr);
                }
            }
        }
    }

    public void WritePage()
    {
        // Writes this entry's page. It reaches FindEntry through CollectBaseChain, so every unit
        // must already be parsed before this runs.
        string unitNameDir = @"d:\products\delphi2cs\docs\rules\" + this.UnitName;
        if (!Directory.Exists(unitNameDir))
        {
            Directory.CreateDirectory(unitNameDir);
        }
        string filePath = unitNameDir + Path.DirectorySeparatorChar + this.ObjectName + ".htm";
        FileInfo file = new FileInfo(filePath);
        if (file.Exists)
        {
            file.Delete();
        }
        // Write errors are caught and ignored, so BuildAll goes on with the next entry.
        try
        {
            StreamWriter sw = file.CreateText();
            sw.WriteLine("<html>");
            sw.WriteLine(" <head>");
            sw.WriteLine(" <meta http-equiv=\"Content-Type\" content=\"text/html;\">");
            sw.WriteLine(" <link rel=\"stylesheet\" href=\"../../style.css\"> ");
            // The unit entry is titled after its unit's routines instead of its own name.
            if (this.ObjectName.ToLower().Equals("unit"))
            {
                sw.WriteLine(" <title> " + this.UnitName + " Routines</title>");
            }
            else
            {
                sw.WriteLine(" <title> " + this.ObjectName + "</title>");
            }
            sw.WriteLine(" </head> ");
            sw.WriteLine(" <body> ");
            sw.WriteLine(" <script language=javascript src=\"../../js/header.js\"></script>");
            if (this.ObjectName.ToLower().Equals("unit"))
            {
                sw.WriteLine(" <h1> " + this.UnitName + " Routines </h1><BR>");
            }
            else
            {
                sw.WriteLine(" <h1> " + this.ObjectName + " supported list</h1><BR>");
            }
            if (this.Description != null)
            {
                sw.WriteLine("<p>" + this.Description + "</p>");
            }
            ArrayList items = new ArrayList();
            CollectBaseChain(items);
            // Each base sits one level deeper than the one before it, and the entry itself is
            // shown in bold one level below its last base; with bases A and B at levels 0 and 1,
            // the entry sits at level 2.
            int leftPadding = 0;
            sw.WriteLine("<P>");
            foreach (UnitEntry item in items)
            {
                sw.WriteLine(this.HtmlTag(leftPadding) + "<A HREF=\"../" + item.PagePath + "\">" + item.ObjectName + "</A><BR>");
                leftPadding++;
            }
            if (!ObjectName.ToLower().Equals("unit"))
            {
                sw.WriteLine(HtmlTag(leftPadding) + "<B>" + this.ObjectName + "</B><BR><BR>");
            }
            sw.WriteLine("</P>");
            sw.WriteLine(this.DetailsHtml.ToString());

            sw.WriteLine("<script language=javascript src=\"../../js/footer.js\"></script>");
            sw.WriteLine(" </body>");
            sw.WriteLine(" </html> ");
            sw.Close();
        }
        catch
        {
        }
    }
    private string HtmlTag(int leftPadding)
    {
        // Returns three non-breaking spaces per level, so level 2 yields six &nbsp; entities.
        int num = leftPadding * 3;
        string ret = "";
        for (int i = 0; i < num; i++)
        {
            ret += "&nbsp;";
        }
        return ret;
    }
}
