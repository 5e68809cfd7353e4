/// <summary>
/// Declares three modes with implicit values: Default is 0, Single 1, Pair 2.
/// </summary>
public enum MessageBoxMode
{
  Default,
  Single,
  Pair
}
