using System;

/// Holds a type, a value and an optional type cast.
public class LicenseRecord
{
    /// Type and value actually used.
    private string typeName = null;
    private string value = null;

    /// Any type casting that would be required.
    private string cast = null;

    public LicenseRecord(string typeName, string value)
    {
        this.typeName = typeName;
        this.value = value;
    }

    /// <summary>
    /// The two-argument constructor leaves cast null, so ThirdValue returns null for those records.
    /// </summary>
    public LicenseRecord(string typeName, string value, string cast)
    {
        this.typeName = typeName;
        this.value = value;
        this.cast = cast;
    }

    /// <summary>
    /// Returns the value given to the constructor.
    /// </summary>
    public string SecondValue
    {
        get
        {
            return value;
        }
    }

    public string ThirdValue
    {
        get
        {
            return cast;
        }
    }
}
