/*
 * Counts a win amount up on screen digit by digit and steps a coin Animator through a tier chosen
 * from the win's size. setChipValue splits the amount into per-digit counters and picks the tier
 * against the base bet stored by SetCoinEvent, so SetCoinEvent must be called first. Once
 * CoinAniStart runs, Update spins the counters each frame until every digit lands.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;


public class WinBigLeft : MonoBehaviour
{
	
	public Text coinValue;
	public Text bonusPnText;
	
	public GameObject CoinPanel1;
	public GameObject CoinPanel2;
	public GameObject CoinPanel3;
	public GameObject CoinPanel4;
	public GameObject CoinPanel5;
	public GameObject CoinPanel6;
	public GameObject CoinPanel7;
	public GameObject BonusPanel;
	
	
	private Animator aniCoin;
	private float secCicleTime;
	private float oneCicleTime = 0.1f;
	private float twoCicleTime = 0.1f;
	private byte aniCoinType;
	private int winIndex = -1;
	
	private bool finish;
	private bool coinAniStart;
	private bool playSnd;
	
	private List<winnerChipData> othCWin = new List<winnerChipData>();
	
	private long beseBet;
	
	void Start ()
	{
		aniCoin = GetComponent<Animator>();
	}
	
	void Update ()
	{
		if(coinAniStart)
		{
			CoinValueEff();
		}
	}
	
	public void CoinAniStart()
	{
		coinAniStart = true;
		
		CoinPanel1.SetActive(true);
		CoinPanel2.SetActive(true);
		CoinPanel3.SetActive(true);
		coinValue.gameObject.SetActive(true);
		
		aniCoin.SetInteger("Coin",3);
		
		if(playSnd){
            SoundManager.instance.Play(SoundManager.Channel.SFX, "DSS_Effect_Win");
		}
		
	}
	
	public void OnAni45PlayCk() {
		
		// Tier 0 leaves Coin at the 3 set by CoinAniStart; tier 1 moves it to 1, and tier 2 moves
		// it to 1 here and then to 2 in OnAni67PlayCk.
		if(aniCoinType == 1 || aniCoinType == 2)
		{
			aniCoin.SetInteger("Coin",1);
		}
		
	}
	
	public void OnAni67PlayCk() {
		
		if(aniCoinType == 2)
		{
			aniCoin.SetInteger("Coin",2);
		}
	}
	
	public void OnZoomFinish() {
		
		CoinAniStart();
	}
	
	public void OnZoomOutFinish() {
		
		// Destroy takes effect at the end of the frame, so the popup cleanup below still runs;
		// only this component is removed, not its GameObject.
		Destroy(this);
		if(winIndex >= 0){
			Destroy (GameManager.Instance.gmResultPopup[winIndex].resultPopup);
			GameManager.Instance.gmResultPopup [winIndex].resultPopup = null;
			GameManager.Instance.gmResultPopup [winIndex] = null;
		}
	}
	
	public void startZoomOut (int idx)
	{
		winIndex = idx;
		OnZoomOutFinish();
	}
	
	public void setChipValue(long winChips, int pId)
	{
		StringBuilder sb = new StringBuilder(winChips.ToString());
		
		if(sb.Length <= 3){
			secCicleTime = 0.1f;
		}else{
			// Up to three digits tick every 0.1s, and longer amounts tick faster: 123456 has six
			// digits, giving 0.01/4 = 0.0025s.
			secCicleTime = 0.01f / ( (float)sb.Length-2);
		}
		
		
		othCWin.Clear();
		
		// Walks the string right to left, so list index 0 holds the ones digit; for 123456 the
		// targets are 6,5,4,3,2,1 and only the ones digit starts active.
		for(int i=sb.Length-1;i>=0;i--){
			
			winnerChipData otcD = new winnerChipData();
				
			otcD.winChips = 0;
			otcD.winMaxChips = long.Parse(sb.ToString(i,1));
			
			if(i == sb.Length-1){
				
				otcD.aniPlay = 1;
				otcD.aniTime = secCicleTime;
				
			} else {
				otcD.aniPlay = 0;
				
				if(i>1){
					otcD.aniTime = secCicleTime;
				}else if(i == 1){
					otcD.aniTime = twoCicleTime;
				}else if(i == 0){
					otcD.aniTime = oneCicleTime;
				}
			}
			
			othCWin.Add(otcD);
		}
		
		finish = false;
		
		coinValue.text = "0";
		
		
		// With base bet 100, a win of 700 is tier 1 and 1200 or more is tier 2; with the base bet
		// still 0, any non-negative win is tier 2.
		if(winChips >= beseBet*12){
			aniCoinType = 2;
		}else if(winChips >= beseBet*5){
			aniCoinType = 1;
		}else{
			aniCoinType = 0;
		}
		
		
		if(pId == 0){
			playSnd = true;
		}
		
	}
	
	public void SetCoinEvent(long bsBet)
	{
		beseBet = bsBet;
	}
	
	public void setBonusInfo (int missMo,int spcMo)
	{
		if(missMo > 1 || spcMo > 1)
		{
			BonusPanel.SetActive(true);
			
			if (missMo > 1 && spcMo > 1){
				
				bonusPnText.text = "Bonus x"+(missMo*spcMo).ToString();
				
			} else if (missMo > 1 && spcMo == 1) {
				
				bonusPnText.text = "Bonus x"+missMo.ToString();
				
			} else if (missMo == 1 && spcMo > 1) {
				
				bonusPnText.text = "Bonus x"+spcMo.ToString();
				
			}
			
			
		} else {
			
			BonusPanel.SetActive(false);
			
		}
	}
	
	private void CoinValueEff()
	{
		if(othCWin.Count > 0)
		{
			int arrayMax = othCWin.Count-1;
			
			string winTot = string.Empty;
			
			for(int i=0;i<othCWin.Count;i++)
			{
				
				if(othCWin[i].aniPlay == 1)
				{
					othCWin[i].aniTime -= Time.smoothDeltaTime;
					
					if(othCWin[i].aniTime <= 0)
					{
						// Each tick advances the active digit by one, wrapping 9 to 0, so a target
						// of 7 takes seven ticks and 0 takes ten; on landing it locks and hands
						// over to the next more significant digit, or sets finish if it was the
						// last.
						othCWin[i].winChips++;
						
						if(othCWin[i].winChips >= 10)
						{
							othCWin[i].winChips = 0;
						}
						
						if(othCWin[i].winChips == othCWin[i].winMaxChips)
						{
							othCWin[i].winChips = othCWin[i].winMaxChips;
							othCWin[i].aniTime = 0;
							
							othCWin[i].aniPlay = 2;
							
							if(i<arrayMax)
							{
								othCWin[i+1].aniPlay = 1;
							}else{
								finish = true;
							}
						}else{
							
							if(i<othCWin.Count-3){
								
								othCWin[i].aniTime = secCicleTime;
								
							}else if(i<othCWin.Count-2){
								
								othCWin[i].aniTime = twoCicleTime;
								
							}else{
								
								othCWin[i].aniTime = oneCicleTime;
								
							}
						}
					}
				}
				
				// Prepending puts higher digits on the left and skips digits not yet started, so
				// for 123456 with 6 and 5 locked and the hundreds at 3, winTot is 356.
				if(othCWin[i].aniPlay >= 1)
				{
					
					if(winTot.Length <= 0){
						winTot = othCWin[i].winChips.ToString();
					}else{
						winTot = winTot.Insert(0,othCWin[i].winChips.ToString());
					} 
				}
				
			}
			
			if(!finish){
				
				coinValue.text = string.Format ("{0:n0}", long.Parse(winTot));
				
			} else {
				
				coinValue.text = string.Format ("+{0:n0}", long.Parse(winTot));
			}
		}
	}

}
