using System.IO;  // FileInfo
using System.Text;  // Encoding
using System.Collections;

/// <summary>
/// Reads the project file once, in the constructor. The public fields then hold the results.
/// </summary>
public class ProjectFileReader
{

  public ArrayList InFiles;

  public ArrayList UsedUnits;

  public string MainBody;

  public string ProgramName;

  public ProjectFileReader(string fileName)
  {
    this.InFiles = new ArrayList();
    this.UsedUnits = new ArrayList();
    this.Parse(fileName);
  }

  private void Parse(string fileName)
  {

    FileInfo file = new FileInfo(fileName);

    StreamReader reader = new StreamReader(file.OpenRead(), Encoding.Default);
    string expectString = reader.ReadToEnd();
    reader.Close();

    this.BeginParse(expectString);

  }

  private void BeginParse(string inString) // inString=.dpr
  {

    TextScanner parser = new TextScanner(inString);
    string strIn=null;
    string strFileName=null;

    while((strIn = parser.ReadToken()) != null) // strIn = first word from inString
    { 
      if(strIn.Equals("\r\n") || strIn.Equals("\n") || strIn.Trim() == "")
      {
        continue;
      }

      if(strIn.Equals("program"))  // ProgramName = first token after "program"
      {
        // Tokens after the program name are skipped up to the semicolon.
        this.ProgramName = parser.ReadToken();
        do
        {
        }while(parser.ReadToken() != ";"); // advance to next semicolon
      }
      else if(strIn.Equals("uses"))
      {
        //extract units following  uses until the first semicolon.
        while((strFileName = parser.ReadToken()) != ";")
        {  

          if(strFileName.Equals("\r\n") || strFileName.Equals("\n"))  // avoid blank lines or strings
            continue;
          if(strFileName.Trim() == "")
            continue;
          //strip out this string as include name (ie. a Unit name)
          this.UsedUnits.Add(strFileName);

          // The token after a unit name is consumed only when it is "in"; the next token is then
          // taken as the file.
          strIn = parser.PeekText();
          if(strIn.Equals("in"))
          {
            parser.ReadToken();
            strFileName = parser.ReadToken();  
            this.InFiles.Add(strFileName);
          } 

          strIn = parser.PeekText();
          if (strIn.Equals(","))
          {
            parser.ReadToken();
          }

        }

      }
      else if( strIn.EndsWith("begin") ) // will end with begin
      {
        // Steps back six characters so that the rest being read includes the begin keyword.
        parser.position = parser.position - 6;
        this.MainBody = parser.ReadRest();
        return;
      }
    }
  }
}
