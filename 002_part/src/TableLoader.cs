using System;
using System.IO;
using System.Text;

/// <summary>
/// Reads a Paradox table (.DB) into the TableInfo's DatabaseHeader: the header, the columns and
/// every record, with memo and blob values taken from the .MB file beside the table.
/// </summary>
public class TableLoader {
   private Encoding encoding = null;

   public TableLoader() {
   }

   /// <summary>
   /// The label, when given, shows which table is being read.
   /// </summary>
   public void LoadTable(TableInfo table, System.Windows.Forms.Label status) {
      if (status != null) {
         status.Text = "Loading " + table.FileName + " ...";
      }
      BinaryReader reader = new BinaryReader(new FileStream(table.FilePath, FileMode.Open, FileAccess.Read));
      try {
         DatabaseHeader h = ReadHeader(reader);
         // CREATE and SELECT both name the table after its file.
         h.TableName = table.FileName;
         String memoPath = Path.ChangeExtension(table.FilePath, Path.GetExtension(table.FilePath) == ".db" ? ".mb" : ".MB");
         if (File.Exists(memoPath)) {
            h.IndexInfo = new MemoFile(memoPath);
         }
         ReadRecords(reader, h);
         h.ColumnOrder = new int[h.Records.Count];
         for (int i = 0; i < h.ColumnOrder.Length; i++) {
            h.ColumnOrder[i] = i;
         }
         table.Header = h;
      } finally {
         reader.Close();
      }
   }

   /// <summary>
   /// Little-endian header; versions above 4 hold 32 more bytes (0x58 to 0x77) before the field
   /// list. After the (type, size) pairs come a pointer, one pointer per field and the table name
   /// (261 bytes from version 12, else 79), then the NUL-ended field names.
   /// </summary>
   private DatabaseHeader ReadHeader(BinaryReader r) {
      DatabaseHeader h = new DatabaseHeader();
      h.RecordSize = r.ReadInt16();
      h.HeaderSize = r.ReadInt16();
      h.FileType = r.ReadByte();
      h.MaxTableSize = r.ReadByte();
      h.NumRecords = r.ReadInt32();
      h.NextBlock = r.ReadUInt16();
      h.FileBlocks = r.ReadUInt16();
      h.FirstBlock = r.ReadUInt16();
      h.LastBlock = r.ReadUInt16();
      h.Unknown12 = r.ReadUInt16();
      h.ModifiedFlags1 = r.ReadByte();
      h.IndexFieldNumber = r.ReadByte();
      h.PrimaryIndexWorkspace = r.ReadInt32();
      h.UnknownPtr1A = r.ReadInt32();
      h.Unknown1E = r.ReadBytes(3);
      h.NumFields = r.ReadInt16();
      h.PrimaryKeyFields = r.ReadInt16();
      h.Encryption1 = r.ReadInt32();
      h.SortOrder = r.ReadByte();
      h.ModifiedFlags2 = r.ReadByte();
      h.Unknown2B = r.ReadBytes(2);
      h.ChangeCount1 = r.ReadByte();
      h.ChangeCount2 = r.ReadByte();
      h.Unknown2F = r.ReadByte();
      h.TableNamePtrPtr = r.ReadInt32();
      h.FieldInfoPtr = r.ReadInt32();
      h.WriteProtected = r.ReadByte();
      h.FileVersionId = r.ReadByte();
      h.MaxBlocks = r.ReadUInt16();
      h.Unknown3C = r.ReadByte();
      h.AuxPasswords = r.ReadByte();
      h.Unknown3E = r.ReadBytes(2);
      h.CryptInfoStartPtr = r.ReadInt32();
      h.CryptInfoEndPtr = r.ReadInt32();
      h.Unknown48 = r.ReadByte();
      h.AutoIncValue = r.ReadInt32();
      h.Unknown4D = r.ReadBytes(2);
      h.IndexUpdateRequired = r.ReadByte();
      h.Unknown50 = r.ReadBytes(5);
      h.RefIntegrity = r.ReadByte();
      h.Unknown56 = r.ReadBytes(2);
      if (h.FileVersionId > 4) {
         h.FileVerId2 = r.ReadInt16();
         h.FileVerId3 = r.ReadInt16();
         h.Encryption2 = r.ReadInt32();
         h.FileUpdateTime = r.ReadInt32();
         h.HiFieldId = r.ReadUInt16();
         h.HiFieldIdInfo = r.ReadUInt16();
         h.SometimesNumFields = r.ReadInt16();
         h.DosCodePage = r.ReadUInt16();
         h.Unknown6C = r.ReadBytes(4);
         h.ChangeCount4 = r.ReadInt16();
         h.Unknown72 = r.ReadBytes(6);
      }
      encoding = Encoding.GetEncoding(h.DosCodePage == 0 ? 1252 : h.DosCodePage);
      h.Columns = new ColumnDefinition[h.NumFields];
      for (int i = 0; i < h.NumFields; i++) {
         h.Columns[i].TypeCode = r.ReadByte();
         h.Columns[i].Size = r.ReadByte();
         // The key fields come first.
         h.Columns[i].IsPrimaryKey = i < h.PrimaryKeyFields;
         // A BCD field stores its decimal places as its size and takes 17 bytes.
         if (h.Columns[i].TypeCode == FieldTypeCodes.TypeBcd) {
            h.Columns[i].Scale = h.Columns[i].Size;
            h.Columns[i].Size = 17;
         }
      }
      r.ReadBytes(4 + 4 * h.NumFields + (h.FileVersionId >= 12 ? 261 : 79));
      for (int i = 0; i < h.NumFields; i++) {
         MemoryStream name = new MemoryStream();
         for (byte b = r.ReadByte(); b != 0; b = r.ReadByte()) {
            name.WriteByte(b);
         }
         h.Columns[i].Name = encoding.GetString(name.ToArray());
      }
      return h;
   }

