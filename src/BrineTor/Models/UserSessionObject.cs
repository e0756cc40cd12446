/*
 * Tracks one session record as a bindable model. Each property notifies bound views through
 * RaisePropertyChanged and skips the notification when the new value equals the old one. No member
 * computes anything, so every value comes from whatever code fills the object.
 */
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
    public class UserSessionObject : MvxNotifyPropertyChanged    
    {
        private int _UserSessionId;
        public int UserSessionId
        {
            get { return _UserSessionId; }
            set
            {
                if (_UserSessionId == value)
                {
                    return;
                }

                _UserSessionId = value;
                RaisePropertyChanged(() => UserSessionId);
            }
        }
        private string _SessionType;
        public string SessionType
        {
            get { return _SessionType; }
            set
            {
                // String == compares contents, so assigning an equal but separate string, or null
                // over null, raises nothing.
                if (_SessionType == value)
                {
                    return;
                }

                _SessionType = value;
                RaisePropertyChanged(() => SessionType);
            }
        }
        
        private int _StructureId;
        public int StructureId
        {
            get { return _StructureId; }
            set
            {
                if (_StructureId == value)
                {
                    return;
                }

                _StructureId = value;
                RaisePropertyChanged(() => StructureId);
            }
        }
        private int _Session;
        public int Session
        {
            get { return _Session; }
            set
            {
                if (_Session == value)
                {
                    return;
                }

                _Session = value;
                RaisePropertyChanged(() => Session);
            }
        }
        /// <summary>
        /// Float equality is exact, so even a tiny rounding difference counts as a change and
        /// notifies. Because NaN never equals itself, assigning NaN notifies every time.
        /// </summary>
        private float _LastStartTime;
        public float LastStartTime
        {
            get { return _LastStartTime; }
            set
            {
                if (_LastStartTime == value)
                {
                    return;
                }

                _LastStartTime = value;
                RaisePropertyChanged(() => LastStartTime);
            }
        }
    }
}
