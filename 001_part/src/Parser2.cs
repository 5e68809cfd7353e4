public partial class Parser2 : ParseSession
{
  /// <summary>
  /// A flat list of integer pairs searched when a state's DefaultAction is -2. A pair whose first
  /// entry is -1 opens the block for the state named in its second entry. Pairs of token code and
  /// action follow, up to a pair whose token entry is negative, and the action of that pair acts as
  /// the block's fallback.
  /// </summary>
  public static int[] ActionCheck;
  /// <summary>
  /// The packed transition table. Shift and recovery lookups index it with a StateBase entry plus a
  /// symbol code, and gotos index it with a GotoBase entry plus a stacked state. The entry found is
  /// the candidate target state.
  /// </summary>
  public static int[] StateNext;
  /// <summary>
  /// The per-state offset into StateNext for shifts. A value not above ShiftLimit means the state
  /// has no shift row, so Parse goes straight to DefaultAction.
  /// </summary>
  public static int[] StateBase;
  /// <summary>
  /// The per-nonterminal offset into StateNext used after a reduction. StateNext[GotoBase[lhs]]
  /// itself is the fallback goto target when the check on the computed slot fails.
  /// </summary>
  public static int[] GotoBase;
  /// <summary>
  /// Maps a rule number to the nonterminal it produces. That number indexes GotoBase, and its
  /// negation is what StateCheck must hold for a goto slot to be accepted.
  /// </summary>
  public static int[] RuleLhs;
  /// <summary>
  /// The number of right-side symbols in each rule, which is how many entries a reduction pops from
  /// both stacks.
  /// </summary>
  public static int[] RuleLength;
  /// <summary>
  /// Indexed by a candidate target state, it holds the symbol that must lead into that state. This
  /// is a token code for shifts, ReduceSymbol for error recovery and a negated nonterminal for
  /// gotos. A mismatch means the packed slot belongs to some other state.
  /// </summary>
  public static int[] StateCheck;
  /// <summary>
  /// The per-state action taken when no shift matches. A value of 0 signals a syntax error and -2
  /// sends Parse to the ActionCheck pair list. Any other value is used as the number of the rule to
  /// reduce by.
  /// </summary>
  public static int[] DefaultAction;
  public static int TerminalCount;
  public static int EndOfInputToken;
  public static int EmptyRuleToken;
  public static int ErrorToken;
  public static int InitialState;
  public static int FinalState;
  public static int SymbolCount;
  public static int NonterminalCount;
  public static int ValueSlot;
  public static int ReduceRuleCount;
  public static int StateTotal;
  public static int TokenTotal;
  public static int ActionRowCount;
  public static int GotoRowCount;
  public static int ReduceBase;
  public static int ShiftBase;
  public static int ErrorState;
  public static int TableValueAB;
  public static int TableValueBB;
  public static int TableValueCB;
  public static int TableValueDB;
  public static int TableValueEB;
  public static int TableValueFB;
  public static int TableValueGB;
  public static int TableValueHB;
  public static int TableValueIB;
  public static int TableValueJB;
  /// <summary>
  /// Parse reads this only as the argument to AddFieldsForward in rule 301; the error recovery code
  /// does not use it.
  /// </summary>
  public static int ErrorRecoveryState;
  public static int TableValueLB;
  public static int TableValueMB;
  public static int TableValueNB;
  public static int TableValueOB;
  public static int TableValuePB;
  public static int TableValueQB;
  public static int TableValueRB;
  public static int TableValueSB;
  public static int TableValueTB;
  public static int TableValueUB;
  public static int TableValueVB;
  public static int TableValueWB;
  public static int TableValueXB;
  public static int TableValueYB;
  public static int TableValueAC;
  public static int TableValueBC;
  public static int TableValueCC;
  public static int TableValueDC;
  public static int TableValueEC;
  public static int TableValueFC;
  public static int TableValueGC;
  public static int TableValueHC;
  public static int TableValueIC;
  public static int TableValueJC;
  public static int TableValueKC;
  public static int TableValueLC;
  public static int TableValueMC;
  public static int TableValueNC;
  public static int TableValueOC;
  public static int TableValuePC;
  public static int TableValueQC;
  public static int TableValueRC;
  public static int TableValueSC;
  public static int TableValueTC;
  public static int TableValueUC;
  /// <summary>
  /// This is read only as the argument that rules 302 and 304 pass to the field-adding builder
  /// calls, not by the error recovery in Parse.
  /// </summary>
  public static int ErrorRecoveryValue;
  public static int TableValueWC;
  public static int TableValueXC;
  public static int TableValueYC;
  public static int TableValueAD;
  public static int TableValueBD;
  public static int TableValueCD;
  public static int TableValueDD;
  public static int TableValueED;
  public static int TableValueFD;
  public static int TableValueGD;
  public static int TableValueHD;
  public static int TableValueID;
  public static int TableValueJD;
  public static int TableValueKD;
  public static int TableValueLD;
  public static int TableValueMD;
  public static int TableValueND;
  public static int TableValueOD;
  public static int TableValuePD;
  public static int TableValueQD;
  public static int TableValueRD;
  public static int TableValueSD;
  public static int TableValueTD;
  public static int TableValueUD;
  public static int TableValueVD;
  public static int TableValueWD;
  public static int TableValueXD;
  public static int TableValueYD;
  public static int TableValueAE;
  public static int TableValueBE;
  public static int TableValueCE;
  public static int TableValueDE;
  public static int TableValueEE;
  public static int TableValueFE;
  public static int TableValueGE;
  public static int TableValueHE;
  public static int TableValueIE;
  public static int TableValueJE;
  public static int TableValueKE;
  public static int TableValueLE;
  public static int TableValueME;
  public static int TableValueNE;
  public static int TableValueOE;
  public static int TableValuePE;
  public static int TableValueQE;
  public static int TableValueRE;
  public static int TableValueSE;
  public static int TableValueTE;
  public static int TableValueUE;
  public static int TableValueVE;
  public static int TableValueWE;
  public static int TableValueXE;
  public static int TableValueYE;
  public static int TableValueAF;
  public static int TableValueBF;
  public static int TableValueCF;
  public static int TableValueDF;
  public static int TableValueEF;
  public static int TableValueFF;
  public static int TableValueGF;
  public static int TableValueHF;
  public static int TableValueIF;
  public static int TableValueJF;
  public static int TableValueKF;
  public static int TableValueLF;
  public static int TableValueMF;
  public static int TableValueNF;
  public static int TableValueOF;
  public static int TableValuePF;
  public static int TableValueQF;
  public static int TableValueRF;
  public static int TableValueSF;
  public static int TableValueTF;
  public static int TableValueUF;
  public static int TableValueVF;
  /// <summary>
  /// The symbol code used during error recovery. Parse unwinds the state stack to the first state
  /// with a transition on this code, and StateCheck at that target must hold the same code.
  /// </summary>
  public static int ReduceSymbol;
  public static int TableValueXF;
  /// <summary>
  /// The exclusive upper bound on StateNext indices; shift, recovery and goto lookups at or past it
  /// count as a miss.
  /// </summary>
  public static int TableSize;
  public static int TableValueAG;
  public static int TableValueBG;
  /// <summary>
  /// A threshold on StateBase: only states whose base is strictly greater try a shift lookup on the
  /// current token.
  /// </summary>
  public static int ShiftLimit;
  public static int TableValueDG;
  public static int TableValueEG;
  public static int TableValueFG;
  public static int TableValueGG;
  public static int TableValueHG;
  public static int TableValueIG;
  /// <summary>
  /// The code of the pending lookahead token. A value of -1 means none has been read yet or the
  /// last one was consumed, so the next lookup reads a fresh one. A value of 0 stands for end of
  /// input.
  /// </summary>
  private int tokenCode = -1;
  /// <summary>
  /// A countdown set to 3 on a syntax error and lowered by one on each shift. The value it holds
  /// when the next error appears decides which recovery case runs.
  /// </summary>
  private int errorRecovery = 0;
  /// <summary>
  /// Counts only fresh syntax errors, that is, errors found while errorRecovery was 0.
  /// </summary>
  private int errorCount = 0;
  /// <summary>
  /// Building an instance runs the whole parse. Both token holders get fresh TypeDetails, the
  /// converter becomes the context and is attached, and a Preprocessor created over this instance
  /// supplies tokens to Parse. The result code returned by Parse is discarded.
  /// </summary>
  public Parser2(UnitConverter converter) {
    lookahead = new TypeDetails() ;
    base.currentToken = new TypeDetails() ;
    errorRecovery = 0;
    errorCount = 0;
    tokenCode = -1;
    context = converter;
    this.Attach(converter);
    Preprocessor preprocessor = new Preprocessor(this);
    this.Parse(preprocessor);
  }

  /// <summary>
  /// Table-driven shift/reduce loop. Each pass of the outer loop pushes the current state together
  /// with lookahead, which serves as the value register: it holds the value of the token just
  /// shifted, the nonterminal just reduced, or the current value after recovery. The inner loop
  /// then chooses between shift, reduce and error handling. It returns 0 when the action table
  /// yields a negative action (input accepted), and 1 on stack overflow or an error it cannot
  /// recover from.
  /// </summary>
  private int Parse(Preprocessor preprocessor) {
    int pairIndex = 0;
    // stateTop and valueTop start at -1 and rise together at the top of every pass, so both stacks
    // stay the same height. reduceTop remembers the value-stack top from just before a reduction
    // pops it.
    int stateTop = -1;
    int valueTop = -1;
    int reduceTop = 0;
    int gotoIndex, rule, action;
    
    
    int state = 0;
    // Both stacks have a fixed depth of 600, and the check at the top of the loop stops any push
    // past index 599.
    int[] stateStack = new int[600];
    TypeDetails[] valueStack = new TypeDetails[600];
    // Runs until a return: acceptance, overflow or an error that cannot be recovered from.
    for (;;)
    {
      // An exception anywhere in a pass is reported through the context, and the loop then
      // continues with the stack positions and state that pass had reached.
      try {
      // A push past index 599 logs the overflow message through ReportError and ends the parse
      // with 1.
      if ((stateTop = stateTop+1) > 599){
        ReportError("pcyacc internal stack overflow","",preprocessor);
        return 1;
      }
      stateStack [stateTop] = state;
      valueTop++;
      // A null lookahead is pushed as null; otherwise the result of Copy is stored rather than the
      // lookahead object itself.
      if (lookahead == null)        {
        valueStack [valueTop] = lookahead;
      }
      else {
        valueStack [valueTop] = (TypeDetails )lookahead.Copy();  
      }
      // Set when the inner loop has moved to a new state by shift or recovery, so the outer loop
      // skips the reduction and pushes that state on its next pass.
      bool nextState = false;
      // Repeats only when recovery case 3 throws a token away; every other path breaks out or
      // returns.
      for (;;){
        action = StateBase [state];
        if (action > ShiftLimit) {
          // The token is read lazily, only when a state actually needs it. A negative result from
          // the preprocessor is folded into 0, the end-of-input code.
          if (tokenCode < 0) {
            tokenCode = preprocessor.ReadNonEmptyToken();
            if (tokenCode < 0) {
              tokenCode = 0;
            }
          }
          int shiftIndex;
          // For example, with StateBase[state] = 40 and token code 7, the candidate slot is 47. It
          // is a shift only if 47 lies inside the table and StateCheck at the state stored in
          // StateNext[47] equals 7.
          shiftIndex = action+tokenCode;
          action = shiftIndex;
          if ( shiftIndex >= 0 && action < TableSize )
          {
            if (StateCheck[action = StateNext [action]] == tokenCode)
            {
              // Consumes the token: tokenCode goes back to -1, and lookahead takes a copy of
              // base.currentToken, which is pushed with the new state on the next pass.
              tokenCode = -1;
              if (base.currentToken == null) {
                lookahead = base.currentToken;
              }
              else /* a classe destino da variavel e' TypeDetails*/ {
                lookahead = (TypeDetails )base.currentToken.Copy();  
              }
              // The shift target is the StateNext entry already validated against StateCheck.
              state = action;
              // Each successful shift moves error recovery one step back toward normal mode.
              if (errorRecovery >0 ) errorRecovery--;
              nextState = true;
              break;
            }
          }
        }
        if ((action = DefaultAction [state]) == -2) {
          if (tokenCode < 0) {
            tokenCode = preprocessor.ReadNonEmptyToken();
            if (tokenCode < 0) {
              tokenCode = 0;
            }
          }
          // Finds this state's block by skipping pairs until one reads (-1, state). The loop has
          // no end check, so every state whose DefaultAction is -2 needs such a marker in
          // ActionCheck.
          for (pairIndex = 0; ActionCheck[pairIndex] != -1 || ActionCheck[pairIndex+1] != state; pairIndex+= 2) {
          }
          // The pre-increment steps past the marker first. Scanning stops at the pair whose token
          // matches or at the first negative token entry, and that pair's action is taken.
          for (; ActionCheck[pairIndex+=2] >= 0;)
          {
            if (ActionCheck[pairIndex] == tokenCode) break;
          }
          // A negative action here means the input is accepted, and Parse returns 0 at once.
          if ((action = ActionCheck[pairIndex+1]) < 0) return 0;
        }
        // A nonzero action is a rule number, so the inner loop is left in order to reduce. Zero
        // means a syntax error and falls through to the recovery switch.
        if (action != 0)
        break;
        switch ( errorRecovery )
        {
          // A fresh error is counted and recovery is set to 3. The state stack is then popped
          // until a state with a transition on ReduceSymbol turns up, and that target becomes the
          // new state. If the stack empties first, the parse ends with 1.
          case 0:
          {
            errorCount++;
            errorRecovery = 3;
            while (stateTop >= 0)
            {
              
              
              // This is the same packed lookup as a shift, with ReduceSymbol in place of a token
              // code. Values are popped alongside states so the two stacks stay level.
              action = StateBase[stateStack[stateTop]]+ReduceSymbol;
              if(action>=0 && action < TableSize  && StateCheck[StateNext[action]]== ReduceSymbol) {
                state = StateNext[action];
                nextState = true;
                break;
              }
            action = StateBase[stateStack[stateTop]];
            stateTop--;
            valueTop--; 
            }
            if (!nextState) return 1;
            break;
          }
          // An error found after one or two shifts since the previous one unwinds the same way,
          // but without counting a new error.
          case 1:
          case 2:
          {
            errorRecovery = 3;
            while (stateTop >= 0)
            {
              
              
              action = StateBase[stateStack[stateTop]]+ReduceSymbol;
              if(action>=0 && action < TableSize  && StateCheck[StateNext[action]]== ReduceSymbol) {
                state = StateNext[action];
                nextState = true;
                break;
              }
            action = StateBase[stateStack[stateTop]];
            stateTop--;
            valueTop--; 
            }
            if (!nextState) return 1;
            break;
          }
          // An error found straight after recovery, with no shift in between, drops the current
          // token and retries the same state. If that token is end of input, the parse ends with 1
          // instead.
          case 3:
          {
            if (tokenCode == 0)
            {
              return 1;
            }
            else {
              tokenCode = -1;
            } 
            break;
          }
        }
        if (nextState) break;
        }
        // Shift and recovery skip the reduction; the next outer pass pushes the new state.
        if (nextState) continue;
        // A reduction pops RuleLength[rule] entries from both stacks. For a rule of length 3 with
        // valueTop at 10, reduceTop becomes 10 and valueTop 7. So valueStack[reduceTop] is the
        // rule's last symbol, reduceTop-1 the one before it, and valueTop+1 = 8 its first.
        stateTop = stateTop - (RuleLength[action]);
        reduceTop = valueTop;
        valueTop = valueTop - (RuleLength[action]);
        // By default the reduced nonterminal gets a copy of its first right-side value. The rule
        // cases below may replace lookahead with something else.
        if (valueStack[valueTop+1 ] == null) {
          lookahead = valueStack[valueTop+1 ];
        }
        else /* a classe destino da variavel e' TypeDetails*/ {
          lookahead = (TypeDetails )valueStack[valueTop+1].Copy();  
        }
        rule = action;
        // From here action holds the left-side nonterminal, while rule keeps the rule number for
        // the switch.
        action = RuleLhs[action];
        /* computa a proxima transicao */
        gotoIndex = GotoBase[action]+stateStack[stateTop]+1;
        // The goto slot at GotoBase[lhs] + uncovered state + 1 counts only if StateCheck at its
        // target holds -lhs; otherwise StateNext[GotoBase[lhs]] is used. stateStack[stateTop] here
        // is the state exposed by the pop.
        if (gotoIndex >= TableSize || StateCheck[state = StateNext[gotoIndex]] != -action)
        {
          state = StateNext[GotoBase[action]];
        }
        // Semantic actions run after the goto is chosen. They read the popped values through
        // reduceTop, since the pop only lowers indices and leaves those array slots in place.
        // Rules not listed keep the default value.
        switch ( rule )
        {
          case 1:
          {
            base.builder.EndUnitScope();
            break;
          }
          case 6:
          {
            // reduceTop-1 is the second-to-last symbol. Rule 12 makes the same builder call with
            // reduceTop-2, so the two rules hold that symbol at different positions.
            base.builder.FinishObjectHeader(valueStack[ reduceTop-1 ]);
            break;
          }
          case 9:
          {
            base.builder.FinishDispatchHeader(valueStack[ reduceTop-1 ]);
            break;
          }
          case 12:
          {
            base.builder.FinishClassHeader(valueStack[ reduceTop-2 ]);
            break;
          }
          case 13:
          {
            base.builder.FinishClassHeader(valueStack[ reduceTop-1 ]);
            break;
          }
          case 16:
          {
            base.builder.FinishInterfaceHeader(valueStack[ reduceTop-1 ]);
            break;
          }
          case 17:
          {
            base.builder.FinishInterfaceHeader(valueStack[ reduceTop-2 ]);
            break;
          }
          case 70:
          {
            base.builder.DeclareSymbolValue(valueStack[ reduceTop-2 ],false);
            break;
          }
          case 41:
          {
            base.builder.AbandonFrame();
            break;
          }
          case 75:
          {
            base.builder.DeclareSymbolValue(valueStack[ reduceTop-2 ],false);
            break;
          }
          case 76:
          {
            base.builder.DeclareSymbolValue(valueStack[ reduceTop-4 ],true);
            break;
          }
          case 86:
          {
            // Rule 86 passes on the last right-side value instead of the first.
            lookahead = valueStack[reduceTop];
            break;
          }
          case 77:
          {
            lookahead = valueStack[reduceTop];
            break;
          }
          case 91:
          {
            // parseMode goes back to -1 before CompleteTypeStatement runs. Rules 193 to 198 set it
            // to 1, and rules 225 and 226 set it to 2.
            base.builder.parseMode = -1;
            base.builder.CompleteTypeStatement();
            break;
          }
          case 92:
          {
            base.builder.parseMode = -1;
            base.builder.CompleteTypeStatement();
            break;
          }
          case 93:
          {
            base.builder.CompleteTypeHeritage(valueStack[ reduceTop-1 ]);
            break;
          }
          case 176:
          {
            base.builder.MarkAsDeferredAccess();
            break;
          }
          case 116:
          case 146:
          {
            base.builder.ApplyArgumentsToTop();
            break;
          }
          case 130:
          {
            // Rules 130, 118, 119 and 126 look up a fixed type name, while rules 144 and 437 use
            // the Name of the rule's last symbol.
            base.builder.LookupType("Integer");
            break;
          }
          case 136:
          {
            base.builder.BeginEnumeration();
            break;
          }
          case 137:
          {
            base.builder.BeginEnumType(valueStack[ reduceTop-1 ]);
            break;
          }
          case 138:
          {
            base.builder.BeginEnumDefault();
            break;
          }
          case 144:
          {
            base.builder.LookupType(valueStack[ reduceTop].Name);
            break;
          }
          case 117:
          {
            base.builder.LookupPointerType(valueStack[ reduceTop].Name);
            break;
          }
          case 139:
          {
            
            // Rule 139 pushes 1 on the formatter's index stack, and several other rules push 0.
            // The paired rules 140, 219, 251, 309 and 384 pop a value and hand it straight back to
            // PushIndex.
            context.Formatter.PushIndex(1);
            break;
          }
          case 140:
          {
            
            context.Formatter.PushIndex(context.Formatter.PopIndex());
            break;
          }
          case 141:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            break;
          }
          case 143:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop-2]);
            break;
          }
          case 192:
          {
            base.builder.FinishTypeReference();
            break;
          }
          case 123:
          {
            base.builder.FinishValue(true);
            break;
          }
          case 124:
          {
            base.builder.FinishValue(false);
            break;
          }
          case 151:
          {
            // argumentCounter follows the same pattern: rule 151 pushes 0, and rule 152 passes the
            // popped value back to PushIndex.
            base.builder.argumentCounter.PushIndex(0 );
            break;
          }
          case 152:
          {
            base.builder.argumentCounter.PushIndex(base.builder.argumentCounter.PopIndex());
            break;
          }
          case 153:
          {
            
            base.builder.DeclareUnitSymbol();
            break;
          }
          case 154:
          {
            
            base.builder.PushRecordMarker();
            break;
          }
          case 121:
          {
            base.builder.FinishEnumDeclaration();
            break;
          }
          case 119:
          {
            base.builder.LookupType("file");
            break;
          }
          case 126:
          {
            base.builder.LookupType("File");
            break;
          }
          case 118:
          {
            base.builder.LookupType("string",1);
            break;
          }
          case 184:
          {
            base.builder.AssignResultValue();
            break;
          }
          case 185:
          {
            base.builder.AssignResultValue();
            break;
          }
          case 186:
          {
            base.builder.BeginAnonymousScope(false);
            break;
          }
          case 187:
          {
            base.builder.BeginAnonymousScope(true);
            break;
          }
          case 272:
          {
            base.builder.MarkSymbolPublic();
            break;
          }
          case 287:
          {
            base.builder.BeginProcedureParse(valueStack[ reduceTop],false);
            break;
          }
          case 273:
          {
            base.builder.MarkSymbolPublic();
            break;
          }
          case 288:
          {
            base.builder.BeginProcedureParse(valueStack[ reduceTop],false);
            break;
          }
          case 193:
          {
            base.builder.parseMode = 1;
            break;
          }
          case 194:
          {
            base.builder.parseMode = 1;
            break;
          }
          case 197:
          {
            base.builder.parseMode = 1;
            break;
          }
          case 195:
          {
            base.builder.parseMode = 1;
            break;
          }
          case 196:
          {
            base.builder.parseMode = 1;
            break;
          }
          case 198:
          {
            base.builder.parseMode = 1;
            break;
          }
          case 199:
          {
            base.builder.PopFieldsIntoScope();
            break;
          }
          case 210:
          {
            // Rules 210 to 216 each set Visibility to one fixed flag value; 212 and 213 share a
            // value, as do 214 and 215.
            base.builder.Visibility = 8;
            break;
          }
          case 211:
          {
            base.builder.Visibility = 1;
            break;
          }
          case 212:
          {
            base.builder.Visibility = 4;
            break;
          }
          case 213:
          {
            base.builder.Visibility = 4;
            break;
          }
          case 214:
          {
            base.builder.Visibility = 2;
            break;
          }
          case 215:
          {
            base.builder.Visibility = 2;
            break;
          }
          case 216:
          {
            base.builder.Visibility = 16;
            break;
          }
          case 206:
          {
            base.builder.EnableExportFlag();
            break;
          }
          case 236:
          {
            base.builder.FinishRoutine();
            break;
          }
          case 217:
          {
            base.builder.CompleteVarDeclaration();
            break;
          }
          case 173:
          {
            base.builder.CompleteVarDeclaration();
            break;
          }
          case 218:
          {
            context.Formatter.PushIndex(0);
            break;
          }
          case 219:
          {
            context.Formatter.PushIndex(context.Formatter.PopIndex());
            break;
          }
          case 220:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            break;
          }
          case 221:
          {
            base.builder.AbandonFrame();
            break;
          }
          case 361:
          {
            base.builder.AbandonFrame();
            break;
          }
          case 362:
          {
            base.builder.AbandonFrame();
            break;
          }
          case 222:
          {
            base.builder.AbandonFrame();
            break;
          }
          case 237:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            base.builder.BeginPropertyDeclaration();
            break;
          }
          case 238:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            base.builder.BeginRoutine();
            break;
          }
          case 268:
          {
            base.builder.MarkRoutineThis();
            break;
          }
          case 239:
          {
            base.builder.MarkRoutineStatic();
            break;
          }
          case 240:
          {
            base.builder.SetRoutineBody();
            break;
          }
          case 242:
          {
            base.builder.SetRoutineBody();
            break;
          }
          case 246:
          {
            base.builder.AttachParameters();
            break;
          }
          case 250:
          {
            context.Formatter.PushIndex(0);
            break;
          }
          case 251:
          {
            context.Formatter.PushIndex(context.Formatter.PopIndex());
            break;
          }
          case 252:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            break;
          }
          case 255:
          {
            base.builder.SetPropertyWriter(valueStack[ reduceTop].Name);
            break;
          }
          case 256:
          {
            base.builder.SetPropertyReader(valueStack[ reduceTop].Name);
            break;
          }
          case 225:
          {
            base.builder.parseMode = 2;
            break;
          }
          case 228:
          {
            base.builder.PopFieldsIntoScope();
            break;
          }
          case 226:
          {
            base.builder.parseMode = 2;
            break;
          }
          case 382:
          {
            base.builder.CompleteConstDeclarations();
            break;
          }
          case 383:
          {
            context.Formatter.PushIndex(0);
            break;
          }
          case 384:
          {
            context.Formatter.PushIndex(context.Formatter.PopIndex());
            break;
          }
          case 385:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            break;
          }
          case 363:
          {
            base.builder.FinishImplementationSection();
            break;
          }
          case 364:
          {
            base.builder.FinishImplementationSection();
            break;
          }
          case 365:
          {
            base.builder.FinishImplementationSection();
            break;
          }
          case 366:
          {
            base.builder.FinishImplementationSection();
            break;
          }
          case 274:
          {
            base.builder.MarkSymbolPublic();
            break;
          }
          case 286:
          {
            base.builder.BeginProcedureParse(valueStack[ reduceTop],false);
            break;
          }
          case 275:
          {
            base.builder.MarkSymbolPublic();
            break;
          }
          case 289:
          {
            base.builder.BeginProcedureParse(valueStack[ reduceTop],true);
            break;
          }
          case 290:
          {
            base.builder.BeginProcedureParse(valueStack[ reduceTop],true);
            break;
          }
          case 283:
          {
            base.builder.AssignResultValue();
            break;
          }
          case 284:
          {
            base.builder.AssignResultValue();
            break;
          }
          case 285:
          {
            base.builder.DeclareResultSymbol();
            break;
          }
          case 301:
          {
            // Rules 301 to 307 choose among AddFieldsForward, AddFieldsWithVisibility and
            // AddFieldsFromEmpty, each passing one of the static table values as the argument.
            base.builder.AddFieldsForward(ErrorRecoveryState);
            break;
          }
          case 302:
          {
            base.builder.AddFieldsWithVisibility(ErrorRecoveryValue);
            break;
          }
          case 303:
          {
            base.builder.AddFieldsWithVisibility(TableValueAC);
            break;
          }
          case 304:
          {
            base.builder.AddFieldsFromEmpty(ErrorRecoveryValue);
            break;
          }
          case 305:
          {
            base.builder.AddFieldsFromEmpty(TableValueAC);
            break;
          }
          case 306:
          {
            base.builder.AddFieldsFromEmpty(ValueSlot);
            break;
          }
          case 307:
          {
            base.builder.AddFieldsForward(ValueSlot);
            break;
          }
          case 299:
          {
            // Rules 299 and 300 change the lookahead object itself, which at this point holds the
            // value built for the reduced nonterminal.
            lookahead.IsVisible = true;
            break;
          }
          case 300:
          {
            lookahead.IsVisible = false;
            break;
          }
          case 308:
          {
            context.Formatter.PushIndex(0);
            break;
          }
          case 309:
          {
            context.Formatter.PushIndex(context.Formatter.PopIndex());
            break;
          }
          case 310:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            break;
          }
          case 313:
          {
            base.builder.FinishValue(false);
            break;
          }
          case 314:
          {
            base.builder.PushMarkedValue();
            break;
          }
          case 435:
          {
            base.builder.PopValue();
            break;
          }
          case 434:
          {
            base.builder.CompleteConstDeclarations();
            break;
          }
          case 437:
          {
            base.builder.LookupType(valueStack[ reduceTop].Name);
            break;
          }
          case 436:
          {
            base.builder.RegisterTypeArgument(valueStack[ reduceTop]);
            context.Formatter.PushIndex(0);
            break;
          }
          case 480:
          {
            base.builder.DropValues();
            break;
          }
          case 391:
          {
            base.charReader.Diagnostics();
            break;
          }
          case 149:
          {
            // Rule 149 pushes a zero count, and rule 150 passes the popped count back to
            // PushCount.
            base.builder.PushCount(0 );
            break;
          }
          case 150:
          {
            base.builder.PushCount(base.builder.PopCount());
            break;
          }
          case 515:
          {
            lookahead = valueStack[reduceTop];
            break;
          }
          case 479:
          {
            // Rule 479 takes the second-to-last right-side value as its result.
            lookahead = valueStack[reduceTop-1];
            break;
          }
          case 147:
          {
            lookahead = valueStack[reduceTop];
            break;
          }
          case 292:
          case 516:
          {
            // Rules 292 and 516 build their value from the first and last of the rule's last three
            // symbols, reduceTop-2 and reduceTop, skipping the one in between.
            lookahead = base.builder.ComposeQualifiedName(valueStack[reduceTop-2],valueStack[reduceTop]);
            break;
          }
          case 474:
          {
            base.builder.EndCallFrame();
            break;
          }
          case 473:
          {
            base.builder.BeginCallFrame();
            break;
          }
        }
      }
      catch(System.Exception exception) {
      // Exceptions go to the context's error reporting, whereas ReportError below logs through
      // context.Log.
      context.ReportError(exception.Message);}
      } // for principal
  }
  /// <summary>
  /// Logs the message and detail through the context, joined with no separator; Parse calls it on
  /// stack overflow.
  /// </summary>
  public void ReportError( string message, string detail, Preprocessor source)
  {
    context.Log(message+detail);
  }

}
