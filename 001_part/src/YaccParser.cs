using System;
using System.IO;
public partial class YaccParser : ParseSession
{
	public static int[] LookaheadPairs;

	public static int[] TargetStates;

	public static int[] ShiftBase;

	public static int[] ReduceBase;

	public static int[] RuleSymbols;

	public static int[] RuleLengths;

	public static int[] CheckTokens;

	public static int[] DefaultActions;

	public static int ParserConstant001;

	public static int ParserConstant002;

	public static int ParserConstant003;

	public static int ParserConstant004;

	public static int ParserConstant005;

	public static int ParserConstant006;

	public static int ParserConstant007;

	public static int ParserConstant008;

	public static int ParserConstant009;

	public static int ParserConstant010;

	public static int ParserConstant011;

	public static int ParserConstant012;

	public static int ParserConstant013;

	public static int ParserConstant014;

	public static int ParserConstant015;

	public static int ParserConstant016;

	public static int ParserConstant017;

	public static int ParserConstant018;

	public static int ParserConstant019;

	public static int ParserConstant020;

	public static int ParserConstant021;

	public static int ParserConstant022;

	public static int ParserConstant023;

	public static int ParserConstant024;

	public static int ParserConstant025;

	public static int ParserConstant026;

	public static int ParserConstant027;

	public static int ParserConstant028;

	public static int ParserConstant029;

	public static int ParserConstant030;

	public static int ParserConstant031;

	public static int ParserConstant032;

	public static int ParserConstant033;

	public static int ParserConstant034;

	public static int ParserConstant035;

	public static int ParserConstant036;

	public static int ParserConstant037;

	public static int ParserConstant038;

	public static int ParserConstant039;

	public static int ParserConstant040;

	public static int ParserConstant041;

	public static int ParserConstant042;

	public static int ParserConstant043;

	public static int ParserConstant044;

	public static int ParserConstant045;

	public static int ParserConstant046;

	public static int ParserConstant047;

	public static int ParserConstant048;

	public static int ParserConstant049;

	public static int ParserConstant050;

	public static int ParserConstant051;

	public static int ParserConstant052;

	public static int ParserConstant053;

	public static int ParserConstant054;

	public static int ParserConstant055;

	public static int ParserConstant056;

	public static int ParserConstant057;

	public static int ParserConstant058;

	public static int ParserConstant059;

	public static int ParserConstant060;

	public static int ParserConstant061;

	public static int ParserConstant062;

	public static int ParserConstant063;

	public static int ParserConstant064;

	public static int ParserConstant065;

	public static int ParserConstant066;

	public static int ParserConstant067;

	public static int ParserConstant068;

	public static int ParserConstant069;

	public static int ParserConstant070;

	public static int ParserConstant071;

	public static int ParserConstant072;

	public static int ParserConstant073;

	public static int ParserConstant074;

	public static int ParserConstant075;

	public static int ParserConstant076;

	public static int ParserConstant077;

	public static int ParserConstant078;

	public static int ParserConstant079;

	public static int ParserConstant080;

	public static int ParserConstant081;

	public static int ParserConstant082;

	public static int ParserConstant083;

	public static int ParserConstant084;

	public static int ParserConstant085;

	public static int ParserConstant086;

	public static int ParserConstant087;

	public static int ParserConstant088;

	public static int ParserConstant089;

	public static int ParserConstant090;

	public static int ParserConstant091;

	public static int ParserConstant092;

	public static int ParserConstant093;

	public static int ParserConstant094;

	public static int ParserConstant095;

	public static int ParserConstant096;

	public static int ParserConstant097;

	public static int ParserConstant098;

	public static int ParserConstant099;

	public static int ParserConstant100;

	public static int ParserConstant101;

	public static int ParserConstant102;

	public static int ParserConstant103;

	public static int ParserConstant104;

	public static int ParserConstant105;

	public static int ParserConstant106;

	public static int ParserConstant107;

	public static int ParserConstant108;

	public static int ParserConstant109;

	public static int ParserConstant110;

	public static int ParserConstant111;

	public static int ParserConstant112;

	public static int ParserConstant113;

	public static int ParserConstant114;

	public static int ParserConstant115;

	public static int ParserConstant116;

	public static int ParserConstant117;

	public static int ParserConstant118;

	public static int ParserConstant119;

	public static int ParserConstant120;

	public static int ParserConstant121;

	public static int ParserConstant122;

	public static int ParserConstant123;

