// Stand-in for Windows.Foundation.Metadata.ApiInformation (WinRT). A type is present when this
// stand-in holds it and the system has the Universal API contract that brought it (version 1); the
// OS's API contract version is 5 (a Creators Update system) unless the environment variable
// WINDOWS_API_CONTRACT_VERSION names another, e.g. 3 for an older system, 0 for one without it.
using System;

namespace Windows.Foundation.Metadata
{
    public static partial class ApiInformation
    {
        public static bool IsTypePresent(string typeName)
        {
            return typeof(ApiInformation).Assembly.GetType(typeName) != null && IsApiContractPresent("Windows.Foundation.UniversalApiContract", 1);
        }

        public static bool IsApiContractPresent(string contractName, ushort majorVersion)
        {
            int version;
            if (!int.TryParse(Environment.GetEnvironmentVariable("WINDOWS_API_CONTRACT_VERSION"), out version))
            {
                version = 5;
            }
            return contractName == "Windows.Foundation.UniversalApiContract" && version >= majorVersion;
        }
    }
}
