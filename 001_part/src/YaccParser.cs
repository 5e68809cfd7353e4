/*
 * Translates input by running a table-driven LR parser whose rule actions call the builders,
 * readers and emitters reached through the base session. The constructor sets up the token
 * holders, resets error state, attaches the converter, wraps the session in a Preprocessor and
 * calls Parse, so building the object runs the whole parse. Parse keeps parallel state and value
 * stacks and asks the preprocessor for a token only when a table lookup needs one. On each
 * reduction it pops the rule's symbols, finds the next state through the goto tables and runs the
 * switch case for that rule number. The tables are static, so every instance reads the same
 * arrays.
 */
using System;
using System.IO;
public partial class YaccParser : ParseSession
{
	/// <summary>
	/// Exception lists for states whose default action is -2: a pair (-1, state) opens a state's
	/// block, then (token, action) pairs follow until one whose token is negative, and that last
	/// pair's action is the fallback.
	/// </summary>
	public static int[] LookaheadPairs;

	/// <summary>
	/// Shared target array indexed by a base plus a token or state; it gives shift targets and goto
	/// states, and each candidate is checked through CheckTokens.
	/// </summary>
	public static int[] TargetStates;

	/// <summary>
	/// Per-state base added to the lookahead token; it is used only when the base is greater than
	/// ParserConstant145, otherwise the state goes straight to its default action.
	/// </summary>
	public static int[] ShiftBase;

	/// <summary>
	/// Per-nonterminal base for goto lookups; the slot TargetStates[ReduceBase[symbol]] also serves
	/// as that symbol's default goto state.
	/// </summary>
	public static int[] ReduceBase;

	/// <summary>
	/// Maps a rule number to its left-hand symbol, which picks the goto entry after a reduction.
	/// </summary>
	public static int[] RuleSymbols;

	/// <summary>
	/// Number of symbols each rule pops from both stacks when it is reduced.
	/// </summary>
	public static int[] RuleLengths;

	/// <summary>
	/// Indexed by a target state, it holds the token that legally leads there, or the negated
	/// nonterminal for goto entries, so one array checks both shifts and gotos.
	/// </summary>
	public static int[] CheckTokens;

	/// <summary>
	/// Per-state action used when no shift matches: a positive value is the rule to reduce by, 0
	/// starts error handling and -2 sends the lookup through LookaheadPairs.
	/// </summary>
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

	/// <summary>
	/// Added to a stacked state's ShiftBase during error recovery and compared against CheckTokens,
	/// just as the lookahead token is in the shift test.
	/// </summary>
	public static int ParserConstant140;

	public static int ParserConstant141;

	/// <summary>
	/// Upper bound for indexes into TargetStates; an index at or past it counts as no entry.
	/// </summary>
	public static int ParserConstant142;

	public static int ParserConstant143;

	public static int ParserConstant144;

	/// <summary>
	/// States whose ShiftBase is not greater than this never try a shift and take DefaultActions at
	/// once.
	/// </summary>
	public static int ParserConstant145;

	public static int ParserConstant146;

	public static int ParserConstant147;

	public static int ParserConstant148;

	public static int ParserConstant149;

	public static int ParserConstant150;

	public static int ParserConstant151;

	/// <summary>
	/// Token code of the pending lookahead; -1 means none has been read, and 0 stands for end of
	/// input because negative reads are turned into 0.
	/// </summary>
	private int lookaheadToken = -1;

	/// <summary>
	/// Recovery countdown: set to 3 when a syntax error is handled and lowered by one on each
	/// shift, so a new error is reported only after three tokens shift cleanly.
	/// </summary>
	private int errorFlag = 0;

	/// <summary>
	/// Counts reported syntax errors; errors met while errorFlag is still above zero are not
	/// counted.
	/// </summary>
	private int errorCount = 0;

