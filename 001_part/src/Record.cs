/// <summary>
/// Holds an id, title and enabled flag; the constructor takes the id last.
/// </summary>
public class Record
{
	public int Id;
	public string Title;
	public bool IsEnabled;
	public Record(string title, bool isEnabled, int id)
	{
		this.Id = id;
		this.Title = title;
		this.IsEnabled = isEnabled;
	}
}
