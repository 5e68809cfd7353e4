/*
 * Runs a table-driven LALR parse over tokens from a Preprocessor and calls builder, formatter and
 * preprocessor hooks as grammar rules are reduced. Constructing a Parser attaches the
 * UnitConverter and runs Parse to completion right away. Parse keeps parallel state and value
 * stacks. It shifts through ShiftIndex, NextState and CheckTable, picks reductions from
 * DefaultReduction or LookaheadPairs, and moves on through GotoBase after each reduction. Semantic
 * values pass through the lookahead field: a shift sets it from currentToken, a reduction sets it
 * to the rule's result, and the next outer iteration pushes it. Syntax errors use yacc-style
 * recovery through ErrorToken and a countdown in errorFlag.
 */
using System;
using System.Windows.Forms;
public partial class Parser: ParseSession
{
/// <summary>
/// Flat list read in pairs. A (-1, state) pair opens the block for a state whose DefaultReduction
/// is -2. It is followed by (token, action) pairs and ends at the first pair whose token is
/// negative. That last pair's action is the fallback, and a negative action there means accept.
/// </summary>
public static int[] LookaheadPairs;
/// <summary>
/// Target states, indexed by ShiftIndex[state] + token for shifts and by GotoBase[symbol] + state +
/// 1 for gotos, each checked through CheckTable.
/// </summary>
public static int[] NextState;
public static int[] ShiftIndex;
public static int[] GotoBase;
/// <summary>
/// Per rule: the nonterminal it produces and how many stack entries a reduction by it pops.
/// </summary>
public static int[] RuleSymbol;
public static int[] RuleLength;
/// <summary>
/// Indexed by target state: the token that shifts into it, or the negated nonterminal for a goto. A
/// mismatch means the packed entry belongs to some other state.
/// </summary>
public static int[] CheckTable;
/// <summary>
/// Rule to reduce by when no shift applies: 0 means a syntax error, and -2 means look the token up
/// in LookaheadPairs.
/// </summary>
public static int[] DefaultReduction;
public static int ParserConstant01;
public static int ParserConstant02;
public static int ParserConstant03;
public static int ParserConstant04;
public static int ParserConstant05;
public static int ParserConstant06;
public static int ParserConstant07;
public static int ParserConstant08;
public static int ParserConstant09;
public static int ParserConstant10;
public static int ParserConstant11;
public static int ParserConstant12;
public static int ParserConstant13;
public static int ParserConstant14;
public static int ParserConstant15;
public static int ParserConstant16;
public static int ParserConstant17;
public static int ParserConstant18;
public static int ParserConstant19;
public static int ParserConstant20;
public static int ParserConstant21;
public static int ParserConstant22;
public static int ParserConstant23;
public static int ParserConstant24;
public static int ParserConstant25;
public static int ParserConstant26;
public static int ParserConstant27;
public static int ParserConstant28;
public static int ParserConstant29;
public static int ParserConstant30;
public static int ParserConstant31;
public static int ParserConstant32;
public static int ParserConstant33;
public static int ParserConstant34;
public static int ParserConstant35;
public static int ParserConstant36;
public static int ParserConstant37;
public static int ParserConstant38;
public static int ParserConstant39;
public static int ParserConstant40;
public static int ParserConstant41;
public static int ParserConstant42;
public static int ParserConstant43;
public static int ParserConstant44;
public static int ParserConstant45;
public static int ParserConstant46;
public static int ParserConstant47;
public static int ParserConstant48;
public static int ParserConstant49;
public static int ParserConstant50;
public static int ParserConstant51;
public static int ParserConstant52;
public static int ParserConstant53;
public static int ParserConstant54;
public static int ParserConstant55;
public static int ParserConstant56;
public static int ParserConstant57;
public static int ParserConstant58;
public static int ParserConstant59;
public static int ParserConstant60;
public static int ParserConstant61;
public static int ParserConstant62;
public static int ParserConstant63;
public static int ParserConstant64;
public static int ParserConstant65;
public static int ParserConstant66;
public static int ParserConstant67;
public static int ParserConstant68;
public static int NameToken;
public static int ParserConstant69;
public static int ParserConstant70;
public static int ParserConstant71;
public static int ParserConstant72;
public static int ParserConstant73;
public static int ParserConstant74;
public static int ParserConstant75;
public static int ParserConstant76;
public static int ParserConstant77;
public static int ParserConstant78;
public static int ParserConstant79;
public static int ParserConstant80;
public static int ParserConstant81;
public static int ParserConstant82;
public static int ParserConstant83;
public static int ParserConstant84;
public static int ParserConstant85;
public static int ParserConstant86;
public static int ParserConstant87;
public static int ParserConstant88;
public static int ParserConstant89;
public static int ParserConstant90;
public static int ParserConstant91;
public static int ParserConstant92;
public static int ParserConstant93;
public static int ParserConstant94;
public static int ParserConstant95;
public static int ParserConstant96;
public static int ParserConstant97;
public static int ParserConstant98;
public static int ParserConstant99;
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
public static int LiteralToken;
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
/// <summary>
/// Token shifted during error recovery and left out of the list of expected tokens.
/// </summary>
public static int ErrorToken;
public static int ParserConstant138;
/// <summary>
/// Upper bound for every index into NextState.
/// </summary>
public static int TableLength;
public static int ParserConstant139;
public static int ParserConstant140;
/// <summary>
/// A ShiftIndex entry at or below this value means the state has no shift actions, so the token is
/// not read for a shift.
/// </summary>
public static int ShiftBoundary;
public static int ParserConstant141;
public static int ParserConstant142;
public static int ParserConstant143;
public static int ParserConstant144;
public static int ParserConstant145;
public static int ParserConstant146;
/// <summary>
/// -1 means no token is buffered, so the next check reads one. 0 is end of input and replaces any
/// negative value from ReadNonEmptyToken.
/// </summary>
private int token = -1;
/// <summary>
/// Set to 3 on a syntax error and decremented on each shift. While it is above zero, new errors are
/// neither reported nor counted.
/// </summary>
private int errorFlag = 0;
private int errorCount = 0;

/// <summary>
/// Parsing happens inside the constructor, so a constructed Parser has already consumed its whole
/// input.
/// </summary>
public Parser(UnitConverter unit)
{
lookahead = new TypeDetails();
currentToken = new TypeDetails();
errorFlag = 0;
errorCount = 0;
token = -1;
context = unit;
this.Attach(unit);
Preprocessor preprocessor = new Preprocessor(this);
preprocessor.DirectivesEnabled = true;
this.Parse(preprocessor);
}
private int Parse(Preprocessor preprocessor)
{
int pairIndex = 0;
int stateTop = - 1;
int valueTop = - 1;
int valueBase = 0;
int gotoIndex, rule, action;
int state = 0;
// states[i] and values[i] move together. Pushing past index 599 ends the parse with 1.
int[] states = new int[600];
TypeDetails[] values = new TypeDetails[600];
while (true)
	{
	try
		{
		if ((stateTop = stateTop + 1) > 599)
			{
			this.ReportError("pcyacc internal stack overflow","",preprocessor);
			return 1;
			}
		states[stateTop] = state;
		valueTop++;
		// A null lookahead is stored as is, because Copy cannot be called on null. Otherwise the
		// stack receives the result of Copy rather than the field's reference.
		if (lookahead == null)
			{
			values[valueTop] = lookahead;
			}
		else
			{
			values[valueTop] = (TypeDetails)lookahead.Copy();
			}
		int next;
		bool shifted = false;
		bool reduce = false;
		while (true)
			{
			// A shift is tried first. A token is read only when the state has shift entries and
			// none is buffered.
			action = ShiftIndex[state];
			if (action > ShiftBoundary)
				{
				if (token < 0)
					{
					token = next = preprocessor.ReadNonEmptyToken();
					if (next < 0)
						{
						token = 0;
						}
					}
				int shiftIndex;
				// Example: with action 10 and token 5 the candidate index is 15. It is used only
				// if 15 < TableLength and CheckTable[NextState[15]] is 5, and then NextState[15]
				// becomes the state.
				if ((shiftIndex = action + token) >= 0 && (action = shiftIndex) < TableLength && CheckTable[action = NextState[action]] == token)
					{
					// The token is consumed, and its semantic value becomes lookahead, which the
					// outer loop pushes next.
					token = -1;
					if (currentToken == null)
						{
						lookahead = currentToken;
						}
					else
						{
						lookahead = (TypeDetails)currentToken.Copy();
						}
					state = action;
					if (errorFlag > 0)
						{
						errorFlag--;
						}
					shifted = true;
					break;
					}
				}
			// No shift matched, so the state's default rule is used, or the per-token list when
			// the default is -2.
			if ((action = DefaultReduction[state]) == -2)
				{
				if (token < 0)
					{
					token = next = preprocessor.ReadNonEmptyToken();
					if (next < 0)
						{
						token = 0;
						}
					}
				for (pairIndex = 0; LookaheadPairs[pairIndex] != -1 || LookaheadPairs[pairIndex + 1] != state; pairIndex += 2)
					{
					}
				while ((LookaheadPairs[pairIndex = pairIndex + 2]) >= 0)
					{
					if (LookaheadPairs[pairIndex] == token)
						{
						break;
						}
					}
				if ((action = LookaheadPairs[pairIndex + 1]) < 0)
					{
					return 0;
					}
				}
			// A nonzero action is the rule number to reduce by; zero falls through to error
			// handling.
			if (action != 0)
				{
				break;
				}
			switch (errorFlag)
			{
			case 0:
				int reportBase;
				if ((reportBase = (action = ShiftIndex[state])) > ShiftBoundary && action < TableLength)
					{
					// Each candidate terminal is expected - action. It is logged as required when
					// CheckTable confirms that shifting it from this state is valid, unless it is
					// ErrorToken.
					for (int expected = ((action > 0)?action:0);expected < TableLength;expected++)
						{
						if (CheckTable[NextState[expected]] == expected - action && expected - action != ErrorToken)
							{
							context.Log(expected - action," required");
							}
						}
					context.ReportSyntaxError();
					}
				errorCount++;
				errorFlag = 3;
				// Pops both stacks until a stacked state can shift ErrorToken. The resulting state
				// is pushed on the next outer iteration, above the state that was kept. If the
				// stack empties, the parse fails with 1.
				while (stateTop >= 0)
					{
					int recoverIndex;
					if (((recoverIndex = (action = ShiftIndex[states[stateTop]]) + ErrorToken) >= 0) && (action = recoverIndex) < TableLength && CheckTable[NextState[action]] == ErrorToken)
						{
						state = NextState[action];
						shifted = true;
						break;
						}
					stateTop--;
					valueTop--;
					}
				if (!shifted)
					{
					return 1;
					}
				break;
			// A new error before three shifts have passed since the last one: recover again
			// silently, without reporting or counting it.
			case 1:
			case 2:
				errorFlag = 3;
				while (stateTop >= 0)
					{
					int recoverIndex;
					if (((recoverIndex = (action = ShiftIndex[states[stateTop]]) + ErrorToken) >= 0) && (action = recoverIndex) < TableLength && CheckTable[NextState[action]] == ErrorToken)
						{
						state = NextState[action];
						shifted = true;
						break;
						}
					stateTop--;
					valueTop--;
					}
				if (!shifted)
					{
					return 1;
					}
				break;
			// Just after recovery, the offending token is thrown away. The inner loop retries the
			// same state with a fresh token, because neither shifted nor reduce is set. At end of
			// input the parse fails with 1.
			case 3:
				if (token == 0)
					{
					return 1;
					}
				token = - 1;
				break;
			default:
				reduce = true;
				break;
			}
			if (shifted || reduce)
				{
				break;
				}
			}
		if (shifted)
			{
			continue;
			}
		// Example: a rule of length 3 with valueTop 7 leaves valueTop 4 and valueBase 7. Its
		// symbols are then values[5], values[6] and values[7], which actions read as
		// values[valueBase - 2], values[valueBase - 1] and values[valueBase].
		stateTop -= RuleLength[action];
		valueBase = valueTop;
		valueTop -= RuleLength[action];
		// By default the result is the first right-hand symbol's value, copied the same way as on
		// a push.
		if (values[valueTop + 1] == null)
			{
			lookahead = values[valueTop + 1];
			}
		else
			{
			lookahead = (TypeDetails)values[valueTop + 1].Copy();
			}
		rule = action;
		action = RuleSymbol[action];
		// Finds the goto for the rule's nonterminal from the state now on top. If the index is out
		// of range or CheckTable does not hold the negated nonterminal, the default entry
		// NextState[GotoBase[symbol]] is used.
		if ((gotoIndex = GotoBase[action] + states[stateTop] + 1) >= TableLength || CheckTable[state = NextState[gotoIndex]] != - action)
			{
			state = NextState[GotoBase[action]];
			}
		// Actions keyed by rule number run after the goto state is chosen. Any assignment to
		// lookahead here replaces the default result that the outer loop pushes for the
		// nonterminal.
		switch (rule)
		{
		case 1:builder.EndUnitScope();
			break;
		case 13:preprocessor.ConditionalsEnabled = true;
			break;
		case 14:builder.BeginPackage(values[valueBase - 1]);
			break;
		case 12:preprocessor.ConditionalsEnabled = false;
			break;
		case 16:builder.ProcessUsesClauses();
			break;
		case 18:builder.ProcessUsesClauses();
			break;
		case 11:builder.BeginLibrary(values[valueBase - 1]);
			break;
		case 68:preprocessor.ExpectingDirective = false;
			break;
		case 67:preprocessor.ExpectingDirective = true;
			break;
		case 7:builder.BeginProgram(values[valueBase - 2],true);
			break;
		case 8:builder.BeginProgram(values[valueBase - 1],false);
			break;
		// Rules 41, 34, 37 and 249 push a fresh zero index on the formatter. Their partners pop
		// the top index and push it back, which leaves the stack depth unchanged.
		case 41:context.Formatter.PushIndex(0);
			break;
		case 42:context.Formatter.PushIndex(context.Formatter.PopIndex());
			break;
		case 43:builder.RegisterTypeArgument(values[valueBase]);
			break;
		case 33:builder.ProcessUsesClauses();
			break;
		case 35:context.Formatter.PushIndex(context.Formatter.PopIndex());
			break;
		case 34:context.Formatter.PushIndex(0);
			break;
		case 36:builder.RegisterTypeArgument(values[valueBase]);
			break;
		case 31:builder.ProcessUsesClauses();
			break;
		case 38:context.Formatter.PushIndex(context.Formatter.PopIndex());
			break;
		case 37:context.Formatter.PushIndex(0);
			break;
		case 39:builder.RegisterTypeArgument(values[valueBase]);
			break;
		case 40:builder.RegisterTypePair(values[valueBase - 2],values[valueBase]);
			break;
		case 20:builder.BeginUnit(values[valueBase - 1]);
			break;
		case 21:builder.BeginUnit(values[valueBase - 2]);
			break;
		case 320:builder.CloseFrame();preprocessor.ExpectingDirective = false;
			break;
		case 111:builder.parseMode = -1;builder.ResetDeclarationState();preprocessor.PushSkipState(false);
			break;
		case 112:builder.parseMode = -1;builder.ResetDeclarationState();preprocessor.PushSkipState(false);
			break;
		case 114:builder.BeginTypeDeclaration(values[valueBase - 1]);preprocessor.PushSkipState(true);
			break;
		case 149:builder.parseMode = 1;builder.pendingKind = 5;builder.BeginRecord();
			break;
		case 148:builder.PushCurrentSymbol();
			break;
		case 360:preprocessor.ExpectingDirective = false;
			break;
		case 362:preprocessor.ExpectingDirective = false;
			break;
		// When this call returns true, the buffered token is dropped so the next lookahead comes
		// fresh from the preprocessor. The TryReadDirective, EnsureToken, TryReadSpecifier and
		// ShouldAbortFrame cases below follow the same pattern.
		case 361:if (preprocessor.InsertToken(';'))
			{
			token = - 1;
			}
			break;
		case 353:if (preprocessor.TryReadDirective())
			{
			token = - 1;
			}
			break;
		case 256:builder.LoadSymbolDeclaration(values[valueBase],3);
			break;
		case 257:builder.LoadSymbolDeclaration(values[valueBase],4);
			break;
		case 164:builder.parseMode = 1;builder.pendingKind = 1;builder.BeginClassBody();
			break;
		case 166:builder.parseMode = 1;builder.pendingKind = 1;builder.BeginClassBody();
			break;
		case 175:builder.parseMode = 1;builder.pendingKind = 2;builder.BeginClassBody();
			break;
		case 176:builder.parseMode = 1;builder.pendingKind = 2;builder.BeginClassBody();
			break;
		case 172:builder.parseMode = 1;builder.pendingKind = 1;builder.BeginClassBody();
			break;
		case 150:builder.parseMode = 1;builder.pendingKind = 5;builder.BeginRecord();
			break;
		case 168:builder.ApplyRecordVisibility(NameToken);
			break;
		case 169:builder.ApplyRecordVisibility(LiteralToken);
			break;
		// Rules 202 to 208 each set a fixed Visibility value; 204 and 205 share one value, and so
		// do 206 and 207.
		case 202:builder.Visibility = (8);
			break;
		case 203:builder.Visibility = (1);
			break;
		case 204:builder.Visibility = (4);
			break;
		case 205:builder.Visibility = (4);
			break;
		case 206:builder.Visibility = (2);
			break;
		case 207:builder.Visibility = (2);
			break;
		case 208:builder.Visibility = (16);
			break;
		case 217:preprocessor.ExpectingSpecifier = false;
			break;
		case 216:if (preprocessor.EnsureToken(';'))
			{
			token = - 1;
			}
			break;
		case 209:if (preprocessor.EnsureToken(';'))
			{
			token = - 1;
			}
			break;
		case 193:builder.CloseFrame();preprocessor.ExpectingDirective = false;
			break;
		case 213:if (preprocessor.TryReadDirective())
			{
			token = - 1;
			}
			break;
		case 319:if (preprocessor.TryReadDirective())
			{
			token = - 1;
			}
			break;
		case 215:if (preprocessor.TryReadSpecifier())
			{
			token = - 1;
			}
			break;
		case 179:builder.parseMode = 2;builder.pendingKind = 3;builder.BeginClassBody();
			break;
		case 180:builder.parseMode = 2;builder.pendingKind = 3;builder.BeginClassBody();
			break;
		case 185:builder.CloseFrame();preprocessor.ExpectingDirective = false;
			break;
		case 162:preprocessor.ExpectingDirective = false;
			break;
		case 211:builder.BindMethodImplementation(values[valueBase - 2],values[valueBase]);
			break;
		case 212:builder.BindMethodImplementation(values[valueBase - 2],values[valueBase]);
			break;
		case 321:builder.CompleteFrameAndContinue();
			break;
		case 323:builder.CompleteFrameAndContinue();
			break;
		case 322:builder.CompleteFrameAndContinue();
			break;
		case 324:builder.CompleteFrameAndContinue();
			break;
		case 329:preprocessor.ExpectingDirective = false;
			break;
		case 330:preprocessor.ExpectingDirective = false;
			break;
		case 326:if (builder.ShouldAbortFrame(preprocessor))
			{
			token = - 1;
			}
			break;
		case 328:if (builder.ShouldAbortFrame(preprocessor))
			{
			token = - 1;
			}
			break;
		case 325:if (preprocessor.TryReadDirective())
			{
			token = - 1;
			}
			break;
		case 255:builder.LoadSymbolDeclaration(values[valueBase],2);
			break;
		case 254:builder.LoadSymbolDeclaration(values[valueBase],1);
			break;
		case 258:builder.LoadSymbolDeclaration(values[valueBase],5);
			break;
		case 327:if (preprocessor.TryReadDirective())
			{
			token = - 1;
			}
			break;
		case 282:builder.MarkFrameBreak();
			break;
		case 283:builder.MarkFrameReturned();
			break;
		case 284:builder.MarkFrameContinue();
			break;
		case 285:builder.MarkFrameRaised();
			break;
		case 286:builder.MarkFrameExited();
			break;
		case 409:preprocessor.IsInterfaceSection = false;
			break;
		case 408:preprocessor.IsInterfaceSection = true;
			break;
		case 366:charReader.Diagnostics();
			break;
		// Rule 239 pushes a zero count on the formatter, and rule 240 pops the top count and
		// pushes it back.
		case 239:context.Formatter.PushCount(0);
			break;
		case 240:context.Formatter.PushCount(context.Formatter.PopCount());
			break;
		case 242:builder.SetTypeAncestor(values[valueBase]);
			break;
		// These rules produce a new TypeDetails whose Name is the keyword, rather than a value
		// taken from the stack.
		case 245:lookahead = new TypeDetails();lookahead.Name = "class";
			break;
		case 246:lookahead = new TypeDetails();lookahead.Name = "struct";
			break;
		case 247:lookahead = values[valueBase];
			break;
		case 249:context.Formatter.PushIndex(0);
			break;
		case 250:context.Formatter.PushIndex(context.Formatter.PopIndex());
			break;
		case 251:builder.RegisterTypeArgument(values[valueBase]);
			break;
		case 236:lookahead = values[valueBase];
			break;
		// Unlike the default result, this takes the stacked value itself with no Copy, so
		// IsPrivate is also set on that stack entry.
		case 237:lookahead = values[valueBase - 1];lookahead.IsPrivate = true;
			break;
		case 252:lookahead = values[valueBase];
			break;
		// The result is built from the first and third right-hand symbols.
		case 253:lookahead = builder.ComposeGenericTypeName(values[valueBase - 2],values[valueBase]);
			break;
		}
		}
	catch(System.Exception ex)
		{
		// An exception is logged in full and reported by message. The outer loop then continues,
		// pushing the current state again on its next pass.
		context.Log(ex.ToString());
		context.ReportError(ex.Message);
		}
	}
}
/// <summary>
/// Message and detail are joined with no separator, so an empty detail logs the message alone.
/// </summary>
public void ReportError(string message,string detail,Preprocessor preprocessor)
{
context.Log(message + detail);
}
}
