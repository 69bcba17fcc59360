using UnityEngine;

public class InteractionSystem
{
    /// <summary>
    /// "/Obj.Prop", "/Obj/Child/Sub.Prop" or "Obj.Prop": Obj is found by name anywhere in the
    /// scene, each further name is a child of the one before, and the text after the last "."
    /// names the SharedProperty on that object. Null when any part names nothing.
    /// </summary>
    public static SharedProperty GetProp(string Path)
    {
        int Dot = Path.LastIndexOf('.');
        if (Dot < 0)
        {
            return null;
        }
        string[] Names = Path.Substring(0, Dot).TrimStart('/').Split('/');
        GameObject G = GameObject.Find(Names[0]);
        for (int i = 1; i < Names.Length && G != null; i++)
        {
            Transform T = G.transform.Find(Names[i]);
            G = T == null ? null : T.gameObject;
        }
        if (G == null)
        {
            return null;
        }
        string Name = Path.Substring(Dot + 1);
        foreach (SharedProperty P in G.GetComponents<SharedProperty>())
        {
            if (P.Name == Name)
            {
                return P;
            }
        }
        return null;
    }
}
