/*
 * ScriptableObject asset holding four per-platform string settings.
 */
using UnityEngine;

public class MyGameConfig : ScriptableObject {

	public string AndroidFull;
	public string AndroidFree;
	public string IOSFull;
	public string IOSFree;
}
