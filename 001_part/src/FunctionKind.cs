/// <summary>
/// The members are positional: each value is the index of a name in the sorted supportedFunctions
/// array in FunctionTranslator.cs, so the members must follow that array and must not be reordered
/// or inserted.
/// </summary>
public enum FunctionKind
{
  B,
  C,
  D,
  E,
  F,
  G,
  H,
  I,
  J,
  K,
  L,
  M,
  N,
  O,
  P,
  Q,
  R,
  S,
  T,
  U,
  V,
  W,
  X,
  Y,
  AB,
  BB,
  CB,
  DB,
  EB,
  FB,
  GB,
  HB,
  IB,
  JB,
  KB,
  LB,
  MB,
  NB
}
