using System;
using System.Collections;
using System.IO;

/// <summary>
/// Fetches tokens of the source file and follows include files through a stack of scanners.
/// </summary>
public class Preprocessor
{
    private UnitConverter FileManager;
    private DirectiveScanner Laws;
    private ParseSession FParserTool;
    private Stack FScannerStack;
    private Boolean FDirectivesEnabled;
    private Boolean FSkipping;
    private Boolean FExpectingDirective;
    private Boolean FTracingEnabled;
    private Boolean FExpectingSpecifier;
    private Boolean FInterfaceSection;
    private Boolean FConditionalsEnabled;
    private Stack FSkipStack;

    /// <summary> 
    /// Constructor. 
    /// </summary> 
    /// <param name="pa">parse session</param> 
    public Preprocessor(ParseSession pa)
    {
        Laws = null;
        FParserTool = null;
        FScannerStack = new Stack();

        FDirectivesEnabled = false;
        FSkipping = false;
        FExpectingDirective = false;
        FTracingEnabled = false;
        FExpectingSpecifier = false;
        FInterfaceSection = false;
        FConditionalsEnabled = true;
        FSkipStack = new Stack();


        FParserTool = pa;
        FileManager = pa.context;
        // The root scanner reads the main source's parsed buffer and stays at the bottom of the
        // scanner stack.
        Laws = new DirectiveScanner(FileManager.ParseResult, this);
        Laws.AttachUnit(FParserTool);
        Laws.FileName = FileManager.SourcePath;
        FileManager.Parser = Laws;
        // Directive recognition starts off; the parser turns it on when it needs it.
        this.DirectivesEnabled = false;

    }



    /// <summary> 
    /// Fetches the next token and returns its type; finished include files are left. 
    /// </summary> 
    /// <returns>type of last token fetched</returns> 
    public int ReadNonEmptyToken()
    {
        int iNewTyp = Laws.GetNext();

        // Type 0 marks the end of a file's buffer; the scanner for the include file is popped and
        // reading continues in the file that included it.
        while (iNewTyp == 0)
        {
            PopScanner();
            // When the root scanner has been popped, Laws is null and the loop ends with 0, the
            // end of all input.
            if (Laws == null)
            { //Stack is empty 
                break;
            }
            iNewTyp = Laws.GetNext();

        }

        return iNewTyp;

    }

    /// <summary> 
    /// Fetches the next token of the active file. 
    /// </summary> 
    /// <returns>type of last token fetched</returns> 
    public int ReadToken()
    {

        return Laws.GetNext();

    }

    /// <summary> 
    /// Line number of last token. 
    /// </summary> 
    public int CurrentLine
    {
        get { return Laws.GetKind(); }
    }


    /// <summary> 
    /// Puts to stack and makes this the active file. 
    /// </summary> 
    private void PushScanner(DirectiveScanner pa)
    {
        FScannerStack.Push(Laws);

        FileManager.Parser = pa;
        Laws = pa;
    }
    /// <summary> 
    /// Removes the active file from the stack and makes its predecessor active. 
    /// </summary> 
    public void PopScanner()
    {
        if (FScannerStack.Count > 0)
        { //restore 
            // FileManager.Parser and Laws must always point at the same scanner, because other
            // code reads tokens through FileManager.Parser.
            FileManager.Parser = (IArgument)FScannerStack.Pop();
            Laws = (DirectiveScanner)FileManager.Parser;
        }
        else
        {
            Laws = null;
        }
    }
    /// <summary> 
    /// Cut "include" or "i" from comment and set up a new scanner for the file. 
    /// </summary> 
    public Boolean HandleIncludeDirective(String s)
    {

        s = s.ToLower().Trim();
        // Removes "{$" and "}". "{$i foo.inc}" becomes "i foo.inc".
        s = s.Substring(2, s.Length - 3);

        if (s.StartsWith("include "))
        {
            s = s.Substring("include ".Length);
        }
        else if (s.StartsWith("i "))
        {
            s = s.Substring(2);
        }
        else
        { // Not an include directive. 
            return false;
        }

        s = s.Trim();
        return this.IncludeFile(s);

    }

    public Boolean InsertToken(int len)
    {
        return Laws.InsertToken(len);
    }

    public Boolean EnsureToken(int len)
    {
        return Laws.EnsureToken(len);
    }


    /// <summary> 
    /// Opens a file relative to the directory of the current source and makes it 
    /// the active file. Used when an include file is read. 
    /// </summary> 
    public Boolean IncludeFile(String s)
    {
        // The path is resolved against the directory of FileManager.SourcePath, not the directory
        // of the include that is currently active.
        String curDir = System.IO.Path.GetDirectoryName(FileManager.SourcePath);
        String newFile = System.IO.Path.Combine(curDir, s);

        if (!System.IO.File.Exists(newFile))
        {
            return false; //File not found
        }

        // The lower-cased full path is the key under which an included unit is reused, so
        // different spellings of one file share one ProgramUnit.
        String fileName = System.IO.Path.GetFullPath(newFile).ToLower();

        ProgramUnit P = FileManager.FindType(fileName);

        if (P == null)
        {
            P = new ProgramUnit(fileName);
            FileManager.RegisterType(P);
        }

        DirectiveScanner DL = new DirectiveScanner(P.Unit, this);
        FileManager.Log("Parsing " + P.Name);  // Display Progress
        DL.AttachUnit(FParserTool);
        DL.FileName = P.Name;

        PushScanner(DL);
        return true;
    }

    public Boolean DirectivesEnabled
    {
        get { return FDirectivesEnabled; }
        set { FDirectivesEnabled = value; }
    }

    public Boolean IsSkipping
    {
        get { return FSkipping; }
    }

    public void PushSkipState(Boolean value)
    {
        // True saves the current state before skipping begins. False restores the saved state, or
        // clears skipping when nothing was saved.
        if (value)
        {
            FSkipStack.Push(FSkipping);
        }
        else if (FSkipStack.Count > 0)
        {
            value = (Boolean)FSkipStack.Pop();
        }


        FSkipping = value;
    }

    public Boolean ConditionalsEnabled
    {
        get { return FConditionalsEnabled; }
        set { FConditionalsEnabled = value; }
    }

    public Boolean ExpectingDirective
    {
        get { return FExpectingDirective; }
        set { FExpectingDirective = value; }
    }

    public Boolean ExpectingSpecifier
    {
        get { return FExpectingSpecifier; }
        set { FExpectingSpecifier = value; }
    }

    /// <summary> 
    /// Expects a directive and tries to match it after the current token. 
    /// </summary> 
    public Boolean TryReadDirective()
    {
        this.ExpectingDirective = true;
        return Laws.TryMatchDirective();
    }

    /// <summary> 
    /// Expects a specifier and tries to match the current token. 
    /// </summary> 
    public Boolean TryReadSpecifier()
    {
        this.ExpectingSpecifier = true;
        return Laws.TryMatchSpecifier();
    }

    /// <summary> 
    /// Inserts "(* NOBODY *)". 
    /// </summary> 
    public void InsertNobodyMarker()
    {
        Laws.InsertNobodyMarker();
    }

    public Boolean TracingEnabled
    {
        get { return FTracingEnabled; }
        set { FTracingEnabled = value; }
    }

    public Boolean IsInterfaceSection
    {
        get { return FInterfaceSection; }
        set { FInterfaceSection = value; }
    }

}
