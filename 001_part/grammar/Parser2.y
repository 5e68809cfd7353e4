/*
 * Phase 1 (UnitConverter.Analyze, class Parser2): records the types, members, parameters and local
 * declarations of a unit. A marker A<n> in an action names the "case n" of Parser2.cs that the rule
 * runs; tables.py numbers the rules and the cases carry those numbers.
 *
 * The token stream is the one phase 0 left behind: routine directives may stand without the ';'
 * before them, a routine without a body has the NOBODY marker where the body would be, visibility
 * words are tokens only inside type declarations, and '<' '>' of type arguments are GENERICLT and
 * GENERICGT.
 */
%nonassoc LOWELSE
%nonassoc ELSE
%nonassoc '=' NE '<' '>' LE GE IN IS
%left '+' '-' OR XOR
%left '*' '/' DIV MOD AND SHL SHR AS
%right NOT UNARY
%left '^' DOT '[' '('
%%
goal		: file				{ /*A1*/ }
		;
file		: program_file | unit_file | library_file | package_file ;

/* headers */
package_file	: PACKAGE qual_ident ';' { /*A7*/ } requires_opt contains_opt END DOT ;
library_file	: library_head uses_opt decls main_block DOT ;
library_head	: LIBRARY qual_ident ';'	{ /*A14*/ }
		;
program_file	: program_head uses_opt decls main_block DOT
		| uses_opt decls main_block DOT
		;
program_head	: PROGRAM qual_ident prog_params ';'	{ /*A34*/ }
		| PROGRAM qual_ident ';'	{ /*A35*/ }
		;
prog_params	: '(' plain_ids ')' ;
unit_file	: unit_head interface_part implementation_part unit_end DOT ;
unit_head	: UNIT qual_ident ';'		{ /*A58*/ }
		| UNIT qual_ident hints ';'	{ /*A59*/ }
		;
unit_end	: END
		| INITIALIZATION stmt_list END
		| INITIALIZATION stmt_list FINALIZATION stmt_list END
		| BEGIN stmt_list END
		;
main_block	: BEGIN stmt_list END
		| ASM
		;
requires_opt	: | REQUIRES uses_items ';' ;
contains_opt	: | CONTAINS uses_items ';' ;
uses_opt	: | USES uses_items ';' ;
uses_items	: uses_item | uses_items ',' uses_item ;
uses_item	: qual_ident | qual_ident IN STRINGCONST ;
plain_ids	: IDENT | plain_ids ',' IDENT ;

/* interface and implementation sections */
interface_part	: INTERFACE uses_opt intf_decls ;
intf_decls	: | intf_decls intf_decl ;
intf_decl	: decl_section
		| attribute
		| routine_heading hdirs ';'	{ /*A110*/ }
		;
implementation_part : IMPLEMENTATION uses_opt decls ;
decls		: | decls decl ;
decl		: decl_section
		| attribute
		| routine_impl
		| forward_routine
		| EXPORTS export_items ';'
		;
decl_section	: CONST const_decls
		| RESOURCESTRING res_decls
		| TYPE type_decls
		| VAR var_decls
		| THREADVAR var_decls
		| LABEL label_ids ';'
		;
label_ids	: label_id | label_ids ',' label_id ;
label_id	: IDENT | NUMBER ;
export_items	: export_item | export_items ',' export_item ;
export_item	: qual_ident export_opts | qual_ident formal_params export_opts ;
export_opts	: | export_opts NAME const_expr | export_opts INDEX const_expr | export_opts RESIDENT ;

/* constants */
res_decls	: res_decl ';' | res_decls res_decl ';' ;
res_decl	: IDENT '=' const_expr		{ /*A97*/ }
		;
const_decls	: const_decl | const_decls const_decl ;
const_decl	: untyped_const hints_opt ';'
		| typed_const_decl hints_opt ';'
		;
untyped_const	: IDENT '=' const_expr		{ /*A117*/ }
		;
typed_const_decl : IDENT ':' type '=' typed_const	{ /*A118*/ }
		;
typed_const	: const_expr			{ /*A137*/ }
		| '(' tc_list ')'
		| '(' tc_fields ')'
		| '(' tc_fields ';' ')'
		| '(' ')'
		;
tc_list		: typed_const ',' typed_const | tc_list ',' typed_const ;
tc_fields	: IDENT ':' typed_const | tc_fields ';' IDENT ':' typed_const ;
const_expr	: expr				{ /*A136*/ }
		;

