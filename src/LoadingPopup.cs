/*
 * A connection-wait popup slides up from below and shows a "connecting" label and a network-status
 * icon while a small set of cards animates in a loop. Show places the popup 200 units lower and
 * tweens it up over 2 s, and _nowShowingPopup stays set during that time. Hide starts
 * HideAnimation, which waits for that slide to end, slides the popup back down over 1.5 s, and
 * then calls OnHide. Show sets _nowHidingPopup, and only OnHide clears it, so a second Show does
 * nothing until the hide sequence has finished. UpdateCardAnimations alternates between the
 * forward and backward card poses and refreshes the status icon on each pass.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPopup : Popup
{
    /// <summary>
    /// アニメーション用カード情報
    /// </summary>
    private struct CardAnimationInfo
    {
        public float duration;
        public Vector3 destinationPosition;
        public Vector3 destinationRotation;
        /// <summary>
        /// The interval is a gap added after this card's tween starts, before the next card's tween
        /// starts. It does not add to the card's own duration, and a value of 0 adds no gap.
        /// </summary>
        public float interval;

        public CardAnimationInfo(float duration, Vector3 destinationPosition, Vector3 destinationRotation, float interval)
        {
            this.duration = duration;
            this.destinationPosition = destinationPosition;
            this.destinationRotation = destinationRotation;
            this.interval = interval;
        }
    }

    [SerializeField]
    private Image _connectionStatusIcon; // ネットワーク状態アイコン

    [SerializeField]
    private Sprite _connectonLostIconSprite; // ネットワーク接続失敗

    [SerializeField]
    private Sprite _connectionWeakIconSprite; // ネットワーク接続中

    [SerializeField]
    private Sprite _connectionGoodIconSprite; // ネットワーク良好

    [SerializeField]
    private Text _loadingText; // 接続中文言

    [SerializeField]
    private Transform[] _loadingAnimationCards;

    private bool _nowShowingPopup; // ポップアップ表示中
    private bool _nowHidingPopup; // ポップアップフェードアウト中

    #region 論理

    /// <summary>
    /// ポップアップ位置（初期値）
    /// </summary>
    private static readonly Vector3 POPUP_BEGIN_POSITION = new Vector3(172, -300, 0);

    /// <summary>
    /// ポップアップ位置（終了値）
    /// </summary>
    private static readonly Vector3 POPUP_END_POSITION = new Vector3(172, -500, 0);

    /// <summary>
    /// 他のカードの待ち時間
    /// </summary>
    private static readonly float FORWARD_WAIT_TIME_SEC = 3.0f;

    /// <summary>
    /// 他のカード
    /// </summary>
    private static readonly CardAnimationInfo[] FORWARD_INFOS = new CardAnimationInfo[]
    {
        new CardAnimationInfo(0.25f, new Vector3(145, 47, 0), new Vector3(0.0f, 0.0f, 1.5f), 0.25f),
        new CardAnimationInfo(0.50f, new Vector3(18, 2, 0), new Vector3(0.0f, 0.0f, -15f), 0.50f),
        new CardAnimationInfo(1.00f, new Vector3(25, -0.6f, 0), new Vector3(0.0f, 0.0f, 338.0f), 0.00f),
    };

    /// <summary>
    /// 根元のカードの待ち時間
    /// </summary>
    private static readonly float BACKWARD_WAIT_TIME_SEC = 1.0f;

    /// <summary>
    /// 根元のカード
    /// </summary>
    private static readonly CardAnimationInfo[] BACKWARD_INFOS = new CardAnimationInfo[]
    {
        new CardAnimationInfo(0.08f, new Vector3(130, 40, 0), new Vector3(0.0f, 0.0f, 24.0f), 0.08f),
        new CardAnimationInfo(0.08f, new Vector3(0, 0, 0), new Vector3(0.0f, 0.0f, 0.0f ), 0.08f),
        new CardAnimationInfo(0.08f, new Vector3(0, 0, 0), new Vector3(0.0f, 0.0f, 0.0f ), 0.00f),
    };

    #endregion

    /// <summary>
    /// ポップアップを表示
    /// </summary>
    public override void Show()
    {
        // While a shown popup has not yet finished hiding, repeated Show calls return here without
        // restarting anything.
        if (_nowHidingPopup == true)
        {
            return;
        }

        // Reset first returns every card to its backward (resting) pose, so the forward animation
        // always starts from the same place.
        Reset();

        base.Show();

        this.loadingText = StringDataManager.GetString("OTHER", "CONNECTING");
        this.activeStatusIcon = true;

        StartCoroutine(UpdateCardAnimations());

        _nowShowingPopup = true;
        // The popup starts at y -500 and moves to y -300 in 2 s. The callback after the 2 s
        // interval clears _nowShowingPopup, which releases HideAnimation.
        this.transform.localPosition = POPUP_END_POSITION;
        var sequence = DOTween.Sequence();
        sequence.AppendCallback(() =>
        {
            this.transform.DOLocalMove(POPUP_BEGIN_POSITION, 2.0f);
        })
        .AppendInterval(2.0f)
        .AppendCallback(() =>
        {
            _nowShowingPopup = false;
        });
        sequence.Play();

        _nowHidingPopup = true;
    }

    /// <summary>
    /// ポップアップを非表示（フェードアウト開始）
    /// </summary>
    public override void Hide()
    {
        // The hide animation runs as a coroutine, so it is started only while the object is active
        // in the hierarchy.
        if (this.gameObject.activeInHierarchy == true)
        {
            StartCoroutine(HideAnimation());
        }
    }

    /// <summary>
    /// ポップアップを非表示
    /// </summary>
    public void OnHide()
    {
        base.Hide();
        this.Reset();

        _nowHidingPopup = false;
    }

    /// <summary>
    /// 通信状態文言
    /// </summary>
    public string loadingText
    {
        set
        {
            _loadingText.text = value;
        }
    }
    /// <summary>
    /// 通信状態アイコン可視設定
    /// </summary>
    public bool activeStatusIcon
    {
        set
        {
            _connectionStatusIcon.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// アニメーション情報をリセット
    /// </summary>
    private void Reset()
    {
        StopCoroutine("UpdateCardAnimations");
        int max = _loadingAnimationCards.Length;
        for (int i = 0; i < max; i++)
        {
            // Each card index also indexes BACKWARD_INFOS, so there can be at most three cards.
            _loadingAnimationCards[i].localPosition = BACKWARD_INFOS[i].destinationPosition;
            _loadingAnimationCards[i].localEulerAngles = BACKWARD_INFOS[i].destinationRotation;
        }
    }

    /// <summary>
    /// 通信ポップアップを非表示
    /// </summary>
    private IEnumerator HideAnimation()
    {
        // The popup must not slide down while it is still sliding up, so this loop checks every
        // 0.1 s until the show tween has finished.
        while (_nowShowingPopup == true)
        {
            yield return new WaitForSeconds(0.1f);
        }

        Sequence sequence = DOTween.Sequence();
        sequence.AppendCallback(() =>
        {
            // 移動
            transform.DOLocalMove(POPUP_END_POSITION, 1.5f);
        })
        .AppendInterval(1.5f)
        .AppendCallback(() =>
        {
            // After the 1.5 s slide, OnHide is called on the registered LoadingPopup instance.
            // That hides the popup, resets the cards and allows Show to run again.
            var loadingPopup = PopupManager.GetPopup("LoadingPopup") as LoadingPopup;
            loadingPopup.OnHide();
        });
        sequence.Play();
    }

    /// <summary>
    /// 通信アニメーションを更新
    /// </summary>
    private IEnumerator UpdateCardAnimations()
    {
        bool playForward = true;
        while (true)
        {
            CardAnimationInfo[] infos;
            float waitTimeSec;

            if (playForward == true)
            {
                // アニメーション設定
                infos = FORWARD_INFOS;
                waitTimeSec = FORWARD_WAIT_TIME_SEC;

                // アニメーション
                var sequence = DOTween.Sequence();
                int max = _loadingAnimationCards.Length;
                for (int i = 0; i < max; i++)
                {
                    // Card i uses FORWARD_INFOS[i]. With the intervals 0.25, 0.5 and 0, the cards
                    // start moving at 0, 0.25 and 0.75 s, and the next pass waits 3 s.
                    this.SetAnimationTween(sequence, _loadingAnimationCards[i], infos[i]);
                }
                sequence.Play();
            }
            else
            {
                // アニメーション設定
                infos = BACKWARD_INFOS;
                waitTimeSec = BACKWARD_WAIT_TIME_SEC;

                // アニメーション
                var sequence = DOTween.Sequence();
                int max = _loadingAnimationCards.Length;
                // Backward runs from the last card to the first. Card 2 has a 0 interval, so cards
                // 2 and 1 both start at 0 s and card 0 starts at 0.08 s. The next pass waits 1 s.
                for (int i = max - 1; i >= 0; --i)
                {
                    this.SetAnimationTween(sequence, _loadingAnimationCards[i], infos[i]);
                }
                sequence.Play();
            }

            // The status icon is read once per pass, that is after every 3 s or 1 s wait, so
            // changes in network status show up with that delay.
            _connectionStatusIcon.sprite = this.GetConnectionStatusSprite();
            yield return new WaitForSeconds(waitTimeSec);

            playForward = !playForward;
        }
    }

    /// <summary>
    /// アニメーションを設定
    /// </summary>
    private void SetAnimationTween(Sequence sequence, Transform target, CardAnimationInfo info)
    {
        // The move and rotate tweens are started from a callback, so they run on their own. The
        // sequence only spaces out when each card starts.
        sequence.AppendCallback(() =>
        {
            // 移動
            target.DOLocalMove(info.destinationPosition, info.duration);

            // 回転
            target.DOLocalRotate(info.destinationRotation, info.duration);
        });

        // 余白
        if (info.interval > 0)
        {
            sequence.AppendInterval(info.interval);
        }
    }

    /// <summary>
    /// 接続状態に対応するアイコン書式を取得
    /// </summary>
    private Sprite GetConnectionStatusSprite()
    {
        // Any state not listed here, such as a local-network connection, gets the good-connection
        // icon.
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                return _connectonLostIconSprite; // 通信不可
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return _connectionWeakIconSprite; // 携帯電話のネットワーク経由（接続不安定
            default:
                return _connectionGoodIconSprite; // WiFi 経由
        }
    }
}
