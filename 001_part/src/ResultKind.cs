/// <summary>
/// Invalid is -1 and None 0, so Single is 1 and Pair 2.
/// </summary>
public enum ResultKind
{
  Invalid = -1,
  None = 0,
  Single,
  Pair
}
