/*
 * Phase 2 (YaccParser, UnitConverter.Convert): the pass whose actions emit the C#.
* Each action holds only a marker (a comment with a number): it is the case of YaccParser's switch that runs for the
 * rule. The token stream is the one phase 0 left (directives retyped, ';' before a directive
 * removed, '<' of type arguments made GENERICLT), so ';' between heading directives is optional.
 */
%nonassoc LOWER_THAN_ELSE
%nonassoc ELSE

%start goal
%%

goal		: file_body { /*1*/ }
		;

file_body	: program_file
		| unit_file
		| library_file
		| package_file
		;

/* ---- program, library, package ---- */

program_file	: program_head uses_opt decl_sections main_block DOT { /*41*/ }
		;

program_head	: PROGRAM IDENT '(' prog_params ')' ';' { /*34*/ }
		| PROGRAM IDENT ';' { /*35*/ }
		;

prog_params	: prog_param { /*38*/ }
		| prog_params ',' prog_param { /*39*/ }
		;

prog_param	: IDENT { /*40*/ }
		;

main_block	: BEGIN stmt_list END
		| ASM
		;

library_file	: library_head uses_opt decl_sections main_block DOT { /*15*/ }
		| library_head uses_opt decl_sections END DOT { /*493*/ }
		;

library_head	: LIBRARY IDENT ';' { /*14*/ }
		;

package_file	: package_head requires_opt contains_opt END DOT
		;

package_head	: PACKAGE qualident ';' { /*7*/ }
		;

requires_opt	:
		| REQUIRES unit_list ';'
		;

contains_opt	:
		| CONTAINS uses_list ';'
		;

unit_list	: qualident
		| unit_list ',' qualident
		;

/* ---- unit ---- */

unit_file	: unit_head interface_part implementation_part unit_end DOT
		;

unit_head	: UNIT qualident ';' { /*58*/ }
		| UNIT qualident hint_list ';' { /*59*/ }
		;

interface_part	: INTERFACE uses_opt int_decls
		;

implementation_part : IMPLEMENTATION uses_opt decl_sections
		;

unit_end	: END
		| init_kw stmt_list END { /*65*/ }
		| init_kw stmt_list final_kw stmt_list END { /*66*/ }
		| unit_begin stmt_list END { /*67*/ }
		;

unit_begin	: BEGIN { /*69*/ }
		;

init_kw		: INITIALIZATION { /*70*/ }
		;

final_kw	: FINALIZATION { /*71*/ }
		;

uses_opt	:
		| USES uses_list ';'
		;

uses_list	: uses_item
		| uses_list ',' uses_item
		;

uses_item	: qualident
		| qualident IN STRINGCONST
		;

/* ---- declarations ---- */

int_decls	:
		| int_decls int_decl
		;

int_decl	: const_section
		| type_section
		| var_section
		| routine_head dir_seq { /*111*/ }
		| routine_head dir_seq nobody_dir dir_seq { /*305*/ }
		| attribute
		;

decl_sections	:
		| decl_sections decl_section
		;

decl_section	: label_section
		| const_section
		| type_section
		| var_section
		| routine_impl
		| exports_section
		| attribute
		| error ';'
		;

label_section	: LABEL label_list ';'
		;

label_list	: label_id
		| label_list ',' label_id
		;

label_id	: IDENT { /*141*/ }
		| NUMBER { /*142*/ }
		;

exports_section	: EXPORTS export_list ';'
		;

export_list	: export_item
		| export_list ',' export_item
		;

export_item	: qualident
		| qualident NAME const_expr { /*181*/ }
		| qualident INDEX const_expr { /*181*/ }
		;

/* const and resourcestring */

const_section	: CONST const_decls
		| RESOURCESTRING rs_decls
		;

const_decls	: const_decl
		| const_decls const_decl
		;

const_decl	: const_def hints_opt ';'
		| const_tdef hints_opt ';'
		;

const_def	: IDENT '=' const_expr { /*118*/ }
		;

const_tdef	: IDENT ':' type_def '=' typed_const { /*119*/ }
		;

rs_decls	: rs_decl
		| rs_decls rs_decl
		;

rs_decl		: rs_def ';'
		;

rs_def		: IDENT '=' const_expr { /*98*/ }
		;

hints_opt	:
		| hint_list
		;

hint_list	: hint
		| hint_list hint
		;

hint		: PLATFORM
		| DEPRECATED
		| DEPRECATED STRINGCONST
		| EXPERIMENTAL
		| LIBRARY
		;

