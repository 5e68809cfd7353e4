/*
 * Turns a call to a math routine into a C# expression string and passes it, usually with a result
 * type, to the build's converter. Translate pushes any parameter chain onto the converter, and
 * TranslateFunction pops it back off before building the text, so when parameters are used the two
 * calls must run in that order. A FunctionTableHandler loaded for the "Math" unit gets the first
 * chance at each name. Only when it declines does the switch over MathFunctionKind build the
 * expression, with the kind taken from the name's position in MathFuncNames. Names with no case
 * are echoed as written and logged as unsupported.
 */
using System;

public class FunctionTranslator2: IFunctionTranslator
{
  /// <summary>
  /// Table-driven translator for the "Math" unit, created by the constructor; TranslateFunction
  /// asks it first and skips it when null.
  /// </summary>
  private FunctionTableHandler Lib = null;
    
  public FunctionTranslator2(): base()
  {
    // The table is loaded once per instance, so every translation through this object shares the
    // same "Math" unit.
    Lib = new FunctionTableHandler(TypeRegistry.LoadUnit("Math"));
  }    
  /// <summary>
  /// Checks only MathFuncNames, not Lib, so a name known only to the table is reported as
  /// unsupported here.
  /// </summary>
  public bool IsSupportedFunction(string AFuncName)
  {
    int Ix = DesignerValueFormatter.BinarySearchIndex(MathFuncNames, AFuncName);
    // The lookup yields -1 for a name that is absent from MathFuncNames.
    return Ix != -1;
  }    
  public void Translate(string AFuncName, UnitConverter ABuild, 
    TokenNode AParams)
  {
    // The boolean passed on to TranslateFunction records whether a parameter chain was pushed onto
    // the converter.
    TokenNode LParams = AParams;
    if (AParams != null) 
    {
    // This push must come before TranslateFunction, because with AUseParams true that method pops
    // an operand count and takes the node at that position; without the push it would take
    // whatever the converter already held.
    ABuild.Converter.AppendChainAndCount(AParams);
    }
    if (LParams != null)
    {
      this.TranslateFunction(AFuncName, 
      ABuild, true);
    }
    else
    {
      this.TranslateFunction(AFuncName, 
      ABuild, false);
    }
  }    
  /// <summary>
  /// Builds the C# text for one call and appends it to ABuild.Converter: as a typed node when a
  /// case sets LType, otherwise as a plain name.
  /// </summary>
  public void TranslateFunction(string AFuncName, UnitConverter ABuild, bool AUseParams)
  {
    // When TryInvoke succeeds the method ends here, before the "System" reference is added and
    // before any parameters are popped, so this method pops nothing in that case.
    if (Lib != null && Lib.TryInvoke(AFuncName, ABuild, AUseParams))
    {
      return;
    }
    // map from String to enum MathFunctionKind
    MathFunctionKind LKind = (MathFunctionKind)DesignerValueFormatter.BinarySearchIndex(
      MathFuncNames, AFuncName);
    // Every call that reaches the switch adds the "System" reference, even the cases that only
    // emit a constant such as Double.MaxValue.
    ABuild.AddAssemblyReference("System", null);
    string LFuncName = AFuncName;
    // LSaveCount and LParams stay 0 and null when nothing was pushed; the constant cases need no
    // more, but each case that reads LParams requires a pushed chain.
    int LSaveCount = 0;
    TokenNode LParams = null;
    if (AUseParams)
    {
      // The popped count locates the first argument node; later arguments are reached from it
      // through GetNext.
      LSaveCount = ABuild.Converter.PopOperandCount();
      LParams = ABuild.Converter.RemoveNodeAt(LSaveCount);
    }
    // Every case below assigns a type, and only the default branch leaves this null.
    TypeRef LType = null;
    // case handlers
    switch (LKind)
    {
      // Most single-argument cases format the head node through FormatConvertedValue with
      // TypeKind.Single and clone a TypeRef instead of handing out the shared TypeRefs instance.
      case MathFunctionKind.mfArcCos: 
        {
        string anglePlain = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "Math.Acos(" + anglePlain + ")";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // ArcCosh expands to ln(x + sqrt(x*x - 1)); the argument text is repeated, so an argument
      // f(y) appears three times in the output and is evaluated three times.
      case MathFunctionKind.mfArcCosh: 
        {  
        string alpha2 = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "(Math.Log(" + alpha2 + 
        " + Math.Sqrt(" + alpha2 + " * " + alpha2 + " - 1)))";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // 2 * Math.Atan(1) is π/2, so the text computes π/2 - atan(x); for x = 1 that is π/2 - π/4 =
      // π/4.
      case MathFunctionKind.mfArcCot:
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
        "(2  * Math.Atan(1) - Math.Atan(" + argAngle + "))";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // arccoth(x) = ln((x + 1) / (x - 1)) / 2; for x = 3 it is ln(2) / 2, about 0.347.
      case MathFunctionKind.mfArcCoth:
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
        "(Math.Log((" + argAngle + " + 1 ) / (" + argAngle + " - 1 )) / 2)";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // For x = 2 the text is atan(1 / sqrt(3)), which is π/6.
      case MathFunctionKind.mfArcCsc:
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
        "(Math.Atan((Math.Sign(" + argAngle + ") / " + 
        "Math.Sqrt(" + argAngle + " * " + argAngle + " - 1))))";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // For x = 1 the text evaluates ln((1 * sqrt(2) + 1) / 1), about 0.881.
      case MathFunctionKind.mfArcCsch: 
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
        "(Math.Log((Math.Sign(" + argAngle + ") * " + 
        "Math.Sqrt(" + argAngle + " * " + argAngle + " + 1) + 1) / " + 
        argAngle + "))";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // Reuses the π/2 form: for x = 2 it is π/2 - atan(1 / sqrt(3)) = π/2 - π/6 = π/3.
      case MathFunctionKind.mfArcSec: 
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
        "(2 * Math.Atan(1) - Math.Atan(Math.Sign(" + argAngle + ") / " + 
        "Math.Sqrt(" + argAngle + " * " + argAngle + " -1 )))";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // The unary minus applies to the first factor, giving sqrt(1 - x*x); for x = 1 the text is
      // ln((0 + 1) / 1) = 0.
      case MathFunctionKind.mfArcSech: 
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
        "Math.Log((Math.Sqrt( - " + argAngle + " * " + argAngle + 
        " + 1 ) + 1) / " + argAngle + ")";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      case MathFunctionKind.mfArcSin:
        LFuncName = 
          "Math.Asin(" + DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single) + ")";
        LType = TypeRefs.DoubleType.Clone();
      break;
      // arcsinh(x) = ln(x + sqrt(x*x + 1)); for x = 0 it gives ln(1) = 0.
      case MathFunctionKind.mfArcSinh:
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
          "Math.Log(" + argAngle + " + Math.Sqrt(" + 
          argAngle + " * " + argAngle + " + 1 ))";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // Reads two nodes, the head and the one after it, both formatted as Single, so the chain
      // must hold at least two arguments.
      case MathFunctionKind.mfArcTan2:
        LFuncName = 
          "Math.Atan2(" + DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single) + ", " + 
          DesignerValueFormatter.FormatConvertedValue(LParams.GetNext(), TypeKind.Single) + ")";
        LType = TypeRefs.DoubleType.Clone();
      break;
      // For x = 0.5 the text is ln(1.5 / 0.5) / 2 = ln(3) / 2, about 0.549.
      case MathFunctionKind.mfArcTanH:
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
          "(Math.Log(( 1 + " + argAngle + ") / (1 - " + 
          argAngle + ")) / 2)";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // The result is typed as double, so 1.2 becomes 2.0 rather than an integer.
      case MathFunctionKind.mfCeil:
        {
        string argValue = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "Math.Ceiling(" + argValue + ")";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // Cosecant and Csc (below) emit the same text, 1 / sin(x).
      case MathFunctionKind.mfCosecant:
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
        "(1 / Math.Sin(" + argAngle + "))";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      case MathFunctionKind.mfCosH:
        {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "Math.Cosh(" + argAngle + ")";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // Cot and Cotan share one case; at x = π/4 the text gives 1.
      case MathFunctionKind.mfCot: 
      case MathFunctionKind.mfCotan: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
          "( 1  / Math.Tan(" + argAngle + "))";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      // coth from exponentials, (e^x + e^-x) / (e^x - e^-x); at x = 0 the denominator is zero.
      case MathFunctionKind.mfCoth: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "((Math.Exp(" + argAngle + ") + Math.Exp( - " + 
          argAngle + ")) / (Math.Exp(" + 
          argAngle + ") - Math.Exp(- " + argAngle + " )))";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      case MathFunctionKind.mfCsc: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "(1 / Math.Sin(" + argAngle + "))";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      // csch(x) = 2 / (e^x - e^-x); for x = 0 the denominator is zero.
      case MathFunctionKind.mfCsch:
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = 
          "(2 / (Math.Exp(" + argAngle + ") - Math.Exp(-" + 
          argAngle + ")))";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      // The cycle conversions are linear: 0.25 cycle gives 90 degrees here and π/2 radians in the
      // next case, and DegToCycle turns 90 back into 0.25.
      case MathFunctionKind.mfCycleToDeg: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "( 360 *  " + argAngle + ")";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      case MathFunctionKind.mfCycleToRad: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "( 2 * Math.PI * " + argAngle + ")";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      case MathFunctionKind.mfDegToCycle: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "(" + argAngle + " / 360)";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      // 180 degrees times π/180 gives π; GradToRad below uses π/200, so 200 grads is also π.
      case MathFunctionKind.mfDegToRad: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "(" + argAngle + 
        " * ( Math.PI  / 180 ))";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      case MathFunctionKind.mfFloor: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "Math.Floor(" + argAngle + ")";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      case MathFunctionKind.mfGradToRad: 
      {
        string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "(" + argAngle + " * ( Math.PI / 200 ))";
        LType = TypeRefs.DoubleType.Clone();
      }
      break;
      // IntPower uses the raw node text with no Single conversion, so IntPower(2, 10) becomes
      // Math.Pow(2, 10), which is 1024.
      case MathFunctionKind.mfIntPower: 
        LFuncName = "Math.Pow(" + LParams.GetText() + ", " + 
          LParams.GetNext().GetText() + ")";
        LType = TypeRefs.DoubleType.Clone();
      break;
      // IsInfinite and IsNaN are the cases here that produce a bool type.
      case MathFunctionKind.mfIsInfinite: 
        {
        string arg = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "Double.IsInfinity(" + arg + ")";
        LType = TypeRefs.BoolType.Clone();
        }
      break;
      case MathFunctionKind.mfIsNan: 
        {
          string argValue = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          LFuncName = "Double.IsNaN(" + argValue + ")";
          LType = TypeRefs.BoolType.Clone();
        }
      break;
      case MathFunctionKind.mfLnXP1: 
        {
          string argValue = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          // The natural logarithm of 1 + x.
          LFuncName = "Math.Log(1 + " + argValue + ")";
          LType = TypeRefs.DoubleType.Clone();
        }
      break;
      case MathFunctionKind.mfLog10: 
        {
        string argValue = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "Math.Log10(" + argValue + ")";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // Uses the two-argument Math.Log with base 2, so Log2(1024) gives 10.
      case MathFunctionKind.mfLog2: 
        {
        string argValue = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
        LFuncName = "Math.Log(" + argValue + ", 2)";
        LType = TypeRefs.DoubleType.Clone();
        }
      break;
      case MathFunctionKind.mfLogN: 
        // LogN takes the base first and Math.Log takes it second, so LogN(2, 8) becomes
        // Math.Log(8, 2), which is 3.
        LFuncName = "Math.Log(" + 
          LParams.GetNext().GetText() + ", " + LParams.GetText() + ")";
        LType = TypeRefs.DoubleType.Clone();
      break;
      // The result type is cloned from the first argument's descriptor, and the second argument's
      // type is not consulted; Min below does the same.
      case MathFunctionKind.mfMax: 
      {
        string arg1 = LParams.GetText();
        LType = LParams.GetDescriptor().Clone();
        LFuncName = "Math.Max(" + arg1 + 
          ", " + LParams.GetNext().GetText() + ")";
      }
      break;
      // MaxComp, MaxDouble and MaxExtended all become Double.MaxValue and read no parameters.
      case MathFunctionKind.mfMaxComp: 
      case MathFunctionKind.mfMaxDouble: 
      case MathFunctionKind.mfMaxExtended: 
        LType = TypeRefs.DoubleType.Clone();
        LFuncName = "Double.MaxValue";
      break;
      // Emits a LINQ Enumerable.Max call over the head node's text only, typed Int32; MinIntValue
      // below does the same with Min.
      case MathFunctionKind.mfMaxIntValue: 
        LType = TypeRefs.Int32Type.Clone();
        LFuncName = "System.Linq.Enumerable.Max(" + LParams.GetText() + ")";
      break;
      case MathFunctionKind.mfMaxSingle: 
        LType = TypeRefs.SingleType.Clone();
        LFuncName = "Single.MaxValue";
      break;
      case MathFunctionKind.mfMin: 
      {  
        string arg1 = LParams.GetText();
        LType = LParams.GetDescriptor().Clone();
        LFuncName = "Math.Min(" + arg1 + 
          ", " + LParams.GetNext().GetText() + ")";
      }
      break;
      // MinComp is the most negative double, unlike MinDouble and MinExtended, which use
      // Double.Epsilon.
      case MathFunctionKind.mfMinComp: 
        LType = TypeRefs.DoubleType.Clone();
        LFuncName = "Double.MinValue";
      break;
      // MinDouble, MinExtended and MinSingle are the smallest positive values.
      case MathFunctionKind.mfMinDouble: 
      case MathFunctionKind.mfMinExtended: 
        LType = TypeRefs.DoubleType.Clone();
        LFuncName = "Double.Epsilon";
      break;
      case MathFunctionKind.mfMinIntValue: 
        LType = TypeRefs.Int32Type.Clone();
        LFuncName = "System.Linq.Enumerable.Min(" + LParams.GetText() + ")";
      break;
      case MathFunctionKind.mfMinSingle: 
        LType = TypeRefs.SingleType.Clone();
        LFuncName = "Single.Epsilon";
      break;
      // Unlike IntPower, both base and exponent go through the Single conversion, and the text is
      // built in two steps.
      case MathFunctionKind.mfPower: 
        {
          string baseValue = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          LFuncName = "Math.Pow(" + baseValue + ", ";
          string power = DesignerValueFormatter.FormatConvertedValue(LParams.GetNext(), TypeKind.Single);
          LFuncName = LFuncName + power + ")";
          LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // The radian conversions use raw text: RadToCycle(2π) gives 1, RadToDeg(π) gives 180 and
      // RadToGrad(π) gives 200.
      case MathFunctionKind.mfRadToCycle: 
        LFuncName = "(" + LParams.GetText() + " / ( 2 * Math.PI ))";
        LType = TypeRefs.DoubleType.Clone();
      break;
      case MathFunctionKind.mfRadToDeg: 
        LFuncName = "(" + 
        LParams.GetText() + " * ( 180  / Math.PI ))";
        LType = TypeRefs.DoubleType.Clone();
      break;
      case MathFunctionKind.mfRadToGrad: 
        LFuncName = "(" + 
        LParams.GetText() + " * (200  / Math.PI))";
        LType = TypeRefs.DoubleType.Clone(); 
      break;
      // Sec and Secant share the text 1 / cos(x).
      case MathFunctionKind.mfSec: 
      case MathFunctionKind.mfSecant: 
        {
          string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          LFuncName = "(1 / Math.Cos(" + 
          argAngle + "))";
          LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // sech(x) = 2 / (e^x + e^-x); x = 0 gives 1.
      case MathFunctionKind.mfSech: 
        {
          string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          LFuncName = "(2 / (Math.Exp(" + argAngle + ") + " + 
          "Math.Exp(-" + argAngle + ")))";
          LType = TypeRefs.DoubleType.Clone();
        }
      break;
      // Typed Int32 because Math.Sign returns an int, and the argument text is used as is.
      case MathFunctionKind.mfSign: 
        LFuncName = "Math.Sign(" + LParams.GetText() + ")";
        LType = TypeRefs.Int32Type.Clone();
      break;
      case MathFunctionKind.mfSinH: 
        {
          string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          LFuncName = "Math.Sinh(" + argAngle + ")";
          LType = TypeRefs.DoubleType.Clone();
        }
      break;
      case MathFunctionKind.mfTan: 
        {
          string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          LFuncName = "Math.Tan(" + argAngle + ")";
          LType = TypeRefs.DoubleType.Clone();
        }
      break;
      case MathFunctionKind.mfTanH: 
        {
          string argAngle = DesignerValueFormatter.FormatConvertedValue(LParams, TypeKind.Single);
          LFuncName = "Math.Tanh(" + argAngle + ")";
          LType = TypeRefs.DoubleType.Clone();
        }
      break;
    // Reached by names that are in MathFuncNames but have no case, such as hypot or mean, and by
    // any other kind value that has no case.
    default:
      {
        // if this is not a supported function, output the old name and any 
        // parameters
        LFuncName = AFuncName;
        if (LParams != null)
        {
          LFuncName += "(";
          // Joins the node texts with ", ", so foo with arguments x and y becomes foo(x, y); with
          // no parameters the bare name is kept, without parentheses.
          while (LParams != null)
          {
            LFuncName += LParams.GetText();
            LParams = LParams.GetNext();
            if (LParams != null) 
            { 
              LFuncName += ", ";
            }
          }
          LFuncName += ")";
        }
        // The message is logged, and the echoed text is still appended below.
        ABuild.Log("Unsupported function or procedure: '" + 
        AFuncName + "'");
      }
      break;
    }
    // Only the default branch leaves LType null, so unsupported calls are appended untyped and
    // every other case carries a type.
    if (LType == null)
    {
      ABuild.Converter.AppendName(LFuncName);
    }
    else
    {
      ABuild.Converter.AppendTypedNode(LFuncName, LType);
    }
  }

  /// <summary>
  /// An entry's position doubles as its MathFunctionKind value, because the lookup index is cast
  /// straight to the enum. Entries are lowercase and alphabetical, which the search relies on, so
  /// inserting a name shifts the mapping of every later entry.
  /// </summary>
  private static string[] MathFuncNames = 
    new String[] {
    "arccos",
    "arccosh",
    "arccot",
    "arccoth",
    "arccsc",
    "arccsch",
    "arcsec",
    "arcsech",
    "arcsin",
    "arcsinh",
    "arctan2",
    "arctanh",
    "argerror",
    "c1",
    "c2",
    "ceil",
    "comparevalue",
    "compound",
    "cosecant",
    "cosh",
    "cot",
    "cotan",
    "coth",
    "csc",
    "csch",
    "cycletodeg",
    "cycletograd",
    "cycletorad",
    "degtocycle",
    "degtograd",
    "degtorad",
    "divmod",
    "doubledecliningbalance",
    "ensurerange",
    "floor",
    "frexp",
    "futurevalue",
    "gradtocycle",
    "gradtodeg",
    "gradtorad",
    "hypot",
    "ifthen",
    "inrange",
    "interestpayment",
    "interestrate",
    "internalrateofreturn",
    "intpower",
    "isinfinite",
    "isnan",
    "iszero",
    "ldexp",
    "lnxp1",
    "log10",
    "log2",
    "logn",
    "max",
    "maxcomp",
    "maxdouble",
    "maxextended",
    "maxintvalue",
    "maxsingle",
    "maxvalue",
    "mean",
    "meanandstddev",
    "min",
    "mincomp",
    "mindouble",
    "minextended",
    "minintvalue",
    "minsingle",
    "minvalue",
    "momentskewkurtosis",
    "netpresentvalue",
    "norm",
    "numberofperiods",
    "payment",
    "paymentparts",
    "periodpayment",
    "poly",
    "polyx",
    "popnstddev",
    "popnvariance",
    "power",
    "presentvalue",
    "radtocycle",
    "radtodeg",
    "radtograd",
    "raiseoverflowerror",
    "randg",
    "randomfrom",
    "randomrange",
    "relsmall",
    "roundto",
    "samevalue",
    "sec",
    "secant",
    "sech",
    "sign",
    "simpleroundto",
    "sincos",
    "sinh",
    "slndepreciation",
    "stddev",
    "sum",
    "sumint",
    "sumofsquares",
    "sumsandsquares",
    "syddepreciation",
    "tan",
    "tanh",
    "totalvariance",
    "variance"};
}
