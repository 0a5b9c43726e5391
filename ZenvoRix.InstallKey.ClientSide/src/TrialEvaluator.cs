using System;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Decides whether the license's trial has expired. The time provider is asked at the first
    /// evaluation and after RefreshUtcTimeOnNextEval; in between, the local clock carries its
    /// difference from the provider's time forward.
    /// </summary>
    public class TrialEvaluator
    {
        private ClientLicense _license;
        private bool _refreshUtcTime;
        private TimeSpan _providerOffset;

        public TrialEvaluator(ClientLicense license)
        {
            _license = license;
            _refreshUtcTime = true;
        }

        public void RefreshUtcTimeOnNextEval()
        {
            _refreshUtcTime = true;
        }

        public bool IsExpired()
        {
            if (_refreshUtcTime)
            {
                _providerOffset = _license.TimeProvider.GetUtcTime() - DateTime.UtcNow;
                _refreshUtcTime = false;
            }
            return DateTime.UtcNow + _providerOffset > _license.TrialExpires;
        }
    }
}