/* type */

type_section	: TYPE type_decls
		;

type_decls	: type_decl
		| type_decls type_decl
		;

type_decl	: type_head type_def ';' { /*175*/ }
		| type_head type_def dir_list ';' { /*176*/ }
		| type_head TYPE type_def ';'
		| ';'
		| attribute
		;

type_head	: gen_name '=' { /*177*/ }
		;

/* a declared name with its type parameters, <T; K, V: class>; its value is the name's */
gen_name	: IDENT { /*722*/ }
		| IDENT gen_part { /*723*/ }
		;

gen_part	: GENERICLT gen_groups GENERICGT
		;

gen_groups	: gen_group
		| gen_groups ';' gen_group
		;

gen_group	: gen_ids
		| gen_ids ':' gen_constraints
		;

gen_ids		: IDENT
		| gen_ids ',' IDENT
		;

gen_constraints	: gen_constraint
		| gen_constraints ',' gen_constraint
		;

gen_constraint	: qualident
		| CLASS
		| RECORD
		| CONSTRUCTOR
		;

type_def	: type_ref
		| subrange_type
		| enum_type
		| set_type
		| array_type
		| file_type
		| string_type
		| pointer_type
		| proc_type
		| struct_type
		| PACKED packed_struct { /*182*/ }
		| PACKED set_type { /*183*/ }
		| PACKED array_type { /*184*/ }
		;

/* "packed object" has its own keyword rule */
packed_struct	: class_type
		| record_type
		| interface_type
		;

type_ref	: simple_type_ref
		| simple_type_ref GENERICLT gen_args GENERICGT { /*187*/ }
		;

simple_type_ref	: qualident { /*193*/ }
		| STRING { /*231*/ }
		| FILE { /*230*/ }
		;

gen_args	: type_ref { /*708*/ }
		| gen_args ',' type_ref { /*709*/ }
		;

string_type	: string_kw '[' const_expr ']' { /*228*/ }
		;

string_kw	: STRING { /*231*/ }
		;

file_type	: FILE OF type_ref { /*229*/ }
		;

pointer_type	: '^' qualident { /*194*/ }
		;

subrange_type	: const_simple DOTDOT const_simple { /*189*/ }
		;

enum_type	: '(' enum_list ')' { /*190*/ }
		| '(' IDENT ')' { /*191*/ }
		| '(' enum_value ')' { /*192*/ }
		;

enum_list	: enum_item ',' enum_item
		| enum_list ',' enum_item
		;

enum_item	: IDENT
		| enum_value
		;

enum_value	: IDENT '=' const_expr { /*199*/ }
		;

set_type	: SET OF type_def { /*185*/ }
		;

array_type	: ARRAY '[' index_list ']' OF type_def { /*207*/ }
		| ARRAY OF type_def { /*205*/ }
		| ARRAY OF CONST { /*206*/ }
		;

index_list	: index_type { /*210*/ }
		| index_list ',' index_type { /*211*/ }
		;

index_type	: const_expr
		| subrange_type
		;

proc_type	: PROCEDURE params_opt of_object_opt { /*208*/ }
		| FUNCTION params_opt ':' type_ref of_object_opt { /*204*/ }
		| REFERENCE TO PROCEDURE params_opt
		| REFERENCE TO FUNCTION params_opt ':' type_ref
		;

of_object_opt	:
		| OF OBJECT
		;

struct_type	: class_type
		| record_type
		| object_type
		| interface_type
		;

class_type	: class_kw heritage_opt class_body
		| CLASS OF qualident
		| class_helper heritage_opt FOR qualident members END
		;

class_kw	: CLASS { /*260*/ }
		| CLASS ABSTRACT { /*261*/ }
		| CLASS SEALED { /*262*/ }
		;

class_helper	: CLASS HELPER { /*263*/ }
		;

heritage_opt	:
		| heritage
		;

heritage	: '(' gen_args ')' { /*274*/ }
		;

object_type	: object_kw heritage_opt members END
		;

object_kw	: OBJECT { /*267*/ }
		| PACKED OBJECT { /*268*/ }
		;

interface_type	: intf_kw intf_heritage_opt guid_opt class_body
		;

intf_kw		: INTERFACE { /*373*/ }
		| DISPINTERFACE { /*380*/ }
		;

intf_heritage_opt :
		| '(' gen_args ')' { /*375*/ }
		;

guid_opt	:
		| '[' const_expr ']' { /*399*/ }
		;

