/*
 * Pairs an ItemRequirementObject with a record id. Only UserOrderBoardRecordId raises a change
 * notification, and only when its value actually changes. It is also the one member this type
 * shares with UserOrderBoardRecordObject.
 */
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
    public class UserOrderBoardItemObject : MvxNotifyPropertyChanged
    {
        public int UserOrderBoardItemId { get; set;}
        private int _UserOrderBoardRecordId;
        public int UserOrderBoardRecordId
        {
            get
            {
                return _UserOrderBoardRecordId;
            }
            set
            {
                if (_UserOrderBoardRecordId == value)
                {
                    return;
                }
                
                _UserOrderBoardRecordId = value;
                RaisePropertyChanged(() => UserOrderBoardRecordId);
            }
        }
        public ItemRequirementObject ItemRequirementObject{ get; set;}
    }
}
