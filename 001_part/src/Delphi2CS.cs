/*
 * Builds and queries the name tables used while emitting C#. SymbolEntry nodes form a scope tree:
 * each scope's children sit in a binary search tree linked by LargerSibling and SmallerSibling and
 * keyed by originalName. SymbolTable keeps a current scope and depth, places each declaration by
 * that depth, and resolves a name from the current scope outward, then at the global level, then
 * through its IConversionHost. ReflectedType answers member questions about a CLR type by
 * reflection, trying its alias and rename tables, its own filtered members, declaredTypes and
 * derivedTypes in turn. DataTypeMap loads a type-name table from DataType.xml on first use and
 * turns names into TypeRef values, and TokenBuffer is a cursor over ArgumentSlot tokens with a
 * lookahead for nested type-argument lists.
 */
using System;
using System.IO;
using System.Collections;
/// <summary>
/// A named node in the scope tree. Children of a scope hang off FirstChild, and entries at one
/// level form a binary search tree through LargerSibling and SmallerSibling, ordered by
/// originalName, lower-cased unless the table's case flag is set.
/// </summary>
public class SymbolEntry {
public SymbolEntry(string name){
// Names for which AppPaths.IsCSharpKeyword holds get a "__" prefix in the emitted name. originalName keeps the
// source spelling for lookups.
if(AppPaths.IsCSharpKeyword(name)){
qualifiedName = "__" + name;
}else{
qualifiedName = name;
}
memberKind = 0;
depth = 0;
originalName = name;
this.isReadOnly = false;
// A new entry starts untyped; HasNoType treats this value and a null dataType alike.
dataType = TypeRefs.UntypedType;
}
public string qualifiedName;
public TypeRef dataType;
public int kind;
public int visibility;
public int depth;
public bool isStatic;
public bool isOptional;
public int declaredSize;
public bool isExternal;
public SymbolEntry FirstChild;
public IConversionHost owner;
public int memberKind;
public SymbolEntry NextSibling;
/// <summary>
/// Links of the sibling search tree used by InsertNode and FindNode: names sorting after this one
/// go under LargerSibling, names sorting before it go under SmallerSibling.
/// </summary>
public SymbolEntry LargerSibling;
public SymbolEntry SmallerSibling;
/// <summary>
/// Walked by FindInEnclosingScopes and LeaveScope to move outward one level at a time.
/// </summary>
public SymbolEntry ParentScope;
/// <summary>
/// Parameter entries of a function or generic, in declared order. IsCompatibleWith counts a null
/// list as zero arguments, and ParameterSignature concatenates the entries' type codes.
/// </summary>
public ArrayList arguments;
public ClassGenerator binder;
public CodeEmitter sub;
public string originalName = null;
public Type clrType = null;
public int position = 0;
public string alias = null;
public string prefix = null;
public string suffix = null;
public string caption = null;
public string comment = null;
public bool isReadOnly = false;
public bool isHidden = false;
public PropertyModel modifiers = null;
public bool isAbstract = false;
public bool isSealed = false;
public bool isVirtual = false;
public bool isDefault = false;
public string tag = null;
/// <summary>
/// Names match ignoring case. An external other matches any entry with the same name. For functions
/// and generics the kinds must agree and other may not have more arguments than this entry: other
/// with 2 and this with 3 is compatible, the reverse is not. Other kinds match on name alone.
/// </summary>
public bool IsCompatibleWith(SymbolEntry other){
if(other.originalName.ToLower().Equals(originalName.ToLower())){
if(other.isExternal){
return true;
}
if(other.kind == SymbolTable.KindGeneric || other.kind == SymbolTable.KindFunction){
if(other.kind != kind){
return false;
}
int otherCount;
int ownCount;
if(other.arguments == null){
otherCount = 0;
}else{
otherCount = other.arguments.Count;
}
if(arguments == null){
ownCount = 0;
}else{
ownCount = arguments.Count;
}
if(otherCount > ownCount){
return false;
}
}
return true;
}
return false;
}
/// <summary>
/// Stricter than IsCompatibleWith for functions and generics: argument counts must be equal and
/// each pair of arguments must pass IsCompatibleWith, which compares the parameters' names and
/// kinds, not their types. Both lists null counts as identical, but one null list against one empty
/// list does not.
/// </summary>
public bool IsIdenticalTo(SymbolEntry other){
if(other.originalName.ToLower().Equals(originalName.ToLower())){
if(other.isExternal){
return true;
}
if(other.kind == SymbolTable.KindGeneric || other.kind == SymbolTable.KindFunction){
if(other.kind != kind){
return false;
}
if(other.arguments == null && arguments == null){
return true;
}
if(other.arguments == null || arguments == null){
return false;
}
if(other.arguments.Count != arguments.Count){
return false;
}
for(int index = 0; index < arguments.Count; index++){
if(!((SymbolEntry)other.arguments[index]).IsCompatibleWith((SymbolEntry)arguments[index])){
return false;
}
}
}
return true;
}
return false;
}
/// <summary>
/// Signature code of the type, or "V" when dataType is null; ParameterSignature is built from these
/// codes.
/// </summary>
public string TypeName {
get {
if(dataType != null){
return dataType.SignatureCode;
}
return "V";
}
}
/// <summary>
/// For functions and generics, the TypeName codes of all arguments joined in order: arguments with
/// codes A and B give "AB". Other kinds and argument-free entries give an empty string.
/// </summary>
public string ParameterSignature {
get {
if(kind == SymbolTable.KindGeneric || kind == SymbolTable.KindFunction){
string signature;
signature = "";
if(arguments != null && arguments.Count > 0){
foreach(SymbolEntry argument in arguments){
signature = signature + argument.TypeName;
}
}
return signature;
}else{
return "";
}
}
}
public bool HasNoType() {
if(dataType == null){
return true;
}
return dataType.Equals(TypeRefs.UntypedType);
}
/// <summary>
/// An explicit declaredSize wins. Otherwise the type's rank is used, then the size of the entry
/// that owns the type; an owner that is this entry is skipped so the call does not recurse into
/// itself. The result is 0 when none of these apply.
/// </summary>
public int GetSize() {
if(declaredSize > 0){
return declaredSize;
}
if(dataType != null && dataType.rank > 0){
return dataType.rank;
}
if(dataType.owner != null && dataType.owner != this){
return dataType.owner.GetSize();
}
return 0;
}
/// <summary>
/// Tears down the whole subtree by recursing into children and every sibling link, so calling it on
/// GlobalScope releases every declared entry. The argument list is cleared, but its entries are not
/// released.
/// </summary>
public void Release() {
qualifiedName = null;
dataType = null;
if(FirstChild != null){
FirstChild.Release();
}
FirstChild = null;
owner = null;
if(NextSibling != null){
NextSibling.Release();
}
NextSibling = null;
if(LargerSibling != null){
LargerSibling.Release();
}
LargerSibling = null;
if(SmallerSibling != null){
SmallerSibling.Release();
}
SmallerSibling = null;
ParentScope = null;
if(arguments != null){
arguments.Clear();
}
arguments = null;
originalName = null;
}
/// <summary>
/// Keeps the text after the last dot, so "A.B.C" becomes "C"; a name without a dot is left as it
/// is.
/// </summary>
public void StripNamespace() {
int dot;
dot = qualifiedName.LastIndexOf(".");
if(dot == -1){
return;
}
qualifiedName = qualifiedName.Substring(dot + 1);
}
/// <summary>
/// Builds from originalName, not from qualifiedName, so a "__" keyword prefix or an earlier
/// renaming is not carried over.
/// </summary>
public void PrependPrefix(string text) {
qualifiedName = text + originalName;
}
/// <summary>
/// Replaces qualifiedName only when ConfigLoader has a rule for the original name; otherwise the
/// current name stays.
/// </summary>
public void ApplyKeywordEscape() {
if(ConfigLoader.HasRule(originalName)){
qualifiedName = ConfigLoader.TranslateName(originalName);
}
}
/// <summary>
/// With parent name "Form1" and original name "Click", the result is "Form1_Click".
/// </summary>
public void PrefixWithParent(SymbolEntry parent) {
qualifiedName = parent.qualifiedName + "_" + originalName;
}
/// <summary>
/// memberKind 2 together with isExternal marks a setter and memberKind 1 marks a getter; the
/// constructor starts memberKind at 0, which is neither.
/// </summary>
public bool IsSetter() {
return memberKind == 2 && isExternal;
}
public bool IsGetter() {
return memberKind == 1 && isExternal;
}
public bool HasExternalType() {
return dataType != null && dataType.isGeneric;
}
/// <summary>
/// A function reports "void" whatever its dataType is; an untyped non-function gives an empty
/// string.
/// </summary>
public string GetTypeName() {
if(kind == SymbolTable.KindFunction){
return "void";
}
if(dataType == null){
if(kind == SymbolTable.KindFunction){
return "void";
}
return "";
}
return dataType.Name;
}
/// <summary>
/// True for static entries and for array types; otherwise the answer comes from the entry that owns
/// the type, again skipping an owner that is this entry.
/// </summary>
public bool IsEffectivelyStatic() {
if(isStatic){
return true;
}
if(dataType != null && dataType.arrayFlag){
return true;
}
return dataType.owner != null && dataType.owner != this && dataType.owner.IsEffectivelyStatic();
}
/// <summary>
/// Falls back along the chain of type owners until it reaches an entry that has its own binder;
/// null when the chain ends.
/// </summary>
public ClassGenerator ResolvedBinder {
get {
if(binder != null){
return binder;
}
if(dataType != null && dataType.owner != null && dataType.owner != this){
return dataType.owner.ResolvedBinder;
}
return null;
}
}
/// <summary>
/// Matches only types whose full name is exactly Form or UserControl, so subclasses of these do not
/// match here. Only an unresolved type defers to its owner entry.
/// </summary>
public bool IsWinFormsControl() {
if(dataType != null){
if(dataType.resolved != null){
if(dataType.resolved.WrappedType != null && (dataType.resolved.WrappedType.FullName.Equals("System.Windows.Forms.Form") || dataType.resolved.WrappedType.FullName.Equals("System.Windows.Forms.UserControl"))){
return true;
}
}else if(dataType.owner != null && dataType.owner != this){
return dataType.owner.IsWinFormsControl();
}
}
return false;
}
}
/// <summary>
/// Owns the scope tree rooted at GlobalScope and a cursor made of currentScope and scopeDepth.
/// Declare uses the depth to choose the place: depth 0 adds to the global level, deeper levels add
/// children of the current scope.
/// </summary>
public class SymbolTable {
/// <summary>
/// Static, so one setting is shared by every table and by the static FindNode, and each constructor
/// sets it back to false.
/// </summary>
static bool caseSensitive;
private int scopeDepth = 0;
public SymbolTable(IConversionHost conversionHost){
scopeDepth = 0;
host = conversionHost;
caseSensitive = false;
IsLocked = false;
}
public void SetCaseSensitivity(bool sensitive){
}
public SymbolEntry GlobalScope;
/// <summary>
/// Created by the first RegisterSymbol call with DeclaredFlag. Hashtable.Add throws when the same
/// qualifiedName is registered twice.
/// </summary>
Hashtable registeredSymbols;
Hashtable extraSymbols;
public SymbolEntry currentScope;
IConversionHost host;
public bool IsLocked;
/// <summary>
/// Drops the host and releases every entry. scopeDepth is left unchanged; ResetScope clears it.
/// </summary>
public void Reset() {
host = null;
if(GlobalScope != null){
GlobalScope.Release();
}
GlobalScope = null;
currentScope = null;
if(registeredSymbols != null){
registeredSymbols.Clear();
}
registeredSymbols = null;
if(extraSymbols != null){
extraSymbols.Clear();
}
extraSymbols = null;
}
public void ResetScope() {
scopeDepth = 0;
currentScope = null;
}
/// <summary>
/// Appends to the current scope's argument list. That list must already exist, because the
/// SymbolEntry constructor does not create it.
/// </summary>
public void AddArgument(SymbolEntry argument) {
currentScope.arguments.Add(argument);
}
/// <summary>
/// Jumps straight to the global entry at depth 1, so later Declare calls add children under
/// GlobalScope instead of siblings of it.
/// </summary>
public void EnterScope() {
currentScope = GlobalScope;
scopeDepth = 1;
}
/// <summary>
/// Depth drops even when there is no current scope. At depth 0 Declare adds globals; below 0 it
/// returns null.
/// </summary>
public void LeaveScope() {
if(currentScope != null){
currentScope = currentScope.ParentScope;
}
scopeDepth = scopeDepth - 1;
}
public int GetDepth() {
return scopeDepth;
}
/// <summary>
/// Makes scope current and one level deeper. The matching LeaveScope returns to scope's
/// ParentScope, which is not necessarily the scope that was current before.
/// </summary>
public void PushScope(SymbolEntry scope) {
currentScope = scope;
scopeDepth = scopeDepth + 1;
}
/// <summary>
/// Changes the current scope without touching the depth.
/// </summary>
public void SetCurrentScope(SymbolEntry scope) {
currentScope = scope;
}
/// <summary>
/// Only entries registered with DeclaredFlag go into the lookup table, keyed by qualifiedName;
/// other visibilities are only stored on the entry.
/// </summary>
public void RegisterSymbol(SymbolEntry symbol, int visibility){
symbol.visibility = visibility;
if(visibility == DeclaredFlag){
if(registeredSymbols == null){
registeredSymbols = new Hashtable();
}
registeredSymbols.Add(symbol.qualifiedName, symbol);
}
}
public static int DeclaredFlag = 1;
/// <summary>
/// KindNone and KindUnknown share 0, which is also the value of kind on a new entry, because the
/// constructor never sets it.
/// </summary>
public static int KindNone = 0;
public static int KindUnknown = 0;
public static int KindFunction = 10;
public static int KindGeneric = 11;
public static int KindClass = 12;
public static int KindEnum = 13;
public static int KindStruct = 14;
/// <summary>
/// When an entry with the same name already exists at that level, InsertNode returns it, so a
/// repeated declaration gives back the first entry.
/// </summary>
public SymbolEntry Declare(string name) {
if(scopeDepth == 0){
return DeclareGlobal(name);
}else if(scopeDepth > 0){
return DeclareChild(currentScope, name);
}
return null;
}
/// <summary>
/// The first global name becomes the root of the global tree; later names are inserted under it as
/// siblings.
/// </summary>
public SymbolEntry DeclareGlobal(string name) {
if(GlobalScope != null){
return InsertNode(GlobalScope, name);
}
GlobalScope = new SymbolEntry(name);
GlobalScope.depth = scopeDepth;
return GlobalScope;
}
/// <summary>
/// The first child of parent becomes the root of the children's tree and gets parent as its
/// ParentScope.
/// </summary>
public SymbolEntry DeclareChild(SymbolEntry parent, string name) {
if(parent.FirstChild == null){
parent.FirstChild = new SymbolEntry(name);
parent.FirstChild.ParentScope = parent;
parent.FirstChild.depth = scopeDepth;
return parent.FirstChild;
}
return InsertNode(parent.FirstChild, name);
}
/// <summary>
/// Walks the sibling tree with CompareTo, going to LargerSibling on a greater name and to
/// SmallerSibling on a lesser one, and returns a matching entry unchanged. A new entry is hung on
/// the last visited node, on the side of the final comparison: inserting "b" under root "a" that
/// has no larger child makes it a.LargerSibling. With a null start the new entry is returned
/// without being linked.
/// </summary>
SymbolEntry InsertNode(SymbolEntry start, string name) {
if(start == null){
SymbolEntry created;
created = new SymbolEntry(name);
created.depth = scopeDepth;
return created;
}
SymbolEntry entry;
entry = new SymbolEntry(name);
entry.depth = scopeDepth;
SymbolEntry current;
current = start;
SymbolEntry last;
last = current;
int comparison;
comparison = 0;
string key;
key = entry.originalName.ToLower();
while(current != null){
last = current;
if(!caseSensitive){
comparison = key.CompareTo(current.originalName.ToLower());
}else{
comparison = entry.originalName.CompareTo(current.originalName);
}
if(comparison > 0){
current = current.LargerSibling;
}else if(comparison < 0){
current = current.SmallerSibling;
}else{
return current;
}
}
if(current == null){
if(comparison > 0){
last.LargerSibling = entry;
}else{
last.SmallerSibling = entry;
}
}
// The new entry's ParentScope is whatever scope is current at insertion time.
entry.ParentScope = currentScope;
return entry;
}
/// <summary>
/// Looks first among scope's children and then in the sibling tree rooted at scope itself, so a
/// name declared at scope's own level is found as well.
/// </summary>
public static SymbolEntry FindInScope(SymbolEntry scope, string name) {
if(scope == null){
return null;
}
SymbolEntry found;
found = FindNode(scope.FirstChild, name);
if(found == null){
found = FindNode(scope, name);
}
if(found != null){
return found;
}
return null;
}
/// <summary>
/// Binary search using the same ordering as InsertNode. A tree must be searched with the case
/// setting it was built with, or the search can take the wrong branch.
/// </summary>
public static SymbolEntry FindNode(SymbolEntry start, string name) {
if(start == null){
return null;
}
SymbolEntry current;
current = start;
int comparison;
comparison = 0;
string key;
key = name.ToLower();
while(current != null){
if(!caseSensitive){
comparison = key.CompareTo(current.originalName.ToLower());
}else{
comparison = name.CompareTo(current.originalName);
}
if(comparison > 0){
current = current.LargerSibling;
}else if(comparison < 0){
current = current.SmallerSibling;
}else{
return current;
}
}
return null;
}
/// <summary>
/// Searches from the current scope outward through ParentScope. When the chain ends, the global
/// level is searched as a last step and the loop exits. Any exception is swallowed and the result
/// found so far is returned.
/// </summary>
public SymbolEntry FindInEnclosingScopes(string name){
SymbolEntry found;
found = null;
try{
SymbolEntry scope;
scope = currentScope;
while(scope != null){
found = SymbolTable.FindInScope(scope, name);
if(found != null){
break;
}
scope = scope.ParentScope;
if(scope == null){
found = SymbolTable.FindNode(GlobalScope, name);
}
}
}catch{
}
return found;
}
public SymbolEntry FindInGlobals(string name) {
SymbolEntry found;
found = SymbolTable.FindInScope(GlobalScope, name);
return found;
}
/// <summary>
/// Symbols in the local and enclosing scopes take precedence over anything the host finds
/// elsewhere.
/// </summary>
public SymbolEntry Resolve(string name) {
SymbolEntry found;
found = this.FindInEnclosingScopes(name);
if(found == null){
found = host.FindReferencedSymbol(name);
}
return found;
}
}
/// <summary>
/// Wraps a CLR type for member lookup. Most lookups resolve an alias first, then check the type's
/// own filtered member arrays, then every type in declaredTypes by reflection, then recurse into
/// derivedTypes; names compare ignoring case.
/// </summary>
public class ReflectedType:GeneratorBase {
public bool IncludesMembers = true;
public bool IsLoaded = false;
/// <summary>
/// AddDerived keeps this list free of duplicates. The lookup methods search it last.
/// </summary>
private ArrayList derivedTypes;
private string defaultMember;
public string typeFullName = null;
public ReflectedType OuterWrapper = null;
public ReflectedType InnerWrapper = null;
/// <summary>
/// Filled only by SetMethods, SetFields and SetProperties; an array stays null when nothing passes
/// the matching filter.
/// </summary>
System.Reflection.MethodInfo[] methods = null;
System.Reflection.FieldInfo[] fields = null;
System.Reflection.PropertyInfo[] properties = null;
public Type[] declaredTypes = null;
public ArrayList extends = null;
public System.Reflection.EventInfo[] events = null;
public void AddDerived(ReflectedType derived) {
if(derivedTypes == null){
derivedTypes = new ArrayList();
}
if(!derivedTypes.Contains(derived)){
derivedTypes.Add(derived);
}
}
/// <summary>
/// Write-only. FindDefaultMembers tries this name, after alias resolution, before the type's own
/// default members.
/// </summary>
public string DefaultMember {
set {
defaultMember = value;
}
}
private string name = null;
public Type WrappedType = null;
Hashtable memberAttributes = null;
Hashtable renames = null;
public bool IsPrimitive = false;
public bool IsEnumerable = false;
string genericSuffix = null;
bool isGeneric = false;
public ReflectedType() {
}
/// <summary>
/// The setter splits off a generic part at the first "&lt;": "List&lt;int&gt;" stores the name
/// "List" and the suffix "&lt;int&gt;" and marks the type generic. A name without "&lt;" leaves the
/// suffix and the flag as they were.
/// </summary>
public string Name{
get {
return name;
}
set {
name = value;
int bracket;
bracket = name.IndexOf("<");
if(bracket != -1){
genericSuffix = name.Substring(bracket);
name = name.Substring(0, bracket);
isGeneric = true;
}
}
}
public bool IsGenericDefinition {
get {
return isGeneric;
}
}
public string GenericSuffix {
get {
return genericSuffix;
}
}
/// <summary>
/// The accessor key and the accessor names are compared lower-cased, so case does not matter.
/// With no match the input comes back unchanged.
/// </summary>
public override string ResolvePropertyName(string accessorName) {
System.Reflection.MethodInfo[] accessors;
accessors = null;
string key;
key = accessorName.ToLower();
int typeIndex;
if(properties != null){
foreach(System.Reflection.PropertyInfo property in properties){
accessors = property.GetAccessors();
if(accessors != null){
foreach(System.Reflection.MethodInfo accessor in accessors){
if(accessor.Name.ToLower().Equals(key)){
return property.Name;
}
}
}
}
}
System.Reflection.PropertyInfo[] typeProperties;
// Own properties are checked first, then the properties of each declared type in order; the first
// accessor that matches decides the result.
if(declaredTypes != null){
for(typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
typeProperties = declaredTypes[typeIndex].GetProperties();
if(typeProperties != null){
foreach(System.Reflection.PropertyInfo property in typeProperties){
accessors = property.GetAccessors();
if(accessors != null){
foreach(System.Reflection.MethodInfo accessor in accessors){
if(accessor.Name.ToLower().Equals(key)){
return property.Name;
}
}
}
}
}
}
}
return accessorName;
}
/// <summary>
/// Appends to result without clearing it: one PropertyNode for each own property and one for each
/// property of each declared type. Duplicates are not removed.
/// </summary>
public void CollectProperties(ArrayList result) {
if(properties != null){
foreach(System.Reflection.PropertyInfo property in properties){
result.Add(new PropertyNode(property));
}
}
if(declaredTypes != null){
for(int typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
System.Reflection.PropertyInfo[] typeProperties = declaredTypes[typeIndex].GetProperties();
foreach(System.Reflection.PropertyInfo property in typeProperties){
result.Add(new PropertyNode(property));
}
}
}
}
/// <summary>
/// Strips the generic arity suffix, so "Dictionary`2" gives "Dictionary". Without a wrapped type,
/// the stored name is used.
/// </summary>
public string GetBaseTypeName() {
if(WrappedType != null){
string typeName;
typeName = WrappedType.Name;
int tick;
tick = typeName.IndexOf("`");
if(tick == -1){
return typeName;
}
return typeName.Substring(0, tick);
}
return name;
}
public string GetNamespace() {
if(WrappedType != null){
return WrappedType.Namespace;
}
return null;
}
/// <summary>
/// Falls back to the stored name, which the string constructor sets to the full name it receives.
/// </summary>
public string GetFullTypeName() {
if(WrappedType == null){
return name;
}
return WrappedType.FullName;
}
/// <summary>
/// Renames are keyed by the lower-cased source name and hold the target name; unknown names pass
/// through unchanged.
/// </summary>
string ApplyRename(string memberName) {
string key;
key = memberName.ToLower();
if(renames != null && renames.Contains(key)){
EntryInfo entry;
entry = (EntryInfo)renames[key];
if(entry != null){
return entry.Name;
}
}
return memberName;
}
/// <summary>
/// Uses renames, not aliases. Own events compare with exact case, while events of declared types
/// ignore case. Derived types are then searched recursively, and each one applies its own renames.
/// </summary>
public override System.Reflection.EventInfo FindEvent(string eventName) {
eventName = ApplyRename(eventName);
if(events != null){
foreach(System.Reflection.EventInfo eventInfo in events){
if(eventInfo.Name.Equals(eventName)){
return eventInfo;
}
}
}
if(declaredTypes != null){
for(int typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
System.Reflection.EventInfo[] typeEvents = declaredTypes[typeIndex].GetEvents();
for(int index = 0; index < typeEvents.Length; index++){
if(eventName.ToLower().Equals(typeEvents[index].Name.ToLower())){
return typeEvents[index];
}
}
}
}
if(derivedTypes != null){
System.Reflection.EventInfo found;
found = null;
foreach(ReflectedType derived in derivedTypes){
found = derived.FindEvent(eventName);
if(found != null){
return found;
}
}
}
return null;
}
public ReflectedType(string fullName) {
typeFullName = fullName;
name = fullName;
IncludesMembers = true;
}
/// <summary>
/// Tries a field, then a property, then a method, each after alias resolution. Any exception thrown
/// during reflection counts as not found.
/// </summary>
public override bool HasMember(string memberName) {
try{
System.Reflection.FieldInfo field;
field = this.FindField(memberName);
if(field != null){
return true;
}
System.Reflection.PropertyInfo property;
property = this.FindProperty(memberName);
if(property != null){
return true;
}
return HasMethod(memberName);
}catch{
}
return false;
}
/// <summary>
/// Keeps only non-private fields. When none remain, the array set earlier stays in place.
/// </summary>
public void SetFields(System.Reflection.FieldInfo[] source) {
if(source == null){
return;
}
ArrayList visible;
visible = new ArrayList();
foreach(System.Reflection.FieldInfo field in source){
if(!field.IsPrivate){
visible.Add(field);
}
}
if(visible.Count > 0){
fields = (System.Reflection.FieldInfo[])visible.ToArray(typeof(System.Reflection.FieldInfo));
}
}
/// <summary>
/// Keeps properties that can be read or written. When none qualify, the array set earlier stays.
/// </summary>
public void SetProperties(System.Reflection.PropertyInfo[] source) {
if(source == null){
return;
}
ArrayList accessible;
accessible = new ArrayList();
foreach(System.Reflection.PropertyInfo property in source){
if(property.CanRead || property.CanWrite){
accessible.Add(property);
}
}
if(accessible.Count > 0){
properties = (System.Reflection.PropertyInfo[])accessible.ToArray(typeof(System.Reflection.PropertyInfo));
}
}
public void SetMethods(System.Reflection.MethodInfo[] source) {
if(source == null){
return;
}
ArrayList visible;
visible = new ArrayList();
foreach(System.Reflection.MethodInfo method in source){
if(!method.IsPrivate){
visible.Add(method);
}
}
if(visible.Count > 0){
methods = (System.Reflection.MethodInfo[])visible.ToArray(typeof(System.Reflection.MethodInfo));
}
}
/// <summary>
/// The name is lower-cased after alias resolution and before the recursion into derived types, so
/// their alias tables receive the lower-cased name.
/// </summary>
private bool HasMethod(string methodName) {
bool required;
required = false;
methodName = this.ResolveAlias(methodName, ref required);
methodName = methodName.ToLower();
System.Reflection.MethodInfo method;
method = null;
if(methods != null){
int count;
count = methods.Length;
int index;
for(index = 0; index < count; index++){
method = methods[index];
if(method.Name.ToLower().Equals(methodName)){
return true;
}
}
}
int typeIndex;
if(declaredTypes != null){
for(typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
System.Reflection.MethodInfo[] typeMethods = declaredTypes[typeIndex].GetMethods();
foreach(System.Reflection.MethodInfo typeMethod in typeMethods){
method = typeMethod;
if(method.Name.ToLower().Equals(methodName)){
return true;
}
}
}
}
if(derivedTypes != null){
bool found;
found = false;
foreach(ReflectedType derived in derivedTypes){
found = derived.HasMethod(methodName);
if(found){
return true;
}
}
}
return false;
}
/// <summary>
/// Returns null at once when the type has neither own fields nor declared types; in that case
/// derived types are not searched.
/// </summary>
public override System.Reflection.FieldInfo FindField(string fieldName){
bool required;
required = false;
fieldName = this.ResolveAlias(fieldName, ref required);
if(fields == null && declaredTypes == null){
return null;
}
fieldName = fieldName.ToLower();
int index;
if(fields != null){
for(index = 0; index < fields.Length; index++){
if(fieldName.Equals(fields[index].Name.ToLower())){
return fields[index];
}
}
}
int typeIndex;
if(declaredTypes != null){
for(typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
System.Reflection.FieldInfo[] typeFields = declaredTypes[typeIndex].GetFields();
for(int fieldIndex = 0; fieldIndex < typeFields.Length; fieldIndex++){
if(fieldName.Equals(typeFields[fieldIndex].Name.ToLower())){
return typeFields[fieldIndex];
}
}
}
}
if(derivedTypes != null){
System.Reflection.FieldInfo found;
found = null;
foreach(ReflectedType derived in derivedTypes){
found = derived.FindField(fieldName);
if(found != null){
return found;
}
}
}
return null;
}
/// <summary>
/// Type of the first default member: the field type, property type or method return type, mapped
/// through DataTypeMap. With no wrapped type, on an exception, or for any other member kind, the
/// result is ObjectType; with no default members it is null.
/// </summary>
public override TypeRef GetValueType() {
if(WrappedType == null){
return TypeRefs.ObjectType;
}
try{
System.Reflection.MemberInfo[] members;
members = FindDefaultMembers();
if(members == null){
return null;
}
System.Reflection.MemberInfo member;
member = members[0];
TypeRef valueType;
valueType = null;
if(member.MemberType == System.Reflection.MemberTypes.Field){
System.Reflection.FieldInfo field;
field = WrappedType.GetField(member.Name);
if(field != null){
valueType = DataTypeMap.GetTypeDataType(field.FieldType);
}
return valueType;
}else if(member.MemberType == System.Reflection.MemberTypes.Property){
System.Reflection.PropertyInfo property;
property = WrappedType.GetProperty(member.Name);
if(property != null){
valueType = DataTypeMap.GetTypeDataType(property.PropertyType);
}
return valueType;
}else if(member.MemberType == System.Reflection.MemberTypes.Method){
System.Reflection.MethodInfo method;
method = WrappedType.GetMethod(member.Name);
if(method != null){
valueType = DataTypeMap.GetTypeDataType(method.ReturnType);
}
return valueType;
}
}catch{
}
return TypeRefs.ObjectType;
}
public bool IsKnownMember(string memberName) {
bool known;
known = HasAlias(memberName);
if(known){
return true;
}
known = HasMember(memberName);
return known;
}
public override bool HasAlias(string memberName) {
string key;
key = memberName.ToLower();
if(memberAttributes != null && memberAttributes.Contains(key)){
return true;
}
return false;
}
/// <summary>
/// A null or empty target maps the name to itself. A later call for the same name replaces the
/// earlier entry.
/// </summary>
public void AddRename(string source, string target){
if(renames == null){
renames = new Hashtable();
}
if(target == null || target == ""){
target = source;
}
renames[source.ToLower()] = new EntryInfo(target, false);
}
/// <summary>
/// IsEnabled ends up true only when no target was given and annotation is null, that is, when the
/// member keeps its name and nothing is attached. Keys are lower-cased, so a repeated name replaces
/// the earlier entry.
/// </summary>
public void AddMemberAttribute(string source, string target, string annotation, bool required){
if(memberAttributes == null){
memberAttributes = new Hashtable();
}
bool unchanged;
unchanged = false;
if(target == null || target == ""){
unchanged = true;
target = source;
}
if(annotation != null){
unchanged = false;
}
EntryInfo entry;
entry = new EntryInfo(target, required, annotation);
entry.IsEnabled = unchanged;
memberAttributes[source.ToLower()] = entry;
}
/// <summary>
/// Like AddMemberAttribute without an annotation, so IsEnabled is true exactly when the target was
/// null or empty.
/// </summary>
public void AddMemberAttributeSimple(string source, string target, bool required){
if(memberAttributes == null){
memberAttributes = new Hashtable();
}
bool unchanged;
unchanged = false;
if(target == null || target == ""){
unchanged = true;
target = source;
}
EntryInfo entry;
entry = new EntryInfo(target, required);
entry.IsEnabled = unchanged;
memberAttributes[source.ToLower()] = entry;
}
public EntryInfo GetMemberAttribute(string memberName) {
string key;
key = memberName.ToLower();
if(memberAttributes != null && memberAttributes.Contains(key)){
return (EntryInfo)memberAttributes[key];
}
return null;
}
/// <summary>
/// Returns the mapped name and sets required from the entry. When no alias exists, both the name
/// and required are left as they were passed in.
/// </summary>
public override string ResolveAlias(string memberName, ref bool required) {
string key;
key = memberName.ToLower();
if(memberAttributes != null && memberAttributes.Contains(key)){
EntryInfo entry;
entry = (EntryInfo)memberAttributes[key];
if(entry != null){
memberName = entry.Name;
required = entry.IsRequired;
}
}
return memberName;
}
public override bool IsReflected() {
if(WrappedType == null){
return false;
}
System.Reflection.MemberInfo[] members;
members = FindDefaultMembers();
if(members != null){
return true;
}
return false;
}
/// <summary>
/// Order of lookup: the explicit default member after alias resolution, a fixed member for
/// HttpCookie, the type's own default members, and then the first declared type that has default
/// members.
/// </summary>
public System.Reflection.MemberInfo[] FindDefaultMembers() {
if(WrappedType == null){
return null;
}
bool required;
required = false;
string memberName;
System.Reflection.MemberInfo[] members;
if(defaultMember != null){
memberName = this.ResolveAlias(defaultMember, ref required);
members = WrappedType.GetMember(memberName);
if(members != null){
return members;
}
}
System.Reflection.MemberInfo[] defaults = WrappedType.GetDefaultMembers();
// HttpCookie always uses its Value member as the default, whatever GetDefaultMembers returned.
if(typeFullName.Equals("System.Web.HttpCookie")){
defaults = WrappedType.GetMember("Value");
return defaults;
}
if(defaults == null || defaults != null && defaults.Length == 0){
if(declaredTypes != null){
for(int typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
defaults = declaredTypes[typeIndex].GetDefaultMembers();
if(defaults != null && defaults.Length > 0){
return defaults;
}
}
}
}
// An empty array becomes null, so IsReflected and GetValueType only have to test for null.
if(defaults != null && defaults.Length == 0){
return null;
}
return defaults;
}
public override System.Reflection.PropertyInfo FindProperty(string propertyName) {
bool required;
required = false;
propertyName = this.ResolveAlias(propertyName, ref required);
propertyName = propertyName.ToLower();
int index;
if(properties != null){
for(index = 0; index < properties.Length; index++){
if(propertyName.Equals(properties[index].Name.ToLower())){
return properties[index];
}
}
}
int typeIndex;
if(declaredTypes != null){
for(typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
System.Reflection.PropertyInfo[] typeProperties = declaredTypes[typeIndex].GetProperties();
for(int propertyIndex = 0; propertyIndex < typeProperties.Length; propertyIndex++){
if(propertyName.Equals(typeProperties[propertyIndex].Name.ToLower())){
return typeProperties[propertyIndex];
}
}
}
}
if(derivedTypes != null){
System.Reflection.PropertyInfo found;
found = null;
foreach(ReflectedType derived in derivedTypes){
found = derived.FindProperty(propertyName);
if(found != null){
return found;
}
}
}
return null;
}
/// <summary>
/// Collects every method whose name matches and whose parameter count is at least minArguments,
/// from own methods and all declared types together. With minArguments 2, Foo(a,b) and Foo(a,b,c)
/// qualify but Foo(a) does not. Derived types are tried only when nothing matched, and the first
/// non-empty list they return is used. The result is null, never empty, when nothing matches, and
/// null at once when the type has no own methods.
/// </summary>
public override ArrayList FindMethods(string methodName, int minArguments){
bool required;
required = false;
methodName = this.ResolveAlias(methodName, ref required);
methodName = methodName.ToLower();
ArrayList found;
found = new ArrayList();
if(methods == null){
return null;
}
int count;
count = methods.Length;
System.Reflection.MethodInfo method;
method = null;
System.Reflection.ParameterInfo[] parameters;
parameters = null;
int index;
for(index = 0; index < count; index++){
method = methods[index];
parameters = method.GetParameters();
if(method.Name.ToLower().Equals(methodName) && parameters.Length >= minArguments){
found.Add(method);
}
}
int typeIndex;
if(declaredTypes != null){
for(typeIndex = 0; typeIndex < declaredTypes.Length; typeIndex++){
System.Reflection.MethodInfo[] typeMethods = declaredTypes[typeIndex].GetMethods();
foreach(System.Reflection.MethodInfo typeMethod in typeMethods){
method = typeMethod;
parameters = method.GetParameters();
if(method.Name.ToLower().Equals(methodName) && parameters.Length >= minArguments){
found.Add(method);
}
}
}
}
if(found.Count > 0){
return found;
}
if(derivedTypes != null){
foreach(ReflectedType derived in derivedTypes){
found = derived.FindMethods(methodName, minArguments);
if(found != null && found.Count > 0){
return found;
}
}
}
return null;
}
}
/// <summary>
/// Holds either a function translator, set by the first constructor, or a reflected wrapper with an
/// alias, set by the second; the fields of the other kind stay null.
/// </summary>
public class ResolvedReference {
private string name;
private ReflectedType wrapper;
private string alias;
private IFunctionTranslator translator;
public ResolvedReference(string referenceName, IFunctionTranslator functionTranslator) {
name = referenceName;
wrapper = null;
translator = functionTranslator;
}
public string Name {
get {
return name;
}
}
public ResolvedReference(string referenceName, ReflectedType referenceWrapper, string referenceAlias){
name = referenceName;
wrapper = referenceWrapper;
alias = referenceAlias;
}
public ReflectedType Wrapper {
get {
return wrapper;
}
}
public string Alias {
get {
return alias;
}
}
public IFunctionTranslator DataType {
get {
return translator;
}
}
}
/// <summary>
/// Maps type names to target names using a table loaded from DataType.xml in the definitions
/// directory. Every lookup loads the table while it is still null, so a missing or unreadable file
/// is retried on each call.
/// </summary>
public class DataTypeMap {
/// <summary>
/// A case-insensitive table shared by all callers. It stays null until a file with at least one DT
/// entry has loaded.
/// </summary>
static Hashtable mappings = null;
static void LoadMappings() {
string path;
path = AppPaths.DefinitionsDirectory + "DataType.xml";
try{
if(File.Exists(path)){
System.Xml.XmlDocument document;
document = new System.Xml.XmlDocument();
// Setting XmlResolver to null stops the loader from fetching external DTDs and entities.
document.XmlResolver = null;
document.Load(path);
System.Xml.XmlNode root;
root = document.DocumentElement;
if(root.HasChildNodes){
System.Xml.XmlNodeList entries;
// Each DT node under DTS maps its attribute d, the key, to its attribute c, the value, and a later
// duplicate key overwrites the earlier one. Any error, such as a missing attribute, ends the load
// silently and keeps the entries already read.
entries = root.SelectNodes("//DTS/DT");
if(entries != null && entries.Count > 0){
if(mappings == null){
mappings = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
}
foreach(System.Xml.XmlNode entry in entries){
mappings[entry.Attributes["d"].Value] = entry.Attributes["c"].Value;
}
}
}
}
}catch{
}
}
public static bool HasMapping(string typeName) {
string key;
key = typeName.ToLower();
// The lower-cased key is overwritten, so the lookup uses AppPaths.CSharpTypeName of the raw name. The
// case-insensitive table still matches any case.
key = AppPaths.CSharpTypeName(typeName);
if(mappings == null){
DataTypeMap.LoadMappings();
}
if(mappings == null){
return false;
}
if(mappings.ContainsKey(key)){
return true;
}
return false;
}
/// <summary>
/// Returns null when the key is absent, which Lookup treats as no mapping. With no table, the name
/// comes back unchanged.
/// </summary>
public static string MapName(string typeName) {
string key;
key = typeName.ToLower();
key = AppPaths.CSharpTypeName(typeName);
if(mappings == null){
DataTypeMap.LoadMappings();
}
if(mappings == null){
return typeName;
}
return (string)mappings[key];
}
/// <summary>
/// Unlike HasMapping and MapName, this looks up the raw name lower-cased, without CSharpTypeName.
/// </summary>
public static TypeRef GetMappedType(string typeName) {
string key;
key = typeName.ToLower();
if(mappings == null){
DataTypeMap.LoadMappings();
}
if(mappings == null){
return null;
}
if(mappings.ContainsKey(key)){
return new TypeRef((string)mappings[key]);
}
return null;
}
/// <summary>
/// Order: with no table, the host's static type resolution; a mapped name becomes a TypeRef;
/// otherwise the host's ResolveType; and with no host, GetDataTypeOrDefault, which always builds a
/// TypeRef.
/// </summary>
static TypeRef ResolveWithHost(IConversionHost host, string typeName) {
string key;
key = typeName.ToLower();
if(mappings == null){
DataTypeMap.LoadMappings();
}
if(mappings == null && host != null){
return host.ResolveStaticType(typeName);
}
if(mappings != null && mappings.ContainsKey(key)){
return new TypeRef((string)mappings[key]);
}
if(host != null){
return host.ResolveType(typeName);
}
return GetDataTypeOrDefault(typeName);
}
public static TypeRef GetDataType(string typeName) {
return Lookup(typeName);
}
/// <summary>
/// Tries the full name, then the full name of the declaring type, then the short name, because
/// FullName is null for some types such as generic type parameters.
/// </summary>
public static TypeRef GetTypeDataType(Type type) {
string typeName;
typeName = type.FullName;
if(typeName != null){
return Lookup(typeName);
}
Type declaringType;
declaringType = type.DeclaringType;
if(declaringType != null){
typeName = declaringType.FullName;
}
if(typeName != null){
return Lookup(typeName);
}
return Lookup(type.Name);
}
static TypeRef Lookup(string typeName) {
typeName = AppPaths.CSharpTypeName(typeName);
if(typeName.StartsWith("@")){
typeName = typeName.Substring(1);
}
string mappedName;
mappedName = MapName(typeName);
if(mappedName == null){
mappedName = typeName;
}
IConversionHost host;
host = ProjectConverter.ErrorReporter;
TypeRef dataType;
dataType = ResolveWithHost(host, mappedName);
if(dataType != null){
return dataType;
}
return TypeRefs.ObjectType;
}
public static TypeRef GetDataTypeOrDefault(string typeName) {
string key;
key = typeName.ToLower();
if(mappings == null){
DataTypeMap.LoadMappings();
}
if(mappings == null){
return new TypeRef(typeName);
}
if(mappings.ContainsKey(key)){
return new TypeRef((string)mappings[key]);
}
return new TypeRef(typeName);
}
/// <summary>
/// Same mapping step as ResolveWithHost, but host must be non-null, because both fallback paths
/// call it directly.
/// </summary>
public static TypeRef GetDataTypeFromOwner(IConversionHost host, string typeName) {
string key;
key = typeName.ToLower();
if(mappings == null){
DataTypeMap.LoadMappings();
}
if(mappings == null){
return host.ResolveType(typeName);
}
if(mappings.ContainsKey(key)){
return new TypeRef((string)mappings[key]);
}
return host.ResolveType(typeName);
}
/// <summary>
/// Prefers a symbol visible from the host's symbol table and otherwise maps the name. When the
/// result wraps a CLR type, its namespace and assembly are passed to the host as a reference.
/// </summary>
public static TypeRef ResolveSymbolType(IConversionHost host, string name) {
SymbolEntry symbol;
symbol = host.GetSymbolTable().Resolve(name);
TypeRef dataType;
dataType = null;
if(symbol != null){
dataType = new TypeRef(symbol);
}else{
dataType = GetDataTypeFromOwner(host, name);
}
if(dataType != null && dataType.resolved != null && dataType.resolved.WrappedType != null){
host.AddAssemblyReference(dataType.resolved.GetNamespace(), dataType.resolved.WrappedType.Assembly);
}
return dataType;
}
}
/// <summary>
/// Cursor over a list of ArgumentSlot tokens. Next advances the cursor and records the slot's
/// Offset in LastValue. A slot with Position 0 clears IsSuccess, which stays false until it is set
/// again.
/// </summary>
public class TokenBuffer {
public string label;
ArrayList tokens = null;
int index = 0;
public int Marker = 0;
bool success = true;
public bool IsSuccess{
get {
return success;
}
set {
success = value;
}
}
public int LastValue = 0;
public TokenBuffer() {
tokens = new ArrayList();
index = 0;
success = true;
}
~TokenBuffer() {
tokens.Clear();
tokens = null;
}
public void Add(ArgumentSlot slot) {
tokens.Add(slot);
}
public ArgumentSlot Next() {
ArgumentSlot slot;
// There is no bounds check: reading past the end throws ArgumentOutOfRangeException from
// ArrayList.
slot = (ArgumentSlot)tokens[index];
index++;
LastValue = slot.Offset;
if(slot.Position == 0){
success = false;
}
return slot;
}
/// <summary>
/// Moves the cursor without bounds checking; the next call to Next fails if the cursor lands past
/// the end.
/// </summary>
public void Skip(int count) {
index = index + count;
}
public void Rewind() {
index = 0;
LastValue = 0;
}
/// <summary>
/// The cursor moves to the inserted slot, so the next call to Next returns it.
/// </summary>
public void Insert(int position, ArgumentSlot slot) {
tokens.Insert(position, slot);
index = position;
}
/// <summary>
/// Removes count slots starting at position, one RemoveAt at a time; a negative position does
/// nothing. The cursor ends at position, on the slot that followed the removed run.
/// </summary>
public void RemoveRange(int position, int count){
if(position < 0){
return;
}
for(int removed = 0; removed < count; removed++){
tokens.RemoveAt(position);
}
index = position;
}
/// <summary>
/// The cursor is restored afterwards, but Position values rewritten by the scan stay changed, and
/// LastValue and IsSuccess reflect the slots that were read.
/// </summary>
public bool Lookahead() {
int saved;
saved = index;
bool result;
result = ScanTypeArguments();
index = saved;
return result;
}
/// <summary>
/// Reads entries that each start with a slot carrying one of four Parser2 values. Position 62 ends
/// the list successfully and is rewritten to TableValueUF. Positions 44, 46, 59 and 58 start the
/// next entry, and 63 and 42 are skipped. Position 60 opens a nested list that is scanned
/// recursively and, on success, is rewritten to TableValueTF. Any other value fails the scan.
/// </summary>
bool ScanTypeArguments() {
while(true){
ArgumentSlot slot;
slot = this.Next();
if(slot.Position != Parser2.TableValueJF && slot.Position != Parser2.TableValueMC && slot.Position != Parser2.NonterminalCount && slot.Position != Parser2.TableValueGC){
return false;
}
bool nextArgument;
nextArgument = false;
while(true){
slot = Next();
if(slot.Position == 62){
slot.Position = Parser2.TableValueUF;
return true;
}else if(slot.Position == 44 || slot.Position == 46 || slot.Position == 59 || slot.Position == 58){
nextArgument = true;
break;
}else if(slot.Position == 63){
continue;
}else if(slot.Position == 42){
continue;
}else if(slot.Position == 60){
if(!ScanTypeArguments()){
return false;
}
slot.Position = Parser2.TableValueTF;
continue;
}else{
break;
}
}
// Reached when a slot that is not one of the listed values broke the inner loop.
if(!nextArgument){
return false;
}
}
}
public ArgumentSlot At(int position) {
return (ArgumentSlot)tokens[position];
}
public int GetPosition() {
return index;
}
public int Count{
get {
return tokens.Count;
}
}
}
