using System;
using System.IO;

/// <summary>
/// Memo and blob file (.MB) of a table; a record's memo or blob field holds the offset and length of
/// its value here.
/// </summary>
public class MemoFile {
   private byte[] data;

   public MemoFile(String fileName) {
      data = File.ReadAllBytes(fileName);
   }

   /// <summary>
   /// A low byte of 0xFF in offset means a block of its own (type 2), the value following its 9-byte
   /// header; any other low byte indexes the 5-byte entries after the 12-byte header of a shared
   /// block (type 3), whose first byte places the value in the block in 16-byte units.
   /// </summary>
   public byte[] ReadBlob(int offset, int length) {
      int index = offset & 0xFF;
      int block = offset & ~0xFF;
      int start = block + 9;
      if (index != 0xFF) {
         start = block + data[block + 12 + index * 5] * 16;
      }
      byte[] blob = new byte[length];
      Array.Copy(data, start, blob, 0, length);
      return blob;
   }
}
