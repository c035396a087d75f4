/*
 * Runs the character-selection carousel. It pads the scroll content so each character can sit in
 * the centre, maps the scroll's normalized x position to a character index, and snaps to the
 * nearest character once a drag's momentum fades. An index change plays a slider sound and raises
 * onCharChangedInShop, and every scroll update also enlarges the characters near the screen
 * middle. Awake must run first, because it sizes the content and collects the character containers
 * that Start and every scroll callback use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollController : MonoBehaviour {
    public event Action<int> onCharChangedInShop;
	public CanvasScaler cs;
	public HorizontalLayoutGroup contentNodeLayout;
	public RectTransform contentNodeTransform;
	public float charWidth = 48.0f;
	/// <summary>
	/// Horizontal speed at or below which the glide after a drag is stopped and snapped.
	/// </summary>
	public float minVelocityToStop = 20.0f;
    [Header("Chars auto scale")]
    public float maxScale = 1.5f;
    /// <summary>
    /// Fraction of the screen width within which characters are enlarged, half of it on each side
    /// of the middle.
    /// </summary>
    public float normScreenWToScaleChar = 0.4f;

	[HideInInspector]
	public int currentCharIndex;

    private int _numberOfChars;
    private float _referenceWidth;
    private float _spacing;
	private float _contentNodeReqWidth;
	private bool _needToCheckVelocity;
	private ScrollRect _scrollRect;
	private Transform[] _charObjects;
    /// <summary>
    /// Read once in Awake; later changes to Screen.width are not picked up.
    /// </summary>
    private float _screenWidth;


    #region MonoBehaviour
	void Awake() {
		_scrollRect = GetComponent<ScrollRect>();
		_numberOfChars = Toolbox.Instance.statePersister.chars.Length;
		_referenceWidth = cs.referenceResolution.x;
		_spacing = contentNodeLayout.spacing;
		currentCharIndex = Toolbox.Instance.statePersister.CurrentCharIndex;
        _screenWidth = Screen.width;
        
		CalcReqWidthAndChange();
		FillCharObjects();
	}

    void Start()
    {
		MoveToCharNumber(currentCharIndex);  //start screen
        UpdateCharSizes();
    }

    void Update()
    {
		// Only OnDragEnd sets this, so snapping happens only after the user releases a drag.
		if(_needToCheckVelocity == true)
		{
			if(Mathf.Abs(_scrollRect.velocity.x) <= minVelocityToStop)
			{
				_scrollRect.StopMovement();
				_needToCheckVelocity = false;
				Justify();
			}
		}
    }
    #endregion


    #region private methods
    private void CalcReqWidthAndChange()
	{
        // Half the reference width minus half a character lets the first and last characters sit
        // at the centre; for example, reference 480 and width 48 give 216, and eight chars with
        // spacing 10 give 216 + 384 + 70 + 216 = 886.
        float margin = _referenceWidth / 2.0f - charWidth / 2.0f;
		_contentNodeReqWidth = margin +
                              (charWidth * _numberOfChars +
                              _spacing * (_numberOfChars - 1)) +
                              margin;
        contentNodeLayout.padding.left = (int)margin;
        contentNodeLayout.padding.right = (int)margin;
        contentNodeTransform.sizeDelta = new Vector2(_contentNodeReqWidth, contentNodeTransform.sizeDelta.y);
    }
    #endregion


    #region handling scrool
    public void OnValueChanged(Vector2 v)
	{
		int potentialNewCharIndex = GetCharIndexFromPos(v);
		if(potentialNewCharIndex != currentCharIndex)
		{
			currentCharIndex = potentialNewCharIndex;
			PlaySliderSound();
            NotifyOfCharChange(potentialNewCharIndex);
		}
        // Sizes refresh on every value change, not only when the index changes.
        UpdateCharSizes();
    }
	
	public void OnDragStart()
	{
		_needToCheckVelocity = false;
	}
	
	public void OnDragEnd()
	{
		_needToCheckVelocity = true;
	}
	
	public void OnDragInit()
	{
		_needToCheckVelocity = false;
		iTween.StopByName("Justify");
	}
	
	public void MoveToCharNumber(int charIndex, bool quick = true)
	{
		// Spreads the characters evenly over the normalized 0..1 scroll range; with eight chars
		// each step is 1/7, so index 3 maps to about 0.43.
		float interval = 1.0f / (_numberOfChars - 1);

        float normPos = charIndex * interval;

		if(quick == true)
		{
			_scrollRect.horizontalNormalizedPosition = normPos;
		}
		else
		{
			// Named "Justify" so OnDragInit can stop it by name; iTween calls SlowJustify by its
			// name on each update, so renaming that method breaks the snap.
			iTween.ValueTo(gameObject, iTween.Hash("name", "Justify",
			                                       "from", _scrollRect.horizontalNormalizedPosition,
			                                       "to", normPos,
			                                       "time", 0.1,
			                                       "onupdatetarget", gameObject,
			                                       "onupdate", "SlowJustify",
			                                       "easetype", iTween.EaseType.easeInCubic));
		}
	}

	private int GetCharIndexFromCurrentPos()
	{
		return GetCharIndexFromPos(_scrollRect.normalizedPosition);
	}
	private int GetCharIndexFromPos(Vector2 pos)
	{
		//округляю: нахожу интервал в нормализованных координатах, получая доли (1/7 =
		//0,1428571428571428571428571428571~), затем определяю в какой 1/14диапозон попадает х.
		//Этот 1/14 интервал делю на 1/7 получаю номер интервала и вычисляю камимн интервалом
		//по координате находится этот аватар слева
		float interval = 1.0f / (_numberOfChars - 1);
		// Example with eight chars: interval/2 ≈ 0.071, and x = 0.3 gives (0.3 - 0.071) / 0.143 ≈
		// 1.6, which truncates to 1; adding 1 gives index 2, whose centre is at 0.286.
		if(pos.x <= interval/2)
		{
			return 0;
		}
		else if(pos.x > 1 - interval/2)
		{
			return _numberOfChars - 1;
		}
		int charIndex = (int)((pos.x - (interval/2)) / interval);
		return charIndex + 1;

	}

    private void NotifyOfCharChange(int charIndex)
    {
        if(onCharChangedInShop != null)
        {
            onCharChangedInShop(charIndex);
        }
    }
    #endregion


    private void SlowJustify(float x)
    {
        _scrollRect.horizontalNormalizedPosition = x;
	}

	//precise correction of position and play audio 
	private void Justify()
	{
		MoveToCharNumber(currentCharIndex, false);
        // Plays the settled character's own sound right after the snap tween is started.
        Toolbox.Instance.soundManager.PlaySound(Toolbox.Instance.statePersister.chars[currentCharIndex].sound);
    }

    private void PlaySliderSound()
    {
        Toolbox.Instance.soundManager.PlaySliderSound();
    }
    #region char scaling
    private void FillCharObjects()
    {
        _charObjects = new Transform[_numberOfChars];
        for(int i = 0; i < _numberOfChars; ++i)
        {
            // Looks up children named CharContainer0, CharContainer1 and so on; any index with no
            // such child stays null.
            Transform charContainer = contentNodeTransform.Find("CharContainer" + i);
            if(charContainer != null)
            {
                _charObjects[i] = charContainer;
            }
        }
    }

    private void UpdateCharSizes()
    {
        float screenMiddle = _screenWidth / 2.0f;
        float maxScalingDistance = _screenWidth * normScreenWToScaleChar / 2.0f;

        for(int i = 0; i < _charObjects.Length; ++i)
        {
            Vector3 charPos = _charObjects[i].position;
            // Compares the container's world position with half of Screen.width, which treats
            // world x as screen pixels.
            float distToScreenMiddle = Vector3.Distance(charPos, new Vector3(screenMiddle, charPos.y));
            if(distToScreenMiddle < maxScalingDistance)
            {
                // Scales linearly from maxScale at the middle down to 1 at the limit; for example,
                // width 1000 and 0.4 give a 200 limit, and a char 100 away gets 0.5 × 0.5 + 1 =
                // 1.25.
                float scale = ((maxScalingDistance - distToScreenMiddle) / maxScalingDistance) * (maxScale - 1) + 1;
                _charObjects[i].localScale = new Vector3(scale, scale, _charObjects[i].localScale.z);
            }
            else
            {
                _charObjects[i].localScale = Vector3.one;
            }
        }
    }
    #endregion
}
