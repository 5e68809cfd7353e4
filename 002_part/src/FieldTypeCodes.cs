/// <summary>
/// Type codes as stored in the column layout; the gaps in numbering are codes this program does not
/// map.
/// </summary>
public class FieldTypeCodes {
   public FieldTypeCodes() {
   }

   public const int TypeText = 1;
   public const int TypeDate = 2;
   public const int TypeShort = 3;
   public const int TypeLong = 4;
   public const int TypeCurrency = 5;
   public const int TypeNumber = 6;
   public const int TypeLogical = 9;
   public const int TypeMemo = 12;
   public const int TypeBinary = 13;
   public const int TypeFormattedMemo = 14;
   public const int TypeOle = 15;
   public const int TypeGraphic = 16;
   public const int TypeTime = 20;
   public const int TypeTimeStamp = 21;
   public const int TypeAutoIncrement = 22;
   public const int TypeBcd = 23;
   public const int TypeBytes = 24;
}
