using System;
using System.IO;
using System.Text;
using Xunit;

// A whole conversion behind the trial check: the input kinds, the project file of each target,
// the Windows-only importers' failure, and a form saved as text and as binary .dfm.
[Collection("program folder")]
public class ConversionTests
{
    const string Program = "program hello;\nbegin\nend.\n";

    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "d2cs-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Sets Config.xml's target the way Options > Apply saves it, runs the action, restores the file.
    static void WithTarget(int version, Action action)
    {
        string config = AppPaths.WorkDir + "Config.xml", old = File.ReadAllText(config);
        File.WriteAllText(config, "<D2C><Configs><TONETVersion>" + version + "</TONETVersion></Configs></D2C>");
        try
        {
            ConfigLoader.LoadConfig();
            action();
        }
        finally
        {
            File.WriteAllText(config, old);
            ConfigLoader.LoadConfig();
        }
    }

    static string Convert(string input, string output)
    {
        TypeRegistry.LoadAssemblies(Started.Window);
        TrialChecker.trialStatus = 100;
        new ProjectConverter(input, output, new ConversionProgressForm(null)).RunConversion();
        return File.ReadAllText(AppPaths.LogDirectory + "debug.log");
    }

    [Theory]
    [InlineData("hello.dpr", "hello.dpr", "Delphi for Win32")]
    [InlineData("pkg.dpk", "pkg.dpk", "Delphi for Win32")]
    [InlineData("hello.dproj", "hello.dpr", "Delphi for Win32")]
    [InlineData("hello.bdsproj", "hello.dpr", "Delphi for Win32")]
    [InlineData("u.pas", "u.pas", "Delphi for .NET")]
    public void EachInputKindLoadsItsMainSource(string input, string main, string mode)
    {
        string dir = NewFolder();
        File.WriteAllText(dir + "hello.dpr", Program);
        File.WriteAllText(dir + "hello.dof", "[Directories]\nSearchPath=lib\n");
        File.WriteAllText(dir + "pkg.dpk", "package pkg;\nend.\n");
        File.WriteAllText(dir + "u.pas", "unit u;\ninterface\nimplementation\nend.\n");
        File.WriteAllText(dir + "hello.dproj", "<Project><PropertyGroup><MainSource>hello.dpr</MainSource>" +
            "<Borland.Personality>Delphi.Personality</Borland.Personality></PropertyGroup></Project>");
        File.WriteAllText(dir + "hello.bdsproj", "<BorlandProject><PersonalityInfo><Option><Option Name='Personality'>" +
            "Delphi.Personality</Option></Option></PersonalityInfo><Delphi.Personality><Source><Source Name='MainSource'>" +
            "hello.dpr</Source></Source><Directories><Directories Name='SearchPath'>lib</Directories></Directories>" +
            "</Delphi.Personality></BorlandProject>");

        string log = Convert(dir + input, dir + "out");

        Assert.Contains(mode, log);
        Assert.Contains("Loading " + main, log);
        Assert.DoesNotContain("Cannot find project file", log);
        if (input.EndsWith(".bdsproj"))
            Assert.Contains("SearchPath: lib", log);
    }

    [Theory]
    [InlineData(1, "<VisualStudioProject>")]
    [InlineData(2, "<Project DefaultTargets=\"Build\"")]
    [InlineData(3, "<TargetFrameworkVersion>v3.5</TargetFrameworkVersion>")]
    [InlineData(4, "<TargetFrameworkVersion>v4.0</TargetFrameworkVersion>")]
    public void EachTargetWritesItsProjectFile(int version, string marker)
    {
        string dir = NewFolder();
        File.WriteAllText(dir + "hello.dpr", Program);
        WithTarget(version, () => Convert(dir + "hello.dpr", dir + "out"));

        string project = File.ReadAllText(dir + "out" + Path.DirectorySeparatorChar + "hello.csproj");
        Assert.Contains(marker, project);
        Assert.Contains("hello.cs", project);
        Assert.Contains("hello.Units.hello", project);
        new System.Xml.XmlDocument().LoadXml(project);
    }

    [Fact]
    public void WindowsOnlyImportersFailWithAWarningAndTheConversionGoesOn()
    {
        string dir = NewFolder();
        File.WriteAllText(dir + "hello.dpr", "program hello;\n{$R *.res}\n{$R lib.tlb}\nbegin\nend.\n");
        File.WriteAllText(dir + "hello.res", "res");
        File.WriteAllText(dir + "lib.tlb", "tlb");

        string log = Convert(dir + "hello.dpr", dir + "out");

        Assert.Contains("Unable to convert '" + dir + "hello.res' : Not find the link.exe of VC", log);
        Assert.Contains("Unable to load typelib:" + dir + "lib.tlb", log);
        Assert.True(log.IndexOf("Converting hello.dpr") < log.IndexOf("Unable to load typelib"));
    }

