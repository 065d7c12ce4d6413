/*
 * Drives the game's screens with DOTween: the loading bar, the top and bottom bars, the rate and
 * quit popups, the pause panel, the tutorial hand, the continue-by-video panel, game over, the
 * new-high-score celebration and the music toggle. It calls into GameManager.instance for sound,
 * score state, the grid, controller flags and ads. Most show methods kill running tweens, reset
 * the scale to zero and scale up. Most hide methods scale down and deactivate in OnComplete, so an
 * object stays active until its tween ends. Some controller flags are cleared only when those hide
 * tweens finish.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using TextFx;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
    public Transform topBar;
    public Transform botBar;
    public GameObject frame;
    public Animator titleAnimator;
    public GameObject[] bottomButtons;
    public Transform topAnchor;
    public GameObject musicButton;
    public Sprite[] musicSprites;

    public Transform textUiPool;

    public Transform handTut;
    public Transform videoPanelTrans;

    public GameObject restartButton, pauseButton;

    public Transform newHighScorePanel;
    public Transform congratTextTrans;
    public Transform bestCupTrans;
    public GameObject newHighScoreObj;
    public GameObject quitPopup, ratePopup;

    public Transform scorePanel;
    public Transform[] buttonsOnPause;
    public Text hightScore;
    public Text hightScoreOnTop;
    public Text score;

    public bool watchVideoRewarded = false;
    public bool _isShowVideoPanel = false;

    [Space(20)]
    [Header("GameOver UI")]
    public Transform gameOverPanel;
    public Text gameOver_Score;
    public Text gameOver_HighScore;
    /// <summary>
    /// Set by ShowGameOver and cleared only when HideGameOver's shrink completes; while it is true,
    /// further ShowGameOver calls do nothing.
    /// </summary>
    bool _isShowedGO = false;

    [Header("LOADING")]
    public Transform loadingBar;
    [Space(20)]

    Vector3 firstPos_souBtn;
    Vector3 firstPos_ResBtn;
    Vector3 firstPos_hightScore, firstPos_score;
    /// <summary>
    /// Set true at once by ShowPausePanel, but set false only after HidePausePanel's slide
    /// finishes.
    /// </summary>
    bool _isPaused = false;
    static TweenCallback rs;

    public float timeEffect_Gate_Open = .5f;
    public float timeEffect_Gate_Close = .5f;
    // Start is called before the first frame update
    void Start() {
        // The bar starts 3 units above its scene position so that Init can slide it down into
        // view.
        topBar.transform.position += Vector3.up * 3f;

        //Check music modes to set sprite
        int MusicMode = PlayerPrefs.GetInt(ConstantKey.MUSIC_STATUS, 1);
        // A missing key reads as 1, so the on sprite shows on first run; musicSprites[0] must be
        // the sprite named "music_on", because OnClickMusic reads the toggle state from that name.
        if (MusicMode == 1) { //On
            musicButton.GetComponent<Image>().sprite = musicSprites[0];
        }
        else { //Off
            musicButton.GetComponent<Image>().sprite = musicSprites[1];
        }

    }

    public void HideTitle() {
        titleAnimator.Play("Hide");
    }

    public void ShowNewHighScoreEff() {
        newHighScorePanel.gameObject.SetActive(true);
        congratTextTrans.gameObject.SetActive(true);
        congratTextTrans.DOScale(Vector3.one, .2f).SetEase(Ease.OutBounce);
        congratTextTrans.GetComponent<Image>().DOFade(1f, .2f);

        // Everything in this callback starts once the congrats image finishes its 0.2s fade-in;
        // the delays below count from that moment.
        congratTextTrans.GetChild(0).GetComponent<Image>().DOFade(1f, .2f).OnComplete(() => {
            // The small cup next to the top high score is hidden so the big cup can fly into its
            // place.
            Transform CupPos = hightScoreOnTop.transform.parent.Find("Image");
            CupPos.gameObject.SetActive(false);
            bestCupTrans.localScale = Vector3.zero;
            bestCupTrans.transform.position = newHighScoreObj.transform.position - Vector3.up * 2f;
            bestCupTrans.gameObject.SetActive(true);
            // Times for the big cup: it grows to 2x from 0.5s to 0.7s, then shrinks to 0.7x from
            // 2s to 2.5s while moving. The two scale tweens never overlap, so neither overrides
            // the other.
            bestCupTrans.DOScale(Vector3.one * 2f, .2f).SetDelay(.5f).SetEase(Ease.OutBounce);

            bestCupTrans.DOScale(Vector3.one * .7f, .5f).SetDelay(2f);

            // The cup lands 0.5 units to the right of the hidden cup's position; the rotate sound
            // plays when the move starts and the sparkle plays when it ends.
            bestCupTrans.DOMove(CupPos.position + Vector3.right * .5f, .5f).SetDelay(2f).OnStart(
                        () => {
                            GameManager.instance.soundManager.PlayRotateSound();
                        }
                    ).OnComplete(() => {
                //For high score new sparkle effect
                Transform pslTrans = bestCupTrans.Find("StarExplosion");
                pslTrans.GetComponent<AutoHide>().AutoHideAfter(2f);
                pslTrans.gameObject.SetActive(true);
                pslTrans.GetComponent<AudioSource>().Play();
            });



            //Show bestNewHighScore
            newHighScoreObj.transform.localScale = Vector3.one;
            newHighScoreObj.GetComponent<AutoHide>().AutoHideAfter(3f);
            newHighScoreObj.SetActive(true);
            newHighScoreObj.transform.Find("Confetti").GetComponent<ParticleSystem>().Play();


            // The banner shrinks from 2s to 2.3s. Only after that do the congrats images fade out
            // over 0.2s, and only then is the panel deactivated.
            newHighScoreObj.transform.DOScale(Vector3.zero, .3f).SetEase(Ease.InBounce).SetDelay(2f).OnComplete(() => {
                congratTextTrans.GetComponent<Image>().DOFade(0f, .2f);
                congratTextTrans.GetChild(0).GetComponent<Image>().DOFade(0f, .2f).OnComplete(() => {
                    congratTextTrans.localScale = Vector3.zero;
                    congratTextTrans.gameObject.SetActive(false);
                    newHighScorePanel.gameObject.SetActive(false);
                });
            });

        });
    }

    public void LoadingEffect(float _time) {
        // Tweens the fill from its current value to full over _time.
        loadingBar.GetComponent<Image>().DOFillAmount(1, _time);
    }

    public void SetLoadingParticlePos(float _value) {
        Vector3 _v3 = new Vector3(-236 + _value * 469, -1f, 0f);
    }

    public void FadeLoading(float _time) {
        loadingBar.parent.GetComponent<Image>().DOFade(0, _time);
        // The destroy runs when the bar's own fade completes. After that, loadingBar and its
        // parent no longer exist, so neither loading method may run again.
        loadingBar.GetComponent<Image>().DOFade(0, _time).OnComplete(() => {
            DestroyImmediate(loadingBar.parent.gameObject);
        });
    }

    //At actual gameplay
    public void Init() {
        // Slides the bar from its raised start to 0.5 units below the anchor.
        topBar.transform.DOMoveY(topAnchor.position.y - .5f, .5f);
        // With a new high score the big cup from the celebration stays visible; otherwise the
        // small cup that the celebration hid is shown again.
        if (GameManager.instance.scoreManager.isHadHighScore) {
            bestCupTrans.gameObject.SetActive(true);
        }
        else {
            Transform CupPos = hightScoreOnTop.transform.parent.Find("Image");
            CupPos.gameObject.SetActive(true);
        }
        botBar.gameObject.SetActive(true);
        frame.SetActive(true);
    }

    public void HideTopBar() {
        if (GameManager.instance.scoreManager.isHadHighScore) {
            bestCupTrans.gameObject.SetActive(false);
        }
        // Moves up 3 units from wherever the bar is now, over 1s.
        topBar.transform.DOMove(topBar.transform.position + Vector3.up * 3f, 1);
    }
    #region Rate
    public void ShowRatePopup() {

        int rated = PlayerPrefs.GetInt(ConstantKey.user_rated, 0);
        // Once any star was tapped the popup never opens again, since OnClickStar stores this
        // flag.
        if (rated == 1) { return; }
        ratePopup.SetActive(true);
        Transform _ratePanel = ratePopup.transform.GetChild(0);
        // Killing tweens first stops an unfinished hide whose OnComplete would otherwise
        // deactivate the popup just after it opens.
        _ratePanel.DOKill();
        _ratePanel.localScale = Vector3.zero;
        _ratePanel.DOScale(Vector3.one, .5f).SetEase(Ease.OutExpo);
    }

    public void OnClickNotNowRate() {

        Transform _ratePanel = ratePopup.transform.GetChild(0);
        _ratePanel.DOKill();
        _ratePanel.localScale = Vector3.one;
        _ratePanel.DOScale(Vector3.zero, .2f).SetEase(Ease.InExpo).OnComplete(() => {
            ratePopup.SetActive(false);
        });
    }

    public void OnClickStar(int _star) {

        // Any answer, even 0 stars, counts as rated. A 0 closes with the shrink animation; other
        // values close at once and pass on to the controller.
        PlayerPrefs.SetInt(ConstantKey.user_rated, 1);
        PlayerPrefs.Save();

        Firebase.Analytics.FirebaseAnalytics.LogEvent("RATE", "RATE_STAR", _star.ToString());
        if (_star == 0) {
            OnClickNotNowRate();
        }
        else {
            ratePopup.SetActive(false);
            GameManager.instance.controllerManager.OnClickRateGG();
        }
    }
    #endregion
    #region Popup

    public void ShowQuitPopup() {
        quitPopup.SetActive(true);
        Transform quitPanel = quitPopup.transform.GetChild(0);
        quitPanel.DOKill();
        quitPanel.localScale = Vector3.zero;
        quitPanel.DOScale(Vector3.one, .5f).SetEase(Ease.OutExpo);
        // A full-screen ad is requested each time the quit popup opens.
        GameManager.instance.ShowFullScreenAds(string.Empty);
    }

    public void HideQuitPopup() {
        Transform quitPanel = quitPopup.transform.GetChild(0);
        quitPanel.DOKill();
        // Scale is not reset first, so the shrink starts from whatever scale the open tween
        // reached.
        quitPanel.DOScale(Vector3.zero, .2f).SetEase(Ease.InExpo).OnComplete(() => {
            quitPopup.SetActive(false);
        });
    }
    #endregion

    #region Score
    public void ShowPausePanel() {
        //Hide high score
        scorePanel.Find("HightScore").gameObject.SetActive(false);
        // The score panel slides to local x -400 to make room for the pause buttons, which grow to
        // full size.
        scorePanel.DOLocalMoveX(-400, .2f).SetEase(Ease.Linear);
        //Show buttons
        foreach (Transform _tr in buttonsOnPause) {
            _tr.DOScale(Vector3.one, .2f).SetEase(Ease.Linear);
        }
        ChangePauseStatus(true);
    }

    public void ChangePauseStatus(bool _isP) {
        _isPaused = _isP;
    }

    public void HidePausePanel() {
        scorePanel.Find("HightScore").gameObject.SetActive(true);
        // The pause flag and the controller's isPauseClicked stay set for the 0.2s slide back and
        // are cleared only at its end.
        scorePanel.DOLocalMoveX(0, .2f).SetEase(Ease.Linear).OnComplete(() => {
            ChangePauseStatus(false);
            GameManager.instance.controllerManager.isPauseClicked = false;
        });
        foreach (Transform _tr in buttonsOnPause) {
            _tr.DOScale(Vector3.zero, .2f).SetEase(Ease.Linear);
        }
    }

    public void HidePauseButtonOfPause() {

        ChangePauseStatus(false);
    }

    public void ShowTutoritalHand(int _tutNum) {
        // Killing tweens first stops a pending HideTutorialHand from deactivating the hand after
        // it reappears.
        handTut.DOKill();
        // Tutorial 1 hides the text child and plays "Move". Any other number shows the text,
        // recentres the hand at local zero and plays "Touch". In both cases the animator state
        // starts only after the 0.5s scale-in.
        if (_tutNum == 1) {
            handTut.GetChild(0).gameObject.SetActive(false);
            handTut.transform.localScale = Vector3.zero;
            handTut.gameObject.SetActive(true);
            handTut.DOScale(Vector3.one, .5f).OnComplete(() => {
                handTut.GetComponent<Animator>().Play("Move");
            });
        }
        else {
            handTut.transform.localScale = Vector3.zero;
            handTut.GetChild(0).gameObject.SetActive(true);
            handTut.GetChild(0).GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);
            handTut.localPosition = Vector3.zero;
            handTut.gameObject.SetActive(true);
            handTut.DOScale(Vector3.one, .5f).OnComplete(() => {
                handTut.GetComponent<Animator>().Play("Touch");
            });
        }
    }

    public void HideTutorialHand() {
        handTut.DOScale(Vector3.zero, .5f).OnComplete(() => {
            handTut.gameObject.SetActive(false);
        });
    }

    public void Update_Score(int _score) {
        // Negative values are ignored, and the label keeps its last text.
        if (_score < 0) { return; }
        score.text = _score.ToString();
    }

    public void Update_HighScore(int _highScore) {
        hightScoreOnTop.text = _highScore.ToString();
        hightScore.text = _highScore.ToString();
    }

    public void SetGameOverScore(int _score) {
        if (_score < 0) { return; }
        gameOver_Score.text = _score.ToString();
    }

    void SetGameOverHighScore(int _score) {
        if (_score < 0) { return; }
        gameOver_HighScore.text = _score.ToString();
    }
    #endregion

    #region Video Panel
    /// <summary>
    /// Must run through StartCoroutine. The flag is set at once, but the panel appears only after
    /// the grid's GrayAllBlock coroutine finishes and another 0.5s passes. It then grows to 1.5x.
    /// </summary>
    public IEnumerator ShowVideoPanel() {
        _isShowVideoPanel = true;
        GameManager.instance.soundManager.PlayLoseShowVideo();

        yield return StartCoroutine(GameManager.instance.gridManager.GrayAllBlock());

        yield return new WaitForSeconds(.5f);

        videoPanelTrans.gameObject.SetActive(true);
        videoPanelTrans.GetChild(0).DOScale(Vector3.one * 1.5f, .5f).SetEase(Ease.OutBounce);
    }

    public void HideVideoPanel() {
        // The flag clears at once, while the panel stays active for the 0.2s shrink.
        _isShowVideoPanel = false;
        videoPanelTrans.GetChild(0).DOScale(Vector3.zero, .2f).SetEase(Ease.InBounce).OnComplete(() => {
            videoPanelTrans.gameObject.SetActive(false);
        });
    }

    public void OnClickVideoToContinue() {
        // The flag is set before the ad request, and nothing here clears it.
        watchVideoRewarded = true;

        Firebase.Analytics.FirebaseAnalytics.LogEvent(ConstantKey.VIDEO_REWARDED_START);
        GameManager.instance.admobManager.ShowVideoReward();
    }
    #endregion

    #region GameOver
    public void ShowGameOver(int _score, bool _isHadHighScore) {


        if (_isShowedGO) { return; }
        _isShowedGO = true;
        botBar.gameObject.SetActive(false);
        SetGameOverHighScore(_score);
        gameOverPanel.gameObject.SetActive(true);
        Transform _mainPanel = gameOverPanel.Find("Main_Panel");
        _mainPanel.localScale = Vector3.one;
        _mainPanel.gameObject.SetActive(true);


        // The rate button shows only when a non-empty app URL has been stored.
        string url = PlayerPrefs.GetString(ConstantKey.APP_URL, string.Empty);
        if (string.IsNullOrEmpty(url)) {
            _mainPanel.Find("RateButton").gameObject.SetActive(false);
        }
        else {
            _mainPanel.Find("RateButton").gameObject.SetActive(true);
        }

        // Only the title changes with a new record; the number comes from SetGameOverHighScore
        // above.
        if (_isHadHighScore) {
            _mainPanel.Find("BestScoreTitle").GetComponent<Text>().text = "New Best Score";
        }
        else {
            _mainPanel.Find("BestScoreTitle").GetComponent<Text>().text = "Best Score";
        }

    }

    /// <summary>
    /// Waits one frame, then plays the parent's AudioSource before the given one; the parent must
    /// carry an AudioSource.
    /// </summary>
    public IEnumerator PlaySoundCoroutine(AudioSource _source) {
        yield return null;
        _source.transform.parent.GetComponent<AudioSource>().Play();
        _source.Play();
    }

    public void HideGameOver() {
        Transform _mainPanel = gameOverPanel.Find("Main_Panel");
        // The guard and the controller's restart flag are reset only when the 0.3s shrink ends, so
        // ShowGameOver calls during the shrink are still ignored.
        _mainPanel.DOScale(Vector3.zero, .3f).SetEase(Ease.InBounce).OnComplete(() => {
            _isShowedGO = false;
            GameManager.instance.controllerManager.isRestartGameOverClicked = false;
            _mainPanel.gameObject.SetActive(false);
            gameOverPanel.gameObject.SetActive(false);
        });
    }

    public void OnCompleteHideGO() {
        // Unlike HideGameOver, this leaves _isShowedGO set, so ShowGameOver stays blocked
        // afterwards.
        gameOverPanel.gameObject.SetActive(false);
    }
    #endregion

    public void OnClickMusic() {

        // The current state is read from the sprite name. "music_on" means on, so a click turns
        // both music and sound off; any other sprite turns both on.
        if (musicButton.GetComponent<Image>().sprite.name.Equals("music_on")) {
            //Turn off music
            GameManager.instance.soundManager.TurnOnSound(false);
            GameManager.instance.soundManager.TurnOnOffMusic(false);
            musicButton.GetComponent<Image>().sprite = musicSprites[1];
        }
        else {
            //Turn on music
            GameManager.instance.soundManager.TurnOnOffMusic(true);
            GameManager.instance.soundManager.TurnOnSound(true);
            musicButton.GetComponent<Image>().sprite = musicSprites[0];
        }
    }

    public void OnClickPrivacyPolicy() {
        Application.OpenURL("https://privacy.example/privacy-policy");
    }
}
