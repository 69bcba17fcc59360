public class OpenChildren : Interaction
{
}
