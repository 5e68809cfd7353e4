/*
 * Translates calls by looking them up in a reflected unit description. TryInvoke handles a name
 * only when the unit knows it, has an entry for it and that entry is not marked enabled. It then
 * pops the pushed operands and emits the entry's name with the arguments. When it declines,
 * TranslateFunction emits the alias-resolved name instead.
 */
using System;
using D2CS.Vcl.Controls;
using D2CS.Vcl.StdConvs;
using D2CS.Vcl.Graphics;
using D2CS.Vcl.Forms;
using D2CS.Vcl.Windows;
using D2CS;

public class FunctionTableHandler : IFunctionTranslator {
  public FunctionTableHandler(ReflectedType unit) {
    this.unit = unit;
  }
  public bool TryInvoke(string name, UnitConverter converter, bool hasArguments) {
    string code = "";
    EntryInfo entry = null;
    int argCount = 0;
    TokenNode arg = null;
    if(this.IsSupportedFunction( name)) {
      entry = unit.GetMemberAttribute( name);
      if(entry != null) {
        // An enabled entry makes TryInvoke decline before anything is popped, leaving the operands
        // for the caller.
        if(entry.IsEnabled) {
          return false;
        }
        code +=  entry.Name;
        if(hasArguments) {
          argCount = converter.Converter.PopOperandCount();
          arg = converter.Converter.RemoveNodeAt( argCount);
          // With no annotation the call reads name(a, b). If arguments were requested but the
          // chain is empty, only the bare name is emitted.
          if(entry.Annotation == null) {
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
          }
          else {
            System.Collections.ArrayList texts = new System.Collections.ArrayList();
            while(arg != null) {
              texts.Add( arg.GetText());
              arg = arg.GetNext();
            }
            string[] parts = new string[texts.Count];
            texts.CopyTo( parts);
            code += "(";
            try {
              // The annotation is a format string whose placeholders take the argument texts. The
              // cast makes each text its own format argument, so "{1}, {0}" with a and b gives
              // "Name(b, a)". A placeholder beyond the argument count throws, and the fallback
              // joins the texts with commas and no spaces.
              code += string.Format(entry.Annotation, (object[])parts);
            } catch(System.Exception) {
              code += string.Join( ",", parts);
            }
            code += ")";
          }
          converter.Converter.AppendName(code);
          return true;
        }
        // With no arguments, the entry's name is emitted with empty parentheses.
        code += "()";
        converter.Converter.AppendName(code);
        return true;
      }
    }
    return false;
  }
  public bool IsSupportedFunction(string name) {
    return unit.IsKnownMember( name);
  }
  public void TranslateFunction(string name, UnitConverter converter, bool hasArguments) {
    if(this.TryInvoke( name, converter, hasArguments)) {
      return;
    }
    string code = name;
    bool found = false;
    found = this.IsSupportedFunction( name);
    if(found) {
      bool isAlias = false;
      // A known name that TryInvoke declined is replaced by the unit's resolution of it before the
      // call text is built.
      name = unit.ResolveAlias( name, ref isAlias);
    }
    code = name;
    int argCount = 0;
    TokenNode arg = null;
    if(hasArguments) {
      argCount = converter.Converter.PopOperandCount();
      arg = converter.Converter.RemoveNodeAt( argCount);
    }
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
    // Only unknown names are reported; a known name declined by TryInvoke is emitted without a
    // note.
    if(!found) {
      converter.ReportNote( "Unsupported function or procedure: '" + name + "'");
    }
    converter.Converter.AppendName(code);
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
  private ReflectedType unit;
}
