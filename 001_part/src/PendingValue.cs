/// <summary>
/// Pairs a token expression with an order and two flags, both starting false.
/// </summary>
public class PendingValue
{
public int Order ;
public TokenNode Expression;
public bool IsResolved = false;
public bool IsDeferred = false ;
}
