using System;

namespace Program.Tests
{
    /// <summary>
    /// Runs a static method in a new AppDomain, for code that keeps one-shot static state
    /// (ConfigHelper, the façade). The method reports through AppDomain.CurrentDomain.SetData.
    /// </summary>
    public static class IsolatedDomain
    {
        public static object Run(CrossAppDomainDelegate action, string resultKey = "result")
        {
            AppDomain domain = AppDomain.CreateDomain("isolated-" + Guid.NewGuid(), null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(action);
                return domain.GetData(resultKey);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
