/*
 * Phase 0 grammar (Parser, UnitConverter.Load): Delphi source files, read whole, to declare the
 * units, types and routines of a project. The tokens come from tokens.inc. An action { ... }
 * here is "case n:" of Parser.cs, n being the rule number yacc gives it (a mid-rule action is its
 * own empty rule, numbered just before the rule that holds it; y.tab.c lists the numbers). The
 * comment in an action names what the C# case does ($k is the k-th symbol of the rule).
 * Regenerate src/Parser.Tables.cs with: python3 001_part/grammar/tables.py Parser
 */

/* operators, weakest first; a dangling else binds to the nearest if */
%nonassoc LOWERTHANELSE
%nonassoc ELSE
%left '=' NE '<' '>' LE GE IN IS
%left '+' '-' OR XOR
%left '*' '/' DIV MOD AND SHL SHR AS
%right NOT UNARY

%%

/* ---- files: program, library, package, unit ---- */

goal
	: module		{ /* builder.EndUnitScope()*/ }
	;

module
	: program_file
	| library_file
	| package_file
	| unit_file
	;

program_file
	: program_head program_uses block DOT
	;

program_head
	: PROGRAM IDENT prog_params ';'	{ /* builder.BeginProgram($2, true)*/ }
	| PROGRAM IDENT ';'		{ /* builder.BeginProgram($2, false)*/ }
	;

prog_params
	: '(' ident_list ')'
	;

library_file
	: library_head program_uses block DOT
	;

library_head
	: LIBRARY IDENT ';'		{ /* builder.BeginLibrary($2)*/ }
	;

/* package: requires and contains lists; conditionals are off while they are read */
package_file
	: package_head { /* preprocessor.ConditionalsEnabled = false*/ } requires_opt contains_opt END DOT
				{ /* preprocessor.ConditionalsEnabled = true*/ }
	;

package_head
	: PACKAGE IDENT ';'		{ /* builder.BeginPackage($2)*/ }
	;

requires_opt
	: /* empty */
	| REQUIRES name_list ';'	{ /* builder.ProcessUsesClauses()*/ }
	;

contains_opt
	: /* empty */
	| CONTAINS path_list ';'	{ /* builder.ProcessUsesClauses()*/ }
	;

unit_file
	: unit_head INTERFACE unit_uses intf_decls IMPLEMENTATION unit_uses impl_decls unit_end DOT
	;

unit_head
	: UNIT IDENT ';'		{ /* builder.BeginUnit($2)*/ }
	| UNIT IDENT unit_hints ';'	{ /* builder.BeginUnit($2)*/ }
	;

/* "platform" etc. after the unit name are plain names here */
unit_hints
	: hint
	| IDENT
	| unit_hints hint
	| unit_hints IDENT
	;

unit_end
	: END
	| BEGIN stmt_list END
	| INITIALIZATION stmt_list END
	| INITIALIZATION stmt_list FINALIZATION stmt_list END
	;

/* ---- uses clauses: the names go to the formatter, ProcessUsesClauses takes them ---- */

program_uses
	: /* empty */
	| USES path_list ';'		{ /* builder.ProcessUsesClauses()*/ }
	;

unit_uses
	: /* empty */
	| USES name_list ';'		{ /* builder.ProcessUsesClauses()*/ }
	;

/* unit names */
name_list
	: name_item			{ /* PushIndex(0)*/ }
	| name_list ',' name_item	{ /* PushIndex(PopIndex())*/ }
	;

name_item
	: IDENT				{ /* builder.RegisterTypeArgument($1)*/ }
	;

/* unit names with optional "in 'path'" */
path_list
	: path_item			{ /* PushIndex(0)*/ }
	| path_list ',' path_item	{ /* PushIndex(PopIndex())*/ }
	;

path_item
	: IDENT				{ /* builder.RegisterTypeArgument($1)*/ }
	| IDENT IN STRINGCONST		{ /* builder.RegisterTypePair($1, $3)*/ }
	;

/* a counted list of names (program parameters) */
ident_list
	: ident_item			{ /* PushIndex(0)*/ }
	| ident_list ',' ident_item	{ /* PushIndex(PopIndex())*/ }
	;

ident_item
	: IDENT				{ /* builder.RegisterTypeArgument($1)*/ }
	;