/* types */
type_decls	: type_decl | type_decls type_decl | attribute | type_decls attribute ;
type_decl	: type_head type_rhs hints_opt ';'	{ /*A174*/ }
		| type_head TYPE type hints_opt ';'	{ /*A175*/ }
		;
type_head	: gen_name '='			{ /*A176*/ }
		;
/* a declared name with its type parameters, <T; K, V: class>; its value is the name's */
gen_name	: IDENT
		| IDENT gen_part
		;
gen_part	: GENERICLT gen_groups GENERICGT ;
gen_groups	: gen_group | gen_groups ';' gen_group ;
gen_group	: gen_ids | gen_ids ':' gen_constraints ;
gen_ids		: IDENT | gen_ids ',' IDENT ;
gen_constraints	: gen_constraint | gen_constraints ',' gen_constraint ;
gen_constraint	: qual_ident | CLASS | RECORD | CONSTRUCTOR ;
type_rhs	: type_np
		| proc_type
		| class_type
		| intf_type
		;
type		: type_np
		| proc_type
		;
type_np		: simple_type
		| type_id GENERICLT type_list GENERICGT	{ /*A186*/ }
		| '^' type_name			{ /*A193*/ }
		| STRING '[' const_expr ']'	{ /*A230*/ }
		| FILE OF type			{ /*A228*/ }
		| file_kw
		| SET OF simple_type		{ /*A227*/ }
		| PACKED type
		| ARRAY '[' index_types ']' OF type	{ /*A206*/ }
		| ARRAY OF type			{ /*A207*/ }
		| record_type
		;
file_kw		: FILE				{ /*A229*/ }
		;
simple_type	: type_id
		| subrange
		| enum_type
		;
subrange	: sub_low DOTDOT simple_expr	{ /*A188*/ }
		;
sub_low		: qual_ident | NUMBER | STRINGCONST | '-' NUMBER | '-' qual_ident ;
enum_type	: '(' enum_list ')'		{ /*A189*/ }
		| '(' IDENT ')'			{ /*A190*/ }
		| '(' enum_value ')'		{ /*A191*/ }
		;
enum_list	: enum_item ',' enum_item	{ /*A194*/ }
		| enum_list ',' enum_item	{ /*A195*/ }
		;
enum_item	: IDENT				{ /*A196*/ }
		| enum_value
		;
enum_value	: IDENT '=' const_expr		{ /*A198*/ }
		;
type_id		: type_name			{ /*A192*/ }
		;
/* a type named in a heading: a result, a parameter or a property type */
type_ref	: type_id
		| type_id GENERICLT type_list GENERICGT	{ /*A186*/ }
		;
type_name	: qual_ident			{ /*A702*/ }
		| STRING
		;
type_list	: type				{ /*A686*/ }
		| type_list ',' type		{ /*A687*/ }
		;
index_types	: simple_type			{ /*A209*/ }
		| index_types ',' simple_type	{ /*A210*/ }
		;
record_type	: RECORD { /*A211*/ } field_list variant_opt END	{ /*A212*/ }
		;
field_list	: | field_list rec_field ';' ;
variant_opt	: | CASE rec_field OF variants | CASE qual_ident OF variants ;
variants	: variant | variants ';' variant | variants ';' ;
variant		: case_labels ':' '(' vfields ')' ;
vfields		: | vfield_items | vfield_items ';' | vfield_items ';' CASE rec_field OF variants
		| vfield_items ';' CASE qual_ident OF variants | CASE rec_field OF variants
		| CASE qual_ident OF variants ;
vfield_items	: rec_field | vfield_items ';' rec_field ;

rec_field	: field_ids ':' type		{ /*A297*/ }
		;

/* procedural types: MarkAsDeferredAccess leaves the signature's scope and pushes its type. Phase 0
   took the ';' before the first calling convention away and put one back after the last one's
   ';' (Parser.y, proc_type_tail), so each convention comes with its ';' and the declaration's own
   ';' follows them */
proc_type	: proc_head | proc_head proc_dirs ;
proc_head	: any_sig of_object_opt	{ /*A184*/ }
		;
any_sig		: proc_sig | REFERENCE TO proc_sig ;
proc_dirs	: call_conv ';' | proc_dirs call_conv ';' ;
of_object_opt	: | OF OBJECT ;
proc_sig	: proc_kw formal_params_opt
		| func_kw formal_params ':' type_ref	{ /*A238*/ }
		| func_kw ':' type_ref		{ /*A239*/ }
		;
