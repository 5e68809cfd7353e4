using System;
using System.IO;
using Xunit;

// Phase 2 (YaccParser): the C# written for routine bodies, one test a group of constructs, each
// through ProjectConverter as the program runs it (behind the trial check).
[Collection("program folder")]
public class ConvertTests
{
    const string Head = "unit sample;\r\n\r\ninterface\r\n\r\nuses SysUtils, StrUtils, Math, DateUtils, Dialogs, Classes;\r\n\r\n";

    // Converts the given files (name -> Pascal text) of a lower-case folder; returns that folder.
    static string Convert(string main, params string[] files)
    {
        string dir = Path.Combine(Path.GetTempPath(), "d2cs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        for (int i = 0; i < files.Length; i += 2)
            File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
        TypeRegistry.LoadAssemblies(Started.Window);
        TrialChecker.trialStatus = 100;
        new ProjectConverter(Path.Combine(dir, main), Path.Combine(dir, "out"), new ConversionProgressForm(null)).RunConversion();
        return dir;
    }

    // The body of procedure P of a unit, as C#.
    static string Body(string decls, string body)
    {
        string dir = Convert("sample.pas", "sample.pas", Head + "procedure P;\r\n\r\nimplementation\r\n\r\n" + decls
            + "procedure P;\r\n" + body + "\r\nend.\r\n");
        try
        {
            return File.ReadAllText(Path.Combine(dir, "out", "sample.cs"));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void AssignmentsCallsAndExpressions()
    {
        string cs = Body("var\r\n  Total: Integer;\r\n  Ok: Boolean;\r\n  S: string;\r\n\r\n",
            "var\r\n  I: Integer;\r\nbegin\r\n  I := -(Total + 2) * 3 div 4;\r\n  Total := I mod 5 - Total shl 1;\r\n"
            + "  Ok := (I > 0) and not Ok or (I <> 3);\r\n  S := 'ab' + 'c';\r\n  P;\r\nend;");
        Assert.Contains("int I;", cs);
        Assert.Contains("I =  -(Total + 2) * 3 / 4;", cs);
        Assert.Contains("Total = I % 5 - Total << 1;", cs);
        Assert.Contains("Ok = (I > 0) && !Ok || (I != 3);", cs);
        Assert.Contains("S = \"ab\" + 'c';", cs);
        Assert.Contains("P();", cs);
    }

    [Fact]
    public void IfElseIfAndCase()
    {
        string cs = Body("var\r\n  N: Integer;\r\n\r\n",
            "begin\r\n  if N = 1 then\r\n    N := 2\r\n  else if N = 2 then\r\n    N := 3\r\n  else\r\n    N := 4;\r\n"
            + "  case N of\r\n    0: N := 1;\r\n    1, 2: N := 3;\r\n    4..6: begin N := 7; end;\r\n  else\r\n    N := 8;\r\n  end;\r\nend;");
        Assert.Contains("if (N == 1)", cs);
        Assert.Contains("else if (N == 2)", cs);
        Assert.Contains("else\r\n", cs);
        Assert.Contains("switch(N)", cs);
        Assert.Contains("case 1:\r\n", cs);
        Assert.Contains("case 2:\r\n", cs);
        Assert.Contains("// Modify the A .. B: 4 .. 6", cs);
        Assert.Contains("default:", cs);
        Assert.Contains("N = 8;", cs);
        Assert.Equal(Count(cs, "{"), Count(cs, "}"));
    }

    [Fact]
    public void Loops()
    {
        string cs = Body("var\r\n  N: Integer;\r\n\r\n",
            "var\r\n  I: Integer;\r\nbegin\r\n  for I := 0 to N - 1 do\r\n    N := N + I;\r\n  for I := 9 downto 0 do\r\n    N := N - 1;\r\n"
            + "  while N > 0 do\r\n  begin\r\n    N := N - 2;\r\n  end;\r\n  repeat\r\n    N := N + 1;\r\n  until N >= 5;\r\nend;");
        Assert.Contains("for (I = 0; I < N; I ++ )", cs);
        Assert.Contains("for (I = 9; I >= 0; I-- )", cs);
        Assert.Contains("while (N > 0)", cs);
        Assert.Contains("do\r\n", cs);
        Assert.Contains("} while (!(N >= 5));", cs);
        Assert.Equal(Count(cs, "{"), Count(cs, "}"));
    }

    [Fact]
    public void WithOnARecord()
    {
        string cs = Body("type\r\n  TPt = record\r\n    X, Y: Integer;\r\n  end;\r\n\r\nvar\r\n  Pt: TPt;\r\n\r\n",
            "begin\r\n  with Pt do\r\n    X := Y + 1;\r\nend;");
        Assert.Contains("Pt.X = Pt.Y + 1;", cs);
    }

    [Fact]
    public void TryExceptFinallyAndRaise()
    {
        string cs = Body("type\r\n  EMine = class(Exception);\r\n\r\nvar\r\n  N: Integer;\r\n\r\n",
            "begin\r\n  try\r\n    N := 1;\r\n  finally\r\n    N := 2;\r\n  end;\r\n  try\r\n    raise EMine.Create('bad');\r\n"
            + "  except\r\n    on E: EMine do\r\n      raise;\r\n  end;\r\n  try\r\n    N := 3;\r\n  except\r\n    N := 4;\r\n  end;\r\nend;");
        Assert.Contains("try {", cs);
        Assert.Contains("} finally {", cs);
        Assert.Contains("throw new EMine(\"bad\");", cs);
        Assert.Contains("catch(EMine E) {", cs);
        Assert.Contains("throw E;", cs);
        Assert.Contains("catch {", cs);
        Assert.Equal(Count(cs, "{"), Count(cs, "}"));
    }

    [Fact]
    public void SetsAndIn()
    {
        string cs = Body("type\r\n  TKind = (kA, kB, kC);\r\n\r\nvar\r\n  K: TKind;\r\n  Ok: Boolean;\r\n\r\n",
            "begin\r\n  Ok := K in [kA, kC];\r\nend;");
        Assert.Contains("Ok = new ArrayList(new TKind[] {TKind.kA, TKind.kC}).Contains(K);", cs);
    }

    [Fact]
    public void LibraryCallsGoThroughTheUnitTranslators()
    {
        string cs = Body("var\r\n  S: string;\r\n  N: Integer;\r\n  D: Double;\r\n\r\n",
            "begin\r\n  S := IntToStr(N) + UpperCase(S);\r\n  N := Pos('x', S) + Trunc(D);\r\n  S := LeftStr(S, 2);\r\n"
            + "  D := Max(1.5, Sqrt(16));\r\n  N := YearOf(Now);\r\n  Inc(N);\r\n  ShowMessage(S);\r\nend;");
        Assert.Contains("S = (N).ToString() + S.ToUpper();", cs);
        Assert.Contains("N = S.IndexOf('x') + Convert.ToInt64(D);", cs);
        Assert.Contains("S = S.Substring(0,2);", cs);
        Assert.Contains("D = Math.Max(1.5, Math.Sqrt(16.0));", cs);
        Assert.Contains("N = DateTime.Now.Year;", cs);
        Assert.Contains("N ++;", cs);
        Assert.Contains("MessageBox.Show(S);", cs);
    }

    [Fact]
    public void ASyntaxErrorIsReportedAndTheOtherUnitsConvert()
    {
        string dir = Convert("proj.dpr",
            "proj.dpr", "program Proj;\r\n\r\nuses\r\n  bad in 'bad.pas',\r\n  good in 'good.pas';\r\n\r\nbegin\r\n  Run;\r\nend.\r\n",
            "bad.pas", "unit bad;\r\n\r\ninterface\r\n\r\nimplementation\r\n\r\nprocedure B;\r\nbegin\r\n  if then B;\r\nend;\r\n\r\nend.\r\n",
            "good.pas", "unit good;\r\n\r\ninterface\r\n\r\nprocedure Run;\r\n\r\nimplementation\r\n\r\nprocedure Run;\r\nbegin\r\n  Run;\r\nend;\r\n\r\nend.\r\n");
        try
        {
            Assert.Contains("Syntax Error  : 9 : bad.pas", File.ReadAllText(AppPaths.lh + "debug.log"));
            Assert.False(File.Exists(Path.Combine(dir, "out", "bad.cs")));
            Assert.Contains("Run();", File.ReadAllText(Path.Combine(dir, "out", "good.cs")));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    static int Count(string s, string part)
    {
        return s.Split(new string[] { part }, StringSplitOptions.None).Length - 1;
    }
}
