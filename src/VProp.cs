/// <summary>
/// A name and text value pair, as SitePosition builds for "Site Position".
/// </summary>
public class VProp
{
    public string Name;
    public string Value;
}
