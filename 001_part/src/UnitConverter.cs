/*
 * Converts one Pascal source unit into C# output and acts as the host that the parser passes call
 * back into while they run. The constructor tokenizes the file and registers the unit with the
 * project. Load runs the first parse and then loads each referenced unit the project does not yet
 * know, and Analyze and Convert run the later passes. Each of these passes sets the phase and
 * makes this unit the project's error reporter. During conversion, text goes through Append and
 * AppendLine into the current scope's method emitter or class binder, and a pending-comment buffer
 * is flushed ahead of each line. WriteOutput then assembles using directives, rendered classes and
 * unit-level code into a .cs file and an optional designer file, and Reset drops parse data
 * afterwards.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Code Unit for pascal
/// </summary>
public class UnitConverter : IConversionHost
{
	public const string BlockIndent = "    ";
	public const string ClassIndent = "    ";
	public const string MemberIndent = "    ";
	public const string NewLine = "\r\n";
	public const string StatementEnd = ";\r\n";
	/// <summary>
	/// Marks lines that could not be placed in any scope. AppendUnknownLines, AppendLine and
	/// WriteOutput use the same text as a literal and later replace it with the current indent, a
	/// space or nothing.
	/// </summary>
	public const string UnknownMarker = "U_K_N_O_W_N ";
	public const string UnknownMarkerComment = "U_K_N_O_W_N // ";
	public const string DeepIndent = "        ";
	public const string ShortIndent = "    ";
	public const string DoubleIndent = "        ";
	/// <summary>
	/// ReportNote puts this prefix in front of each note line it writes into the generated code.
	/// </summary>
	public const string CommentPrefix = "//@ ";
	/// <summary>
	/// Ordered list of scopes, searched first-match by ResolveType, ResolveStaticType,
	/// FindReference and LookupReference. The constructor seeds it according to the mode, and
	/// AddUsedUnit appends to it.
	/// </summary>
	public ArrayList Usings;
	/// <summary>
	/// Full path of the designer file, set only by WriteDesignerFile. RelativeOutputPath derives
	/// its value from it.
	/// </summary>
	private string designerPath = null;
	public string ProjectType;
	public IArgument Parser;
	public string SourcePath;
	private string outputPath;
	private ArrayList referencedFiles;
	/// <summary>
	/// Reflected types added by LoadTypeMembers without duplicates and searched by FindLoadedType.
	/// It stays null until the first type is loaded.
	/// </summary>
	private ArrayList loadedTypes;
	/// <summary>
	/// Case-insensitive map filled from TypeRegistry field maps, where a later key overwrites an
	/// earlier one. HasNamespace and MapName read it.
	/// </summary>
	private Hashtable typeMap;
	/// <summary>
	/// Set to -1 until Parse runs, then to 0 by Parse, 1 by Analyze and 2 by Convert. GetPhase
	/// exposes the value.
	/// </summary>
	private int phase = -1;
	public SymbolTable TypeContext;
	private string unitName;
	public string Indent = "    ";
	/// <summary>
	/// Case-insensitive map from the name used in a uses or include clause to the resolved full
	/// path. It is written only when the file is new to referencedFiles.
	/// </summary>
	public Hashtable IdentifierMap = new Hashtable( new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer() );
	private string mainFormName = null;
	public string Prologue = null;
	/// <summary>
	/// Text waiting to be emitted ahead of the next AppendLine. TakeComment returns it and resets
	/// it to null.
	/// </summary>
	private string pendingComment = null;
	public RecordList Messages = null;
	private ArrayList emitters = null;
	private ArrayList declaredMethods = null;
	/// <summary>
	/// Name-to-symbol cache created on the first CacheSymbol call. It is a plain Hashtable, so
	/// unlike typeMap its keys are case-sensitive.
	/// </summary>
	private Hashtable symbolCache = null;
	public ParseStack Converter;
	public Stack ScopeStack;
	public string ResourceFile = null;
	public ResXResourceWriter ResourceWriter = null;
	public NodeChain Formatter;
	public TokenBuffer ParseResult = null;
	/// <summary>
	/// Holds only top-level class generators. AddClassGenerator hands nested ones to their outer
	/// generator instead.
	/// </summary>
	private ArrayList classGenerators;
	/// <summary>
	/// 该对象是否是 .dpr 文件
	/// </summary>
	public bool UseExtendedUnits = false;
	/// <summary>
	/// True when the project's active project contains this source path. WriteOutput then asks the
	/// project for the output extension instead of using .cs.
	/// </summary>
	private bool isProjectFile = false;
	private string dataSource = null;
	private ProjectConverter project;
	/// <summary>
	/// Set only by ReportSyntaxError when no ProgramUnit exists for the parsed file. Once set,
	/// Analyze, Convert and WriteOutput return at once.
	/// </summary>
	private bool hasSyntaxError = false;
	/// <summary>
	/// Created lazily and kept in insertion order without duplicates. Each entry becomes one using
	/// line unless it equals this unit's Namespace.
	/// </summary>
	private ArrayList usingNamespaces;

	/// <summary>
	/// AppendCommentLine writes a caption into this block on #endif or #else. Every AppendLine
	/// resets it to null, so a caption is attached only while no code line has been emitted since
	/// the block was set.
	/// </summary>
	public SymbolEntry CurrentBlock = null;

	/// <summary>
	/// UnitName sets these two fields. Namespace fills unitNamespace lazily when UnitName has not
	/// already set it.
	/// </summary>
	private string fullUnitName = null;
	private string unitNamespace = null;

	/// <summary>
	/// Registers with the project under the raw uri before doing anything else. It then seeds
	/// Usings and tokenizes the whole file, so constructing a unit reads the source immediately.
	/// </summary>
	public UnitConverter( ProjectConverter global, string uri )
	{
		project = global;
		this.SourcePath = Path.GetFullPath( uri );
		this.designerPath = null;
		global.RegisterUnit( uri, this );
		this.TypeContext = new SymbolTable( this );
		Usings = new ArrayList();
		typeMap = new Hashtable( new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer() );
		ResourceWriter = null;
		this.UseExtendedUnits = ProjectConverter.IsDelphiNetMode;
		if( this.UseExtendedUnits )
		{
			// The dynamic scope comes first in both modes, so every first-match lookup tries it
			// before any named scope.
			Usings.Add( UnitScope.CreateDynamic() );
			Usings.Add( UnitScope.Open( "System" ) );
			Usings.Add( UnitScope.Open( "SysUtils" ) );
			Usings.Add( UnitScope.Open( "Borland.VCL.System" ) );
			Usings.Add( UnitScope.Open( "Borland.VCL.Types" ) );
		}
		else
		{
			Usings.Add( UnitScope.CreateDynamic() );
			Usings.Add( UnitScope.Open( "System" ) );
			Usings.Add( UnitScope.Open( "Types" ) );
		}
		referencedFiles = new ArrayList();

		Messages = new RecordList();

		loadedTypes = null;

		ResourceFile = null;
		init();

		emitters = new ArrayList();
		declaredMethods = new ArrayList();
		SourceFileTokenizer builder = new SourceFileTokenizer( uri );
		this.ParseResult = builder.Tokenize();
		// WriteOutput later compares this copy of the tokenizer's Marker against 500.
		this.Messages.Version = this.ParseResult.Marker;
		// Adds System as a using namespace for every unit. The null assembly means nothing is
		// added to the project's assembly list.
		this.AddAssemblyReference( "System", null );
		this.isProjectFile = project.ActiveProjectContains( uri );
	}

	public void RegisterType( ProgramUnit v )
	{
		project.RegisterType( v );
	}

	public ProgramUnit FindType( string s )
	{
		return project.FindType( s );
	}

	/// <summary>
	/// Appends s plus CRLF to the pending buffer. On a line starting with #endif or #else, the
	/// whole buffer moves into the current block's caption, including this line. For example, "{ a
	/// }" followed by "#endif" gives the caption "{ a }\r\n#endif\r\n" and leaves the buffer null.
	/// </summary>
	public void AppendCommentLine( string s )
	{
		if( this.pendingComment == null )
		{
			this.pendingComment = s + "\r\n";
		}
		else
		{
			this.pendingComment += s + "\r\n";
		}

		if( s.StartsWith( "#endif" ) || s.StartsWith( "#else" ) )
		{
			if( this.CurrentBlock != null )
			{
				this.CurrentBlock.caption = this.TakeComment();
			}
		}
	}

	/// <summary>
	/// Splits s into lines and trims each one. It prefixes each line with the marker and "// ", so
	/// the text becomes a C# line comment. For example, "x := 1;\r\n" becomes "U_K_N_O_W_N // x :=
	/// 1;\r\n", and AppendLine later turns "U_K_N_O_W_N " into the current indent.
	/// </summary>
	public void AppendUnknownLines( string s )
	{
		StringBuilder sb = new StringBuilder();

		TextScanner sr = new TextScanner( s );

		string sl = sr.ReadLine();
		while( sl != null )
		{
			sb.Append( "U_K_N_O_W_N // " ).Append( sl.Trim() ).Append( "\r\n" );
			sl = sr.ReadLine();
		}

		if( this.pendingComment == null )
		{
			this.pendingComment = sb.ToString();
			return;
		}

		this.pendingComment += sb.ToString();
	}

	/// <summary>
	/// Unlike AppendCommentLine, this adds no line break and never sets a block caption.
	/// </summary>
	public void AppendComment( string s )
	{
		if( this.pendingComment == null )
		{
			this.pendingComment = s;
			return;
		}

		this.pendingComment += s;
	}

	/// <summary>
	/// Buffers data-source text separately from comments. In extended mode, BeginUnit takes it and
	/// uses it in place of the pending comment as the entry method's suffix.
	/// </summary>
	public void AppendDataSource( string s )
	{
		if( this.dataSource == null )
		{
			this.dataSource = s;
			return;
		}

		this.dataSource += s;
	}

	public string TakeDataSource()
	{
		string s = this.dataSource;
		this.dataSource = null;
		return s;
	}

	/// <summary>
	/// 获取当前的注释
	/// </summary>
	public string TakeComment()
	{
		string s = this.pendingComment;
		this.pendingComment = null;
		return s;
	}

	public string MainFormName
	{
		set
		{
			this.mainFormName = value;
		}
		get
		{
			return this.mainFormName;
		}
	}

	/// <summary>
	/// A null or empty namespace returns before AddAssembly runs, so ar is ignored in that case.
	/// Duplicate names are skipped, and the list order becomes the order of the using lines.
	/// </summary>
	public void AddAssemblyReference( string nq, Assembly ar )
	{
		if( this.usingNamespaces == null )
			this.usingNamespaces = new ArrayList();

		if( nq == null || nq == "" )
			return;
		if( !this.usingNamespaces.Contains( nq ) )
		{
			this.usingNamespaces.Add( nq );
		}
		this.AddAssembly( ar );
	}

	public void AddAssembly( Assembly ar )
	{
		// The assembly list belongs to the project, so it is shared by every unit.
		if( ar != null && !this.project.Assemblies.Contains( ar ) )
		{
			this.project.Assemblies.Add( ar );
		}
	}

	/// <summary>
	/// A top-level generator gets a four-space indent and is kept here for WriteOutput. A nested
	/// one is handed to its outer generator, and WriteOutput does not list it separately.
	/// </summary>
	public void AddClassGenerator( ClassGenerator pi )
	{
		if( this.classGenerators == null )
		{
			this.classGenerators = new ArrayList();
		}
		ClassGenerator outer = pi.GetOuterType();
		if( outer == null )
		{
			this.classGenerators.Add( pi );
			pi.Indent = "    ";
		}
		else
		{
			outer.AddNestedType( pi );
		}
	}

	public SymbolEntry GetCachedSymbol( string name )
	{
		if( this.symbolCache == null )
		{
			return null;
		}
		// Returns null when the cache was never created or the name is missing.
		return( SymbolEntry )this.symbolCache[name];
	}

	public void CacheSymbol( string name, SymbolEntry cls )
	{
		if( this.symbolCache == null )
			this.symbolCache = new Hashtable();

		this.symbolCache[name] = cls;
	}

	/// <summary>
	/// Linear search that returns the first emitter whose Suffix equals v exactly, case included. A
	/// null v throws on the Equals call.
	/// </summary>
	public CodeEmitter FindEmitter( string v )
	{
		foreach( CodeEmitter token in emitters )
		{
			if( v.Equals( token.Suffix ) )
			{
				return token;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by reference to the member symbol, not by name.
	/// </summary>
	public CodeEmitter FindEmitter( SymbolEntry sym )
	{
		foreach( CodeEmitter token in this.emitters )
		{
			if( sym == token.Member )
			{
				return token;
			}
		}
		return null;
	}

	public CodeEmitter FindDeclaredMethod( string name )
	{
		foreach( CodeEmitter token in this.declaredMethods )
		{
			if( name.Equals( token.Suffix ) )
			{
				return token;
			}
		}
		return null;
	}

	public void AddDeclaredMethod( CodeEmitter t )
	{
		this.declaredMethods.Add( t );
	}

	/// <summary>
	/// 用 source 更新 target 的属性
	/// </summary>
	/// <param name="source"></param>
	/// <param name="target"></param>
	void CopyDeclaration( CodeEmitter source, CodeEmitter target )
	{
		SymbolEntry sourceSym = target.Member;
		SymbolEntry resSym = null;
		if( source.Member.suffix != null )
		{
			if( sourceSym.suffix == null )
			{
				sourceSym.suffix = source.Member.suffix;
			}
			else
			{
				// Source text is placed first. For example, a source suffix "A" and a target
				// suffix "B" give "AB".
				sourceSym.suffix = source.Member.suffix + sourceSym.suffix;
			}
		}
		if( sourceSym.suffix == null )
		{
			sourceSym.suffix = source.Member.suffix;
		}

		sourceSym.visibility = source.Member.visibility;
		target.IndentLevel = source.IndentLevel;
		target.IsOverride = source.IsOverride;
		target.IsVirtual = source.IsVirtual;
		if( source.GetTypeParameters() != null )
			target.SetTypeParameters( source.GetTypeParameters() );

		// Copy Params
		if( sourceSym.arguments == null || sourceSym.arguments.Count == 0 )
		{
			sourceSym.arguments = new ArrayList();
			if( source.Member.arguments != null && source.Member.arguments.Count > 0 )
			{
				SymbolEntry ms = null;
				foreach( SymbolEntry subSymbol in source.Member.arguments )
				{
					ms = this.TypeContext.DeclareChild( sourceSym, subSymbol.qualifiedName );
					if( subSymbol.dataType != null )
					{
						ms.dataType = subSymbol.dataType.Clone();
					}
					ms.visibility = subSymbol.visibility;
					sourceSym.arguments.Add( ms );
				}
			}
		}

		// For generic-kind symbols the return type itself is shared with the source. The child
		// named result gets a clone of that type.
		if( sourceSym.kind == SymbolTable.KindGeneric )
		{
			sourceSym.dataType = source.Member.dataType;
			resSym = SymbolTable.FindNode( sourceSym.FirstChild, "result" );
			if( resSym != null && sourceSym.dataType != null )
			{
				resSym.dataType = sourceSym.dataType.Clone();
			}
		}
	}

	/// <summary>
	/// Collects declared methods that have the same parent scope and are compatible with
	/// sourceFunc's member. With one candidate, its details are copied. With several, only the
	/// first one that is identical is used. With none, nothing changes.
	/// </summary>
	public void MergeDeclaration( CodeEmitter sourceFunc )
	{
		SymbolEntry sourceSym = sourceFunc.Member;
		ArrayList al = new ArrayList();
		foreach( CodeEmitter targetFunc in this.declaredMethods )
		{
			if( targetFunc.Member.ParentScope == sourceSym.ParentScope )
			{
				if( targetFunc.Member.IsCompatibleWith( sourceSym ) )
				{
					al.Add( targetFunc );
				}
			}
		}
		if( al.Count == 1 )
		{

			CodeEmitter targetFunc = (CodeEmitter)al[0];
			this.CopyDeclaration( targetFunc, sourceFunc );

		}
		else if( al.Count > 1 )
		{

			foreach( CodeEmitter targetFunc in al )
			{
				if( targetFunc.Member.IsIdenticalTo( sourceSym ) )
				{
					this.CopyDeclaration( targetFunc, sourceFunc );
					break;
				}
			}
		}
	}

	/// <summary>
	/// 增加每一个Token
	/// </summary>
	/// <param name="t"></param>
	public void AddEmitter( CodeEmitter t )
	{
		this.emitters.Add( t );
	}

	/// <summary>
	/// Creates a new parse stack, node chain and scope stack. Calling it again discards the
	/// previous ones.
	/// </summary>
	public void init()
	{
		this.Converter = new ParseStack();
		this.Formatter = new NodeChain();
		this.ScopeStack = new Stack();
	}

	/// <summary>
	/// 进入源代码文件
	/// </summary>
	public void BeginUnit()
	{
		SymbolEntry gs = this.TypeContext.GlobalScope;
		SymbolEntry shlSym = null;
		if( this.ProjectType.Equals( "program" ) )
		{
			// A program gets an entry method named Main. Any other unit kind gets MainEntry. Both
			// take one static string argument named args with declaredSize 1.
			shlSym = new SymbolEntry( "Main" );
		}
		else
		{
			shlSym = new SymbolEntry( "MainEntry" );
		}
		shlSym.ParentScope = gs;
		shlSym.depth = 1;
		SymbolEntry args = new SymbolEntry( "args" );
		shlSym.arguments = new ArrayList();
		shlSym.arguments.Add( args );
		args.isStatic = true;
		args.declaredSize = 1;
		args.dataType = TypeRefs.StringType;
		CodeEmitter shlToken = new CodeEmitter( shlSym );
		shlSym.sub = shlToken;
		this.TypeContext.PushScope( shlSym );
		// Only Main is marked to run on a single-threaded apartment.
		if( shlSym.qualifiedName.Equals( "Main" ) )
			shlToken.IsStaThread = true;

		string dst = this.TakeComment();
		if( dst != null )
		{
			shlSym.suffix = dst;
		}
		// In extended mode a buffered data source replaces the comment suffix that was set just
		// above.
		if( this.UseExtendedUnits )
		{
			string datSrc = this.TakeDataSource();
			if( datSrc != null )
			{
				shlSym.suffix = datSrc;
			}
		}

		// Makes the entry emitter the global binder's current block, so AppendLine calls in this
		// scope go into its body.
		gs.binder.PushBlock( shlToken );
		gs.binder.CurrentBlock = shlToken;
		// The indent is set to eight spaces and then increased by four, so statements start at
		// twelve spaces.
		SetIndent("        ");
		IncreaseIndent();
	}

	/// <summary>
	/// 离开源代码文件
	/// </summary>
	public void EndUnit()
	{
		if( this.ProjectType.Equals( "program" ) )
		{
			TypeRef application = new TypeRef( "System.Windows.Forms.Application" );
			this.AddAssemblyReference( "System.Windows.Forms", application.resolved.WrappedType.Assembly );
			this.AppendLine( this.Indent + "Application.Run(" + this.mainFormName + ");" );
		}
		this.TypeContext.LeaveScope();
		this.DecreaseIndent();
	}

	public void IncreaseIndent()
	{
		this.Indent += "    ";
	}

	public void SetIndent( string si )
	{
		this.Indent = si;
	}

	/// <summary>
	/// Removes four characters. Anything shorter becomes empty, so a six-space indent becomes two
	/// spaces and a two-space indent becomes "".
	/// </summary>
	public void DecreaseIndent()
	{
		if( this.Indent.Length >= "    ".Length )
			this.Indent = this.Indent.Substring( 0, this.Indent.Length - "    ".Length );
		else
			this.Indent = "";
	}

	public SymbolTable GetSymbolTable()
	{
		return this.TypeContext;
	}

	public int GetPhase()
	{
		return this.phase;
	}

	/// <summary>
	/// The first using scope that contains the name supplies the type. Otherwise the default
	/// data-type mapping is used.
	/// </summary>
	public TypeRef ResolveStaticType( string s )
	{

		foreach( UnitScope unit in this.Usings )
		{
			if( unit.ContainsName( s ) )
			{
				return unit.GetTypeReference( s );
			}
		}
		return DataTypeMap.GetDataTypeOrDefault( s );

	}

	public TypeRef ResolveType( string s )
	{
		foreach( UnitScope unit in this.Usings )
		{
			if( unit.ContainsName( s ) )
			{
				return unit.GetTypeReference( s );
			}
		}

		// A name found in typeMap resolves through its mapped C# name. If mapping returns the same
		// name, the default lookup is used instead.
		if( this.HasNamespace( s ) )
		{
			string cn = this.MapName( s );
			if( cn.Equals( s ) )
			{
				// 排除循环
				return DataTypeMap.GetDataTypeOrDefault( s );
			}
			return DataTypeMap.GetDataType( cn );
		}
		return DataTypeMap.GetDataTypeOrDefault( s );
	}

	public bool HasNamespace( string s )
	{
		return this.typeMap.ContainsKey( s );
	}

	public string MapName( string s )
	{
		if( this.typeMap.ContainsKey( s ) )
		{
			// The mapped value is converted by AppPaths.CSharpTypeName. Unmapped names are
			// returned unchanged.
			return AppPaths.CSharpTypeName( (string)this.typeMap[s] );
		}
		return s;
	}

	/// <summary>
	/// Searches referenced files in order, skipping files the project has no unit for yet. The
	/// first global match wins.
	/// </summary>
	public SymbolEntry FindReferencedSymbol( string s )
	{
		IConversionHost ast;
		SymbolTable cs;
		SymbolEntry rs;
		foreach( string v in this.referencedFiles )
		{
			ast = project.FindUnit( v );
			if( ast != null )
			{
				cs = ast.GetSymbolTable();
				rs = cs.FindInGlobals( s );
				if( rs != null )
				{
					return rs;
				}
			}
		}
		return null;
	}

	public bool HasScopeSymbol( string n )
	{
		// The name is lowercased before each scope is asked about it.
		n = n.ToLower();
		foreach( UnitScope unit in this.Usings )
		{
			if( unit.ContainsName( n ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Compares each scope's Name with n case-insensitively.
	/// </summary>
	public bool HasScopeNamed( string n )
	{
		n = n.ToLower();
		foreach( UnitScope unit in this.Usings )
		{
			if( unit.Name.ToLower().Equals( n ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Detects duplicates by comparing full paths case-insensitively. A second alias for the same
	/// file is therefore not recorded in IdentifierMap.
	/// </summary>
	private void AddReferencedFile( string dc, string name )
	{
		bool found = false;
		string lowerName = name.ToLower();
		foreach( string fn in this.referencedFiles )
		{
			if( fn.ToLower().Equals( lowerName ) )
			{
				found = true;
				break;
			}
		}

		if( !found )
		{
			this.referencedFiles.Add( name );
			this.IdentifierMap[dc] = name;
		}
	}

	/// <summary>
	/// Strips the first and last characters when the name starts with a quote, so "\"inc.inc\""
	/// becomes "inc.inc". It then tries the path as given, then relative to the source directory,
	/// then the project search paths. A file not found in any of these is silently ignored.
	/// </summary>
	public void AddIncludeFile( string dc, string name )
	{
		string uri = name;
		if( uri.StartsWith( "\"" ) )
			uri = uri.Substring( 1, uri.Length - 2 );
		if( File.Exists( uri ) )
		{
			uri = Path.GetFullPath( uri );
			this.AddReferencedFile( dc, uri );
			return;
		}
		string xname = "";
		xname = Path.Combine( Path.GetDirectoryName( this.SourcePath ), uri );
		if( File.Exists( xname ) )
		{
			uri = Path.GetFullPath( xname );
			this.AddReferencedFile( dc, uri );
			return;
		}

		if( project.TryFindSearchFile( uri, ref xname ) )
		{
			uri = Path.GetFullPath( xname );
			this.AddReferencedFile( dc, uri );
			return;
		}
	}

	/// <summary>
	/// 向 Global 加载被引用的文件。
	/// </summary>
	/// <param name="rawname"></param>
	public void AddUsedUnit( string rawname )
	{
		string uri = rawname + ".pas";

		string name = uri;
		if( !File.Exists( name ) )
		{
			string prefix = project.ActiveProjectBase;
			if( prefix != null && !rawname.ToLower().StartsWith( prefix ) )
			{
				name = prefix + "." + rawname + ".pas";
			}
		}
		if( File.Exists( name ) )
		{
			name = Path.GetFullPath( name );
			this.AddReferencedFile( rawname, name );
			return;
		}

		name = Path.Combine( Path.GetDirectoryName( this.SourcePath ), name );
		if( File.Exists( name ) )
		{
			name = Path.GetFullPath( name );
			this.AddReferencedFile( rawname, name );
			return;
		}

		string fullname = project.LookupUnitSetting( rawname );
		if( fullname != null )
		{
			this.AddReferencedFile( rawname, fullname );
			return;
		}

		// 尝试从其他目录查找
		string srchFileName = "";
		if( project.TryFindSearchFile( uri, ref srchFileName ) )
		{
			name = Path.GetFullPath( srchFileName );
			this.AddReferencedFile( rawname, name );
			return;
		}

		// A registered type whose full name contains ".Units." adds two scopes and loads the
		// type's members. For example, "Lib.Units.Foo" opens and uses "Lib" and "Lib.Units". A
		// registered name without ".Units." adds nothing.
		if( TypeRegistry.HasTypeName( rawname ) )
		{
			string rt_name = TypeRegistry.GetTypeFullName( rawname );
			int kp = rt_name.LastIndexOf( ".Units." );
			if( kp != -1 )
			{
				string rt_prefix = rt_name.Substring( 0, kp );

				UnitScope rt_ns = UnitScope.Open( rt_prefix );
				this.Usings.Add( rt_ns );
				this.AddAssemblyReference( rt_prefix, null );

				string rt_ns_un = rt_prefix + ".Units";
				rt_ns = UnitScope.Open( rt_ns_un );
				this.Usings.Add( rt_ns );
				this.AddAssemblyReference( rt_ns_un, null );
				TypeRef rt_unit = rt_ns.GetTypeReference( rawname );
				this.LoadTypeMembers( rt_unit );
				return;
			}
		}
		else
		{
			// Any other name is opened as a namespace scope and appended to Usings. It is added as
			// a using namespace only when the scope reports IsLoaded.
			UnitScope ns = UnitScope.Open( rawname );
			if( ns != null && ns.IsLoaded )
			{
				this.AddAssemblyReference( rawname, null );
			}
			Usings.Add( ns );
		}
	}

	/// <summary>
	/// 查找引用的单元。加载被引用的类型
	/// </summary>
	public void Load()
	{
		ProjectConverter.ErrorReporter = this;
		this.Parse();
		IConversionHost ast;
		foreach( string v in this.referencedFiles )
		{
			ast = project.FindUnit( v );
			if( ast == null )
			{
				ast = new UnitConverter( project, v );
				ast.Load();
			}
		}

	}

	/// <summary>
	/// 解析
	/// </summary>
	private void Parse()
	{
		ProjectConverter.ErrorReporter = this;
		this.phase = 0;
		this.ReportLoading();
		Thread.Sleep( 1 );
		// The Parser constructor does the parsing work for this unit. The object is not kept.
		new Parser( this );
	}

	public void Analyze()
	{
		if( this.hasSyntaxError )
			return;
		ProjectConverter.ErrorReporter = this;
		this.phase = 1;
		this.ReportParsing();
		Thread.Sleep( 1 );
		new Parser2( this );
	}

	public void Finish()
	{
	}

	/// <summary>
	/// Each loaded unit adds 3 to the progress maximum. Parsing, converting and creating output
	/// each step the bar once, which uses up those 3.
	/// </summary>
	private void ReportLoading()
	{
		this.project.ConversionForm.UpdateControls( delegate { this.project.ConversionForm.titleLabel.Text = "Loading " + this.FileName; }, true );
		this.project.LogLine( this.project.ConversionForm.titleLabel.Text );
		this.project.ProgressMaximum += 3;
	}

	public void SetStatus( string msg )
	{
		this.project.SetStatusText( msg );
	}

	/// <summary>
	/// 读取完成一个单元
	/// </summary>
	/// <param name="msg"></param>
	public void ReportStatus( string msg )
	{
		this.project.LogLine( msg );
		this.project.SetStatusText( msg );
	}

	public void AdvanceStatus( string msg )
	{
		this.project.SetStatusText( msg );
		// Adds two more steps to the progress maximum for work reported outside the three standard
		// stages.
		this.project.ProgressMaximum += 2;
	}

	public void StepStatus( string msg )
	{
		this.project.SetStatusText( msg );
		this.StepProgress();
	}

	private void ReportParsing()
	{
		this.project.ConversionForm.UpdateControls( delegate { this.project.ConversionForm.titleLabel.Text = "Parsing " + this.FileName; }, true );
		this.project.LogLine( this.project.ConversionForm.titleLabel.Text );
		this.StepProgress();
	}

	private void ReportConverting()
	{
		this.project.ConversionForm.UpdateControls( delegate { this.project.ConversionForm.titleLabel.Text = "Converting " + this.FileName; }, true );
		this.project.LogLine( this.project.ConversionForm.titleLabel.Text );
		this.StepProgress();
	}

	/// <summary>
	/// Moves the bar one step forward and wraps to 1 when the next value would pass the maximum.
	/// For example, a value of 10 with a maximum of 10 becomes 1.
	/// </summary>
	private void StepProgress()
	{
		this.project.ConversionForm.UpdateControls( delegate {
			if( this.project.ConversionForm.progressBar.Value + 1 > this.project.ConversionForm.progressBar.Maximum )
			{
				this.project.ConversionForm.progressBar.Value = 1;
			}
			else
			{
				this.project.ConversionForm.progressBar.Value = this.project.ConversionForm.progressBar.Value + 1;
			}
		}, false );
	}

	private void ReportCreating()
	{
		this.project.ConversionForm.UpdateControls( delegate { this.project.ConversionForm.titleLabel.Text = "Creating " + this.OutputPathName; }, true );
		this.StepProgress();
		this.project.LogLine( this.project.ConversionForm.titleLabel.Text );
	}

	// 转换源代码单元
	public void Convert()
	{
		if( this.hasSyntaxError )
			return;
		ProjectConverter.ErrorReporter = this;
		this.phase = 2;
		this.ReportConverting();
		Thread.Sleep( 1 );
		new YaccParser( this );
	}

	/// <summary>
	/// 处理编译指示
	/// </summary>
	/// <param name="dir"></param>
	public void ProcessDirective( string dir )
	{
		dir = dir.ToLower().Trim();
		dir = dir.Substring( 2, dir.Length - 3 );
		if( dir.StartsWith( "resource " ) )
		{
			dir = dir.Substring( "resource ".Length );
		}
		else if( dir.StartsWith( "r " ) )
		{
			dir = dir.Substring( 2 );
		}
		string[] rsn = dir.Split( new char[] { ' ' } );
		foreach( string name in rsn )
		{
			if( name == null || name.Length == 0 )
				continue;
			if( name.EndsWith( ".res" ) || name.EndsWith( ".rc" ) )
			{
				// Resource File      
				this.LoadResourceFile( name );
			}
			else if( name.EndsWith( ".dfm" ) || name.EndsWith( ".nfm" ) )
			{
				this.LoadFormFile( name );
			}
			else if( name.EndsWith( ".tlb" ) )
			{
				// Type library
				this.ImportTypeLibrary( name );
			}
		}
	}

	/// <summary>
	/// For "*.", the source path is used with a .pas or .dpr ending swapped for .res, so
	/// "C:\src\Main.pas" becomes "C:\src\Main.res". Only a path ending in .res is converted. The
	/// first resource sets ResourceFile, and conversion errors become warnings instead of
	/// propagating.
	/// </summary>
	private void LoadResourceFile( string name )
	{
		string url = this.SourcePath;
		if( !name.StartsWith( "*." ) )
		{
			url = name;
			if( !File.Exists( url ) )
			{
				url = Path.Combine( Path.GetDirectoryName( this.SourcePath ), name );
			}
		}
		if( url.ToLower().EndsWith( ".dpr" ) )
		{
			url = url.Substring( 0, url.Length - 4 ) + ".res";
		}
		if( url.ToLower().EndsWith( ".pas" ) )
		{
			url = url.Substring( 0, url.Length - 4 ) + ".res";
		}

		if( !File.Exists( url ) )
		{
			return;
		}

		if( url.EndsWith( ".res" ) )
		{
			try
			{
				string name2 = Path.GetFileNameWithoutExtension( url );
				if( this.ResourceFile == null )
				{
					this.ResourceFile = this.project.OutputDirectory + name2 + ".resx";
				}
				if( File.Exists( url ) )
				{
					ResourceCompiler.ConvertResFile( url, this );
				}
			}
			catch( Exception e )
			{
				this.Log( e.ToString() );
				this.ReportWarning( "Unable to convert '" + url + "' : " + e.Message );
			}
		}
	}

	/// <summary>
	/// The name is used as a search pattern in the source directory, so a wildcard can import
	/// several libraries.
	/// </summary>
	private void ImportTypeLibrary( string name )
	{
		string path = Path.GetDirectoryName( this.SourcePath );
		string[] tlbs = Directory.GetFiles( path, name );
		if( tlbs != null )
		{
			foreach( string tlb in tlbs )
			{
				// Type library
				TypeRegistry.ImportTypeLibrary( tlb, this.project.OutputDirectory );
			}
		}
	}

	/// <summary>
	/// 载入组件设计器文件（.dfm 或 .nfm）
	/// {$R *.dfm} 与文件名相同的 dfm 对话框
	/// </summary>
	/// <param name="name"></param>
	private void LoadFormFile( string name )
	{
		string url = this.SourcePath;
		if( name.StartsWith( "*." ) )
		{
			string extension = name.Substring( 2 );
			if( url.ToLower().EndsWith( ".pas" ) )
			{
				url = url.Substring( 0, url.Length - 4 );
			}
			url = url + "." + extension;
		}
		else
		{
			url = name;
			if( !File.Exists( url ) )
			{
				url = Path.Combine( Path.GetDirectoryName( this.SourcePath ), name );
			}
		}
		if( !File.Exists( url ) )
		{
			return;
		}

		if( url.EndsWith( ".dfm" ) || url.EndsWith( ".nfm" ) )
		{
			new FormConverter( this, url );
		}
	}

	public void WriteOutput()
	{
		if( this.hasSyntaxError )
			return;
		try
		{
			ProjectConverter.ErrorReporter = this;

			// The header collects using lines and the prologue. The footer collects rendered
			// classes or notices and is later wrapped in the unit namespace. The body collects the
			// global binder code in the .Units namespace, and fsb collects designer partial
			// classes.
			StringBuilder header = new StringBuilder();
			bool limited = false;
			StringBuilder body = new StringBuilder();
			bool xflip = false;
			StringBuilder footer = new StringBuilder();

			StringBuilder fsb = null;

			// Setup header
			IConversionHost join;
			// Adds each referenced unit's namespace as a using. StripOwnNamespace returns null for
			// this unit's own namespace, and AddAssemblyReference ignores null.
			if( this.referencedFiles != null )
			{
				join = null;
				foreach( string a in this.referencedFiles )
				{
					join = this.project.FindUnit( a );
					if( join != null )
					{
						this.AddAssemblyReference( this.StripOwnNamespace( join.Namespace ), null );
					}
				}
			}

			if( this.usingNamespaces != null )
			{
				foreach( string uses in usingNamespaces )
				{
					if( !uses.Equals( this.Namespace ) )
					{
						header.Append( "using " ).Append( uses ).Append( ";" ).Append( "\r\n" );
					}
				}
			}

			string unitCommandInfo = ConfigLoader.BuildUsingDirectives();
			if( unitCommandInfo != null && unitCommandInfo != "" )
			{
				header.Append( unitCommandInfo );
			}
			if( this.Prologue != null )
			{
				header.Append( this.Prologue.Replace( "U_K_N_O_W_N ", " " ) );
			}

			// When the status is anything but 100, or the stored Version is above 500, an error is
			// reported and notice comments go into the footer. Class and body generation is then
			// skipped, but the header and notices are still written.
			if( TrialChecker.trialStatus != 100 )
			{
				this.ReportError( "Delphi2CS has expired." );
				footer.Append( "// Delphi2CS has expired, please purchase the final version. \r\n" );
				limited = true;
			}
			else if( this.Messages.Version > 500 )
			{
				this.ReportError( "Delphi2CS trial converts the .pas file that is less than 500 lines." );
				footer.Append( " // Delphi2CS trial converts the .PAS file that is less than 500 lines. \r\n" );
				string name = Path.GetFileName( SourcePath );
				footer.Append( " // " + name + " is " + this.Messages.Version + " lines. \r\n" );
				footer.Append( " // Please purchse the final version to avoid the limitation.\r\n" );
				limited = true;
			}

			if( !limited )
			{
				if( this.classGenerators != null && this.classGenerators.Count > 0 )
				{
					// The loop runs over a copied array because partial generators are removed
					// from classGenerators inside it.
					object[] objs = classGenerators.ToArray();
					foreach( ClassGenerator reg in objs )
					{
						// Generators with PartialInfo produce a designer partial class only when
						// targeting the modern runtime. They are always rendered into the footer
						// and removed, so the following loop does not render them twice.
						if( reg.PartialInfo != null )
						{
							if( ConfigLoader.TargetsModernRuntime )
							{
								if( fsb == null )
								{
									fsb = new StringBuilder();
								}
								fsb.Append( "namespace " + this.Namespace + "\r\n{" ).Append( "\r\n" );
								fsb.Append( "  partial class " ).Append( reg.Symbol.qualifiedName ).Append( "\r\n" );
								fsb.Append( "    {\r\n" );
								fsb.Append( reg.PartialInfo.GenerateFormCode() );
								fsb.Append( "    }\r\n" );
								fsb.Append( "}\r\n" );
							}

							footer.Append( reg.RenderType() );
							classGenerators.Remove( reg );
						}
					}
				}

				if( this.classGenerators != null && this.classGenerators.Count > 0 )
				{
					foreach( ClassGenerator reg in this.classGenerators )
					{
						footer.Append( reg.RenderType() );
					}
				}

				// xflip is set whenever a global binder exists. The body stays empty, however,
				// unless the binder produced source.
				if( this.TypeContext.GlobalScope.binder != null )
				{
					xflip = true;
					StringBuilder null_sb = new StringBuilder();
					null_sb.Append( this.TypeContext.GlobalScope.binder.BuildClassSource() );
					if( null_sb.Length > 0 )
					{
						body.Append( "namespace " ).Append( this.Namespace ).Append( ".Units\r\n" );
						body.Append( "{\r\n" );
						body.Append( null_sb.ToString() );
						body.Append( "}\r\n" );
						body.Append( "\r\n" );

						// Comment text still pending after the binder source is appended after the
						// namespace, with the marker removed.
						string info = this.TakeComment();
						if( info != null )
						{
							info = info.Replace( "U_K_N_O_W_N ", "" );
							body.Append( info );
						}
					}
				}
			}

			string file = Path.GetFileNameWithoutExtension( this.SourcePath );

			string designFile = file + ".Designer.cs";

			// The designer name always ends in .Designer.cs. The main file uses the project's
			// extension for project files and .cs otherwise.
			if( this.isProjectFile )
			{
				string ext = this.project.GetOutputExtension( this.SourcePath );
				file = file + ext;
			}
			else
			{
				file = file + ".cs";
			}

			// relative outdir
			string relapath = this.SourcePath.ToLower().Replace( project.SourceDirectory, project.OutputDirectory );
			if( !relapath.StartsWith( this.project.OutputDirectory ) )
				relapath = project.ResolveLibraryPath( relapath, project.OutputDirectory );
			if( !relapath.StartsWith( this.project.OutputDirectory ) )
				relapath = project.CombineWithOutputDir( relapath, project.OutputDirectory );
			relapath = Path.GetDirectoryName( relapath );
			relapath = Path.Combine( relapath, file );
			FileInfo localFileInfo = new FileInfo( relapath );
			// Deletes an existing file. Otherwise it creates the directory, since a missing file
			// may also mean a missing folder.
			if( localFileInfo.Exists )
			{
				localFileInfo.Delete();
			}
			else
			{
				localFileInfo.Directory.Create();
			}

			FileStream fs = localFileInfo.Open( FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
			// Encoding.Default is the system's active code page on .NET Framework, not UTF-8.
			StreamWriter sw = new StreamWriter( fs, Encoding.Default );
			sw.Write( header.ToString() );
			// The footer is wrapped in a namespace block only when it is non-empty. The body
			// follows it.
			if( footer.Length > 0 )
			{
				sw.WriteLine( "namespace " + this.Namespace + "\r\n{" );
				sw.Write( footer.ToString() );
				sw.WriteLine( "}\r\n" );	// close the namespace brace
			}

			if( xflip )
			{
				sw.Write( body.ToString() );
			}
			sw.Close();
			fs.Close();
			sw = null;
			fs = null;

			if( fsb != null && fsb.Length > 0 )
			{
				this.WriteDesignerFile( designFile, fsb );
			}

			body = null;
			footer = null;
			header = null;

			// Stores the path relative to the output directory without a leading separator. The
			// project later lists it as an included file.
			this.outputPath = relapath.Replace( project.OutputDirectory, "" );
			string sl = this.outputPath;
			char cr = Path.DirectorySeparatorChar;
			if( sl.StartsWith( cr.ToString() ) )
			{
				this.outputPath = this.outputPath.Substring( 1 );
			}

			this.project.IncludedFiles.Add( this.outputPath );
			ReportCreating();

			// Closes the resource writer and registers the .resx as embedded alongside the output
			// path. Any exception here is swallowed, including a null ResourceWriter.
			if( this.ResourceFile != null )
			{
				string resfile = this.ResourceFile.Replace( project.OutputDirectory, "" );
				this.ReportStatus( "Creating " + Path.GetFileName( this.ResourceFile ) );
				try
				{
					this.ResourceWriter.Close();
					this.project.EmbeddedResources.Add( resfile, outputPath );
				}
				catch
				{
				}
			}
		}
		catch( Exception e )
		{
			this.project.LogLine( e.ToString() );
			this.ReportError( e.Message );
		}
	}

	/// <summary>
	/// 获取当前文件的名称
	/// </summary>
	public string FileName
	{
		// Returns just the file name, or null when SourcePath is null.
		get
		{
			if( this.SourcePath != null )
				return Path.GetFileName( this.SourcePath );
			return this.SourcePath;
		}
	}

	public string RelativeOutputPath
	{
		// Null before WriteOutput has set the output path, and null when no designer file was
		// written. Otherwise it is the designer path relative to the output directory, without a
		// leading separator.
		get
		{
			if( this.outputPath == null )
				return null;
			if( this.designerPath != null )
			{
				// 相对路径
				string ds = this.designerPath.Replace( this.project.OutputDirectory, "" );
				string sl = ds;
				char cr = Path.DirectorySeparatorChar;
				if( sl.StartsWith( cr.ToString() ) )
				{
					return ds.Substring( 1 );
				}
				return ds;
			}
			return this.designerPath;
		}
	}

	public string OutputPathName
	{
		get
		{
			return this.outputPath;
		}
	}

	/// <summary>
	/// Derives the target directory the same way WriteOutput does and records the full path in
	/// designerPath before writing.
	/// </summary>
	public void WriteDesignerFile( string name, StringBuilder lb )
	{

		string files = this.SourcePath.ToLower().Replace( project.SourceDirectory, project.OutputDirectory );
		if( !files.StartsWith( project.OutputDirectory ) )
			files = project.ResolveLibraryPath( files, project.OutputDirectory );
		if( !files.StartsWith( project.OutputDirectory ) )
			files = project.CombineWithOutputDir( files, project.OutputDirectory );

		files = Path.GetDirectoryName( files );
		files = Path.Combine( files, name );

		FileInfo file = new FileInfo( files );
		if( file.Exists )
		{
			file.Delete();
		}
		else
		{
			file.Directory.Create();
		}
		this.designerPath = file.FullName;
		FileStream fs = file.Open( FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
		StreamWriter sw = new StreamWriter( fs, Encoding.Default );
		sw.Write( lb.ToString() );
		sw.Close();
		fs.Close();

	}

	public string GetOutputDirectory()
	{
		return this.project.OutputDirectory;
	}

	/// <summary>
	/// Tries each using scope's FindType in order and falls back to the loaded reflected types.
	/// </summary>
	public ResolvedReference FindReference( string name )
	{
		ResolvedReference vs = null;
		foreach( UnitScope snType in this.Usings )
		{
			vs = snType.FindType( name );
			if( vs != null )
			{
				return vs;
			}
		}
		vs = this.FindLoadedType( name );
		return vs;
	}

	/// <summary>
	/// Unlike FindReference, this uses LookupSymbol and never consults loadedTypes.
	/// </summary>
	public ResolvedReference LookupReference( string name )
	{
		ResolvedReference vs = null;
		foreach( UnitScope snType in this.Usings )
		{
			vs = snType.LookupSymbol( name );
			if( vs != null )
			{
				return vs;
			}
		}
		return null;
	}

	public ResolvedReference FindLoadedType( string name )
	{
		if( this.loadedTypes == null )
		{
			return null;
		}
		foreach( ReflectedType ctype in this.loadedTypes )
		{
			if( ctype.HasMember( name ) )
			{
				if( ctype.WrappedType != null )
				{
					// The namespace comes from the wrapped runtime type when there is one, and is
					// null otherwise.
					return new ResolvedReference( name, ctype, ctype.WrappedType.Namespace );
				}
				else
				{
					return new ResolvedReference( name, ctype, null );
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 加载类型库 "System.Type"
	/// </summary>
	/// <param name="ap"></param>
	private void LoadTypeMembers( TypeRef ap )
	{
		ReflectedType t = ap.resolved;
		if( t == null )
		{
			return;
		}
		if( this.loadedTypes == null )
		{
			this.loadedTypes = new ArrayList();
		}
		if( !this.loadedTypes.Contains( t ) )
		{
			this.loadedTypes.Add( t );
		}

		// Add Types to Map
		Hashtable forms = TypeRegistry.GetFieldMap( t.WrappedType.FullName );
		if( forms != null )
		{
			foreach( string key in forms.Keys )
			{
				this.typeMap[key] = forms[key];
			}
		}
	}

	public void Log( string msg )
	{
		this.project.LogLine( msg );
	}

	public void Log( int line, string msg )
	{
		this.project.LogLine( line + ": " + msg );
	}

	/// <summary>
	/// 解析期间发生的语法错误
	/// </summary>
	public void ReportSyntaxError()
	{
		this.project.LogLine( "Syntax Error  : " + this.Parser.GetKind() + " : " + Path.GetFileName( this.Parser.FileName ) );

		ProgramUnit joinNode = this.project.FindType( this.Parser.FileName );
		if( joinNode != null )
		{
			joinNode.AddEntry( new Record( "Syntax Error, Please see <a href=\"http://www.converter.example/faq.htm\">Delphi2cs FAQ</a>.", true, this.Parser.GetKind() ) );
		}
		else
		{
			hasSyntaxError = true;
			this.Messages.Clear();
			this.Messages.Add( new Record( "Syntax Error, Please see <a href=\"http://www.converter.example/faq.htm\">Delphi2cs FAQ</a>.", true, this.Parser.GetKind() ) );
		}
	}

	/// <summary>
	/// 转换期间发生的错误
	/// </summary>
	/// <param name="msg"></param>
	public void ReportError( string msg )
	{
		this.project.LogLine( msg + " : " + this.Parser.GetKind() + " : " + Path.GetFileName( this.Parser.FileName ) );

		ProgramUnit ast = this.project.FindType( this.Parser.FileName );
		if( ast != null )
		{
			ast.AddEntry( new Record( msg, true, this.Parser.GetKind() ) );
		}
		else
		{
			this.Messages.Add( new Record( msg, true, this.Parser.GetKind() ) );
		}

	}

	/// <summary>
	/// 转换期间发生的注意事项
	/// </summary>
	/// <param name="msg"></param>
	public void ReportNote( string msg )
	{
		this.AppendLine( this.Indent + CommentPrefix + msg );
		this.ReportWarning( msg );
	}

	public void ReportWarning( string msg )
	{
		this.project.LogLine( msg + " : " + this.Parser.GetKind() + " : " + Path.GetFileName( this.Parser.FileName ) );

		ProgramUnit ast = this.project.FindType( this.Parser.FileName );
		if( ast != null )
		{
			// The false flag marks the record as a warning rather than an error.
			ast.AddEntry( new Record( msg, false, this.Parser.GetKind() ) );
		}
		else
		{
			this.Messages.Add( new Record( msg, false, this.Parser.GetKind() ) );
		}

	}

	/// <summary>
	/// Prefers the current scope's method emitter over its class binder, and flushes any pending
	/// comment first with the marker turned into the indent. For example, "U_K_N_O_W_N // x\r\n"
	/// with a twelve-space indent becomes "            // x\r\n". With no scope, the line becomes a
	/// marked comment. A scope with neither an emitter nor a binder drops the line and keeps the
	/// comment pending.
	/// </summary>
	public void AppendLine( string s )
	{
		this.CurrentBlock = null;

		SymbolEntry joinSymbol = this.TypeContext.currentScope;
		if( joinSymbol != null )
		{
			if( joinSymbol.sub != null )
			{
				string joinSource = this.TakeComment();
				if( joinSource != null )
				{
					joinSource = joinSource.Replace( "U_K_N_O_W_N ", this.Indent );
					joinSymbol.sub.AppendBody( joinSource );
				}
				joinSymbol.sub.AppendBody( s + "\r\n" );
			}
			else if( joinSymbol.binder != null )
			{
				string joinSource = this.TakeComment();
				if( joinSource != null )
				{
					joinSource = joinSource.Replace( "U_K_N_O_W_N ", this.Indent );
					joinSymbol.binder.AppendCode( joinSource );
				}

				joinSymbol.binder.AppendCode( s + "\r\n" );
			}
		}
		else
		{
			this.AppendUnknownLines( s + "\r\n" );
		}
	}

	/// <summary>
	/// 连接代码段
	/// </summary>
	/// <param name="s">连接代码</param>
	public void Append( string s )
	{
		SymbolEntry joinSymbol = this.TypeContext.currentScope;
		if( joinSymbol != null )
		{
			if( joinSymbol.sub != null )
			{
				joinSymbol.sub.AppendBody( s );
			}
			else if( joinSymbol.binder != null )
			{
				joinSymbol.binder.AppendCode( s );
			}
		}
		else
		{
			this.AppendUnknownLines( s );
		}
	}

	/// <summary>
	/// 简化数据类型的名称级别
	/// </summary>
	public string GetAccessName( SymbolEntry cs )
	{
		if( cs.owner == null )
		{
			return cs.qualifiedName;
		}
		if( cs.owner != this )
		{
			if( cs.depth == 1 )
			{
				if( cs.kind != SymbolTable.KindEnum && cs.kind != SymbolTable.KindStruct )
				{
					if( cs.ParentScope != null )
					{
						// When the parent's original name matches the owner unit, the owner's
						// Units path is used. Otherwise the name is built from the owner namespace
						// and the parent name.
						if( MatchesName( cs.ParentScope.originalName, cs.owner.UnitName ) )
						{
							return this.ShortenName( cs.owner.UnitsQualifiedName + "." + cs.qualifiedName, cs.owner );
						}
						else
						{
							return ShortenName( cs.owner.Namespace + "." + cs.ParentScope.qualifiedName + "." + cs.qualifiedName );
						}
					}
					else
					{
						return ShortenName( cs.owner.UnitsQualifiedName + "." + cs.qualifiedName, cs.owner );
					}
				}
				else
				{
					return ShortenName( cs.owner.Namespace + "." + cs.qualifiedName );
				}
			}
			else
			{
				this.ReportError( "Symbol error  :" + cs.qualifiedName + "  " + cs.owner.FileName );
			}
			return cs.qualifiedName;
		}
		else
		{
			// An enum-typed class symbol is always qualified by its parent, as in Color.Red.
			if( cs.dataType != null && cs.kind == SymbolTable.KindClass && cs.dataType.IsEnumType() )
			{
				// 枚举访问
				return cs.ParentScope.qualifiedName + "." + cs.qualifiedName;
			}
			else if( cs.depth == 1 )
			{
				// At global depth, or from a scope that has the same parent, the bare name is
				// enough.
				if( this.TypeContext.GetDepth() == 1 )
				{
					return cs.qualifiedName;
				}
				else if( this.TypeContext.currentScope != null && cs.ParentScope == this.TypeContext.currentScope.ParentScope )
				{
					return cs.qualifiedName;
				}
				else if( cs.kind != SymbolTable.KindEnum && cs.kind != SymbolTable.KindStruct )
				{
					return ShortenName( this.UnitsQualifiedName + "." + cs.qualifiedName, cs.owner );
				}
				else
				{
					return ShortenName( this.Namespace + "." + cs.qualifiedName );
				}
			}
			else if( cs.kind == SymbolTable.KindClass )
			{
				if( cs.ParentScope.kind == SymbolTable.KindEnum || ( cs.dataType != null && cs.dataType.IsEnumType() ) )
				{
					return cs.ParentScope.qualifiedName + "." + cs.qualifiedName;
				}
			}

			return cs.qualifiedName;
		}
	}

	public string UnitKind
	{
		get
		{
			return this.ProjectType;
		}
		set
		{
			this.ProjectType = value;
		}
	}

	/// <summary>
	/// Splits a dotted name at its last dot. For example, "Lib.Core.Utils" gives the namespace
	/// "Lib.Core", the unit name "Utils", and keeps the whole text as the full name. A name without
	/// a dot leaves any earlier namespace in place.
	/// </summary>
	public string UnitName
	{
		get
		{
			return this.unitName;
		}
		set
		{
			this.unitName = value;

			this.fullUnitName = value;
			if( this.unitName == null )
				return;
			int now = this.unitName.LastIndexOf( "." );
			if( now == -1 )
				return;

			this.unitNamespace = this.unitName.Substring( 0, now );
			this.unitName = this.unitName.Substring( now + 1 );
		}
	}

	public string FullUnitName
	{
		get
		{
			if( this.fullUnitName == null )
				return this.unitName;
			return this.fullUnitName;
		}
	}

	/// <summary>
	/// 判断是否符合相同的名字
	/// </summary>
	bool MatchesName( string snu, string cno )
	{
		snu = snu.ToLower();
		cno = cno.ToLower();
		if( snu.Equals( cno ) )
		{
			return true;
		}
		if( snu.EndsWith( "." + cno ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null for this unit's own namespace, which AddAssemblyReference then ignores.
	/// </summary>
	public string StripOwnNamespace( string fullName )
	{
		if( fullName == null )
			return fullName;
		string cd = this.Namespace;
		if( fullName.Equals( cd ) )
		{
			return null;
		}
		return fullName;
	}

	/// <summary>
	/// Strips this unit's namespace prefix. Otherwise, if the other unit is not a namespace root,
	/// it cuts at ".Units.". For example, "Lib.Units.Foo.Bar" adds the using "Lib.Units" and
	/// returns "Foo.Bar".
	/// </summary>
	public string ShortenName( string fullName, IConversionHost ucu )
	{
		if( fullName == null )
		{
			return fullName;
		}
		string cd = this.Namespace;
		if( fullName.StartsWith( cd + "." ) )
		{
			return fullName.Substring( ( cd + "." ).Length );
		}
		if( !ucu.IsNamespaceRoot )
		{
			int fg = fullName.IndexOf( ".Units." );
			if( fg != -1 )
			{
				string si = fullName.Substring( 0, fg + 6 );
				this.AddAssemblyReference( si, null );
				return fullName.Substring( fg + 7 );
			}
		}
		return fullName;
	}

	/// <summary>
	/// Only strips this unit's own namespace prefix and never adds a using.
	/// </summary>
	public string ShortenName( string fullName )
	{
		if( fullName == null )
		{
			return fullName;
		}
		string cd = this.Namespace;
		if( fullName.StartsWith( cd + "." ) )
		{
			return fullName.Substring( ( cd + "." ).Length );
		}
		return fullName;
	}

	public string UnitsNamespace
	{
		get
		{
			return this.Namespace + ".Units";
		}
	}

	public bool IsNamespaceRoot
	{
		get
		{
			// The comparison is case-sensitive and uses the short unit name after any split.
			string cd = this.Namespace;
			string fg = this.unitName;
			return cd.Equals( fg );
		}
	}

	public string UnitsQualifiedName
	{
		get
		{
			return this.Namespace + ".Units."
				+ this.UnitName;
		}
	}

	/// <summary>
	/// Cached on first read. The order is the dotted prefix from UnitName, then the project's
	/// active name, then the full unit name. A later change to the project name does not affect a
	/// cached value.
	/// </summary>
	public string Namespace
	{
		get
		{
			if( this.unitNamespace != null )
			{
				return this.unitNamespace;
			}
			this.unitNamespace = this.project.ActiveProjectName;
			if( this.unitNamespace == null )
			{
				this.unitNamespace = this.FullUnitName;
			}
			return this.unitNamespace;
		}
	}

	/// <summary>
	/// 完成之后删除一些不必要的数据
	/// </summary>
	public void Reset()
	{
		this.ParseResult = null;
		if( this.Usings != null )
		{
			Usings.Clear();
		}
		if( this.emitters != null )
		{
			emitters.Clear();
		}
		this.emitters = null;

		// Hash tables
		if( this.symbolCache != null )
		{
			symbolCache.Clear();
		}
		this.symbolCache = null;

		if( this.classGenerators != null )
		{
			classGenerators.Clear();
		}
		this.classGenerators = null;
	}

	/// <summary>
	/// 把符号转换为访问路径
	/// </summary>
	public void ResolveValue( ref object ot )
	{
		string name = ot.ToString();
		name = name.Trim();
		char keyword = name[0];
		if( char.IsNumber( keyword ) )
			return;
		if( keyword == '"' )
			return;

		ResolvedReference type = this.LookupReference( ot.ToString() );
		if( type != null )
		{
			ReflectedType atD = type.Wrapper;
			if( atD != null )
			{
				bool ref_InterfaceArg = false;
				ot = atD.ResolveAlias( name, ref ref_InterfaceArg );
			}
		}
	}
}
