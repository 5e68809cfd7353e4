using System;
using System.IO;
using Xunit;

// Phase 0 (Parser, run by UnitConverter.Load) on a small project: the program, a form unit and a
// plain unit with an include file and an {$IFDEF} block parse and declare their symbols; a unit
// with a syntax error gets it reported with its line. Phase 1 (Parser2, run by
// UnitConverter.Analyze) then records the types of fields, properties, variables, constants,
// parameters, results and locals; a type name it cannot resolve is reported with its line.
[Collection("program folder")]
public class ParserTests
{
    static ProjectConverter Load(string dpr, out string dir)
    {
        // The converter lower-cases folders, so the samples are read from a lower-case copy.
        dir = Path.Combine(Path.GetTempPath(), "d2cs-parser-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", "parser")))
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        TypeRegistry.LoadAssemblies(Started.Window);
        TrialChecker.trialStatus = 100;
        ProjectConverter project = new ProjectConverter(Path.Combine(dir, dpr), Path.Combine(dir, "out"), new ConversionProgressForm(null));
        new UnitConverter(project, Path.Combine(dir, dpr)).Load();
        return project;
    }

    static SymbolEntry Find(SymbolEntry s, string name)
    {
        if (s == null || s.qualifiedName == name) return s;
        return Find(s.SmallerSibling, name) ?? Find(s.LargerSibling, name);
    }

    [Fact]
    public void SampleProjectParsesAndDeclaresItsSymbols()
    {
        string dir;
        ProjectConverter project = Load("project1.dpr", out dir);
        UnitConverter form = (UnitConverter)project.FindUnit(Path.Combine(dir, "unit1.pas"));
        UnitConverter utils = (UnitConverter)project.FindUnit(Path.Combine(dir, "utils.pas"));
        Assert.Equal("Unit1", form.UnitName);
        Assert.Equal("Utils", utils.UnitName);
        Assert.Equal(0, form.Messages.Count);
        Assert.Equal(0, utils.Messages.Count);

        SymbolEntry form1 = Find(form.TypeContext.GlobalScope.FirstChild, "TForm1");
        Assert.Equal(1, form1.binder.Kind);
        Assert.NotNull(Find(form1.FirstChild, "Button1Click"));
        Assert.NotNull(Find(form1.FirstChild, "GetTitle"));
        Assert.NotNull(Find(form1.FirstChild, "DoIt"));  // abstract: bound in the class at once
        SymbolEntry decls = utils.TypeContext.GlobalScope.FirstChild;
        Assert.Equal(5, Find(decls, "TPoint2").binder.Kind);
        Assert.NotNull(Find(decls, "TCompare"));
        Assert.NotNull(Find(decls, "AddNumbers"));
        Assert.NotNull(Find(decls, "Distance"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void SyntaxErrorIsReportedWithItsLine()
    {
        string dir;
        ProjectConverter project = Load("broken.pas", out dir);
        UnitConverter broken = (UnitConverter)project.FindUnit(Path.Combine(dir, "broken.pas"));
        Record error = (Record)broken.Messages.Records[0];
        Assert.StartsWith("Syntax Error", error.Title);
        Assert.Equal(11, error.Id);
        Directory.Delete(dir, true);

        // A unit that ends inside a { comment: the scanner stops at the end of the text.
        System.Threading.Thread load = new System.Threading.Thread(() => project = Load("unclosed.pas", out dir));
        load.IsBackground = true;
        load.Start();
        Assert.True(load.Join(30000));
        error = (Record)((UnitConverter)project.FindUnit(Path.Combine(dir, "unclosed.pas"))).Messages.Records[0];
        Assert.StartsWith("Syntax Error", error.Title);
    }

    [Fact]
    public void AnalyzeRecordsMembersSignaturesAndFields()
    {
        string dir;
        ProjectConverter project = Load("project1.dpr", out dir);
        UnitConverter form = (UnitConverter)project.FindUnit(Path.Combine(dir, "unit1.pas"));
        UnitConverter utils = (UnitConverter)project.FindUnit(Path.Combine(dir, "utils.pas"));
        form.Analyze();
        utils.Analyze();

        SymbolEntry form1 = Find(form.TypeContext.GlobalScope.FirstChild, "TForm1");
        Assert.Equal("int", Find(form1.FirstChild, "FCount").dataType.Name);
        Assert.Equal("string", Find(form1.FirstChild, "FName").dataType.Name);
        SymbolEntry count = Find(form1.FirstChild, "Count");
        Assert.Equal("int", count.dataType.Name);
        Assert.Equal(1, count.visibility);  // public
        Assert.Equal("string", Find(form1.FirstChild, "GetTitle").dataType.Name);
        SymbolEntry setCount = Find(form1.FirstChild, "SetCount");
        Assert.Equal("Value", ((SymbolEntry)setCount.arguments[0]).qualifiedName);
        Assert.Equal("int", ((SymbolEntry)setCount.arguments[0]).dataType.Name);
        Assert.Equal("int", Find(Find(form1.FirstChild, "Button1Click").FirstChild, "i").dataType.Name);

        SymbolEntry decls = utils.TypeContext.GlobalScope.FirstChild;
        Assert.Equal("int", Find(Find(decls, "TShape").FirstChild, "Kind").dataType.Name);  // variant tag
        Assert.Equal("int", Find(decls, "Level").dataType.Name);  // const Level: 1..5 = 3
        Assert.Equal("int", Find(decls, "Counter").dataType.Name);
        Assert.Equal("TPoint2", Find(decls, "Points").dataType.Name);
        // procedure(Value: Integer); stdcall; : the variable's type is the signature
        SymbolEntry callback = Find(decls, "Callback").dataType.owner;
        Assert.Equal("int", ((SymbolEntry)callback.arguments[0]).dataType.Name);
        SymbolEntry add = Find(decls, "AddNumbers");
        Assert.Equal("int", add.dataType.Name);
        Assert.Equal(2, add.arguments.Count);
        Assert.Equal("TPoint2", Find(Find(decls, "Distance").FirstChild, "P").dataType.Name);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void UnresolvedTypeIsReportedWithItsLine()
    {
        string dir;
        ProjectConverter project = Load("unknown.pas", out dir);
        UnitConverter unit = (UnitConverter)project.FindUnit(Path.Combine(dir, "unknown.pas"));
        Assert.Equal(0, unit.Messages.Count);
        unit.Analyze();
        Record warning = (Record)unit.Messages.Records[0];
        Assert.Equal("Unsupported class 'TMissingThing'.", warning.Title);
        Assert.Equal(7, warning.Id);
        Assert.Equal("int", Find(unit.TypeContext.GlobalScope.FirstChild, "Count").dataType.Name);
        Directory.Delete(dir, true);
    }
}
