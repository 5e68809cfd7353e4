	/// <summary>
	/// Holds the state one parse shares: the UnitConverter, current and lookahead token details,
	/// and the builder and three translators. Attach stores the converter, then creates
	/// SemanticActions, StatementTranslator, ExpressionEmitter and StatementEmitter, each given
	/// this session; Reset sets every field back to null.
	/// </summary>
	public class ParseSession
	{
		public const int InitialCapacity = 600;

		/// <summary>
		/// The CodeEmitter.Kind codes of routine headings.
		/// </summary>
		public class JHdrTyp
		{
			public const int Function = 1;
			public const int Constructor = 3;
		}
		public UnitConverter context;
		public TypeDetails currentToken;
		public TypeDetails lookahead;
		public SemanticActions builder;
		public StatementTranslator identifierReader;
		public ExpressionEmitter stringReader;
		public StatementEmitter charReader;

		public void  Reset()
		{
            context = null;
			currentToken = null;
			lookahead = null;
			builder = null;
			identifierReader = null;
			stringReader = null;
			charReader = null;
		}

		public void  Attach(UnitConverter parser)
		{
			context = parser;


			builder = new SemanticActions(this);



			identifierReader = new StatementTranslator(this);
			stringReader = new ExpressionEmitter(this);
			charReader = new StatementEmitter(this);
		}
	}
