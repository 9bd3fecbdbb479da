/*
 * Plays the PvP rank prompt: an old-to-new grade icon and label, plus a row of star slots.
 * PlayAnimation fills the labels and icons and stores the new values. When the grade is unchanged
 * it shows only the stars. When the grade changes it shows the old stars and brings in the new
 * icon. OnGradeAnimEnds then hides the old grade and shows the new stars. OnClose hides the prompt
 * only after SetTouchEnable has set _touchEnabled, and nothing in this class clears that flag
 * again.
 */
using UnityEngine;

public class UIPVPPromptAnimation : MonoBehaviour
{
    /// <summary>
    /// When true, the star animation runs on the old stars before the grade switch. When false, it
    /// runs on the new stars, after OnGradeAnimEnds when the grade changes.
    /// </summary>
    public bool _animationFirst;
    public UITexture _oldIcon;
    public UITexture _newIcon;
    public UILabel _nstars;
    public UILabel _oldGrade;
    public UILabel _newGrade;

    public GameObject _3StarPattern;
    public GameObject[] _3StarAnim;
    public UISprite[] _3StarSprites;

    public GameObject _4StarPattern;
    public GameObject[] _4StarAnim;
    public UISprite[] _4StarSprites;

    public GameObject _5StarPattern;
    public GameObject[] _5StarAnim;
    public UISprite[] _5StarSprites;

    public GameObject _nStarPattern;
    public GameObject _nStarAnim;
    public UISprite[] _nStarSprites;

    public Texture[] _icons;
    public string _starSfx;
    public string _rankSfx; 

    /// <summary>
    /// Kept for OnGradeAnimEnds, which shows these stars once the grade animation ends.
    /// </summary>
    private int _newLv;
    private int _newStar;
    private int _newSize;
    private bool _touchEnabled;

    public void PlayAnimation(int oldLv, int oldStar, int oldSize, int newLv, int newStar, int newSize)
    {
        gameObject.SetActive(true);
        _oldGrade.text = oldLv.ToString();
        _newGrade.text = newLv.ToString();
        // Both grades index _icons, so they must be within its range.
        _oldIcon.mainTexture = _icons[oldLv];
        _newIcon.mainTexture = _icons[newLv];
        // A prompt played before may have ended a grade change, which hid the old icon and grade.
        _oldIcon.gameObject.SetActive(true);
        _oldGrade.gameObject.SetActive(true);
        _newIcon.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(_starSfx))
        {
            SoundManager.Instance.PlaySoundEffect(_starSfx);
        }
        if (oldLv == newLv)
        {
            // With the grade unchanged, the old icon's Animator and tweens are switched off so it
            // stays still.
            Animator animator = _oldIcon.gameObject.GetComponent<Animator>();
            if(animator != null)
            {
                animator.enabled = false;
            }
            UITweener[] uiTweens = _oldIcon.gameObject.GetComponents<UITweener>();
            foreach(UITweener uiTween in uiTweens)
            {
                uiTween.enabled = false;
            }
            if (oldStar == newStar)
            {
                ShowStars(newStar, newSize, false);
            }
            else
            {
                // Example: stars going from 2 to 3 of 5, with _animationFirst true, animate star
                // 2. With _animationFirst false, they animate star 3.
                ShowStars(_animationFirst ? oldStar : newStar, _animationFirst ? oldSize : newSize, true);
            }
        }
        else
        {
            ShowStars(oldStar, oldSize, _animationFirst);
            ShowGrade();
        }
        _newLv = newLv;
        _newStar = newStar;
        _newSize = newSize;
    }

    /// <summary>
    /// Hides every star layout and animation object, so ShowStars can then turn on exactly one of
    /// each.
    /// </summary>
    private void Init()
    {
        _3StarPattern.SetActive(false);
        _4StarPattern.SetActive(false);
        _5StarPattern.SetActive(false);
        _nStarPattern.SetActive(false);

        foreach(GameObject obj in _3StarAnim)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in _4StarAnim)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in _5StarAnim)
        {
            obj.SetActive(false);
        }

        _nStarAnim.SetActive(false);
    }

    /// <summary>
    /// Sizes 3, 4 and 5 use their own layout and the animation object at star - 1, so star must be
    /// between 1 and size. Any other size uses the _nStar layout and its single animation object.
    /// </summary>
    private void ShowStars(int star, int size, bool anim)
    {
        GameObject targetPattern = null;
        UISprite[] targetSprites = null;
        Init();
        switch (size)
        {
            case 3:
                _3StarPattern.SetActive(true);
                targetSprites = _3StarSprites;
                targetPattern = _3StarAnim[star - 1];
                break;
            case 4:
                _4StarPattern.SetActive(true);
                targetSprites = _4StarSprites;
                targetPattern = _4StarAnim[star - 1];
                break;
            case 5:
                _5StarPattern.SetActive(true);
                targetSprites = _5StarSprites;
                targetPattern = _5StarAnim[star - 1];
                break;
            default:
                _nStarPattern.SetActive(true);
                targetSprites = _nStarSprites;
                targetPattern = _nStarAnim;
                break;
        }
        for (int i = 0; i < targetSprites.Length; i++)
        {
            // While animating, the star being animated stays as a background slot. For example,
            // star 3 with anim lights slots 0 and 1 and leaves slot 2 for _3StarAnim[2]. Star 3
            // without anim lights slots 0 to 2.
            targetSprites[i].spriteName = i < (anim ? star - 1 : star) ? "star_gold" : "star_bg";
        }
        targetPattern.SetActive(anim);
        _nstars.text = "x" + star.ToString();
    }

    private void ShowGrade()
    {
        _newIcon.gameObject.SetActive(true);
    }

    private void OnGradeAnimEnds()
    {
        _oldIcon.gameObject.SetActive(false);
        _newIcon.gameObject.SetActive(true);
        _newGrade.gameObject.SetActive(true);
        _oldGrade.gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(_rankSfx))
        {
            SoundManager.Instance.PlaySoundEffect(_rankSfx);
        }

        ShowStars(_newStar, _newSize, !_animationFirst);
    }

    private void SetTouchEnable()
    {
        _touchEnabled = true;
    }

    private void OnClose()
    {
        if(_touchEnabled)
        {
            gameObject.SetActive(false);
        }
    }
}
