/*
 * Tokenizes the source file named at construction, keeps the resulting TokenBuffer, and uses the
 * buffer's Marker as the initial Version. A table of Record entries keyed by the text of their Id
 * is kept alongside. The first entry added for an Id wins, and later duplicates are ignored.
 */
using System;
using System.Collections;

public class ProgramUnit
{

  private string unitName;

  private TokenBuffer unitObj = null;

  private int unitNameStart;
  private Hashtable _tokens;
  public ProgramUnit(string inName)
  {
    this.Name = inName;
    this._tokens = new Hashtable();
    SourceFileTokenizer tokenizer = new SourceFileTokenizer(inName); // from .pas
    this.unitObj = tokenizer.Tokenize();
    this.unitNameStart = this.unitObj.Marker;
  }

  public string Name
  {
    get
    {
      return this.unitName;
    }
    set
    {
      this.unitName = value;
    }
  }

  public TokenBuffer Unit
  {
    get
    {
      return this.unitObj;
    }
  }

  /// <summary>
  /// Starts as the buffer's Marker and otherwise holds whatever callers set.
  /// </summary>
  public int Version
  {
    get
    {
      return this.unitNameStart;
    }
    set
    {
      this.unitNameStart = value;
    }
  }

  public void ClearEntries()
  {
    if(null != this._tokens)
    {
      this._tokens.Clear();
    }
  }

  public void AddEntry(Record cbIn)
  {
    if(this._tokens.ContainsKey(cbIn.Id.ToString()))
    { 
      return;
    }
    this._tokens[cbIn.Id.ToString()] = cbIn;
    return;
  }

  public Hashtable GetEntries()
  {
    return this._tokens;
  }



}
