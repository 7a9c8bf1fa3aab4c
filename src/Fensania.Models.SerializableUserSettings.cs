/*
 * A flat, serializable copy of six UserSettings values, stored as public fields. The constructor
 * copies the values from a live UserSettings, and a null argument throws. ToUserSettings builds a
 * new UserSettings from the stored fields, so later changes on either side do not affect the
 * other.
 */
namespace Fensania.Models
{
    [System.Serializable]
    public class SerializableUserSettings 
    {
        public int MouseTouchDragSensitivity;

        public int DoubleClickTouchSensitivity;

        public int RotationScreenThreshold;

        public bool MusicEnabled;

        public bool SoundsEnabled;

        public bool IsFirstPlay;

        public SerializableUserSettings(UserSettings userSettings)
        {
            MouseTouchDragSensitivity = userSettings.MouseTouchDragSensitivity;
            DoubleClickTouchSensitivity = userSettings.DoubleClickTouchSensitivity;
            RotationScreenThreshold = userSettings.RotationScreenThreshold;
            MusicEnabled = userSettings.MusicEnabled;
            SoundsEnabled = userSettings.SoundsEnabled;
            IsFirstPlay = userSettings.IsFirstPlay;
        }

        public UserSettings ToUserSettings()
        {
            return new UserSettings
            {
                MouseTouchDragSensitivity = MouseTouchDragSensitivity,
                DoubleClickTouchSensitivity = DoubleClickTouchSensitivity,
                RotationScreenThreshold = RotationScreenThreshold,
                MusicEnabled = MusicEnabled,
                SoundsEnabled = SoundsEnabled,
                IsFirstPlay = IsFirstPlay
            };
        }
    }
}
