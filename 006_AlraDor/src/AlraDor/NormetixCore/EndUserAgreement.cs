/*
 * Tracks whether the user accepted the end user agreement, persisting the answer in PlayerPrefs
 * under EULA_KEY. Awake reads the stored answer and raises the static request event whenever it is
 * not an agreement, and ReceiveAgreementResponse records whatever answer the listener collects.
 */
using UnityEngine;

namespace AlraDor.NormetixCore
{
    public class EndUserAgreement : MonoBehaviour
    {
        public delegate void EndUserAgreementDelegate();
        public static event EndUserAgreementDelegate e_OnEndUserAgreementRequested;

        private static bool _agreedToEULA = false;

        public const string EULA_KEY = "EULA";
        public const int EULA_AGREED = 1;
        public const int EULA_DISAGREED = 2;

        public static bool AgreedToEULA
        {
            get => _agreedToEULA;
        }

        void Awake()
        {
            // Only a stored 1 counts as agreed; a stored 2, any other number, or no key at all
            // leaves the flag false and asks again.
            if (PlayerPrefs.HasKey(EULA_KEY))
            {
                var basicAnswer = PlayerPrefs.GetInt(EULA_KEY);
                if (basicAnswer == EULA_AGREED)
                    _agreedToEULA = true;
                else if (EULA_DISAGREED == basicAnswer)
                {
                    _agreedToEULA = false;
                    RequestEndUserAgreement();
                }
                else
                {
                    _agreedToEULA = false;
                    RequestEndUserAgreement();
                }
            }
            else
            {
                _agreedToEULA = false;
                RequestEndUserAgreement();
            }

        }

        public void RequestEndUserAgreement()
        {
            // With no subscribers nothing happens and the flag stays false.
            e_OnEndUserAgreementRequested?.Invoke();
        }

        public static void ReceiveAgreementResponse(bool response)
        {
            _agreedToEULA = response;
            PlayerPrefs.SetInt(EULA_KEY, response ? EULA_AGREED : EULA_DISAGREED);
        }
    }
}