    // The form: (class, name, properties, children); a value in quotes is a string, else an
    // identifier, an int or a string list.
    static object[] Form = { "TForm1", "Form1", new object[] { "Left", 192, "Caption", "'Hello'", "ClientWidth", 300,
            "Color", "clBtnFace", "OnCreate", "FormCreate" }, new object[] {
        new object[] { "TButton", "Button1", new object[] { "Left", 8, "Width", 75, "Caption", "'OK'", "TabOrder", 0,
            "OnClick", "Button1Click" }, new object[0] },
        new object[] { "TListBox", "ListBox1", new object[] { "Items.Strings", new string[] { "a", "b" } }, new object[0] },
        new object[] { "TTimer", "Timer1", new object[] { "Interval", 500, "OnTimer", "Timer1Timer" }, new object[0] } } };

    static void Write(object[] o, StringBuilder text, BinaryWriter bin)
    {
        object[] props = (object[])o[2];
        text.Append("object ").Append(o[1]).Append(": ").Append(o[0]).Append("\n");
        Str(bin, (string)o[0]);
        Str(bin, (string)o[1]);
        for (int i = 0; i < props.Length; i += 2)
        {
            object v = props[i + 1];
            text.Append("  ").Append(props[i]).Append(" = ");
            Str(bin, (string)props[i]);
            if (v is int)
            {
                text.Append(v);
                bin.Write((byte)3);
                bin.Write((short)(int)v);
            }
            else if (v is string[])
            {
                text.Append("(");
                bin.Write((byte)1);
                foreach (string s in (string[])v)
                {
                    text.Append("\n    '").Append(s).Append("'");
                    bin.Write((byte)6);
                    Str(bin, s);
                }
                text.Append(")");
                bin.Write((byte)0);
            }
            else
            {
                string s = (string)v;
                text.Append(s);
                bin.Write((byte)(s.StartsWith("'") ? 6 : 7));
                Str(bin, s.Trim('\''));
            }
            text.Append("\n");
        }
        bin.Write((byte)0);
        foreach (object[] child in (object[])o[3])
            Write(child, text, bin);
        bin.Write((byte)0);
        text.Append("end\n");
    }

    // Writes form as a binary .dfm at path and returns it as text.
    static string WriteForm(string path, object[] form)
    {
        StringBuilder text = new StringBuilder();
        MemoryStream data = new MemoryStream();
        BinaryWriter bin = new BinaryWriter(data);
        bin.Write(Encoding.ASCII.GetBytes("TPF0"));
        Write(form, text, bin);
        using (BinaryWriter dfm = new BinaryWriter(File.Create(path)))
        {
            // The resource header a binary .dfm starts with: RT_RCDATA, name, flags, size.
            dfm.Write(new byte[] { 0xFF, 0x0A, 0x00 });
            dfm.Write(Encoding.ASCII.GetBytes("TFORM1\0"));
            dfm.Write((short)0x1030);
            dfm.Write((int)data.Length);
            dfm.Write(data.ToArray());
        }
        return text.ToString();
    }

    static void Str(BinaryWriter bin, string s)
    {
        bin.Write((byte)s.Length);
        bin.Write(Encoding.ASCII.GetBytes(s));
    }

