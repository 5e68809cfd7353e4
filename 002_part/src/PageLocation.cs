/// <summary>
/// Position of a block within the file, given as a page number and offset.
/// </summary>
public class PageLocation {
   public PageLocation() {
   }

   public ushort PageNumber;
   public ushort PageOffset;
   public short Flags;
}
