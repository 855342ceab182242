/*
 * Holds a single shared GlobalSettingsData instance and lets callers overwrite its private fields
 * by name through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;

namespace AlraDor.NormetixCore
{
    /// <summary>
    /// Class holding project's global state such as calibration data.
    /// </summary>
    [System.Obsolete("Calibration Handler is used instead of this class for storing calibration offsets")]
    public static class GlobalSettings
    {

        private static GlobalSettingsData _data = new GlobalSettingsData();

        public static GlobalSettingsData Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Searches only non-public instance fields, so the public shooterOffsets list cannot be
        /// set this way; a name matching no such field is logged and raises InvalidCastException.
        /// For example, passing "_shootingOffsetPlayer1" with a Vector2 replaces the first player's
        /// offset.
        /// </summary>
        public static void ChangeData(object val, string variableName)
        {
            var field = _data.GetType().GetFields(System.Reflection.BindingFlags.NonPublic
                                   | System.Reflection.BindingFlags.Instance)
                        .Where(x => x.Name == variableName)
                        .FirstOrDefault();
            if (field == null)
            {
                Debug.Log("GLOBAL DATA could not find " + variableName + " member in _data");
                throw new System.InvalidCastException();
            }
            field.SetMemberValue(_data, val);
        }

        #region Data classes
        public class GlobalSettingsData
        {
            public List<Vector2> shooterOffsets;

            private Vector2 _shootingOffsetPlayer1;
            private Vector2 _shootingOffsetPlayer2;

            /// <summary>
            /// These expose the private fields that ChangeData writes by name.
            /// </summary>
            public Vector2 ShootingOffsetPlayer1 { get { return _shootingOffsetPlayer1; } }
            public Vector2 ShootingOffsetPlayer2 { get { return _shootingOffsetPlayer2; } }


            public GlobalSettingsData()
            {
                // Starts with two zero vectors in the list and both private offsets at zero.
                shooterOffsets = new List<Vector2> { new Vector2(), new Vector2() };
                _shootingOffsetPlayer1 = Vector2.zero;
                _shootingOffsetPlayer2 = Vector2.zero;
            }
        }
        #endregion
    }
}
