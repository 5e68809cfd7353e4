/*
 * Shared static TypeRef instances for the built-in kinds, plus a lookup from kind to instance.
 * GetByKind returns the same object on every call, so changing a returned TypeRef changes it for
 * every user; Clone gives an independent copy.
 */
using System;
public class TypeRefs
{
	/// <summary>
	/// These are built through the kind constructor when the class is first used. Whether they
	/// carry a resolved framework type depends on the Delphi .NET mode at that moment, and later
	/// mode changes do not update them.
	/// </summary>
	public static TypeRef UntypedType = new TypeRef(TypeKind.Untyped);
	public static TypeRef ByteType = new TypeRef(TypeKind.Byte);
	public static TypeRef SByteType = new TypeRef(TypeKind.SByte);
	public static TypeRef BoolType = new TypeRef(TypeKind.Boolean);
	public static TypeRef CharType = new TypeRef(TypeKind.Char);
	public static TypeRef Int16Type = new TypeRef(TypeKind.Int16);
	public static TypeRef UInt16Type = new TypeRef(TypeKind.UInt16);
	public static TypeRef Int32Type = new TypeRef(TypeKind.Int32);
	public static TypeRef UInt32Type = new TypeRef(TypeKind.UInt32);
	public static TypeRef Int64Type = new TypeRef(TypeKind.Int64);
	public static TypeRef UInt64Type = new TypeRef(TypeKind.UInt64);
	public static TypeRef DoubleType = new TypeRef(TypeKind.Double);
	public static TypeRef StringType = new TypeRef(TypeKind.String);
	public static TypeRef SingleType = new TypeRef(TypeKind.Single);
	public static TypeRef DateTimeType = new TypeRef(TypeKind.DateValue);
	public static TypeRef ObjectType = new TypeRef(TypeKind.Object);
	public static TypeRef DbNullType = new TypeRef(TypeKind.DbNull);
	public static TypeRef VariantType = new TypeRef(TypeKind.Variant);
	public static TypeRef OptionalType = new TypeRef(TypeKind.Optional);
	/// <summary>
	/// A separate Object instance from ObjectType that GetByKind never returns, so it can be
	/// compared by reference apart from it.
	/// </summary>
	public static TypeRef DefaultObjectType = new TypeRef(TypeKind.Object);
	public static TypeRef ArrayType = new TypeRef(TypeKind.Array);
	public static TypeRef VoidType = new TypeRef(TypeKind.Void);
	public static TypeRef DecimalType = new TypeRef(TypeKind.Decimal);
	public TypeRefs()
	{
	}
	public static TypeRef GetByKind(TypeKind kind)
	{
		TypeKind requested = kind;
		switch (requested)
		{
			case TypeKind.Untyped:
			{
				return UntypedType;
			}
			case TypeKind.Byte:
			{
				return ByteType;
			}
			case TypeKind.SByte:
			{
				return SByteType;
			}
			case TypeKind.Boolean:
			{
				return BoolType;
			}
			case TypeKind.Char:
			{
				return CharType;
			}
			case TypeKind.Decimal:
			{
				return DecimalType;
			}
			case TypeKind.DateValue:
			{
				return DateTimeType;
			}
			case TypeKind.Double:
			{
				return DoubleType;
			}
			case TypeKind.Single:
			{
				return SingleType;
			}
			case TypeKind.Int32:
			{
				return Int32Type;
			}
			case TypeKind.UInt32:
			{
				return UInt32Type;
			}
			case TypeKind.Int64:
			{
				return Int64Type;
			}
			case TypeKind.UInt64:
			{
				return UInt64Type;
			}
			case TypeKind.DbNull:
			{
				return DbNullType;
			}
			case TypeKind.Object:
			{
				return ObjectType;
			}
			case TypeKind.Int16:
			{
				return Int16Type;
			}
			case TypeKind.UInt16:
			{
				return UInt16Type;
			}
			case TypeKind.String:
			{
				return StringType;
			}
			case TypeKind.Variant:
			{
				return VariantType;
			}
			case TypeKind.Array:
			{
				return ArrayType;
			}
			case TypeKind.Void:
			{
				return VoidType;
			}
		}
		// Kinds without a case, Optional among them, give null even though OptionalType exists.
		return null;
	}
}
