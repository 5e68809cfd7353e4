/*
 * Translates references to the Forms unit into C#. A table handler built from that unit gets the
 * first chance. Failing that, application and screen become Application and Screen.PrimaryScreen
 * with wrapper types, and any other name is passed through with its arguments and reported as
 * unsupported. Translate pushes the operands and TranslateFunction pops them.
 */
using System;
using D2CS.Vcl.Controls;
using D2CS.Vcl.StdConvs;
using D2CS.Vcl.Graphics;
using D2CS.Vcl.Forms;
using D2CS.Vcl.Windows;
using D2CS;

public class FormsFunctions : IFunctionTranslator {
  private FunctionTableHandler tableHandler = null;
  public FormsFunctions() {
    tableHandler = new FunctionTableHandler(TypeRegistry.LoadUnit("Forms"));
  }
  public bool IsSupportedFunction(string name) {
    int index = DesignerValueFormatter.BinarySearchIndex(functionNames, name);
    return !(index == -1);
  }
  public void Translate(string name, UnitConverter converter, TokenNode args) {
    TokenNode first = args;
    if(args != null) {
      converter.Converter.AppendChainAndCount( args);
    }
    if(first != null) {
      this.TranslateFunction(name, converter, true);
      return;
    }
    this.TranslateFunction(name, converter, false);
  }
  public void TranslateFunction(string name, UnitConverter converter, bool hasArguments) {
    // A name the handler takes has already had its pushed operands consumed, so nothing is popped
    // here.
    if(tableHandler != null && tableHandler.TryInvoke(name, converter, hasArguments)) {
      return;
    }
    int index = DesignerValueFormatter.BinarySearchIndex(functionNames, name);
    string code = null;
    int argCount = 0;
    TokenNode arg = null;
    // Any arguments given to application or screen are popped and then dropped, since those
    // branches emit fixed text.
    if(hasArguments) {
      argCount = converter.Converter.PopOperandCount();
      arg = converter.Converter.RemoveNodeAt( argCount);
    }
    TypeRef resultType = null;
    // The lookup position is cast to FormsKind, so the enum must follow functionNames, where
    // application sits at 0 and screen at 39.
    FormsKind kind = (FormsKind)index;
    switch(kind) {
    case FormsKind.Application:
      converter.AddAssemblyReference("System.Windows.Forms", null);
      // Setting a type sends the result through AppendTypedNode instead of AppendName.
      resultType = new TypeRef("D2CS.Vcl.Forms.TApplication");
      code = "Application";
      break;
    case FormsKind.Screen:
      converter.AddAssemblyReference("System.Windows.Forms", null);
      resultType = new TypeRef("D2CS.Vcl.Forms.TScreen");
      code = "Screen.PrimaryScreen";
      break;
    default: {
        // The fallback emits name(a, b) from the raw argument text, or the bare name when there
        // are no arguments, and adds an unsupported note.
        code = name;
        if(arg != null) {
          code += "(";
          while(arg != null) {
            code += arg.GetText();
            arg = arg.GetNext();
            if(arg != null) {
              code += ", ";
            }
          }
          code += ")";
        }
        converter.ReportNote( "Unsupported function or procedure: '" + name + "'");
        break;
      }
    }
    if(resultType == null) {
      converter.Converter.AppendName(code);
      return;
    }
    converter.Converter.AppendTypedNode(code, resultType);
  }
  /// <summary>
  /// Lower-case names in sorted order. Only positions 0 and 39 have branches; every other listed
  /// name reaches the default branch unless the table handler takes it.
  /// </summary>
  private static string[] functionNames = new string[] {
    "application", "appvisible", "disabletaskwindows", "dodisablewindow", "dofindwindow", "doneapplication", "donestedactivation", "enabletaskwindows", "finalization", "findglobalcomponent", "findtopmostwindow", "focuscount", "focusmessages", "foregroundtask", "getanimation", "gethint", "gethintcontrol", "getnonclientmetrics", "getparentform", "hintdoneevent", "hintgetmsghook", "hinthook", "hinthookdelegate", "hintmousethread", "hintthread", "hintthreaddelegate", "hintthreadid", "hinttimerdelegate", "hinttimerproc", "hintwindowclass", "hookhinthooks", "initprocs", "isaccel", "keyboardstatetoshiftstate", "keydatatoshiftstate", "keystoshiftstate", "monitordefaultflags", "restorefocusstate", "savefocusstate", "screen", "sendfocusmessage", "setanimation", "showmdiclientedge", "showwinnoanimate", "supportslayeredwindowattributes", "taskactivewindow", "taskfirsttopmost", "taskfirstwindow", "taskwindowlist", "unhookhinthooks", "validparentform", "windowclass"
  };
}
