/*
 * Keeps records in an untyped ArrayList that is created in the constructor.
 */
using System;
using System.Collections;
public class RecordList
{
	public int Version;
	private ArrayList records;
	public RecordList()
	{
		records = new ArrayList();
	}
	public void Add(Record record)
	{
		records.Add(record);
	}
	public int Count
	{
		get
		{
			return records.Count;
		}
	}
	public void Clear()
	{
		if (records != null) {
			records.Clear();
		}
	}
	/// <summary>
	/// Returns the live list itself, so callers can add or remove entries without going through
	/// Add.
	/// </summary>
	public ArrayList Records
	{
		get
		{
			return records;
		}
	}
}