   /// <summary>
   /// Follows the block chain from FirstBlock. Block n starts at HeaderSize + (n - 1) * block size
   /// with next, previous and the offset of its last record (negative when empty).
   /// </summary>
   private void ReadRecords(BinaryReader r, DatabaseHeader h) {
      int blockSize = h.MaxTableSize * 1024;
      int block = h.FirstBlock;
      while (block != 0) {
         r.BaseStream.Seek(h.HeaderSize + (long) (block - 1) * blockSize, SeekOrigin.Begin);
         int next = r.ReadUInt16();
         r.ReadUInt16();
         int count = r.ReadInt16() / h.RecordSize + 1;
         for (int i = 0; i < count; i++) {
            byte[] data = r.ReadBytes(h.RecordSize);
            FixedList record = new FixedList(h.NumFields);
            int offset = 0;
            foreach (ColumnDefinition c in h.Columns) {
               record.Add(ReadValue(data, offset, c, h));
               offset += c.Size;
            }
            h.Records.Add(record);
         }
         block = next;
      }
   }

   /// <summary>
   /// A field of zero bytes only is null. Numbers are big-endian with the sign bit flipped; dates
   /// count days from 1 Jan 0001 as day 1, times milliseconds from midnight and timestamps
   /// milliseconds in the same day count.
   /// </summary>
   private FieldValue ReadValue(byte[] data, int offset, ColumnDefinition c, DatabaseHeader h) {
      FieldValue v = new FieldValue();
      v.IsAutoIncrement = c.TypeCode == FieldTypeCodes.TypeAutoIncrement;
      v.IsNull = Array.FindIndex(data, offset, c.Size, delegate(byte b) { return b != 0; }) < 0;
      if (v.IsNull) {
         return v;
      }
      switch (c.TypeCode) {
         case FieldTypeCodes.TypeText:
            int length = Array.IndexOf(data, (byte) 0, offset, c.Size);
            v.Value = encoding.GetString(data, offset, (length < 0 ? offset + c.Size : length) - offset);
            break;
         case FieldTypeCodes.TypeDate:
            v.Value = new DateTime(1, 1, 1).AddDays(ReadInteger(data, offset, 4) - 1);
            break;
         case FieldTypeCodes.TypeShort:
            v.Value = (short) ReadInteger(data, offset, 2);
            break;
         case FieldTypeCodes.TypeLong:
         case FieldTypeCodes.TypeAutoIncrement:
            v.Value = ReadInteger(data, offset, 4);
            break;
         case FieldTypeCodes.TypeCurrency:
         case FieldTypeCodes.TypeNumber:
            v.Value = ReadDouble(data, offset);
            break;
         case FieldTypeCodes.TypeLogical:
            v.Value = data[offset] != 0x80;
            break;
         case FieldTypeCodes.TypeTime:
            // A time of day goes on Access's zero date.
            v.Value = new DateTime(1899, 12, 30).AddMilliseconds(ReadInteger(data, offset, 4));
            break;
         case FieldTypeCodes.TypeTimeStamp:
            v.Value = new DateTime(1, 1, 1).AddMilliseconds(ReadDouble(data, offset)).AddDays(-1);
            break;
         case FieldTypeCodes.TypeBcd:
            v.Value = ReadBcd(data, offset);
            break;
         case FieldTypeCodes.TypeBytes:
            byte[] bytes = new byte[c.Size];
            Array.Copy(data, offset, bytes, 0, c.Size);
            v.Value = bytes;
            break;
         case FieldTypeCodes.TypeMemo:
         case FieldTypeCodes.TypeFormattedMemo:
            v.Value = encoding.GetString(ReadBlob(data, offset, c, h));
            break;
         case FieldTypeCodes.TypeBinary:
         case FieldTypeCodes.TypeOle:
         case FieldTypeCodes.TypeGraphic:
            v.Value = ReadBlob(data, offset, c, h);
            break;
      }
      return v;
   }

