// Stand-in for Unity Gaming Services Analytics (Unity.Services.Analytics): accepts the calls and sends nothing.
using System.Collections.Generic;

namespace Unity.Services.Analytics
{
    public interface IAnalyticsService
    {
        void StartDataCollection();

        void CustomData(string eventName);

        void CustomData(string eventName, IDictionary<string, object> eventParams);
    }

    public static class AnalyticsService
    {
        private sealed class OfflineAnalyticsService : IAnalyticsService
        {
            public void StartDataCollection()
            {
            }

            public void CustomData(string eventName)
            {
            }

            public void CustomData(string eventName, IDictionary<string, object> eventParams)
            {
            }
        }

        /// <summary>
        /// Each call is a no-op in this stub; Unity's service records the events and uploads them.
        /// </summary>
        public static IAnalyticsService Instance { get; } = new OfflineAnalyticsService();
    }
}
