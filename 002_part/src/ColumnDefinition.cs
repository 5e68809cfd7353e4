using System;

/// <summary>
/// One column from the table layout; Size is in bytes for Text and Bytes and feeds their Access
/// length.
/// </summary>
public struct ColumnDefinition {
   public String Name;
   public byte TypeCode;
   public byte Size;
   public byte Scale;
   public bool IsPrimaryKey;

   public String[] ToDisplayRow() {
      String[] row = new String[4];
      row[0] = this.Name;
      row[1] = this.TypeDescription();
      row[2] = this.Size.ToString();
      row[3] = this.IsPrimaryKey ? "*" : " ";
      return row;
   }

   public void PrintInfo() {
      Console.WriteLine("Field Type: " + this.TypeCode + " Size: " + this.Size);
   }

   /// <summary>
   /// Access DDL type for the column, used by CreateTableSql; unmapped codes give "Unknown", which
   /// makes the statement fail.
   /// </summary>
   public String AccessTypeName() {
      switch (TypeCode) {
         case 1:
            // Size is a byte, so the Text length stays within 0 to 255.
            return "Text(" + Size + ")";
         case 2:
            return "Date";
         case 3:
            return "Short";
         case 4:
            return "Integer";
         case 5:
            return "Currency";
         case 6:
            return "Double";
         case 9:
            return "Logical";
         case 12:
            return "Memo";
         case 13:
            return "OleObject";
         case 14:
            return "Memo";
         case 15:
            return "OleObject";
         case 16:
            return "OleObject";
         case 20:
            return "Time";
         case 21:
            return "TimeStamp";
         case 22:
            // The autoincrement column gets a fresh counter starting at 1 in Access, so source
            // values are not carried over by this type alone.
            return "AUTOINCREMENT(1,1)";
         case 23:
            return "Double";
         case 24:
            return "Binary(" + Size + ")";
         default:
            return "Unknown";
      }
   }

   /// <summary>
   /// Brackets with "]" doubled, e.g. a]b becomes [a]]b]; a null Name throws.
   /// </summary>
   public String QuotedName() {
      return "[" + Name.Replace("]", "]]") + "]";
   }

   public String ToSqlDefinition() {
      String s = QuotedName();
      s = s + " " + this.AccessTypeName();
      return s;
   }

   /// <summary>
   /// Names for display in the column list; these differ from the Access names in AccessTypeName.
   /// </summary>
   public String TypeDescription() {
      switch (TypeCode) {
         case 1:
            return "Alpha";
         case 2:
            return "Date";
         case 3:
            return "Short";
         case 4:
            return "Long Integer";
         case 5:
            return "# (Meony)";
         case 6:
            return "Number";
         case 9:
            return "Logical";
         case 12:
            return "Memo";
         case 13:
            return "Binary";
         case 14:
            return "Formatted Memo";
         case 15:
            return "Ole";
         case 16:
            return "Graphic";
         case 20:
            return "Time";
         case 21:
            return "@ (TimeStamp)";
         case 22:
            return "+ (AutoIncrement)";
         case 23:
            return "# (BCD)";
         case 24:
            return "Bytes";
         default:
            return "Unknown";
      }
   }

   /// <summary>
   /// CLR type for the matching DataColumn; any code not covered falls through to object.
   /// </summary>
   public Type GetClrType() {
      switch (TypeCode) {
         case 1:
            return Type.GetType("System.String");
         case 2:
            return Type.GetType("System.DateTime");
         case 3:
            return Type.GetType("System.Int16");
         case 4:
            return Type.GetType("System.Int32");
         case 5:
            return Type.GetType("System.Decimal");
         case 6:
            return Type.GetType("System.Double");
         case 9:
            return Type.GetType("System.Boolean");
         case 12:
         case 14: // formatted memo
            return Type.GetType("System.String");
         case 13:
         case 15: //ole
         case 16: //graphic (ole)
            return Type.GetType("System.Byte[]");
         case 20:
         case 21:
            return Type.GetType("System.String");
         case 22:
            // Int32 matches the Integer that AccessTypeName gives the same code, so values fit the
            // Access column.
            return Type.GetType("System.Int32");
         case 23:
            return Type.GetType("System.Double");
         case 24:
            return Type.GetType("System.Byte[]");
      }
      return typeof(object);
   }

   public System.Data.DataColumn ToDataColumn() {
      System.Data.DataColumn d = new System.Data.DataColumn(this.Name, this.GetClrType());
      return d;
   }
}
