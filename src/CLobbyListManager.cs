/*
 * Declares an empty class with no fields, methods or Unity behaviour.
 */
using UnityEngine;

public class CLobbyListManager 
{
}
