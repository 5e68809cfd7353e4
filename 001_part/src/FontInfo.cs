/*
 * Collects font settings that arrive as "font.*" property calls and turns them into C# text that
 * constructs a System.Drawing.Font. EmitCall parses each setting into the fields, converting the
 * height to points and stripping the brackets from the style set. ToFontCode then reads FontName,
 * Height, Style and Charset to build the constructor expression.
 */
using System;
using System.Drawing;

//=============================================================
// FontInfo.
//=============================================================
public class FontInfo : IEmitter
{
	public String FontName;
	public int Height;
	public int Charset;
	public int Unused1 = 0;
	public bool Bold = false;
	public bool Italic = false;
	public bool Underline = false;
	public bool Strikeout = false;
	public String Style = null;

	public FontInfo()
	{
	}

	public void Flush()
	{
	}

	public void EmitCallWithResult(String Key, Object Value)
	{
	}

	/// <summary>
	/// PropName must begin with a five-character prefix such as "font."; it is lowercased and cut
	/// off, so "Font.Name" is matched as "name". Names that match no branch are ignored.
	/// </summary>
	public void EmitCall(String PropName, Object PropValue)
	{
		String FName = PropName.ToLower();
		FName = FName.Substring("font.".Length);
		if (FName.Equals("name"))
		{
			FontName = PropValue.ToString();
			return;
		}
		if (FName.Equals("height"))
		{
			int nHeight=0;
			nHeight = Convert.ToInt32(PropValue.ToString(), 10);
			// Height is a negative pixel count; negate it and scale by 72/96 to get points. For
			// example, -13 gives 13 * 72 / 96 = 9.75, which is rounded to the nearest whole
			// point, 10.
			Height = (int)Math.Round(-nHeight * 72 / 96.0, MidpointRounding.AwayFromZero);
			return;
		}
		if (FName.Equals("charset"))
		{
			// The charset text is mapped through MapCharset, and ToFontCode later casts the
			// resulting int to byte.
			Charset = Convert.ToInt32(DesignerValueFormatter.MapCharset(PropValue.ToString()));
			return;
		}
		if (FName.Equals("style"))
		{
			// A bracketed set loses its brackets, so "[fsBold,fsItalic]" is kept as
			// "fsBold,fsItalic". An empty "[]" becomes null, which ToFontCode emits as a regular
			// style.
			Style = PropValue.ToString();
			if (Style.Equals("[]"))
			{
				Style = null;
				return;
			}
			if (Style.StartsWith("["))
			{
				Style = Style.Substring(1, Style.Length - 2);
			}
		}
	}

	/// <summary>
	/// FontName is inserted as it is, so it must already be a valid C# expression, such as a quoted
	/// literal.
	/// </summary>
	public String ToFontCode()
	{
		String FontValue = "new System.Drawing.Font(";
		FontValue = FontValue + FontName + ", ";
		FontValue = FontValue + Height + "F, ";

		String SetValue = null;
		if(Style != null)
		{
			TextScanner Tokens = new TextScanner();
			Tokens.SetSource(Style);
			String Value = Tokens.ReadToken();
			SetValue = null;
			// Commas are skipped and each other token is compared in lowercase. The four known
			// names map to FontStyle members joined by " | ", and any other token adds nothing;
			// "fsBold,fsItalic" gives "System.Drawing.FontStyle.Bold |
			// System.Drawing.FontStyle.Italic".
			while (Value != null)
			{
				if (Value.Equals(","))
				{
					Value = Tokens.ReadToken();
					continue;
				}
				Value = Value.ToLower();
				if (Value.Equals("fsbold"))
				{
					Value = "System.Drawing.FontStyle.Bold";
					if (SetValue == null)
					{
						SetValue = Value;
					}
					else
					{
						SetValue = SetValue + " | " + Value;
					}
				}
				else if (Value.Equals("fsitalic"))
				{
					Value = "System.Drawing.FontStyle.Italic";
					if (SetValue == null)
					{
						SetValue = Value;
					}
					else
					{
						SetValue = SetValue + " | " + Value;
					}
				}
				else if (Value.Equals("fsunderline"))
				{
					Value = "System.Drawing.FontStyle.Underline";
					if (SetValue == null)
					{
						SetValue = Value;
					}
					else
					{
						SetValue = SetValue + " | " + Value;
					}
				}
				else if (Value.Equals("fsstrikeout"))
				{
					Value = "System.Drawing.FontStyle.Strikeout";
					if (SetValue == null)
					{
						SetValue = Value;
					}
					else
					{
						SetValue = SetValue + " | " + Value;
					}
				}
				Value = Tokens.ReadToken();
			}
		}

		if(Style == null)
		{
			SetValue = "System.Drawing.FontStyle.Regular";
		}
        FontValue = FontValue + SetValue + ", ";
        FontValue += "System.Drawing.GraphicsUnit.Point ,";
		FontValue = FontValue + "((byte)(" + Charset + ")))";
		return FontValue;
	}
} // class FontInfo.
