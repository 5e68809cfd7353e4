using System;
using System.IO;

/// <summary>
/// Represents a block of a Paradox file
/// </summary>
public struct DataBlock
{
	/// <summary>
	/// Block type code read from the file.
	/// </summary>
	public byte Kind; 
	public ushort Length; 
	public int Offset; 
	public ushort Flags; 
	/// <summary>
	/// Raw bytes of the block after its header fields.
	/// </summary>
	public byte[] Payload; 
}

/// <summary>
/// Represents a Field of a DB File
/// </summary>
public struct ColumnDescriptor
{
	/// <summary>
	/// Field Type
	/// </summary>
	public byte DataType; 
	/// <summary>
	/// Extra field attribute bits kept as stored in the file.
	/// </summary>
	public byte Flags; 
	public ushort Size;
	/// <summary>
	/// Number of Decimal Places
	/// </summary>
	public byte Scale; 
}
