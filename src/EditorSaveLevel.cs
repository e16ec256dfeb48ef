/*
 * Serialized references only: two button containers and three base sprites.
 */
using UnityEngine;

public class EditorSaveLevel : MonoBehaviour {
    public RectTransform Buttons;
    public RectTransform ButtonsExpert;
    public Sprite base_blue;
    public Sprite base_yellow;
    public Sprite base_black;
}
