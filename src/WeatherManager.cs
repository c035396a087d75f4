/*
 * Shows at most one weather particle effect, chosen by weatherType. StartWeather turns on the snow
 * or sakura object and turns off the other, or turns both off for None; ZoneManager sets
 * weatherType before calling it.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    public Constants.WeatherType weatherType;
    public GameObject snowParticle;
    public GameObject sakuraParticle;

    // Use this for initialization
    void Start()
    {
    }

    public void StartWeather()
    {
        switch (weatherType)
        {
            case Constants.WeatherType.None:
                StopWeather();
                break;
            case Constants.WeatherType.Snow:
                snowParticle.SetActive(true);
                sakuraParticle.SetActive(false);
                break;
            case Constants.WeatherType.Sakura:
                snowParticle.SetActive(false);
                sakuraParticle.SetActive(true);
                break;
            // Any type not listed here leaves both particle objects as they were.
            default:
                break;
        }
    }

    public void StopWeather()
    {
        snowParticle.SetActive(false);
        sakuraParticle.SetActive(false);
    }
}