   private static int ReadInteger(byte[] data, int offset, int size) {
      int value = data[offset] ^ 0x80;
      for (int i = 1; i < size; i++) {
         value = (value << 8) | data[offset + i];
      }
      // Sign-extends a 2-byte value.
      return (value << (32 - 8 * size)) >> (32 - 8 * size);
   }

   /// <summary>
   /// A set top bit marks a positive number and is cleared; a negative number has all its bits
   /// inverted.
   /// </summary>
   private static double ReadDouble(byte[] data, int offset) {
      bool positive = (data[offset] & 0x80) != 0;
      byte[] bytes = new byte[8];
      for (int i = 0; i < 8; i++) {
         bytes[7 - i] = positive ? data[offset + i] : (byte) ~data[offset + i];
      }
      if (positive) {
         bytes[7] &= 0x7F;
      }
      return BitConverter.ToDouble(bytes, 0);
   }

   /// <summary>
   /// 17 bytes: the first holds the sign (0x80 set for positive) and the decimal places in its low
   /// 6 bits; 32 digits follow, one a nibble, inverted for a negative number.
   /// </summary>
   private static double ReadBcd(byte[] data, int offset) {
      int mask = (data[offset] & 0x80) != 0 ? 0 : 0x0F;
      double value = 0;
      for (int i = 2; i < 34; i++) {
         int digit = (i % 2 == 0 ? data[offset + i / 2] >> 4 : data[offset + i / 2]) & 0x0F;
         value = value * 10 + (digit ^ mask);
      }
      value = value / Math.Pow(10, data[offset] & 0x3F);
      return mask == 0 ? value : -value;
   }

   /// <summary>
   /// The field's last 10 bytes give the value's offset in the .MB, its length and a modification
   /// number; the bytes before them hold its start, which is all of it when it fits.
   /// </summary>
   private static byte[] ReadBlob(byte[] data, int offset, ColumnDefinition c, DatabaseHeader h) {
      int leader = c.Size - 10;
      int length = BitConverter.ToInt32(data, offset + leader + 4);
      if (length > leader) {
         return h.IndexInfo.ReadBlob(BitConverter.ToInt32(data, offset + leader), length);
      }
      byte[] blob = new byte[length];
      Array.Copy(data, offset, blob, 0, length);
      return blob;
   }
}