record_type	: record_kw field_list END { /*213*/ }
		| record_kw field_list variant_part END { /*213*/ }
		;

record_kw	: RECORD { /*212*/ }
		;

field_list	:
		| field_decls
		;

field_decls	: field_decl
		| field_decls ';'
		| field_decls ';' field_decl
		;

field_decl	: field_ids ':' type_def hints_opt { /*297*/ }
		;

field_ids	: field_id { /*396*/ }
		| field_ids ',' field_id { /*397*/ }
		;

field_id	: IDENT { /*398*/ }
		;

variant_part	: CASE IDENT ':' type_ref OF variants
		| CASE type_ref OF variants
		;

variants	: variant
		| variants ';' variant
		| variants ';'
		;

variant		: case_consts ':' '(' field_list ')'
		| case_consts ':' '(' field_list variant_part ')'
		;

case_consts	: const_expr
		| case_consts ',' const_expr
		;

/* class, object, interface members */

members		:
		| members member
		;

class_body	:
		| members END
		;

member		: visibility
		| attribute
		| field_ids ':' type_def hints_opt ';' { /*296*/ }
		| routine_head dir_seq { /*303*/ }
		| routine_head '=' qualident ';' { /*306*/ }
		| property_decl
		| CONST
		| const_def hints_opt ';'
		| VAR
		| CLASS VAR
		| DEFAULT ';'
		;

visibility	: PRIVATE
		| PROTECTED
		| PUBLIC
		| PUBLISHED
		| AUTOMATED
		| STRICT PRIVATE
		| STRICT PROTECTED
		;

property_decl	: prop_head prop_iface prop_specs ';' { /*295*/ }
		;

prop_head	: PROPERTY IDENT { /*321*/ }
		| CLASS PROPERTY IDENT { /*322*/ }
		;

prop_iface	:
		| ':' type_ref { /*178*/ }
		| '[' prop_params ']' ':' type_ref { /*179*/ }
		;

prop_params	: prop_param
		| prop_params ';' prop_param
		;

prop_param	: prop_ids ':' type_ref { /*334*/ }
		| CONST prop_ids ':' type_ref { /*334*/ }
		| VAR prop_ids ':' type_ref { /*334*/ }
		| OUT prop_ids ':' type_ref { /*334*/ }
		;

prop_ids	: IDENT
		| prop_ids ',' IDENT
		;

prop_specs	:
		| prop_specs prop_spec
		;

prop_spec	: READ qualident { /*364*/ }
		| WRITE qualident { /*359*/ }
		| INDEX const_expr { /*328*/ }
		| DISPID const_expr { /*328*/ }
		| DEFAULT const_expr { /*356*/ }
		| STORED const_expr { /*352*/ }
		| NODEFAULT { /*354*/ }
		| READONLY { /*351*/ }
		| WRITEONLY { /*353*/ }
		| IMPLEMENTS impl_list { /*355*/ }
		;

impl_list	: qualident
		| impl_list ',' qualident
		;

/* var */

var_section	: VAR var_decls
		| THREADVAR var_decls
		;

var_decls	: var_decl ';'
		| var_decls var_decl ';'
		| var_decls ';'
		;

var_decl	: var_ids ':' type_def '=' typed_const { /*390*/ }
		| var_ids ':' type_def hint_list '=' typed_const { /*391*/ }
		| var_ids ':' type_def var_tail { /*392*/ }
		| var_ids ':' type_def { /*393*/ }
		;

var_tail	: ABSOLUTE qualident { /*394*/ }
		| hint_list
		;

var_ids		: var_id { /*298*/ }
		| var_ids ',' var_id { /*299*/ }
		;

var_id		: IDENT { /*300*/ }
		;

/* routines */

routine_impl	: routine_head dir_seq local_sections BEGIN stmt_list END ';' { /*406*/ }
		| routine_head dir_seq local_sections ASM ';' { /*407*/ }
		| routine_head dir_seq nobody_dir dir_seq { /*302*/ }
		| routine_head dir_seq nobody_dir { /*302*/ }
		;

/* the declarations of a routine; a routine declared in them is nested */
local_sections	:
		| local_sections local_section
		;

local_section	: label_section
		| const_section
		| type_section
		| var_section
		| nested_impl
		| attribute
		| error ';'
		;

nested_impl	: routine_head dir_seq local_sections BEGIN stmt_list END ';' { /*413*/ }
		| routine_head dir_seq local_sections ASM ';' { /*414*/ }
		| routine_head dir_seq nobody_dir dir_seq { /*302*/ }
		| routine_head dir_seq nobody_dir { /*302*/ }
		;

