	/// <summary>
	/// Translates calls to DateUtils routines into C# expressions over DateTime and appends them to
	/// the unit's converter. IsSupportedFunction checks the ascending FunctionNames list, and
	/// Translate hands the argument chain to the converter. TranslateFunction first offers the call
	/// to a function table loaded for the unit, then pops the arguments back and switches on the
	/// list position. Most cases build one typed expression, such as d.Year or d.AddDays(1). The
	/// Decode cases instead write every out-argument assignment but the last as separate lines and
	/// leave the last one as the result. Names without a case are emitted unchanged as calls and
	/// reported as unsupported.
	/// </summary>
	public class DateUtilsConverter : IFunctionTranslator	{
		private FunctionTableHandler functionTable = null;
		public DateUtilsConverter() {
			functionTable = new FunctionTableHandler( (TypeRegistry.LoadUnit( "DateUtils")));
		}
		/// <summary>
		/// Returns true for every listed name, including names that no case below converts and that
		/// only get a warning.
		/// </summary>
		public  bool IsSupportedFunction( string name ) {
			int index = DesignerValueFormatter.BinarySearchIndex( FunctionNames, name);
			 return  index != -1;
		}
		public  void Translate( string name, UnitConverter unit, TokenNode node ) {
			TokenNode first = node;
			// The chain must reach the converter before TranslateFunction, which takes it back
			// with PopOperandCount and RemoveNodeAt. A null node means a call without arguments.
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
			string result = null;
			string operand = null;
			int argCount = 0;
			TokenNode argument = null;
			if( hasArguments) {
				// The popped count is kept because the Inc cases use it to tell a one-argument
				// call from a two-argument one.
				argCount = unit.Converter.PopOperandCount();
				// The node removed at that count is the first argument; later ones are reached
				// with GetNext.
				argument = unit.Converter.RemoveNodeAt( argCount );
			}
			TypeRef resultType = null;
			// The list position is cast to DateFunction, so the enum members must follow the order
			// of FunctionNames. A name absent from the list gives -1.
			switch( (DateFunction)index)
			{
				// The three Compare cases use each argument's text as written, without
				// FormatConvertedValue, and yield the Int32 sign of CompareTo. CompareDate(a, b)
				// becomes a.Date.CompareTo(b.Date), so times of day are ignored.
				case DateFunction.CompareDate: operand = argument.GetText();
					result = operand + ".Date.CompareTo(";
					operand = argument.GetNext().GetText();
					result = result + operand + ".Date)";
					resultType = TypeRefs.Int32Type;
					break;
				case DateFunction.CompareDateTime: operand = argument.GetText();
					result = operand + ".CompareTo(";
					operand = argument.GetNext().GetText();
					result = result + operand + ")";
					resultType = TypeRefs.Int32Type;
					break;
				case DateFunction.CompareTime: operand = argument.GetText();
					result = operand + ".TimeOfDay.CompareTo(";
					operand = argument.GetNext().GetText();
					result = result + operand + ".TimeOfDay)";
					resultType = TypeRefs.Int32Type;
					break;
				// DateOf keeps only the date part, at midnight, typed as DateTime.
				case DateFunction.DateOf: operand = argument.GetText();
					result = operand + ".Date";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.DayOf:
				// FormatConvertedValue renders the argument as a date value. DayOf and
				// DayOfTheMonth both map to .Day.
				case DateFunction.DayOfTheMonth: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Day";
					resultType = TypeRefs.Int32Type;
					break;
				case DateFunction.DayOfTheWeek: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					// Monday is 1 and Sunday 7, where DayOfWeek counts from Sunday as 0.
					result = "(((int)" + operand + ".DayOfWeek + 6) % 7 + 1)";
					resultType = TypeRefs.Int32Type;
					break;
				case DateFunction.DayOfTheYear: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".DayOfYear";
					resultType = TypeRefs.Int32Type;
					break;
				// Here the year and month are passed straight through as the two arguments,
				// whereas DaysInMonth below derives both from one date.
				case DateFunction.DaysInAMonth: resultType = TypeRefs.Int32Type;
					result = "DateTime.DaysInMonth(";
					result += argument.GetText();
					result += ", ";
					result += argument.GetNext().GetText();
					result += ")";
					break;
				// The date operand is rendered twice, once for .Year and once for .Month, so an
				// expression operand is evaluated twice in the generated code.
				case DateFunction.DaysInMonth: resultType = TypeRefs.Int32Type;
					operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = "DateTime.DaysInMonth(";
					result += operand;
					result += ".Year, ";
					result += operand;
					result += ".Month)";
					break;
				// Decode cases assign to out arguments. The argument variable stays one node
				// behind, so argument.GetNext() is the next target. DecodeDateDay(d, y, n) writes
				// y = d.Year; as its own line and leaves n = d.DayOfYear as the result.
				case DateFunction.DecodeDateDay: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = argument.GetNext().GetText() + " = " + operand + ".Year";
					// Earlier assignments go straight into the output at the current indent, ahead
					// of the appended result.
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".DayOfYear";
					break;
				case DateFunction.DecodeDateMonthWeek: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = argument.GetNext().GetText() + " = " + operand + ".Year";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".Month";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".WeekOfMonth";
					// The week-of-month assignment is written with a trailing // Unsupport comment
					// in the output.
					unit.AppendLine( unit.Indent + result + "; // Unsupport " );
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".DayOfWeek";
					break;
				// Seven out arguments follow the date. Six assignments, Year through Second, are
				// written as lines, and the Millisecond assignment is the result.
				case DateFunction.DecodeDateTime: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = argument.GetNext().GetText() + " = " + operand + ".Year";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".Month";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".Day";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".Hour";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".Minute";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".Second";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".Millisecond";
					break;
				// This follows the same pattern with three targets, and the week-of-year line
				// carries the same trailing comment.
				case DateFunction.DecodeDateWeek: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = argument.GetNext().GetText() + " = " + operand + ".Year";
					unit.AppendLine( unit.Indent + result + ";");
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".WeekOfYear";
					unit.AppendLine( unit.Indent + result + "; //Unsupport " );
					argument = argument.GetNext();
					result = argument.GetNext().GetText() + " = " + operand + ".DayOfWeek";
					break;
				// All arguments go to the DateTime constructor in order, so EncodeDateTime(y, m,
				// d, h, n, s, ms) gives new DateTime(y, m, d, h, n, s, ms).
				case DateFunction.EncodeDateTime: result = "new DateTime(";
					resultType = TypeRefs.DateTimeType;
					while( argument != null) {
						result = result + argument.GetText();
						argument = argument.GetNext();
						if( argument != null)
							result = result + ", ";
					}
					result = result + ")";
					break;
				// HourOf and HourOfTheDay both map to .Hour, which runs from 0 to 23.
				case DateFunction.HourOf:
				case DateFunction.HourOfTheDay: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Hour";
					resultType = TypeRefs.Int32Type;
					break;
				// With exactly two arguments the formatted second one is the count; any other
				// count uses 1. IncDay(d) gives d.AddDays(1).
				case DateFunction.IncDay: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".AddDays(";
					if( argCount == 2)
						result += DesignerValueFormatter.FormatConvertedValue( argument.GetNext(), TypeKind.IntegerValue);
					else result += "1";
					result += ")";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.IncHour: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".AddHours(";
					if( argCount == 2)
						result += DesignerValueFormatter.FormatConvertedValue( argument.GetNext(), TypeKind.IntegerValue);
					else result += "1";
					result += ")";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.IncMillisecond: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".AddMilliseconds(";
					if( argCount == 2)
						result += DesignerValueFormatter.FormatConvertedValue( argument.GetNext(), TypeKind.IntegerValue);
					else result += "1";
					result += ")";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.IncMinute: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".AddMinutes(";
					if( argCount == 2)
						result += DesignerValueFormatter.FormatConvertedValue( argument.GetNext(), TypeKind.IntegerValue);
					else result += "1";
					result += ")";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.IncSecond: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".AddSeconds(";
					if( argCount == 2)
						result += DesignerValueFormatter.FormatConvertedValue( argument.GetNext(), TypeKind.IntegerValue);
					else result += "1";
					result += ")";
					resultType = TypeRefs.DateTimeType;
					break;
				// Weeks become days: IncWeek(d, 2) gives d.AddDays(2 * 7) with the formatted
				// count, and IncWeek(d) gives d.AddDays(7).
				case DateFunction.IncWeek: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".AddDays(";
					if( argCount == 2)
						result = result + DesignerValueFormatter.FormatConvertedValue( argument.GetNext(), TypeKind.IntegerValue) + " * 7";
					else result += "7";
					result += ")";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.IncYear: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".AddYears(";
					if( argCount == 2)
						result += DesignerValueFormatter.FormatConvertedValue( argument.GetNext(), TypeKind.IntegerValue);
					else result += "1";
					result += ")";
					resultType = TypeRefs.DateTimeType;
					break;
				// Only the year of the operand matters, since DateTime.IsLeapYear takes it as an
				// int.
				case DateFunction.IsInLeapYear: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = "DateTime.IsLeapYear(" + operand + ".Year)";
					resultType = TypeRefs.BoolType;
					break;
				// Hours run from 0 to 23, so 12 and later count as PM: 12:00 gives true and 11:59
				// gives false.
				case DateFunction.IsPM: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = "(" + operand + ".Hour >= 12 )";
					resultType = TypeRefs.BoolType;
					break;
				// Both operands are formatted as dates and only their Date parts are compared.
				// SameDate below produces the same text.
				case DateFunction.IsSameDay: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Date.Equals(";
					argument = argument.GetNext();
					operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = result + operand + ".Date)";
					resultType = TypeRefs.BoolType;
					break;
				// The comparison is against DateTime.Today as evaluated when the generated code
				// runs, not at conversion time.
				case DateFunction.IsToday: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Date.Equals(";
					result += "DateTime.Today)";
					resultType = TypeRefs.BoolType;
					break;
				case DateFunction.MillisecondOf: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Millisecond";
					resultType = TypeRefs.Int32Type;
					break;
				case DateFunction.MinuteOf: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Minute";
					resultType = TypeRefs.Int32Type;
					break;
				// The cast truncates the fractional total: 13:45:30 has TotalMinutes 825.5, which
				// gives 825.
				case DateFunction.MinuteOfTheDay: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = "(int)" + operand + ".TimeOfDay.TotalMinutes";
					resultType = TypeRefs.Int32Type;
					break;
				// MonthOf and MonthOfTheYear both give .Month, which runs from 1 to 12.
				case DateFunction.MonthOf:
				case DateFunction.MonthOfTheYear: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Month";
					resultType = TypeRefs.Int32Type;
					break;
				case DateFunction.SameDate: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Date.Equals(";
					argument = argument.GetNext();
					operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = result + operand + ".Date)";
					resultType = TypeRefs.BoolType;
					break;
				// Unlike SameDate, the whole value is compared, so any difference down to the tick
				// makes the result false.
				case DateFunction.SameDateTime: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Equals(";
					argument = argument.GetNext();
					operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = result + operand + ")";
					resultType = TypeRefs.BoolType;
					break;
				// TimeOfDay keeps fractions of a second, so 10:00:00.5 and 10:00:00 compare as
				// different.
				case DateFunction.SameTime: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".TimeOfDay.Equals(";
					argument = argument.GetNext();
					operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = result + operand + ".TimeOfDay)";
					resultType = TypeRefs.BoolType;
					break;
				case DateFunction.SecondOf: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Second";
					resultType = TypeRefs.Int32Type;
					break;
				// This truncates like MinuteOfTheDay: 01:00:05.7 is 3605.7 seconds, emitted as
				// 3605.
				case DateFunction.SecondOfTheDay: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = "(int)" + operand + ".TimeOfDay.TotalSeconds";
					resultType = TypeRefs.Int32Type;
					break;
				// Only hour, minute and second are copied; milliseconds of the operand are not
				// carried over. The date part is 1/1/1, the smallest value DateTime accepts.
				case DateFunction.TimeOf: 
					operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = "new DateTime(1,1,1," +
						operand + ".Hour, " +
						operand + ".Minute, " +
						operand + ".Second)";
					resultType = TypeRefs.DateTimeType;
					break;
				// Today, Tomorrow and Yesterday ignore any arguments and produce expressions
				// evaluated when the generated code runs.
				case DateFunction.Today: result = "DateTime.Today";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.Tomorrow: result = "DateTime.Today.AddDays(1)";
					resultType = TypeRefs.DateTimeType;
					break;
				case DateFunction.YearOf: operand = DesignerValueFormatter.FormatConvertedValue( argument, TypeKind.DateValue);
					result = operand + ".Year";
					resultType = TypeRefs.Int32Type;
					break;
				case DateFunction.Yesterday: result = "DateTime.Today.AddDays(-1)";
					resultType = TypeRefs.DateTimeType;
					break;
				// Names without a case here arrive at this branch, and the call keeps its original
				// name and argument texts.
				default :result = name;
					if( argument != null) {
						result += "(";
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
			// The Decode cases and the default leave the type unset, so their assignment or call
			// is appended as a plain name. The other cases append a node carrying their result
			// type.
			if( resultType == null) {
				unit.Converter.AppendName( result );
			}
			else unit.Converter.AppendTypedNode( result, resultType );
		}
		/// <summary>
		/// The list is ascending by name, and each position is the DateFunction value used in the
		/// switch, so inserting a name shifts every later member.
		/// </summary>
		private static string[] FunctionNames = new string[]{"comparedate", "comparedatetime", "comparetime", "dateof", "datetimetojuliandate", "datetimetomodifiedjuliandate", "datetimetounix", "dayof", "dayofthemonth", "dayoftheweek", "dayoftheyear", "daysbetween", "daysinamonth", "daysinayear", "daysinmonth", "daysinyear", "dayspan", "decodedateday", "decodedatemonthweek", "decodedatetime", "decodedateweek", "decodedayofweekinmonth", "encodedateday", "encodedatemonthweek", "encodedatetime", "encodedateweek", "encodedayofweekinmonth", "endofaday", "endofamonth", "endofaweek", "endofayear", "endoftheday", "endofthemonth", "endoftheweek", "endoftheyear", "hourof", "houroftheday", "hourofthemonth", "houroftheweek", "houroftheyear", "hoursbetween", "hourspan", "incday", "inchour", "incmillisecond", "incminute", "incsecond", "incweek", "incyear", "isinleapyear", "ispm", "issameday", "istoday", "isvaliddate", "isvaliddateday", "isvaliddatemonthweek", "isvaliddatetime", "isvaliddateweek", "isvalidtime", "juliandatetodatetime", "millisecondof", "millisecondoftheday", "millisecondofthehour", "millisecondoftheminute", "millisecondofthemonth", "millisecondofthesecond", "millisecondoftheweek", "millisecondoftheyear", "millisecondsbetween", "millisecondspan", "minuteof", "minuteoftheday", "minuteofthehour", "minuteofthemonth", "minuteoftheweek", "minuteoftheyear", "minutesbetween", "minutespan", "modifiedjuliandatetodatetime", "monthof", "monthoftheyear", "monthsbetween", "monthspan", "nthdayofweek", "onehour", "onemillisecond", "oneminute", "onesecond", "recodedate", "recodedatetime", "recodeday", "recodehour", "recodemillisecond", "recodeminute", "recodemonth", "recodesecond", "recodetime", "recodeyear", "samedate", "samedatetime", "sametime", "secondof", "secondoftheday", "secondofthehour", "secondoftheminute", "secondofthemonth", "secondoftheweek", "secondoftheyear", "secondsbetween", "secondspan", "startofaday", "startofamonth", "startofaweek", "startofayear", "startoftheday", "startofthemonth", "startoftheweek", "startoftheyear", "timeof", "today", "tomorrow", "tryencodedateday", "tryencodedatemonthweek", "tryencodedatetime", "tryencodedateweek", "tryencodedayofweekinmonth", "tryjuliandatetodatetime", "trymodifiedjuliandatetodatetime", "tryrecodedatetime", "unixtodatetime", "weekof", "weekofthemonth", "weekoftheyear", "weeksbetween", "weeksinayear", "weeksinyear", "weekspan", "withinpastdays", "withinpasthours", "withinpastmilliseconds", "withinpastminutes", "withinpastmonths", "withinpastseconds", "withinpastweeks", "withinpastyears", "yearof", "yearsbetween", "yearspan", "yesterday"};
}