proc_kw		: PROCEDURE			{ /*A240*/ }
		;
func_kw		: FUNCTION			{ /*A241*/ }
		;

/* classes, objects and interfaces */
class_type	: class_kw
		| class_kw class_heritage
		| class_kw class_heritage members END
		| class_kw members END
		| CLASS OF type_id		{ /*A199*/ }
		;
class_kw	: CLASS				{ /*A259*/ }
		| CLASS ABSTRACT		{ /*A260*/ }
		| CLASS SEALED			{ /*A262*/ }
		| CLASS HELPER FOR qual_ident	{ /*A268*/ }
		| OBJECT			{ /*A261*/ }
		| PACKED OBJECT			{ /*A269*/ }
		;
class_heritage	: '(' type_list ')'		{ /*A273*/ }
		;
members		: member | members member ;
member		: visibility
		| attribute
		| field_decl ';'
		| field_decl hints ';'
		| CLASS VAR			{ /*A294*/ }
		| VAR
		| method_decl
		| property_decl
		;
visibility	: PUBLISHED			{ /*A277*/ }
		| PUBLIC			{ /*A278*/ }
		| PROTECTED			{ /*A279*/ }
		| STRICT PROTECTED		{ /*A280*/ }
		| PRIVATE			{ /*A281*/ }
		| STRICT PRIVATE		{ /*A282*/ }
		| AUTOMATED			{ /*A283*/ }
		;
field_decl	: field_ids ':' type		{ /*A296*/ }
		;
field_ids	: field_id			{ /*A298*/ }
		| field_ids ',' field_id	{ /*A299*/ }
		;
field_id	: IDENT				{ /*A300*/ }
		;
method_decl	: routine_heading hdirs ';'	{ /*A302*/ }
		| routine_heading '=' qual_ident ';'	{ /*A306*/ }
		;
intf_type	: intf_kw intf_heritage_opt guid_opt intf_members END
		| intf_kw
		;
intf_kw		: INTERFACE			{ /*A373*/ }
		| DISPINTERFACE			{ /*A380*/ }
		;
intf_heritage_opt : | '(' type_list ')'		{ /*A375*/ }
		;
guid_opt	: | '[' const_expr ']' ;
intf_members	: | intf_members intf_member ;
intf_member	: method_decl | property_decl | attribute ;

/* properties */
property_decl	: prop_head prop_body prop_end	{ /*A295*/ }
		;
prop_head	: PROPERTY IDENT		{ /*A321*/ }
		| CLASS PROPERTY IDENT		{ /*A322*/ }
		;
prop_body	: prop_specs			{ /*A324*/ }
		| '[' prop_params ']' ':' type_ref { /*A325*/ } prop_specs
		| ':' type_ref { /*A326*/ } prop_specs
		;
prop_params	: prop_param | prop_params ';' prop_param ;
prop_param	: prop_ids ':' type_id		{ /*A334*/ }
		| CONST prop_ids ':' type_id
		| VAR prop_ids ':' type_id
		| OUT prop_ids ':' type_id
		;
prop_ids	: prop_id			{ /*A338*/ }
		| prop_ids ',' prop_id		{ /*A339*/ }
		;
prop_id		: IDENT				{ /*A340*/ }
		;
prop_specs	: | prop_specs prop_spec ;
prop_spec	: READ qual_ident		{ /*A358*/ }
		| WRITE qual_ident		{ /*A359*/ }
		| STORED const_expr
		| default_spec
		| DEFAULT const_expr
		| NODEFAULT
		| INDEX const_expr
		| IMPLEMENTS type_names
		| READONLY
		| WRITEONLY
		| DISPID const_expr
		;
type_names	: qual_ident | type_names ',' qual_ident ;
default_spec	: DEFAULT			{ /*A323*/ }
		;
prop_end	: ';' | ';' default_spec ';' ;

/* routines */
routine_heading	: plain_heading
		| CLASS proc_heading		{ /*A245*/ }
		| CLASS func_heading		{ /*A248*/ }
		| CLASS ctor_heading		{ /*A422*/ }
		| CLASS dtor_heading		{ /*A425*/ }
		;
plain_heading	: proc_heading | func_heading | ctor_heading | dtor_heading ;
proc_heading	: proc_start formal_params_opt ;
ctor_heading	: ctor_start formal_params_opt ;
dtor_heading	: dtor_start formal_params_opt ;
func_heading	: func_start formal_params ':' type_ref	{ /*A428*/ }
		| func_start ':' type_ref	{ /*A429*/ }
		| func_start formal_params_opt	{ /*A430*/ }
		;
