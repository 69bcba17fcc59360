public class FBXImporter
{
    public static bool IsBinary(string Path)
    {
        return false;
    }
}
