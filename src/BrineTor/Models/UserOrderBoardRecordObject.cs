/*
 * Holds one order-board entry as a bindable model. Character data, reward data and the
 * BubbleObject are plain auto-properties that are never announced. Removed, the record id, Index,
 * RemainCooldownTime and HasEnoughItem notify bound views when they change. Each notifying setter
 * returns early on an equal value, so assigning the same state again triggers no refresh. The
 * record id corresponds to UserOrderBoardItemObject.UserOrderBoardRecordId, the one member both
 * types carry.
 */
using Cirrious.MvvmCross.ViewModels;
using System;

namespace BrineTor.Models
{
    public class UserOrderBoardRecordObject : MvxNotifyPropertyChanged
    {
        public int CharacterId { get; set; }
        public string CharacterIconPath { get; set; }
        public int RewardCoin { get; set; }
        public int RewardXp { get; set; }
        public string OrderBoardType { get; set; }
        
        public BubbleObject BubbleObject{ get; set;}

        public bool IsCoinGroup{ get; set;}

        private bool _Removed;
        /// <summary>
        /// Setting Removed to its current value raises nothing, so only real true/false transitions
        /// reach bound views.
        /// </summary>
        public bool Removed
        {
            get 
            {
                return _Removed;
            }
            set
            {
                if(_Removed == value)
                {
                    return;
                }

                _Removed = value;
                RaisePropertyChanged(() => Removed);
            }
        }
        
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

        private int _Index;
        /// <summary>
        /// No range check is made: any int, negative included, is stored and announced.
        /// </summary>
        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                if (_Index == value)
                {
                    return;
                }

                _Index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        private int _RemainCooldownTime;
        /// <summary>
        /// The value is stored as given with no clamping. The code attaches no unit to it, and
        /// nothing here stops it from going below zero.
        /// </summary>
        public int RemainCooldownTime
        {
            get { return _RemainCooldownTime; }
            set
            {
                if (_RemainCooldownTime == value)
                {
                    return;
                }

                _RemainCooldownTime = value;
                RaisePropertyChanged(() => RemainCooldownTime);
            }
        }

        private bool _HasEnoughItem;
        public bool HasEnoughItem
        {
            get { return _HasEnoughItem; }
            set
            {
                if (_HasEnoughItem == value)
                {
                    return;
                }

                _HasEnoughItem = value;
                RaisePropertyChanged(() => HasEnoughItem);
            }
        }
    }
}