routine_head	: proc_name params_opt
		| func_name params_opt ':' type_ref
		| func_name params_opt
		| CLASS proc_name params_opt
		| CLASS func_name params_opt ':' type_ref
		| CLASS func_name params_opt
		;

proc_name	: PROCEDURE routine_name { /*423*/ }
		| CONSTRUCTOR routine_name { /*247*/ }
		| DESTRUCTOR routine_name { /*250*/ }
		;

func_name	: FUNCTION routine_name { /*426*/ }
		| OPERATOR routine_name { /*427*/ }
		;

routine_name	: gen_name { /*724*/ }
		| routine_name DOT gen_name { /*725*/ }
		;

params_opt	:
		| '(' ')'
		| '(' param_list ')'
		;

param_list	: param
		| param_list ';' param
		;

param		: param_ids ':' param_type param_default { /*499*/ }
		| VAR param_ids ':' param_type { /*500*/ }
		| OUT param_ids ':' param_type { /*501*/ }
		| VAR param_ids { /*502*/ }
		| OUT param_ids { /*503*/ }
		| CONST param_ids { /*506*/ }
		| CONST param_ids ':' param_type param_default { /*507*/ }
		;

param_default	: { /*511*/ }
		| '=' const_expr { /*512*/ }
		;

param_ids	: param_id { /*513*/ }
		| param_ids ',' param_id { /*514*/ }
		;

param_id	: IDENT { /*515*/ }
		;

param_type	: type_ref
		| ARRAY OF type_ref { /*516*/ }
		| ARRAY OF CONST
		;

/* directives: ';' before one is optional (phase 0 removes it) */

dir_seq		: ';'
		| directive
		| dir_seq ';'
		| dir_seq directive
		;

dir_list	: directive
		| dir_list directive
		| dir_list ';' directive
		;

directive	: OVERLOAD
		| VIRTUAL
		| OVERRIDE
		| ABSTRACT
		| DYNAMIC
		| REINTRODUCE
		| STATIC
		| FINAL
		| INLINE
		| ASSEMBLER
		| STDCALL
		| CDECL
		| PASCAL
		| REGISTER
		| SAFECALL
		| WINAPI
		| EXPORT
		| FAR
		| NEAR
		| LOCAL
		| VARARGS
		| UNSAFE
		| DELAYED
		| RESIDENT
		| SEALED
		| PLATFORM
		| EXPERIMENTAL
		| DEPRECATED
		| DEPRECATED STRINGCONST
		| LIBRARY
		| MESSAGE const_expr { /*517*/ }
		| DISPID const_expr { /*327*/ }
		;

nobody_dir	: FORWARD
		| EXTERNAL { /*477*/ }
		| EXTERNAL const_expr { /*478*/ }
		| EXTERNAL const_expr NAME const_expr { /*479*/ }
		| EXTERNAL const_expr INDEX const_expr { /*479*/ }
		;

/* ---- constant expressions (declarations) ---- */

typed_const	: const_expr
		| '(' ')' { /*162*/ }
		| '(' tc_list ')' { /*163*/ }
		| '(' rec_consts ')' { /*166*/ }
		| '(' rec_consts ';' ')' { /*167*/ }
		;

tc_list		: typed_const ',' tc_second typed_const { /*165*/ }
		| tc_list ',' typed_const { /*165*/ }
		;

tc_second	: { /*164*/ }
		;

rec_consts	: rec_const { /*168*/ }
		| rec_consts ';' rec_const { /*169*/ }
		;

rec_const	: IDENT ':' typed_const
		;

const_expr	: const_simple
		| const_simple relop const_simple { /*122*/ }
		;

const_simple	: const_term
		| const_simple addop const_term { /*124*/ }
		;

const_term	: const_factor
		| const_term mulop const_factor { /*126*/ }
		;

const_factor	: const_desig { /*127*/ }
		| NIL { /*130*/ }
		| NOT const_factor { /*134*/ }
		| sign const_factor { /*135*/ }
		| literal { /*154*/ }
		| TRUE { /*155*/ }
		| FALSE { /*156*/ }
		| '[' ']' { /*148*/ }
		| '[' const_set ']' { /*136*/ }
		;

const_set	: const_elem { /*146*/ }
		| const_set ',' const_elem { /*147*/ }
		;

const_elem	: const_expr
		| const_expr DOTDOT const_expr { /*153*/ }
		;

