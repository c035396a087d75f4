// Stands in for HM's time manager (network time service): takes the machine's clock.
using System;
using UnityEngine;

namespace HM.TimeManagerSingleton
{
    public class TimeManager : Singleton<TimeManager>
    {
        public event Action<TimeManager> OnTimeManagerUpdated;

        public DateTime Now { get; private set; }

        public void UpdateNow()
        {
            Now = DateTime.Now;
            if (OnTimeManagerUpdated != null)
            {
                OnTimeManagerUpdated(this);
            }
        }
    }
}
