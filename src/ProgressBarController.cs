/*
 * Tracks super-strike energy as a value from 0 to 100. Kills add a fixed share, and a repeating
 * invoke drains one point per interval. Reaching 100 stops the drain, swaps the frame sprite,
 * plays a sound and flags the shared state as ready for a super strike. Every write to Procent
 * redraws the fill, so all changes go through the setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour {
	public Sprite regularBarSprite;
	public Sprite superBarSprite;
    public Sprite regularProgressBarSprite;
    public Sprite superProgressBarSprite;
	public Image progressImage;


	private float _procent;
	private Image _barImage;
	private bool _decrementing;
	private float _timeIntervalToDecrement;


    #region Properties
    public bool Decrementing
	{
		get{ return _decrementing; }
	}

	public float Procent
	{
		get{ return _procent; }
		// Redraws through UpdateBar, so every assignment, including Procent-- and +=, can trigger
		// the full-bar actions.
		set
		{
			_procent = value;
			UpdateBar();
		}
	}
    #endregion

    #region MonoBehaviour
    void Awake()
	{
		_barImage = GetComponent<Image>();
	}
    #endregion

    #region public methods
    public void FlashBar()
	{
		// Cancelling first restarts the timer, so repeated flashes keep the super sprite until
		// kProgressBarFlashDuration after the last flash.
		CancelInvoke("FlashBarOff");
        progressImage.sprite = superProgressBarSprite;
        Invoke("FlashBarOff", Constants.kProgressBarFlashDuration);
	}

	public void StartDecrementingProgress()
	{
		Procent = 0;
		Toolbox.Instance.statePersister.readyForSuperStrike = false;
		
		// Zero means the interval has not been read yet; it is fetched from the persister once and
		// then cached.
		if(_timeIntervalToDecrement == 0.0f)
		{
			_timeIntervalToDecrement = Toolbox.Instance.statePersister.TimeIntervalToDecSuperStrikeProgress;
		}
		// The first call fires immediately, with zero delay.
		InvokeRepeating("DecProgressByOne", 0.0f, _timeIntervalToDecrement);
		_decrementing = true;
	}

	public void StopDecrementingProgress()
	{
		if(IsInvoking("DecProgressByOne"))
		{
			CancelInvoke("DecProgressByOne");
		}
		_decrementing = false;
	}

	public void AddProgressByKill()
	{
		// Clamps at 100: at 95 with a kill worth 10, the gap of 5 is not larger than 10, so
		// Procent becomes 100 rather than 105.
		if((100.0f - Procent) > Toolbox.Instance.statePersister.PercentOfProgressAddKill)
		{
			Procent += Toolbox.Instance.statePersister.PercentOfProgressAddKill;
		}
		else
		{
			Procent = 100;
		}
	}
    #endregion

    #region private methods
    private void DecProgressByOne()
	{
		if(Procent > 0)
		{
			Procent--;
			// Example: 0.5 drops to -0.5 and is reset to 0.
			if(Procent < 0)
			{
				Procent = 0;
			}
		}
	}

    private void FlashBarOff()
    {
        progressImage.sprite = regularProgressBarSprite;
    }

    private void UpdateBar()
	{
		float barValue = Procent/100.0f;
        progressImage.fillAmount = barValue;
		if(Procent >= 100)
		{
			//load is COMPLETE!!!
			FullBarLoaded();
		}
		else
		{
			//load isn't COMPLETE!!!
			FullBarNotLoaded();
		}
	}

	private void FullBarLoaded()
	{
		StopDecrementingProgress();

		_barImage.sprite = superBarSprite;
		Toolbox.Instance.soundManager.PlayFullEnergySound();
		Toolbox.Instance.statePersister.readyForSuperStrike = true;
	}

	private void FullBarNotLoaded()
	{
		if(_barImage != null)
		{
			_barImage.sprite = regularBarSprite;
		}
	}
    #endregion
}
