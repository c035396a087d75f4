/*
 * Chooses a play zone, either by index or at random, showing only that zone's cross object and
 * passing its weather type to the WeatherManager, which then starts it.
 */
using UnityEngine;

public class ZoneManager : MonoBehaviour
{
    public WeatherManager weatherManager;
    public ZoneInfo[] zones;

    // Use this for initialization
    void Start()
    {

    }

    public void SetRandomZone()
    {
        // The integer form of Random.Range excludes its upper bound, so the index is always in
        // range.
        int index = Random.Range(0, zones.Length);
        SetZone(index);
    }

    public void SetZone(int zoneIndex)
    {
        // An index at or past the end is ignored; for example, with 3 zones, SetZone(3) changes
        // nothing.
        if (zoneIndex < zones.Length)
        {
            for (int i = 0; i < zones.Length; i++)
            {
                zones[i].cross.SetActive(false);
            }
            ZoneInfo newZone = zones[zoneIndex];
            newZone.cross.SetActive(true);
            weatherManager.weatherType = newZone.weather;
            weatherManager.StartWeather();
        }
    }

    [System.Serializable]
    public class ZoneInfo
    {
        public string name;
        public GameObject cross;
        public Constants.WeatherType weather;
    }
}
