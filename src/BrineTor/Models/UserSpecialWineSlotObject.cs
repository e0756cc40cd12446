/*
 * Holds the state of one special-wine slot as a bindable model. The slot and structure ids, the
 * UserItemObject in it, a State string, the RushGem amount and the remaining and total craft times
 * all notify bound views when they change. Each of these setters returns early on an equal value.
 * UserWineItemId is a plain auto-property that never notifies. ActionLock gives callers a
 * per-instance object to lock on.
 */
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
    public class UserSpecialWineSlotObject : MvxNotifyPropertyChanged
    {
        public int UserWineItemId { get; set; }
        private int _UserSpecialWineSlotId;
        public int UserSpecialWineSlotId
        {
            get { return _UserSpecialWineSlotId; }
            set
            {
                if (_UserSpecialWineSlotId == value)
                {
                    return;
                }

                _UserSpecialWineSlotId = value;
                RaisePropertyChanged(() => UserSpecialWineSlotId);
            }
        }

        private int _UserStructureId;
        public int UserStructureId
        {
            get { return _UserStructureId; }
            set
            {
                if (_UserStructureId == value)
                {
                    return;
                }

                _UserStructureId = value;
                RaisePropertyChanged(() => UserStructureId);
            }
        }
        private UserItemObject _UserItemObject;
        public UserItemObject UserItemObject
        {
            get { return _UserItemObject; }
            set
            {
                // The check uses ==, so assigning the same instance again is silent. Unlike
                // UserSpecialWineIngredientObject, this type announces a swapped item.
                if (_UserItemObject == value)
                {
                    return;
                }

                _UserItemObject = value;
                RaisePropertyChanged(() => UserItemObject);
            }
        }
        private string _State;
        public string State
        {
            get { return _State; }
            set
            {
                // State is free text: string == compares contents, and no set of allowed values is
                // enforced here.
                if (_State == value)
                {
                    return;
                }

                _State = value;
                RaisePropertyChanged(() => State);
            }
        }
        private int _RushGem;
        public int RushGem
        {
            get { return _RushGem; }
            set
            {
                if (_RushGem == value)
                {
                    return;
                }

                _RushGem = value;
                RaisePropertyChanged(() => RushGem);
            }
        }
        private int _RemainCraftTime;
        /// <summary>
        /// RemainCraftTime and TotalCraftTime are set independently, and neither setter checks that
        /// the remaining time stays between zero and the total.
        /// </summary>
        public int RemainCraftTime
        {
            get { return _RemainCraftTime; }
            set
            {
                if (_RemainCraftTime == value)
                {
                    return;
                }

                _RemainCraftTime = value;
                RaisePropertyChanged(() => RemainCraftTime);
            }
        }
        private int _TotalCraftTime;
        public int TotalCraftTime
        {
            get { return _TotalCraftTime; }
            set
            {
                if (_TotalCraftTime == value)
                {
                    return;
                }

                _TotalCraftTime = value;
                RaisePropertyChanged(() => TotalCraftTime);
            }
        }
        /// <summary>
        /// The field is not readonly and nothing in this class locks on it, so it guards anything
        /// only if every caller locks on this same instance.
        /// </summary>
        public object ActionLock = new object ();
    }
}
