/*
 * Runs the end-of-round result panel for three winner slots and three loser slots, dropping it in
 * from above and rolling each chip total up digit by digit. Show resets every slot flag, allocates
 * fresh digit lists and destroys the cards from a previous round. Callers then feed amounts
 * through setChipValue and set level-up, pasan, penalty, dragon and timer state. dropDlgAnimation
 * tweens the panel into place and only then sets coinAniStart. From that point Update calls
 * CoinValueEff every frame to advance the active digit of each list and write the formatted score.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// One digit of a rolling chip count: winChips is the digit shown now and winMaxChips the target
/// from 0 to 9. aniPlay is 0 while the digit waits, 1 while it ticks and 2 once it is locked, and
/// aniTime is the number of seconds left before the next tick.
/// </summary>
public class winnerChipData{
	public long winChips;
	public long winMaxChips;
	public int aniPlay;
	public float aniTime;
}

public class NewResultPopup : Popup 
{
	public Transform[] WResult;
	public Transform[] LResult;
	public Text[] WNickname;
	public Text[] LNickname;
	public Text[] WScore;
	public Text[] LScore;
	public RawImage[] WProfilePicture;
	public RawImage[] LProfilePicture;
	public GameObject[] WLevelUpArrow;
	public GameObject[] LLevelUpArrow;
	public Image[] CardRemaining;
	public Text[] CardRemainingText;
	public Text[] WLevelText;
	public Text[] LLevelText;
	public GameObject[] PasanImg;
	public GameObject[] PanelImg;
	public Text[] PanelText;

	public GameObject WinValueMain;
	public GameObject LoseValueMain;

	public GameObject xButton;
	public GameObject WinnerMission;
	public GameObject WinnerSpecial;
	public Text WinnerMissionModifier;
	public Text WinnerSpecialModifier;

	public GameObject DragonCircle;
	public GameObject DragonMain;
	public GameObject DragonTextImg;
	public GameObject GrandTextImg;
	public GameObject DragonCardPn;

	public GameObject CardPrefab;
	private Sprite[] 				m_cardSheet;
	private List<CardObject> 		drCard		= new List<CardObject> ();

	public GameObject timerPn;
	public Image swCnDnBg;
	public Text timerText;
	public Text swCtDnText;

	private bool coinAniStart;
	private float secCicleTime;
	/// <summary>
	/// Fixed tick intervals for the two most significant digits; secCicleTime holds the interval
	/// from the latest setChipValue call and is shared by all six lists.
	/// </summary>
	private float oneCicleTime = 0.02f;
	private float twoCicleTime = 0.02f;

	/// <summary>
	/// For each slot, the digit lists ordered from the least to the most significant digit.
	/// </summary>
	private List<winnerChipData>[] othCWin = new List<winnerChipData>[3];
	private List<winnerChipData>[] othCLose = new List<winnerChipData>[3];

	/// <summary>
	/// Set when a slot's last digit locks; the loser flag also gates the pasan image.
	/// </summary>
	private bool[] wFinishAni = new bool[3];
	private bool[] lFinishAni = new bool[3];

	private bool[] wLevelUpAni = new bool[3];
	private bool[] lLevelUpAni = new bool[3];

	private bool[] PasanCheck = new bool[3];

	public GameObject DlgBg;

	public override void Show()
	{
		base.Show();
		// Starting 650 units up gives dropDlgAnimation its fall to the origin.
		transform.localPosition = new Vector3 (0, 650, 0);
		for (int a = 0; a < 3; a++) {
			PanelImg [a].SetActive (false);
			PasanImg [a].SetActive (false);

			WLevelUpArrow [a].SetActive (false);
			LLevelUpArrow [a].SetActive (false);
			// New lists are made on every Show so digits from a previous round never carry over;
			// setChipValue needs these lists to exist first.
			othCWin [a] = new List<winnerChipData> ();
			othCWin [a].Clear ();
			othCLose [a] = new List<winnerChipData>();
			othCLose [a].Clear ();

			wFinishAni [a] = false;
			lFinishAni [a] = false;

			wLevelUpAni [a] = false;
			lLevelUpAni [a] = false;

			PasanCheck [a] = false;

			othCWin [a].Clear ();
			othCLose [a].Clear();
		}

		timerPn.SetActive (false);
		DragonCircle.SetActive (false);

		DragonMain.SetActive (false);
		DragonTextImg.SetActive (false);
		GrandTextImg.SetActive (false);

		for (int a = 0; a < drCard.Count; a++) {
			Destroy (drCard [a].gameObject);
		}
		drCard.Clear();

		// Restores the close button position and the background scale that SetCoinEvent moves and
		// stretches.
		xButton.transform.localPosition = new Vector3 (338f, 195f, 0f);

		DlgBg.transform.localScale = new Vector3 (1, 1, 1);

		coinAniStart = false;
	}

	public override void Hide()
	{
		// Stops the coin-drop sound that the drop animation started on SFX2 before hiding.
		SoundManager.instance.Stop (SoundManager.Channel.SFX2);
		base.Hide();
	}

	void Update()
	{
		if (coinAniStart) {
			CoinValueEff ();
		}
	}

	public void dropDlgAnimation()
	{
		Sequence dropAnimation = DOTween.Sequence ();
		dropAnimation.AppendInterval(0.1f);
		// OutBack overshoots the origin slightly before settling.
		dropAnimation.Append(transform.DOLocalMove(new Vector3(0, 0, 0), 0.7f).SetAs(new TweenParams().SetEase(Ease.OutBack)));
		// Counting and level-up animations start only after the drop finishes, so the flags set
		// before this call are the ones acted on.
		dropAnimation.AppendCallback(delegate { 
			coinAniStart = true;
			SoundManager.instance.Play (SoundManager.Channel.SFX2, "coin-drop-5");
			for(int a = 0; a < 3; a++) {
				if(wLevelUpAni[a]) {
					WLevelUpAnimation(a);
				}
				if(lLevelUpAni[a]) {
					LLevelUpAnimation(a);
				}
			}
		});
		dropAnimation.Play();
	}

	public void WLevelUpAnimation(int index)
	{
	}

	public void LLevelUpAnimation(int index)
	{
	}

	/// <summary>
	/// Splits getChips into decimal digits and appends one winnerChipData per digit to the given
	/// slot's win or lose list, least significant digit first. Only that first digit starts out
	/// active.
	/// </summary>
	public void setChipValue(long getChips, int index, bool winner)
	{
		string aChips = getChips.ToString ();

		float cycleTime;
		// Longer numbers tick faster: 12345 has five characters, so cycleTime is 0.0009999999 / 3,
		// about 0.00033 seconds, while three characters or fewer use 0.02.
		if (aChips.Length <= 3) {
			cycleTime = 0.02f;
		} else {
			cycleTime = 0.0009999999f / (aChips.Length - 2);
		}

		secCicleTime = cycleTime;

		for (int a = aChips.Length - 1; a >= 0; a--) {
			winnerChipData sendData = new winnerChipData ();
			sendData.winChips = 0;
			sendData.winMaxChips = long.Parse (aChips.Substring (a, 1));

			// a is the character position, so the last character is the units digit and starts the
			// roll; positions 1 and 0, the two leading digits, use the fixed slower intervals.
			if (a == aChips.Length - 1) {
				sendData.aniPlay = 1;
				sendData.aniTime = cycleTime;
			} else {
				sendData.aniPlay = 0;
				if (a > 1) {
					sendData.aniTime = cycleTime;
				} else if (a == 1) {
					sendData.aniTime = twoCicleTime;
				} else if (a == 0) {
					sendData.aniTime = oneCicleTime;
				}
			}

			if (winner) {
				othCWin [index].Add (sendData);
			}else {
				othCLose [index].Add (sendData);				
			}
		}

		// Point
		for (int a = 0; a < 3; a++) {
			// Every visible score is reset to zero, not only the slot just filled.
			WScore [a].text = "0";
			LScore [a].text = "0";
		}
	}

	public void wLevelupAni(int idx)
	{
		wLevelUpAni [idx] = true;
	}

	public void lLevelupAni(int idx)
	{
		lLevelUpAni [idx] = true;
	}

	/// <summary>
	/// For each slot and list, advances only the digit with aniPlay 1. When its timer runs out the
	/// digit steps up by one, wrapping 9 to 0, and it locks once it reaches its target, passing the
	/// turn to the next more significant digit. Example for 305, stored as 5, 0, 3: the units digit
	/// ticks from 1 to 5 and locks. The zero digit then runs 1 through 9 and wraps to 0, so it
	/// locks after ten ticks, and finally the 3 ticks up.
	/// </summary>
	private void CoinValueEff()
	{
		for (int a = 0; a < 3; a++) {
			if (othCWin [a].Count > 0) {
				int size = othCWin [a].Count - 1;
				string chips = string.Empty;
				for(int b = 0; b < othCWin [a].Count; b++) {
					if(othCWin [a][b].aniPlay == 1) {				
						othCWin [a][b].aniTime -= Time.smoothDeltaTime;
						if(othCWin [a][b].aniTime <= 0f) {
							othCWin [a][b].winChips += 1;
							if(othCWin [a][b].winChips >= 10) {
								othCWin [a][b].winChips = 0;
							}

							// On a match the digit locks; otherwise its timer is refilled
							// according to its distance from the end of the list.
							if(othCWin [a][b].winChips == othCWin [a][b].winMaxChips) {
								othCWin [a][b].winChips = othCWin [a][b].winMaxChips;
								othCWin [a][b].aniTime = 0;
								othCWin [a][b].aniPlay = 2;
								if(b < size) {
									othCWin [a][b+1].aniPlay = 1;
								}else {
									wFinishAni[a] = true;
								}
							}else if(b < othCWin [a].Count - 3){
								othCWin [a][b].aniTime = secCicleTime;
							}else if(b < othCWin [a].Count - 2){
								othCWin [a][b].aniTime = twoCicleTime;
							}else {
								othCWin [a][b].aniTime = oneCicleTime;
							}
						}
					}

					// Active and locked digits are prepended, so the string reads most significant
					// first, and waiting digits are left out. In the 305 example the zero digit
					// shows 15, then 25 and so on up to 95, while the string 05 parses to 5.
					if(othCWin [a][b].aniPlay >= 1) {
						if(chips.Length <= 0) {
							chips = othCWin[a][b].winChips.ToString();
						}else {
							chips = chips.Insert(0, othCWin[a][b].winChips.ToString());
						}
					}
				}

				// Both branches write the same score; the finished branch also stops the coin
				// sound, and it does so on every later frame.
				if(!wFinishAni[a]) {
					WScore[a].text = string.Format("+{0:n0}", long.Parse(chips));
				}else {
					SoundManager.instance.Stop (SoundManager.Channel.SFX2);
					WScore[a].text = string.Format("+{0:n0}", long.Parse(chips));
				}
			}

			if (othCLose [a].Count > 0) {
				int size = othCLose [a].Count - 1;
				string chips = string.Empty;
				for (int b = 0; b < othCLose [a].Count; b++) {
					if (othCLose [a][b].aniPlay == 1) {
						othCLose [a][b].aniTime -= Time.smoothDeltaTime;
						if (othCLose [a][b].aniTime <= 0f) {
							othCLose [a][b].winChips += 1;

							if (othCLose [a][b].winChips >= 10) {
								othCLose [a][b].winChips = 0;
							}	

							if (othCLose [a][b].winChips == othCLose [a][b].winMaxChips) {
								othCLose [a][b].winChips = othCLose [a][b].winMaxChips;
								othCLose [a][b].aniTime = 0f;
								othCLose [a][b].aniPlay = 2;
								if (b < size) {
									othCLose [a][b + 1].aniPlay = 1;
								}else {
									lFinishAni[a] = true;
								}
							}else if (b < othCLose [a].Count - 3) {
								othCLose [a][b].aniTime = secCicleTime;
							}else if (b < othCLose [a].Count - 2) {
								othCLose [a][b].aniTime = twoCicleTime;
							} else {
								othCLose [a][b].aniTime = oneCicleTime;
							} 
						}
					}

					if(othCLose [a][b].aniPlay >= 1) {
						if (chips.Length <= 0) {
							chips = othCLose [a][b].winChips.ToString ();
						} else {
							chips = chips.Insert (0, othCLose [a][b].winChips.ToString ());
						}
					}
				}

				if(!lFinishAni[a]) {
					LScore[a].text = string.Format("-{0:n0}", long.Parse(chips));
				}else {
					// The pasan image requested through viewPasanImg appears only after the
					// loser's count has finished.
					if(PasanCheck[a]) {
						PasanImg [a].SetActive (true);
					}					
					LScore[a].text = string.Format("-{0:n0}", long.Parse(chips));
				}
			}
		}
	}

	/// <summary>
	/// Shows a penalty badge based on the number of cards a player still holds: exactly 13 gives
	/// x3, any other count of 10 or more gives x2, and fewer hides the badge.
	/// </summary>
	public void setPenalChip(int index, int userHaveCard)
	{
		PanelText [index].text = string.Empty;

		if (userHaveCard == 13) {
			PanelText [index].text = "Penalty x3";
		} else if (userHaveCard >= 10) {
			PanelText [index].text = "Penalty x2";
		}

		if (PanelText [index].text.Length > 0) {
			PanelImg [index].SetActive (true);
		} else {			
			PanelImg [index].SetActive (false);
		}
	}

	public void viewPasanImg(int index)
	{
		PasanCheck [index] = true;
	}

	public bool isDragon()
	{
		// activeInHierarchy is also false while the popup itself is inactive.
		return DragonMain.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Switches the panel into its dragon layout: the background grows to 1.2 times its height, the
	/// close button moves up, and the multiplier shows as "x" plus dragonBs. The grand label
	/// appears for any value other than 5.
	/// </summary>
	public void SetCoinEvent(int dragonBs)
	{		
		DlgBg.transform.localScale = new Vector3 (1, 1.2f, 1);

		xButton.transform.localPosition = new Vector3 (351f, 244f, 0f);
		
		DragonCircle.SetActive (true);
		DragonMain.SetActive (true);
		DragonTextImg.SetActive (true);

		if (dragonBs == 5) {
			WinnerSpecialModifier.text = "x" + dragonBs;
		} else {
			GrandTextImg.SetActive (true);
			WinnerSpecialModifier.text = "x" + dragonBs;
		}
	}

	public void setCardViewDrgons(string[] cardCode)
	{
		// Sprites are picked by the numeric value of the PlayingCards enum member that each card
		// code names.
		m_cardSheet = Resources.LoadAll<Sprite> ("Images/Cards");

		// Cards are kept in drCard so the next Show can destroy them.
		drCard.Clear ();

		for (int a = 0; a < cardCode.Length; a++) {
			GameObject cObj = Instantiate (CardPrefab) as GameObject;
			cObj.transform.SetParent (DragonCardPn.transform, false);
			cObj.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
			
			CardObject c = cObj.GetComponent<CardObject>();
			// Cards are spaced 58.33 units apart starting at -350, so the thirteenth card, at
			// index 12, sits at about 350.
			c.transform.localPosition = new Vector3(-350f + a*58.33f, 0f, 0f);
			
			c.CardFront.gameObject.SetActive(true);
			c.CardMiddle.gameObject.SetActive(true);
			
			c.CardFront.sprite = m_cardSheet[(int) CapsaUtilities.GetEnumFromString(typeof(PlayingCards), cardCode[a])];
			c.GroupIndex = -1;
			c.CardCode = cardCode[a];
			
			c.CardFront.color = new Color32(255, 255, 255, 255);
			c.CardMiddle.color = new Color32(255, 255, 255, 255);
			
			drCard.Add(c);
		}
	}

	public void viewTimer()
	{
		timerPn.SetActive (true);
	}

	public void hiddenTimer()
	{
		timerPn.SetActive (false);
	}

	public void timerControl(string time, float tm)
	{
		// tm is the fill fraction of the countdown ring, and the start message takes the time
		// string as its first format argument.
		swCnDnBg.fillAmount = tm;
		swCtDnText.text = time;
		timerText.text = string.Format(StringDataManager.GetString("NOTIFICATION", "GAME_START"), time);
	}
}
