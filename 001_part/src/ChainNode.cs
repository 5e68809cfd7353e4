/// <summary>
/// Doubly linked list node used by NodeChain. It holds the result of Copy() on the TypeDetails it
/// receives, links to the nodes on each side, and can carry one paired node.
/// </summary>
public class ChainNode
{
  public TypeDetails Data;

  public ChainNode Next;

  public ChainNode Previous;

  public ChainNode PairedItem;

  private ChainNode()
  {
    this.Data = null;
  }

  public ChainNode(TypeDetails T)
  {
    this.Data = (TypeDetails)T.Copy();
  }

  public ChainNode GetNext()
  {
    return this.Next;
  }

  public ChainNode GetPaired()
  {
    return this.PairedItem;
  }

  public void SetNext(ChainNode Value)
  {
    this.Next = Value;
  }

}