/* plain name lists, not counted */
names
	: IDENT
	| names ',' IDENT
	;

/* ---- declaration sections ---- */

intf_decls
	: /* empty */
	| intf_decls intf_decl
	;

intf_decl
	: const_section
	| type_section
	| var_section
	| attribute
	| intf_routine
	;

impl_decls
	: /* empty */
	| impl_decls impl_decl
	;

impl_decl
	: const_section
	| type_section
	| var_section
	| attribute
	| label_section
	| exports_section
	| routine_decl
	;

label_section
	: LABEL label_list ';'
	;

label_list
	: label
	| label_list ',' label
	;

label
	: IDENT
	| NUMBER
	;

/* library exports: the words name, index and resident are directives here */
exports_section
	: EXPORTS { /* preprocessor.ExpectingDirective = true*/ } export_list ';'
				{ /* preprocessor.ExpectingDirective = false*/ }
	;

export_list
	: export_item
	| export_list ',' export_item
	;

export_item
	: IDENT params_opt export_opts
	;

export_opts
	: /* empty */
	| export_opts NAME expr
	| export_opts INDEX expr
	| export_opts RESIDENT
	;

/* const and resourcestring */
const_section
	: CONST const_decls
	| RESOURCESTRING const_decls
	;

const_decls
	: const_decl
	| const_decls const_decl
	;

const_decl
	: IDENT '=' expr ';'
	| IDENT ':' type_spec '=' typed_const ';'
	;

typed_const
	: expr
	| '(' ')'
	| '(' const_list ')'
	| '(' rec_consts ')'
	| '(' rec_consts ';' ')'
	;

const_list
	: typed_const ',' typed_const
	| const_list ',' typed_const
	;

rec_consts
	: IDENT ':' typed_const
	| rec_consts ';' IDENT ':' typed_const
	;

/* var and threadvar */
var_section
	: VAR var_decls
	| THREADVAR var_decls
	;

var_decls
	: var_decl
	| var_decls var_decl
	;

var_decl
	: names ':' type_spec var_init hints ';'
	;

var_init
	: /* empty */
	| ABSOLUTE expr
	| '=' typed_const
	;

hints
	: /* empty */
	| hint_list
	;

hint_list
	: hint
	| hint_list hint
	;

hint
	: PLATFORM
	| DEPRECATED
	| DEPRECATED STRINGCONST
	| LIBRARY
	| EXPERIMENTAL
	;

/* ---- type declarations: each one is a scope; visibility words are tokens inside ---- */

type_section
	: TYPE type_decls
	;

type_decls
	: type_decl
	| type_decls type_decl
	;

type_decl
	: type_decl_head type_spec hints ';'
		{ /* builder.parseMode = -1; builder.ResetDeclarationState(); preprocessor.PushSkipState(false)*/ }
	| type_decl_head TYPE type_spec ';'
		{ /* builder.parseMode = -1; builder.ResetDeclarationState(); preprocessor.PushSkipState(false)*/ }
	| attribute
	;

type_decl_head
	: gen_name '='			{ /* builder.BeginTypeDeclaration($1); preprocessor.PushSkipState(true)*/ }
	;

/* a type reference */
type_ref
	: IDENT
	| IDENT GENERICLT type_list GENERICGT
	;

named_type
	: type_ref
	| STRING
	| FILE
	;

type_list
	: type_spec
	| type_list ',' type_spec
	;

type_spec
	: named_type
	| STRING '[' expr ']'
	| FILE OF type_spec
	| simple_expr DOTDOT simple_expr
	| '(' enum_list ')'
	| '^' type_ref
	| SET OF type_spec
	| PACKED SET OF type_spec
	| array_type
	| PACKED array_type
	| record_type
	| class_type
	| CLASS OF type_ref
	| object_type
	| intf_type
	| helper_type
	| proc_type
	;

enum_list
	: enum_item
	| enum_list ',' enum_item
	;

enum_item
	: IDENT
	| IDENT '=' expr
	;

array_type
	: ARRAY '[' index_list ']' OF type_spec
	| ARRAY OF type_spec
	| ARRAY OF CONST
	;

index_list
	: type_spec
	| index_list ',' type_spec
	;

