/*
 * Holds an alarm name, an ARDIID and a property name; no methods.
 */
using UnityEngine;

public class DigitalAlarmResponse : MonoBehaviour
{
    public string AlarmName;
    public int ARDIID;
    public string Property;
}
