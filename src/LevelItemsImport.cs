using System;

/// <summary>
/// The editor's level-item import slot (BoardEditor.LevelItems). Nothing in the game calls into it,
/// so it holds nothing.
/// </summary>
[Serializable]
public class LevelItemsImport
{
}
