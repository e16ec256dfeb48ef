using UnityEngine;

/// <summary>
/// The custom cursor object of the interface; Loading keeps it above the other children.
/// </summary>
public class GameCursor : MonoBehaviour
{
}
