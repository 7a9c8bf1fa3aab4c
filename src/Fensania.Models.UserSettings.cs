/*
 * Holds six player settings, three integers and three flags, and raises PropertyChanged with the
 * property's name whenever a setter stores a value different from the one held; assigning the
 * current value again raises nothing.
 */
using System.ComponentModel;

namespace Fensania.Models
{
    public class UserSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Every setting starts at zero or false until assigned, and the setters store any value
        /// without range checks.
        /// </summary>
        private int mouseTouchDragSensitivity;
        private int doubleClickTouchSensitivity;
        private int rotationScreenThreshold;
        private bool musicEnabled;
        private bool soundsEnabled;
        private bool isFirstPlay;

        public event PropertyChangedEventHandler PropertyChanged;

        public int MouseTouchDragSensitivity
        {
            get { return mouseTouchDragSensitivity; }
            set
            {
                // Comparing first means a listener that writes back the value it was just told
                // about triggers no further notification.
                if (mouseTouchDragSensitivity != value)
                {
                    mouseTouchDragSensitivity = value;
                    // The string must equal the property's name, as it is the only way a handler
                    // reading PropertyName can tell which setting changed.
                    OnPropertyChanged("MouseTouchDragSensitivity");
                }
            }
        }

        public int DoubleClickTouchSensitivity
        {
            get { return doubleClickTouchSensitivity; }
            set
            {
                if (doubleClickTouchSensitivity != value)
                {
                    doubleClickTouchSensitivity = value;
                    OnPropertyChanged("DoubleClickTouchSensitivity");
                }
            }
        }

        public int RotationScreenThreshold
        {
            get { return rotationScreenThreshold; }
            set
            {
                if (rotationScreenThreshold != value)
                {
                    rotationScreenThreshold = value;
                    OnPropertyChanged("RotationScreenThreshold");
                }
            }
        }

        public bool MusicEnabled
        {
            get { return musicEnabled; }
            set
            {
                if (musicEnabled != value)
                {
                    musicEnabled = value;
                    OnPropertyChanged("MusicEnabled");
                }
            }
        }

        public bool SoundsEnabled
        {
            get { return soundsEnabled; }
            set
            {
                if (soundsEnabled != value)
                {
                    soundsEnabled = value;
                    OnPropertyChanged("SoundsEnabled");
                }
            }
        }

        public bool IsFirstPlay
        {
            get { return isFirstPlay; }
            set
            {
                if (isFirstPlay != value)
                {
                    isFirstPlay = value;
                    OnPropertyChanged("IsFirstPlay");
                }
            }
        }

        /// <summary>
        /// Handlers run synchronously inside the setter; with none attached the event is null and
        /// nothing happens.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
