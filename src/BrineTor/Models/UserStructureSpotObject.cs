/*
 * Links a numbered spot in a user structure to the character occupying it. UpdateLock is exposed
 * for callers; this class never locks it.
 */
using UnityEngine;
using BrineTor.Models;

using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
    public class UserStructureSpotObject : MvxNotifyPropertyChanged
    {
        public object UpdateLock = new object();

        private UserCharacterObject _UserCharacterObject;

        public int UserStructureId { get; set; }
        public int UserStructureSpotId { get; set; }
        public int Spot { get; set; }

        public UserCharacterObject UserCharacterObject
        {
            get { return _UserCharacterObject; }
            set
            {
                // There is no equality check here, so every assignment, including the same
                // character or null, raises PropertyChanged.
                _UserCharacterObject = value;
                RaisePropertyChanged(() => UserCharacterObject);
            }
        }
    }
}
