// Stands in for HM's ads manager (ad mediation service): no ad is shown; every place is available and
// finishes at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HM.AdsManagerSingleton
{
    public class AdsManager : Singleton<AdsManager>
    {
        public List<string> StartedPlaces = new List<string>();

        public event Action<string> OnPlaceFinished;

        public bool IsAdAvailable(string place)
        {
            return true;
        }

        public bool StartAdAtPlace(string place)
        {
            Debug.Log("Ads: " + place + " (no ad shown)");
            StartedPlaces.Add(place);
            if (OnPlaceFinished != null)
            {
                OnPlaceFinished(place);
            }
            return true;
        }

        public void CancelAllAds()
        {
            Debug.Log("Ads: cancel all");
        }

        public void UpdateSettings()
        {
            Debug.Log("Ads: settings updated");
        }
    }
}
