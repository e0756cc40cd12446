/*
 * Holds one item a user owns as a bindable model. The MvvmCross base class supplies
 * RaisePropertyChanged, and the numeric and flag setters call it only when the value actually
 * changes. IconName and StructureIconName are worked out on every read by cutting the file name
 * out of IconPath or StructureIconPath. The remaining members are plain auto-properties or public
 * fields that raise no notification, so a bound view sees their changes only when something else
 * refreshes it.
 */
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Linq;

namespace BrineTor.Models
{
    public class UserItemObject : MvxNotifyPropertyChanged
    {
        private int _SellCoin;
        public int SellCoin
        {
            get { return _SellCoin; }
            set
            {
                // Returning early on an equal value keeps bound views from refreshing when the
                // same number is assigned again; the other notifying setters in these models
                // follow this pattern.
                if (_SellCoin == value)
                {
                    return;
                }

                _SellCoin = value;
                // The lambda lets MvvmCross read the property name from the expression, so
                // renaming SellCoin keeps the notification in step.
                RaisePropertyChanged(() => SellCoin);
            }
        }
        private int _SellXp;
        public int SellXp
        {
            get { return _SellXp; }
            set
            {
                if (_SellXp == value)
                {
                    return;
                }

                _SellXp = value;
                RaisePropertyChanged(() => SellXp);
            }
        }
        /// <summary>
        /// Computed fresh on each read from IconPath. IconPath raises no notification, so a binding
        /// on IconName does not update by itself when IconPath is set.
        /// </summary>
        public string IconName 
        {
            get 
            {
                // Null or empty paths fall back to UI_Atlas.None before Split is reached.
                if(string.IsNullOrEmpty(IconPath)){
                    return UI_Atlas.None;
                }
                // Only '/' separates segments. For example, "items/wine/red.grape.png" gives the
                // last segment "red.grape.png", then the text before its first dot, "red". A path
                // with no '/' is used whole, and one ending in '/' yields an empty string.
                string[] paths = IconPath.Split('/');
                string fileName = paths.Last();
                string[] fileParts = fileName.Split('.');
                return fileParts.First();
            }
        }
        public string IconPath { get; set;}
        private int _Quantity;
        public int Quantity
        {
            get { return _Quantity; }
            set
            {
                if (_Quantity == value)
                {
                    return;
                }

                _Quantity = value;
                RaisePropertyChanged(() => Quantity);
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
        /// These are public fields rather than properties, so they raise no change notification.
        /// </summary>
        public int UserFactoryItemId;
        public int UserWineItemId;
        private int _HaggleTime;
        public int HaggleTime
        {
            get { return _HaggleTime; }
            set
            {
                if (_HaggleTime == value)
                {
                    return;
                }

                _HaggleTime = value;
                RaisePropertyChanged(() => HaggleTime);
            }
        }
        private int _Quality;
        public int Quality
        {
            get { return _Quality; }
            set
            {
                if (_Quality == value)
                {
                    return;
                }

                _Quality = value;
                RaisePropertyChanged(() => Quality);
            }
        }

        private bool _IsRewardClaimed;
        public bool IsRewardClaimed
        {
            get { return _IsRewardClaimed; }
            set
            {
                if (_IsRewardClaimed == value)
                {
                    return;
                }

                _IsRewardClaimed = value;
                RaisePropertyChanged(() => IsRewardClaimed);
            }
        }

        public int ItemId { get; set; }
        public int UnlockLevel { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public string ItemType { get; set; }
        public string FoodType { get; set; }
        public int EffortValue { get; set; }
        public int BuyGem { get; set; }
        public int ItemRecipeLevel { get; set; }

        public int StructureId{ get; set; }
        public string StructureIconPath{ get; set;}
        /// <summary>
        /// Uses the same derivation as IconName, applied to StructureIconPath, with the same
        /// UI_Atlas.None fallback for null or empty input.
        /// </summary>
        public string StructureIconName
        {
            get 
            {
                if(string.IsNullOrEmpty(StructureIconPath)){
                    return UI_Atlas.None;
                }
                string[] paths = StructureIconPath.Split('/');
                string fileName = paths.Last();
                string[] fileParts = fileName.Split('.');
                return fileParts.First();
            }
        }

        public int CraftPeriod{ get; set; }
    }

}
