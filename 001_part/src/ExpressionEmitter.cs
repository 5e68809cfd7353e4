/*
 * Turns parsed expressions into C# expression text by working on a node stack kept in
 * context.Converter. Each Emit method removes its operands with RemoveNodeAt, builds the C# text
 * for a literal or operator, and pushes one result node back with AppendTypedNode together with a
 * type descriptor, so later calls see that result as a single operand. Calls must come in postfix
 * order. A binary operator expects its left and right operands to be the last two nodes, with the
 * right one reached through GetNext from the left. Result types come from TypeRefs and from
 * widening the operand kinds.
 */
using System;
using System.Collections;

using System.Windows.Forms;

/// <summary>
/// 将表达式转换成 C# 表达式文本。
/// </summary>
public class ExpressionEmitter
{
	/// <summary>
	/// Holds the converter whose node stack every Emit method reads and writes; the constructor
	/// takes it from the session, and SetContext can replace it.
	/// </summary>
	private UnitConverter                   context;
	private ParseSession                    session = null;
	public ExpressionEmitter(ParseSession form)
	{
		context = form.context;
		session = form;
	}


	/// <summary>
	/// Later emits go to the new converter's stack, while nodes already pushed on the old one stay
	/// there.
	/// </summary>
	public void SetContext(UnitConverter converter)
	{
		context = converter;
	}


	public void EmitNumber(TypeDetails token)
	{
		// The literal text is kept as written and only the numeric value comes from double.Parse.
		// Text that double.Parse rejects still keeps its original spelling, and the fallback
		// records the value 0.
		try
		{
			context.Converter.AppendNumericLiteral(token.Name, double.Parse(token.Name), new TypeRef(token.Kind));
		}
		catch
		{
			context.Converter.AppendNumericLiteral(token.Name, 0, new TypeRef(token.Kind));
		}
	}


	public void EmitValue(TypeDetails token)
	{
		// Pushes the token text with the value 0 whatever the text says, typed from the token's
		// kind.
		context.Converter.AppendNumericLiteral(token.Name, 0, new TypeRef(token.Kind));
	}


	/// <summary>
	/// true
	/// </summary>
	public void EmitBool(bool value)
	{

		// true is recorded with the value -1 and false with 0, next to the literal text.
		if (value)
		{
			context.Converter.AppendNumericLiteral("true", -1, TypeRefs.BoolType);
		}
		else
		{
			context.Converter.AppendNumericLiteral("false", 0, TypeRefs.BoolType);
		}
	}



	/// <summary>
	/// null
	/// </summary>
	public void EmitNull()
	{
		// Typed with DbNullType, unlike EmitNullTyped, which types the same text with
		// DefaultObjectType.
		context.Converter.AppendTypedNode("null", TypeRefs.DbNullType);
	}

	/// <summary>
	/// null
	/// </summary>
	public void EmitNullTyped()
	{
		context.Converter.AppendTypedNode("null", TypeRefs.DefaultObjectType);
	}



	/// <summary>
	///Not
	/// </summary>
	public void EmitNot()
	{
		// Pops one operand, and its kind picks the output. A Null operand is replaced by a null
		// literal, and Boolean gives !x. The integer-like kinds, including DateValue, give bitwise
		// ~x typed Int32. Any other kind falls back to a logical !x typed Boolean.
		TokenNode expr = context.Converter.RemoveNodeAt(1);
		TypeKind type = expr.GetDataKind();
		string result = null;
		switch (type)
		{
			case TypeKind.Null:
				// The popped operand's text is dropped here, and only null is pushed.
				EmitNull();
				return;

			case TypeKind.Boolean:
				result = "!" + expr.GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			default:
				if (type == TypeKind.Integer || type == TypeKind.Cardinal || type == TypeKind.Int64 || type == TypeKind.Word || type == TypeKind.DateValue)
				{
					result = "~";
					TypeRef temp_type = TypeRefs.Int32Type.Clone();
					result += expr.GetText();
					context.Converter.AppendTypedNode(result, temp_type);
					return;
				}
				else
				{
					result = "!";
					TypeRef temp_type = TypeRefs.BoolType.Clone();
					result += expr.GetText();
					context.Converter.AppendTypedNode(result, temp_type);
					return;
				}
		}
	}



	/// <summary>
	/// - +
	/// </summary>
	public void EmitSign(TypeDetails token)
	{
		// Only an exact "+" selects unary plus; any other sign text emits a minus.
		if (token.Name.Equals("+"))
		{
			EmitUnaryPlus();
		}
		else
		{
			EmitUnaryMinus();
		}
	}


	/// <summary>
	///+ 取正
	/// </summary>
	public void EmitUnaryPlus()
	{
		TokenNode expr = context.Converter.RemoveNodeAt(1);
		// The operand keeps its own descriptor, so +x and -x carry the operand's type unchanged.
		string result = " +" + expr.GetText();
		context.Converter.AppendTypedNode(result, expr.GetDescriptor());
	}


