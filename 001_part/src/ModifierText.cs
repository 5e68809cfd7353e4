/// Used to create the modifier text for generated source.
public class ModifierText
{
    /// Modifier constants.
    public const int PublicFlag = 1;
    public const int PrivateFlag = 2;
    public const int ProtectedFlag = 4;
    public const int PublicAltFlag = 8;
    public const int NoModifierFlag = 16;
    public const int StaticFlag = 128;

    /// <param name="modifiers">Modifier flags.</param>
    public static string GetModifierText(int modifiers)
    {
        // Create the output string.
        string text = "";

        // Parse the modifiers.
        bool isStatic = false;
        // The mask 0x1F keeps only the five access flags once the static bit is seen, so 130
        // becomes 2 and yields "private static ".
        if ((modifiers & StaticFlag) != 0)
        {
            isStatic = true;
            modifiers &= 0x1F;
        }

        // Each case matches one exact value, so combined flags such as 3, or stray bits like 32
        // without the static bit, fall to the default and yield "public ".
        switch (modifiers)
        {
            case PublicFlag:
                text = "public ";
                break;

            case PrivateFlag:
                text = "private ";
                break;

            case ProtectedFlag:
                text = "protected ";
                break;

            case PublicAltFlag:
                text = "public ";
                break;

            // With StaticFlag also set, this returns just "static ".
            case NoModifierFlag:
                text = "";
                break;
            default:
                text = "public ";
                break;
        }

        // Paste the modifiers.
        if (isStatic)
            text += "static ";

        return text;
    }
}
