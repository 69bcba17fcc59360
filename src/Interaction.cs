using UnityEngine;

public class Interaction : MonoBehaviour
{
    public string Name;
}
