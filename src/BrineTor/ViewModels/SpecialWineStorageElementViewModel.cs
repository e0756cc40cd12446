/*
 * Represents one wine in the storage grid and adds a bindable star count. Press and click from the
 * view go to the owner's OnPressDelegate and OnClickDelegate, and each call is skipped when its
 * delegate is unset, so placeholder elements created without handlers ignore input.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using UnityEngine;

namespace BrineTor.ViewModels
{
    public delegate void OnPressDelegate(BaseItemElementViewModel vm,bool state);

    public class SpecialWineStorageElementViewModel : BaseItemElementViewModel
    {
        public OnItemClickDelegate OnClickDelegate;
        public OnPressDelegate OnPressDelegate;

        private int _StarCount;
        public int StarCount
        {
            get { return _StarCount; }
            set
            {
                _StarCount = value;
                RaisePropertyChanged(() => StarCount);
            }
        }

        private ICommand _PressCommand;
        public ICommand PressCommand
        {
            get { return _PressCommand ?? (_PressCommand = new MvxCommand<bool>(DoPress)); }
        }

        /// <summary>
        /// state is passed through unchanged, so the owner can react to both true and false.
        /// </summary>
        private void DoPress(bool state)
        {
            if (OnPressDelegate != null)
                OnPressDelegate(this, state);

        }

        protected override void DoClick()
        {
            if (OnClickDelegate != null)
                OnClickDelegate(this);
        }
    }
}
