using System;

/// <summary>
/// One field of a record as read from the table; IsNull marks an empty field, whose Value stays null.
/// </summary>
public class FieldValue {
   public Object Value = null;
   public bool IsNull = false;
   public bool IsAutoIncrement = false;
}
