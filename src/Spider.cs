/*
 * Board spider that is shown while the board's spider count reaches its AranhaNumero. Every
 * Info.SpidersMovements moves it picks an eligible token, blocks it and sends a pooled "Teia" item
 * that locks it with a web obstacle on arrival. It also sways on a random timer, and it can be
 * burned by hovering with a Torch power-up of level 3 or higher. SpiderList tracks enabled
 * instances through OnEnable and OnDisable.
 */
using System.Collections.Generic;
using PathologicalGames;
using System;
using UnityEngine;
using DG.Tweening;
 

public class Spider : MonoBehaviour {
	public static List<Spider> SpiderList = new List<Spider>();

	[Header("Config")]
	public int AranhaNumero;
	public SpriteRenderer Sprite;
	public GameObject Fire;
	public GameObject Smoke;

	[Header("Runtime")]
	public bool Balancando;
	public float NextBalancada;
	public int UltimaCuspida;
	public bool Dead;

	void OnEnable(){
		SpiderList.Add (this);
	}

	void OnDisable(){
		SpiderList.Remove (this);
	}

	public void OnMouseEnter(){
		
		// Hovering burns the spider only with an active Torch power-up of level 3 or higher, which
		// also adds a 500-point score effect and a step on an achievement.
		if (LevelPowerUpBar.instance.ActivePowerUp != null
			&& LevelPowerUpBar.instance.ActivePowerUp.PowerUpSave.PowerUp == LevelPowerUps.Torch
			&& LevelPowerUpBar.instance.ActivePowerUp.PowerUpSave.Level >= 3) {


			Burn ();

			ScoreEffect.Spawn (500, transform.position, 1, true);
			Achievements.GetAchievementSave ("achiev_12").PlusOne ();
		}
	}

	public void Burn(){
		Dead = true;

		DarkTonic.MasterAudio.MasterAudio.PlaySound ("sfx-spider");
		DarkTonic.MasterAudio.MasterAudio.PlaySound ("sfx_fireburn");

		// Burning uses up the active power-up by zeroing its tokens and ending its drag.
		if (LevelPowerUpBar.instance.ActivePowerUp) {
			LevelPowerUpBar.instance.ActivePowerUp.PowerUpSave.Tokens = 0;
			LevelPowerUpBar.instance.ActivePowerUp.OnEndDrag (null);
		}

		Fire.gameObject.SetActive (true);
		Smoke.gameObject.SetActive (true);
		// The sprite fades over 2 s, and the object turns off at 4 s, which removes it from
		// SpiderList through OnDisable.
		Sprite.DOFade (0, 2f);

		DOVirtual.DelayedCall (4, () => {
			gameObject.SetActive (false);
		});
	}

	public void OnMouseExit(){
	}


	// Use this for initialization
	void Start () {
		Balancando = false;
		// Integer Random.Range excludes its maximum, so the first sway comes after 1 to 4 seconds
		// and later ones after 5 to 14.
		NextBalancada = UnityEngine.Random.Range(1,5);

		Sprite = GetComponent<SpriteRenderer> ();
	}
	// Update is called once per frame
	void Update () {
		
		gameObject.SetActive (Board.board.Info.Spiders >= AranhaNumero);
	
		// With SpidersMovements 5 and the last throw at move 10, the next comes at move 15, and
		// only while the board is playing.
		if (Board.board.Status == BoardStatus.bsPlaying &&
			Board.board.Statistics.Movements >= UltimaCuspida + Board.board.Info.SpidersMovements) {

			UltimaCuspida = Board.board.Statistics.Movements;
			CospeTeia ();
		}

		if (!Balancando) {
			NextBalancada -= Time.deltaTime;
			if (NextBalancada < 0) {
				Balancando = true;

				// One sway goes to -25° in 1.6 s, swings to +25° over 3.2 s, then returns to 0 at
				// 4.8 s. After 6.4 s in total, Balancando is cleared.
				transform.DOLocalRotate (new Vector3 (0, 0, -25), 1.6f).SetEase (Ease.InOutSine);
				transform.DOLocalRotate (new Vector3 (0, 0, 25), 3.2f).SetDelay(1.6f).SetEase (Ease.InOutSine);
				transform.DOLocalRotate (new Vector3 (0, 0, 0), 1.6f).SetDelay(4.8f).SetEase (Ease.InOutSine).OnComplete (() => Balancando = false);
				NextBalancada = UnityEngine.Random.Range(5,15);
			}
		}


	}


	void CospeTeia(){

		if (Dead)
			return;
		
		//Cospe Teia
		int loopBreak = 0;
		Token Token = Board.board.RandomToken ();
		// A token is eligible only when it is still, has rested over 0.5 s, is not swapping, dying
		// or blocked. After 10 failed redraws the turn is skipped.
		while (Token.EmMovimento>0 || Token.TempoParado <=0.5f || Token.FazendoSwapCom!=null || Token.Morrendo || Token.Blocked) {
			if (loopBreak >= 10) {
				return;
			}
			Token = Board.board.RandomToken ();
			loopBreak++;
		}

		if (Token) {

			float randomDelay = UnityEngine.Random.Range (0f, 1f);

			// Blocking at once keeps this token from being chosen again while the item is in
			// flight. The completion handler marks it webbed, updates the board counts and
			// unblocks it.
			Token.SetBlocked ("SpiderWeb");

			DarkTonic.MasterAudio.MasterAudio.PlaySound ("web_throw", 1, null, randomDelay);

			// The item spawns 60 units below the spider, mapped into board space.
			Transform Teia = PoolManager.Pools ["BoardItems"].Spawn ("Teia", Board.board.InterfaceToBoardPos(this.transform.position.Translate(0,-60)), transform.rotation);
			Teia.transform.localScale = new Vector3 (0, 0, 1);
			Teia.transform.DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack).SetDelay(randomDelay);

			Teia.transform.DOMove(Token.transform.position, 1).SetEase (Ease.InOutSine).SetDelay(randomDelay);
			Teia.transform.DOLocalRotate (new Vector3 (0, 0, 720), 1, RotateMode.LocalAxisAdd).SetEase (Ease.InOutSine).SetDelay(randomDelay).OnComplete (() => {
				Token.PresoPattern = TabObstacle.Web;
				Board.board.TotalCurrentWebs++;
				Board.board.TotalTokensLivres--;
				Token.Blocked = false;

				PoolManager.Pools ["BoardItems"].Despawn (Teia);
			});

			// The hit sound plays 0.7 s after the random delay, during the 1 s flight.
			DarkTonic.MasterAudio.MasterAudio.PlaySound ("web_hit", 1, null, 0.7f + randomDelay);
		}
	}

}