	public static int ParserConstant124;

	public static int ParserConstant125;

	public static int ParserConstant126;

	public static int ParserConstant127;

	public static int ParserConstant128;

	public static int ParserConstant129;

	public static int ParserConstant130;

	public static int ParserConstant131;

	public static int ParserConstant132;

	public static int ParserConstant133;

	public static int ParserConstant134;

	public static int ParserConstant135;

	public static int ParserConstant136;

	public static int ParserConstant137;

	public static int ParserConstant138;

	public static int ParserConstant139;

	public static int ParserConstant140;

	public static int ParserConstant141;

	public static int ParserConstant142;

	public static int ParserConstant143;

	public static int ParserConstant144;

	public static int ParserConstant145;

	public static int ParserConstant146;

	public static int ParserConstant147;

	public static int ParserConstant148;

	public static int ParserConstant149;

	public static int ParserConstant150;

	public static int ParserConstant151;

	private int lookaheadToken = -1;

	private int errorFlag = 0;

	private int errorCount = 0;

	/// <summary>
	/// Construction runs the whole parse at once, and its result code is discarded; errors reach
	/// the user only through the converter's log.
	/// </summary>
	public YaccParser(UnitConverter converter)
	{
		lookahead = new TypeDetails();
		base.currentToken = new TypeDetails();
		errorFlag = 0;
		errorCount = 0;
		lookaheadToken = -1;
		context = converter;
		Attach(converter);
		Preprocessor preprocessor = new Preprocessor(this);
		Parse(preprocessor);
	}

