/// <summary>
/// Returns the text with its first character upper-cased; an empty string comes back unchanged.
/// </summary>
public static class StringExtensions {
    public static string CapitalizarInicial(this string text) {
        return text.Length == 0 ? text : char.ToUpper(text[0]) + text.Substring(1);
    }
}
