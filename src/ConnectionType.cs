/*
 * Enumerates the input, output and invalid kinds of a connection.
 */
using UnityEngine;

public enum ConnectionType { input, output, invalid }