	private int Parse(Preprocessor preprocessor)
	{
		int pairIndex = 0;
		int stateTop = -1;
		int valueTop = -1;
		int reducedTop = 0;
		int action = 0;
		int state = 0;
		int[] stateStack = new int[600];
		TypeDetails[] valueStack = new TypeDetails[600];
		// Both stacks hold 600 entries (indexes 0..599); the push at the top of the loop checks
		// the bound before writing, so a 601st push reports an overflow and stops with result 1
		// instead of throwing.
		while (true)
		{
			try
			{
				if (++stateTop > 599)
				{
					ReportError("pcyacc internal stack overflow", "", preprocessor);
					return 1;
				}
				stateStack[stateTop] = state;
				valueTop++;
				if (lookahead != null)
				{
					valueStack[valueTop] = (TypeDetails)lookahead.Copy();
				}
				else
				{
					valueStack[valueTop] = lookahead;
				}
				bool pushState = false;
				while (true)
				{
					// ShiftBase gives the row offset for this state; values at or below
					// ParserConstant145 mean the state has no token-indexed shift row, so the
					// lookup falls through to the default action.
					action = ShiftBase[state];
					if (action > ParserConstant145)
					{
						if (lookaheadToken < 0)
						{
							// A token is read only when none is pending, so a token that caused a
							// reduce is kept and tried again in the state reached after the
							// reduction.
							lookaheadToken = preprocessor.ReadNonEmptyToken();
							if (lookaheadToken < 0)
							{
								// A negative token from the reader is treated as token 0, the
								// end-of-input marker that the error path tests for.
								lookaheadToken = 0;
							}
						}
						int index = action + lookaheadToken;
						action = index;
						// A shift is valid only when the combined index is inside the packed table
						// and CheckTokens confirms the slot belongs to this token; otherwise the
						// slot belongs to another state's row. Example: offset 40 plus token 7
						// uses slot 47 only if CheckTokens at TargetStates[47] equals 7.
						if (index >= 0 && action < ParserConstant142 && CheckTokens[action = TargetStates[action]] == lookaheadToken)
						{
							// Consuming the token clears the pending marker, so the next pass
							// reads a fresh token.
							lookaheadToken = -1;
							if (base.currentToken != null)
							{
								lookahead = (TypeDetails)base.currentToken.Copy();
							}
							else
							{
								lookahead = base.currentToken;
							}
							state = action;
							// After an error, each successful shift counts down the recovery
							// window. Errors found while it is still open are not counted again.
							if (errorFlag > 0)
							{
								errorFlag--;
							}
							pushState = true;
							break;
						}
					}
					// -2 in DefaultActions marks a state whose action depends on the token and is
					// kept in the LookaheadPairs list, not in the packed table.
					if ((action = DefaultActions[state]) == -2)
					{
						if (lookaheadToken < 0)
						{
							lookaheadToken = preprocessor.ReadNonEmptyToken();
							if (lookaheadToken < 0)
							{
								lookaheadToken = 0;
							}
						}
						pairIndex = 0;
						// LookaheadPairs is a flat list of pairs. A pair (-1, state) starts the
						// block for that state; the pairs after it are (token, action), closed by
						// a pair whose first value is negative, and that closing pair carries the
						// default action.
						while (LookaheadPairs[pairIndex] != -1 || LookaheadPairs[pairIndex + 1] != state)
						{
							pairIndex += 2;
						}
						while (LookaheadPairs[pairIndex += 2] >= 0 && LookaheadPairs[pairIndex] != lookaheadToken)
						{
						}
						// A negative action from the list means accept, so parsing ends with
						// result 0.
						if ((action = LookaheadPairs[pairIndex + 1]) < 0)
						{
							return 0;
						}
					}
					// Parsing also ends with result 0 once the reader passes a line limit derived
					// from the table size; for example, a ParserConstant142 of 5000 stops it after
					// line 1000.
					if (preprocessor.CurrentLine > ParserConstant142 / 5)
					{
						return 0;
					}
					// A nonzero action here is a rule number to reduce; zero means a syntax error
					// and drops into recovery below.
					if (action != 0)
					{
						break;
					}
					// With errorFlag at 3, a shift of the error token has just happened and the
					// current token still does not fit. That token is dropped and another is read,
					// unless it is end of input, where recovery gives up with result 1.
					if (errorFlag == 3)
					{
						if (lookaheadToken == 0)
						{
							return 1;
						}
						lookaheadToken = -1;
						continue;
					}
					if (errorFlag != 0 && errorFlag != 1 && errorFlag != 2)
					{
						break;
					}
					// Only the first error of a burst is counted; errors inside an open recovery
					// window reuse it.
					if (errorFlag == 0)
					{
						errorCount++;
					}
					errorFlag = 3;
					// Pops states until one can shift the error token (ParserConstant140). The
					// value stack is popped in step so the two stacks stay aligned.
					while (stateTop >= 0)
					{
						action = ShiftBase[stateStack[stateTop]] + ParserConstant140;
						if (action >= 0 && action < ParserConstant142 && CheckTokens[TargetStates[action]] == ParserConstant140)
						{
							state = TargetStates[action];
							pushState = true;
							break;
						}
						stateTop--;
						valueTop--;
					}
					// An empty stack with no state able to shift the error token leaves no way to
					// continue, so parsing fails with result 1.
					if (!pushState)
					{
						return 1;
					}
					break;
				}
				if (pushState)
				{
					continue;
				}
				// Reducing pops one entry per right-hand-side symbol. reducedTop keeps the old
				// value top so the actions below can read the popped values: reducedTop is the
				// last symbol and reducedTop - n is n symbols before it.
				stateTop -= RuleLengths[action];
				reducedTop = valueTop;
				valueTop -= RuleLengths[action];
				// The default result of a rule is a copy of its first right-hand-side value.
				// Actions below may replace it, and it is then pushed as the value for the reduced
				// symbol.
				if (valueStack[valueTop + 1] != null)
				{
					lookahead = (TypeDetails)valueStack[valueTop + 1].Copy();
				}
				else
				{
					lookahead = valueStack[valueTop + 1];
				}
				int rule = action;
				// From here action holds the left-hand-side symbol number, not the rule number,
				// and rule keeps the rule number for the switch.
				action = RuleSymbols[action];
				// Goto lookup uses the same packed table. A nonterminal is identified by its
				// negated number in CheckTokens, so it cannot match a token entry, and on a miss
				// the symbol's default goto at ReduceBase is taken.
				int gotoIndex = ReduceBase[action] + stateStack[stateTop] + 1;
				if (gotoIndex >= ParserConstant142 || CheckTokens[state = TargetStates[gotoIndex]] != -action)
				{
					state = TargetStates[ReduceBase[action]];
				}
				// Each rule's action runs after the goto state is chosen and before the next loop
				// pushes state and value, so any change to lookahead here becomes the reduced
				// symbol's value.
				switch (rule)
				{
				case 1:
					base.builder.EndSymbolScope();
					break;
				case 7:
					base.builder.FinishObjectHeader(valueStack[reducedTop - 1]);
					break;
				case 14:
					base.builder.FinishDispatchHeader(valueStack[reducedTop - 1]);
					break;
				case 15:
				case 41:
					base.charReader.EmitEntryPointStatement();
					break;
				case 34:
					base.builder.FinishClassHeader(valueStack[reducedTop - 2]);
					break;
				case 35:
					base.builder.FinishClassHeader(valueStack[reducedTop - 1]);
					break;
				case 38:
				case 298:
				case 396:
				case 513:
					context.Formatter.PushIndex(0);
					break;
				case 39:
				case 299:
				case 397:
				case 514:
					context.Formatter.PushIndex(context.Formatter.PopIndex());
					break;
				case 40:
				case 300:
				case 398:
				case 515:
					base.builder.RegisterTypeArgument(valueStack[reducedTop]);
					break;
				case 58:
					base.builder.FinishInterfaceHeader(valueStack[reducedTop - 1]);
					break;
				case 59:
					base.builder.FinishInterfaceHeader(valueStack[reducedTop - 2]);
					break;
				case 65:
				case 66:
				case 67:
					base.builder.EndUnitAfterSection();
					break;
				case 69:
					base.builder.BeginProgramInitializer();
					break;
				case 70:
					base.builder.BeginInitializationSection();
					break;
				case 71:
					base.builder.BeginFinalizationSection();
					break;
				case 98:
				case 118:
					base.builder.DeclareInlineConstant(valueStack[reducedTop - 2]);
					break;
				case 111:
				case 302:
				case 303:
				case 305:
				case 306:
					base.builder.EndDeclarationScope();
					break;
				case 119:
					base.builder.DeclareConstant(valueStack[reducedTop - 4]);
					break;
				case 122:
				case 124:
				case 126:
				case 633:
				case 658:
				case 660:
					stringReader.EmitBinary(valueStack[reducedTop - 1]);
					break;
				case 127:
				case 661:
					base.identifierReader.TranslateCommand(valueStack[reducedTop]);
					break;
				case 130:
				case 131:
				case 665:
				case 666:
					stringReader.EmitNull();
					break;
				case 134:
				case 667:
					stringReader.EmitNot();
					break;
				case 135:
				case 668:
					stringReader.EmitSign(valueStack[reducedTop - 1]);
					break;
				case 136:
					base.charReader.EmitNestedBlock();
					break;
				case 137:
				case 138:
				case 141:
				case 142:
				case 183:
				case 201:
				case 202:
				case 203:
				case 605:
				case 606:
				case 613:
				case 614:
				case 617:
				case 619:
				case 623:
				case 624:
				case 689:
				case 692:
				case 695:
				case 697:
				case 699:
				case 702:
				case 722:
				case 724:
					// These pass-through rules take the last symbol's value, not the first, as
					// their result.
					lookahead = valueStack[reducedTop];
					break;
				case 139:
				case 620:
					lookahead = base.identifierReader.MergeCallChain(valueStack[reducedTop - 1], valueStack[reducedTop]);
					break;
				case 140:
				case 622:
					// Assigning to lookahead.Name or to its flags here changes the copied first
					// value, never the stored stack entry. Cases that assign a stack entry to
					// lookahead share that entry, so their changes also affect the stack.
					lookahead.IsResolved = true;
					lookahead.IsHidden = true;
					break;
				case 143:
				case 625:
					lookahead.IsResolved = true;
					lookahead.IsHidden = false;
					break;
				case 144:
				case 146:
				case 150:
				case 164:
				case 168:
				case 210:
				case 629:
				case 671:
					context.Converter.PushOperandCount(0);
					break;
				case 145:
				case 147:
				case 151:
				case 165:
				case 169:
				case 211:
				case 630:
				case 672:
					context.Converter.PushOperandCount(context.Converter.PopOperandCount());
					break;
				case 148:
				case 627:
				case 669:
					base.charReader.DiscardExpressionUnless(false);
					break;
				case 149:
					base.charReader.DiscardExpressionUnless(true);
					break;
				case 153:
				case 566:
				case 674:
					base.charReader.EmitRangeCaseLabel();
					break;
				case 154:
					stringReader.EmitNumber(valueStack[reducedTop]);
					break;
				case 155:
					stringReader.EmitBool(true);
					break;
				case 156:
					stringReader.EmitBool(false);
					break;
				case 157:
					// The attribute form with three parts reads the three symbols before the last.
					// The two-part form in the next case passes null for the third part.
					lookahead.Name = "+";
					break;
				case 158:
					lookahead.Name = "-";
					break;
				case 162:
					base.charReader.EmitEmptyBlock();
					break;
				case 163:
					base.charReader.EmitBlockWrap();
					break;
				case 166:
				case 167:
					base.charReader.EmitCompoundBlock();
					break;
				case 175:
				case 176:
					// parseMode -1 marks the end of an implementation part. Cases 260-268, 373 and
					// 380 set it to 1 or 2 for the builder's declaration handling.
					base.builder.parseMode = -1;
					base.builder.EndImplementation();
					break;
				case 177:
					base.builder.BeginImplementation(valueStack[reducedTop - 1]);
					break;
				case 178:
				case 179:
				case 327:
				case 334:
				case 516:
				case 517:
					base.builder.PopValue();
					break;
				case 181:
					lookahead = new TypeDetails();
					lookahead.IsResolved = false;
					base.charReader.DiscardExpressions(1);
					break;
				case 182:
				case 184:
				case 205:
				case 206:
				case 208:
					lookahead = new TypeDetails();
					lookahead.IsResolved = false;
					break;
				case 185:
				case 204:
					lookahead = new TypeDetails();
					lookahead.IsResolved = false;
					base.builder.PushSystemType();
					break;
				case 187:
					base.builder.ApplyArgumentsToTop();
					break;
				case 188:
					base.charReader.DiscardExpression();
					break;
				case 189:
					base.builder.PushSystemType();
					base.charReader.SwapTopTwoExpressions();
					break;
				case 190:
				case 192:
					base.builder.PushSystemType();
					base.charReader.DiscardExpression();
					break;
				case 191:
					base.builder.PushSystemType();
					break;
				case 193:
					base.builder.LookupType(valueStack[reducedTop].Name);
					break;
				case 194:
					base.builder.LookupPointerType(valueStack[reducedTop].Name);
					break;
				case 199:
					base.charReader.AssignVariableValue(valueStack[reducedTop - 2]);
					break;
				case 207:
					lookahead = new TypeDetails();
					lookahead.IsResolved = true;
					lookahead.IsHidden = true;
					break;
				case 209:
					base.builder.DropCountedValues();
					break;
				case 212:
					base.builder.DeclareUnitSymbolWithComment();
					break;
				case 213:
					base.builder.PopRecordMarker();
					break;
				case 228:
					base.charReader.DiscardExpressions(1);
					break;
				case 229:
					base.builder.DiscardLookup("file");
					break;
				case 230:
					base.builder.LookupType("File");
					break;
				case 231:
					base.builder.LookupType("String");
					break;
				case 247:
				case 250:
				case 423:
					base.builder.BeginConversion(valueStack[reducedTop], false);
					break;
				case 260:
				case 261:
				case 262:
				case 263:
				case 267:
				case 268:
					base.builder.parseMode = 1;
					break;
				case 274:
				case 375:
					base.builder.PopAnonymousValues();
					break;
				case 295:
					base.builder.ClearRoutine();
					break;
				case 296:
				case 297:
					base.builder.BuildConstantValue();
					break;
				case 321:
				case 322:
					base.builder.RegisterTypeArgument(valueStack[reducedTop]);
					base.builder.BeginInheritedCall();
					break;
				case 328:
					base.builder.SetPropertyIndex(valueStack[reducedTop - 1]);
					break;
				case 351:
					base.builder.OnNoOpStart();
					break;
				case 352:
					base.builder.SetCallingConvention();
					break;
				case 353:
					base.builder.OnNoOpEnd();
					break;
				case 354:
					base.builder.OnNoOpStatement();
					break;
				case 355:
					base.builder.OnNoOpClose();
					break;
				case 356:
					base.builder.SetPropertyDefaultValue();
					break;
				case 359:
					base.builder.AttachDestructor(valueStack[reducedTop].Name);
					break;
				case 364:
					base.builder.OnNoOpLabel(valueStack[reducedTop].Name);
					break;
				case 373:
				case 380:
					base.builder.parseMode = 2;
					break;
				case 390:
					base.builder.DeclareStaticVariables(valueStack[reducedTop - 2]);
					break;
				case 391:
					base.builder.DeclareStaticVariables(valueStack[reducedTop - 3]);
					break;
				case 392:
					base.charReader.DiscardExpression();
					base.builder.DeclareStaticVariables(valueStack[reducedTop - 1]);
					break;
				case 393:
					base.charReader.DiscardExpression();
					base.builder.DeclareStaticVariables(valueStack[reducedTop]);
					break;
				case 394:
					lookahead = valueStack[reducedTop];
					base.builder.PopValue();
					break;
				case 399:
					base.charReader.DiscardTopExpression();
					break;
				case 406:
				case 407:
				case 413:
				case 414:
					base.builder.FinishImplementationUnit();
					break;
				case 426:
				case 427:
					base.builder.BeginConversion(valueStack[reducedTop], true);
					break;
				case 477:
					base.builder.MarkInteropImport();
					break;
				case 478:
					base.builder.MarkInteropImportWithName();
					break;
				case 479:
					base.builder.MarkInteropImportWithOrdinal();
					break;
				case 483:
					base.charReader.EmitUnsupportedInline();
					break;
				case 485:
					base.charReader.EmitDivision();
					break;
				case 488:
					base.charReader.EmitBinaryOperator(valueStack[reducedTop - 1]);
					break;
				case 493:
					base.charReader.EmitEntryPointStatement();
					break;
				case 499:
				case 507:
					base.builder.AssignFieldValues(valueStack[reducedTop].IsVisible);
					break;
				case 500:
				case 501:
					base.builder.DiscardArgumentsFirst();
					break;
				case 502:
				case 503:
				case 506:
					base.builder.DiscardArgumentsSecond();
					break;
				case 511:
					lookahead = new TypeDetails();
					lookahead.IsVisible = true;
					break;
				case 512:
					lookahead = new TypeDetails();
					lookahead.IsVisible = false;
					break;
				case 523:
					base.charReader.EmitLabel(valueStack[reducedTop - 1]);
					break;
				case 525:
					base.charReader.EmitExpressionStatement();
					break;
				case 529:
					base.charReader.EmitEndIf();
					break;
				case 540:
					base.identifierReader.TranslateDeferred(valueStack[reducedTop - 2]);
					break;
				case 541:
					base.identifierReader.TranslateCommand(valueStack[reducedTop]);
					base.charReader.EmitExpressionStatement();
					break;
				case 542:
					base.charReader.EmitGotoUnsupported(valueStack[reducedTop].Name);
					break;
				case 545:
					base.charReader.EmitStatementText();
					break;
				case 549:
					base.charReader.EmitIf();
					break;
				case 550:
					base.charReader.EmitElse();
					break;
				case 555:
					base.charReader.EmitSwitchEnd(true);
					break;
				case 556:
					base.charReader.EmitSwitchEnd(false);
					break;
				case 557:
					base.charReader.EmitSwitchStart();
					break;
				case 561:
				case 567:
					base.charReader.EmitCaseBreak();
					break;
				case 562:
					base.charReader.EmitCaseLabels();
					break;
				case 563:
					base.charReader.ClearExpressionStack();
					break;
				case 564:
					base.charReader.ReduceExpressionStack();
					break;
				case 568:
					base.charReader.EmitDefaultCase();
					break;
				case 569:
					base.charReader.EmitDoWhileEnd();
					break;
				case 570:
					base.charReader.EmitDoStart();
					break;
				case 571:
					base.charReader.EmitWhileEnd();
					break;
				case 572:
					base.charReader.EmitWhileStart();
					break;
				case 573:
					base.charReader.EmitFor(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 574:
				case 577:
					base.charReader.EmitForEnd();
					break;
				case 575:
					lookahead.IsResolved = true;
					break;
				case 576:
					lookahead.IsResolved = false;
					break;
				case 578:
					base.charReader.EmitForEach(valueStack[reducedTop - 2]);
					break;
				case 580:
					base.identifierReader.PopStackLevel();
					break;
				case 581:
					base.identifierReader.FlushPending();
					break;
				case 584:
				case 585:
					base.identifierReader.PushTempAfterRoot();
					break;
				case 586:
					base.identifierReader.PushTemp();
					break;
				case 587:
					base.charReader.EmitBaseCall(false);
					break;
				case 589:
					base.charReader.EmitTryStart();
					break;
				case 590:
					base.charReader.EmitEndBlock();
					break;
				case 591:
					base.charReader.EmitTryEnd();
					break;
				case 592:
					base.charReader.EmitFinallyStart();
					break;
				case 593:
					base.charReader.EmitCatchStart();
					break;
				case 600:
				case 602:
					base.charReader.EmitCatchEnd();
					break;
				case 601:
					base.charReader.EmitCatchAll();
					break;
				case 603:
					base.charReader.EmitTypedCatch(valueStack[reducedTop]);
					break;
				case 604:
					base.charReader.EmitNamedCatch(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 608:
					base.charReader.EmitThrow(false);
					break;
				case 609:
				case 610:
					base.charReader.EmitThrow(true);
					break;
				case 618:
					lookahead = valueStack[reducedTop];
					// The value is shared with the stack entry, so the prefixed name also shows up
					// in valueStack[reducedTop].
					lookahead.Name = "_INHERITED_." + valueStack[reducedTop].Name;
					base.charReader.MarkConstructorPending();
					break;
				case 621:
					stringReader.EmitParenthesized();
					lookahead.IsLocked = true;
					lookahead.IsRequired = true;
					break;
				case 626:
					lookahead.IsResolved = true;
					lookahead.IsPrivate = true;
					lookahead.IsHidden = false;
					break;
				case 634:
					stringReader.EmitStackItem(2);
					break;
				case 635:
					stringReader.EmitStackItem(3);
					break;
				case 637:
					lookahead.Name = ">";
					break;
				case 638:
					lookahead.Name = "<";
					break;
				case 639:
					lookahead.Name = "L";
					break;
				case 640:
					lookahead.Name = "G";
					break;
				case 641:
					lookahead.Name = "N";
					break;
				case 642:
					lookahead.Name = "I";
					break;
				case 643:
					lookahead.Name = "S";
					break;
				case 644:
					lookahead.Name = "=";
					break;
				case 645:
					lookahead.Name = "+";
					break;
				case 646:
					lookahead.Name = "-";
					break;
				case 647:
					lookahead.Name = "O";
					break;
				case 648:
					lookahead.Name = "X";
					break;
				case 649:
					lookahead.Name = "*";
					break;
				case 650:
					lookahead.Name = "/";
					break;
				case 651:
					lookahead.Name = "D";
					break;
				case 652:
					lookahead.Name = "M";
					break;
				case 653:
					lookahead.Name = "A";
					break;
				case 654:
					lookahead.Name = "H";
					break;
				case 655:
					lookahead.Name = "R";
					break;
				case 656:
					lookahead.Name = "B";
					break;
				case 664:
					base.charReader.EmitArrayInitializer();
					break;
				case 675:
					stringReader.EmitValue(valueStack[reducedTop]);
					break;
				case 685:
					base.charReader.EmitAttribute(valueStack[reducedTop - 3], valueStack[reducedTop - 2], valueStack[reducedTop - 1]);
					break;
				case 686:
					base.charReader.EmitAttribute(valueStack[reducedTop - 2], valueStack[reducedTop - 1], null);
					break;
				case 687:
					lookahead = base.charReader.BuildLabelExpression(valueStack[reducedTop - 1]);
					break;
				case 690:
				case 696:
				case 703:
					lookahead = base.charReader.JoinExpressions(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 691:
					lookahead = base.charReader.ConcatExpressions(valueStack[reducedTop - 1], valueStack[reducedTop]);
					break;
				case 693:
				case 698:
				case 705:
					lookahead = new TypeDetails();
					break;
				case 694:
					lookahead = base.charReader.WrapParenthesized(valueStack[reducedTop - 1]);
					break;
				case 700:
					lookahead = base.charReader.AppendArgument(null);
					break;
				case 701:
					lookahead = base.charReader.AppendArgument(valueStack[reducedTop - 2]);
					break;
				case 704:
					lookahead = base.charReader.BuildAssignmentExpression(valueStack[reducedTop - 2]);
					break;
				case 706:
					lookahead = valueStack[reducedTop];
					lookahead.Name = ", ";
					break;
				case 708:
					base.builder.PushCount(0);
					break;
				case 709:
					base.builder.PushCount(base.builder.PopCount());
					break;
				case 723:
					lookahead = valueStack[reducedTop - 1];
					break;
				case 725:
					lookahead = base.builder.ComposeQualifiedName(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 726:
					base.builder.FinishProcedureBody();
					break;
				case 727:
					base.builder.BeginExportedRoutine();
					break;
				}
			}
			catch (Exception ex)
			{
				context.Log(ex.ToString());
				context.ReportError(ex.Message);
			}
		}
	}

	/// <summary>
	/// detail is appended with no separator, and preprocessor is not used here.
	/// </summary>
	public void ReportError(string message, string detail, Preprocessor preprocessor)
	{
		context.Log(message + detail);
	}
}
