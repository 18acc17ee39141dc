/*
 * Serializable data for one module port: its jack, name, direction, and current value, held in a
 * struct that is copied on assignment.
 */
using UnityEngine;

[System.Serializable]
public class SignalConnection
{
    [HideInInspector]
    public string name;
    public Jack jack;
    public SignalValue currValue;

    [HideInInspector]
    public ConnectionType connectionType = ConnectionType.invalid;
}

[System.Serializable]
public struct SignalValue 
{
    [SerializeField]
    public int value;

    public SignalValue(int val = 0) {
        value = val;
    }
}