	/// <summary>
	///-  取反
	/// </summary>
	public void EmitUnaryMinus()
	{
		TokenNode expr = context.Converter.RemoveNodeAt(1);
		string result = " -" + expr.GetText();
		context.Converter.AppendTypedNode(result, expr.GetDescriptor());
	}




	/// <summary>
	/// 二元运算符
	/// </summary>
	/// <param name="token"></param>
	public void EmitBinary(TypeDetails token)
	{
		// Only the first character of the token name selects the operator, so operators spelled
		// with more than one character must arrive as one code letter, such as M, D, N, L or G,
		// which EmitOperator maps to C# text.
		char Sign = token.Name[0];
		EmitOperator(Sign);
	}

	/// <summary>
	/// 对表达式的最后 num 个 element 数组进行以整体的方式进行压栈操作。 否则会出现 num>2的情况。
	/// </summary>
	/// <param name="num">要处理的 表达式元素的个数</param>
	public void EmitStackItem(int num)
	{
		// Removes the last num nodes and returns the first of them. Its Next link is cleared
		// before its text and descriptor are read, and only that first node is pushed back, as one
		// item.
		TokenNode expr = context.Converter.RemoveNodeAt(num);
		expr.Next = null;
		context.Converter.AppendTypedNode(expr.GetText(), expr.GetDescriptor());
	}