	public YaccParser(UnitConverter converter)
	{
		lookahead = new TypeDetails();
		base.currentToken = new TypeDetails();
		errorFlag = 0;
		errorCount = 0;
		lookaheadToken = -1;
		context = converter;
		// Attach runs before the Preprocessor is built because the preprocessor receives this
		// session and reads tokens through it during Parse.
		Attach(converter);
		Preprocessor preprocessor = new Preprocessor(this);
		// The parse result (0 on accept or early stop, 1 on stack overflow or unrecoverable error)
		// is not kept.
		Parse(preprocessor);
	}

	/// <summary>
	/// Returns 0 when the tables signal accept, 1 on failure; it never returns from the outer loop
	/// any other way.
	/// </summary>
	private int Parse(Preprocessor preprocessor)
	{
		int pairIndex = 0;
		int stateTop = -1;
		int valueTop = -1;
		int reducedTop = 0;
		int action = 0;
		int state = 0;
		// Both stacks hold 600 entries; stateTop and valueTop move together, and the overflow
		// check stops the parse before index 600 is written.
		int[] stateStack = new int[600];
		TypeDetails[] valueStack = new TypeDetails[600];
		while (true)
		{
			try
			{
				// Every outer pass pushes the current state and a copy of lookahead, which after a
				// shift is the shifted token's value and after a reduction is the rule's result.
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
					// Decides one action for the current state; the loop ends with pushState set
					// for a shift or error-recovery push, or with action holding a rule number to
					// reduce by.
					action = ShiftBase[state];
					if (action > ParserConstant145)
					{
						// The token is read lazily, so states decided by their default action
						// alone never consume input.
						if (lookaheadToken < 0)
						{
							lookaheadToken = preprocessor.ReadNonEmptyToken();
							if (lookaheadToken < 0)
							{
								lookaheadToken = 0;
							}
						}
						// Example: base 40 and token 7 give index 47; if
						// CheckTokens[TargetStates[47]] equals 7, TargetStates[47] becomes the new
						// state. Whatever this sets in action is overwritten by DefaultActions
						// below when the shift fails.
						int index = action + lookaheadToken;
						action = index;
						if (index >= 0 && action < ParserConstant142 && CheckTokens[action = TargetStates[action]] == lookaheadToken)
						{
							// Shifting consumes the token, so the next lookup reads a fresh one,
							// and the token's value in currentToken becomes the value pushed with
							// the new state.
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
							if (errorFlag > 0)
							{
								errorFlag--;
							}
							pushState = true;
							break;
						}
					}
					// Reached when no shift applies; the state's default action is used unless it
					// is -2.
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
						// Example with pairs {-1,5, 7,12, 9,0, -2,-1} and state 5: this scan stops
						// at index 0; for token 9 the next scan stops at index 4 and action
						// becomes 0, an error; for token 3 it stops at the terminator at index 6
						// and action -1 accepts.
						while (LookaheadPairs[pairIndex] != -1 || LookaheadPairs[pairIndex + 1] != state)
						{
							pairIndex += 2;
						}
						while (LookaheadPairs[pairIndex += 2] >= 0 && LookaheadPairs[pairIndex] != lookaheadToken)
						{
						}
						// A negative action here means accept, so parsing ends successfully.
						if ((action = LookaheadPairs[pairIndex + 1]) < 0)
						{
							return 0;
						}
					}
					if (preprocessor.CurrentLine > ParserConstant142 / 5)
					{
						return 0;
					}
					// A nonzero action is a rule number to reduce by; zero falls through to error
					// handling.
					if (action != 0)
					{
						break;
					}
					// Still in recovery with no valid action: at end of input give up, otherwise
					// drop the token and retry the same state with the next one.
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
					// Only a fresh error, when recovery is not in progress, is counted and logged.
					if (errorFlag == 0)
					{
						errorCount++;
						ReportError("syntax error at line ", preprocessor.CurrentLine.ToString(), preprocessor);
					}
					errorFlag = 3;
					// Pops states until one can shift ParserConstant140; the value stack is popped
					// in step so both stay aligned. If none can, the parse fails.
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
					if (!pushState)
					{
						return 1;
					}
					break;
				}
				// A shift or recovery push restarts the outer loop, which pushes the new state;
				// reductions continue below.
				if (pushState)
				{
					continue;
				}
				// reducedTop keeps the old top, so inside the switch valueStack[reducedTop] is the
				// rule's last symbol and reducedTop - k is k symbols before it. Example: length 3
				// with valueTop 10 gives reducedTop 10, valueTop 7, first symbol in slot 8.
				stateTop -= RuleLengths[action];
				reducedTop = valueTop;
				valueTop -= RuleLengths[action];
				// The default result of a rule is a copy of its first symbol's value; cases below
				// that assign lookahead replace it.
				if (valueStack[valueTop + 1] != null)
				{
					lookahead = (TypeDetails)valueStack[valueTop + 1].Copy();
				}
				else
				{
					lookahead = valueStack[valueTop + 1];
				}
				int rule = action;
				action = RuleSymbols[action];
				// stateStack[stateTop] is now the state beneath the popped symbols; the negated
				// symbol in CheckTokens confirms the goto entry, else the symbol's default goto is
				// used.
				int gotoIndex = ReduceBase[action] + stateStack[stateTop] + 1;
				if (gotoIndex >= ParserConstant142 || CheckTokens[state = TargetStates[gotoIndex]] != -action)
				{
					state = TargetStates[ReduceBase[action]];
				}
				// Each case runs the translation step for one rule number; several rule numbers
				// share a case when they perform the same step.
				switch (rule)
				{
				case 1:
					base.builder.EndSymbolScope();
					break;
				case 18:
					base.builder.FinishObjectHeader(valueStack[reducedTop - 1]);
					break;
				case 16:
					base.builder.FinishDispatchHeader(valueStack[reducedTop - 1]);
					break;
				case 14:
				case 6:
					base.charReader.EmitEntryPointStatement();
					break;
				case 7:
					base.builder.FinishClassHeader(valueStack[reducedTop - 2]);
					break;
				case 8:
					base.builder.FinishClassHeader(valueStack[reducedTop - 1]);
					break;
				case 9:
				case 273:
				case 200:
				case 320:
					context.Formatter.PushIndex(0);
					break;
				case 10:
				case 274:
				case 201:
				case 321:
					context.Formatter.PushIndex(context.Formatter.PopIndex());
					break;
				case 11:
				case 275:
				case 202:
				case 322:
					base.builder.RegisterTypeArgument(valueStack[reducedTop]);
					break;
				case 26:
					base.builder.FinishInterfaceHeader(valueStack[reducedTop - 1]);
					break;
				case 27:
					base.builder.FinishInterfaceHeader(valueStack[reducedTop - 2]);
					break;
				case 31:
				case 32:
				case 33:
					base.builder.EndUnitAfterSection();
					break;
				case 34:
					base.builder.BeginProgramInitializer();
					break;
				case 35:
					base.builder.BeginInitializationSection();
					break;
				case 36:
					base.builder.BeginFinalizationSection();
					break;
				case 83:
				case 78:
					base.builder.DeclareInlineConstant(valueStack[reducedTop - 2]);
					break;
				case 48:
				case 278:
				case 279:
				case 291:
				case 292:
				case 219:
				case 49:
				case 220:
					base.builder.EndDeclarationScope();
					break;
				case 79:
					base.builder.DeclareConstant(valueStack[reducedTop - 4]);
					break;
				case 382:
				case 384:
				case 386:
				case 498:
				case 520:
				case 522:
					stringReader.EmitBinary(valueStack[reducedTop - 1]);
					break;
				case 387:
				case 523:
					base.identifierReader.TranslateCommand(valueStack[reducedTop]);
					break;
				case 388:
				case 10131:
				case 527:
				case 10666:
					stringReader.EmitNull();
					break;
				case 389:
				case 528:
					stringReader.EmitNot();
					break;
				case 390:
				case 529:
					stringReader.EmitSign(valueStack[reducedTop - 1]);
					break;
				case 395:
					base.charReader.EmitNestedBlock();
					break;
				// Pass-through rules: the result is the last symbol's value rather than the first,
				// with no copy made.
				case 400:
				case 402:
				case 64:
				case 65:
				case 128:
				case 10201:
				case 10202:
				case 10203:
				case 491:
				case 492:
				case 540:
				case 542:
				case 543:
				case 544:
				case 547:
				case 551:
				case 565:
				case 569:
				case 570:
				case 574:
				case 10699:
				case 10702:
				case 102:
				case 577:
				case 304:
					lookahead = valueStack[reducedTop];
					break;
				case 401:
				case 541:
					lookahead = base.identifierReader.MergeCallChain(valueStack[reducedTop - 1], valueStack[reducedTop]);
					break;
				case 404:
				case 548:
					// Flag-setting rules change only the result value, which is the copy of the
					// first symbol taken above.
					lookahead.IsResolved = true;
					lookahead.IsHidden = true;
					break;
				case 405:
				case 549:
				case 550:
					lookahead.IsResolved = true;
					lookahead.IsHidden = false;
					break;
				case 407:
				case 396:
				case 10150:
				case 377:
				case 378:
				case 157:
				case 554:
				case 536:
					// Paired with the next group: one rule pushes a zero operand count on the
					// converter, the other pops it and pushes the result back.
					context.Converter.PushOperandCount(0);
					break;
				case 408:
				case 397:
				case 10151:
				case 375:
				case 376:
				case 379:
				case 158:
				case 555:
				case 537:
					context.Converter.PushOperandCount(context.Converter.PopOperandCount());
					break;
				case 394:
				case 553:
				case 530:
					base.charReader.DiscardExpressionUnless(false);
					break;
				case 10149:
					base.charReader.DiscardExpressionUnless(true);
					break;
				case 399:
				case 458:
				case 539:
					base.charReader.EmitRangeCaseLabel();
					break;
				case 391:
					stringReader.EmitNumber(valueStack[reducedTop]);
					break;
				case 392:
				case 525:
					stringReader.EmitBool(true);
					break;
				case 393:
				case 526:
					stringReader.EmitBool(false);
					break;
				case 410:
					// Operator rules record a one-character code in the result's Name for the rule
					// that consumes it.
					lookahead.Name = "+";
					break;
				case 411:
					lookahead.Name = "-";
					break;
				case 371:
					base.charReader.EmitEmptyBlock();
					break;
				case 372:
					base.charReader.EmitBlockWrap();
					break;
				case 373:
				case 374:
					base.charReader.EmitCompoundBlock();
					break;
				case 96:
				case 97:
					base.builder.parseMode = -1;
					base.builder.EndImplementation();
					break;
				case 101:
					base.builder.BeginImplementation(valueStack[reducedTop - 1]);
					break;
				case 238:
				case 239:
				case 364:
				case 242:
				case 243:
				case 244:
				case 245:
				case 324:
				case 363:
					base.builder.PopValue();
					break;
				case 70:
				case 71:
					lookahead = new TypeDetails();
					lookahead.IsResolved = false;
					base.charReader.DiscardExpressions(1);
					break;
				case 127:
				case 129:
				case 155:
				case 156:
				case 161:
					lookahead = new TypeDetails();
					lookahead.IsResolved = false;
					break;
				case 153:
				case 162:
					lookahead = new TypeDetails();
					lookahead.IsResolved = false;
					base.builder.PushSystemType();
					break;
				case 134:
					base.builder.ApplyArgumentsToTop();
					break;
				case 10188:
					base.charReader.DiscardExpression();
					break;
				case 144:
					base.builder.PushSystemType();
					base.charReader.SwapTopTwoExpressions();
					break;
				case 145:
				case 147:
					base.builder.PushSystemType();
					base.charReader.DiscardExpression();
					break;
				case 146:
					base.builder.PushSystemType();
					break;
				case 135:
					base.builder.LookupType(valueStack[reducedTop].Name);
					break;
				case 143:
					base.builder.LookupPointerType(valueStack[reducedTop].Name);
					break;
				case 152:
					base.charReader.AssignVariableValue(valueStack[reducedTop - 2]);
					break;
				case 154:
					lookahead = new TypeDetails();
					lookahead.IsResolved = true;
					lookahead.IsHidden = true;
					break;
				case 10209:
					base.builder.DropCountedValues();
					break;
				case 193:
					base.builder.DeclareUnitSymbolWithComment();
					break;
				case 191:
				case 192:
					base.builder.PopRecordMarker();
					break;
				case 140:
					base.charReader.DiscardExpressions(1);
					break;
				case 142:
					base.builder.DiscardLookup("file");
					break;
				case 137:
					base.builder.LookupType("File");
					break;
				case 136:
				case 141:
					base.builder.LookupType("String");
					break;
				case 300:
				case 301:
				case 299:
					base.builder.BeginConversion(valueStack[reducedTop], false);
					break;
				case 174:
				case 175:
				case 176:
				case 177:
				case 182:
				case 183:
					base.builder.parseMode = 1;
					break;
				case 180:
				case 188:
					base.builder.PopAnonymousValues();
					break;
				case 234:
					base.builder.ClearRoutine();
					break;
				case 218:
				case 199:
					base.builder.BuildConstantValue();
					break;
				case 235:
				case 236:
					base.builder.RegisterTypeArgument(valueStack[reducedTop]);
					base.builder.BeginInheritedCall();
					break;
				case 252:
				case 253:
					base.builder.SetPropertyIndex(valueStack[reducedTop - 1]);
					break;
				case 257:
					base.builder.OnNoOpStart();
					break;
				case 255:
					base.builder.SetCallingConvention();
					break;
				case 258:
					base.builder.OnNoOpEnd();
					break;
				case 256:
					base.builder.OnNoOpStatement();
					break;
				case 259:
					base.builder.OnNoOpClose();
					break;
				case 254:
					base.builder.SetPropertyDefaultValue();
					break;
				case 251:
					base.builder.AttachDestructor(valueStack[reducedTop].Name);
					break;
				case 250:
					base.builder.OnNoOpLabel(valueStack[reducedTop].Name);
					break;
				case 185:
				case 186:
					base.builder.parseMode = 2;
					break;
				case 267:
					base.builder.DeclareStaticVariables(valueStack[reducedTop - 2]);
					break;
				case 268:
					base.builder.DeclareStaticVariables(valueStack[reducedTop - 3]);
					break;
				case 269:
					base.charReader.DiscardExpression();
					base.builder.DeclareStaticVariables(valueStack[reducedTop - 1]);
					break;
				case 270:
					base.charReader.DiscardExpression();
					base.builder.DeclareStaticVariables(valueStack[reducedTop]);
					break;
				case 271:
					lookahead = valueStack[reducedTop];
					base.builder.PopValue();
					break;
				case 190:
					base.charReader.DiscardTopExpression();
					break;
				case 276:
				case 277:
				case 289:
				case 290:
					base.builder.FinishImplementationUnit();
					break;
				case 302:
				case 303:
					base.builder.BeginConversion(valueStack[reducedTop], true);
					break;
				case 366:
					base.builder.MarkInteropImport();
					break;
				case 367:
					base.builder.MarkInteropImportWithName();
					break;
				case 368:
				case 369:
					base.builder.MarkInteropImportWithOrdinal();
					break;
				case 437:
					base.charReader.EmitUnsupportedInline();
					break;
				case 442:
					base.charReader.EmitDivision();
					break;
				case 10488:
					base.charReader.EmitBinaryOperator(valueStack[reducedTop - 1]);
					break;
				case 15:
					base.charReader.EmitEntryPointStatement();
					break;
				case 311:
				case 317:
					base.builder.AssignFieldValues(valueStack[reducedTop].IsVisible);
					break;
				case 312:
				case 313:
					base.builder.DiscardArgumentsFirst();
					break;
				case 314:
				case 315:
				case 316:
					base.builder.DiscardArgumentsSecond();
					break;
				case 318:
					lookahead = new TypeDetails();
					lookahead.IsVisible = true;
					break;
				case 319:
					lookahead = new TypeDetails();
					lookahead.IsVisible = false;
					break;
				case 421:
				case 422:
					base.charReader.EmitLabel(valueStack[reducedTop - 1]);
					break;
				case 423:
					base.charReader.EmitExpressionStatement();
					break;
				case 443:
				case 444:
					base.charReader.EmitEndIf();
					break;
				case 439:
					base.identifierReader.TranslateDeferred(valueStack[reducedTop - 2]);
					break;
				case 424:
					base.identifierReader.TranslateCommand(valueStack[reducedTop]);
					base.charReader.EmitExpressionStatement();
					break;
				case 425:
					base.charReader.EmitGotoUnsupported(valueStack[reducedTop].Name);
					break;
				case 418:
					base.charReader.EmitStatementText();
					break;
				case 445:
					base.charReader.EmitIf();
					break;
				case 446:
					base.charReader.EmitElse();
					break;
				case 448:
					base.charReader.EmitSwitchEnd(true);
					break;
				case 447:
					base.charReader.EmitSwitchEnd(false);
					break;
				case 449:
					base.charReader.EmitSwitchStart();
					break;
				case 453:
				case 459:
					base.charReader.EmitCaseBreak();
					break;
				case 454:
					base.charReader.EmitCaseLabels();
					break;
				case 455:
					base.charReader.ClearExpressionStack();
					break;
				case 456:
					base.charReader.ReduceExpressionStack();
					break;
				case 460:
					base.charReader.EmitDefaultCase();
					break;
				case 461:
					base.charReader.EmitDoWhileEnd();
					break;
				case 462:
					base.charReader.EmitDoStart();
					break;
				case 463:
					base.charReader.EmitWhileEnd();
					break;
				case 464:
					base.charReader.EmitWhileStart();
					break;
				case 467:
					base.charReader.EmitFor(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 465:
				case 466:
					base.charReader.EmitForEnd();
					break;
				case 469:
					lookahead.IsResolved = true;
					break;
				case 470:
					lookahead.IsResolved = false;
					break;
				case 471:
					base.charReader.EmitForEach(valueStack[reducedTop - 2]);
					break;
				case 472:
					base.identifierReader.PopStackLevel();
					break;
				case 473:
					base.identifierReader.FlushPending();
					break;
				case 475:
				case 10585:
					base.identifierReader.PushTempAfterRoot();
					break;
				case 474:
					base.identifierReader.PushTemp();
					break;
				case 426:
					base.charReader.EmitBaseCall(false);
					break;
				case 478:
					base.charReader.EmitTryStart();
					break;
				case 476:
					base.charReader.EmitEndBlock();
					break;
				case 477:
					base.charReader.EmitTryEnd();
					break;
				case 479:
					base.charReader.EmitFinallyStart();
					break;
				case 480:
					base.charReader.EmitCatchStart();
					break;
				case 488:
				case 484:
				case 485:
					base.charReader.EmitCatchEnd();
					break;
				case 493:
					base.charReader.EmitCatchAll();
					break;
				case 490:
					base.charReader.EmitTypedCatch(valueStack[reducedTop]);
					break;
				case 489:
					base.charReader.EmitNamedCatch(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 494:
					base.charReader.EmitThrow(false);
					break;
				case 495:
				case 496:
					base.charReader.EmitThrow(true);
					break;
				case 545:
					// The result is the stacked object itself, so renaming it also changes the
					// entry still held in valueStack.
					lookahead = valueStack[reducedTop];
					lookahead.Name = "_INHERITED_." + valueStack[reducedTop].Name;
					base.charReader.MarkConstructorPending();
					break;
				case 403:
				case 546:
					stringReader.EmitParenthesized();
					lookahead.IsLocked = true;
					lookahead.IsRequired = true;
					break;
				case 552:
					lookahead.IsResolved = true;
					lookahead.IsPrivate = true;
					lookahead.IsHidden = false;
					break;
				case 557:
					stringReader.EmitStackItem(2);
					break;
				case 558:
					stringReader.EmitStackItem(3);
					break;
				case 499:
					lookahead.Name = ">";
					break;
				case 500:
					lookahead.Name = "<";
					break;
				case 501:
					lookahead.Name = "L";
					break;
				case 502:
					lookahead.Name = "G";
					break;
				case 503:
					lookahead.Name = "N";
					break;
				case 504:
					lookahead.Name = "I";
					break;
				case 505:
					lookahead.Name = "S";
					break;
				case 506:
					lookahead.Name = "=";
					break;
				case 507:
					lookahead.Name = "+";
					break;
				case 508:
					lookahead.Name = "-";
					break;
				case 509:
					lookahead.Name = "O";
					break;
				case 510:
					lookahead.Name = "X";
					break;
				case 511:
					lookahead.Name = "*";
					break;
				case 512:
					lookahead.Name = "/";
					break;
				case 513:
					lookahead.Name = "D";
					break;
				case 514:
					lookahead.Name = "M";
					break;
				case 515:
					lookahead.Name = "A";
					break;
				case 516:
					lookahead.Name = "H";
					break;
				case 517:
					lookahead.Name = "R";
					break;
				case 518:
					lookahead.Name = "B";
					break;
				case 531:
					base.charReader.EmitArrayInitializer();
					break;
				case 524:
					stringReader.EmitValue(valueStack[reducedTop]);
					break;
				case 559:
					// Three-part attributes pass three values; the two-part form passes null for
					// the missing one.
					base.charReader.EmitAttribute(valueStack[reducedTop - 3], valueStack[reducedTop - 2], valueStack[reducedTop - 1]);
					break;
				case 560:
					base.charReader.EmitAttribute(valueStack[reducedTop - 2], valueStack[reducedTop - 1], null);
					break;
				case 561:
					lookahead = base.charReader.BuildLabelExpression(valueStack[reducedTop - 1]);
					break;
				case 563:
				case 571:
				case 575:
					lookahead = base.charReader.JoinExpressions(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 564:
					lookahead = base.charReader.ConcatExpressions(valueStack[reducedTop - 1], valueStack[reducedTop]);
					break;
				case 562:
				case 566:
				case 567:
					lookahead = new TypeDetails();
					break;
				case 568:
					lookahead = base.charReader.WrapParenthesized(valueStack[reducedTop - 1]);
					break;
				case 572:
					lookahead = base.charReader.AppendArgument(null);
					break;
				case 573:
					lookahead = base.charReader.AppendArgument(valueStack[reducedTop - 2]);
					break;
				case 576:
					lookahead = base.charReader.BuildAssignmentExpression(valueStack[reducedTop - 2]);
					break;
				case 10706:
					// As with case 545, Name is set on the object still held in the value stack.
					lookahead = valueStack[reducedTop];
					lookahead.Name = ", ";
					break;
				// Start-and-carry pair on the builder's count stack, in the same style as the
				// index and operand counters above.
				case 138:
					base.builder.PushCount(0);
					break;
				case 139:
					base.builder.PushCount(base.builder.PopCount());
					break;
				case 103:
				case 468:
					lookahead = valueStack[reducedTop - 1];
					break;
				case 305:
				case 578:
					lookahead = base.builder.ComposeQualifiedName(valueStack[reducedTop - 2], valueStack[reducedTop]);
					break;
				case 533:
					base.builder.FinishProcedureBody();
					break;
				case 534:
				case 535:
					base.builder.BeginExportedRoutine();
					break;
				}
			}
			catch (Exception ex)
			{
				// A failure in a table lookup or rule action is logged and reported, then the
				// outer loop resumes and pushes the current state again.
				context.Log(ex.ToString());
				context.ReportError(ex.Message);
			}
		}
	}

	/// <summary>
	/// Only logs the message with its detail through context; the preprocessor argument is not
	/// used, and counting errors is left to the caller.
	/// </summary>
	public void ReportError(string message, string detail, Preprocessor preprocessor)
	{
		context.Log(message + detail);
	}
}
