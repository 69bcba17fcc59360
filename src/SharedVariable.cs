/// <summary>
/// A SharedProperty whose AsString returns the stored Value text unchanged.
/// </summary>
public class SharedVariable : SharedProperty
{
    public string AsString()
    {
        return Value;
    }
}
