/*
 * Declares no members of its own; it is an empty component.
 */
using UnityEngine;

public class PeopleList : MonoBehaviour
{
}