proc_start	: PROCEDURE routine_name	{ /*A423*/ }
		;
ctor_start	: CONSTRUCTOR routine_name	{ /*A246*/ }
		;
dtor_start	: DESTRUCTOR routine_name	{ /*A249*/ }
		;
func_start	: FUNCTION routine_name	{ /*A426*/ }
		| OPERATOR routine_name	{ /*A427*/ }
		;
routine_name	: gen_name | routine_name DOT gen_name	{ /*A703*/ }
		;
formal_params_opt : | formal_params ;
formal_params	: '(' ')' | '(' params ')' ;
params		: param | params ';' param ;
param		: param_decl			{ /*A510*/ }
		| param_decl '=' const_expr	{ /*A511*/ }
		;
param_decl	: param_ids ':' param_type	{ /*A498*/ }
		| VAR param_ids ':' param_type	{ /*A499*/ }
		| OUT param_ids ':' param_type	{ /*A500*/ }
		| VAR param_ids			{ /*A501*/ }
		| OUT param_ids			{ /*A502*/ }
		| CONST param_ids		{ /*A505*/ }
		| CONST param_ids ':' param_type	{ /*A506*/ }
		;
param_ids	: param_id			{ /*A512*/ }
		| param_ids ',' param_id	{ /*A513*/ }
		;
param_id	: IDENT				{ /*A514*/ }
		;
param_type	: type_ref
		| file_kw
		| ARRAY OF type_id		{ /*A518*/ }
		| ARRAY OF CONST		{ /*A519*/ }
		;
hdirs		: | hdirs directive | hdirs ';' directive ;
directive	: ABSTRACT | ASSEMBLER | DYNAMIC | EXPORT | FINAL | FORWARD | INLINE
		| LOCAL | OVERLOAD | OVERRIDE | REINTRODUCE
		| STATIC | VIRTUAL | DELAYED | UNSAFE | hint | call_conv
		| MESSAGE const_expr | DISPID const_expr
		| EXTERNAL ext_opts | EXTERNAL const_expr ext_opts
		;
call_conv	: CDECL | FAR | NEAR | PASCAL | REGISTER | SAFECALL | STDCALL | VARARGS | WINAPI ;
ext_opts	: | ext_opts NAME const_expr | ext_opts INDEX const_expr | ext_opts DELAYED ;
hints_opt	: | hints ;
hints		: hint | hints hint ;
hint		: PLATFORM | DEPRECATED | DEPRECATED STRINGCONST | EXPERIMENTAL | LIBRARY ;
forward_routine	: routine_heading hdirs ';' NOBODY	{ /*A303*/ }
		| routine_heading hdirs NOBODY ';'	{ /*A305*/ }
		;
routine_impl	: routine_heading hdirs ';' decls_local compound ';'	{ /*A406*/ }
		| routine_heading hdirs ';' decls_local ASM ';'	{ /*A407*/ }
		;
nested_impl	: routine_heading hdirs ';' decls_local compound ';'	{ /*A413*/ }
		| routine_heading hdirs ';' decls_local ASM ';'	{ /*A414*/ }
		;
decls_local	: | decls_local decl_local ;
decl_local	: CONST const_decls
		| attribute
		| RESOURCESTRING res_decls
		| TYPE type_decls
		| VAR local_vars
		| LABEL label_ids ';'
		| nested_impl
		| forward_routine
		;
local_vars	: local_var | local_vars local_var ;
local_var	: local_decl ';'
		| local_decl '=' typed_const ';'
		| local_decl ABSOLUTE const_expr ';'
		;
local_decl	: local_ids ':' type		{ /*A394*/ }
		;
local_ids	: local_id			{ /*A396*/ }
		| local_ids ',' local_id	{ /*A397*/ }
		;
local_id	: IDENT				{ /*A398*/ }
		;
var_decls	: var_decl | var_decls var_decl ;
var_decl	: local_decl hints_opt ';'
		| local_decl hints_opt '=' typed_const ';'
		| local_decl ABSOLUTE const_expr ';'
		;

/* statements */
compound	: BEGIN stmt_list END		{ /*A662*/ }
		;
