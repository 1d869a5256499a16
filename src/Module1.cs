/// <summary>The program's string hiding: it hands back its text unchanged and decodes nothing.</summary>
public static class Module1
{
    public static string SERT(string text, int key) => text;
}
