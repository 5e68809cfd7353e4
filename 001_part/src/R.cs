/*
 * Builds Windows Forms menu nodes from designer properties and emits C# initialization code for
 * the whole menu tree. DesignerNode stores each property under a lowercased key after the
 * converter resolves its value. GenerateInitCode then reflects over the component's resolved type
 * to write property assignments or event hookups, recursing into child nodes. GenerateAddCalls
 * emits MenuItems.Add or AddRange calls, with nested submenus handled first. ValueList collects
 * parameter strings, can merge quoted fragments, and renders them as a brace list.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

public class DesignerNode : ControlInfo {
  public DesignerNode(String n, String s, UnitConverter r, FormConverter f) {
    Context=r;
    Properties = new Hashtable();
    Name = s;

    ClassName = n;
    // The name is wrapped in quotes so the generated code receives a string literal, and it goes
    // through SetProperty so ResolveValue applies to it too.
    this.SetProperty("name", "\"" +s +"\"");
    this.SetProperty("ShowShortcut", true);
    this.Resolver = f;
  }

  public void AddChildNode(DesignerNode n) 
  {
    if (this.Children == null)
      this.Children = new ArrayList();
    this.Children.Add(n);
  }
  public override void SetProperty(String var, Object val) 
  {
    // Keys are lowercased, so "Caption" and "caption" land on the same entry, and a later value
    // overwrites an earlier one.
    var = var.ToLower();
    // A hint is kept for the tooltip call at the end of GenerateInitCode, and it is still stored
    // as an ordinary property.
    if (var.Equals("hint")) {
	  Hint = val.ToString();
    }
    else if (var.Equals("caption")) {
	  // Renaming the key to text lets the caption reach the Text property when the component type
	  // is reflected.
	  var = "text";
    }
    Context.ResolveValue(ref val);
    if (Properties.ContainsKey(var))
      Properties[var] = val;
    else
      Properties.Add(var, val);
  }
  public override String GenerateInitCode() 
  {
    StringBuilder sb = new StringBuilder();
    ReflectedType t = Component.dataType.resolved;
    PropertyInfo p = null;
    String nl = "            ";
    if (this.FontProps != null) 
      {
        sb.Append(nl).Append("this."+Component.qualifiedName+".Font"+"  = ");
        sb.Append(FontProps.ToFontCode()).Append(";\r\n");
      }

      if (this.Properties != null && Properties.Count > 0)
      {
        foreach(String s in Properties.Keys)
          {
            p = t.FindProperty(s);
            // A property that is found but is read-only is skipped; the event lookup is only tried
            // when no property matches the key.
            if (p != null && p.CanWrite)
              {
                    sb.Append(nl).Append("this.").Append(Component.qualifiedName).Append(".").Append(p.Name).Append(" = ");
                    TypeRef typeRef = new TypeRef(p.PropertyType.FullName);
                    TypeKind kind = typeRef.kind;
                    
                    if (p.PropertyType.FullName.Equals("System.Drawing.Color")) 
                      {
                        // Emitting a Color value needs a System.Drawing reference, so it is
                        // registered before the mapped color name is written.
                        Context.AddAssemblyReference("System.Drawing", Assembly.GetAssembly(typeRef.resolved.WrappedType));
                        sb.Append(ColorNameMapper.MapColorName(Properties[s].ToString()));
                      }
                    else if (p.PropertyType.IsEnum) 
                      {
                        if (p.PropertyType.FullName.Equals("System.Windows.Forms.Shortcut")) 
                          {
                            sb.Append(DesignerValueFormatter.ToShortcutName(Properties[s].ToString()));
                          }
                        else {
                          sb.Append(DesignerValueFormatter.FormatEnumLiteral(Properties[s].ToString(),p.PropertyType));
                        }
                      }
                    else 
                      {
                        sb.Append(DesignerValueFormatter.FormatValueForKind(Properties[s].ToString(), kind));
                      }
                    sb.Append(";\r\n");
              }
            else if (p ==null) // No prop write Event code.
              {
                EventInfo ei = t.FindEvent(s);
                if (ei != null)
                {
                sb.Append(this.GenerateEventHookup(ei, Properties[s].ToString()));
                }
              }
          }
        // Child init code is appended only inside this block, so a node with no properties emits
        // none for its children.
        if (this.Children != null)
          {
            foreach (DesignerNode r in Children) 
              {
                sb.Append(r.GenerateInitCode());
              }
          }
      }
      if (Hint != null) 
        {
        // The generated call assumes the form has a field named toolTip1.
        sb.Append(nl).Append("this.toolTip1.SetToolTip(this.").Append(Component.qualifiedName).Append(", ");
          sb.Append(Hint).Append(");").Append("\r\n");
        }
      return sb.ToString();
  }
  public override String GenerateAddCalls() 
  {
    StringBuilder sb = new StringBuilder();
    String nl = "            ";
    if (this.Children != null) 
      {
        foreach(DesignerNode r in Children)
          {
            // Submenus are emitted first, so their items are added before the submenu itself is
            // added to this node.
            if (r.Children != null && r.Children.Count > 0)
              sb.Append(r.GenerateAddCalls());
          }
        String s;
        // On the modern runtime each child gets its own Add call and the method returns early;
        // otherwise a single AddRange with an array literal is written.
        if (ConfigLoader.TargetsModernRuntime)
          {
            s =  nl + "this."+Component.qualifiedName+".MenuItems.Add(";
            foreach (DesignerNode r in this.Children) 
              {
                sb.Append(s);
                sb.Append(r.Component.qualifiedName).Append(")").Append(";\r\n");
              }
            return sb.ToString();
          }
        
      sb.Append(nl);
      sb.Append("this."+Component.qualifiedName+".MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {").Append("\r\n");
        foreach (DesignerNode r in this.Children) 
          {
            sb.Append(nl); sb.Append(nl);
            sb.Append(r.Component.qualifiedName).Append(", ").Append("\r\n");
          }
        sb.Append(nl);sb.Append(nl);
        sb.Append("})").Append(";\r\n");
      }
      return sb.ToString();
  }
  private String GenerateEventHookup(EventInfo e, String n) 
  {
    StringBuilder sb = new StringBuilder();
    String nl = "            ";
    // The handler name is looked up in the symbol table starting at the container's first child;
    // if nothing is found, an empty string is returned and no hookup is written.
    SymbolEntry mde =SymbolTable.FindNode(this.Container.FirstChild, n);
    if (mde == null) //Something went wrong
      return "";
    
    if (mde.kind == SymbolTable.KindGeneric || mde.kind == SymbolTable.KindFunction)
      {
        // The entry is given the event's delegate type, so the handler's type is known from the
        // event it is wired to.
        mde.clrType= e.EventHandlerType;
        sb.Append(nl);
        sb.Append("this."+Component.qualifiedName+"."+e.Name).Append(" += ");
        sb.Append("new "+e.EventHandlerType.FullName);
        sb.Append("(").Append("this.").Append(mde.qualifiedName).Append(")").Append(";\r\n");
      }  
    return sb.ToString();
  }
}
public class ValueList {

  ArrayList _parameterList;
	
  public ValueList() 
  {
    _parameterList = new ArrayList();
  }
  public void Add(String s) {
    _parameterList.Add(s);
  }
  /// <summary>
  /// Merges s into the last item, which must exist. For example, last item "ab" in quotes plus "cd"
  /// in quotes becomes "abcd" in quotes. A leading quote is taken to mean a closing quote as well,
  /// so one character is cut from each end.
  /// </summary>
  public void ConcatenateLast(String s) {
    String str = (String)_parameterList[_parameterList.Count - 1];
    _parameterList.RemoveAt(_parameterList.Count - 1);
    if (str.StartsWith("\"")) 
    {
      str = str.Substring(1, str.Length - 2);
    }
    if (s.StartsWith("\"")) 
    {
      s = s.Substring(1, s.Length - 2);
    }
      
    _parameterList.Add("\"" + str + s + "\"");
  }
  public ArrayList GetItems() {
    return _parameterList;
  }
  public override String ToString() {
    // An empty list yields null rather than "{}".
    String str = null;
    if (_parameterList!=null && _parameterList.Count > 0) {
      str = "{";
      // Items "1" and "2" render as "{1, 2}".
      for (int i=0; i<_parameterList.Count; i++) {
        str = str + _parameterList[i];
        if (i!=_parameterList.Count-1) {
          str+= ", ";
        }
      }
      str+="}";
    }
    return str;
  }
}
