/// <summary>
/// Array with a capacity fixed at construction; Add past that capacity throws
/// IndexOutOfRangeException.
/// </summary>
public class FixedList {
   private FieldValue[] items;
   private int count = 0;

   public FixedList(int maxnumblocks) {
      items = new FieldValue[maxnumblocks];
      count = 0;
   }

   public void Add(FieldValue blk) {
      items[count] = blk;
      count++;
   }

   /// <summary>
   /// Returns the whole backing array, so slots past the added count are null.
   /// </summary>
   public FieldValue[] Items {
      get {
         return items;
      }
   }

   ~FixedList() {
      items = null;
      count = 0;
   }
}
