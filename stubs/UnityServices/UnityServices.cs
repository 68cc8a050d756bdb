// Stand-in for Unity Gaming Services Core (Unity.Services.Core, .Core.Environments): initialisation completes at once; nothing is contacted.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        internal readonly Dictionary<string, string> values = new Dictionary<string, string>();
    }

    public static class UnityServices
    {
        /// <summary>
        /// This stub finishes at once and ignores the options; Unity's call initialises the
        /// services asynchronously.
        /// </summary>
        public static Task InitializeAsync(InitializationOptions options) => Task.CompletedTask;
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
        {
            self.values["com.unity.services.core.environment-name"] = environmentName;
            return self;
        }
    }
}