    // Converts main.pas with its form the way the parsers leave a form unit when {$R *.dfm} is
    // read: unit scope, class TForm1(TForm) with its handlers, global Form1; returns the output.
    static string ConvertForm(string dir)
    {
        ProjectConverter project = new ProjectConverter(dir + "main.pas", dir + "out", new ConversionProgressForm(null));
        UnitConverter unit = new UnitConverter(project, dir + "main.pas");
        ProjectConverter.ErrorReporter = unit;
        foreach (string used in new string[] { "Forms", "StdCtrls", "ExtCtrls", "Graphics" })
            unit.AddUsedUnit(used);
        unit.UnitName = "main";
        SymbolTable table = unit.TypeContext;
        table.PushScope(table.DeclareGlobal("main"));
        SymbolEntry form = table.Declare("TForm1");
        ClassGenerator type = new ClassGenerator(form);
        unit.AddClassGenerator(type);
        type.AddBase("TForm", unit.ResolveType("TForm"));
        table.PushScope(form);
        foreach (string handler in new string[] { "FormCreate", "Button1Click", "Timer1Timer" })
            table.Declare(handler).kind = SymbolTable.KindFunction;
        table.LeaveScope();
        table.Declare("Form1").dataType = new TypeRef(form);

        unit.ProcessDirective("{$R *.dfm}");
        unit.WriteOutput();
        string output = dir + "out" + Path.DirectorySeparatorChar;
        return File.ReadAllText(output + "main.cs") + "\n----\n" +
            (File.Exists(output + "main.Designer.cs") ? File.ReadAllText(output + "main.Designer.cs") : "");
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void BinaryAndTextFormsGiveTheSameDesignerCode(int version)
    {
        string textDir = NewFolder(), binDir = NewFolder();
        File.WriteAllText(textDir + "main.dfm", WriteForm(binDir + "main.dfm", Form));
        foreach (string dir in new string[] { textDir, binDir })
            File.WriteAllText(dir + "main.pas", "unit main;\nend.\n");
        TypeRegistry.LoadAssemblies(Started.Window);
        TrialChecker.trialStatus = 100;

        string fromText = null, fromBinary = null;
        WithTarget(version, () => { fromText = ConvertForm(textDir); fromBinary = ConvertForm(binDir); });

        Assert.Equal(fromText, fromBinary);
        Assert.True(File.Exists(binDir + "main.dfm"));
        Assert.False(File.Exists(AppPaths.TempDirectory + "main.dfm.txt"));
        int split = fromText.IndexOf("\n----\n");
        Assert.Equal(version == 1, fromText.Substring(0, split).Contains("private void InitializeComponent()"));
        Assert.Equal(version > 1, fromText.Substring(split).Contains("private void InitializeComponent()"));
        foreach (string line in new string[] { "this.Text = \"Hello\";", "this.BackColor = System.Drawing.SystemColors.Control;",
            "this.Load += new System.EventHandler(this.FormCreate);", "this.Button1 = new System.Windows.Forms.Button();",
            "this.Button1.Text = \"OK\";", "this.Button1.TabIndex = 0;", "this.Button1.Click += new System.EventHandler(this.Button1Click);",
            "this.ListBox1.Items.AddRange(new object[] {", "this.Timer1.Interval = 500;",
            "this.Timer1.Tick += new System.EventHandler(this.Timer1Timer);" })
            Assert.Contains(line, fromText);
    }

    // A binary form of under 256 bytes (the resource header's size then has a zero byte right
    // after the name's), a caption of 64 characters (one full line of the form's text) and a
    // font of height -13 (9.75 points, rounded to 10).
    [Fact]
    public void SmallBinaryFormConverts()
    {
        string dir = NewFolder();
        WriteForm(dir + "main.dfm", new object[] { "TForm1", "Form1", new object[] { "Caption", "'" + new string('A', 64) + "'",
            "Font.Height", -13, "Font.Name", "'Tahoma'" }, new object[0] });
        File.WriteAllText(dir + "main.pas", "unit main;\nend.\n");
        TypeRegistry.LoadAssemblies(Started.Window);
        TrialChecker.trialStatus = 100;
        string cs = null;
        WithTarget(2, () => cs = ConvertForm(dir));
        Assert.Contains("this.Text = \"" + new string('A', 64) + "\";", cs);
        Assert.Contains("new System.Drawing.Font(\"Tahoma\", 10F,", cs);
    }

    // The sample project (Samples/conversion: a .dpr, a form with a text .dfm, a form whose .dfm
    // is written here in binary, a plain unit with an include file, a .res) converted as the
    // Convert button runs it: every output is written and the C# compiles.
    [Fact]
    public void SampleProjectConvertsToCSharpThatCompiles()
    {
        string dir = NewFolder(), output = dir + "out" + Path.DirectorySeparatorChar;
        foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", "conversion")))
            File.Copy(f, dir + Path.GetFileName(f));
        WriteForm(dir + "second.dfm", Form);
        TypeRegistry.LoadAssemblies(Started.Window);
        TrialChecker.trialStatus = 100;
        TypeRegistry.Initialize();  // as ConverterForm.RunConversion begins
        ConversionProgressForm progress = new ConversionProgressForm(null);
        new ProjectConverter(dir + "demo.dpr", output, progress).RunConversion();

        Assert.Equal("Done ", progress.titleLabel.Text);
        Assert.Equal("Close", progress.cancelButton.Text);
        Assert.True(progress.progressBar.Maximum > 0 && progress.progressBar.Value == progress.progressBar.Maximum);
        Assert.Contains("Converting second.dfm", File.ReadAllText(AppPaths.LogDirectory + "debug.log"));
        Assert.True(File.Exists(output + "demo.csproj") && File.Exists(output + "_delphi2cs.htm"));
        Assert.True(File.Exists(output + "delphi2cs" + Path.DirectorySeparatorChar + "service.css"));
        string first = File.ReadAllText(output + "first.cs"), calc = File.ReadAllText(output + "calc.cs");
        Assert.Contains("MessageBox.Show(\"Again?\", Application.ProductName, System.Windows.Forms.MessageBoxButtons.YesNo", first);
        Assert.Contains("== System.Windows.Forms.DialogResult.Yes", first);
        Assert.Contains("catch(FormatException E)", calc);
        Assert.Contains("result = N * Factor;", calc);
        Assert.Contains("int[] Primes = {2, 3, 5};", calc);
        Assert.Contains("this.Button1.Click += new System.EventHandler(this.Button1Click);", File.ReadAllText(output + "first.Designer.cs"));
        Assert.Contains("this.Timer1.Tick += new System.EventHandler(this.Timer1Timer);", File.ReadAllText(output + "second.Designer.cs"));

        System.CodeDom.Compiler.CompilerParameters options = new System.CodeDom.Compiler.CompilerParameters(
            new string[] { "System.dll", "System.Windows.Forms.dll", "System.Drawing.dll" }, dir + "demo.dll");
        System.CodeDom.Compiler.CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromFile(
            options, Directory.GetFiles(output, "*.cs"));
        foreach (System.CodeDom.Compiler.CompilerError e in built.Errors)
            Assert.True(e.IsWarning, e.ToString());
    }
}
