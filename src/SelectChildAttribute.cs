/*
 * Property attribute whose only data is the public allowSwitchOff flag.
 */
using UnityEngine;

public class SelectChildAttribute : PropertyAttribute
{
    public bool allowSwitchOff;
}