const_desig	: const_root { /*137*/ }
		| const_desig const_part { /*139*/ }
		;

const_root	: qualident { /*138*/ }
		| '(' const_expr ')' { /*621*/ }
		;

const_part	: '[' const_args ']' { /*140*/ }
		| '(' const_args ')' { /*143*/ }
		| '^'
		;

const_args	: const_arg { /*144*/ }
		| const_args ',' const_arg { /*145*/ }
		;

const_arg	: const_expr
		;

sign		: '+' { /*157*/ }
		| '-' { /*158*/ }
		;

literal		: NUMBER
		| STRINGCONST
		;

/* ---- statements ---- */

stmt_list	: statement
		| stmt_list ';' statement
		;

statement	:
		| stmt_begin labeled_stmt
		;

stmt_begin	: { /*545*/ }
		;

labeled_stmt	: unlabeled_stmt
		| label_head unlabeled_stmt
		;

label_head	: IDENT ':' { /*523*/ }
		| NUMBER ':' { /*523*/ }
		;

unlabeled_stmt	: simple_stmt { /*525*/ }
		| designator { /*541*/ }
		| GOTO label_id { /*542*/ }
		| INHERITED { /*587*/ }
		| compound_stmt
		| if_stmt
		| case_stmt
		| repeat_stmt
		| while_stmt
		| for_stmt
		| with_stmt
		| try_stmt
		| raise_stmt
		| ASM
		| INLINEPAREN inline_list ')' { /*483*/ }
		| error
		;

simple_stmt	: designator ASSIGN expression { /*540*/ }
		;

compound_stmt	: BEGIN stmt_list END
		;

inline_list	: const_factor
		| inline_list '/' const_factor { /*485*/ }
		;

if_stmt		: if_head statement %prec LOWER_THAN_ELSE { /*529*/ }
		| if_head statement else_kw statement { /*529*/ }
		;

if_head		: IF expression THEN { /*549*/ }
		;

else_kw		: ELSE { /*550*/ }
		;

case_stmt	: case_head case_items END { /*556*/ }
		| case_head case_items case_else END { /*555*/ }
		;

case_head	: CASE expression OF { /*557*/ }
		;

case_items	: case_item
		| case_items ';'
		| case_items ';' case_item
		;

case_item	: case_labels_colon statement { /*561*/ }
		;

case_labels_colon : case_labels ':' { /*562*/ }
		;

case_labels	: case_label { /*563*/ }
		| case_labels ',' case_label { /*564*/ }
		;

case_label	: expression
		| expression DOTDOT expression { /*566*/ }
		;

case_else	: case_else_kw stmt_list { /*567*/ }
		;

case_else_kw	: ELSE { /*568*/ }
		;

repeat_stmt	: repeat_kw stmt_list UNTIL expression { /*569*/ }
		;

repeat_kw	: REPEAT { /*570*/ }
		;

while_stmt	: while_head statement { /*571*/ }
		;

while_head	: WHILE expression DO { /*572*/ }
		;

for_stmt	: for_head DO statement { /*574*/ }
		| for_in_head DO statement { /*577*/ }
		;

for_head	: FOR IDENT ASSIGN for_range { /*573*/ }
		;

for_range	: expression for_dir expression { /*723*/ }
		;

for_dir		: TO { /*575*/ }
		| DOWNTO { /*576*/ }
		;

for_in_head	: FOR IDENT IN expression { /*578*/ }
		;

with_stmt	: with_head statement { /*580*/ }
		;

with_head	: WITH with_list DO { /*581*/ }
		;

with_list	: expression { /*586*/ }
		| with_list ',' expression { /*584*/ }
		;

try_stmt	: try_kw stmt_list finally_kw stmt_list END { /*590*/ }
		| try_kw stmt_list except_kw handler_part END { /*591*/ }
		;

try_kw		: TRY { /*589*/ }
		;

finally_kw	: FINALLY { /*592*/ }
		;

except_kw	: EXCEPT { /*593*/ }
		;

handler_part	: stmt_list
		| handlers
		| handlers ';'
		| handlers catch_all stmt_list { /*602*/ }
		| handlers ';' catch_all stmt_list { /*602*/ }
		;

handlers	: handler
		| handlers ';' handler
		;

handler		: on_head DO statement { /*600*/ }
		;

on_head		: ON on_var ':' on_type { /*604*/ }
		| ON on_type { /*603*/ }
		;

on_type		: qualident { /*605*/ }
		;

