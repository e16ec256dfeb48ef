/*
 * Drives the in-level HUD as a singleton MonoBehaviour: Awake registers it in instance and
 * OnDisable clears it. Start plays a DOTween level-intro animation, and only when the intro's
 * fade-out completes are Playing and CanShowHelp turned on. Every FixedUpdate refreshes the coin,
 * score and moves labels from Board.board and Main.main.player.SaveData. It also runs the tutorial
 * and power-up unlock checks and opens the no-moves dialog when the board runs out of moves. Shown
 * tutorials are recorded as tags in SaveData.Help, so a tag that is already recorded is never
 * shown again by this code.
 */
using DarkTonic.MasterAudio;
using System;
using DG.Tweening;
using Force.DeepCloner;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Extensions;

public class LevelInterface : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDisable, so it is null while this component is disabled;
	/// CheckHelp reads formHelp through it.
	/// </summary>
	public static LevelInterface instance;

	//ELEMENTOS
	public Camera CameraInterface;
	public Camera CameraBackground;

	[Header("Help")]
	public TextMeshProUGUI labelCoinHelp;
	[Header("Help")]
	public Image ArrowHelpMoves;

	[Header("Config")]
	public TextMeshProUGUI labelLevel;
	public TextMeshProUGUI labelCoin;
	public AnimatedValue labelScore;
	public TextMeshProUGUI MovementsLeftLabel;
	public RectTransform PanelMovements;
	public Image MovementsLeftInfinity;
	public RectTransform LeftBarLayout;
	public RectTransform LeftBar;
	public RectTransform GoldBar;
	public TextMeshProUGUI labelNoValidMoves;
	public Dialog formMenu;
	public Dialog formLevelCompleted;
	public Dialog formNoMovesLeft;
	public Dialog formEvilForces;
	public RectTransform formEvilForcesImp;
	public RectTransform formEvilForcesWeb;
	public formHelp formHelp;
	public ArrowHelp ArrowHelp;
	public RectTransform HelpMask;
	public PowerUpUpgrade formUpgradePowerUp;
	public PowerUpUnlocked formPowerUpUnlocked;
	public Dialog formHelpBonusPowerUpCasual;
	public Dialog formHelpBonusPowerUpExpert;
	public HintArrow HintArrow;
	public GameObject MovesInterface;
	public TextMeshProUGUI LevelStartText;
	public Image LevelStartImage;
	public DynamicSoundGroupCreator SoundGroudCreator;
	public LayerMask EvertythingMask;

	//RUNTIME
	[Header("Runtime")]
	public bool Playing;
	/// <summary>
	/// Countdown in seconds for the bonus power-up help. At the default of -1 the FixedUpdate
	/// branch is skipped, and assigning a positive value starts it.
	/// </summary>
	public float TemBonusPowerUp = -1;
	/// <summary>
	/// Advances only while no modal is open and CanShowHelp is set; help and the bonus countdown
	/// wait until it exceeds 1 second.
	/// </summary>
	public float PlayingTickCount;
	/// <summary>
	/// Seconds since the last help popup, reset to 0 by CheckNeedShowHelp; the next help needs more
	/// than 2 seconds to pass.
	/// </summary>
	public float LastHelpTickCount;
	/// <summary>
	/// False for the whole intro animation, so no help, unlock popup or timer advance happens
	/// before the level visibly starts.
	/// </summary>
	bool CanShowHelp;
	public RectTransform CanvasFront;

	public LevelInterface() {

	}

	public void Awake() {
		LevelInterface.instance = this;

		// Starting at 2 means the 2-second gap does not delay the first help; only the
		// PlayingTickCount > 1 condition does.
		LastHelpTickCount = 2f;
	}

	public void OnEnable() {
	}

	public void OnDisable() {
		LevelInterface.instance = null;
	}

	public void FixedUpdate() {
		// Both timers freeze while any modal is open, so time spent reading a dialog does not
		// count toward the next help.
		if (Dialogs.Modals.Count == 0 && CanShowHelp) {
			PlayingTickCount += Time.fixedDeltaTime;
			LastHelpTickCount += Time.fixedDeltaTime;
		}

		if (Board.board.isPlaying() && CanShowHelp) {
			CheckHelp();
			CheckUnlockPower();

			// The bonus countdown uses the same gating as CheckHelp. Example: a value of 0.05 with
			// a fixedDeltaTime of 0.02 becomes 0.03, then 0.01, then -0.01, and the dialog opens
			// on the third step.
			if (Board.board.isPlaying() && Main.main.player.SaveData.ShowHelp && Dialogs.Modals.Count == 0 && PlayingTickCount > 1f && LastHelpTickCount > 2f && TemBonusPowerUp > 0) {
				TemBonusPowerUp -= Time.fixedDeltaTime;

				// Recording the "Bonus_PoweUp" tag keeps this dialog from opening again in later
				// levels; the Casual or Expert form is chosen by difficulty.
				if (TemBonusPowerUp < 0 && !Main.main.player.SaveData.Help.Contains("Bonus_PoweUp")) {
					Main.main.player.SaveData.Help.Add("Bonus_PoweUp");
					Dialogs.ShowDialog((Main.main.player.SaveData.Difficulty == Difficulty.Casual) ? formHelpBonusPowerUpCasual : formHelpBonusPowerUpExpert, 0, ShowDialogEffect.Fade);
				}
			}
		}

		MovementsLeftLabel.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmChallenge);
		MovementsLeftInfinity.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.gmRelaxed);
		// Coins still flying to the counter are subtracted so the label counts up as they land.
		// Example: Coin 120 and CoinsAnimating 15.7 gives 120 - 15 = "105", because the cast
		// truncates.
		labelCoin.text = (Main.main.player.SaveData.Coin - (int)Board.board.Statistics.CoinsAnimating).ToString();
		labelCoinHelp.text = labelCoin.text;
		labelScore.SetValue(Board.board.Statistics.Score);
		// Moves left is the limit minus the moves made, e.g. 30 - 12 shows "18". The label is only
		// visible in challenge mode.
		MovementsLeftLabel.text = (Board.board.Info.MovementsLimit - Board.board.Statistics.Movements).ToString();
		
		// Both board tick counts must exceed 1 so that cascades and spawns settle before the board
		// is judged stuck.
		if (Playing == true && Dialogs.Modals.Count == 0 && Board.board.Status == BoardStatus.bsPlaying && Board.board.HaveMovementsAvailable() == false && Board.board.LastMovementTickCount > 1 && Board.board.LastSpawnTickCount > 1) {
			// Clearing Playing first keeps this branch from opening the dialog again on the next
			// fixed step.
			Playing = false;
			Dialogs.ShowDialog(formNoMovesLeft, 0, ShowDialogEffect.Fade);
		}
	}

	public void Start() {
		labelLevel.text = Main.main.player.SaveData.Level.ToString();
		// The translated "levelstart" string receives the level number as {0} and a line break as
		// {1}.
		LevelStartText.text = string.Format(LocalizationManager.GetTranslation("levelstart"), Main.main.player.SaveData.Level, "\n");
		// Help stays off until the image fade-out completes, which happens at 2.5 + 1 = 3.5
		// seconds.
		CanShowHelp = false;
		LevelStartText.gameObject.SetActive(true);
		LevelStartImage.gameObject.SetActive(true);
		LevelStartImage.color = new Color(LevelStartImage.color.r, LevelStartImage.color.g, LevelStartImage.color.b, 0);
		LevelStartText.transform.localScale = new Vector3(0, 0, 1);
		// The title scales in from zero over 1 second after a 0.5 second delay. It scales back out
		// at 2.5 seconds.
		LevelStartText.transform.DOScale(Vector3.one, 1).SetDelay(0.5f).SetEase(Ease.OutBack);
		// The rotation and the alpha pulse loop forever; they are stopped when the fade-out completes.
		LevelStartImage.transform.DOLocalRotate(new Vector3(0, 0, 180), 2.5f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetRelative();
		DOTween.ToAlpha(() => LevelStartImage.color, x => LevelStartImage.color = x, 0.4f, 0.3f).SetDelay(0.5f);
		// Kept in AlphaLoop because this infinite pulse tweens the colour rather than the
		// transform, so the transform DOKill in the fade-out callback would not reach it.
		Tween AlphaLoop = DOTween.ToAlpha(() => LevelStartImage.color, x => LevelStartImage.color = x, 0.2f, 1).SetDelay(0.8f).SetLoops(-1, LoopType.Yoyo);
		// This infinite scale pulse sits on the image transform, so DOKill in the fade-out
		// callback stops it along with the rotation.
		LevelStartImage.transform.DOScale(Vector3.one * 0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
		LevelStartText.transform.DOScale(new Vector3(0, 0, 1), 1).SetDelay(2.5f).SetEase(Ease.InBack).OnComplete(delegate() {
			LevelStartText.gameObject.SetActive(false);
		});

		// The final fade-out starts at 2.5 seconds. Its completion is the single point where play
		// input and help are enabled.
		DOTween.ToAlpha(() => LevelStartImage.color, x => LevelStartImage.color = x, 0, 1).SetDelay(2.5f).OnComplete(delegate() {
			LevelStartImage.gameObject.SetActive(false);
			Playing = true;
			CanShowHelp = true;
			LevelStartImage.transform.DOKill();
			AlphaLoop.Kill();
		});
        

		// Called once directly so the labels show real values before the first physics step.
		// Because Playing and CanShowHelp are still false, only the label refresh takes effect.
		FixedUpdate();
	}
		
	public void Hide() {

	}

	public void Show() {
		this.FadeIn();
	}

	private void FadeIn() {
		Board.board.FadeIn();
	}

	//BUTTONS
	public void RestartLevel() {
		// Keeps the MasterAudio dynamic sound groups alive through the reload of the "level"
		// scene.
		SoundGroudCreator.removeGroupsOnSceneChange = false;
		Board.board.FadeOut();
		LoadingScreen.LoadLevel("level");
	}

	public void BackToMap() {
		// Open modals are closed before the scene load. Map performs the same two steps.
		Dialogs.CloseModals();
		LoadingScreen.LoadLevel("map");
	}

	public void Menu() {
		Dialogs.ShowDialog(formMenu, 0, ShowDialogEffect.Fade);
	}

	public void Options() {
		Dialogs.ShowDialog(Main.main.formOptions, 0, ShowDialogEffect.Fade);
	}

	public void QuitGame() {
		Dialogs.ShowDialog(Main.main.formQuitGame, 0, ShowDialogEffect.Fade);
	}

	public void Map() {
		Dialogs.CloseModals();
		LoadingScreen.LoadLevel("map");
	}

	public void MainMenu() {
		LoadingScreen.LoadLevel("mainmenu");
	}

	/// <summary>
	/// Checks power-ups in a fixed order, each only if its save entry is already unlocked. The
	/// first CheckNeedUnlock that returns true stops the chain, so each call shows at most one
	/// unlock popup. The levels 3, 7, 12, 16, 20 and 26 each match a single power-up.
	/// </summary>
	public void CheckUnlockPower() {
		if (Main.main.player.GetPowerUpSave(LevelPowerUps.Wand).Unlocked == true && CheckNeedUnlock(3, LevelPowerUps.Wand, "help_wand", 3))
			return;
		if (Main.main.player.GetPowerUpSave(LevelPowerUps.Torch).Unlocked == true && CheckNeedUnlock(7, LevelPowerUps.Torch, "help_torch", 2))
			return;
		if (Main.main.player.GetPowerUpSave(LevelPowerUps.Stake).Unlocked == true && CheckNeedUnlock(12, LevelPowerUps.Stake, "help_stake", 2))
			return;
		if (Main.main.player.GetPowerUpSave(LevelPowerUps.Whirlwind).Unlocked == true && CheckNeedUnlock(16, LevelPowerUps.Whirlwind, "help_whirlwind", 2))
			return;
		if (Main.main.player.GetPowerUpSave(LevelPowerUps.Hammer).Unlocked == true && CheckNeedUnlock(20, LevelPowerUps.Hammer, "help_hammer", 3))
			return;
		if (Main.main.player.GetPowerUpSave(LevelPowerUps.Lightning).Unlocked == true && CheckNeedUnlock(26, LevelPowerUps.Lightning, "help_lightning", 2))
			return;
	}

	/// <summary>
	/// Shows the unlock popup when the current level equals Level and the power-up's tag is not yet
	/// in Help. It then records the tag, activates the power-up's button in LevelPowerUpBar, calls
	/// SetBlockedUITickCount(2) and returns true. Char and textTag are passed straight to
	/// formPowerUpUnlocked.
	/// </summary>
	public bool CheckNeedUnlock(int Level, LevelPowerUps PowerUp, string textTag, int Char) {
		//PADRAO DE UPGRADE		
		if (PowerUp == LevelPowerUps.Wand && Main.main.player.SaveData.Level == 5 && !Main.main.player.SaveData.Help.Contains("help_upgrade")) {
			Main.main.player.SaveData.Help.Add("help_upgrade");
			formPowerUpUnlocked.Show("help_upgrade", PowerUp, Char, -34, 488);
		}

		// The tag is the PowerUp value of the save entry as a string, which keeps unlock records
		// apart from the "help_" tags.
		if (Main.main.player.SaveData.Level == Level && !Main.main.player.SaveData.Help.Contains(Main.main.player.GetPowerUpSave(PowerUp).PowerUp.ToString())) {
			Main.main.player.SaveData.Help.Add(Main.main.player.GetPowerUpSave(PowerUp).PowerUp.ToString());		
			LevelPowerUpBar.instance.GetPowerUp(PowerUp).gameObject.SetActive(true);
			Main.main.SetBlockedUITickCount(2);
			formPowerUpUnlocked.Show(textTag, PowerUp, Char, 0, 500);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Chooses at most one tutorial per call through an else-if chain keyed on the current level.
	/// Because each shown help resets LastHelpTickCount, the next help in a level waits at least 2
	/// more seconds. Highlighting works by moving tokens to the "UIGlobal" layer while the help
	/// shows, and each onComplete callback returns them to "Board".
	/// </summary>
	void CheckHelp() {
		if (Board.board.isPlaying() && Main.main.player.SaveData.ShowHelp && Dialogs.Modals.Count == 0 && PlayingTickCount > 1f && LastHelpTickCount > 2f) {
			if (Main.main.player.SaveData.Level == 1) {
				// Level 1 order: keylock first, with FirstHelp set; then swap mode; then gates
				// after 2 moves; then the task bar after 5 moves. Each step is offered only once
				// its earlier tags are recorded.
				if (CheckNeedShowHelp(2, new string[] { "help_keylock" }, 0, 55, delegate () {
					foreach (Token target in Board.board.TokenList) {
						if (target.Info.TipoToken == TipoToken.Key1 || target.Info.TipoToken == TipoToken.Lock1) {
							target.gameObject.layer = LayerMask.NameToLayer("Board");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("Board");
							}
						}
						HideHelpMask();
						HideArrowHelp();
					}
				}, true)) {
					foreach (Token target in Board.board.TokenList) {
						if (target.Info.TipoToken == TipoToken.Key1 || target.Info.TipoToken == TipoToken.Lock1) {
							target.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							}
						}
					}

					ShowHelpMask(new Vector2(-30, 235), new Vector2(200, 200));
					ShowArrowHelp(new Vector3(100, 250), new Vector2(50, 0), new Vector3(0, 0, 0));
				
				}
				else if (CheckNeedShowHelp(2, new string[] { "help_swapmode" }, 0, 0, delegate () {
					HideHelpMask();
					foreach (Token target in instance.formHelp.HelpTokens) {
						target.gameObject.layer = LayerMask.NameToLayer("Board");
						target.tokenSprite.gameObject.layer = LayerMask.NameToLayer("Board");
					}
				})) {
					// Flags swap-mode help on the board and calls ShowHint(false) while the
					// swap-mode help is showing.
					Board.board.ShowingHelpSwapMode = true;
					Board.board.ShowHint(false);
				}
				else if (Board.board.Statistics.Movements >= 2 && CheckNeedShowHelp(2, new string[] { "help_gate_1" }, 0, 200, delegate () {
					foreach (Token target in Board.board.TokenList) {
						if (target.Info.TipoToken == TipoToken.Gate) {
							target.gameObject.layer = LayerMask.NameToLayer("Board");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("Board");
							}
						}
					}
				})) {
					foreach (Token target in Board.board.TokenList) {
						if (target.Info.TipoToken == TipoToken.Gate) {
							target.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							}
						}
					}
				}
				else if (Board.board.Statistics.Movements >= 5 && CheckNeedShowHelp(2, new string[] { "help_taskbar" }, 50, 0, delegate () {
					HideHelpMask();
					HideArrowHelp();
				})) {
					ShowHelpMask(new Vector2(250, 352), new Vector2(665, 180));
					ShowArrowHelp(new Vector3(300, 230), new Vector2(0, 50), new Vector3(0, 0, -90));
				}
			} else if (Main.main.player.SaveData.Level == 2) {
				if (Main.main.player.SaveData.GameMode == GameMode.gmChallenge && CheckNeedShowHelp(2, new string[] { "help_moves" }, 40, 0, delegate () {
					HideHelpMask();
					HideArrowHelp();
				})) {
					ShowHelpMask(new Vector2(-338, 348), new Vector2(240, 162));
					ShowArrowHelp(new Vector3(-318, 235), new Vector2(0, 50), new Vector3(0, 0, -90));
				}
				else if (Board.board.Statistics.Movements >= 5 && CheckNeedShowHelp(2, new string[] { "help_stars" }, 50, 0, delegate () {
					LevelScore.instance.HideHint();
					HideHelpMask();
					HideArrowHelp();
				})) {
					LevelScore.instance.ShowHint();
					ShowHelpMask(new Vector2(-535, 0), new Vector2(170, 750));
					ShowArrowHelp(new Vector3(-370, 21), new Vector2(-50, 0), new Vector3(0, 0, 360));
				}

			} else if (Main.main.player.SaveData.Level == 3) {
				if (CheckNeedShowHelp(3, new string[] { "help_bigrock" }, 265, -60, delegate () {
					HideHelpMask();
					HideArrowHelp();
				})) {
					ShowHelpMask(new Vector2(-368, -14), new Vector2(350, 400));
					ShowArrowHelp(new Vector3(-115, 150), new Vector2(0, -50), new Vector3(0, 0, 90));
				} else if (Board.board.Statistics.QuebrouBigRock && CheckNeedShowHelp(3, new string[] { "help_item_powerup" }, 265, -60, delegate () {
					HideHelpMask();
					HideArrowHelp();
				})) {
					ShowHelpMask(new Vector2(-368, -14), new Vector2(350, 400));
					ShowArrowHelp(new Vector3(-105, 50), new Vector2(0, -50), new Vector3(0, 0, 90));
				}
			} else if (Board.board.Objectives.GoldTile.QtdeCompleted > 0 && Main.main.player.SaveData.Level == 4 && CheckNeedShowHelp(2, new string[] { "help_goldencoin" }, 100, 152, delegate () {
				HideHelpMask();
				HideArrowHelp();
			})) {
				ShowHelpMask(new Vector2(-536, 238), new Vector2(300, 300));
				ShowArrowHelp(new Vector3(-434, 235), new Vector2(0, 50), new Vector3(0, 0, -90));

				// Both delayed calls ignore timeScale, so the slowdown to 0.4 starts 0.5 real
				// seconds after the help opens and ends 4 real seconds after it, not stretched by
				// the slowdown itself.
				DOVirtual.DelayedCall(0.5f, delegate () {
					Time.timeScale = 0.4f;
				}, true);

				DOVirtual.DelayedCall(4, delegate () {
					Time.timeScale = 1;
				}, true);

			} else if (Main.main.player.SaveData.Level == 5 && Board.board.Statistics.QuebrouBigRock && CheckNeedShowHelp(3, new string[] { "help_item_book" }, 276, -230, delegate () {
				HideHelpMask();
				HideArrowHelp();
			})) {
				ShowHelpMask(new Vector2(-305, 216), new Vector2(300, 300));
				ShowArrowHelp(new Vector3(-40, 184), new Vector2(0, -50), new Vector3(0, 0, 90));
			} else if (Main.main.player.SaveData.Level == 6) {
				// With two tags, only the first is stored in Help, and the whole array goes to
				// formHelp.Show.
				if (CheckNeedShowHelp(2, new string[] { "help_web_1", "help_web_2" }, 0, 200, delegate () {
					foreach (Token target in Board.board.TokenList) {
						if (target.PresoPattern == TabObstacle.Web) {
							target.gameObject.layer = LayerMask.NameToLayer("Board");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("Board");
							}
						}
					}
				})) {
					foreach (Token target in Board.board.TokenList) {
						if (target.PresoPattern == TabObstacle.Web) {
							target.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							}
						}
					}
				}
			} else if (Main.main.player.SaveData.Level == 8 && Board.board.Statistics.QuebrouBigRock && CheckNeedShowHelp(3, new string[] { "help_item_page" }, 276, -230, delegate () {
				HideHelpMask();
				HideArrowHelp();
			})) {
				ShowHelpMask(new Vector2(-305, 216), new Vector2(300, 300));
				ShowArrowHelp(new Vector3(-40, 184), new Vector2(0, -50), new Vector3(0, 0, 90));
			} else if (Main.main.player.SaveData.Level == 10 && Board.board.Key1Locked == false && CheckNeedShowHelp(3, new string[] { "help_imp_1", "help_imp_2" }, 0, 230, delegate () {
				HideHelpMask();
				HideArrowHelp();
			})) {
				ShowHelpMask(new Vector2(-36, -295), new Vector2(350, 350));
				ShowArrowHelp(new Vector3(-275, -75), new Vector2(-50, 0), new Vector3(0, 0, 180));
			} else if (Main.main.player.SaveData.Level == 14) {
				if (CheckNeedShowHelp(3, new string[] { "help_stone_1", "help_stone_2" }, 0, 0, delegate () {
					foreach (Token target in Board.board.TokenList) {
						if (target.Info.TipoToken == TipoToken.Rock) {
							target.gameObject.layer = LayerMask.NameToLayer("Board");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("Board");
							}
						}
					}
				})) {
					foreach (Token target in Board.board.TokenList) {
						if (target.Info.TipoToken == TipoToken.Rock) {
							target.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							foreach (Transform trans in target.transform.GetComponentsInChildren<Transform>()) {
								trans.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
							}
						}
					}
				}
			} else if (Main.main.player.SaveData.Level == 19 && CheckNeedShowHelp(3, new string[] { "help_spider" }, 0, -50, delegate () {
				HideHelpMask();
				HideArrowHelp();
			})) {
				ShowArrowHelp(new Vector3(-255, 215), new Vector2(0, 50), new Vector3(0, 0, -90));
				ShowHelpMask(new Vector2(-247, 390), new Vector2(150, 150));
			} else if (Main.main.player.SaveData.Level == 21 && Board.board.Statistics.QuebrouBigRock && CheckNeedShowHelp(3, new string[] { "help_item_crystal" }, 265, -60, delegate () {
				HideHelpMask();
				HideArrowHelp();
			})) {
				ShowHelpMask(new Vector2(-468, -14), new Vector2(350, 400));
				ShowArrowHelp(new Vector3(-215, 50), new Vector2(0, -50), new Vector3(0, 0, 90));
			}
		}
	}

	void ShowArrowHelp(Vector3 _Pos, Vector2 _OffSet, Vector3 _Rotation){
		// Adds 180 degrees around Z to the given rotation, so a -90 passed by CheckHelp reaches
		// ArrowHelp.Show as 90.
		ArrowHelp.Show(_Pos, _OffSet, _Rotation + new Vector3(0, 0, 180));
	}

	void HideArrowHelp() {
		// Shrinks the arrow to zero over 0.1 seconds and deactivates it only when the tween
		// finishes.
		ArrowHelp.transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.Linear).OnComplete(delegate () {
			ArrowHelp.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// The mask is moved 2000 units below the origin with masking off, then deactivated 0.5 seconds
	/// later in unscaled time, so the delay holds even while timeScale is slowed.
	/// </summary>
	void HideHelpMask() {
		HelpMask.gameObject.SetActive(true);

		HelpMask.transform.position = new Vector3(0, -2000, 0);
		HelpMask.GetComponent<ToJ.Mask>().isMaskingEnabled = false;
		DOVirtual.DelayedCall(0.5f, delegate () {
			HelpMask.gameObject.SetActive(false);
		}, true);
	}

	public void ShowHelpMask(Vector2 _Pos, Vector2 _Size) {
		HelpMask.gameObject.SetActive(true);
		// Position and size are in the parent rect's units; the highlighted hole is centred on the
		// anchored position.
		HelpMask.anchoredPosition = _Pos;
		HelpMask.sizeDelta = _Size;
		HelpMask.GetComponent<ToJ.Mask>().isMaskingEnabled = true;
	}

	/// <summary>
	/// Returns true and opens formHelp only when Tags[0] is missing from Help, recording it first
	/// so the help appears once. Later tags in the array are not checked. FirstHelp selects the
	/// first-help background and disables the form's Button component.
	/// </summary>
	public bool CheckNeedShowHelp(int Char, string[] Tags, float X, float Y, System.Action onComplete, bool FirstHelp = false) {
		if (!Main.main.player.SaveData.Help.Contains(Tags[0])) {
			Main.main.player.SaveData.Help.Add(Tags[0]);

			formHelp.ShowHelp.gameObject.SetActive(FirstHelp == false);
			formHelp.GetComponent<Button>().enabled = FirstHelp == false;
			// This second assignment decides the final state: ShowHelp ends active only when
			// FirstHelp is true.
			formHelp.ShowHelp.gameObject.SetActive(FirstHelp == true);
			formHelp.BackgroudFirst.gameObject.SetActive(FirstHelp == true);
			formHelp.Show(Char, Tags, X, Y, onComplete);
			// Restarts the 2-second gap that CheckHelp and the bonus countdown require before the
			// next popup.
			LastHelpTickCount = 0;

			BoardCamera.instance.AcabaZoom();
			return true;
		}
		return false; 
	}
}
