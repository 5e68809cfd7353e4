/*
 * Holds one form control read from a form description, with its class name, bounds, font, hint,
 * property table and child controls, and emits the C# designer statements that recreate it.
 * SetProperty normalises each incoming property into fields or the Properties table: keys are
 * lower-cased, bounds go to fields, caption becomes text and font keys go to FontProps. Attach
 * binds the control to a symbol in its parent's scope, which supplies the qualified name and
 * reflected type that both generators need. ApplyFixups adjusts a few classes before generation.
 * GenerateInitCode writes per-control assignments and recurses into children, and GenerateAddCalls
 * writes the parent-to-child add statements, deferred EndInit calls and ResumeLayout.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Text;


	public class ControlInfo
	{
		public int Width;
		public int Height;
		public int Left;
		public int Top;

		public String Name;
		public string ClassName;
		public int Index = -1;
		/// <summary>
		/// Set by GenerateInitCode when the reflected type has no Size property.
		/// </summary>
		public bool NoSize	  = false;
		public bool Pending	 = false;
		public string	Hint = null;
		/// <summary>
		/// EndInit statement for ISupportInitialize types, filled by GenerateInitCode and appended
		/// by the parent's GenerateAddCalls after its add calls.
		/// </summary>
		public string	InitCode = null;
		public FontInfo FontProps ;

		public SymbolEntry	Component = null;
		public SymbolEntry	Container = null;
		/// <summary>
		/// Keys are the lower-case names SetProperty stores; values may be strings or
		/// ChildCollection and ValueList objects, which GenerateInitCode treats specially.
		/// </summary>
		public Hashtable Properties = null;
		/// <summary>
		/// Created on the first AddChild; null means no children, which suppresses SuspendLayout,
		/// the add calls and ResumeLayout.
		/// </summary>
		public System.Collections.ArrayList Children;
		public UnitConverter Context = null;

		public FormConverter Resolver = null;

		/// <summary>
		/// True for class names listed in msgMapToCodeStr or when set through Skipped; such a
		/// control emits no code from any generator.
		/// </summary>
		private bool isNotUsedCompType = false;

		/// <summary>
		/// Leaves Properties, Context and Resolver null, so SetProperty cannot be used until they
		/// are assigned.
		/// </summary>
		public ControlInfo()
		{
			Pending = false;
		}

		public ControlInfo(UnitConverter pfactory , FormConverter metaParam)
		{
			NoSize = false;
			Context = pfactory;
			Resolver = metaParam;
			Properties = new Hashtable();
		}

		public ControlInfo(string comClss , string name,UnitConverter pfactory , FormConverter metaParam)
		{
			NoSize = false;
			Context = pfactory;
			Resolver = metaParam;
			Properties = new Hashtable();

			Name = name;
			ClassName = comClss;

			// The name is stored with quotes, so the string handling in GenerateInitCode leaves it
			// unchanged.
			SetProperty("name","\"" + name + "\"");
			SetProperty("enabled" , "-1");
			if(comClss.Equals("TPanel") || comClss.EndsWith("TSpeedButton") || comClss.EndsWith("TButton")||comClss.EndsWith("Btn"))
			{
				SetProperty("color","clBtnFace");
			}
			isNotUsedCompType = IsNeedResolveComp(comClss);
		}

		/// <summary>
		/// Reuses the symbol already declared under Name among the parent's children, or creates
		/// one, types it from ClassName and registers it through the parent's binder. Name and
		/// ClassName must be set first, and event handlers can only be resolved once Container is
		/// set here.
		/// </summary>
		public void Attach(SymbolEntry parentSC)
		{
			Component  = SymbolTable.FindNode(parentSC.FirstChild, Name);
			if(Component == null)
			{
				Component  =new SymbolEntry(Name);
				Component.dataType = DataTypeMap.ResolveSymbolType(Context,ClassName);
				Component.ParentScope = parentSC;
				if(parentSC.binder != null)
				{
					parentSC.binder.AddField(Component);
				}
			}
			Container = parentSC;
		}

		public void AddChild(ControlInfo childSpliter)
		{
			if(Children == null)
			{
				Children = new System.Collections.ArrayList();
			}
			Children.Add(childSpliter);
		}

		/// <summary>
		/// Must run after Attach, because the scroll-bar branch replaces Component.dataType. The
		/// keys added here are capitalised while SetProperty stores lower-case ones, so they sit
		/// beside any same-named entry; a second call on a TMemo or TStatusBar throws because
		/// Hashtable.Add rejects an existing key.
		/// </summary>
		public void	ApplyFixups()
		{
			if(ClassName.Equals("TMemo"))
			{
				Properties.Add("Multiline" , "true");
			}
			else if(ClassName.Equals("TStatusBar"))
			{
				Properties.Add("ShowPanels" , "true");
			}
			else if(ClassName.Equals("TToolButton"))
			{
				if(Properties.ContainsKey("style"))
				{
					string styleName = Properties["style"].ToString();
					styleName = TranslateToolButtonStyle(styleName);
					if(styleName != null)
					{
						Properties["style"] = styleName;
					}
				}
			}
			else if(ClassName.Equals("TScrollBar"))
			{
				if(Properties.ContainsKey("kind"))
				{
					string kind = Properties["kind"].ToString();
					if(kind.Equals("sbVertical"))
					{
						ClassName = "D2CS.Vcl.StdCtrls.TVScrollBar";
					}
					else
					{
						ClassName = "D2CS.Vcl.StdCtrls.THScrollBar";
					}
				}
				else
				{
					ClassName = "D2CS.Vcl.StdCtrls.THScrollBar";
				}
				Component.dataType = new TypeRef(ClassName);
			}
		}

		/// <summary>
		/// Only acts when a resource writer exists: the text, with each \n widened to \r\n, is
		/// stored under "Name.opName" and the property receives a lookup expression instead of the
		/// text. Without a writer nothing is recorded.
		/// </summary>
		public virtual void SetResourceProperty(string opName , object opValue)
		{
			if(Resolver.ResxWriter != null)
			{
				string temp = opValue.ToString().Replace("\n", "\r\n");
				Resolver.ResxWriter.AddResource(Name+"." + opName,temp);
				SetProperty(opName ,"resources.GetObject(\"" + Name + "." + opName + "\"");
			}
		}
				
		/// <summary>
		/// Five rows matched case-insensitively by TranslateToolButtonStyle, whose loop bound
		/// equals this row count.
		/// </summary>
		private static string[,] toolButtonStyleMapping = 
			{
				{ "tbsButton" , "System.Windows.Forms.ToolBarButtonStyle.PushButton"},
				{ "tbsCheck",   "System.Windows.Forms.ToolBarButtonStyle.ToggleButton" },
				{ "tbsDropDown",   "System.Windows.Forms.ToolBarButtonStyle.DropDownButton" },
				{ "tbsSeparator",   "System.Windows.Forms.ToolBarButtonStyle.Separator" },
				{ "tbsDivider",   "System.Windows.Forms.ToolBarButtonStyle.Separator" } 
			}; 
		/// <summary>
		/// Ten rows mapping a button kind to its caption; TranslateModalResult lower-cases only the
		/// keys, so its callers pass a lower-case value.
		/// </summary>
		static private string[,] modelResultMapping =
			{
				{ "bkOK" , "OK" }
				,
				{ "bkCancel" , "Cancel" }
				,
				{ "bkYes" , "Yes" }
				,
				{ "bkNo" , "No" }
				,
				{ "bkHelp" , "Help" }
				,
				{ "bkClose" , "Close" }
				,
				{ "bkAbort" , "Abort" }
				,
				{ "bkRetry" , "Retry" }
				,
				{ "bkIgnore" , "Ignore" }
				,
				{ "bkAll" , "Yes to All" }
			};

		private string TranslateToolButtonStyle(string styleName)
		{
			styleName = styleName.ToLower();
			for(int i = 0 ; i < 5 ; i++)
			{
				if(toolButtonStyleMapping[i,0].ToLower().Equals(styleName))
				{
					return toolButtonStyleMapping[i,1];
				}
			}
			return null;
		}

		private string TranslateModalResult(string result)
		{
			for(int i = 0 ; i < 10 ; i++)
			{
				if(modelResultMapping[i,0].ToLower().Equals(result))
				{
					return modelResultMapping[i,1] ;
				}
			}
			return null;
		}

		virtual public void SetProperty(string opName, object opValue)
		{
			// Lower-casing the key makes later lookups such as ContainsKey("style") match however
			// the source spelled it.
			opName = opName.ToLower();
			// A conversion failure is swallowed and the value falls through to the general store
			// below, so a non-numeric "width" ends up in Properties instead of the Width field.
			try
			{
				if(opName.Equals("height"))
				{
					Height = Convert.ToInt32(opValue.ToString(),10);
					return;
				}
				if(opName.Equals("top"))
				{
					Top = Convert.ToInt32(opValue.ToString(),10);
					return;
				}
				if(opName.Equals("left"))
				{
					Left = Convert.ToInt32(opValue.ToString(),10);
					return;
				}
				if(opName.Equals("width"))
				{
					Width = Convert.ToInt32(opValue.ToString(),10);
					return;
				}
				// A kind found in the button-kind table only supplies a default text and is not
				// stored, so "bkOK" adds text "OK" unless text is already present. Other kinds,
				// such as scroll-bar kinds, fall through and are kept for ApplyFixups.
				if(opName.Equals("kind"))
				{
					string result = TranslateModalResult(opValue.ToString().ToLower());
					if(result != null)
					{
						if(!Properties.Contains("text"))
						{
							Properties.Add("text",result);
						}
						return;
					}
				}
			}
			catch
			{
			}
			if(opName.Equals("hint"))
			{
				Hint = opValue.ToString();
				return;
			}
			// Font sub-properties such as "font.name" go to FontProps, which is created on first
			// use.
			if(opName.StartsWith("font."))
			{
				if(FontProps == null)
				{
					FontProps = new FontInfo();
				}
				FontProps.EmitCall(opName,opValue);
				return;
			}
			else if(opName.Equals("caption"))
			{
				opName = "text";
			}
			// The value is passed by reference, so ResolveValue may replace it before it is
			// stored; an existing key is overwritten, so the last value read wins.
			Context.ResolveValue(ref opValue);
			if(Properties.ContainsKey(opName))
			{
				Properties[opName] = opValue;
			}
			else
			{
				Properties.Add(opName , opValue);
			}
		}
		
		/// <summary>
		/// Output order for one control is BeginInit, Size and Location, Font, SuspendLayout, one
		/// statement per recognised property, the children's init code, then the tooltip.
		/// </summary>
		virtual public String GenerateInitCode()
		{
			if(isNotUsedCompType)
			{
				return "";
			}

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			ReflectedType resolver = Component.dataType.resolved;
			string ln = "            ";
			System.Type supportInitType;
			try
			{
				// BeginInit is written here while the matching EndInit is held in InitCode for the
				// parent's GenerateAddCalls. A reflection failure is ignored and leaves no
				// Begin/End pair.
				supportInitType = resolver.WrappedType.GetInterface("System.ComponentModel.ISupportInitialize",false);	
				if(supportInitType != null)
				{
					sb.Append(ln);
					sb.Append("((System.ComponentModel.ISupportInitialize)(this.");sb.Append(Component.qualifiedName).Append(")).BeginInit()");sb.Append(";\r\n");
					InitCode = ln;
					InitCode+="((System.ComponentModel.ISupportInitialize)(this.";
					InitCode += Component.qualifiedName + ")).EndInit();\r\n";
				}
			}
			catch{}
			// Bounds are only written when the type has a Size property. For example, Width 75,
			// Height 25, Left 8 and Top 16 give new Size(75, 25) and new Point(8, 16).
			PropertyInfo sizeProp= resolver.FindProperty("Size");
			if(sizeProp!= null)
			{
				sb.Append(ln).Append("this." + Component.qualifiedName+".Size  = ");
				sb.Append("new System.Drawing.Size(").Append(Width).Append(", ").Append(Height).Append(")");sb.Append(";\r\n");
				sb.Append(ln).Append("this." + Component.qualifiedName+".Location  = ");
				sb.Append("new System.Drawing.Point(").Append(Left).Append(", ").Append(Top).Append(")");
				sb.Append(";\r\n");
			}
			else
			{
				NoSize = true;
			}

			if(FontProps != null)
			{
				sb.Append(ln).Append("this." + Component.qualifiedName + ".Font  = ");
				sb.Append(FontProps.ToFontCode());
				sb.Append(";\r\n");
			}

			// Paired with the ResumeLayout(false) that GenerateAddCalls writes for controls with
			// children.
			if(Children != null)
			{
				sb.Append(ln).Append("this." + Component.qualifiedName + ".SuspendLayout()");
				sb.Append(";\r\n");
			}
			if(Properties != null && Properties.Count > 0)
			{
				foreach(String key in Properties.Keys)
				{
					sizeProp = resolver.FindProperty(key);
					TypeRef propEntry ;
					// Writable properties get a plain assignment, with sizeProp reused for the
					// current key's property. Read-only collection properties, events and value
					// lists go to the later branches, and any other key is dropped.
					if( sizeProp != null && sizeProp.CanWrite)
					{
						propEntry = new TypeRef(sizeProp.PropertyType.FullName);
						TypeKind sct = propEntry.kind;

						if(sizeProp.PropertyType.IsEnum)
						{
							// An empty set "[]" writes nothing; a bracketed set is expanded by
							// Resolver, and a single name goes to FormatEnumLiteral.
							if(Properties[key].ToString().Trim().Equals("[]"))
							{
								continue;
							}
							sb.Append(ln).Append("this." + Component.qualifiedName+ "." + sizeProp.Name + " = ");
							if(Properties[key].ToString().StartsWith("[")
								&& Properties[key].ToString().EndsWith("]"))
							{
								sb.Append(Resolver.ParseCollectionValue(Properties[key].ToString(),sizeProp.PropertyType));
							}
							else
							{
								sb.Append(DesignerValueFormatter.FormatEnumLiteral(Properties[key].ToString(),sizeProp.PropertyType));
							}
							sb.Append(";\r\n");
						}
						else
						{
							string valStr = Properties[key].ToString();
							string lowerValue  = valStr.ToLower();
							sb.Append(ln).Append("this." + Component.qualifiedName+ "." + sizeProp.Name + " = ");
							// String-typed values are quoted unless already quoted, so a caption
							// My Form stored under text reaches FormatValueForKind as "My Form".
							if(sct == TypeKind.SCT_String && !lowerValue.StartsWith("\""))
							{
								valStr = "\"" + valStr + "\"";
							}
							sb.Append(DesignerValueFormatter.FormatValueForKind(valStr,sct));
							sb.Append(";\r\n");
						}
					}
				
					else if(sizeProp!= null && AppPaths.IsACollection(sizeProp.PropertyType.FullName))
					{
						// AddRange is preferred over Add, and the first member found names the
						// call.
						MemberInfo[] m = sizeProp.PropertyType.GetMember("AddRange");
						if(m == null || m.Length == 0)
						{
							m = sizeProp.PropertyType.GetMember("Add");
						}
						if(m != null && m.Length > 0)
						{
							// Only ChildCollection values produce code here: each child's init
							// statements come first, then one call taking an array of the child
							// names.
							if(Properties[key] is ChildCollection)
							{
								ChildCollection prop = (ChildCollection)Properties[key];
								sb.Append(prop.GenerateChildren());
								sb.Append(ln).Append("this." + Component.qualifiedName + "." + sizeProp.Name);
								sb.Append(".").Append(m[0].Name).Append("(");
								sb.Append("new " + prop.ChildType +"[] { \r\n");
								sb.Append(prop.ToCodeLines(ln+ln));
								sb.Append(ln+ln).Append("})").Append(";\r\n");
							}
						}
					}
					else
					{
						// Remaining keys that name an event become handler subscriptions; the
						// helper returns an empty string when no matching method symbol exists.
						EventInfo compEvent = resolver.FindEvent(key);
						if(compEvent != null)
						{
							sb.Append(generateEventHandlerCode(compEvent,Properties[key].ToString()));
						}
						else
						{
							Object obj = Properties[key];

							if(obj is ValueList)
							{
								String keyName = key;
								// A dotted key such as "items.strings" is looked up by its first
								// part, "items".
								int pos = key.IndexOf(".");
								if(pos != -1)
								{
									keyName = key.Substring(0,pos);
								}			
								sizeProp = resolver.FindProperty(keyName);
								// Array properties get a string[] initialiser whose items are
								// written as stored, each followed by a comma. Otherwise the items
								// go through the collection's AddRange or Add as an object array,
								// with commas only between items.
								if(sizeProp != null && sizeProp.PropertyType.IsArray)
								{
									sb.Append(ln).Append("this." + Component.qualifiedName + "." + sizeProp.Name + " = ");
									sb.Append(" new string[] { ");
									ValueList strArr = (ValueList)obj;
									foreach(string aStr in strArr.GetItems())
									{
										sb.Append("\r\n" + ln+"    ");
										sb.Append(aStr).Append(",");
									}
									sb.Append("\r\n" + ln+"    ").Append("}");
									sb.Append(";\r\n");
								}
								else if(sizeProp != null)
								{
									MemberInfo[] m = sizeProp.PropertyType.GetMember("AddRange");
									if(m == null || m.Length == 0)
									{
										m = sizeProp.PropertyType.GetMember("Add");
									}
									if(m != null && m.Length > 0)
									{
										sb.Append(ln).Append("this." + Component.qualifiedName);
										sb.Append("." + sizeProp.Name +".").Append(m[0].Name).Append("(new object[] { ");
										ValueList strArr = (ValueList)obj;
										ArrayList data = strArr.GetItems();
										for(int i = 0 ; i < data.Count ; i++)
										{
											string aStr = data[i].ToString();
											sb.Append("\r\n" + ln+"    ");
											sb.Append(aStr);
											if(i != data.Count - 1)
											{
												sb.Append(",");
											}
										}
										sb.Append("\r\n" + ln+"    ").Append("})");
										sb.Append(";\r\n");
									}
								}
							}
						}
					}
				}

				// Children are emitted only inside this block, so they produce code only when this
				// control has at least one property; the constructor taking a class name always
				// adds name and enabled.
				if(Children != null)
				{
					foreach(ControlInfo eachChild in Children)
					{
						sb.Append(eachChild.GenerateInitCode());
					}
				}
			}
			// Hint was stored without ResolveValue and is written verbatim as the second
			// SetToolTip argument of a toolTip1 field.
			if(Hint != null)
			{
				sb.Append(ln).Append("this.toolTip1.SetToolTip(this." + Component.qualifiedName + ", ");
						sb.Append(Hint).Append(")").Append(";\r\n");			
			}
			return sb.ToString();
		}

		/// <summary>
		/// Works depth first: children that have children of their own emit their add calls before
		/// this control's. Children without children are still added here, but their own
		/// GenerateAddCalls is not called.
		/// </summary>
		public virtual String GenerateAddCalls()
		{
			if(isNotUsedCompType)
			{
				return "";
			}
			System.Text.StringBuilder allRes = new System.Text.StringBuilder();
			string ln = "            ";
			if(Children != null)
			{
				foreach(ControlInfo child in Children)
				{
					if(child.Children != null && child.Children.Count > 0)
					{
						allRes.Append(child.GenerateAddCalls());
					}
				}
				StringBuilder tempEndRes = new StringBuilder();
				{
					string  ptn = "";
					// The modern target gets one Add call per child, and the other target gets a
					// single AddRange with an array literal. Tool bars take their children through
					// Buttons, other controls through Controls.
					if(ConfigLoader.TargetsModernRuntime)
					{
						if(Component.dataType.resolved != null && Component.dataType.resolved.GetFullTypeName().Equals("System.Windows.Forms.ToolBar"))
							ptn = "this."+Component.qualifiedName + ".Buttons.Add(";
						else
							ptn = "this."+Component.qualifiedName + ".Controls.Add(";
						foreach(ControlInfo child in Children)
						{
							allRes.Append(ln);
							allRes.Append(ptn);
							allRes.Append(child.Component.qualifiedName).Append(")").Append(";\r\n");
							if(child.InitCode != null)
							{
								tempEndRes.Append(child.InitCode);
							}
						}
					}
					else
					{
						allRes.Append(ln);
						if(Component.dataType.resolved != null && Component.dataType.resolved.GetFullTypeName().Equals("System.Windows.Forms.ToolBar"))
							allRes.Append("this."+Component.qualifiedName + ".Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {").Append("\r\n");
						else
							allRes.Append("this."+Component.qualifiedName + ".Controls.AddRange(new System.Windows.Forms.Control[] {").Append("\r\n");

						foreach(ControlInfo child in Children)
						{
							allRes.Append(ln);
							allRes.Append(ln);
							allRes.Append(child.Component.qualifiedName).Append(",").Append("\r\n");
							if(child.InitCode != null)
							{
								tempEndRes.Append(child.InitCode);
							}
						}
						allRes.Append(ln);
						allRes.Append(ln);
						allRes.Append("})").Append(";\r\n");
					}
					// The children's EndInit lines follow all of this control's add calls.
					allRes.Append(tempEndRes);
				}
			}
			if(Children != null)
			{
				allRes.Append(ln).Append("this."+Component.qualifiedName + ".ResumeLayout(false)").Append(";\r\n");
			}
			return allRes.ToString();
		}

		private string generateEventHandlerCode(EventInfo eventInfo , string handlerName)
		{
			if(isNotUsedCompType)
			{
				return "";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string ln = "            ";
			// Handlers are looked up among the container's symbols, so Attach must have run. Only
			// generic or function symbols are wired, and their clrType is set to the event's
			// delegate type, e.g. this.x.Click += new System.EventHandler(this.Button1Click).
			SymbolEntry handlerSC = SymbolTable.FindNode(this.Container.FirstChild , handlerName);
			if(handlerSC== null)
			{
				return "";
			}
			if(handlerSC.kind == SymbolTable.KindGeneric || handlerSC.kind == SymbolTable.KindFunction)
			{
				handlerSC.clrType = eventInfo.EventHandlerType; 
				sb.Append(ln);
				sb.Append("this."+ Component.qualifiedName + "." + eventInfo.Name).Append(" += ");
				sb.Append("new " + eventInfo.EventHandlerType.FullName);
				sb.Append("(").Append("this.").Append(handlerSC.qualifiedName).Append(")").Append(";\r\n");
			}
			return sb.ToString();
		}

		public bool Skipped
		{
			get
			{
				return isNotUsedCompType;
			}
			set
			{
				isNotUsedCompType = value;
			}
		}

		private static bool IsNeedResolveComp(String className)
		{
			foreach(string aMsg in msgMapToCodeStr)
			{
				if(aMsg.Equals(className))
				{
					return true;
				}
			}
			return false;
		}

		private static readonly String[] msgMapToCodeStr = {
															   "TXPManifest"
														   };
	}