/* records: fields, methods and a variant part; 215 leaves an anonymous record's scope */
record_type
	: record_key members variant_opt END	{ /* builder.PushCurrentSymbol()*/ }
	;

record_key
	: RECORD			{ /* builder.parseMode = 1; builder.pendingKind = 5; builder.BeginRecord()*/ }
	| PACKED RECORD			{ /* builder.parseMode = 1; builder.pendingKind = 5; builder.BeginRecord()*/ }
	;

variant_opt
	: /* empty */
	| variant_part
	;

variant_part
	: CASE IDENT ':' type_ref OF variants
	| CASE type_ref OF variants
	;

variants
	: variant
	| variants ';' variant
	| variants ';'
	;

variant
	: case_labels ':' '(' variant_fields ')'
	;

variant_fields
	: /* empty */
	| variant_fields field_decl
	| variant_fields variant_part
	;

/* classes: "class", "class abstract/sealed", "class helper for", heritage, members */
class_type
	: class_key heritage_opt members END	{ /* preprocessor.ExpectingDirective = false*/ }
	| class_key heritage_opt
	;

class_key
	: CLASS { /* builder.parseMode = 1; builder.pendingKind = 1; builder.BeginClassBody()*/ } class_mod
	| CLASS HELPER heritage_opt FOR type_ref
		{ /* builder.parseMode = 1; builder.pendingKind = 1; builder.BeginClassBody()*/ }
	;

class_mod
	: /* empty */
	| ABSTRACT			{ /* builder.ApplyRecordVisibility(NameToken)*/ }
	| SEALED			{ /* builder.ApplyRecordVisibility(LiteralToken)*/ }
	;

heritage_opt
	: /* empty */
	| '(' type_list ')'
	;

helper_type
	: RECORD HELPER FOR type_ref
		{ /* builder.parseMode = 1; builder.pendingKind = 1; builder.BeginClassBody()*/ }
	  members END
	;

object_type
	: object_key heritage_opt members END
	;

object_key
	: OBJECT			{ /* builder.parseMode = 1; builder.pendingKind = 2; builder.BeginClassBody()*/ }
	| PACKED OBJECT			{ /* builder.parseMode = 1; builder.pendingKind = 2; builder.BeginClassBody()*/ }
	;

/* interface and dispinterface types */
intf_type
	: intf_key heritage_opt guid_opt intf_members END
	| intf_key
	;

intf_key
	: INTERFACE			{ /* builder.parseMode = 2; builder.pendingKind = 3; builder.BeginClassBody()*/ }
	| DISPINTERFACE			{ /* builder.parseMode = 2; builder.pendingKind = 3; builder.BeginClassBody()*/ }
	;

guid_opt
	: /* empty */
	| '[' expr ']'
	;

intf_members
	: /* empty */
	| intf_members intf_member
	;

intf_member
	: member_head			{ /* builder.CloseFrame(); preprocessor.ExpectingDirective = false*/ }
	| property_decl
	| attribute
	;

/* members of classes, objects and records */
members
	: /* empty */
	| members member
	;

member
	: visibility
	| attribute
	| field_decl
	| class_opt member_head		{ /* builder.CloseFrame(); preprocessor.ExpectingDirective = false*/ }
	| class_opt property_decl
	| class_opt method_resolution ';'
	| VAR
	| CLASS VAR
	| CONST const_decls
	| TYPE type_decls
	;

class_opt
	: /* empty */
	| CLASS
	;

visibility
	: PUBLISHED			{ /* builder.Visibility = 8*/ }
	| PUBLIC			{ /* builder.Visibility = 1*/ }
	| PROTECTED			{ /* builder.Visibility = 4*/ }
	| STRICT PROTECTED		{ /* builder.Visibility = 4*/ }
	| PRIVATE			{ /* builder.Visibility = 2*/ }
	| STRICT PRIVATE		{ /* builder.Visibility = 2*/ }
	| AUTOMATED			{ /* builder.Visibility = 16*/ }
	;

/* a field; a missing ';' before "end" or ")" is put in */
field_decl
	: names ':' type_spec hints { /* if (preprocessor.EnsureToken(';')) token = -1*/ } ';'
	;

