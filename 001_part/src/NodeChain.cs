/*
 * Keeps a doubly linked chain of ChainNode items addressed from the tail, where level 1 is the
 * last item. Two integer stacks sit alongside; each stores a pushed count plus one and yields 0
 * when empty. AppendPair attaches a paired node to the new tail, and DetachItemAt cuts the chain
 * before the chosen item.
 */
using System.Collections;

public class NodeChain
{
  private ChainNode start = null;

  public ChainNode LastItem = null;

  private System.Collections.Stack paramCount = new System.Collections.Stack();

  private System.Collections.Stack paramIncrCount = new System.Collections.Stack();

  public void PushIndex(int count)
  {
    this.paramCount.Push(count + 1);
  }

  public int PopIndex()
  {
    if(0 == this.paramCount.Count)
    {
      return 0;
    }

    return (int)this.paramCount.Pop();
  }

  public int PeekIndex()
  {
    if(0 == this.paramCount.Count)
    {
      return 0;
    }

    return (int)this.paramCount.Peek();
  }

  //params

  public void PushCount(int count)
  {
    this.paramIncrCount.Push(count + 1);
  }

  public int PopCount()
  {
    if(0 == this.paramIncrCount.Count)
    {
      return 0;
    }

    return (int)this.paramIncrCount.Pop();
  }

  public void AppendItem(TypeDetails el)
  {

    if(null == this.LastItem)  // first time
    {
      this.LastItem = new ChainNode(el);
    }
    else
    {
      this.LastItem.Next = new ChainNode(el);
      this.LastItem.Next.Previous = this.LastItem;
      this.LastItem = this.LastItem.Next;
    }
  }

  public void AppendPair(TypeDetails el1, TypeDetails sigEl)
  {

    if(null == this.LastItem)  // first time
    {
      this.LastItem = new ChainNode(el1);
    }
    else
    {
      this.LastItem.Next = new ChainNode(el1);
      this.LastItem.Next.Previous = this.LastItem;
      this.LastItem = this.LastItem.Next;
    }

    this.LastItem.PairedItem = new ChainNode(sigEl);
  }

  /// <summary>
  /// Walks back level-1 links from the tail, and the returned item keeps its Next link, so it heads
  /// the removed run. For A-B-C, level 2 returns B still followed by C and leaves A as the tail. A
  /// level of 0, or one beyond the chain's length, returns null and changes nothing.
  /// </summary>
  public ChainNode DetachItemAt(int level)
  {

    ChainNode aux = null;

    if(0 == level)
    {
      return aux;
    }

    try
    {
      aux = this.LastItem;
      for(int i=0;i<level-1;i++)
      {
        aux = aux.Previous;
      }

      if(null != aux)
      {
        this.LastItem = aux.Previous;

        if(null != this.LastItem)
        {
          this.LastItem.Next = null;
        }
      }
    }
    catch
    {
      // just to avoid errors
    }

    if(null != this.LastItem)
    {
      this.LastItem.Next = null;
    }

    return aux;
  }


  public ChainNode GetItemAt(int level)
  {

    ChainNode aux = null;

    if(0 == level)
    {
      return aux;
    }


    try
    {
      aux = this.LastItem;
      for(int i=0;i<level-1;i++)
      {
        aux = aux.Previous;
      }
    }
    catch
    {
      // just to avoid errors
    }

    return aux;
  }

  /// <summary>
  /// Clears both stacks and forgets the tail without unlinking nodes.
  /// </summary>
  public void Reset()
  {
    this.paramIncrCount.Clear();
    this.paramCount.Clear();
    if(null != this.LastItem)
    {
      this.start = null;
      this.LastItem = null;
    }

  }  
}
