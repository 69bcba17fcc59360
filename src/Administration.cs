public class Administration
{
    public static bool EditLogin;

    public static void Login()
    {
    }
}
