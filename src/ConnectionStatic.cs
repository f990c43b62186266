/*
 * Holds one string token in a static field, shared across the program.
 */
using UnityEngine;

public static class ConnectionStatic
{
    public static string sCurrentToken = string.Empty;
}
