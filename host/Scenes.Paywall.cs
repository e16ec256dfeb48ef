// The paywall scene, where Map.Play sends a locked player from level 15: BuyNow with its title
// (wired by the engine), the Buy button (the store page) and the way back to the main menu.
namespace Host
{
	public static partial class Scenes
	{
		static partial void RegisterOthers() => UnityEngine.Engine.RegisterScene("paywall", () =>
		{
			var buy = Add<BuyNow>("BuyNow");
			Btn("btBuy", buy, buy.Buy);
			Btn("btMainMenu", buy, buy.MainMenu);
		});
	}
}