/* procedure IFoo.Bar = Baz */
method_resolution
	: PROCEDURE IDENT '=' IDENT	{ /* builder.BindMethodImplementation($2, $4)*/ }
	| FUNCTION IDENT '=' IDENT	{ /* builder.BindMethodImplementation($2, $4)*/ }
	;

/* a method heading with its directives, in a class or an interface type */
member_head
	: routine_heading { /* if (preprocessor.TryReadDirective()) token = -1*/ } dir_tail
	;

/* properties: read, write etc. are specifiers after the type */
property_decl
	: PROPERTY IDENT prop_params prop_type { /* if (preprocessor.TryReadSpecifier()) token = -1*/ }
	  prop_specs { /* if (preprocessor.EnsureToken(';')) token = -1*/ } ';' prop_default
				{ /* preprocessor.ExpectingSpecifier = false*/ }
	;

prop_params
	: /* empty */
	| '[' param_list ']'
	;

prop_type
	: /* empty */
	| ':' named_type
	;

prop_specs
	: /* empty */
	| prop_specs prop_spec
	;

prop_spec
	: READ expr
	| WRITE expr
	| STORED expr
	| DEFAULT expr
	| NODEFAULT
	| INDEX expr
	| IMPLEMENTS type_list
	| READONLY
	| WRITEONLY
	| DISPID expr
	;

prop_default
	: /* empty */
	| DEFAULT ';'
	;

/* ---- routines ---- */

/* generic parameters of a declared name: <T; K, V: class> */
gen_name
	: IDENT				{ /* lookahead = $1*/ }
	| IDENT gen_part		{ /* lookahead = $1; lookahead.IsPrivate = true*/ }
	;

gen_part
	: GENERICLT gen_groups GENERICGT
	;

gen_groups
	: gen_group			{ /* PushCount(0)*/ }
	| gen_groups ';' gen_group	{ /* PushCount(PopCount())*/ }
	;

gen_group
	: gen_ids
	| gen_ids ':' constraints	{ /* builder.SetTypeAncestor($3)*/ }
	;

constraints
	: constraint
	| constraints ',' constraint
	;

constraint
	: CLASS				{ /* lookahead.Name = "class"*/ }
	| RECORD			{ /* lookahead.Name = "struct"*/ }
	| IDENT				{ /* lookahead = $1*/ }
	| CONSTRUCTOR
	;

gen_ids
	: gen_id			{ /* PushIndex(0)*/ }
	| gen_ids ',' gen_id		{ /* PushIndex(PopIndex())*/ }
	;

gen_id
	: IDENT				{ /* builder.RegisterTypeArgument($1)*/ }
	;

routine_name
	: gen_name			{ /* lookahead = $1*/ }
	| routine_name DOT gen_name	{ /* lookahead = builder.ComposeGenericTypeName($1, $3)*/ }
	;

/* the kind given to LoadSymbolDeclaration: 1 function, 2 procedure, 3 constructor,
   4 destructor, 5 operator */
routine_start
	: FUNCTION routine_name		{ /* builder.LoadSymbolDeclaration($2, 1)*/ }
	| PROCEDURE routine_name	{ /* builder.LoadSymbolDeclaration($2, 2)*/ }
	| CONSTRUCTOR routine_name	{ /* builder.LoadSymbolDeclaration($2, 3)*/ }
	| DESTRUCTOR routine_name	{ /* builder.LoadSymbolDeclaration($2, 4)*/ }
	| OPERATOR routine_name		{ /* builder.LoadSymbolDeclaration($2, 5)*/ }
	;

routine_heading
	: routine_start params_opt result_opt
	;

result_opt
	: /* empty */
	| ':' named_type
	;

params_opt
	: /* empty */
	| '(' ')'
	| '(' param_list ')'
	;

param_list
	: param
	| param_list ';' param
	;

param
	: param_mod names
	| param_mod names ':' param_type
	| param_mod names ':' param_type '=' expr
	;

param_mod
	: /* empty */
	| VAR
	| CONST
	| OUT
	;

param_type
	: named_type
	| ARRAY OF named_type
	| ARRAY OF CONST
	;

/* directives after a heading. TryReadDirective took the ';' before the first one away, so
   ';' and directives come in any order */
dir_tail
	: ';'
	| directive
	| dir_tail ';'
	| dir_tail directive
	;

