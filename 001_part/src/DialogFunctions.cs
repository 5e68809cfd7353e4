/*
 * Translates calls to dialog routines into C# text built around MessageBox.Show, and passes other
 * names through with a note. Translate pushes the argument chain and its count onto the converter.
 * TranslateFunction then offers the call to a table handler built from the Dialogs unit; only if
 * that declines does it pop the count and chain itself and pick a branch from the name's position
 * in functionNames. Message calls are appended with a DialogResult type; everything else is
 * appended as a plain name.
 */
using System;
using D2CS.Vcl.Controls;
using D2CS.Vcl.StdConvs;
using D2CS.Vcl.Graphics;
using D2CS.Vcl.Forms;
using D2CS.Vcl.Windows;
using D2CS;

public class DialogFunctions : IFunctionTranslator {
  /// <summary>
  /// Gets the first chance at every call; when it handles one, it also consumes the pushed
  /// operands.
  /// </summary>
  private FunctionTableHandler tableHandler = null;
  public DialogFunctions() {
    tableHandler = new FunctionTableHandler(TypeRegistry.LoadUnit("Dialogs"));
  }
  public bool IsSupportedFunction(string name) {
    int index = DesignerValueFormatter.BinarySearchIndex(functionNames, name);
    return !(index == -1);
  }
  /// <summary>
  /// Pushing first is required because TranslateFunction and the table handler read the arguments
  /// back from the converter, not from args. With no arguments nothing is pushed and nothing is
  /// popped.
  /// </summary>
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
    // A call the handler takes has already had its operands popped, so returning here keeps them
    // from being popped twice.
    if(tableHandler != null && tableHandler.TryInvoke(name, converter, hasArguments)) {
      return;
    }
    int index = DesignerValueFormatter.BinarySearchIndex(functionNames, name);
    string code = null;
    int argCount = 0;
    TokenNode arg = null;
    if(hasArguments) {
      // The count pushed by Translate is read before the chain is removed. argCount later selects
      // which argument layout of MessageDlg or MessageDlgPos is read.
      argCount = converter.Converter.PopOperandCount();
      arg = converter.Converter.RemoveNodeAt( argCount);
    }
    TypeRef resultType = null;
    // The array position is cast straight to the enum, so DialogKind's values must follow the
    // order of functionNames.
    DialogKind kind = (DialogKind)index;
    switch(kind) {
    case DialogKind.ShowMessage:
    case DialogKind.ShowMessageFmt:
    case DialogKind.ShowMessagePos: {
        converter.AddAssemblyReference("System.Windows.Forms", null);
        code = "MessageBox.Show(";
        // The message text becomes the only argument to MessageBox.Show, so the position of
        // ShowMessagePos is dropped. ShowMessageFmt keeps its arguments in a Format call.
        if(kind == DialogKind.ShowMessageFmt) {
          code += "Format(" + arg.GetText() + ", " + arg.GetNext().GetText() + ")";
          converter.ReportNote( "Unsupported function or procedure: 'Format'");
        } else {
          code += DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
        }
        code += ")";
        resultType = new TypeRef("System.Windows.Forms.DialogResult");
      }
      break;
    case DialogKind.MessageDlg: {
        resultType = new TypeRef("System.Windows.Forms.DialogResult");
        string buttons = null;
        string caption = null;
        string text = null;
        string dialogType = null;
        string helpContext = null;
        converter.AddAssemblyReference("System.Windows.Forms", null);
        code = "MessageBox.Show(";
        // Each layout walks the chain with GetNext in argument order, so reading a node out of
        // turn would shift every later argument.
        switch(argCount) {
        case 4:
        // The default button of the five-argument form is dropped, as is the help context.
        case 5: {
            // Reads text, dialog type and buttons, then steps over the fourth node. The caption is
            // fixed to the product name, giving MessageBox.Show(text, Application.ProductName,
            // buttons, type).
            text = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            dialogType = arg.GetText();
            arg = arg.GetNext();
            buttons = DialogFunctions.NormalizeButtons( arg.GetText());
            arg = arg.GetNext();
            arg.GetText();
            caption = "Application.ProductName";
            code = code + text + ", " + caption + ", " + buttons + ", " + dialogType + ")";
          }
          break;
        case 6: {
            // Six nodes: text, type, buttons, one skipped node, the help context and a final
            // skipped node. The help context becomes a fifth MessageBox.Show argument.
            caption = "Application.ProductName";
            text = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            dialogType = arg.GetText();
            arg = arg.GetNext();
            buttons = DialogFunctions.NormalizeButtons( arg.GetText());
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            helpContext = arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            code = code + text + ", " + caption + ", " + buttons + ", " + dialogType + ", " + helpContext + ")";
          }
          break;
        case 7: {
            // Seven nodes: here the first node is the caption, converted as a string, and the rest
            // follow the six-node layout.
            caption = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            text = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            dialogType = arg.GetText();
            arg = arg.GetNext();
            buttons = DialogFunctions.NormalizeButtons( arg.GetText());
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            helpContext = arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            code = code + text + ", " + caption + ", " + buttons + ", " + dialogType + ", " + helpContext + ")";
          }
          break;
        case 9: {
            // Nine nodes: caption and text as before, then buttons from three consecutive nodes
            // joined with "|". Three nodes are skipped and the eighth is the help context.
            caption = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            text = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            dialogType = arg.GetText();
            arg = arg.GetNext();
            buttons = DialogFunctions.NormalizeButtons( arg.GetText());
            arg = arg.GetNext();
            buttons = buttons +  "|" + arg.GetText();
            arg = arg.GetNext();
            buttons = buttons + "|" + arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            helpContext = arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            code = code + text + ", " + caption + ", " + buttons + ", " + dialogType + ", " + helpContext + ")";
          }
          break;
        }
      }
      break;
    case DialogKind.MessageDlgPos: {
        resultType = new TypeRef("System.Windows.Forms.DialogResult");
        string buttons = null;
        string caption = null;
        string text = null;
        string dialogType = null;
        string helpContext = null;
        converter.AddAssemblyReference("System.Windows.Forms", null);
        code = "MessageBox.Show(";
        switch(argCount) {
        case 6:
        // The default button of the seven-argument form is dropped, as is the help context.
        case 7: {
            // Same reading as the short MessageDlg form; nodes after the fourth are never read, so
            // nothing from them reaches the output.
            text = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            dialogType = arg.GetText();
            arg = arg.GetNext();
            buttons = DialogFunctions.NormalizeButtons( arg.GetText());
            arg = arg.GetNext();
            arg.GetText();
            caption = "Application.ProductName";
            code = code + text + ", " + caption + ", " + buttons + ", " + dialogType + ")";
          }
          break;
        case 8: {
            // Eight nodes: text, type, buttons, three skipped nodes, then the seventh node as help
            // context. The eighth node is not read.
            caption = "Application.ProductName";
            text = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
            arg = arg.GetNext();
            dialogType = arg.GetText();
            arg = arg.GetNext();
            buttons = DialogFunctions.NormalizeButtons( arg.GetText());
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            arg.GetText();
            arg = arg.GetNext();
            helpContext = arg.GetText();
            code = code + text + ", " + caption + ", " + buttons + ", " + dialogType + ", " + helpContext + ")";
          }
          break;
        }
      }
      break;
    case DialogKind.MessageDlgPosHelp: {
        resultType = new TypeRef("System.Windows.Forms.DialogResult");
        string options = null;
        string caption = null;
        string text = null;
        converter.AddAssemblyReference("System.Windows.Forms", null);
        code = "MessageBox.Show(";
        // Only the text, the normalized third node and the product-name caption are emitted. The
        // second node, the dialog type, is read but left out of the call.
        text = DesignerValueFormatter.FormatConvertedValue( arg,  TypeKind.String);
        arg = arg.GetNext();
        arg.GetText();
        arg = arg.GetNext();
        options = DialogFunctions.NormalizeButtons( arg.GetText());
        arg = arg.GetNext();
        arg.GetText();
        caption = "Application.ProductName";
        code = code + text + ", " + caption + ", " + options + ")";
      }
      break;
    default: {
        // For any other kind the call is rebuilt from the raw text of each argument, as name(a,
        // b), or as the bare name when there are no arguments. A note is also reported.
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
  /// Turns a button-array expression into a flags expression. It strips the array-creation prefix,
  /// surrounding whitespace and one pair of braces, then turns each comma into "|". For example
  /// "new System.Windows.Forms.MessageBoxButtons[] {A, B}" becomes "A| B", keeping the space after
  /// the comma. On any exception, such as a null value, the input is returned as it was.
  /// </summary>
  private static string NormalizeButtons(string value) {
    try {
      string prefix = "new System.Windows.Forms.MessageBoxButtons[]";
      string result = value;
      if(result.StartsWith(prefix)) {
        result = result.Substring( prefix.Length);
      }
      result = result.Trim();
      if(result.StartsWith( "{")) {
        result = result.Substring( 1);
      }
      if(result.EndsWith( "}")) {
        result = result.Substring( 0, result.Length - 1);
      }
      result = result.Replace(",", "|");
      return result;
    } catch{
      return value;
    }
  }
  /// <summary>
  /// Lower-case names in alphabetical order. Each position is also a DialogKind value, so inserting
  /// a name shifts the kind of every later entry.
  /// </summary>
  private static string[] functionNames = new string[] {
    "createmessagedialog", "filedialogformclass", "forcecurrentdirectory", "inputbox", "inputquery", "isabortresult", "isnegativeresult", "ispositiveresult", "logindialog", "logindialogex", "messagedlg", "messagedlgpos", "messagedlgposhelp", "promptforfilename", "registerfilepreviewer", "remotelogindialog", "selectdirectory", "showmessage", "showmessagefmt", "showmessagepos", "stripallfromresult", "unregisterfilepreviewer"
  };
}
