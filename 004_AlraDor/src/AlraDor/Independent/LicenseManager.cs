using System.Threading.Tasks;
using UnityEngine;

namespace AlraDor.Independent
{
    /// <summary>
    /// Licence state taken from the licence the hub writes into the bridge (HiBridge.GetLicenceInfo).
    /// Init checks once and then once a second until a licence appears; it is never written here.
    /// </summary>
    public static class LicenseManager
    {
        private const int CHECK_INTERVAL_MS = 1000;

        private static bool _isLicensed = false;
        public static bool IsLicensed => _isLicensed;

        private static bool _checking = false;

        //Delegates
        public delegate void OnLicenseEvent();

        public static event OnLicenseEvent e_OnLicenseFound;

        public static async void Init()
        {
            if (_checking || _isLicensed) return;
            _checking = true;

            while (!CheckLicence())
            {
                await Task.Delay(CHECK_INTERVAL_MS);
            }
            _checking = false;

            Debug.Log("Licence found");
            e_OnLicenseFound?.Invoke();
        }

        private static bool CheckLicence()
        {
            // No bridge or an unwritten licence slot (empty text) means not licensed.
            string licence = BridgeHandler.HsrBridge?.GetLicenceInfo();
            _isLicensed = !string.IsNullOrEmpty(licence);
            return _isLicensed;
        }
    }
}
