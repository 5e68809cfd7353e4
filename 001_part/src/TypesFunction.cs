/// <summary>
/// The members are positional: each value is the index of a name in the sorted
/// standardTypesFunctions array in TypesFunctionMapper.cs, so the members must follow that array
/// and must not be reordered or inserted.
/// </summary>
public enum TypesFunction
{
  Rectangle,
  PointLocation,
  Zero2,
  One,
  IntersectRect,
  IsRectEmpty,
  MinusOne,
  OffsetRect,
  Point,
  PtInRect,
  RectangleAlt,
  UnionRect
}
