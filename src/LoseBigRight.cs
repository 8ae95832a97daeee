/*
 * Shows a losing player's result: a penalty label picked from a card count, and a chip figure that
 * rolls up one digit at a time until it reads as a negative amount. setChipValue and setPenalChip
 * load the data. CoinAniStart, also reached through OnZoomAniFinish, reveals the displays and lets
 * Update call CoinValueEff each frame. startZoomOut destroys this component and clears its slot in
 * GameManager.gmResultPopup.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoseBigRight : MonoBehaviour
{

    public GameObject penalPan;
    public GameObject pasanPan;
    public Text coinText;
    public Text penalView;

    private Animator aniDlg;
    private float oneCicleTime = 0.1f;
    private float twoCicleTime = 0.05f;
    private float secCicleTime;
    private bool finish;
    private bool coinAniStart = false;
    private int loseIndex = -1;
    private bool playSnd = false;
    /// <summary>
    /// Holds one entry per digit, ones place first; aniPlay 0 means waiting, 1 rolling, 2 settled.
    /// </summary>
    private List<winnerChipData> othCWin = new List<winnerChipData>();

    void Start()
    {
        aniDlg = GetComponent<Animator>();
    }

    void Update()
    {
        if (coinAniStart)
        {
            CoinValueEff();
        }
    }

    public void CoinAniStart()
    {
        coinAniStart = true;

        if (penalView.text.Length > 0)
        {
            penalPan.SetActive(true);
        }
        coinText.gameObject.SetActive(true);

        if (playSnd)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "DSS_Effect_Lose");
        }
    }

    public void OnZoomAniFinish()
    {
        CoinAniStart();
    }

    public void OnZoomOutFinish()
    {
        // Unity defers Destroy to the end of the frame, so the popup cleanup that follows still
        // executes.
        Destroy(this);

        if (loseIndex >= 0)
        {
            Destroy(GameManager.Instance.gmResultPopup[loseIndex].resultPopup);

            GameManager.Instance.gmResultPopup[loseIndex].resultPopup = null;
            GameManager.Instance.gmResultPopup[loseIndex] = null;
        }  
    }

    public void startZoomOut(int idx)
    {
        loseIndex = idx;
        OnZoomOutFinish();
    }

    public void setChipValue(long winChips, int pId, bool bDragon)
    {
        string strCoin = winChips + "";

        // Up to three digits step every 0.05 s; longer amounts step faster, e.g. 12345 has five
        // digits, so 0.005 / 3 ≈ 0.0017 s per step.
        if (strCoin.Length <= 3)
        {
            secCicleTime = 0.05f;
        }
        else
        {
            secCicleTime = 0.005f / (strCoin.Length - 2);
        }
        othCWin.Clear();

        // Walking the string from its last character places the ones digit at othCWin[0]. Only
        // that digit starts active, and the two leading digits receive the slower 0.05 s and 0.1 s
        // timers.
        for (int i = strCoin.Length - 1; i >= 0; i--)
        {
            winnerChipData wd = new winnerChipData();
            wd.winChips = 0;
            wd.winMaxChips = long.Parse(strCoin.Substring(i, 1));

            if (i == (strCoin.Length - 1))
            {
                wd.aniPlay = 1;
                wd.aniTime = secCicleTime;
            }
            else
            {
                wd.aniPlay = 0;
                if (i > 1)
                {
                    wd.aniTime = secCicleTime;
                }
                else if (i == 1)
                {
                    wd.aniTime = twoCicleTime;
                }
                else if (i == 0)
                {
                    wd.aniTime = oneCicleTime;
                }
            }

            othCWin.Add(wd);
        }
        finish = false;

        coinText.text = "0";

        // The lose sound is enabled only for pId 0 when bDragon is false.
        if (pId == 0 && !bDragon)
        {
            playSnd = true;
        }
    }

    public void viewPasanImg()
    {
        pasanPan.SetActive(true);
    }

    public void setPenalChip(int userHaveCard)
    {
        penalView.text = string.Empty;

        // 13 cards yield a triple penalty and 10 to 12 a double; anything lower leaves the label
        // empty.
        if (userHaveCard == 13)
        {
            penalView.text = "Penalty x3";
        }
        else if (userHaveCard >= 10)
        {
            penalView.text = "Penalty x2";
        }
    }

    private void CoinValueEff()
    {
        if (othCWin.Count > 0)
        {
            int endIdx = (othCWin.Count - 1);
            string strValue = string.Empty;

            for (int i = 0; i < othCWin.Count; i++)
            {
                if (othCWin[i].aniPlay == 1)
                {
                    othCWin[i].aniTime -= Time.smoothDeltaTime;
                    if (othCWin[i].aniTime <= 0)
                    {
                        othCWin[i].winChips += 1;
                        // Digits wrap from 9 back to 0, so a target of 0 needs ten steps to
                        // settle.
                        if (othCWin[i].winChips >= 10)
                        {
                            othCWin[i].winChips = 0;
                        }

                        if (othCWin[i].winChips == othCWin[i].winMaxChips)
                        {
                            othCWin[i].winChips = othCWin[i].winMaxChips;
                            othCWin[i].aniTime = 0;
                            othCWin[i].aniPlay = 2;

                            // A settled digit hands the roll to the next higher one; when the
                            // highest settles, the count is finished.
                            if (i < endIdx)
                            {
                                othCWin[i + 1].aniPlay = 1;
                            }
                            else
                            {
                                finish = true;
                            }
                        }
                        else
                        {
                            // Timers reload by list position: indices below Count-3 get
                            // secCicleTime, index Count-3 gets 0.05 s, and the top two get 0.1 s,
                            // so the leading digits move slowest.
                            if (i < (othCWin.Count - 3))
                            {
                                othCWin[i].aniTime = secCicleTime;
                            }
                            else if (i < (othCWin.Count - 2))
                            {
                                othCWin[i].aniTime = twoCicleTime;
                            }
                            else 
                            {
                                othCWin[i].aniTime = oneCicleTime;
                            }
                        }
                    }
                }

                // Shown digits are prepended, so the figure grows to the left; ones settled at 7
                // with tens rolling at 3 displays "37".
                if (othCWin[i].aniPlay >= 1)
                {
                    if (strValue.Length <= 0)
                    {
                        strValue = othCWin[i].winChips + "";
                    }
                    else
                    {
                        strValue = strValue.Insert(0, othCWin[i].winChips + "");
                    }
                }
            }

            // Entry 0 never goes back to aniPlay 0, so strValue always has a digit. The n0 format
            // inserts thousands separators, and the minus sign is added only after the last digit
            // settles.
            if (!finish)
            {
                coinText.text = string.Format("{0:n0}", long.Parse(strValue));
            }
            else
            {
                coinText.text = "-" + string.Format("{0:n0}", long.Parse(strValue));
            }
        }
    }
}
