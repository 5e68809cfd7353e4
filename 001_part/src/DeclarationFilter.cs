/*
 * Returns true for numeric nodes, for nodes with a declaration, and for text in parentheses whose
 * first ')' is its last character, as in "(a)" but not "(a)+(b)".
 */
using System;

public class DeclarationFilter
{
	public DeclarationFilter()
	{

	}

    public static bool IsSkipped(TokenNode node)
	{	
		if (node.IsNumeric) 
			return true;
		if (node.GetDeclaration() != null)
		{
			return true;
		}
		string text = node.GetText();
		if (text.StartsWith("(")&& text.EndsWith(")"))
		{
			int index = text.IndexOf(")");
			if (index != -1 && index != text.Length - 1)
			{
				// not the last ')' found
				return false;
			}
			// the last one
			return true;
		}
		return false;
	}
}