directive
	: plain_directive
	| OVERRIDE			{ /* builder.MarkFrameBreak()*/ }
	| ABSTRACT			{ /* builder.MarkFrameReturned()*/ }
	| virtual			{ /* builder.MarkFrameContinue()*/ }
	| FORWARD			{ /* builder.MarkFrameRaised()*/ }
	| EXTERNAL external_opts	{ /* builder.MarkFrameExited()*/ }
	| MESSAGE expr
	| DISPID expr
	| INLINE
	| OVERLOAD
	| REINTRODUCE
	| STATIC
	| FINAL
	| ASSEMBLER
	| EXPORT
	| PLATFORM
	| DEPRECATED
	| DEPRECATED STRINGCONST
	| LIBRARY
	| EXPERIMENTAL
	| UNSAFE
	| LOCAL
	;

virtual
	: VIRTUAL
	| DYNAMIC
	;

/* calling conventions, also allowed after procedural types */
plain_directive
	: STDCALL
	| CDECL
	| PASCAL
	| REGISTER
	| SAFECALL
	| WINAPI
	| FAR
	| NEAR
	| VARARGS
	;

external_opts
	: /* empty */
	| simple_expr
	| external_opts NAME simple_expr
	| external_opts INDEX simple_expr
	| external_opts DELAYED
	;

/* a routine declared in an interface section */
intf_routine
	: routine_heading { /* if (preprocessor.TryReadDirective()) token = -1*/ } dir_tail
				{ /* builder.CloseFrame(); preprocessor.ExpectingDirective = false*/ }
	;

/* a routine with its body; an external or forward one gets (* NOBODY *) in place of it */
routine_decl
	: impl_head body_start block ';'		{ /* builder.CompleteFrameAndContinue()*/ }
	| impl_head body_start NOBODY			{ /* builder.CompleteFrameAndContinue()*/ }
	| class_impl_head class_body_start block ';'	{ /* builder.CompleteFrameAndContinue()*/ }
	| class_impl_head class_body_start NOBODY	{ /* builder.CompleteFrameAndContinue()*/ }
	;

impl_head
	: routine_heading { /* if (preprocessor.TryReadDirective()) token = -1*/ } dir_tail
				{ /* if (builder.ShouldAbortFrame(preprocessor)) token = -1*/ }
	;

class_impl_head
	: CLASS routine_heading { /* if (preprocessor.TryReadDirective()) token = -1*/ } dir_tail
				{ /* if (builder.ShouldAbortFrame(preprocessor)) token = -1*/ }
	;

body_start
	: /* empty */			{ /* preprocessor.ExpectingDirective = false*/ }
	;

class_body_start
	: /* empty */			{ /* preprocessor.ExpectingDirective = false*/ }
	;

block
	: impl_decls compound_stmt
	| impl_decls ASM
	;

/* an anonymous method, in an expression */
anon_method
	: PROCEDURE params_opt block
	| FUNCTION params_opt ':' named_type block
	;

/* attributes before a declaration or a member: [Name], [Name(args)], [A, B], [assembly: Name];
   the arguments are expressions, then Name := expression */
attribute
	: '[' attr_items ']'
	| '[' IDENT ':' attr_items ']'
	;

attr_items
	: attr_item
	| attr_items ',' attr_item
	;

attr_item
	: attr_name attr_args
	;

attr_name
	: IDENT
	| attr_name DOT IDENT
	;

attr_args
	: /* empty */
	| '(' ')'
	| '(' attr_values ')'
	;

attr_values
	: attr_positional
	| attr_named_list
	| attr_positional ',' attr_named_list
	;

attr_positional
	: expr
	| attr_positional ',' expr
	;

attr_named_list
	: attr_named
	| attr_named_list ',' attr_named
	;

attr_named
	: IDENT ASSIGN expr
	;

/* procedural types: directives after them take the ';' of the declaration, which is put back */
proc_type
	: proc_type_head { /* if (preprocessor.TryReadDirective()) token = -1*/ } proc_type_tail
	;

proc_type_head
	: PROCEDURE params_opt
	| FUNCTION params_opt ':' named_type
	| proc_type_head OF OBJECT
	| REFERENCE TO proc_type_head
	| IDENT TO proc_type_head
	;

