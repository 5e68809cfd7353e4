/*
 * Runs the whole converter on small Pascal sources written into a fresh temp folder, then checks
 * the C# it writes by exact substrings, with CRLF line ends and spacing included. Convert writes
 * name/text pairs and runs ProjectConverter into an "out" subfolder. Unit wraps text as one unit
 * and returns its .cs, and Body wraps a single procedure P in such a unit. The tests share static
 * state (TypeRegistry, TrialChecker.trialStatus, the debug log), and xUnit does not run tests of
 * one collection in parallel.
 */
using System;
using System.IO;
using Xunit;

// Phase 2 (YaccParser): the C# written for routine bodies, one test a group of constructs, each
// through ProjectConverter as the program runs it (behind the trial check).
[Collection("program folder")]
public class ConvertTests
{
    /// <summary>
    /// Starts with CRLF so that a blank line follows "interface". The uses clause brings in the
    /// library units whose calls the translator test expects rewritten.
    /// </summary>
    const string Head = "\r\nuses SysUtils, StrUtils, Math, DateUtils, Dialogs, Classes;\r\n\r\n";

    // Converts the given files (name -> Pascal text) of a lower-case folder; returns that folder.
    static string Convert(string main, params string[] files)
    {
        // GUID format "N" gives 32 lower-case hex digits with no hyphens, so each call gets its
        // own lower-case folder.
        string dir = Path.Combine(Path.GetTempPath(), "d2cs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Files come as pairs: even index is the file name, odd index its text. An odd count makes
        // files[i + 1] throw.
        for (int i = 0; i < files.Length; i += 2)
            File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
        TypeRegistry.LoadAssemblies(Started.Window);
        // Set before every run because the conversion runs behind the trial check. It is static,
        // so it holds for every test that follows.
        TrialChecker.trialStatus = 100;
        // Output goes to dir/out. Callers read out/<name>.cs as soon as this returns.
        new ProjectConverter(Path.Combine(dir, main), Path.Combine(dir, "out"), new ConversionProgressForm(null)).RunConversion();
        // Convert never deletes the folder, so each caller removes it in a finally block.
        return dir;
    }

    // The C# of a unit given as its interface and implementation parts.
    static string Unit(string name, string text)
    {
        // The unit file is both the main file and the only file. The caller's text must hold the
        // implementation part, and the appended "end." closes the unit. For example, Unit("net",
        // ...) writes net.pas and reads out/net.cs.
        string dir = Convert(name + ".pas", name + ".pas", "unit " + name + ";\r\ninterface\r\n" + text + "end.\r\n");
        try
        {
            return File.ReadAllText(Path.Combine(dir, "out", name + ".cs"));
        }
        finally
        {
            // Runs even when the read fails because no .cs was written, and deletes the folder
            // recursively.
            Directory.Delete(dir, true);
        }
    }

    // The body of procedure P of a unit, as C#.
    static string Body(string decls, string body)
    {
        // P is declared in the interface, decls become unit-level types or variables of the
        // implementation, and body must begin with var or begin and end with "end;".
        return Unit("sample", Head + "procedure P;\r\n\r\nimplementation\r\n\r\n" + decls + "procedure P;\r\n" + body + "\r\n");
    }

    [Fact]
    public void AssignmentsCallsAndExpressions()
    {
        string cs = Body("var\r\n  Total: Integer;\r\n  Ok: Boolean;\r\n  S: string;\r\n\r\n",
            "var\r\n  I: Integer;\r\nbegin\r\n  I := -(Total + 2) * 3 div 4;\r\n  Total := I mod 5 - Total shl 1;\r\n"
            + "  Ok := (I > 0) and not Ok or (I <> 3);\r\n  S := 'ab' + 'c';\r\n  P;\r\nend;");
        Assert.Contains("int I;", cs);
        // The two spaces after "=" are part of the expected output for a leading unary minus, and
        // div is written as "/".
        Assert.Contains("I =  -(Total + 2) * 3 / 4;", cs);
        Assert.Contains("Total = I % 5 - Total << 1;", cs);
        Assert.Contains("Ok = (I > 0) && !Ok || (I != 3);", cs);
        // A one-character Pascal literal stays a char literal, while a longer one becomes a
        // string.
        Assert.Contains("S = \"ab\" + 'c';", cs);
        // A parameterless call written without parentheses gains "()".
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
        // A range label is not expanded into cases; it comes out as this comment line.
        Assert.Contains("// Modify the A .. B: 4 .. 6", cs);
        Assert.Contains("default:", cs);
        Assert.Contains("N = 8;", cs);
        // Brace balance catches a block opened in the switch or if chain but never closed.
        Assert.Equal(Count(cs, "{"), Count(cs, "}"));
    }

    [Fact]
    public void Loops()
    {
        string cs = Body("var\r\n  N: Integer;\r\n\r\n",
            "var\r\n  I: Integer;\r\nbegin\r\n  for I := 0 to N - 1 do\r\n    N := N + I;\r\n  for I := 9 downto 0 do\r\n    N := N - 1;\r\n"
            + "  while N > 0 do\r\n  begin\r\n    N := N - 2;\r\n  end;\r\n  repeat\r\n    N := N + 1;\r\n  until N >= 5;\r\nend;");
        // "to N - 1" becomes "I < N", so the last value is still N - 1.
        Assert.Contains("for (I = 0; I < N; I ++ )", cs);
        Assert.Contains("for (I = 9; I >= 0; I-- )", cs);
        Assert.Contains("while (N > 0)", cs);
        Assert.Contains("do\r\n", cs);
        // repeat..until becomes do..while with the condition negated: the loop goes on while N <
        // 5.
        Assert.Contains("} while (!(N >= 5));", cs);
        Assert.Equal(Count(cs, "{"), Count(cs, "}"));
    }

    [Fact]
    public void WithOnARecord()
    {
        string cs = Body("type\r\n  TPt = record\r\n    X, Y: Integer;\r\n  end;\r\n\r\nvar\r\n  Pt: TPt;\r\n\r\n",
            "begin\r\n  with Pt do\r\n    X := Y + 1;\r\nend;");
        // Inside with, the bare field names X and Y resolve to the record variable Pt.
        Assert.Contains("Pt.X = Pt.Y + 1;", cs);
    }

    [Fact]
    public void TryExceptFinallyAndRaise()
    {
        string cs = Body("type\r\n  EMine = class(Exception);\r\n\r\nvar\r\n  N: Integer;\r\n\r\n",
            "begin\r\n  try\r\n    N := 1;\r\n  finally\r\n    N := 2;\r\n  end;\r\n  try\r\n    raise EMine.Create('bad');\r\n"
            + "  except\r\n    on E: EMine do\r\n      raise;\r\n  end;\r\n  try\r\n    N := 3;\r\n  except\r\n    N := 4;\r\n  end;\r\n"
            + "  try\r\n    N := 5;\r\n  except\r\n    on E: EMine do\r\n    begin\r\n      try\r\n        N := 6;\r\n      except\r\n"
            + "        on F: EMine do\r\n          N := 7;\r\n      end;\r\n      raise;\r\n    end;\r\n  end;\r\nend;");
        Assert.Contains("try {", cs);
        Assert.Contains("} finally {", cs);
        Assert.Contains("throw new EMine(\"bad\");", cs);
        Assert.Contains("catch(EMine E) {", cs);
        // A bare raise in an on E handler becomes a throw of that exception variable.
        Assert.Contains("throw E;", cs);
        // The raise after the inner try sits in the outer handler, so it must throw E and not the
        // inner F.
        Assert.DoesNotContain("throw F;", cs);
        // An except block without any on clause becomes a catch with no type.
        Assert.Contains("catch {", cs);
        Assert.Equal(Count(cs, "{"), Count(cs, "}"));
    }

    [Fact]
    public void SetsAndIn()
    {
        string cs = Body("type\r\n  TKind = (kA, kB = 5, kC);\r\n\r\nvar\r\n  K: TKind;\r\n  Ok: Boolean;\r\n\r\n",
            "begin\r\n  Ok := K in [kA, kC];\r\nend;");
        // An explicit enum value is kept, and the next member kC follows it implicitly.
        Assert.Contains("kB = 5,", cs);
        Assert.Contains("Ok = new ArrayList(new TKind[] {TKind.kA, TKind.kC}).Contains(K);", cs);
    }

    [Fact]
    public void LibraryCallsGoThroughTheUnitTranslators()
    {
        string cs = Body("var\r\n  S: string;\r\n  N: Integer;\r\n  D: Double;\r\n  T: TDateTime;\r\n  A: array of Integer;\r\n  B: Boolean;\r\n\r\n",
            "begin\r\n  S := IntToStr(N) + UpperCase(S);\r\n  N := Pos('x', S) + Trunc(D);\r\n  Delete(S, 2, 3);\r\n  S := LeftStr(S, 2);\r\n"
            + "  D := Max(1.5, Sqrt(16));\r\n  N := YearOf(Now);\r\n  Inc(N);\r\n  ShowMessage(S);\r\n"
            + "  N := MinuteOfTheDay(T) + SecondOfTheDay(T) + DayOfTheWeek(T) + DayOfWeek(T);\r\n  T := TimeOf(T);\r\n"
            + "  B := AnsiMatchStr(S, ['ab', 'cd']);\r\n  S := DupeString(S, 3);\r\n  N := PosEx('x', S) + MaxIntValue(A);\r\n"
            + "  D := LnXP1(D) + LogN(2, D) + MinDouble;\r\n  ShowMessageFmt('%d', [N]);\r\n  MessageDlg('Hi', mtInformation, [mbYes], 0, mbYes);\r\nend;");
        Assert.Contains("S = (N).ToString() + S.ToUpper();", cs);
        // Pos is 1-based and IndexOf 0-based, hence "+ 1". Trunc becomes a cast to long.
        Assert.Contains("N = (S.IndexOf('x') + 1) + (long)(D);", cs);
        // Delete's 1-based index 2 is shifted to 2 - 1 for String.Remove.
        Assert.Contains("S = S.Remove(2 - 1, 3);", cs);
        Assert.Contains("S = S.Substring(0,2);", cs);
        Assert.Contains("D = Math.Max(1.5, Math.Sqrt(16.0));", cs);
        Assert.Contains("N = DateTime.Now.Year;", cs);
        Assert.Contains("N ++;", cs);
        Assert.Contains("MessageBox.Show(S);", cs);
        // DayOfTheWeek counts Monday as 1, so Sunday (DayOfWeek 0) gives (0 + 6) % 7 + 1 = 7 and
        // Monday gives 1. DayOfWeek counts Sunday as 1, hence "+ 1".
        Assert.Contains("N = (int)T.TimeOfDay.TotalMinutes + (int)T.TimeOfDay.TotalSeconds + (((int)T.DayOfWeek + 6) % 7 + 1) + ((int)T.DayOfWeek + 1);", cs);
        Assert.Contains("T = new DateTime(1,1,1,T.Hour, T.Minute, T.Second);", cs);
        Assert.Contains("B = (Array.IndexOf(new string[] {\"ab\", \"cd\"}, S) != -1);", cs);
        // DupeString(S, 3) becomes StringBuilder.Insert with a count of 3.
        Assert.Contains("S = new System.Text.StringBuilder().Insert(0, S, 3).ToString();", cs);
        Assert.Contains("N = (S.IndexOf('x') + 1) + System.Linq.Enumerable.Max(A);", cs);
        Assert.Contains("D = Math.Log(1 + (float)D) + Math.Log(D, 2) + Double.Epsilon;", cs);
        Assert.Contains("MessageBox.Show(Format(\"%d\", new int[] {N}));", cs);
        Assert.Contains("MessageBox.Show(\"Hi\", Application.ProductName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information);", cs);

        // .NET members: a getter called by name is written as its property, and an event of a
        // base interface is found.
        string net = Unit("net", "uses System.Collections, System.ComponentModel;\r\n"
            + "procedure P(L: ArrayList; V: IBindingListView; H: ListChangedEventHandler);\r\nimplementation\r\n"
            + "procedure P(L: ArrayList; V: IBindingListView; H: ListChangedEventHandler);\r\nvar\r\n  N: Integer;\r\nbegin\r\n"
            + "  N := L.get_Count;\r\n  Include(V.ListChanged, H);\r\nend;\r\n");
        // Calling the getter get_Count by name must come out as the Count property.
        Assert.Contains("N = L.Count", net);
        // ListChanged is declared on IBindingList, which IBindingListView extends, so the event
        // has to be found on a base interface.
        Assert.Contains("V.ListChanged += new System.ComponentModel.ListChangedEventHandler(H);", net);
    }

    // Each unit converted alone: a generic class and its use, an anonymous method passed as an
    // argument, and attributes (a type's, and a routine's with arguments).
    [Fact]
    public void GenericsAnonymousMethodsAndAttributes()
    {
        string gen = Unit("gen2", "uses SysUtils;\r\ntype\r\n  TBox<T> = class\r\n  private\r\n    FValue: T;\r\n  public\r\n"
            + "    constructor Create(AValue: T);\r\n    property Value: T read FValue;\r\n  end;\r\nfunction UseBox: Integer;\r\n"
            + "implementation\r\nconstructor TBox<T>.Create(AValue: T);\r\nbegin\r\n  FValue := AValue;\r\nend;\r\n"
            + "function UseBox: Integer;\r\nvar\r\n  B: TBox<Integer>;\r\nbegin\r\n  B := TBox<Integer>.Create(5);\r\n  Result := B.Value;\r\nend;\r\n");
        Assert.Contains("public class TBox<T>", gen);
        Assert.Contains("private T FValue;", gen);
        Assert.Contains("public T Value", gen);
        // The Pascal constructor Create becomes a C# constructor named after the class.
        Assert.Contains("public TBox(T AValue)\r\n        {\r\n            FValue = AValue;", gen);
        Assert.Contains("public static int UseBox()", gen);
        // Assigning to Result is written as assigning to a lower-case result variable.
        Assert.Contains("B = new TBox<int>(5);\r\n            result = B.Value;", gen);

        string anon = Unit("anon", "type\r\n  TIntFunc = reference to function(X: Integer): Integer;\r\n"
            + "function Twice(F: TIntFunc; V: Integer): Integer;\r\nfunction UseIt(K: Integer): Integer;\r\nimplementation\r\n"
            + "function Twice(F: TIntFunc; V: Integer): Integer;\r\nbegin\r\n  Result := F(F(V));\r\nend;\r\n"
            + "function UseIt(K: Integer): Integer;\r\nbegin\r\n  Result := Twice(function(X: Integer): Integer\r\n    begin\r\n"
            + "      Result := X + K;\r\n    end, 1);\r\nend;\r\n");
        // The anonymous function becomes a delegate that reads K from the enclosing routine.
        Assert.Contains("result = Twice(delegate(int X) {\r\n                result = X + K;\r\n            }, 1);", anon);

        string attr = Unit("attr2", "type\r\n  [Serializable]\r\n  TRec = record\r\n    A: Integer;\r\n  end;\r\n  TNamed = class\r\n"
            + "  public\r\n    [Obsolete('use Title')]\r\n    function Name: string;\r\n  end;\r\nimplementation\r\n"
            + "[Obsolete('old', True)]\r\nfunction TNamed.Name: string;\r\nbegin\r\n  Result := 'n';\r\nend;\r\n");
        Assert.Contains("[Serializable]\r\n    public struct TRec", attr);
        // The attribute on the implementation is the one written, not the interface's, and Pascal
        // True becomes true.
        Assert.Contains("[Obsolete(\"old\", true)]\r\n        public string Name()", attr);
    }

    [Fact]
    public void ASyntaxErrorIsReportedAndTheOtherUnitsConvert()
    {
        // A program whose first unit has a syntax error ("if then") and whose second unit is
        // valid.
        string dir = Convert("proj.dpr",
            "proj.dpr", "program Proj;\r\n\r\nuses\r\n  bad in 'bad.pas',\r\n  good in 'good.pas';\r\n\r\nbegin\r\n  Run;\r\nend.\r\n",
            "bad.pas", "unit bad;\r\n\r\ninterface\r\n\r\nimplementation\r\n\r\nprocedure B;\r\nbegin\r\n  if then B;\r\nend;\r\n\r\nend.\r\n",
            "good.pas", "unit good;\r\n\r\ninterface\r\n\r\nprocedure Run;\r\n\r\nimplementation\r\n\r\nprocedure Run;\r\nbegin\r\n  Run;\r\nend;\r\n\r\nend.\r\n");
        try
        {
            Assert.Contains("Syntax Error  : 9 : bad.pas", File.ReadAllText(AppPaths.LogDirectory + "debug.log"));
            // A unit that fails to parse produces no output file.
            Assert.False(File.Exists(Path.Combine(dir, "out", "bad.cs")));
            // The valid unit is still converted after the failure.
            Assert.Contains("Run();", File.ReadAllText(Path.Combine(dir, "out", "good.cs")));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    static int Count(string s, string part)
    {
        // Counts occurrences of part by splitting on it. For example, "a{b{" split on "{" gives 3
        // pieces, so the count is 2.
        return s.Split(new string[] { part }, StringSplitOptions.None).Length - 1;
    }
}
