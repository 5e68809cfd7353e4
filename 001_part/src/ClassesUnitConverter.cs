	/// <summary>
	/// Turns calls to routines of the classes unit into C# text for the unit's converter. Translate
	/// hands any argument chain to the converter and calls TranslateFunction. TranslateFunction
	/// first lets a function table loaded for the unit handle the call. Otherwise it takes the
	/// arguments back and builds the text itself: rect and point routines become System.Drawing
	/// constructors or == comparisons with a known result type, and any other name is emitted as a
	/// plain call and reported as unsupported.
	/// </summary>
	public class ClassesUnitConverter : IFunctionTranslator	{
		private FunctionTableHandler functionTable = null;
		public ClassesUnitConverter() {
			functionTable = new FunctionTableHandler( (TypeRegistry.LoadUnit( "classes")));
		}
		/// <summary>
		/// A name counts as supported whenever it is in FunctionNames, even if no case below
		/// converts it.
		/// </summary>
		public  bool IsSupportedFunction( string name ) {
			int index = DesignerValueFormatter.BinarySearchIndex( FunctionNames, name);
			 return  index != -1;
		}
		public  void Translate( string name, UnitConverter unit, TokenNode node ) {
			TokenNode first = node;
			// The chain must reach the converter before TranslateFunction, which takes it back
			// with PopOperandCount and RemoveNodeAt. A null node means a call with no arguments.
			if( node != null)
				unit.Converter.AppendChainAndCount( node);
			if( first != null) {
				this.TranslateFunction( name, unit, true);
			}
			else {
				this.TranslateFunction( name, unit, false);
			}
		}
		public  void TranslateFunction( string name, UnitConverter unit, bool hasArguments ) {
			// A successful handler from the loaded table ends the translation here, before any
			// argument is popped.
			if( functionTable != null && functionTable.TryInvoke( name, unit, hasArguments ) ) {
				 return ;
			}
			int index = DesignerValueFormatter.BinarySearchIndex( FunctionNames, name);
			// The list position is cast straight to ClassFunction, so the enum members must follow
			// the order of FunctionNames.
			ClassFunction function = (ClassFunction)index;
			string result = name;
			int argCount = 0;
			TokenNode argument = null;
			if( hasArguments) {
				argCount = unit.Converter.PopOperandCount();
				argument = unit.Converter.RemoveNodeAt( argCount );
			}
			TypeRef resultType = null;
			switch( function)
			{
				case ClassFunction.EqualRect: resultType = TypeRefs.BoolType;
					// Both equality cases read only the first two arguments and produce a bool, so
					// EqualRect(a, b) gives a == b.
					result = argument.GetText() + " == " + argument.GetNext().GetText();
					break;
				case ClassFunction.PointsEqual: resultType = TypeRefs.BoolType;
					result = argument.GetText() + " == " + argument.GetNext().GetText();
					break;
				case ClassFunction.Rect:
					// Every argument is joined in order, so Rect(0, 0, 10, 20) gives new
					// Rectangle(0, 0, 10, 20).
					result = "new Rectangle(";
					while( argument != null) {
						result = result + argument.GetText();
						argument = argument.GetNext();
						if( argument != null)
							result = result + ", ";
					}
					result = result + ")";
					resultType = new TypeRef( "System.Drawing.Rectangle");
					break;
				case ClassFunction.Point:
				case ClassFunction.SmallPoint:
					result = "new Point(";
					result += argument.GetText();
					result += ", ";
					argument = argument.GetNext();
					result += argument.GetText();
					result += ")";
					resultType = new TypeRef( "System.Drawing.Point");
					break;
				default :
					// Without arguments the bare name is emitted. Either way the call is reported
					// as unsupported.
					if( argument != null) {
						result = result + "(";
						while( argument != null) {
							result = result + argument.GetText();
							argument = argument.GetNext();
							if( argument != null)
								result = result + ", ";
						}
						result = result + ")";
					}
					unit.ReportWarning("Unsupported function or procedure: '" + name + "'");
					break;
			}
			if( resultType == null) {
				unit.Converter.AppendName( result );
			}
			else unit.Converter.AppendTypedNode( result, resultType );
		}
		private static string[] FunctionNames = new string[]{"activateclassgroup", "allocatehwnd", "bintohex", "checksynchronize", "collectionsequal", "countgenerations", "createvclcomobjectproc", "currentgroup", "deallocatehwnd", "equalrect", "extractstrings", "findclass", "findglobalcomponent", "getclass", "groupdescendantswith", "hextobin", "identtoint", "initinheritedcomponent", "inttoident", "invalidpoint", "isuniqueglobalcomponentname", "linestart", "objectbinarytotext", "objectresourcetotext", "objecttexttobinary", "objecttexttoresource", "point", "pointsequal", "readcomponentres", "readcomponentresex", "readcomponentresfile", "rect", "registerclass", "registerclassalias", "registerclasses", "registercomponents", "registerintegerconsts", "registernoicon", "registernonactivex", "smallpoint", "startclassgroup", "teststreamformat", "unregisterclass", "unregisterclasses", "unregisterintegerconsts", "unregistermoduleclasses", "wakemainthread", "writecomponentresfile"};
}
