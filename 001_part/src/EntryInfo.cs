/// <summary>
/// Record of a name, a required flag and an optional annotation, all set by the constructors, plus
/// an enabled flag that starts true and is changed only through IsEnabled.
/// </summary>
public class EntryInfo
{
  private string wType = null;
  
  private bool necessary = false;
  
  private string wName = null;

  private bool use = true;

  public EntryInfo(string inName, bool holder)
  {
    this.wType = inName;
    this.necessary = holder;
  }

  public EntryInfo(string inName, bool holder, string objName)
  {
    this.wType = inName;
    this.necessary = holder;
    this.wName = objName;
  }
  
  public string Name
  {
    get
    {
      return this.wType;
    }
  }

  public bool IsRequired
  {
    get
    {
      return this.necessary;
    }
  }

  /// <summary>
  /// Null when the two-argument constructor was used.
  /// </summary>
  public string Annotation
  {
    get
    {
      return this.wName;
    }
  }

  public bool IsEnabled
  {
    get
    {
      return this.use;
    }
    set
    {
      this.use = value;
    }
  }

}
