/*
 * Records one argument's position, offset and length together with its own copy of the type
 * details; only the position can change after construction.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
public class ArgumentSlot
{
	private TypeDetails descriptor;
	private int position = 0;
	private int offset = 0;
	private int length = 0;
	public ArgumentSlot(int position, TypeDetails descriptor, int offset, int length)
	{
		this.position = position;
		// Copying keeps later edits to the caller's descriptor from showing through this slot; a
		// null descriptor throws here.
		this.descriptor = (TypeDetails) descriptor.Copy();
		this.offset = offset;
		this.length = length;
	}
	~ArgumentSlot()
	{
		descriptor = null;
	}
	public int Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
		}
	}
	public TypeDetails Descriptor
	{
		get
		{
			return descriptor;
		}
		
	}
	public int Offset
	{
		get
		{
			return offset;
		}
		
	}
	public int Length
	{
		get
		{
			return length;
		}
		
	}
}
