using System;
using System.IO;

/// <summary>
/// Log of a conversion, written beside the target database under the same name with ".log".
/// </summary>
public class LogWriter
{
	private string fileName = null;
	private StreamWriter writer = null;

	public LogWriter(string sMdbFile)
	{
		fileName = Path.ChangeExtension(sMdbFile, ".log");
	}

	public string FileName
	{
		get
		{
			return fileName;
		}
	}

	public void Open()
	{
		writer = new StreamWriter(fileName, false);
	}

	public void Write(string sLine)
	{
		writer.WriteLine(sLine);
	}

	public void Close()
	{
		writer.Close();
	}
}
