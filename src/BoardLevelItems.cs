using System;
using System.Collections.Generic;

/// <summary>
/// The level items (crystals, chests, power-up items) a level asks for; part of the level file.
/// </summary>
[Serializable]
public class BoardLevelItems
{
	public List<BoardLevelItem> Items = new List<BoardLevelItem>();

	/// <summary>
	/// The entry for an item sprite name; one is added with quantity 0 when the level has none.
	/// </summary>
	public BoardLevelItem GetItem(string name)
	{
		BoardLevelItem item = Items.Find(i => i.Item == name);
		if (item == null) {
			item = new BoardLevelItem { Item = name };
			Items.Add(item);
		}
		return item;
	}
}