	/// <summary>
	/// 二元运算符
	/// </summary>
	private void EmitOperator(char Sign)
	{
		// r is the left operand and r.GetNext() the right one. Both are removed from the stack
		// before the result is pushed.
		TokenNode r = context.Converter.RemoveNodeAt(2);
		string result = null;
		TypeRef type = null;
		TypeKind l_type = r.GetDataKind();
		TypeKind r_type = r.GetNext().GetDataKind();
		type = r.GetDescriptor();
		TypeRef ins_type = r.GetNext().GetDescriptor();
		// Enumeration operands count as Integer when the result kind is chosen.
		if (type.enumFlag)
		{
			l_type = TypeKind.Integer;
		}
		if (ins_type.enumFlag)
		{
			r_type = TypeKind.Integer;
		}
		// The wider kind is picked by comparing TypeKind values, so this relies on the enum's
		// declaration order ranking wider kinds higher. + and - use the result directly as their
		// type.
		TypeKind v_bigtype = (l_type > r_type) ? l_type : r_type;

		// A code that matches none of the cases appends nothing, so the two removed operands are
		// not replaced by any node.
		switch (Sign)
		{

			case '+':
				result = r.GetText() + " + " + r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.GetByKind(v_bigtype));
				return;

			case '-':
				result = r.GetText();
				result += " - ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.GetByKind(v_bigtype));
				return;

			case '*':
				// A floating product keeps its floating kind; any other product is typed Int64.
				if (v_bigtype != TypeKind.Single && v_bigtype != TypeKind.Double && v_bigtype != TypeKind.Decimal)
				{
					v_bigtype = TypeKind.Int64;
				}
				result = r.GetText();
				result += " * ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.GetByKind(v_bigtype));
				return;

			// Modulo is always typed as a fresh Int32, whatever the operand kinds are.
			case 'M':
				v_bigtype = TypeKind.Integer;
				result = r.GetText();
				result += " % ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.Int32Type.Clone());
				return;

			// D and / emit the same C# division text. They differ only in the descriptor: D builds
			// a new TypeRef from the widened kind, while / fetches it from TypeRefs.GetByKind.
			// With two integer operands, C# performs integer division in both cases.
			case 'D':
				result = r.GetText();
				result += " / ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, new TypeRef(v_bigtype));
				return;

			case '/':
				result = r.GetText();
				result += " / ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.GetByKind(v_bigtype));
				return;

			// Comparisons always produce a Boolean result. = maps to ==, and N, L and G map to !=,
			// <= and >=.
			case '>':
				result = r.GetText();
				result += " > ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			case '<':
				result = r.GetText();
				result += " < ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			case '=':
				result = r.GetText();
				result += " == ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			case 'N':
				result = r.GetText();
				result += " != ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			case 'L':
				result = r.GetText();
				result += " <= ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			case 'G':
				result = r.GetText();
				result += " >= ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			// result starts as null, and += on a null string yields just the appended text. Two
			// Boolean operands give logical &&. A widened Integer, Cardinal or Int64 kind gives
			// bitwise & typed Int32, and any other kind falls back to &&.
			case 'A':
				if (v_bigtype == TypeKind.Boolean)
				{
					result += r.GetText();
					result += " && ";
					result += r.GetNext().GetText();
					context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				}
				else
				{
					if (v_bigtype == TypeKind.Integer || v_bigtype == TypeKind.Cardinal || v_bigtype == TypeKind.Int64)
					{
						result += r.GetText();
						result += " & ";
						result += r.GetNext().GetText();
						context.Converter.AppendTypedNode(result, TypeRefs.Int32Type.Clone());
					}
					else
					{
						result += r.GetText();
						result += " && ";
						result += r.GetNext().GetText();
						context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
					}
				}
				return;

			// Follows the same choice as A, using || and |.
			case 'O':
				if (v_bigtype == TypeKind.Boolean)
				{
					result += r.GetText();
					result += " || ";
					result += r.GetNext().GetText();
					context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				}
				else
				{
					if (v_bigtype == TypeKind.Integer || v_bigtype == TypeKind.Cardinal || v_bigtype == TypeKind.Int64)
					{
						result += r.GetText();
						result += " | ";
						result += r.GetNext().GetText();
						context.Converter.AppendTypedNode(result, TypeRefs.Int32Type.Clone());
					}
					else
					{
						result += r.GetText();
						result += " || ";
						result += r.GetNext().GetText();
						context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
					}
				}
				return;

			// X always emits bitwise ^ and types the result as Integer.
			case 'X':
				v_bigtype = TypeKind.Integer;
				result = r.GetText();
				result += " ^ ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.GetByKind(v_bigtype));
				return;

			case 'S':
				result = r.GetText();
				result += " is ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				return;

			//强制类型转换 (类型) 值
			case 'B':
				// In a cast the right operand is the target type and the left one is the value.
				// With left x and right T the output is (T)x, typed with the right operand's
				// descriptor.
				result = "(" + r.GetNext().GetText() + ")" + r.GetText();
				context.Converter.AppendTypedNode(result, r.GetNext().GetDescriptor());
				return;


			case 'I':
				TokenNode t = r.GetNext();
				// A right operand that carries both Qualifier and Alias is a range with those
				// bounds and becomes x >= lo && x<= hi. Otherwise the right operand's text is
				// wrapped in new ArrayList(...).Contains(x), and System.Collections is registered
				// with the converter because the emitted text uses ArrayList.
				if (t.Qualifier != null && t.Alias != null)
				{
					string answer = r.GetText();
					result = answer + " >= " + t.Qualifier;
					result += " && ";
					result += answer + "<= " + t.Alias;
					context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				}
				else
				{
					result = r.GetNext().GetText();
					context.AddAssemblyReference("System.Collections", null);
					result = "new ArrayList(" + result + ")";
					result += ".Contains(";
					result = result + r.GetText() + ")";
					context.Converter.AppendTypedNode(result, TypeRefs.BoolType);
				}
				return;

			case 'H':
				result = r.GetText();
				result += " << ";
				result += r.GetNext().GetText();
				// Shifts are typed with the shared Int32Type instance, not a clone as modulo uses.
				context.Converter.AppendTypedNode(result, TypeRefs.Int32Type);
				return;

			case 'R':
				result = r.GetText();
				result += " >> ";
				result += r.GetNext().GetText();
				context.Converter.AppendTypedNode(result, TypeRefs.Int32Type);
				return;

		}
	}

	/// <summary>
	/// 对于 表达式为 单个函数或 单个变元时
	/// </summary>
	public void EmitParenthesized()
	{
		// Pops one operand and adds parentheses only when IsSimpleExpression says they are needed:
		// x stays x, while a + b becomes (a + b).
		TokenNode expr = context.Converter.RemoveNodeAt(1);
		string result = null;
		if (IsSimpleExpression(expr))
		{
			result = expr.GetText();
		}
		else
		{
			result = "(" + expr.GetText() + ")";
		}
		context.Converter.AppendTypedNode(result, expr.GetDescriptor());
	}






	/// <summary>
	/// 扩展对实数的支持
	/// </summary>
	/// <param name="token"></param>
	public void EmitTextNode(TypeDetails token)
	{
		string num = token.Name;
		TypeRef zt = null;
		if (zt == null)
		{
			zt = new TypeRef(num);
		}
	}



	/// <summary>
	/// 判断是否无需加括号。
	/// </summary>
	/// <param name="c"></param>
	/// <returns></returns>
	private bool IsSimpleExpression(TokenNode c)
	{
		// Numbers and nodes with a declaration never get parentheses. Other text counts as
		// compound if, once trimmed, it contains a space, an opening parenthesis or a dot. So a.b,
		// f(x) and a + b are wrapped, while x and -x are not.
		if (c.IsNumeric)
		{
			return true;
		}
		string tmp_get;
		if (c.GetDeclaration() != null)
		{
			return true;
		}
		tmp_get = c.GetText();
		tmp_get = tmp_get.Trim();

		int index;
		index = tmp_get.IndexOf(" ");
		if (index != -1)
		{
			return false;
		}
		index = tmp_get.IndexOf("(");
		if (index != -1)
		{
			return false;
		}
		index = tmp_get.IndexOf(".");
		if (index != -1)
		{
			return false;
		}
		return true;

	}


	/// <summary>
	/// 增加对集合的支持
	/// </summary>
	public void SwapOperands()
	{
		// Removes the last two nodes and unlinks them from each other. It then pushes only the
		// second, with its Link pointing at the first, so the pair travels as one stack item
		// headed by the right-hand node.
		TokenNode r = context.Converter.RemoveNodeAt(2);
		TokenNode c = r.GetNext();
		r.Next = null;
		r.Previous = null;
		c.Previous = null;
		c.Link = r;
		context.Converter.AppendNode(c);
	}



}