on_var		: IDENT { /*606*/ }
		;

catch_all	: ELSE { /*601*/ }
		;

raise_stmt	: RAISE { /*608*/ }
		| RAISE expression { /*609*/ }
		| RAISE expression AT expression { /*610*/ }
		;

/* ---- expressions (statements) ---- */

expression	: simple_expr
		| simple_expr relop simple_expr { /*633*/ }
		;

relop		: '>' { /*637*/ }
		| '<' { /*638*/ }
		| LE { /*639*/ }
		| GE { /*640*/ }
		| NE { /*641*/ }
		| IN { /*642*/ }
		| IS { /*643*/ }
		| '=' { /*644*/ }
		;

addop		: '+' { /*645*/ }
		| '-' { /*646*/ }
		| OR { /*647*/ }
		| XOR { /*648*/ }
		;

mulop		: '*' { /*649*/ }
		| '/' { /*650*/ }
		| DIV { /*651*/ }
		| MOD { /*652*/ }
		| AND { /*653*/ }
		| SHL { /*654*/ }
		| SHR { /*655*/ }
		| AS { /*656*/ }
		;

simple_expr	: term
		| simple_expr addop term { /*658*/ }
		;

term		: factor
		| term mulop factor { /*660*/ }
		;

factor		: designator { /*661*/ }
		| literal { /*675*/ }
		| TRUE { /*155*/ }
		| FALSE { /*156*/ }
		| NIL { /*665*/ }
		| NOT factor { /*667*/ }
		| sign factor { /*668*/ }
		| '[' ']' { /*669*/ }
		| '[' set_elems ']' { /*664*/ }
		| anon_method
		;

/* an anonymous method: its body goes to the emitter phase 1 made for it, and the whole is handed
   back as a delegate */
anon_method	: anon_head local_sections BEGIN stmt_list END { /*726*/ }
		;

anon_head	: PROCEDURE params_opt { /*727*/ }
		| FUNCTION params_opt ':' type_ref { /*727*/ }
		;

set_elems	: set_elem { /*671*/ }
		| set_elems ',' set_elem { /*672*/ }
		;

set_elem	: expression
		| expression DOTDOT expression { /*674*/ }
		;

designator	: desig_root { /*613*/ }
		| designator desig_part { /*620*/ }
		;

desig_root	: IDENT { /*614*/ }
		| STRING { /*617*/ }
		| FILE { /*619*/ }
		| INHERITED IDENT { /*618*/ }
		| '(' expression ')' { /*621*/ }
		;

desig_part	: DOT IDENT { /*623*/ }
		| '[' expr_list ']' { /*622*/ }
		| '(' arg_empty ')' { /*625*/ }
		| '(' expr_list ')' { /*625*/ }
		| '^' { /*624*/ }
		| GENERICLT gen_args GENERICGT { /*626*/ }
		;

arg_empty	: { /*627*/ }
		;

expr_list	: arg { /*629*/ }
		| expr_list ',' arg { /*630*/ }
		;

arg		: expression
		| expression ':' expression { /*634*/ }
		| expression ':' expression ':' expression { /*635*/ }
		;

/* ---- attributes: [Name], [Name(args)], [A, B], [assembly: Name]; the arguments are expressions,
   then Name := expression. EmitAttribute keeps the text for the field, property, type or routine
   body that takes it next ---- */

attribute	: '[' attr_target attr_item attr_more ']' { /*685*/ }
		| '[' attr_item attr_more ']' { /*686*/ }
		;

attr_target	: IDENT ':' { /*687*/ }
		;

attr_more	: { /*693*/ }
		| attr_more ',' attr_item { /*690*/ }
		;

attr_item	: attr_name attr_args { /*691*/ }
		;

attr_name	: qualident { /*689*/ }
		;

attr_args	: { /*698*/ }
		| '(' ')' { /*705*/ }
		| '(' attr_values ')' { /*694*/ }
		;

attr_values	: attr_positional { /*692*/ }
		| attr_named_list { /*695*/ }
		| attr_positional ',' attr_named_list { /*696*/ }
		;

attr_positional	: expression { /*700*/ }
		| attr_positional ',' expression { /*701*/ }
		;

attr_named_list	: attr_named { /*697*/ }
		| attr_named_list ',' attr_named { /*703*/ }
		;

attr_named	: IDENT ASSIGN expression { /*704*/ }
		;

qualident	: IDENT { /*722*/ }
		| qualident DOT IDENT { /*725*/ }
		;

%%
