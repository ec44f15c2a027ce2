// Stand-in for the program's hidden string table. It decodes nothing and holds no text: each id
// comes back as a placeholder, the id's digits followed by the format item {1}, so that ids
// compare as in the program and a placeholder used as a numbered-name pattern still varies.
public static class ResourceStrings
{
    public static string DecodeString(int id)
    {
        return id + "{1}";
    }
}