proc_type_tail
	: /* empty */			{ /* preprocessor.ExpectingDirective = false*/ }
	| proc_type_dirs_end		{ /* if (preprocessor.InsertToken(';')) token = -1*/ }
	;

proc_type_dirs_end
	: proc_type_dirs		{ /* preprocessor.ExpectingDirective = false*/ }
	;

proc_type_dirs
	: plain_directive ';'
	| proc_type_dirs plain_directive ';'
	;

/* ---- statements ---- */

compound_stmt
	: BEGIN stmt_list END
	;

stmt_list
	: stmt				{ /* charReader.Diagnostics()*/ }
	| stmt_list ';' stmt
	;

stmt
	: /* empty */
	| label ':' stmt
	| designator
	| designator ASSIGN expr
	| INHERITED
	| GOTO label
	| compound_stmt
	| ASM
	| IF expr THEN stmt %prec LOWERTHANELSE
	| IF expr THEN stmt ELSE stmt
	| case_stmt
	| FOR IDENT ASSIGN expr TO expr DO stmt
	| FOR IDENT ASSIGN expr DOWNTO expr DO stmt
	| FOR IDENT IN expr DO stmt
	| WHILE expr DO stmt
	| REPEAT stmt_list UNTIL expr
	| WITH expr_list DO stmt
	| TRY stmt_list EXCEPT except_part END
	| TRY stmt_list FINALLY stmt_list END
	| raise_stmt
	;

case_stmt
	: CASE expr OF case_items END
	| CASE expr OF case_items ';' END
	| CASE expr OF case_items ELSE stmt_list END
	| CASE expr OF case_items ';' ELSE stmt_list END
	;

case_items
	: case_item
	| case_items ';' case_item
	;

case_item
	: case_labels ':' stmt
	;

case_labels
	: case_label
	| case_labels ',' case_label
	;

case_label
	: expr
	| expr DOTDOT expr
	;

except_part
	: stmt_list
	| handlers
	| handlers ';'
	| handlers ELSE stmt_list
	| handlers ';' ELSE stmt_list
	;

handlers
	: handler
	| handlers ';' handler
	;

handler
	: ON IDENT ':' type_ref DO stmt
	| ON type_ref DO stmt
	;

/* "at" is a keyword only while a raise statement is read */
raise_stmt
	: RAISE { /* preprocessor.IsInterfaceSection = true*/ } raise_tail
				{ /* preprocessor.IsInterfaceSection = false*/ }
	;

raise_tail
	: /* empty */
	| expr
	| expr AT expr
	;

/* ---- expressions ---- */

expr_list
	: expr
	| expr_list ',' expr
	;

expr
	: simple_expr
	| expr '=' expr
	| expr NE expr
	| expr '<' expr
	| expr '>' expr
	| expr LE expr
	| expr GE expr
	| expr IN expr
	| expr IS expr
	;

simple_expr
	: factor
	| simple_expr '+' simple_expr
	| simple_expr '-' simple_expr
	| simple_expr OR simple_expr
	| simple_expr XOR simple_expr
	| simple_expr '*' simple_expr
	| simple_expr '/' simple_expr
	| simple_expr DIV simple_expr
	| simple_expr MOD simple_expr
	| simple_expr AND simple_expr
	| simple_expr SHL simple_expr
	| simple_expr SHR simple_expr
	| simple_expr AS simple_expr
	| '-' simple_expr %prec UNARY
	| '+' simple_expr %prec UNARY
	| NOT simple_expr
	;

factor
	: designator
	| '@' designator
	| NUMBER
	| STRINGCONST
	| NIL
	| TRUE
	| FALSE
	| '[' ']'
	| '[' set_items ']'
	| STRING '(' expr ')'
	| anon_method
	;

set_items
	: set_item
	| set_items ',' set_item
	;

set_item
	: expr
	| expr DOTDOT expr
	;

designator
	: IDENT
	| IDENT GENERICLT type_list GENERICGT
	| INHERITED IDENT
	| '(' expr ')'
	| designator DOT IDENT
	| designator '[' expr_list ']'
	| designator '^'
	| designator '(' ')'
	| designator '(' args ')'
	;

args
	: arg
	| args ',' arg
	;

arg
	: expr
	| expr ':' expr
	| expr ':' expr ':' expr
	;
