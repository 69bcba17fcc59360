/*
 * Holds a selected object and a panel reference, with no behaviour.
 */
using UnityEngine;

public class ConnectorGrid : MonoBehaviour
{
    public GameObject SelectedObject;
    public GameObject Panel;
}
