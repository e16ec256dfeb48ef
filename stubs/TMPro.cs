// Stand-in for TextMesh Pro (namespace TMPro): labels and the input field hold their text; nothing is drawn.
using System.Globalization;
using System.Text.RegularExpressions;

namespace TMPro
{
	public class TMP_Text : UnityEngine.UI.MaskableGraphic
	{
		public string text { get; set; } = string.Empty;
		public int maxVisibleCharacters { get; set; } = 99999;

		public void SetText(string text) => this.text = text;

		// "{0}", "{1}", "{2}" take the numbers; "{0:N}" shows N decimals.
		public void SetText(string format, float arg0, float arg1 = 0, float arg2 = 0)
		{
			float[] args = { arg0, arg1, arg2 };
			text = Regex.Replace(format ?? string.Empty, @"\{([0-2])(?::(\d+))?\}", m =>
			{
				float v = args[m.Groups[1].Value[0] - '0'];
				return m.Groups[2].Success ? v.ToString("F" + m.Groups[2].Value, CultureInfo.InvariantCulture)
					: v.ToString(CultureInfo.InvariantCulture);
			});
		}
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }

	public class TMP_InputField : UnityEngine.UI.Selectable
	{
		public string text { get; set; } = string.Empty;
		// Gives the field the keyboard focus.
		public void ActivateInputField() => Select();
	}
}
