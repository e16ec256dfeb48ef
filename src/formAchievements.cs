using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The achievements panel: each time it opens, one entry per saved achievement, in the list's
/// order, with the same terms as the unlocked banner, the count against its target for counted
/// ones (QtdeMax above 1) and a done mark once completed. Entries beyond the list are hidden.
/// </summary>
public class formAchievements : MonoBehaviour
{
	public List<GameObject>      Items             = new List<GameObject>();
	public List<TextMeshProUGUI> labelTitles       = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> labelDescriptions = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> labelQtdes        = new List<TextMeshProUGUI>();
	public List<GameObject>      Completed         = new List<GameObject>();

	void OnEnable()
	{
		List<AchievementSave> AchievementsList = Main.main.SaveData.AchievementsList;

		for (int Laco = 0; Laco < Items.Count; Laco++)
		{
			Items[Laco].SetActive(Laco < AchievementsList.Count);
			if (Laco >= AchievementsList.Count)
				continue;

			AchievementSave AchievementSave = AchievementsList[Laco];
			labelTitles[Laco].text = I2.Loc.LocalizationManager.GetTranslation(AchievementSave.Name);
			labelDescriptions[Laco].text = I2.Loc.LocalizationManager.GetTranslation(AchievementSave.Name + "_desc");
			labelQtdes[Laco].gameObject.SetActive(AchievementSave.QtdeMax > 1);
			labelQtdes[Laco].text = AchievementSave.Qtde + "/" + AchievementSave.QtdeMax;
			Completed[Laco].SetActive(AchievementSave.Completed);
		}
	}
}
