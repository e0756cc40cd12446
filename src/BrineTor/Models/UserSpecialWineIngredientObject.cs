/*
 * Associates one UserItemObject with a structure id and a Slot number. The two ids and Slot notify
 * bound views on real changes, while UserItemObject is a plain auto-property.
 */
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
    public class UserSpecialWineIngredientObject : MvxNotifyPropertyChanged   
    {

        private int _UserSpecialWineIngredientId;
        public int UserSpecialWineIngredientId
        {
            get { return _UserSpecialWineIngredientId; }
            set
            {
                if (_UserSpecialWineIngredientId == value)
                {
                    return;
                }

                _UserSpecialWineIngredientId = value;
                RaisePropertyChanged(() => UserSpecialWineIngredientId);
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
        
        /// <summary>
        /// Replacing UserItemObject raises no notification. Views bound through it see a new item
        /// only if they refresh for another reason, such as a Slot or id change.
        /// </summary>
        public UserItemObject UserItemObject{ get; set;}
        
        private int _Slot;
        /// <summary>
        /// Any int is accepted for Slot; no bounds are checked here.
        /// </summary>
        public int Slot
        {
            get { return _Slot; }
            set
            {
                if (_Slot == value)
                {
                    return;
                }

                _Slot = value;
                RaisePropertyChanged(() => Slot);
            }
        }
    }
}
