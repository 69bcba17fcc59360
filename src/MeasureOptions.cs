/*
 * Exposes the Property and Asset integers and two methods with empty bodies.
 */
using UnityEngine;

public class MeasureOptions : MonoBehaviour
{
    public int Property;
    public int Asset;


    public void PinProperty()
    {
    }
    public void DisplayProperty()
    {
    }
}