stmt_list	: stmt | stmt_list ';' stmt ;
stmt		:
		| IDENT ':' stmt
		| NUMBER ':' stmt
		| designator
		| designator ASSIGN expr
		| compound
		| ASM
		| IF expr THEN stmt %prec LOWELSE
		| IF expr THEN stmt ELSE stmt
		| CASE expr OF case_arms case_else END
		| REPEAT stmt_list UNTIL expr
		| WHILE expr DO stmt
		| FOR IDENT ASSIGN expr TO expr DO stmt
		| FOR IDENT ASSIGN expr DOWNTO expr DO stmt
		| FOR IDENT IN expr DO stmt
		| WITH expr_list DO stmt
		| TRY stmt_list EXCEPT handlers END
		| TRY stmt_list FINALLY stmt_list END
		| RAISE
		| RAISE expr
		| RAISE expr AT expr
		| GOTO label_id
		;
case_arms	: case_arm | case_arms ';' case_arm ;
case_arm	: | case_labels ':' stmt ;
case_labels	: case_label | case_labels ',' case_label ;
case_label	: expr | expr DOTDOT expr ;
case_else	: | ELSE stmt_list ;
handlers	: stmt_list
		| on_list
		| on_list ';'
		| on_list ELSE stmt_list
		| on_list ';' ELSE stmt_list
		;
on_list		: on_item | on_list ';' on_item ;
on_item		: on_head DO stmt ;
on_head		: ON on_var ':' on_type		{ /*A583*/ }
		| ON on_type			{ /*A582*/ }
		;
on_var		: IDENT				{ /*A585*/ }
		;
on_type		: qual_ident			{ /*A584*/ }
		;

/* expressions */
expr_list	: expr | expr_list ',' expr ;
/* relational operators only on top, so that the '=' after a subrange (const X: 1..5 = 3) ends it */
expr		: simple_expr
		| expr '=' expr | expr NE expr | expr '<' expr | expr '>' expr | expr LE expr
		| expr GE expr | expr IN expr | expr IS expr
		;
simple_expr	: designator
		| NUMBER
		| STRINGCONST
		| NIL
		| TRUE
		| FALSE
		| set_value
		| anon_method
		| NOT simple_expr
		| '-' simple_expr %prec UNARY
		| '+' simple_expr %prec UNARY
		| '@' simple_expr %prec UNARY
		| simple_expr AS simple_expr
		| simple_expr '+' simple_expr | simple_expr '-' simple_expr | simple_expr OR simple_expr
		| simple_expr XOR simple_expr
		| simple_expr '*' simple_expr | simple_expr '/' simple_expr | simple_expr DIV simple_expr
		| simple_expr MOD simple_expr | simple_expr AND simple_expr
		| simple_expr SHL simple_expr | simple_expr SHR simple_expr
		;
/* an anonymous method: its signature opened a scope (BeginAnonymousScope), its body gets an emitter
   of its own (BeginCallFrame), and the scope is left after it (EndCallFrame) */
anon_method	: proc_sig { /*A705*/ } decls_local compound	{ /*A704*/ }
		;
designator	: IDENT
		| INHERITED
		| INHERITED IDENT
		| STRING
		| '(' expr ')'			{ /*A701*/ }
		| IDENT GENERICLT type_list GENERICGT	{ /*A604*/ }
		| designator DOT IDENT
		| designator '[' expr_list ']'
		| designator '(' ')'
		| designator '(' args ')'
		| designator '^'
		;
args		: arg | args ',' arg ;
arg		: expr | expr ':' expr | expr ':' expr ':' expr ;
set_value	: '[' ']' | '[' set_items ']' ;
set_items	: set_item | set_items ',' set_item ;
set_item	: expr | expr DOTDOT expr ;
/* attributes: [Name], [Name(args)], [A, B], [assembly: Name]; the arguments are expressions, then
   Name := expression */
attribute	: '[' attr_items ']' | '[' IDENT ':' attr_items ']' ;
attr_items	: attr_item | attr_items ',' attr_item ;
attr_item	: attr_name attr_args ;
attr_name	: IDENT | attr_name DOT IDENT ;
attr_args	: | '(' ')' | '(' attr_values ')' ;
attr_values	: attr_positional | attr_named_list | attr_positional ',' attr_named_list ;
attr_positional	: expr | attr_positional ',' expr ;
attr_named_list	: attr_named | attr_named_list ',' attr_named ;
attr_named	: IDENT ASSIGN expr ;
qual_ident	: IDENT				{ /*A700*/ }
		| qual_ident DOT IDENT		{ /*A703*/ }
		;
%%
