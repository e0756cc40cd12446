/*
 * Holds level-change reward data; despite the notifying base class, none of its auto-properties
 * raise change notifications.
 */
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
    public class UserLevelRewardObject : MvxNotifyPropertyChanged
    {
        public bool IsLevelUp { get; set; }
        public int  UserLevel{ get; set;}
        public int CoinAmount{ get; set;}
        public int GemAmount{ get; set;}
        public int XpAmount{ get; set;}
    }
}
