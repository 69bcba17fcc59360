using UnityEngine;

public class Laminator : MonoBehaviour
{
    public float Speed = 1;
    public bool Loop = true;
    public float Perc;
}
