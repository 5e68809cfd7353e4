/*
 * Reads a form description file into a tree of component objects and generates C# Windows Forms
 * designer code from it. The constructor reads the file, first passing it through DfmConverter
 * when getDfmFormat reports format 1, and then ProcessText walks its tokens. Each object block
 * becomes a ControlInfo or DesignerNode, and each property line is routed to whichever of
 * CurrentControl, ParentForm or CurrentObject is active. The static Parent stack mirrors the block
 * nesting, and Done restores the active target from its top after each closing token. The Generate
 * methods then emit the fields, constructor, Dispose, InitializeComponent and Main from the
 * collected state.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Resources;
using System.Reflection;


public class FormConverter
{
	// Dfm filepath
	public String SourcePath;
	public String OutputPath;
	public String ClassName;
	public String FormCaption;

	/// <summary>
	/// Geometry is filled by SetPropertyValue: height and clientheight both go to ClientHeight, and
	/// width and clientwidth both go to ClientWidth, so whichever of each pair comes later wins.
	/// </summary>
	public int ClientHeight;
	public int Left;
	public int Top;
	public int ClientWidth;
	public FontInfo FormFont;

	/// <summary>
	/// Form-level properties other than geometry, font and hint, keyed by lowercase name;
	/// BuildInitializeBody turns each entry into a property assignment or an event hookup.
	/// </summary>
	public Hashtable Properties;
	public ArrayList Controls;
	/// <summary>
	/// The unit converter that owns this form; it supplies the symbol tables, logging, the output
	/// directory and the shared resource writer.
	/// </summary>
	private UnitConverter FormFile;
	public ArrayList MenuNodes;
	/// <summary>
	/// Every component created while parsing, nested ones and tab pages included; field
	/// declarations, object creation and RemoveComponents all iterate this list.
	/// </summary>
	public ArrayList Nodes;
	private SymbolEntry formSymbol;

	/// <summary>
	/// Static, so this nesting stack is shared by all instances. Each form, component or collection
	/// block pushes an entry, and each "end" or "&gt;" pops one.
	/// </summary>
	private static Stack Parent = new Stack();

	//-----------------------
	// Main form
	//-----------------------
	public SymbolEntry RootComponent = null;
	
	private String Hint = null;
	public int LineNumber = 0;
	public bool IsModified = false;
	public bool HasErrors = false;
	public ResXResourceWriter ResxWriter = null;
	public bool ResxWritten = false;
	public int SourceLineCount = 0;
	public bool IsConverted = false;
	private bool TempFile = false;
	private bool AutoScroll = false;
	private int unnamed_count = 0; // To keep track of unnamed controls
	/// <summary>
	/// Tab index for the next generated tab page; it is reset to 0 at the start of each
	/// tabs.strings list.
	/// </summary>
	private int DeltaCount = 0;
	private int unnamedTabPageCount = 0; // To keep track of tab pages
	/// <summary>
	/// Exactly one of these three routing targets is set after each state change in this class;
	/// AddProperty, SetProperty and AddComponent send their data to that one.
	/// </summary>
	public ControlInfo CurrentControl = null;
	public FormConverter ParentForm = null;
	public IEmitter CurrentObject = null;
	//---------------------------------------------------
	
	private static string[] FormProperties = new string[] 
	{   "activecontrol","activeform","appearance", "autoredraw", "backcolor","borderstyle", "caption", 
		"clipcontrols","controlbox","controls","count","currentx","currenty","drawmode", 
		"drawstyle","drawwidth","enabled", "fillcolor","fillstyle","font","fontbold", "fontitalic", 
		"fontname","fontsize","fontstrikethru","fonttransparent","fontunderline", 
		"forecolor","hdc","height","helpcontextid","hwnd","icon","image", "keypreview", "left", 
		"linkmode","linktopic","maxbutton","mdichild","minbutton","mouseicon", 
		"mousepointer","name", "negotiatemenus", "newenum", "picture","picturedisabled", 
		"picturedn","pictureup","scaleheight","scaleleft", "scalemode", "scaletop", "scalewidth", 
		"showintaskbar","tag","top","visible", "whatsthisbutton", "whatsthishelp", 
		"width", "windowstate"
	};

	private static string[] ComponentProperties = new string[]
	{	"accesskeys","activecontrol", "ambient","appearance","autoredraw","backcolor", 
		"backstyle","borderstyle","cangetfocus","clipcontrols","controlcontainer", 
		"controls","count", "currentx", "currenty","drawmode","drawstyle", 
		"drawwidth","enabled","eventsfrozen", "extender","fillcolor","fillstyle","font", 
		"fontbold", "fontitalic","fontname","fontsize","fontstrikethru","fonttransparent", 
		"fontunderline","forecolor","hdc","height","image","invisibleatruntime", "keypreview", 
		"maskcolor", "maskpicture","mouseicon","mousepointer","name","oledropmode", "palette", 
		"palettemode", "parent","picture","propertypages","rightoleft","scaleheight", 
		"scaleleft", "scalemode", "scaletop","scalewidth","tag", "width"		
	};

	private static string[] Methods = new string[]
	{
		"arrange", "asyncread","canpropertychange","circle","cls","hide","item", 
		"line", "move","paintpicture","point","popupmenu","print", "printform", 
		"pset", "refresh", "scale","scalex", "scaley","setfocus","show","size", 
		"textheight","textwidth","whatsthismode","zorder"
	};

	public FormConverter(UnitConverter csObj, String dfmFile)
	{
		csObj.ReportStatus("Converting " + System.IO.Path.GetFileName(dfmFile));
		// Adds the assembly that holds System.ComponentModel.Container, the type of the components
		// field that GenerateFieldDeclarations emits.
		TypeRef ABC = new TypeRef("System.ComponentModel.Container");
		csObj.AddAssembly(ABC.resolved.WrappedType.Assembly);

		FormFile = csObj;
		Properties = new Hashtable();
		this.SourcePath = dfmFile;
		Controls = new ArrayList();
		MenuNodes = new ArrayList();
		Nodes = new ArrayList();
		formSymbol = null;
		AutoScroll = false;
		unnamed_count = 0;
		TempFile = false;

		// A format 1 file is converted first, and reading switches to the converter's output,
		// which TempFile marks for deletion. If the conversion fails, the error is reported and
		// the original path is read.
		if (getDfmFormat(SourcePath) == 1)
		{
			try
			{
				DfmConverter File = new DfmConverter(dfmFile);
				File.Convert();
				this.SourcePath = File.outputPath;
				TempFile = true;
			}
			catch(System.Exception ex)
			{
				csObj.Log(ex.ToString());
				csObj.ReportError("Unable to convert " + dfmFile + " : " + ex.Message);
			}
		}

		// ReadText is outside the try, so a failure to open or read the file leaves the
		// constructor. A ProcessText failure is logged and reported, and the state built up to
		// that point is kept.
		StringBuilder Text = new StringBuilder();
		this.ReadText(Text);
		try
		{				
			this.ProcessText(Text.ToString());
		}
		catch(System.Exception ex)
		{
			csObj.Log(ex.ToString());
			csObj.ReportError(ex.Message);
		}
	}

	/// <summary>
	/// Reads the first four bytes as a little-endian Int32. Returns 1 when the low byte or the
	/// whole value matches the first test, 0 when the low 16 bits equal any value in the second
	/// list, and -1 otherwise. A file shorter than four bytes makes ReadInt32 throw.
	/// </summary>
	private int getDfmFormat(String AFilePath)
	{
		int Ch;
		System.IO.FileInfo File1 = new System.IO.FileInfo(AFilePath);

		System.IO.BinaryReader F = new System.IO.BinaryReader(File1.OpenRead(), System.Text.Encoding.Default);	
		Ch = F.ReadInt32();
		F.Close();
		if (((System.Byte) Ch) == 255 || (Ch == 809914452))
		{
			return 1;
  
		}
		if (((System.UInt16)Ch) == 111 || (((System.UInt16) Ch) == 79) || (((System.UInt16) Ch) == 105) || 
			(((System.UInt16) Ch) == 73) || (((System.UInt16) Ch) == 32) || (((System.UInt16) Ch) == 13) || 
			(((System.UInt16) Ch) == 11) || (((System.UInt16) Ch) == 9) )
		{
			return 0;
		}
		return -1;
	}

	/// <summary>
	/// Appends every line followed by '\n', so CRLF endings become LF. SourceLineCount is also
	/// incremented on the final null read, so a three-line file gives 4. The caller uses the
	/// builder, not the returned string.
	/// </summary>
	private String ReadText(StringBuilder Text)
	{
		System.IO.FileInfo File1 = new System.IO.FileInfo(SourcePath);			
		System.IO.StreamReader sr = new System.IO.StreamReader(File1.OpenRead(), System.Text.Encoding.Default);

		String Line = null;

		SourceLineCount = 0;

		while (true)
		{
			Line = sr.ReadLine();
			SourceLineCount++;
			if(Line == null)
			{
				break;
			}
			Text.Append(Line).Append('\n');
		}
		sr.Close();
		// The converted copy is deleted only when it is both a temporary file and located under
		// AppPaths.TempDirectory.
		if (TempFile && SourcePath.StartsWith(AppPaths.TempDirectory))
		{
			File1.Delete();
		}
		
		return Text.ToString();
	}


	/// <summary>
	/// Single pass over the tokens. Keywords open blocks, "end" and "&gt;" close them, "item" opens
	/// an unnamed entry, and "name = value" lines become properties. Any other line is skipped to
	/// its end.
	/// </summary>
	private void ProcessText(String DfmText)
	{	
		if (DfmText == null || DfmText.Length == 0)
		{
			return;
		}
		
		TextScanner Tokens = new TextScanner(DfmText);
		

		String objectName = null;
		String Token = null;
		String DefaultValue = null;
		String className = null;
		
		Token = Tokens.ReadName();

		while (Token != null)
		{
			Token = Token.ToLower();
			if (Token.Equals("\n"))
			{
				Token = Tokens.ReadToken();
				continue;
			}
			//---------------------------------------------------
			// Object/inline/inherited
			//---------------------------------------------------
			else if(Token.Equals("object") || Token.Equals("inline") || Token.Equals("inherited"))
			{
				// After the lowercased keyword, the next token keeps its case. In "object Form1:
				// TForm1", Token becomes "Form1", the ":" is consumed and className becomes
				// "TForm1". Without a colon, that token is the class and the name is generated as
				// Unnamed_0, Unnamed_1 and so on.
				Token = Tokens.ReadToken();
				objectName = Tokens.PeekText();
				if (objectName.Equals(":"))
				{
					objectName = Tokens.ReadToken();
					className = Tokens.ReadToken();
				}
				else
				{
					className = Token;
					Token = "Unnamed_" + unnamed_count;
					unnamed_count++;
				}
				
				//---------------------------------------------------
				// Main form.
				//---------------------------------------------------
				if (RootComponent == null)
				{
					// The first block is the form itself: its symbol is looked up in the enclosing
					// scopes, or declared with a type resolved from the class name. Its class
					// generator then gets this converter as PartialInfo.
					this.ParentForm = this;
					RootComponent = FormFile.TypeContext.FindInEnclosingScopes(Token);

					if (RootComponent == null)
					{
						RootComponent = FormFile.TypeContext.Declare(Token);
						RootComponent.dataType = DataTypeMap.ResolveSymbolType(FormFile, className);
					}
					
					formSymbol = RootComponent.dataType.owner;
					formSymbol.binder.PartialInfo = this;
					// AutoScroll doubles as the switch for emitting the full Windows Forms
					// scaffolding: layout calls, the components and toolTip1 fields, Dispose, the
					// resource preamble and the Controls.Add calls.
					if (formSymbol.binder.IsWinFormDerived)
					{
						AutoScroll = true;
					}
					// The name is wrapped in quotes so it is stored as a string literal.
					this.SetPropertyValue("name", "\"" + Token + "\"");
					if (AutoScroll)
					{
						this.SetPropertyValue("AutoScroll", "True");
					}
					
					CurrentControl = null;
					// The form is the bottom entry of the stack; when a later pop empties the
					// stack, the form block is finished and parsing returns.
					Parent.Push(this.ParentForm);
					CurrentObject = null;
					Tokens.ReadToEndOfLine();
					Token = Tokens.ReadName();
					continue;
				}

				ControlInfo aObject = null;					
				// Menu classes become DesignerNode so that AddNode files them under MenuNodes
				// instead of Controls.
				if (className.Equals("TMainMenu") || className.Equals("TPopupMenu") || className.Equals("TMenuItem"))
				{
					aObject = new DesignerNode(className,Token, FormFile, this);						
				}
				else
				{
					aObject = new ControlInfo(className, Token, FormFile, this);						
				}
				// AddComponent attaches the object to the current container and then makes it the
				// new current control, so it must run before the object's own property lines are
				// read.
				aObject.Attach(formSymbol);
				this.AddComponent(aObject);
				Nodes.Add(aObject);
				Tokens.ReadToEndOfLine();
				Token = Tokens.ReadName();
				continue;
			}
			//---------------------------------------------------
			// End/">"
			//---------------------------------------------------
			else if (Token.Equals("end"))
			{
				// Both closers pop one level and let Done pick the new target from the stack top;
				// an empty stack means the form block is complete.
				Parent.Pop();
				this.Done();
				if (Parent.Count == 0)
				{
					return;
				}
				Token = Tokens.ReadName();
				continue;
			}
			else if (Token.Equals(">"))
			{
				Parent.Pop();
				this.Done();
				if (Parent.Count == 0)
				{
					return;
				}
				Token = Tokens.ReadName();
				continue;
			}
			else if(Token.ToLower().Equals("item"))
			{
				// An "item" not followed by "=" opens an unnamed collection entry; "item = ..."
				// falls through and is treated as an ordinary property.
				String S = Tokens.PeekText();
				if(!(S.Equals("=")))
				{
					ControlInfo Obj = new ControlInfo(FormFile, this);						
					this.AddComponent(Obj);
					Nodes.Add(Obj);
					Obj.Attach(formSymbol);
					Tokens.ReadToEndOfLine();
					Token = Tokens.ReadName();
					continue;
				}
			}

			// Only lines whose second token is "=" carry a value. The value's first operand
			// decides the form: "(" starts a list, "<" a collection, a quote a string, "{" binary
			// data, and anything else is a plain value.
			String Name = Tokens.ReadToken();
			if (Name.Equals("="))
			{
				DefaultValue = Tokens.ReadStringOperand();							
				if (DefaultValue.Trim().Equals("("))
				{
					ValueList HS = new ValueList();
					String Value = Tokens.ReadName();
					bool bStrings = false;
					bool isPlus = false;

					// For tabs.strings, each quoted entry creates a tab page on the current
					// control, and the list itself is not stored as a property.
					if (Token.ToLower().Equals("tabs.strings"))
					{
						bStrings = true;
						DeltaCount = 0;
					}

					while (Value != null && !Value.Trim().Equals(")"))
					{
						if (Value.Trim().Length > 0)
						{
							if(Value.StartsWith("\""))
							{
								if(bStrings)
								{
									this.AddTabPage(Value);
								}
							}
							
							/*Adding strings separated by '+'*/
							if (Value.Equals("+"))
							{
								// A "+" joins the next entry to the previous one, so the items
								// "ab", +, "cd" leave a single entry made by ConcatenateLast
								// instead of two.
								isPlus = true;
							}
							else if (isPlus)
							{
								HS.ConcatenateLast(Value);
								isPlus = false;
							}
							else
							{
								HS.Add(Value);
							}
						}
						Value = Tokens.ReadName();
					}
					if (!bStrings)
					{
						this.AddProperty(Token, HS);
					}
				}
				else if (DefaultValue.Trim().Equals("<"))
				{
					// The collection becomes the property value and is also pushed as the current
					// emitter, so its items are added to it until the matching ">".
					ChildCollection HE = new ChildCollection(Token, this.CurrentControl);
					this.AddProperty(Token, HE);
					this.AddCOMP(HE);
				}
				else if (DefaultValue.StartsWith("\""))
				{
					this.AddProperty(Token, DefaultValue);
				}
				else if (DefaultValue.Trim().Equals("{"))
				{
					// Binary data needs the resource writer, so the writer is created before the
					// braced text is read and handed to SetProperty.
					if (ResxWriter == null)
					{
						this.EnsureResxWriter();
					}
					DefaultValue = Tokens.ReadUntilBrace();
					this.SetProperty(Token, DefaultValue);
				}
				else
				{
					this.AddProperty(Token, DefaultValue);
				}
				Tokens.ReadToEndOfLine();
				Token = Tokens.ReadName();
			}
			else
			{
				Tokens.ReadToEndOfLine();
				Token = Tokens.ReadName();
			}
		}
	}


	/// <summary>
	/// Creates a TabPage named _tabpage followed by a form-wide counter, adds it as a child of the
	/// current control, and gives it fixed geometry. Its tab index comes from DeltaCount, so each
	/// list numbers its pages from 0.
	/// </summary>
	private void AddTabPage(String Value)
	{
		String TabName = Value;
		if(TabName.StartsWith("\""))
		{
			TabName = TabName.Substring(1, TabName.Length - 2);
		}
		String TabPage = "_tabpage" + unnamedTabPageCount;

		ControlInfo TabPageObj = new ControlInfo("System.Windows.Forms.TabPage",TabPage, FormFile, this);
		TabPageObj.Attach(formSymbol);
		Nodes.Add(TabPageObj);
		if (CurrentControl != null)
			CurrentControl.AddChild(TabPageObj);

		TabPageObj.SetProperty("text", Value);
		TabPageObj.SetProperty("height", "7");
		TabPageObj.SetProperty("width", "321");
		TabPageObj.SetProperty("left", "4");
		TabPageObj.SetProperty("top", "22");
		TabPageObj.SetProperty("tabindex", DeltaCount.ToString());
		DeltaCount++;
		unnamedTabPageCount++;
	}

	/// <summary>
	/// Menu entries go to MenuNodes and all other components to Controls; either list is created
	/// again if it is null.
	/// </summary>
	public void AddNode(ControlInfo AnObject)
	{
		if (AnObject is DesignerNode)
		{
			if(MenuNodes == null)
			{
				MenuNodes = new ArrayList();
			}
			MenuNodes.Add(AnObject);
			return;
		}
		if(Controls == null)
		{
			Controls = new ArrayList();
		}
		Controls.Add(AnObject);
	}


	/// <summary>
	/// Names are lowercased and caption is renamed to text. If a geometry value does not parse, the
	/// exception is swallowed and the value falls through to the general Properties store.
	/// </summary>
	public void SetPropertyValue(String PropertyName, Object PropertyValue)
	{
		PropertyName = PropertyName.ToLower();
		if (PropertyName.Equals("caption"))
		{
			PropertyName = "text";
		}
		try{
			if (PropertyName.Equals("height") || PropertyName.Equals("clientheight"))
			{
				ClientHeight = Convert.ToInt32(PropertyValue.ToString(), 10);
				return;
			}
			if (PropertyName.Equals("top"))
			{
				Top = Convert.ToInt32(PropertyValue.ToString(), 10);
				return;
			}
			if (PropertyName.Equals("left"))
			{
				Left = Convert.ToInt32(PropertyValue.ToString(), 10);
				return;
			}
			if (PropertyName.Equals("width") || PropertyName.Equals("clientwidth"))
			{
				ClientWidth = Convert.ToInt32(PropertyValue.ToString(), 10);
				return;
			}
		}
		catch
		{

		}

		// Font settings go to FormFont, which is created on first use, and the hint is kept raw
		// for the tooltip. Every other value is passed through ResolveValue and then inserted or
		// overwritten under its name.
		if(PropertyName.StartsWith("font."))
		{
			if(FormFont == null)
				FormFont = new FontInfo();
			FormFont.EmitCall(PropertyName, PropertyValue);
			return;
		}
		if (PropertyName.Equals("hint"))
		{
			Hint = PropertyValue.ToString();
			return;
		}
		FormFile.ResolveValue(ref PropertyValue);
		if (!Properties.ContainsKey(PropertyName))
			Properties.Add(PropertyName, PropertyValue);
		else
			Properties[PropertyName] = PropertyValue;
	}

	/// <summary>
	/// Applies pending fixups to the control being closed and clears all three targets. It then
	/// restores one target from the new stack top, testing FormConverter, then ControlInfo, then
	/// IEmitter.
	/// </summary>
	private void Done()
	{
		if (CurrentControl != null)
		{
			CurrentControl.ApplyFixups();
		}

		ParentForm = null;
		CurrentControl = null;
		CurrentObject = null;

		if (Parent.Count <= 0)
		{
			return;
		}
		Object Parser = Parent.Peek();
		if (Parser is FormConverter)
		{
			ParentForm = (FormConverter) Parser;
		}
		else if (Parser is ControlInfo)
		{
			CurrentControl = (ControlInfo) Parser;
		}
		else if (Parser is IEmitter)
		{
			CurrentObject = (IEmitter) Parser;
		}
	}

	/// <summary>
	/// Receives braced resource values that arrive while the form itself is the target; here it
	/// does nothing.
	/// </summary>
	public virtual void SetEventValue(String EventName, Object EventHandler)
	{

	}

	/// <summary>
	/// Resource values go to the current control as resource properties, to the form as event
	/// values, or to the current emitter's EmitCallWithResult.
	/// </summary>
	private void SetProperty(String Name, Object DefaultValue)
	{
		if (CurrentControl != null)
		{
			CurrentControl.SetResourceProperty(Name, DefaultValue);
		}
		else if(ParentForm != null)
		{
			ParentForm.SetEventValue(Name, DefaultValue);
		}
		else if(CurrentObject != null)
		{
			CurrentObject.EmitCallWithResult(Name, DefaultValue);
		}
	}

	/// <summary>
	/// Ordinary values are routed the same way: the control's SetProperty, the form's
	/// SetPropertyValue or the emitter's EmitCall.
	/// </summary>
	private void AddProperty(String Name, Object DefaultValue)
	{
		if (CurrentControl != null)
		{
			CurrentControl.SetProperty(Name, DefaultValue);
		}
		else if(ParentForm != null)
		{
			ParentForm.SetPropertyValue(Name, DefaultValue);
		}
		else if(CurrentObject != null)
		{
			CurrentObject.EmitCall(Name, DefaultValue);
		}
	}

	/// <summary>
	/// Makes the collection the only active target; Done restores the previous target when "&gt;"
	/// pops it.
	/// </summary>
	private void AddCOMP(ChildCollection HE)
	{
		Parent.Push(HE);
		CurrentObject = HE;
		ParentForm = null;
		CurrentControl = null;
	}

	/// <summary>
	/// Replaces the font of the current control or form with a new FontInfo and pushes it as the
	/// emitter, so later font lines reach FontInfo.EmitCall until it is popped.
	/// </summary>
	private void AddFonts()
	{
		if (CurrentControl != null)
		{
			CurrentControl.FontProps = new FontInfo();
			CurrentObject = CurrentControl.FontProps;
		}
		else if (ParentForm != null)
		{
			ParentForm.FormFont = new FontInfo();
			CurrentObject = ParentForm.FormFont;
		}
		Parent.Push(CurrentObject);
		ParentForm = null;
		CurrentControl = null;
	}


	private void CloseTag()
	{
		if (CurrentControl != null)
		{
			CurrentControl.ApplyFixups();
			return;
		}
		if (ParentForm != null)
		{
			return;
		}
	}

	/// <summary>
	/// The new component is added to whichever target is active; a ChildCollection emitter receives
	/// it as a child. The component then becomes the current control and is pushed.
	/// </summary>
	private void AddComponent(ControlInfo AnObject)
	{
		if (CurrentControl != null)
		{
			CurrentControl.AddChild(AnObject);
		}
		else if(ParentForm != null)
		{
			ParentForm.AddNode(AnObject);
		}
		else if(CurrentObject != null && CurrentObject is ChildCollection)
		{
			((ChildCollection) CurrentObject).AddChild(AnObject);
		}
		
		CurrentControl = AnObject;
		Parent.Push(CurrentControl);
		
		ParentForm = null;
		CurrentObject = null;
	}

	/// <summary>
	/// Emits the InitializeComponent statements in this order: object creation, layout and
	/// geometry, font, property and event assignments, tooltip, then control and menu
	/// initialisation with their add calls.
	/// </summary>
	public String BuildInitializeBody()
	{
		StringBuilder Result = new StringBuilder();
		string tab = "            ";

		ClassGenerator Type = formSymbol.binder;
		Result.Append(GenerateObjectCreation());
		if (this.AutoScroll)
		{
			Result.Append(tab).Append("this.SuspendLayout()").Append(";\r\n");
			Result.Append(tab).Append("this.Location  = ");
			Result.Append("new System.Drawing.Point(").Append(Left).Append(", ").Append(Top).Append(")").Append(";\r\n");
			Result.Append(tab).Append("this.ClientSize  = ");
			Result.Append("new System.Drawing.Size(").Append(ClientWidth).Append(", ").Append(ClientHeight).Append(")").Append(";\r\n");
			
			// The emitted Point and Size need System.Drawing, so its assembly is registered as a
			// reference.
			ReflectedType SizeT=TypeRegistry.ResolveUnit("System.Drawing.Size");

			FormFile.AddAssemblyReference("System.Drawing", SizeT.WrappedType.Assembly);
		}
		//------------------------------------
		// Set this component's font.
		//------------------------------------			
		if (this.FormFont != null)
		{
			Result.Append(tab).Append("this.Font  = ");
			Result.Append(this.FormFont.ToFontCode()).Append(";\r\n");
		}

		
		System.Reflection.PropertyInfo PropInfo = null;
		TypeKind TypeCode;
		String Name = null;
		String Value = null;
			


		if (this.Properties != null && this.Properties.Count > 0)
		{
			ICollection Keys = Properties.Keys;
			// Hashtable enumeration order is not insertion order, so the emitted assignments may
			// appear in any order.
			foreach (String Key in Keys)
			{
				PropInfo = Type.FindProperty(Key);
				// Keys that are not writable properties of the form class are tried as event
				// names; if neither matches, the key is dropped.
				if (PropInfo != null && PropInfo.CanWrite)
				{
					TypeRef ABT = new TypeRef(PropInfo.PropertyType.FullName);
					TypeCode = ABT.kind;
					if (PropInfo.PropertyType.IsEnum)
					{
						// For enum properties, "[]" is an empty set and produces no assignment. A
						// bracketed set is combined with ParseCollectionValue, and a single name
						// goes through FormatEnumLiteral.
						if (!Properties[Key].ToString().Trim().Equals("[]"))
						{
							Result.Append(tab).Append("this." + PropInfo.Name + " = ");
							if(Properties[Key].ToString().StartsWith("[")
								&& Properties[Key].ToString().EndsWith("]"))
								Result.Append(ParseCollectionValue(Properties[Key].ToString(), PropInfo.PropertyType));
							else
								Result.Append(DesignerValueFormatter.FormatEnumLiteral(Properties[Key].ToString(), PropInfo.PropertyType));
							Result.Append(";\r\n");
						}
					}
					else
					{
						Value = Properties[Key].ToString();
						Name = Value.ToLower();
						Result.Append(tab).Append("this." + PropInfo.Name + " = ");
						// String-typed values without a leading quote are quoted, so Hello becomes
						// "Hello" before formatting.
						if (TypeCode == TypeKind.String && !Name.StartsWith("\""))
						{
							Value = "\"" + Value + "\"";
						}
						Result.Append(DesignerValueFormatter.FormatValueForKind(Value, TypeCode));
						Result.Append(";\r\n");
					}
				}
				else
				{
					EventInfo PropInfo1 = Type.FindEvent(Key);
					if(PropInfo1 != null)
					{
						Result.Append(this.GetEventInit(PropInfo1, Properties[Key].ToString()));	
					}
					
				}
			}
		}

		// The tooltip is emitted only under AutoScroll, because toolTip1 is declared and created
		// only in that mode.
		if (Hint != null && this.AutoScroll)
		{
			Result.Append(tab).Append("this.toolTip1.SetToolTip(this,");
			Result.Append(Hint).Append(")").Append(";\r\n");
		}

		StringBuilder UsingControls;
		int i;
		//---------------------------------------
		if (Controls != null && Controls.Count > 0)
		{
			foreach(ControlInfo Child in Controls)
			{
				// A child that throws while generating its code contributes nothing, and the
				// remaining children are still emitted.
				try
				{
					Result.Append(Child.GenerateInitCode());
				}
				catch
				{
				}
			}
			foreach(ControlInfo Child in Controls)
			{
				Result.Append(Child.GenerateAddCalls());
			}
			if (this.AutoScroll)
			{
				UsingControls = new StringBuilder();
				// The modern runtime gets one Controls.Add per control; otherwise a single
				// AddRange array is written, with a comma after each entry except the one at the
				// last index. Controls marked NoSize are left out in both cases.
				if (ConfigLoader.TargetsModernRuntime)
				{
				
					foreach(ControlInfo Obj in this.Controls)
					{
						if (Obj.InitCode != null)
						{
							UsingControls.Append(Obj.InitCode);
						}
						if (!Obj.NoSize)
						{
							Result.Append(tab);
							Result.Append("this.Controls.Add(").Append(Obj.Component.qualifiedName).Append(")").Append(";\r\n");
						}
					}
				}
				else
				{
					Result.Append(tab);
					Result.Append("this.Controls.AddRange(new System.Windows.Forms.Control[] {").Append("\r\n");
				
					for (i = 0; i < Controls.Count; i++)
					{
						ControlInfo Obj = (ControlInfo) Controls[i];
						if (Obj.InitCode != null)
						{
							UsingControls.Append(Obj.InitCode);
						}
						if (!Obj.NoSize)
						{						
							Result.Append(tab + "        ");
							if( i != Controls.Count - 1 )
			
								Result.Append(Obj.Component.qualifiedName).Append(",").Append("\r\n");
							else
								Result.Append(Obj.Component.qualifiedName).Append("\r\n");
						}
					}
					Result.Append(tab + "        ");
					Result.Append("})").Append(";\r\n");
				}
				// Extra InitCode collected from the controls is appended after the add statements.
				Result.Append(UsingControls);
			}
		}
		if (MenuNodes != null && MenuNodes.Count > 0)
		{
			foreach(DesignerNode Child in MenuNodes)
			{
				try
				{		
				
					Result.Append(Child.GenerateInitCode());
				}
				catch
				{
				}
			}
			foreach(DesignerNode Child in MenuNodes)
			{
				Result.Append(Child.GenerateAddCalls());
			}
		}
		// Closes the SuspendLayout opened at the top of this method under the same condition.
		if (this.AutoScroll)
		{
			Result.Append(tab).Append("this.ResumeLayout(false)").Append(";\r\n");
		}
		return Result.ToString();
	}


	public String GenerateFieldDeclarations()
	{
		StringBuilder Result = new StringBuilder();
		
		Result.Append("        ").Append("private System.ComponentModel.Container components = null").Append(";\r\n");
		Result.Append("        ").Append("private System.Windows.Forms.ToolTip toolTip1 = null").Append(";\r\n");
	
		return Result.ToString();
	}

	
	/// <summary>
	/// Looks up the handler method by name among the form's members and returns "" when it is
	/// absent. For a generic or function symbol, it records the event's handler type on the symbol
	/// and emits a subscription; for an event Click with handler type System.EventHandler and
	/// method B1Click, the output is "this.Click += new System.EventHandler(this.B1Click);".
	/// </summary>
	private String GetEventInit(EventInfo EveInfo, String MethodName)
	{
		//---------------------------------------
		StringBuilder Result = new StringBuilder();
		SymbolEntry Method = SymbolTable.FindNode(formSymbol.FirstChild, MethodName);

		if (Method == null)
		{
			return "";
		}
		if (Method.kind == SymbolTable.KindGeneric || Method.kind == SymbolTable.KindFunction)
		{
			Method.clrType = EveInfo.EventHandlerType;
			Result.Append("            ");
			Result.Append("this." + EveInfo.Name + " += ");
			Result.Append("new " + EveInfo.EventHandlerType.FullName);
			Result.Append("(").Append("this.").Append(Method.qualifiedName).Append(")").Append(";\r\n");
		}
		return Result.ToString();
	}

	public String GenerateDispose()
	{
		StringBuilder Result = new StringBuilder();
		string tab = "            ";

		Result.Append("\r\n");
		Result.Append("        ").Append("// Clean up any resources being used.\r\n");  
		Result.Append("        protected override void Dispose(bool disposing)").Append("\r\n");
		Result.Append("        ").Append("{").Append("\r\n");
		Result.Append(tab).Append("if(disposing)").Append("\r\n");
		Result.Append(tab).Append("{").Append("\r\n");
		Result.Append(tab).Append("    ").Append("if(components != null)").Append("\r\n");
		Result.Append(tab).Append("    ").Append("{").Append("\r\n");
		Result.Append(tab).Append("        ").Append("components.Dispose()").Append(";\r\n");
		Result.Append(tab).Append("    ").Append("}").Append("\r\n");
		Result.Append(tab).Append("}").Append("\r\n");
		Result.Append(tab).Append("base.Dispose(disposing);").Append("\r\n");
		Result.Append("        ").Append("}").Append("\r\n");
		return Result.ToString();
	}

	/// <summary>
	/// The container is created before the tooltip because the ToolTip constructor takes
	/// this.components.
	/// </summary>
	private String GetResource()
	{
		string tab = "            ";
		StringBuilder Result = new StringBuilder();
		Result.Append(tab).Append("System.Resources.ResourceManager resources = new System.Resources.ResourceManager(this.GetType());").Append("\r\n");
		Result.Append(tab).Append("this.components = new System.ComponentModel.Container();").Append("\r\n"); 
		Result.Append(tab).Append("this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);").Append("\r\n");    
		return Result.ToString();
	}

	public String GenerateConstructor()
	{
		string tab = "            ";
		StringBuilder Result = new StringBuilder();
		Result.Append("        ").Append("public ").Append(formSymbol.qualifiedName).Append("()").Append("\r\n");
		Result.Append("        ").Append("{").Append("\r\n");
		Result.Append(tab).Append("InitializeComponent();").Append("\r\n");
		Result.Append("        ").Append("}").Append("\r\n").Append("\r\n");

		return Result.ToString();
	}


	/// <summary>
	/// Assembles the class body: component fields, then under AutoScroll the components and
	/// toolTip1 fields and Dispose, then the InitializeComponent region.
	/// </summary>
	public String GenerateFormCode()
	{
		StringBuilder Result = new StringBuilder();
		Result.Append(this.GenerateFieldList());
		if (this.AutoScroll)
		{
			Result.Append(this.GenerateFieldDeclarations());
			Result.Append(this.GenerateDispose());
		}
		
		string tab = "        ";
		
		Result.Append("\r\n#region Windows Form Designer generated code\r\n");
		Result.Append(tab);
		Result.Append("private void InitializeComponent()").Append("\r\n");
		Result.Append(tab).Append("{").Append("\r\n");
		if (this.AutoScroll)
		{
			Result.Append(this.GetResource());
		}
		Result.Append(this.BuildInitializeBody());
		Result.Append(tab).Append("}").Append("\r\n");
		Result.Append("#endregion\r\n\r\n");
		return Result.ToString();
	}

	/// <summary>
	/// Bisection search on a lowercased name using CompareTo. The array must be lowercase and
	/// sorted in that comparison order, or existing entries can be missed.
	/// </summary>
	private static bool InArray(String AName, String[] Array)
	{
		
		int First, Last, Pivot, CompResult;
		First = 0;
		AName = AName.ToLower();
		Last = Array.Length - 1;
		while(Last >= First)
		{
			Pivot = ( First + Last ) / 2;
			CompResult = AName.CompareTo(Array[Pivot]);
			if(CompResult == 0)
			{
				return true;
			}
			if (CompResult > 0)
			{
				First = Pivot + 1;
			}
			else if(CompResult < 0)
			{
				Last = Pivot - 1;
			}				
		}
		return false;
	}



   
	public String GenerateMain()
	{
		StringBuilder Result = new StringBuilder();
		
		Result.Append("    ");
		// The STAThread attribute is written only when extended units are off.
		if (!FormFile.UseExtendedUnits)
		{
			Result.Append("[STAThread]").Append("\r\n");
		}
		Result.Append("    ");
		Result.Append("static void Main()").Append("\r\n");
		Result.Append("    ").Append("{").Append("\r\n");
		Result.Append("        ").Append("Application.Run(new ");
		Result.Append(RootComponent.qualifiedName).Append("())").Append(";\r\n");
		Result.Append("    ").Append("}").Append("\r\n");
		return Result.ToString();
	}

	/// <summary>
	/// A single resource writer is shared by all forms of the unit: the first caller creates it at
	/// the output directory, named after the unit's source file with a .resx extension, and later
	/// callers reuse it.
	/// </summary>
	public void EnsureResxWriter()
	{
		if (ResxWriter == null)
		{
			if (FormFile.ResourceWriter == null)
			{
				String Name = Path.GetFileNameWithoutExtension(FormFile.SourcePath) + ".resx";
				FormFile.ResourceFile = FormFile.GetOutputDirectory() + Name;
				FormFile.ResourceWriter = new ResXResourceWriter(FormFile.ResourceFile);
				ResxWriter = FormFile.ResourceWriter;
			}
			else
				ResxWriter = FormFile.ResourceWriter;
		}
	}

	/// <summary>
	/// Closes the writer and sets ResxWritten; the status message names a file built from the root
	/// component's name.
	/// </summary>
	public void CloseResxWriter()
	{
		if (ResxWriter != null)
		{
			ResxWriter.Close();
			FormFile.ReportStatus(FormFile.GetOutputDirectory() + this.RootComponent.qualifiedName + ".resx");
			ResxWritten = true;
		}
	}

	/// <summary>
	/// Removes each parsed component's symbol from the given list.
	/// </summary>
	public void RemoveComponents(ArrayList All)
	{
		foreach(ControlInfo child in Nodes)
			All.Remove(child.Component);
	}
	
	public String GenerateFieldList()
	{
		StringBuilder Result = new StringBuilder();

		string tab = "        ";

		// Components marked Skipped get no field declaration; the same filter in
		// GenerateObjectCreation keeps declarations and constructions in step.
		foreach(ControlInfo child in Nodes)
			if (!child.Skipped)
			{
				Result.Append(tab);
				Result.Append(ModifierText.GetModifierText(child.Component.visibility));
				Result.Append(DesignerValueFormatter.GetTypeDisplayName(child.Component.dataType));
				Result.Append(" ");
				Result.Append(child.Component.qualifiedName);
				Result.Append(";\r\n");
			}

		return Result.ToString();
	}

	public String GenerateObjectCreation()
	{
		StringBuilder Result = new StringBuilder();
		string tab = "            ";

		foreach(ControlInfo child in Nodes)
			if (!child.Skipped)
			{
				Result.Append(tab);
				Result.Append("this.").Append(child.Component.qualifiedName).Append(" = new ");

				Result.Append(DesignerValueFormatter.GetTypeDisplayName(child.Component.dataType)).Append("()");
				Result.Append(";\r\n");
			}
		return Result.ToString();
	}

	public void ResetState()
	{
	
	}

	/// <summary>
	/// Strips the brackets and splits on commas, then uses the first element to find the enum's
	/// type reference. When it resolves, each trimmed element is resolved and joined with " | ",
	/// and two or more elements are wrapped in a cast, so "[X, Y]" becomes "(Ty)(X' | Y')". When it
	/// does not resolve, the original bracketed text is returned.
	/// </summary>
	public String ParseCollectionValue(String Value, Type Ty)
	{
		String Enum = Value.Substring(1, Value.Length - 2);
		String str = Enum;
		char[] ceh = new char[1];
		ceh[0] = ',';
		String[] list = str.Split(ceh);
		if (list.Length == 0)
		{
			return "";
		}
		bool Needed = false;
		String listValue = list[0];
		ResolvedReference TypeInfo = FormFile.LookupReference(listValue);
		String Val = "";
		if (TypeInfo != null)
		{
				
			ReflectedType tyAttr = TypeInfo.Wrapper;
			if (tyAttr != null)
			{
				for(int i = 0; i < list.Length; i++)
				{
					Needed = false;
					Val = Val + tyAttr.ResolveAlias(list[i].Trim(), ref Needed);
					if (i != list.Length - 1)
					{
						Val = Val + " | ";
					}
				}
				if (list.Length > 1)
				{
					Val = "(" + Ty.FullName + ")(" + Val + ")";
				}
			}
			else
			{
				Val = Value;
			}
		}
		else
		{
			Val = Value;
		
		}
		return Val;							
	}

} // class FormConverter.
