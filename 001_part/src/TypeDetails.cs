/// <summary>
/// Plain holder of a type's identity, kind and display flags, with defaults set in the constructor.
/// Copy builds a new instance field by field and returns it as object, so callers such as
/// ArgumentSlot cast it back.
/// </summary>
public class TypeDetails
{
	public string Name;
	public string Namespace;
	public TypeKind Kind;
	public string Path;
	public bool IsResolved;
	public bool IsHidden;
	public bool IsReadOnly;
	public string Caption;
	public string Hint;
	public int Order = 0;
	public bool IsDefault = false;
	public bool IsVisible = true;
	public bool IsLocked = false;
	public bool IsEnabled = true;
	public bool IsChecked = false;
	public TokenNode Template = null;
	public bool IsRequired = false;
	public bool IsPrivate = false;
	/// <summary>
	/// Repeats the field initializers and also sets Kind to Untyped; Path is left null and Order
	/// stays 0.
	/// </summary>
	public TypeDetails()
	{
		Name = null;
		Kind = TypeKind.Untyped;
		IsResolved = false;
		Namespace = null;
		IsDefault = false;
		IsHidden = false;
		IsLocked = false;
		IsEnabled = true;
		IsReadOnly = false;
		IsChecked = false;
		Template = null;
		IsRequired = false;
		IsPrivate = false;
		IsVisible = true;
		Caption = null;
		Hint = null;
	}
	public object Copy()
	{
		try
		{
			TypeDetails copy = new TypeDetails();
			copy.Name = Name;
			copy.IsResolved = IsResolved;
			copy.Namespace = Namespace;
			copy.Kind = Kind;
			copy.Path = Path;
			copy.Order = Order;
			copy.IsHidden = IsHidden;
			copy.IsDefault = IsDefault;
			copy.IsLocked = IsLocked;
			copy.IsEnabled = IsEnabled;
			copy.IsChecked = IsChecked;
			// Template is shared by reference, so the original and the copy point to the same
			// node.
			copy.Template = Template;
			copy.IsRequired = IsRequired;
			copy.IsReadOnly = IsReadOnly;
			copy.IsPrivate = IsPrivate;
			copy.IsVisible = IsVisible;
			copy.Caption = Caption;
			copy.Hint = Hint;
			return copy;
		}
		catch
		{
		}
		return null;
	}
}
